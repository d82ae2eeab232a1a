/*
 * Turns a verification reply into an object that callers can query, reading one of three formats
 * chosen by a request-mode number: plain XML, DSS-style XML or an HTTP multipart message. The
 * static LoadResponse overloads read XML from a stream, a file or a byte array. They then hand
 * Parse a two-element list holding the document and the mode. Parse stores the mode and calls
 * ParseXML, ParseDSS or ParseHTTP. Each parser fills the private fields and the inherited id,
 * status and error fields, and the getters return those fields unchanged. Failures inside the
 * three parsers are caught and passed to SetError, so a returned object may be only partly filled.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using Org.BouncyCastle.Asn1;
using System.Security.Cryptography.X509Certificates;
using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Verification.Report;
using Com.Dallanix.ADSS.Client.API.Verification;

using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.Verification
{
    /// <summary>
    /// Summary description for VerificationResponse.
    /// </summary>
    public class VerificationResponse : Response
    {
        /// <summary>
        /// Set only by ParseXML. It is "SV" when the ResponseType attribute is exactly "SV", and
        /// "CV" for any other value, including when the attribute is absent.
        /// </summary>
        private string m_strResponseType;
        private string m_strVasId;
        /// <summary>
        /// Filled from the TimeInstant element in XML mode and from the last child of
        /// VerificationTimeInfo in DSS mode. As a DateTime it stays DateTime.MinValue when neither
        /// element is present.
        /// </summary>
        private DateTime m_calTimeInstant;
        private string m_strVersion;
        private string m_strOriginatorId;
        private string m_strRespondAddress;
        /// <summary>
        /// Holds CertificateQualityLevel in XML mode; ParseQualityLevel instead writes it from the
        /// first child of a CertificateQuality element.
        /// </summary>
        private string m_strCertificateQualityLevel;
        private string m_strIndependentAssuranceLevel;
        private string m_strHashAlgoQualityLevel;
        /// <summary>
        /// Besides PublicKeyAlgQuality, GetQualityLevelResponse stores the SignatureQualityLevel
        /// element here, so in XML mode this field carries the signature quality level.
        /// </summary>
        private string m_strPublicKeyAlgoQualityLevel;
        /// <summary>
        /// Reason text. In DSS mode both a ResultMessage and a ContentVerifyInfo Reason write it,
        /// and the one read last in document order is kept.
        /// </summary>
        private string m_strReason;
        private string m_strContentStatus;
        private string m_strResultMajor;
        private string m_strResultMinor;
        /// <summary>
        /// The parsed document for XML and DSS modes, returned by ToXML; HTTP mode does not assign
        /// it.
        /// </summary>
        private XmlDocument m_docVerificationResponse;
        private DateTime m_objVerificationTimeInfo;
        private DateTime m_objSigningTimeInfo;
        /// <summary>
        /// Shared by the HTTP signature part and by both the TimestampedSignature and
        /// UpdatedSignature elements in DSS mode, so GetTimeStampedSignatue and GetUpdatedSignature
        /// return the same array.
        /// </summary>
        private byte[] m_byteArrUpdatedSignature;
        private VerificationReport m_objVerificationReport;
        private string m_strProfileId;
        private string m_strSignerIdentity;
        private string m_strUpdatedSignatureType;
        private string m_strResponderName;
        /// <summary>
        /// Default mode only; Parse overwrites it with the boxed Int32 at index 1 of its argument
        /// list before choosing a parser.
        /// </summary>
        protected int m_iRequestMode = VerificationRequest.XML;
        /// <summary>
        /// Created at declaration and only ever replaced by another new list in ParseHTTP, so
        /// GetVerifyInfo never returns null. XML and DSS parsing append to it, while HTTP parsing
        /// with form data starts a fresh list.
        /// </summary>
        private ArrayList m_lstVerifyInfo = new ArrayList();

        /// <summary>
        /// ParseXML assigns one of these two values to the response type.
        /// </summary>
        private static string RESPONSE_TYPE_SV = "SV";
        private static string RESPONSE_TYPE_CV = "CV";
        private static string RESULT_MAJOR_SUCCESS = "SUCCESS";
        private static string RESULT_MAJOR_VERSION_MISMATCH = "VERSION_MISMATCH";
        private static string RESULT_MAJOR_SENDER = "SENDER";
        private static string RESULT_MAJOR_RECEIVER = "RECEIVER";
        private static string RESULT_MINOR_INCOMPLETE = "INCOMPLETE";
        private static string RESULT_MINOR_TRY_LATER = "TRY_LATER";
        private static string RESULT_MINOR_SIG_REQUIRED = "SIG_REQUIRED";
        private static string RESULT_MINOR_FAILURE = "FAILURE";
        private static string RESULT_MINOR_REFUSED = "REFUSED";
        private static string RESULT_MINOR_NO_AUTHENTICATION = "NO_AUTHENTICATION";
        private static string RESULT_MINOR_MESSAGE_NOT_SUPPORTED = "MESSAGE_NOT_SUPPORTED";
        private static string RESULT_MINOR_TIME_INSTANT_OUT_OF_RANGE = "TIME_INSTANT_OUT_OF_RANGE";
        /// <summary>
        /// The XML and DSS parsers map the OverallAssertionStatus attribute onto these three
        /// values; HTTP mode stores the header text as received instead.
        /// </summary>
        private static string CONTENT_STATUS_INDETERMINATE = "INDETERMINATE";
        private static string CONTENT_STATUS_TRUSTED = "TRUSTED";
        private static string CONTENT_STATUS_NOT_TRUSTED = "NOT_TRUSTED";
        public static string RESPONSE_ITEM_TYPE_INTEGER = "INTEGER";
        public static string RESPONSE_ITEM_TYPE_STRING = "STRING";
        public static string RESPONSE_ITEM_TYPE_BASE64 = "BASE64";
        public static string RESPONSE_ITEM_TYPE_CERTIFICATE = "CERTIFICATE";
        public static string RESPONSE_ITEM_TYPE_CRL_OCSP = "CRL_OCSP";

        //constructor to create an instance of VerificationResponse 
        /// <param name="a_objSigningCertificates">X509Certificate</param>
        protected internal VerificationResponse(X509Certificate[] a_objSigningCertificates) : base(a_objSigningCertificates)
        { }

        /// <summary>
        /// Constructor to create an instance of VerificationResponse 
        /// </summary>
        /// <param name="a_strErrorMessage"></param>
        /// <param name="ex"></param>
        protected internal VerificationResponse(string a_strErrorMessage, Exception ex) : base(a_strErrorMessage, ex)
        { }

        /// <summary>
        /// Returns unique verification response id if request has been succeeded otherwise 
        /// returns null.
        /// </summary>
        /// <returns></returns>
        public string GetResponseId()
        {
            // m_strRequestId is the inherited field. It is filled from the ResponseID attribute in
            // XML mode, the RequestID attribute in DSS mode and the request-id header in HTTP
            // mode.
            return m_strRequestId;
        }

        /// <summary>
        /// Returns verification profile under which request has been made by the user.
        /// </summary>
        /// <returns></returns>
        public string GetProfileId()
        {
            // Set from the Profile attribute in DSS mode and from the verification-profile header
            // in HTTP mode; XML mode leaves it null.
            return m_strProfileId;
        }

        public string GetResponseType()
        {
            // Null unless ParseXML read a response whose root is not a fault.
            return m_strResponseType;
        }

        public string GetResponderName()
        {
            // Filled only in DSS mode, from the first child of ResponderIdentity.
            return m_strResponderName;
        }

        /// <summary>
        /// Returns the Time instant from response if request has been succeeded
        /// otherwise return null.
        /// </summary>
        /// <returns></returns>
        public DateTime GetTimeInstant()
        {
            // A DateTime cannot be null, so when no time was parsed this returns
            // DateTime.MinValue.
            return m_calTimeInstant;
        }

        /// <summary>
        /// Returns the version from response if request has been succeeded
        /// not.
        /// </summary>
        /// <returns></returns>
        public string GetVersion()
        {
            // Only XML mode sets this, from the Version element.
            return m_strVersion;
        }

        /// <summary>
        /// Returns the signer identity of document from response
        /// if request has been succeeded.
        /// </summary>
        /// <returns></returns>
        public string GetSignerIdentity()
        {
            // Only DSS mode sets this, from the full text of the SignerIdentity element.
            return m_strSignerIdentity;
        }

        /// <summary>
        /// Returns the Originator Id from response if request has been succeeded
        /// otherwise return null.
        /// </summary>
        /// <returns></returns>
        public string GetOriginatorId()
        {
            // Read from the OriginatorID child of OriginatorInfo in XML mode; other modes leave it
            // null.
            return m_strOriginatorId;
        }

        /// <summary>
        /// Returns the respond address from response if request has been succeeded
        /// otherwise return null.
        /// </summary>
        /// <returns></returns>
        public string GetRespondAddress()
        {
            return m_strRespondAddress;
        }

        /// <summary>
        /// Returns the certificate quality level from cert quality object
        /// if response has been succeeded otherwise return null.
        /// </summary>
        /// <returns></returns>
        public string GetCertificateQualityLevel()
        {
            return m_strCertificateQualityLevel;
        }


        /// <summary>
        /// Returns the independent assurance level from cert quality object
        /// if response has been succeeded otherwise return null.
        /// </summary> 
        /// <returns></returns>
        [Obsolete("It does not work in any mode")]
        public string GetIndependentAssuranceLevel()
        {
            return m_strIndependentAssuranceLevel;
        }

        /// <summary>
        /// Returns the hash algorithm quality level from cert quality object
        /// if response has been succeeded otherwise return null.
        /// </summary>
        /// <returns></returns> 
        [Obsolete("It does not work in any mode")]
        public string GetHashAlgoQualityLevel()
        {
            return m_strHashAlgoQualityLevel;
        }

        /// <summary>
        /// Returns the public key algorithm quality level from cert quality object
        /// if response has been succeeded otherwise return null.
        /// </summary>
        /// 
        /// <returns></returns>
        public string GetPublicKeyAlgoQualityLevel()
        {
            // In XML mode this returns the text of the SignatureQualityLevel element, which
            // GetQualityLevelResponse stores in this field.
            return m_strPublicKeyAlgoQualityLevel;
        }

        /// <summary>
        /// Returns the reason of failure from response if request has failed otherwise
        /// return null if request has succeeded.
        /// </summary>
        /// <returns></returns>
        public string GetReason()
        {
            // Filled by ResultMessage or a ContentVerifyInfo Reason in DSS mode, by Reason in XML
            // mode and by the failure-reason header in HTTP mode. An XML fault keeps its message
            // in the inherited error message instead.
            return m_strReason;
        }

        /// <summary>
        /// Returns the content status from response if response has succeeded
        /// otherwise return null.
        /// </summary>
        /// <returns></returns>
        public string GetOverallAssertionStatus()
        {
            // Returns one of the CONTENT_STATUS constants in XML and DSS modes, or the raw
            // overall-assertion-status header in HTTP mode.
            return m_strContentStatus;
        }

        /// <summary>
        /// Returns the result major from response
        /// </summary>
        /// <returns></returns>
        public string GetResultMajor()
        {
            // Set in XML and DSS modes, including the fault paths through GetFailedResponse; HTTP
            // mode does not set it.
            return m_strResultMajor;
        }

        /// <summary>
        /// Returns result minor from response
        /// </summary>
        /// <returns></returns>
        public string GetResultMinor()
        {
            return m_strResultMinor;
        }

        /*
         * Returns verification resposne object from xml stream  
         * 
         * @param a_objDocStream
         * @return
         */
        public static Response LoadResponse(Stream a_objDocStream, int a_iRequestMode)
        {
            // With XmlResolver set to null, Load resolves no external DTDs or entities. Exceptions
            // from Load, such as malformed XML, reach the caller because they occur before any of
            // the parsers' handlers.
            XmlDocument docVerificationResponse = new XmlDocument();
            docVerificationResponse.XmlResolver = null;
            docVerificationResponse.Load(a_objDocStream);

            // The object starts with no signing certificates. Parse expects a list whose index 0
            // holds the parsed document and whose index 1 holds the boxed mode number, in that
            // order.
            VerificationResponse objVerificationResponse = new VerificationResponse((X509Certificate[])null);
            ArrayList lstParams = new ArrayList();
            lstParams.Add(docVerificationResponse);
            lstParams.Add(a_iRequestMode);
            objVerificationResponse.Parse(lstParams);
            return objVerificationResponse;
        }

        /*
         * Returns verification resposne object from xml file  
         * 
         * @param a_strFilePath
         * @return
         */
        public static Response LoadResponse(string a_strFilePath, int a_iRequestMode)
        {
            // Same steps as the stream overload, except that Load reads the document from a file
            // path.
            XmlDocument docVerificationResponse = new XmlDocument();
            docVerificationResponse.XmlResolver = null;
            docVerificationResponse.Load(a_strFilePath);

            VerificationResponse objVerificationResponse = new VerificationResponse((X509Certificate[])null);
            ArrayList lstParams = new ArrayList();
            lstParams.Add(docVerificationResponse);
            lstParams.Add(a_iRequestMode);
            objVerificationResponse.Parse(lstParams);
            return objVerificationResponse;
        }

        /*
         * Returns verification resposne object from byte array  
         * 
         * @param a_byteDocument
         * @return
         */
        public static Response LoadResponse(byte[] a_byteDocument, int a_iRequestMode)
        {
            XmlDocument docVerificationResponse = new XmlDocument();
            docVerificationResponse.XmlResolver = null;
            // The byte array is wrapped in a MemoryStream so that it goes through the same Load
            // path as the stream overload.
            docVerificationResponse.Load(new System.IO.MemoryStream(a_byteDocument));

            VerificationResponse objVerificationResponse = new VerificationResponse((X509Certificate[])null);
            ArrayList lstParams = new ArrayList();
            lstParams.Add(docVerificationResponse);
            lstParams.Add(a_iRequestMode);
            objVerificationResponse.Parse(lstParams);
            return objVerificationResponse;
        }

        /// <summary>
        /// Returns the list of VerifyInfo objects from response
        /// if request has been succeeded.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetVerifyInfo()
        {
            // Entries are VerifyInfo objects built by GetVerifyInfo, GetDssVerifyInfo or
            // ParseHTTP, depending on the mode.
            return m_lstVerifyInfo;
        }

        /// <summary>
        /// Chooses the parser from the mode at index 1. XML and DSS take an XmlDocument at index 0
        /// and keep it for ToXML, while HTTP takes a HttpMultipartParser there. An unknown mode
        /// parses nothing and leaves every field at its default. A non-ArrayList argument throws
        /// InvalidCastException here, outside the parsers' try blocks.
        /// </summary>
        public override void Parse(object a_objDocument)
        {
            ArrayList lstParams = new ArrayList();
            lstParams = (ArrayList)a_objDocument;

            // Unboxing with (Int32) needs a boxed int exactly; a boxed long or short at this index
            // throws.
            m_iRequestMode = (Int32)lstParams[1];

            if (m_iRequestMode == VerificationRequest.XML)
            {
                this.m_docVerificationResponse = (XmlDocument)lstParams[0];
                ParseXML(m_docVerificationResponse);
            }
            else if (m_iRequestMode == VerificationRequest.DSS)
            {
                this.m_docVerificationResponse = (XmlDocument)lstParams[0];
                ParseDSS(m_docVerificationResponse);
            }
            else if (m_iRequestMode == VerificationRequest.HTTP)
            {
                ParseHTTP(lstParams[0]); //a_objDocument is a HttpMultipartParser and, just not to change the code base putting zero index.
            }
        }

        /// <summary>
        /// Reads the ids, status and failure reason from the multipart headers, then walks every
        /// form-data part. Each part's property table becomes a VerifyInfo, and one part's bytes
        /// are kept as the updated signature. Any exception not caught inside the part loop ends
        /// parsing and goes to SetError, leaving later fields unset.
        /// </summary>
        private void ParseHTTP(object a_objHttpMultipartResponse)
        {
            try
            {
                Com.Dallanix.ADSS.Client.API.Multipart.HttpMultipartParser objResponse = (HttpMultipartParser)a_objHttpMultipartResponse;

                m_strRequestId = objResponse.GetHeader(HttpMessageConstants.REQUEST_ID);
                m_strProfileId = objResponse.GetHeader(HttpMessageConstants.VERIFICATION_PROFILE);
                m_strContentStatus = objResponse.GetHeader(HttpMessageConstants.OVERALL_ASSERTION_STATUS);

                // ToUpper makes the comparison ignore case, so "success" or "Success" count as
                // SUCCESS and any other value becomes FAILED. A null STATUS header makes ToUpper
                // throw, and the outer catch passes that to SetError before the reason or the
                // parts are read.
                if (objResponse.GetHeader("STATUS").ToUpper().Equals("SUCCESS"))
                {
                    m_strResponseStatus = "SUCCESS";
                }
                else
                {
                    m_strResponseStatus = "FAILED";
                }
                // The reason is stored both in m_strReason and in the inherited m_strErrorMessage,
                // so both fields report the same text.
                if (objResponse.GetHeader(HttpMessageConstants.FAILURE_REASON) != null)
                {
                    m_strReason = objResponse.GetHeader(HttpMessageConstants.FAILURE_REASON);
                    m_strErrorMessage = m_strReason;
                    try
                    {
                        // The error code is the five characters from index 7, as in DSS mode. A
                        // reason shorter than 12 characters, or one with non-digits in that range,
                        // throws; the code then becomes -1 while the reason text is still kept.
                        m_iErrorCode = Convert.ToInt32(m_strErrorMessage.Substring(7, 5));
                    }
                    catch (Exception ex)
                    {
                        m_iErrorCode = -1;
                    }

                }

                // Only a non-empty form-data table replaces the VerifyInfo list; with no parts the
                // list keeps whatever it already held.
                Hashtable objFormData = objResponse.GetAllFormData();
                if (objFormData != null && objFormData.Count > 0)
                {
                    FormData objFData = null;
                    m_lstVerifyInfo = new ArrayList(objFormData.Count);
                    VerifyInfo objVerifyInfo = null;


                    // Hashtable key order is not defined. The order of VerifyInfo entries, and
                    // which part reaches the signature slot first, therefore follow the table's
                    // enumeration, not the order of parts in the message.
                    foreach (string strKey in objFormData.Keys)
                    {
                        System.Console.WriteLine("Key : " + strKey);
                        objFData = (FormData)objFormData[strKey];
                        Hashtable hshProperties = objFData.GetProperties();
                        // The try block sorts the part. It lands in the catch if its bytes fail to
                        // parse as an ASN.1 sequence starting with an object identifier, or if
                        // they match the tested identifier. For example, a part holding plain text
                        // throws in ReadObject or in one of the casts and becomes a signature
                        // candidate.
                        try
                        {
                            using (var asn1Input = new Asn1InputStream(objFData.GetData()))
                            {
                                var partSequence = (DerSequence)asn1Input.ReadObject();
                                var contentTypeOid = (DerObjectIdentifier)((Asn1Sequence)partSequence).GetObjectAt(0);
                                string strTypeOid = contentTypeOid.Id;
                                if (strTypeOid.Equals("1.2.840.113549.1.7.2", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // The throw sends this part into the catch below, which keeps
                                    // its bytes as the updated signature and skips the
                                    // Signer-Certificate entry.
                                    throw new Exception();//found SDA. Just bypassing
                                }
                            }
                            // This line runs only when the part is valid ASN.1 whose first element
                            // is an object identifier other than the one tested above. The part's
                            // bytes are then recorded under "Signer-Certificate" in its property
                            // table as Base64 text, as DSS mode keeps a certificate, and the part
                            // goes into the VerifyInfo list like any other.
                            hshProperties.Add("Signer-Certificate", Convert.ToBase64String(objFData.GetData()));
                        }
                        catch (Exception ex)
                        {
                            // Only the first part that reaches this catch is kept; later ones are
                            // ignored because the field is no longer null. An ArgumentException
                            // from Add, when the table already has a Signer-Certificate key, also
                            // lands here.
                            if (m_byteArrUpdatedSignature == null)
                            {
                                m_byteArrUpdatedSignature = objFData.GetData();
                            }

                        }


                        // A part with a property table is added here whichever path it took,
                        // including the part kept as the signature, so the list has one entry per
                        // part that has a table.
                        if (hshProperties != null)
                        {
                            objVerifyInfo = new VerifyInfo(hshProperties);
                            m_lstVerifyInfo.Add(objVerifyInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Fields assigned before the failure keep their values; SetError receives the
                // message and the exception.
                SetError(ex.Message, ex);
            }
        }

        /// <summary>
        /// Checks the overall result first, then reads the root's RequestID and Profile attributes.
        /// It then walks the Result and OptionalOutputs children by local name, so namespace
        /// prefixes do not matter here.
        /// </summary>
        private void ParseDSS(XmlDocument a_objDocument)
        {
            try
            {
                XmlNode xmlResponseNode = a_objDocument.DocumentElement;

                // Takes the text of the first child of the root's first child. The test is
                // case-sensitive: text without "Success" marks the response FAILED through
                // GetFailedResponse, but parsing continues, and GetResult later overwrites the
                // status with the raw ResultMajor text. A root with no children throws
                // NullReferenceException, which the catch below handles.
                String s = xmlResponseNode.FirstChild.FirstChild.InnerText;
                if (!s.Contains("Success"))
                    GetFailedResponse(xmlResponseNode.FirstChild);


                XmlAttributeCollection xmlAttributesCol = xmlResponseNode.Attributes;

                if (xmlAttributesCol["RequestID"] != null)
                {
                    m_strRequestId = xmlAttributesCol["RequestID"].Value;
                }
                if (xmlAttributesCol["Profile"] != null)
                {
                    m_strProfileId = xmlAttributesCol["Profile"].Value;
                }

                // Children are handled in document order. If OptionalOutputs comes before Result,
                // a ResultMessage overwrites the ContentVerifyInfo Reason rather than the reverse.
                XmlNodeList xmlChildList = xmlResponseNode.ChildNodes;
                foreach(XmlNode xmlChildNode in xmlChildList)
                {
                    switch (xmlChildNode.LocalName)
                    {
                        case "Result":
                            GetResult(xmlChildNode); 
                            break;
                        case "OptionalOutputs":
                            GetOptionalOutputs(xmlChildNode); 
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Writes the stack trace and message to the console before recording the error
                // through SetError.
                Console.Write(ex.StackTrace);
                Console.Write(ex.Message);
                SetError(ex.Message, ex);
            }
        }

        /// <summary>
        /// Copies ResultMajor into both the result-major field and the inherited response status,
        /// so in DSS mode the status is the full ResultMajor text rather than "SUCCESS" or
        /// "FAILED".
        /// </summary>
        private void GetResult(XmlNode a_xmlNode)
        {
            XmlNodeList xmlElementList = a_xmlNode.ChildNodes;
            foreach (XmlNode xmlElement in xmlElementList)
            {
                switch (xmlElement.LocalName)
                {
                    case "ResultMajor":
                        m_strResultMajor = xmlElement.InnerText;
                        m_strResponseStatus = xmlElement.InnerText;
                        break;
                    case "ResultMinor":
                        m_strResultMinor = xmlElement.InnerText;
                        break;
                    case "ResultMessage":
                        // ResultMessage sets the reason but not the inherited error message; in
                        // DSS mode only GetFailedResponse fills that message.
                        m_strReason = xmlElement.InnerText;
                        // The error code is the five characters from index 7. A message shorter
                        // than 12 characters, or non-numeric text there, leaves the code at -1
                        // while the reason text is still kept, as in HTTP mode.
                        try
                        {
                            m_iErrorCode = Convert.ToInt32(m_strReason.Substring(7, 5));
                        }
                        catch (Exception)
                        {
                            m_iErrorCode = -1;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads each known quality element from the text of its first child node, so an element
        /// without a child node throws NullReferenceException. Its IndependentAssurance and
        /// HashAlgQuality branches are the only writers of those two fields.
        /// </summary>
        private void ParseQualityLevel(XmlNode a_xmlNode)
        {
            XmlNodeList xmlElementList = a_xmlNode.ChildNodes;
            foreach (XmlNode xmlElement in xmlElementList)
            {
                switch (xmlElement.LocalName)
                {
                    case "CertificateQuality":
                        m_strCertificateQualityLevel = xmlElement.FirstChild.InnerText;
                        break;
                    case "IndependentAssurance":
                        m_strIndependentAssuranceLevel = xmlElement.FirstChild.InnerText;
                        break;
                    case "HashAlgQuality":
                        m_strHashAlgoQualityLevel = xmlElement.FirstChild.InnerText;
                        break;
                    case "PublicKeyAlgQuality":
                        m_strPublicKeyAlgoQualityLevel = xmlElement.FirstChild.InnerText;
                        break;
                }
            }
        }

        /// <summary>
        /// Walks each OptionalOutputs child by local name and fills the matching field; a later
        /// element with the same name overwrites an earlier one. Dates go through
        /// Convert.ToDateTime, which parses with the current culture and throws FormatException on
        /// unreadable text, ending the parse in ParseDSS's catch.
        /// </summary>
        private void GetOptionalOutputs(XmlNode a_xmlNode)
        {
            XmlNodeList xmlElementList = a_xmlNode.ChildNodes;
            foreach (XmlNode xmlElement in xmlElementList)
            {
                Console.WriteLine("Element Name : " + xmlElement.LocalName);
                switch (xmlElement.LocalName)
                {
                    case "VerificationTimeInfo":
                        // The first child gives the verification time and the last child gives the
                        // time instant; with a single child, both fields get the same value.
                        m_objVerificationTimeInfo = Convert.ToDateTime(xmlElement.FirstChild.InnerText);
                        m_calTimeInstant = Convert.ToDateTime(xmlElement.LastChild.InnerText);
                        break;
                    case "SigningTimeInfo":
                        m_objSigningTimeInfo = Convert.ToDateTime(xmlElement.FirstChild.InnerText);
                        break;
                    case "SignerIdentity":
                        m_strSignerIdentity = xmlElement.InnerText;
                        break;
                    case "TimestampedSignature":
                        {
                            // A missing Type attribute makes Attributes["Type"] null, so reading
                            // Value throws. The Base64 text sits two levels down, in the first
                            // child of the first child.
                            m_strUpdatedSignatureType = xmlElement.Attributes["Type"].Value;
                            m_byteArrUpdatedSignature = Convert.FromBase64String(xmlElement.FirstChild.FirstChild.InnerText);
                            Console.WriteLine("Timestamped signature " + m_byteArrUpdatedSignature);
                        }
                        break;
                    case "UpdatedSignature":
                        {
                            // Writes the same two fields as TimestampedSignature, so whichever of
                            // the two elements appears later is what the getters return.
                            m_strUpdatedSignatureType = xmlElement.Attributes["Type"].Value;
                            m_byteArrUpdatedSignature = Convert.FromBase64String(xmlElement.FirstChild.FirstChild.InnerText);
                            Console.WriteLine("Updated signature " + m_byteArrUpdatedSignature);
                        }
                        break;
                    case "VerificationReport":
                        // The VerificationReport constructor receives the whole element and does
                        // its own parsing.
                        m_objVerificationReport = new VerificationReport(xmlElement);
                        break;
                    case "ResponderIdentity":
                        // Only the text of the first child is kept.
                        m_strResponderName = xmlElement.FirstChild.InnerText;
                        break;
                    case "ContentVerifyInfo":
                        XmlAttributeCollection xmlAttrCol = xmlElement.Attributes;
                        // A missing OverallAssertionStatus attribute throws here. The match is
                        // exact and case-sensitive: "NotTrusted" and "Indeterminate" map to their
                        // constants, and any other value, such as "Trusted" or "notTrusted", maps
                        // to TRUSTED.
                        string strAssertionStatus = xmlAttrCol["OverallAssertionStatus"].Value;
                        switch (strAssertionStatus)
                        {
                            case "NotTrusted":
                                m_strContentStatus = CONTENT_STATUS_NOT_TRUSTED;
                                break;
                            case "Indeterminate":
                                m_strContentStatus = CONTENT_STATUS_INDETERMINATE;
                                break;
                            default:
                                m_strContentStatus = CONTENT_STATUS_TRUSTED;
                                break;
                        }
                        // Each VerifyInfo child adds one entry to the list through
                        // GetDssVerifyInfo; a Reason child replaces any reason set earlier.
                        XmlNodeList objXmlNodeList = xmlElement.ChildNodes;
                        foreach (XmlNode objXmlNode in objXmlNodeList)
                        {
                            switch (objXmlNode.LocalName)
                            {
                                case "VerifyInfo":
                                    GetDssVerifyInfo(objXmlNode);
                                    break;
                                case "Reason":
                                    m_strReason = objXmlNode.InnerText;
                                    break;
                            }
                        }
                        break;
                }
            }
        }

        /*
         * Returns the verification report from the response.
         * 
         * @return
         */
        public VerificationReport GetVerificationReport()
        {
            // Null unless DSS mode found a VerificationReport element.
            return m_objVerificationReport;
        }
        /*
        * Returns the timestamped signature OBJECT from the response.
        * 
        * @return
        */
        public byte[] GetTimeStampedSignatue()
        {
            // Returns the same field as GetUpdatedSignature.
            return m_byteArrUpdatedSignature;
        }
        /*
         * Returns the updated signature OBJECT from the response.
         * 
         * @return
         */
        public byte[] GetUpdatedSignature()
        {
            return m_byteArrUpdatedSignature;
        }

        /*
         * publishes the timestamped signature to the specified output stream
         *  
         * @param a_objOutStream
         * @throws Exception
         */
        public void PublishUpdatedSignature(Stream a_objOutStream)
        {
            // Writes the shared signature array through the Util helper; the array may come from
            // an HTTP part or from either DSS signature element.
            Util.Util.WriteToStream(m_byteArrUpdatedSignature, a_objOutStream);
        }
        /*
        * Returns the updated signature type from the response.
        * 
        * @return
        */
        public string GetUpdatedSignatureType()
        {
            // Set from the Type attribute of TimestampedSignature or UpdatedSignature in DSS mode.
            // HTTP mode does not set it, even when it captures signature bytes.
            return m_strUpdatedSignatureType;
        }

        /*
         * Returns verification time info from the response
         * 
         * @return
         */
        public DateTime GetVerificationTimeInfo()
        {
            // DSS mode only; DateTime.MinValue when VerificationTimeInfo was absent.
            return m_objVerificationTimeInfo;
        }

        /*
         * Returns the Signing Time Info from the response
         * 
         * @return
         */
        public DateTime GetSigningTimeInfo()
        {
            // DSS mode only, from the first child of SigningTimeInfo; DateTime.MinValue otherwise.
            return m_objSigningTimeInfo;
        }

        /*
         *  Parse the given xml Document to extract verification response 
         *  from the it.
         */
        private void ParseXML(XmlDocument a_objDocument)
        {
            try
            {
                // A root whose local name is "Fault", in any case, is read as a failure through
                // GetFailedResponse; any other root is read as a result.
                XmlNode xmlResponseNode = a_objDocument.DocumentElement;
                String s = xmlResponseNode.LocalName;
                if (s.ToUpper().Equals("FAULT"))
                {
                    GetFailedResponse(xmlResponseNode);
                }
                else
                {
                    XmlAttributeCollection xmlAttributesCol = xmlResponseNode.Attributes;

                    if (xmlAttributesCol["ResponseID"] != null)
                    {
                        m_strRequestId = xmlAttributesCol["ResponseID"].Value;
                    }
                    // The type starts empty, so an absent ResponseType attribute falls into the CV
                    // branch.
                    String strType = "";
                    if (xmlAttributesCol["ResponseType"] != null)
                    {
                        strType = xmlAttributesCol["ResponseType"].Value;
                    }
                    if (strType == "SV")
                    {
                        m_strResponseType = RESPONSE_TYPE_SV;
                    }
                    else
                    {
                        m_strResponseType = RESPONSE_TYPE_CV;
                    }

                    XmlNodeList xmlChildList = xmlResponseNode.ChildNodes;

                    // Children are matched by local name and processed in document order; elements
                    // with other names are skipped.
                    foreach (XmlNode xmlChildNode in xmlChildList)
                    {
                        switch (xmlChildNode.LocalName)
                        {
                            case "VASID":
                                m_strVasId = xmlChildNode.InnerText;
                                break;
                            case "QualityLevelResponse":
                                GetQualityLevelResponse(xmlChildNode);
                                break;
                            case "TimeInstant":
                                // Convert.ToDateTime parses with the current culture; text it
                                // cannot read throws and ends parsing through the catch below.
                                m_calTimeInstant = Convert.ToDateTime(xmlChildNode.InnerText);
                                break;
                            case "Version":
                                m_strVersion = xmlChildNode.InnerText;
                                break;
                            case "OriginatorInfo":
                                GetOriginatorInfo(xmlChildNode);
                                break;
                            case "ResultMajor":
                                // As in DSS mode, ResultMajor also becomes the response status, so
                                // the status carries the element's text rather than a fixed value.
                                GetResultMajor(xmlChildNode);
                                break;
                            case "ResultMinor":
                                GetResultMinor(xmlChildNode);
                                break;
                            case "ErrorCode":
                                string strErrorCode = xmlChildNode.InnerText;
                                break;
                            case "ContentsVerifyResult":
                                GetContentsVerifyResult(xmlChildNode);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including those rethrown from GetVerifyInfo, end the walk over the
                // remaining children and are passed to SetError.
                SetError(ex.Message, ex);
            }
        }

        /*
         * Returns verification response XMLDocument
         */
        public override XmlDocument ToXML()
        {
            // Returns null in HTTP mode unless an earlier Parse call set the document.
            return m_docVerificationResponse;
        }

        /*
         * Returns the Failed Response if any error occurred during the process
         * 
         * @param xmlNode
         */
        private void GetFailedResponse(XmlNode xmlNode)
        {
            // Marks the response FAILED before reading children, so the status is FAILED even when
            // none of the three elements is present. ResultMessage goes to the inherited error
            // message, not to the reason, and no error code is derived.
            m_strResponseStatus = "FAILED";
            XmlNodeList lstNode = xmlNode.ChildNodes;

            foreach (XmlNode node in lstNode)
            {
                switch (node.LocalName)
                {
                    case "ResultMajor":
                        m_strResultMajor = node.InnerText;
                        break;
                    case "ResultMinor":
                        m_strResultMinor = node.InnerText;
                        break;
                    case "ResultMessage":
                        m_strErrorMessage = node.InnerText;
                        break;
                }
            }
        }

        /// <summary>
        /// Matches on Name, which includes any namespace prefix, so a prefixed element such as
        /// x:CertificateQualityLevel is skipped. SignatureQualityLevel is stored in the public-key
        /// algorithm quality field.
        /// </summary>
        private void GetQualityLevelResponse(XmlNode xmlNode)
        {
            XmlNodeList lstNode = xmlNode.ChildNodes;
            foreach (XmlNode node in lstNode)
            {
                switch (node.Name)
                {
                    case "CertificateQualityLevel":
                        m_strCertificateQualityLevel = node.InnerText;
                        break;
                    case "SignatureQualityLevel":
                        m_strPublicKeyAlgoQualityLevel = node.InnerText;
                        break;
                }
            }
        }

        /// <summary>
        /// Also matches on the qualified Name; only OriginatorID and RespondAddress are kept.
        /// </summary>
        private void GetOriginatorInfo(XmlNode xmlNode)
        {
            XmlNodeList lstNode = xmlNode.ChildNodes;
            foreach (XmlNode node in lstNode)
            {
                switch (node.Name)
                {
                    case "OriginatorID":
                        m_strOriginatorId = node.InnerText;
                        break;
                    case "RespondAddress":
                        m_strRespondAddress = node.InnerText;
                        break;
                }
            }
        }

        private void GetResultMajor(XmlNode xmlNode)
        {
            m_strResultMajor = xmlNode.InnerText;
            // The response status takes the raw element text, so its value is whatever text the
            // server sent.
            m_strResponseStatus = xmlNode.InnerText;
        }

        private void GetResultMinor(XmlNode xmlNode)
        {
            m_strResultMinor = xmlNode.InnerText;
        }

        /// <summary>
        /// Each ContentVerifyInfo child sets the overall status with the same exact-match mapping
        /// as DSS mode. It then adds one VerifyInfo entry per VerifyInfo child through
        /// GetVerifyInfo. With several ContentVerifyInfo elements, the status of the last one
        /// remains, while their entries accumulate.
        /// </summary>
        private void GetContentsVerifyResult(XmlNode xmlNode)
        {
            XmlNodeList lstNode = xmlNode.ChildNodes;
            foreach (XmlNode node in lstNode)
            {
                string nodeName = node.Name;
                switch (nodeName)
                {
                    case "ContentVerifyInfo":
                        XmlAttributeCollection xmlAttrCol = node.Attributes;
                        // A ContentVerifyInfo without OverallAssertionStatus throws here, and
                        // ParseXML turns that into an error.
                        string strAssertionStatus = xmlAttrCol["OverallAssertionStatus"].Value;
                        switch (strAssertionStatus)
                        {
                            case "NotTrusted":
                                m_strContentStatus = CONTENT_STATUS_NOT_TRUSTED;
                                break;
                            case "Indeterminate":
                                m_strContentStatus = CONTENT_STATUS_INDETERMINATE;
                                break;
                            default:
                                m_strContentStatus = CONTENT_STATUS_TRUSTED;
                                break;
                        }
                        XmlNodeList lstChildNodes = node.ChildNodes;
                        foreach (XmlNode childNode in lstChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "VerifyInfo":
                                    GetVerifyInfo(childNode);
                                    break;
                                case "Reason":
                                    m_strReason = childNode.InnerText;
                                    break;
                            }
                        }
                        break;
                }
            }
        }

        /*
         *  Parses different XML-nodes from xmlNode2 and 
         *  sets its values to VerifyInfo object.
         *  
         * @param xmlNode2
         */
        private void GetVerifyInfo(XmlNode xmlNode2)
        {
            try
            {
                // Collects one VerifyInfo node's attributes and child elements into locals, builds
                // one VerifyInfo from them and appends it to the shared list. Child elements are
                // matched by qualified Name, so prefixed elements are ignored.
                string strId = null;
                string strAssertionStatus = null;
                ArrayList lstCertificateValues = new ArrayList();
                string strThisUpdate = null;
                string strNextUpdate = null;
                string strCertificate = null;
                string strFailReason = null;
                string strName = null;

                XmlAttributeCollection xmlAttrCol = xmlNode2.Attributes;
                string assertionStatus = "";
                if (xmlAttrCol["AssertionStatus"] != null)
                    assertionStatus = xmlAttrCol["AssertionStatus"].Value;
                if (xmlAttrCol["Id"] != null)
                    strId = xmlAttrCol["Id"].Value;
                // Only the exact values Valid, Invalid and Indeterminate are kept; any other text,
                // or a missing attribute, leaves the assertion status null.
                if (assertionStatus == "Valid")
                    strAssertionStatus = "Valid";
                else if (assertionStatus == "Invalid")
                    strAssertionStatus = "Invalid";
                else if (assertionStatus == "Indeterminate")
                    strAssertionStatus = "Indeterminate";
                XmlNodeList xmlNodeList = xmlNode2.ChildNodes;
                foreach (XmlNode xmlNode in xmlNodeList)
                {
                    switch (xmlNode.Name)
                    {
                        case "SignatureAuxInfo":
                            XmlNodeList lstAuxNode = xmlNode.ChildNodes;
                            foreach (XmlNode auxNode in lstAuxNode)
                            {
                                ResponseItem objRespItem = null;
                                string requestItemId = null;
                                string strValueType = null;
                                int iIntValue = -1;
                                string strStringValue = null;
                                byte[] base64Value = null;
                                ArrayList certificateValues = null;
                                XmlAttributeCollection auxNodeCol = auxNode.Attributes;
                                // Every SignatureAuxInfo child needs an Id attribute; without one,
                                // reading Value on null throws and the exception is rethrown to
                                // ParseXML.
                                string strValue = auxNodeCol["Id"].Value;
                                requestItemId = strValue;
                                // The Id only chooses a type label, and an Id not listed leaves
                                // the label null. The stored value depends on the first child's
                                // name below, so the two can disagree. For example, a CRLNumber Id
                                // is labelled IntValue, yet a StringValue child stores the text
                                // and leaves the integer at -1.
                                switch (strValue)
                                {
                                    case "KeyValue":
                                    case "HashAlgorithm":
                                    case "SKI":
                                    case "SignHash":
                                    case "ContentHash":
                                        strValueType = "Base64Value";
                                        break;
                                    case "X509CertificateChain":
                                        strValueType = "Certificate";
                                        break;
                                    case "X509CRL":
                                    case "OCSP":
                                    case "Timestamp":
                                    case "Content":
                                    case "CertificateQualityLevel":
                                    case "SignatureQualityLevel":
                                    case "KeyUsage":
                                    case "ExtendedKeyUsage":
                                    case "BasicConstraints":
                                    case "ValidFrom":
                                    case "ValidTo":
                                    case "CertificateSerialNumber":
                                    case "IssuerName":
                                    case "CRLUrl":
                                        strValueType = "StringValue";
                                        break;
                                    case "CRLNumber":
                                        strValueType = "IntValue";
                                        break;
                                }
                                XmlNode auxNodeChild = auxNode.FirstChild;
                                // A child with no nodes produces no ResponseItem at all.
                                if (auxNodeChild == null)
                                {
                                    continue;
                                }
                                // Values are read from the aux node's InnerText, which joins all
                                // of its descendant text. A first child with any other name, such
                                // as a text node, still yields a ResponseItem with every value at
                                // its default.
                                switch (auxNodeChild.Name)
                                {
                                    case "StringValue":
                                        strStringValue = auxNode.InnerText;
                                        break;
                                    case "Base64Value":
                                        base64Value = Convert.FromBase64String(auxNode.InnerText);
                                        break;
                                    case "IntValue":
                                        // Convert.ToInt32 throws on non-numeric or out-of-range
                                        // text, and the rethrown exception stops ParseXML.
                                        iIntValue = Convert.ToInt32(auxNode.InnerText);
                                        break;
                                    case "Certificate":
                                        certificateValues = new ArrayList();
                                        XmlNodeList lstCert = auxNodeChild.ChildNodes;
                                        // In XML mode each certificate is kept as text, not
                                        // decoded: one string per child of the Certificate
                                        // element.
                                        foreach (XmlNode subNode in lstCert)
                                        {
                                            certificateValues.Add(subNode.InnerText);
                                        }
                                        break;
                                }
                                objRespItem = new ResponseItem(requestItemId, strValueType, iIntValue, strStringValue, base64Value, certificateValues);
                                // Each ResponseItem, of any type, is added in document order to
                                // the list later passed to VerifyInfo.
                                lstCertificateValues.Add(objRespItem);
                            }
                            break;
                        case "CertificateValidityInfo":
                            {

                                // Only ValidityInfo and Certificate children are read; if several
                                // appear, the last ThisUpdate, NextUpdate and Certificate text
                                // wins.
                                XmlNodeList nodes = xmlNode.ChildNodes;
                                foreach (XmlNode node in nodes)
                                {
                                    if (node.Name == "ValidityInfo")
                                    {
                                        XmlNodeList xmlChildNodeList = node.ChildNodes;
                                        foreach (XmlNode child in xmlChildNodeList)
                                        {
                                            if (child.Name == "ThisUpdate")
                                            {
                                                strThisUpdate = child.InnerText;
                                            }
                                            if (child.Name == "NextUpdate")
                                            {
                                                strNextUpdate = child.InnerText;
                                            }
                                        }
                                    }
                                    if (node.Name == "Certificate")
                                    {
                                        strCertificate = node.InnerText;
                                    }
                                }
                                break;
                            }
                        case "FailureReason":
                            strFailReason = xmlNode.InnerText;
                            break;
                        case "Name":
                            strName = xmlNode.InnerText;
                            break;
                        case "HistoricalValidation":
                            XmlNodeList nl = xmlNode.ChildNodes;
                            foreach (XmlNode child in nl)
                            {
                                if (child.Name == "ValidDate")
                                {
                                    string strValidDate = child.InnerText;
                                }
                                if (child.Name == "ValidTime")
                                {
                                    string strValidTime = child.InnerText;
                                }
                            }
                            break;
                    }
                }
                // Fields not present in the node stay null; the list of response items is passed
                // even when it is empty.
                VerifyInfo verifyInfo = new VerifyInfo(strId, strAssertionStatus,
                        lstCertificateValues, strThisUpdate, strNextUpdate,
                        strCertificate, strFailReason, strName);
                m_lstVerifyInfo.Add(verifyInfo);
            }
            catch (Exception ex)
            {
                // The exception goes on to ParseXML's catch; entries already appended to the list
                // remain.
                throw ex;
            }
        }

        /*
         *  Parse different XML-nodes from xmlNode2 and 
         *  sets its values to VerifyInfo object.
         *  
         * @param xmlNode2
         */
        private void GetDssVerifyInfo(XmlNode xmlNode2)
        {
            try
            {
                // Does the same job as GetVerifyInfo for DSS mode, with three differences. It
                // matches children by LocalName, so prefixes are ignored. It reads ResponseItem
                // and QualityLevel children. It builds the VerifyInfo with the ten-argument
                // constructor, whose argument order differs from the XML-mode call.
                string strId = null;
                string strAssertionStatus = null;
                ArrayList lstCertificateValues = new ArrayList();
                string strCertificateQualityLevel = null;
                string strSigQualityLevel = null;
                string strHashAlgQualityLevel = null;
                string strPublicKeyAlgQualityLevel = null;
                string strFailReason = null;
                string strAssertionType = null;
                string strName = null;
                XmlAttributeCollection xmlAttrCol = xmlNode2.Attributes;
                string assertionStatus = "";
                if (xmlAttrCol["AssertionStatus"] != null)
                    assertionStatus = xmlAttrCol["AssertionStatus"].Value;
                if (xmlAttrCol["Id"] != null)
                    strId = xmlAttrCol["Id"].Value;
                // Same exact-match rule as in XML mode: any other value leaves the status null.
                if (assertionStatus == "Valid")
                    strAssertionStatus = "Valid";
                else if (assertionStatus == "Invalid")
                    strAssertionStatus = "Invalid";
                else if (assertionStatus == "Indeterminate")
                    strAssertionStatus = "Indeterminate";
                XmlNodeList xmlNodeList = xmlNode2.ChildNodes;
                foreach (XmlNode xmlNode in xmlNodeList)
                {
                    switch (xmlNode.LocalName)
                    {
                        case "ResponseItem":
                            {
                                ResponseItem objRespItem = null;
                                string requestItemId = null;
                                string strValueType = null;
                                int iIntValue = -1;
                                string strStringValue = null;
                                System.Byte[] base64Value = null;
                                ArrayList certificateValues = null;
                                XmlAttributeCollection auxNodeCol = xmlNode.Attributes;
                                // A ResponseItem without an Id attribute throws here, and the
                                // exception reaches ParseDSS's catch.
                                string strValue = auxNodeCol["Id"].Value;
                                requestItemId = strValue;

                                // The labels differ from XML mode: X509CRL, OCSP, Timestamp and
                                // Content are labelled Base64Value, and CRLNumber is labelled as a
                                // string.
                                switch (strValue)
                                {
                                    case "KeyValue":
                                    case "HashAlgorithm":
                                    case "X509CRL":
                                    case "SKI":
                                    case "OCSP":
                                    case "Timestamp":
                                    case "SignHash":
                                    case "ContentHash":
                                    case "Content":
                                        strValueType = "Base64Value";
                                        break;
                                    case "X509CertificateChain":
                                        strValueType = "Certificate";
                                        break;
                                    case "KeyUsage":
                                    case "ExtendedKeyUsage":
                                    case "BasicConstraints":
                                    case "ValidFrom":
                                    case "ValidTo":
                                    case "CertificateSerialNumber":
                                    case "IssuerName":
                                    case "CRLNumber":
                                        strValueType = "StringValue";
                                        break;
                                    case "Subject":
                                        strValueType = "StringValue";
                                        // The name is taken from a Subject item's whole text
                                        // before the empty-item check below, so it is kept even
                                        // when no ResponseItem is built for it. A later Subject
                                        // item overwrites it.
                                        strName = xmlNode.InnerText;
                                        break;
                                    case "CRLUrl":
                                        strValueType = "StringValue";
                                        break;
                                }
                                XmlNode auxNodeChild = xmlNode.FirstChild;
                                if (auxNodeChild == null)
                                {
                                    continue;
                                }
                                // Only StringValue, Base64Value and IntValue first children store
                                // a value. Any other first child, for example a Certificate
                                // element, yields an item with null values and an integer of -1.
                                switch (auxNodeChild.LocalName)
                                {
                                    case "StringValue":
                                        strStringValue = xmlNode.InnerText;
                                        break;
                                    case "Base64Value":
                                        // For chain, CRL and OCSP items, each child node is
                                        // decoded as its own Base64 byte array; other items decode
                                        // the whole InnerText as one array. For example, a chain
                                        // item with three Base64Value children gives a list of
                                        // three byte arrays, while a ContentHash item gives a
                                        // single array.
                                        if (!requestItemId.Equals("X509CertificateChain") &&
                                            !requestItemId.Equals("X509CRL") &&
                                            !requestItemId.Equals("OCSP"))
                                            base64Value = Convert.FromBase64String(xmlNode.InnerText);
                                        else
                                        {
                                            certificateValues = new ArrayList();
                                            XmlNodeList subList = xmlNode.ChildNodes;
                                            if (subList != null && subList.Count > 0)
                                            {
                                                for (int subNodeCount = 0; subNodeCount < subList.Count; subNodeCount++)
                                                {
                                                    XmlNode subNode = subList[subNodeCount];
                                                    certificateValues.Add(Convert.FromBase64String(subNode.InnerText));
                                                }
                                                // The assertion type takes the raw Base64 text of
                                                // the first child, not its decoded bytes.
                                                strAssertionType = subList[0].InnerText;
                                            }
                                        }
                                        break;
                                    case "IntValue":
                                        iIntValue = Convert.ToInt32(xmlNode.InnerText);
                                        break;
                                }
                                objRespItem = new ResponseItem(requestItemId, strValueType, iIntValue, strStringValue, base64Value, certificateValues);
                                lstCertificateValues.Add(objRespItem);
                                break;
                            }
                        case "QualityLevel":
                            {
                                // QualityLevel values are kept per VerifyInfo entry and do not
                                // change the response-level quality fields; IndependentAssurance
                                // is stored in the signature-quality slot.
                                XmlNodeList subNodeList = xmlNode.ChildNodes;

                                foreach (XmlNode subNode in subNodeList)
                                {
                                    switch (subNode.LocalName)
                                    {
                                        case "CertificateQuality":
                                            strCertificateQualityLevel = subNode.InnerText;
                                            break;
                                        case "IndependentAssurance":
                                            strSigQualityLevel = subNode.InnerText;
                                            break;
                                        case "HashAlgQuality":
                                            strHashAlgQualityLevel = subNode.InnerText;
                                            break;
                                        case "PublicKeyAlgQuality":
                                            strPublicKeyAlgQualityLevel = subNode.InnerText;
                                            break;
                                    }
                                }
                                break;
                            }
                        case "FailureReason":
                            strFailReason = xmlNode.InnerText;
                            break;
                    }
                }
                // Absent values stay null. The ResponseItem list goes first, then the id and
                // status, the four quality levels, the assertion type, the name and the failure
                // reason.
                VerifyInfo verifyInfo = new VerifyInfo(lstCertificateValues, strId, strAssertionStatus,
                        strCertificateQualityLevel, strSigQualityLevel, strHashAlgQualityLevel,
                        strPublicKeyAlgQualityLevel, strAssertionType, strName, strFailReason);
                m_lstVerifyInfo.Add(verifyInfo);
            }
            catch (Exception ex)
            {
                // The exception goes on to ParseDSS's catch, which stops the remaining output
                // elements; entries already appended stay in the list.
                throw ex;
            }
        }
    }
}
