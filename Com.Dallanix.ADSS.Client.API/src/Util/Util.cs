using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Com.Dallanix.ADSS.Client.API.Signature;

using Com.Dallanix.ADSS.Client.API.Exceptions;
using Com.Dallanix.ADSS.Client.API.Transporter;

using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Com.Dallanix.ADSS.Client.API.Util
{
    public class Util
    {

        /// <summary>
        /// This function generates document from core of the document i.e. signable element
        /// </summary>
        /// <param name="body_elem">signable xml element</param>
        /// <returns>complete xml document containing signable element</returns>
        public static XmlDocument CreateDocument(XmlElement body_elem)
        {

            // Without an explicit Encoding on the StringBuilder, the written text is UTF-16
            // internally; the declaration's encoding attribute only tells LoadXml how the text
            // claims to be encoded.
            StringBuilder strBuffer = new StringBuilder();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;

            XmlWriter writer = XmlWriter.Create(strBuffer, settings);
            // The declaration is written by hand as a processing instruction so the reparsed
            // document carries an explicit UTF-8 declaration node.
            writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
            // Passing false keeps default attributes out of the copy, so only attributes actually
            // present on body_elem are written.
            writer.WriteNode(body_elem.CreateNavigator(), false);
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();

            XmlDocument document = new XmlDocument();
            // Reparsing yields a standalone document whose root is a copy of body_elem, detached
            // from its original owner document.
            document.LoadXml(strBuffer.ToString());

            return document;
        }

        /// <summary>
        /// read the complete content of a_OS from its beginning and return an array containing those bytes
        /// </summary>
        /// <param name="a_OS">stream to be read</param>
        /// <returns>array of bytes containing the content of the stream</returns>
        [Obsolete("use ReadBytesFromStream instead")]
        public static byte[] ReadStream(Stream a_OS)
        {

            int iCount = 0;
            // Reading always restarts at position 0, so the stream must be seekable and any
            // current position is ignored.
            a_OS.Seek(0, SeekOrigin.Begin);
            byte[] temp = new byte[a_OS.Length];

            // Streams of 20 bytes or more take a single block read of 20, then byte-by-byte reads
            // for the rest.
            if (a_OS.Length >= 20)
            {
                // iCount is the number of bytes this Read returned, which may be fewer than 20;
                // the loop continues from there.
                iCount = a_OS.Read(temp, 0, 20);
                while (iCount < a_OS.Length)
                {
                    // ReadByte returns -1 at end of stream, and Convert.ToByte(-1) throws
                    // OverflowException, so a stream shorter than its Length fails here.
                    temp[iCount++] = Convert.ToByte(a_OS.ReadByte());
                }
            }
            else
            {
                // Here Length is below 20, so the Int16 conversion cannot overflow.
                iCount = a_OS.Read(temp, 0, (int)Convert.ToInt16(a_OS.Length));
            }

            return temp;
        }

        /// <summary>
		/// A utility method to read the remaining content of a stream
		/// </summary>
		/// <param name="a_stream">Stream which has to be read</param>
		/// <returns>Returns array of bytes containing content of the input stream</returns>
        public static byte[] ReadStreamBytes(Stream a_stream)
        {
            // A 16 KB buffer is reused for each read; the total size is bounded only by the
            // stream, not by the buffer.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int bytesRead;
                // Reading starts from the current position with no Seek, unlike ReadStream, so
                // this also works for non-seekable streams.
                while ((bytesRead = a_stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, bytesRead);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// This function converts XML Document object into byte array.
        /// </summary>
        /// <param name="d">document as XML document object</param>
        /// <returns>converted document in bytes</returns>
        public static byte[] XmlToByte(XmlDocument d)
        {
            using (StringWriter sw = new StringWriter())
            {
                // A StringWriter reports UTF-16, so any declaration written here may say utf-16
                // even though the returned bytes are UTF-8.
                using (XmlTextWriter tx = new XmlTextWriter(sw))
                {
                    d.WriteTo(tx);
                    return Encoding.UTF8.GetBytes(sw.ToString());
                }
            }
        }

        /// <summary>
        /// read the complete content of a_strFilePath and return an array containing those bytes
        /// </summary>
        /// <param name="a_strFilePath">path of the file to be read</param>
        /// <returns>array of bytes containing the content of the file</returns>
        public static byte[] ReadFile(string a_strFilePath)
        {
            // The file length is read once; a single Read call fills the array, and its return
            // count is not checked.
            FileStream fileStream = new FileStream(a_strFilePath, FileMode.Open, FileAccess.Read);
            fileStream.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] bytes = new byte[fileStream.Length];
            fileStream.Read(bytes, 0, bytes.Length);
            fileStream.Close();
            return bytes;
        }

        /// <summary>
        /// A utility method to create a valid document with content of the input file
        /// </summary>
        /// <param name="a_byteArrDoc">Array of bytes containing data which will form content of the document</param>
        /// <returns>Returns a valid document with the content of the input file</returns>
        public static XmlDocument CreateDocument(byte[] a_byteArrDoc)
        {
            MemoryStream undocStream = new MemoryStream(a_byteArrDoc);
            XmlDocument document = new XmlDocument();
            // With a null resolver, external DTDs and entities are not fetched while loading.
            document.XmlResolver = null;
            document.Load(undocStream);
            undocStream.Close();
            return document;
        }

        /// <summary>
        /// A Utility method, used to read the contents of the a_byteArrDoc array and convert it into XML document
        /// </summary>
        /// <param name="a_byteArrDoc">array of bytes containing XML data to be retreived</param>
        /// <returns>Returns a valid document in XML format containing XML data</returns>
        public static XmlDocument CreateXmlDocument(byte[] a_byteArrDoc)
        {
            MemoryStream undocStream = new MemoryStream(a_byteArrDoc);

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(undocStream);
            undocStream.Close();

            return document;

        }

        /// <summary>
        /// A Utility method used to write contents of an array i.e. a_byteData to a file i.e. a_strFilePath
        /// </summary>
        /// <param name="a_byteData">array of bytes containing data to be retreived</param>
        /// <param name="a_strFilePath">file path at while a_byteData will be written</param>
        public static void WriteToFile(byte[] a_byteData, string a_strFilePath)
        {

            // FileMode.Create truncates an existing file; FileShare.ReadWrite lets other handles
            // read or write it while this one is open.
            BinaryWriter bw = new BinaryWriter(new FileStream(a_strFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
            bw.Write(a_byteData);
            bw.Flush();
            bw.Close();
        }

        /// <summary>
        /// A Utility method, used to write contents of an XMLDocument object i.e. a_objXml to a file a_strFilePath
        /// </summary>
        /// <param name="a_objXml">an XML document to be converted into bytes </param>
        /// <param name="a_strFilePath">file path at while a_objXml bytes will be written</param>
        public static void WriteToFile(XmlDocument a_objXml, string a_strFilePath)
        {
            a_objXml.Save(a_strFilePath);
        }

        /// <summary>
        /// A Utility method, used to write contents of an array i.e. a_byteData to an Output Stream i.e. a_objStream
        /// </summary>
        /// <param name="a_byteData">array of bytes containing data to be retreived</param>
        /// <param name="a_objStream">an output stream while a_byteData will be written</param>
        public static void WriteToStream(byte[] a_byteData, Stream a_objStream)
        {
            BinaryWriter bw = new BinaryWriter(a_objStream);
            bw.Write(a_byteData);
            bw.Flush();
            // Closing the BinaryWriter also closes a_objStream, so the caller cannot use the
            // stream afterwards.
            bw.Close();
        }

        /// <summary>
        /// A Utility method used, to write contents of an XMLDocument object i.e. a_objXml to an Output Stream i.e. a_objStream
        /// </summary>
        /// <param name="a_objXml">an XML document to be converted into bytes </param>
        /// <param name="a_objStream">an output stream while a_objXml will be written</param>
        public static void WriteToStream(XmlDocument a_objXml, Stream a_objStream)
        {
            a_objXml.Save(a_objStream);
        }


        /// <summary>
        /// A Utility method used, to construct an enveloped signed document i.e. sign a document using a given private key, and embed that signture with that document
        /// </summary>
        /// <param name="a_objDocument"></param>
        /// <param name="a_objX509Certificate2"></param>
        public static void SignDocument(XmlDocument a_objDocument, X509Certificate2 a_objX509Certificate2)
        {
            // With a null certificate the document is returned unchanged, with no signature and no
            // exception.
            if (a_objX509Certificate2 != null)
            {
                XMLSigningManager objSigningManager = new XMLSigningManager(a_objDocument);
                objSigningManager.Sign(a_objX509Certificate2);
                return;
            }

        }

        /// <summary>
        /// This function converts bytes into base64 encoded string
        /// </summary>
        /// <param name="a_arrData">a byte array</param>
        /// <returns>returns base64 encoded string</returns>
        public static String Encode(byte[] a_arrData)
        {
            return Convert.ToBase64String(a_arrData, 0, a_arrData.Length);
        }

        /// <summary>
        /// This function decodes base64 encoded String into array of bytes
        /// </summary>
        /// <param name="a_strData">base64 encoded string</param>
        /// <returns>an array of bytes</returns>
        public static byte[] Decode(String a_strData)
        {
            return Convert.FromBase64String(a_strData);
        }

        /// <summary>
        /// This function converts XML element object into byte array.
        /// </summary>
        /// <param name="d">document as XML element object</param>
        /// <returns>converted document in bytes</returns>
        public static byte[] XmlElementToByte(XmlElement d)
        {
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter tx = new XmlTextWriter(sw))
                {
                    d.WriteTo(tx);
                    // UTF-8 encoding keeps every character of the serialized text, including
                    // text outside ASCII.
                    UTF8Encoding encoding = new UTF8Encoding();
                    return encoding.GetBytes(sw.ToString());
                }
            }
        }

        public static XmlDocument GetDocument()
        {

            try
            {
                return new XmlDocument();
            }
            catch (System.Exception e)
            {
                // Rethrowing with "throw e" resets the exception's stack trace to this line.
                throw e;
            }
        }

        public static XmlElement CreateElement(XmlDocument a_doc, string a_strEleName, string a_strEleAttrName, string a_strAttrVal, string a_strEleText)
        {
            XmlElement xmlElement;
            xmlElement = a_doc.CreateElement(a_strEleName);
            // The attribute is set only when its name is non-null; a null a_strAttrVal is then
            // passed to SetAttribute as given.
            if (a_strEleAttrName != null)
            {
                xmlElement.SetAttribute(a_strEleAttrName, a_strAttrVal);
            }
            if (a_strEleText != null)
            {
                XmlText xmlText = a_doc.CreateTextNode(a_strEleText);
                xmlElement.AppendChild(xmlText);
            }
            return xmlElement;
        }

        public static XmlElement CreateElement(XmlDocument a_doc, string a_strEleName, System.Collections.Hashtable a_htAttributes, string a_strEleText)
        {
            XmlElement xmlElement;
            xmlElement = a_doc.CreateElement(a_strEleName);
            if (a_htAttributes != null && a_htAttributes.Count > 0)
            {
                System.Collections.ICollection ids = a_htAttributes.Keys;

                // Hashtable enumeration order is unspecified, so attribute order in the output is
                // not fixed; keys and values must be strings or the casts throw.
                foreach (string id in ids)
                {
                    string value = (string)a_htAttributes[id];
                    xmlElement.SetAttribute(id, value);
                }
            }
            if (a_strEleText != null)
            {
                XmlText xmlText = a_doc.CreateTextNode(a_strEleText);
                xmlElement.AppendChild(xmlText);
            }

            return xmlElement;
        }

        public static string GetTextValue(XmlElement a_ele, string a_strTagName)
        {
            string textValue = null;
            // GetElementsByTagName searches all descendants, so the first match in document order
            // wins, even when it is nested deep.
            XmlNodeList nl = a_ele.GetElementsByTagName(a_strTagName);
            if (nl != null && nl.Count > 0)
            {
                XmlElement el = (XmlElement)nl.Item(0);
                // Takes the value of the first child only; an element with no children yields
                // null, and a child element yields null.
                textValue = el.FirstChild != null ? el.FirstChild.Value : null;
            }
            return textValue;
        }

        public static byte[] GetContentInfo(byte[] a_byteRequestData, String a_strOID)
        {
            try
            {
                Asn1InputStream dais = new Asn1InputStream(a_byteRequestData);
                // The input must be a DER SEQUENCE at the top level, otherwise the cast throws
                // InvalidCastException.
                DerSequence seq = (DerSequence)dais.ReadObject();
                dais.Close();
                DerObjectIdentifier oid = new DerObjectIdentifier(a_strOID);
                // Result is SEQUENCE { oid, [0] EXPLICIT seq }, the ContentInfo layout; true
                // selects explicit tagging.
                DerTaggedObject taggedValue = new DerTaggedObject(true, 0, seq);
                Asn1EncodableVector v = new Asn1EncodableVector();
                v.Add(oid);
                v.Add(taggedValue);
                DerSequence derEncoded = new DerSequence(v);
                return derEncoded.GetDerEncoded();
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        public static byte[] GetSignedData(String a_strContentType, byte[] a_byteScvpReqData, AsymmetricKeyParameter a_objPrivateKeyParam, X509Certificate a_objSigningCert, IX509Store a_objCertStore)
        {

            try
            {
                CmsSignedDataGenerator gen = new CmsSignedDataGenerator();
                // The signer digest is fixed to SHA-1 regardless of the certificate or key.
                gen.AddSigner(a_objPrivateKeyParam, a_objSigningCert, CmsSignedGenerator.DigestSha1);
                gen.AddCertificates(a_objCertStore);
                CmsProcessableByteArray processable = new CmsProcessableByteArray(a_byteScvpReqData);
                // true encapsulates the content inside the SignedData rather than producing a
                // detached signature.
                CmsSignedData s = gen.Generate(a_strContentType, processable, true);
                return s.GetEncoded();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public static string GetSubjectAttributeValue(String a_strSubject, String a_strAttribute)
        {
            try
            {
                // A plain substring search, so "CN=" also matches inside e.g. "XCN=", and the
                // first occurrence is taken.
                int startIndex = a_strSubject.IndexOf(a_strAttribute + "=");
                if (startIndex == -1)
                {
                    return null;
                }
                int currentlastPosition = startIndex + a_strAttribute.Length + 1;
                string strValue = a_strSubject.Substring(currentlastPosition);
                // Despite the name, this finds the next '=', i.e. the start of the following
                // attribute; the value ends at the last comma before it.
                int lastComma = strValue.IndexOf('=');

                if (lastComma != -1)
                {
                    strValue = strValue.Substring(0, lastComma);
                    // Example: subject "CN=Bob, O=Acme" with "CN" gives "Bob, O" then "Bob"; a
                    // following attribute with no comma before it makes LastIndexOf return -1 and
                    // the catch returns null.
                    strValue = strValue.Substring(0, strValue.LastIndexOf(','));
                }
                return strValue;
            }
            catch (System.Exception)
            {

                return null;
            }

        }

        public static string ConvertDateToString(System.DateTime date)
        {
            // HH gives a 24-hour clock; the format carries no time zone, and the current culture
            // still supplies the separators.
            return date.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static System.DateTime ConvertStringToDate(string a_strDate)
        {
            try
            {
                // Parsing uses the current culture, so ambiguous dates such as 01/02 depend on the
                // machine settings.
                return System.DateTime.Parse(a_strDate);
            }
            catch (System.Exception)
            {
                // Unparseable input turns into 1900-01-01 instead of an exception; callers cannot
                // tell this from a real date.
                return new System.DateTime(1900, 1, 1); //default value
            }
        }

        public static System.Xml.XmlDocument CreateXmlDocument()
        {
            return new XmlDocument();
        }

        public static X509Certificate[] GetSignerCertChain(byte[] a_byteSignature)
        {
            X509Certificate[] arrX509s = null;

            CmsSignedData cmsSign = new CmsSignedData(new MemoryStream(a_byteSignature));
            IX509Store certs = cmsSign.GetCertificates("Collection");
            SignerInformationStore signers = cmsSign.GetSignerInfos();
            System.Collections.IEnumerator signerEnum = signers.GetSigners().GetEnumerator();
            // Only the first signer is looked at; with no signers the method returns null.
            if (signerEnum.MoveNext())
            {
                int i = 0;
                SignerInformation signer = (SignerInformation)signerEnum.Current;
                // GetMatches returns only certificates that match the signer ID, usually just the
                // signer certificate, not a full chain.
                System.Collections.ICollection certCollection = certs.GetMatches(signer.SignerID);
                if (certCollection != null && certCollection.Count > 0)
                {
                    arrX509s = new X509Certificate[certCollection.Count];
                    System.Collections.IEnumerator enumCert = certCollection.GetEnumerator();
                    while (enumCert.MoveNext())
                    {
                        arrX509s[i] = (X509Certificate)enumCert.Current;
                        i++;
                    }
                }
            }

            return arrX509s;
        }

        /// <summary>
        /// This method makes HTTP connection to passed URL and gets contents in return
        /// </summary>
        /// <param name="a_strFileURI">specifies URI of the file to be downloaded</param>
        /// <returns>returns array of bytes containing downloaded file contents</returns>
        public static byte[] DownloadFile(string a_strFileURI)
        {
            try
            {
                HTTPTransporter objTransporter = new HTTPTransporter(a_strFileURI);
                // A fixed payload is sent because the transporter only fetches the response after
                // a Send.
                objTransporter.Send(Encoding.ASCII.GetBytes("hello"));
                return objTransporter.GetResponseBody();
            }
            catch (System.Exception)
            {
                // Any failure, network or HTTP, gives null, so callers must check for null.
                return null;
            }
        }

        public static string GetDigestAlgorithmOID(string a_strDigestAlgorithm)
        {
            // Matching is exact and case-sensitive; "sha1" or "SHA-1" falls through to the
            // default.
            if (a_strDigestAlgorithm.Equals("SHA1"))
            {
                return "1.3.14.3.2.26";
            }
            else if (a_strDigestAlgorithm.Equals("SHA224"))
            {
                return "2.16.840.1.101.3.4.2.4";
            }
            else if (a_strDigestAlgorithm.Equals("SHA256"))
            {
                return "2.16.840.1.101.3.4.2.1";
            }
            else if (a_strDigestAlgorithm.Equals("SHA384"))
            {
                return "2.16.840.1.101.3.4.2.2";
            }
            else if (a_strDigestAlgorithm.Equals("SHA512"))
            {
                return "2.16.840.1.101.3.4.2.3";
            }
            else
            {
                // Unknown names, including SHA256 variants spelled differently, map to the SHA-256
                // OID without any error.
                return "2.16.840.1.101.3.4.2.1";
            }
        }


        public static bool isNullOrEmptyString(String a_strObj)
        {
            if (a_strObj == null || a_strObj.Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method will load key value pair from properties file and add to hashmap and return to caller
        /// </summary>
        /// <param name="a_strFilePath">fully qualified file name. i.e C:\sev.properties</param>
        /// <returns></returns>
        public static System.Collections.Generic.Dictionary<string, string> GetProperties(string a_strFilePath)
        {
            string strFilecontent = "";
            using (StreamReader sr = new StreamReader(a_strFilePath))
            {
                // Removing '\r' lets files with CRLF and LF line endings split the same way on
                // '\n'.
                strFilecontent = sr.ReadToEnd().Replace("\r", "");
            }
            //sev.server.logging=false
            System.Collections.Generic.Dictionary<string, string> htProp = new System.Collections.Generic.Dictionary<string, string>();
            string[] arrContent = strFilecontent.Split("\n".ToCharArray());
            foreach(string content in arrContent)
            {
                // Lines without '=' are skipped, including blank lines; '#' comment lines that
                // contain '=' are still parsed.
                if (content.Contains("="))
                {

                    // The line is split at the first '=' only, so "a=b=c" stores "b=c"; keys
                    // and values are not trimmed.
                    string[] keyToPair = content.Split("=".ToCharArray(), 2);
                    // Add throws ArgumentException when a key appears twice in the file.
                    htProp.Add(keyToPair[0], keyToPair[1]);
                }
            }


            return htProp;
        }

        //end of class
    }
}
