/*
 * Builds an XKMS ValidateRequest for one certificate or chain. The setters only store values:
 * respond-with URIs, key usages, use-key-with pairs, opaque client data, a time instant and
 * certificate bytes. Nothing is written until ToXML calls Generate, which writes the root element
 * with an XmlWriter into a string and then reparses that string into an XmlDocument.
 * GetValidateRequestType writes the body. The same body is written inside this class's own root
 * element and inside each ValidateRequest element a CompoundRequest produces. Server replies
 * become ValidateResult objects through the two ParseResponse overrides, one for a response
 * document and one for an error.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Util;


namespace Com.Dallanix.ADSS.Client.API.XKMS
{
    /// <summary>
    /// Single certificate validation request. Also writes its body into a CompoundRequest through
    /// GetValidateRequestType.
    /// </summary>
    public class ValidateRequest : Request
    {
        /// <summary>
        /// Values for the constructor and AddRespondWith. Each is written as the text of one
        /// RespondWith element, in the order it was added.
        /// </summary>
        public static string RESPONDWITH_KEYNAME = "http://www.w3.org/2002/03/xkms#KeyName";
        public static string RESPONDWITH_KEYVALUE = "http://www.w3.org/2002/03/xkms#KeyValue";
        public static string RESPONDWITH_X509CERT = "http://www.w3.org/2002/03/xkms#X509Cert";
        public static string RESPONDWITH_X509CHAIN = "http://www.w3.org/2002/03/xkms#X509Chain";
        public static string RESPONDWITH_X509CRL = "http://www.w3.org/2002/03/xkms#X509CRL";
        public static string RESPONDWITH_OCSP = "http://www.w3.org/2002/03/xkms#OCSP";
        public static string RESPONDWITH_SPKI = "http://www.w3.org/2002/03/xkms#SPKI";
        public static string RESPONDWITH_EIDQUALITY = "http://www.lsp.eu/2009/04/xkmsExt#edIDQuality";
        public static string RESPONDWITH_OCSPNOCACHE = "http://www.lsp.eu/2009/04/xkmsExt#OCSPNoCache";
        public static string RESPONDWITH_VALIDATIONDETAILS = "http://www.lsp.eu/2009/04/xkmsExt#ValidationDetails";

        /// <summary>
        /// Values for AddKeyUsage. Each is written as one KeyUsage element inside QueryKeyBinding,
        /// after TimeInstant.
        /// </summary>
        public static string KEYUSAGE_ENCRYPTION = "http://www.w3.org/2002/03/xkms#Encryption";
        public static string KEYUSAGE_SIGNATURE = "http://www.w3.org/2002/03/xkms#Signature";
        public static string KEYUSAGE_EXCHANGE = "http://www.w3.org/2002/03/xkms#Exchange";

        /// <summary>
        /// Application values for AddUseKeyWith, written as the Application attribute of a
        /// UseKeyWith element.
        /// </summary>
        public static string USEKEYWITH_SMIME = "urn:ietf:rfc:2633";
        public static string USEKEYWITH_TLS_HTTPS = "urn:ietf:rfc:2818";
        public static string USEKEYWITH_TLS_SMTP = "urn:ietf:rfc:2487";
        public static string USEKEYWITH_PKIX = "urn:ietf:rfc:2459";

        /// <summary>
        /// Holds certificate bytes as byte[] elements, written in list order as X509Certificate
        /// elements. It stays null until a SetKeyInfo overload runs.
        /// </summary>
        private ArrayList m_arrListCertificateToValidateChain;
        private string m_strProfileId;
        private string m_strOpaqueClientData;

        /// <summary>
        /// Never reassigned after this initializer, so it can't be null while writing.
        /// </summary>
        private ArrayList m_lstRespondWith = new ArrayList();
        /// <summary>
        /// DateTime.MinValue means "no time instant", so it cannot be sent as a real value.
        /// </summary>
        private DateTime m_dtTime = DateTime.MinValue;
        private ArrayList m_lstKeyUsage = new ArrayList();
        /// <summary>
        /// Maps application to identifier. A key can appear only once, so one application carries
        /// one identifier.
        /// </summary>
        private Hashtable m_htUseKeyWith = new Hashtable();

        /// <summary>
        /// At least one RespondWith value is always present, from this constructor.
        /// </summary>
        public ValidateRequest(string a_strRespondWith) : base("ADSS-ClientSDK-XKMS-Client")
        {
            // A null argument is still stored and becomes an empty RespondWith element, because
            // WriteString writes nothing for null.
            m_lstRespondWith.Add(a_strRespondWith);
        }

        public void AddRespondWith(string a_strRespondWith)
        {
            m_lstRespondWith.Add(a_strRespondWith);
        }

        /// <summary>
        /// Replaces any chain set before with a single certificate.
        /// </summary>
        public void SetKeyInfo(byte[] a_byteCertificateToValidate)
        {
            m_arrListCertificateToValidateChain = new ArrayList();
            // On the fresh empty list, inserting at index 0 gives a one-element list, so this
            // certificate is the only X509Certificate written.
            m_arrListCertificateToValidateChain.Insert(0, a_byteCertificateToValidate);
        }

        public void SetKeyInfo(string a_strCertFilePath)
        {
            m_arrListCertificateToValidateChain = new ArrayList();
            // The file is read when this method is called, not when the request is generated.
            m_arrListCertificateToValidateChain.Insert(0, (Util.Util.ReadFile(a_strCertFilePath)));
        }

        /// <summary>
        /// Keeps the caller's list by reference. Each element must be a byte[], or writing fails
        /// with InvalidCastException.
        /// </summary>
        public void SetKeyInfo(ArrayList a_arrListCertificateToValidateList)
        {
            m_arrListCertificateToValidateChain = a_arrListCertificateToValidateList;
        }

        public void SetTimeInstant(DateTime a_dtTime)
        {
            // Passing DateTime.MinValue again turns the TimeInstant element off.
            m_dtTime = a_dtTime;
        }

        public void SetOpaqueClientData(string a_strOpaqueClientData)
        {
            m_strOpaqueClientData = a_strOpaqueClientData;
        }

        public void SetProfileId(string a_strProfileId)
        {
            m_strProfileId = a_strProfileId;
        }

        public void SetOriginatorId(string a_strOriginatorId)
        {
            // Stored in the base Request's field. Neither Generate nor GetValidateRequestType
            // writes it into the XML.
            m_strOriginatorId = a_strOriginatorId;
        }

        public void AddKeyUsage(string a_strKeyUsage)
        {
            m_lstKeyUsage.Add(a_strKeyUsage);
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException on a duplicate application name, so each
        /// application can carry only one identifier.
        /// </summary>
        public void AddUseKeyWith(string a_strApplication, string a_strIdentifier)
        {
            // A null application throws ArgumentNullException here. A null identifier is accepted
            // now, but calling ToString on it fails later in GetValidateRequestType.
            m_htUseKeyWith.Add(a_strApplication, a_strIdentifier);
        }

        protected override Response ParseResponse(Object a_objDocument)
        {
            // Passes on the expected response signing certificates, so the result can check the
            // reply's signer against them.
            ValidateResult objValidateResult = new ValidateResult(m_objResponseSigningCertificates);
            objValidateResult.Parse(a_objDocument);
            return objValidateResult;
        }

        protected override Response ParseResponse(String a_strErrorMessage, Exception a_ex)
        {
            // This result carries only the message and exception; there is no document to parse.
            ValidateResult objValidateResult = new ValidateResult(a_strErrorMessage, a_ex);
            return objValidateResult;
        }

        public override XmlDocument ToXML()
        {
            XmlDocument xDoc = new XmlDocument();

            string strValidateRequest = Generate();

            // Generate's wrapped exception passes through unchanged. Text that is not well formed
            // makes LoadXml throw XmlException.
            xDoc.LoadXml(strValidateRequest);

            return xDoc;
        }

        private string Generate()
        {
            StringBuilder adssValidateRequest = new StringBuilder();

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                XmlWriter objValidateRequest = XmlWriter.Create(adssValidateRequest, settings);

                // This must come before the root element. The encoding it names is only text,
                // since the output is a .NET string.
                objValidateRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
                // Binds ns3 to the XKMS namespace. Every later element written with prefix ns3 and
                // a null namespace depends on this binding.
                objValidateRequest.WriteStartElement("ns3", "ValidateRequest", "http://www.w3.org/2002/03/xkms#");
                objValidateRequest.WriteAttributeString("xmlns", "ns2", null, "http://www.w3.org/2000/09/xmldsig#");
                objValidateRequest.WriteAttributeString("xmlns", "ns4", null, "http://www.w3.org/2001/04/xmlenc#");
                objValidateRequest.WriteAttributeString("xmlns", "ns5", null, "http://www.lsp.eu/2009/04/xkmsExt#");
                objValidateRequest.WriteAttributeString("xmlns", "ns6", null, "http://www.dallanix.com/xkms");

                if (m_strRequestId != null && !m_strRequestId.Equals(""))
                {
                    objValidateRequest.WriteAttributeString("Id", m_strRequestId);
                }
                if (m_strRespondAddress != null && !m_strRespondAddress.Equals(""))
                {
                    objValidateRequest.WriteAttributeString("Service", m_strRespondAddress);
                }

                // The root is still open, so the Id and Service attributes above stay on it and
                // the body goes inside it.
                GetValidateRequestType(objValidateRequest);

                objValidateRequest.WriteEndElement();

                // Flush and Close push any buffered text into the StringBuilder before ToString
                // reads it. Without them the returned string could be cut short.
                objValidateRequest.Flush();
                objValidateRequest.Close();
            }
            catch (Exception ex)
            {
                // GetValidateRequestType already wraps its own failures, so the root cause can sit
                // two inner exceptions deep.
                throw new Exception("Unable to create validate request soap envelope", ex);
            }

            return adssValidateRequest.ToString();
        }

        /// <summary>
        /// Writes the request's child elements into an open ValidateRequest element. The element
        /// order follows the schema: OpaqueClientData, RespondWith, then QueryKeyBinding, so
        /// reordering these blocks changes the message.
        /// </summary>
        public void GetValidateRequestType(XmlWriter a_objValidateRequest)
        {
            try
            {
                // Only null skips this block. An empty string still writes empty OpaqueClientData
                // and OpaqueData elements.
                if (m_strOpaqueClientData != null)
                {
                    a_objValidateRequest.WriteStartElement("ns3", "OpaqueClientData", null);
                    a_objValidateRequest.WriteStartElement("ns3", "OpaqueData", null);
                    a_objValidateRequest.WriteString(m_strOpaqueClientData);
                    a_objValidateRequest.WriteEndElement();
                    a_objValidateRequest.WriteEndElement();
                }

                // The constructor always adds one value, so at least one RespondWith element is
                // written.
                if (m_lstRespondWith != null && m_lstRespondWith.Count > 0)
                {
                    for (int iCount = 0; iCount < m_lstRespondWith.Count; iCount++)
                    {
                        a_objValidateRequest.WriteStartElement("ns3", "RespondWith", null);
                        // Each element was added as a string, so the cast matches what the
                        // constructor and AddRespondWith store.
                        a_objValidateRequest.WriteString((String)m_lstRespondWith[iCount]);
                        a_objValidateRequest.WriteEndElement();
                    }
                }

                // QueryKeyBinding, KeyInfo and X509Data are always written, so with no certificate
                // set the X509Data element is empty.
                a_objValidateRequest.WriteStartElement("ns3", "QueryKeyBinding", null);
                // KeyInfo and X509Data use the ns2 prefix, the XML signature namespace declared on
                // the root.
                a_objValidateRequest.WriteStartElement("ns2", "KeyInfo", null);
                a_objValidateRequest.WriteStartElement("ns2", "X509Data", null);

                if (m_arrListCertificateToValidateChain != null && m_arrListCertificateToValidateChain.Count > 0)
                {
                    for (int iCount = 0; iCount < m_arrListCertificateToValidateChain.Count; iCount++)
                    {
                        a_objValidateRequest.WriteStartElement("ns2", "X509Certificate", null);
                        // Index 0 is written first. The single-certificate SetKeyInfo overloads
                        // put their certificate there.
                        a_objValidateRequest.WriteString(Util.Util.Encode((byte[])m_arrListCertificateToValidateChain[iCount]));
                        a_objValidateRequest.WriteEndElement();
                    }
                }

                // Closes X509Data and then KeyInfo; QueryKeyBinding stays open for the
                // TimeInstant, KeyUsage and UseKeyWith children.
                a_objValidateRequest.WriteEndElement();

                // This closes KeyInfo. The next WriteEndElement call in this method, at the end,
                // closes QueryKeyBinding.
                a_objValidateRequest.WriteEndElement();

                if (m_dtTime != DateTime.MinValue)
                {
                    // TimeInstant goes before KeyUsage and UseKeyWith, all inside QueryKeyBinding.
                    a_objValidateRequest.WriteStartElement("ns3", "TimeInstant", null);
                    // The "zzz" specifier writes the local UTC offset, for example
                    // 2020-01-02T03:04:05+01:00. A UTC-kind value also gets the local offset, not
                    // Z.
                    a_objValidateRequest.WriteAttributeString("Time", m_dtTime.ToString("yyyy-MM-ddTHH:mm:sszzz")??"");
                    a_objValidateRequest.WriteEndElement();
                }

                if (m_lstKeyUsage != null && m_lstKeyUsage.Count > 0)
                {
                    for (int iCount = 0; iCount < m_lstKeyUsage.Count; iCount++)
                    {
                        a_objValidateRequest.WriteStartElement("ns3", "KeyUsage", null);
                        a_objValidateRequest.WriteString((String)m_lstKeyUsage[iCount]);
                        a_objValidateRequest.WriteEndElement();
                    }
                }

                // Hashtable enumeration order is not insertion order, so the UseKeyWith elements
                // may come out in any order.
                ICollection keyColl = m_htUseKeyWith.Keys;

                // A Hashtable's Keys collection is not null, so only the count decides whether any
                // UseKeyWith is written.
                if (keyColl != null && keyColl.Count > 0)
                {
                    foreach (string strKey in keyColl)
                    {
                        a_objValidateRequest.WriteStartElement("ns3", "UseKeyWith", null);
                        string strApplication = strKey;
                        // Value lookup by the enumerated key. For example,
                        // AddUseKeyWith(USEKEYWITH_TLS_HTTPS, "host") gives Application set to
                        // that URN and Identifier "host".
                        string strKeyValue = m_htUseKeyWith[strKey].ToString();
                        a_objValidateRequest.WriteAttributeString("Application", strApplication);
                        a_objValidateRequest.WriteAttributeString("Identifier", strKeyValue);
                        a_objValidateRequest.WriteEndElement();
                    }
                }
                // Closes QueryKeyBinding; the caller closes the enclosing ValidateRequest.
                a_objValidateRequest.WriteEndElement();
            }
            catch (Exception a_ex)
            {
                // When this runs inside a CompoundRequest, that class's own catch wraps this
                // exception once more.
                throw new Exception("Unable to create validate request soap envelope", a_ex);
            }
        }
    }
}
