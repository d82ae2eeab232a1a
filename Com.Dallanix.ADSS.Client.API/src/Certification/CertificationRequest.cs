/*
 * Builds one certification request from values the caller sets, then sends it over HTTP either as
 * an XML message or as a base64-wrapped CMC structure posted in a multipart body. The caller
 * constructs it with an originator ID and a request type, calls the setters, and then calls Send,
 * which picks the transport from the request mode. The XML path runs ToXML, which calls Generate
 * and the Write helpers in a fixed order and keeps the built document. The CMC path runs ToCMC,
 * posts the encoded bytes and decodes the base64 reply. Both paths put the reply, the mode and the
 * request type in one list and pass it to ParseResponse, which wraps it in a
 * CertificationResponse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Certification.CMC;
using Com.Dallanix.ADSS.Client.API.Certification;
using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Util;
using Org.BouncyCastle.Math;
using Com.Dallanix.ADSS.Client.API.Exceptions;


namespace Com.Dallanix.ADSS.Client.API.Certification
{
    /// <summary>
    /// This class create certification request packet
    /// The request is send to ADSS Server to create certificate
    /// </summary>
    public class CertificationRequest : Request
    {
        /**
        * Certification Request Modes
        */

        public static int XML = 1;
        /// <summary>
        /// Only CMC changes the transport in Send. XML and XML_NON_JAXB both fall into the XML
        /// branch there, so the two modes build the same message and send it the same way.
        /// </summary>
        public static int CMC = 2;
        public static int XML_NON_JAXB = 3;

        /**
        * PKI Request Modes
        */
        public static String FULL_PKI_REQUEST = "FULL";
        /// <summary>
        /// Send compares the upper-cased PKI mode with SIMPLE, so any casing of "simple" selects
        /// the PKCS#10 upload. Every other value, including an unknown string, is handled as a full
        /// request.
        /// </summary>
        public static String SIMPLE_PKI_REQUEST = "SIMPLE";

        /**
        * Element IDs for setting subject DN and other certificate elements.
        */
        public static String SUBJECT_DN = "SUBJECT_DN";
        /// <summary>
        /// These IDs are keys for OverrideProfileAttribute. WriteProfileAttributes parses only
        /// SUBJECT_DN into RDN entries; every other key is written with its value as a plain
        /// StringValue. The VALIDITY_UNIT_* strings are values for the VALIDITY_UNIT key, not keys
        /// themselves.
        /// </summary>
        public static String KEY_SIZE = "KEY_SIZE";
        public static String KEY_TYPE = "KEY_TYPE";
        public static String VALIDITY_PERIOD = "VALIDITY_PERIOD";
        public static String VALIDITY_UNIT = "VALIDITY_UNIT";
        public static String VALIDITY_UNIT_MINUTES = "MINS";
        public static String VALIDITY_UNIT_HOURS = "HOURS";
        public static String VALIDITY_UNIT_DAYS = "DAYS";
        public static String VALIDITY_UNIT_MONTHS = "MONTHS";
        public static String VALIDITY_UNIT_YEARS = "YEARS";

        /// <summary>
        /// Values for AddRespondWithItem. Each added item is written verbatim as one ResponseItemID
        /// element, and nothing here checks that an item is one of these constants.
        /// </summary>
        public static String RESPOND_WITH_CERTIFICATE = "CERTIFICATE";
        public static String RESPOND_WITH_PKCS_7 = "PKCS_7";
        public static String RESPOND_WITH_PKCS_12 = "PKCS_12";
        public static String RESPOND_WITH_PKCS_10 = "PKCS_10";
        public static String RESPOND_WITH_EXPIRY_DATE = "EXPIRY_DATE";
        public static String RESPOND_WITH_PASSWORD = "PASSWORD";

        /// <summary>
        /// The request type drives much of the output. ToCMC accepts only CREATE and REVOKE.
        /// WriteCertificateInfo adds NEW_PASSWORD for CHANGE_PASSWORD and revocation fields for
        /// REVOKE. GET_PROFILE_INFO changes how the constructor stores its third argument, what
        /// Send validates, and which empty elements are written.
        /// </summary>
        public static String REQUEST_TYPE_CREATE_CERTIFICATE = "CREATE";
        public static String REQUEST_TYPE_RENEW_CERTIFICATE = "RENEW";
        public static String REQUEST_TYPE_REKEY_CERTIFICATE = "REKEY";
        public static String REQUEST_TYPE_CHANGE_PASSWORD = "CHANGE_PASSWORD";
        public static String REQUEST_TYPE_DELETE_CERTIFICATE = "DELETE";
        public static String REQUEST_TYPE_RECOVER_KEY = "RECOVER_KEY";

        public static String REQUEST_TYPE_REVOKE = "REVOKE";
        public static String REQUEST_TYPE_IMPORT_CERTIFICATE = "IMPORT";
        public static String REQUEST_TYPE_AUTHORIZE_CERTIFICATE = "AUTHORIZE";
        public static String REQUEST_TYPE_GET_PROFILE_INFO = "GET_PROFILE_INFO";
        public static String REQUEST_TYPE_UNAUTHORIZE_CERTIFICATE = "UNAUTHORIZE";

        /**
         * Element IDs for Subject Alternative Name 
		 */

        public static String SUBJECT_ALTERNATIVE_NAME = "SUBJECT_ALTERNATIVE_NAME";
        /// <summary>
        /// WriteCertificateInfo emits only these five names. An alternative name added under any
        /// other key, or under one of these in a different case, stays in the list but is left out
        /// of the XML.
        /// </summary>
        public static String RFC_822_NAME = "rfc822Name";
        public static String D_NS_NAME = "dNSName";
        public static String I_P_ADDRESS = "iPAddress";
        public static String UNIFORM_RESOURCE_IDENTIFIER = "uniformResourceIdentifier";
        public static String OTHER_NAME = "otherName";

        /// <summary>
        /// The chosen reason is written as REVOCATION_REASON in the XML path and passed to
        /// CmcRevocationRequest in the CMC path. certificateHold is the only reason that also
        /// carries a hold instruction code.
        /// </summary>
        public static String REVOCATION_REASON_UNSPECIFIED = "unspecified";        
        public static String REVOCATION_REASON_KEYCOMPROMISE = "keyCompromise";
        public static String REVOCATION_REASON_CACOMPROMISE = "cACompromise";
        public static String REVOCATION_REASON_AFFILIATIONCHANGED = "affiliationChanged";
        public static String REVOCATION_REASON_SUPERSEDED = "superseded";
        public static String REVOCATION_REASON_CESSATION_OF_OPERATION = "cessationOfOperation";
        public static String REVOCATION_REASON_CERTIFICATE_HOLD = "certificateHold";
        public static String REVOCATION_REASON_REMOVE_FROM_CRL = "removeFromCRL";
        public static String REVOCATION_REASON_PRIVILEGEWITHDRAWN = "privilegeWithdrawn";
        public static String REVOCATION_REASON_AACOMPROMISE = "aACompromise";

        //HoldInstruction code
        public static String HOLD_INSTRUCTION_NONE = "id-holdinstruction-none";
        /// <summary>
        /// A hold code is appended to the reason after a comma only when the reason is
        /// certificateHold, giving for example "certificateHold,id-holdinstruction-callissuer".
        /// With any other reason the code is ignored.
        /// </summary>
        public static String HOLD_INSTRUCTION_CALLISSUER = "id-holdinstruction-callissuer";
        public static String HOLD_INSTRUCTION_REJECT = "id-holdinstruction-reject";

        /// <summary>
        /// Selects the transport in Send. It starts as XML and changes only through SetRequestMode,
        /// which rejects values that IsRequestModeValid refuses.
        /// </summary>
        private int m_iRequestMode= XML;
        private X509Certificate2 sslX509Certificate2 = null;
        /// <summary>
        /// Written as the root's ProfileID attribute. For GET_PROFILE_INFO it is filled from the
        /// constructor's third argument and must be non-empty before Send. In CMC mode it is posted
        /// as the certificate_profile part when set; in full mode that happens only for CREATE
        /// requests.
        /// </summary>
        private string m_strProfileId;
        /// <summary>
        /// Sent as the ALIAS element in the XML path. In a CMC revocation the same string is parsed
        /// as the decimal serial number of the certificate to revoke.
        /// </summary>
        private string m_strCertAlias;
        private string m_strUserId;
        /// <summary>
        /// Certificate sent as base64 DER in the CERTIFICATE element. The first constructor refuses
        /// to start without it, while the alias constructor leaves it null until a SetCertificate
        /// overload is called.
        /// </summary>
        private X509Certificate m_objCertificate;
        private string m_strAuthCertAlias;
        private string m_strPKCS12Password;
        /// <summary>
        /// Written as NEW_PASSWORD only for CHANGE_PASSWORD requests. If it is left null, that
        /// element is still written, but with empty content.
        /// </summary>
        private string m_strPKCS12NewPassword = null;
        /// <summary>
        /// Full or simple CMC mode, defaulting to full. It chooses the file name and content type
        /// of the posted request part and is passed unchanged to CmcEnrollmentRequest.
        /// </summary>
        private string m_strPKIRequestMode = FULL_PKI_REQUEST;
        /// <summary>
        /// Profile attribute overrides keyed by attribute ID. Because this is a Hashtable, adding
        /// an ID twice throws, and the ProfileAttribute elements come out in table order rather
        /// than in the order they were added.
        /// </summary>
        private Hashtable m_htAttributesTBOverridden;
        /// <summary>
        /// Response item IDs in the order they were added. Duplicates are kept and written twice.
        /// </summary>
        private ArrayList m_listRespondWithItems;
        /// <summary>
        /// Matched against the REQUEST_TYPE_* constants in two ways. The constructor and the
        /// GET_PROFILE_INFO checks compare exactly. ToCMC, CHANGE_PASSWORD and REVOKE ignore case.
        /// Passing the constants as they are keeps every check in agreement.
        /// </summary>
        private string m_strRequestType = null;
        private byte[] m_byteArrPKCS12;
        private byte[] m_byteArrPKCS7;
        private byte[] m_byteArrPKCS10;
        /// <summary>
        /// Required by ToCMC for a revocation. It is never written into the XML message.
        /// </summary>
        private string m_strIssuerDN = null;
        /// <summary>
        /// Defaults to unspecified, so a REVOKE request carries a reason even if
        /// SetRevocationReason is never called.
        /// </summary>
        private string m_strRevocationReason = REVOCATION_REASON_UNSPECIFIED;
        /// <summary>
        /// Created by the first AddSubjectAlternativeName call and null until then.
        /// WriteCertificateInfo treats a null list the same as an empty one.
        /// </summary>
        private ArrayList m_listSubjectAlternativeName = null;
        /// <summary>
        /// Free text written as INVALIDITY_DATE, and only for REVOKE requests. No date format is
        /// checked here.
        /// </summary>
        private string m_strInvalidityDate = null;
        private string m_strOnholdInstructionCode = HOLD_INSTRUCTION_NONE;
        /// <summary>
        /// Written as the CertificateID attribute of the root element, whatever the request type.
        /// </summary>
        private string m_strCertificateId;

        /**
         * Constructor
         * @param a_strOriginatorId
         * @param a_strRequestType
         * @param a_objCert
         */
        public CertificationRequest(string a_strOriginatorId, string a_strRequestType,X509Certificate a_objCert) : base( a_strOriginatorId)
        {
            // The missing certificate is rejected before any field is assigned. This throws a
            // plain Exception, not an ArgumentException, so callers that catch only argument
            // errors will not see it.
            if (a_objCert == null)
            {
                throw new System.Exception("certification path is required");
            }
            m_strRequestType = a_strRequestType;
            m_objCertificate = a_objCert;
            // Both collections are created in each constructor so that AddRespondWithItem and
            // OverrideProfileAttribute can add to them without null checks.
            m_listRespondWithItems = new ArrayList();
            m_htAttributesTBOverridden = new Hashtable();
        }

        /**
         * Constructor
         * @param a_strOriginatorId
         * @param a_strRequestType
         * @param a_strCertAlias
         */
        public CertificationRequest(string a_strOriginatorId, string a_strRequestType, string a_strCertAlias) : base(a_strOriginatorId)
        {
            m_strRequestType = a_strRequestType;
            // The third argument is a profile ID for GET_PROFILE_INFO and a certificate alias for
            // every other type. The test is exact and case-sensitive, so "get_profile_info" would
            // be stored as an alias instead.
            if (a_strRequestType.Equals(REQUEST_TYPE_GET_PROFILE_INFO))
            {
                m_strProfileId = a_strCertAlias;
            }
            else
            {
                m_strCertAlias = a_strCertAlias;
            }
            m_listRespondWithItems = new ArrayList();
            m_htAttributesTBOverridden = new Hashtable();
        }

        /**
         * Set Profile Id
         * @param a_strProfileId
         */
        public void SetProfileId(string a_strProfileId)
        {
            m_strProfileId = a_strProfileId;
        }


        /**
         * Set User ID
         * @param a_strUserId
         */
        public void SetUserId(string a_strUserId)
        {
            m_strUserId = a_strUserId;
        }

        /**
         * Set Certificate ID 
         * @param a_strCertificateId
         */
        public void SetCertificateId(string a_strCertificateId)
        {
            m_strCertificateId = a_strCertificateId;
        }

        /**
         * Set PKCS#12 password
         * @param a_strPKCS12Password
         */
        public void SetPkcs12Password(string a_strPKCS12Password)
        {
            m_strPKCS12Password = a_strPKCS12Password;
        }

        /**
         * Set PKCS#12 new password
         * @param a_strPKCS12NewPassword
         */
        public void SetPkcs12NewPassword(string a_strPKCS12NewPassword)
        {
            m_strPKCS12NewPassword = a_strPKCS12NewPassword;
        }

        /**
         * Set certificate
         * @param a_objCertificate
         */
        public void SetCertificate(X509Certificate a_objCertificate)
        {
            m_objCertificate = a_objCertificate;
        }

        /**
         * Set Certificate To Import
         * Read Certificate from file path and set to request
         * @param a_strCertificateFilePath
         */
        public void SetCertificate(string a_strCertificateFilePath)
        {
            // CreateFromCertFile reads the file at call time, so a missing or unreadable file
            // fails here and not at Send. The result replaces any certificate set earlier.
            m_objCertificate = X509Certificate.CreateFromCertFile(a_strCertificateFilePath);
        }

        /**
         * Set PKCS12 
         * @param a_byteArrPKCS12
         */
        public void SetPKCS12(byte[] a_byteArrPKCS12)
        {
            m_byteArrPKCS12 = a_byteArrPKCS12;
        }

        /**
         * Set Certifiate To Import as PKCS12
         * Read Certification from file and set to request
         * @param a_strPKCS12FilePath
         */
        public void SetPKCS12(string a_strPKCS12FilePath)
        {
            // The file contents are captured now; later changes to the file do not reach the
            // request. The result replaces any PKCS#12 bytes set before.
            m_byteArrPKCS12 = Util.Util.ReadFile(a_strPKCS12FilePath);
        }
        /**
        * Set PKCS#7
        * @param a_byteArrPKCS7
        */


        public void SetPKCS7(byte[] a_byteArrPKCS7)
        {
            m_byteArrPKCS7 = a_byteArrPKCS7;
        }

        /**
         * Set PKCS7 to be imported
         * Read file contents into byte[]
         * @param a_strPKCS7FilePath
         */
        public void SetPKCS7(string a_strPKCS7FilePath)
        {
            // Like the PKCS#12 overload, this reads the file at once and stores only its bytes.
            // The XML path later writes them base64-encoded as PKCS_7.
            m_byteArrPKCS7 = Util.Util.ReadFile(a_strPKCS7FilePath);
        }

        /**
         * Set PKCS#10
         * @param a_byteArrPKCS10
         */
        public void SetPKCS10(byte[] a_byteArrPKCS10)
        {
            m_byteArrPKCS10 = a_byteArrPKCS10;
        }

        /**
         * Set PKCS#10 to be imported/authorized
         * Read file contents into byte[]
         * @param a_strPKCS10FilePath
         */
        public void SetPKCS10(string a_strPKCS10FilePath)
        {
            // These bytes are the only input ToCMC uses for a CMC CREATE. In the XML path they are
            // written base64-encoded as PKCS_10.
            m_byteArrPKCS10 = Util.Util.ReadFile(a_strPKCS10FilePath);
        }

        /**
         * Set Revocation Reason
         * @param a_strRevocationReason
         */
        public void SetRevocationReason(string a_strRevocationReason)
        {
            // Setting null makes ToCMC refuse a CMC revocation and removes REVOCATION_REASON from
            // the XML message. Any other string is passed on without a check.
            m_strRevocationReason = a_strRevocationReason;
        }

        /**
         * Get Invalidity Date
         * @return
         */
        public string getInvalidityDate()
        {
            return m_strInvalidityDate;
        }

       
        /**
         * Set Invalidity Date
         * @param a_strInvalidityDate
         */
        public void setInvalidityDate(String a_strInvalidityDate)
        {
            m_strInvalidityDate = a_strInvalidityDate;
        }

        /**
         *  Set onHold revocation instruction reason
         * @param a_strOnholdInstructionCode
         */
        public void SetOnholdInstructionCode(string a_strOnholdInstructionCode)
        {
            // The code is not checked against the HOLD_INSTRUCTION_* constants; it is appended
            // exactly as given.
            m_strOnholdInstructionCode=a_strOnholdInstructionCode;
        }

        /**
         * Set request Mode
         * @param a_iRequestMode
         */
        public void SetRequestMode(int a_iRequestMode)
        {
            // IsRequestModeValid belongs to the base request. When it refuses the value, the
            // exception leaves the previous mode in place.
            if (!IsRequestModeValid(a_iRequestMode))
            {
                throw new System.ArgumentException("Invalid request mode");
            }
            m_iRequestMode = a_iRequestMode;
        }

        /**
         * Set CMC Mode
         * @param a_strPKIRequestMode
         */
        public void SetCmcRequestMode(string a_strPKIRequestMode)
        {
           // No validation happens here. Send treats anything that is not SIMPLE after
           // upper-casing as a full request, and ToCMC passes the string on unchanged.
           m_strPKIRequestMode= a_strPKIRequestMode;
        }

        /**
         * Set Issuer DN
         * @param a_strIssuerDN
         */
        public void SetIssuerDN(string a_strIssuerDN)
        {
            m_strIssuerDN = a_strIssuerDN;
        }

        /**
         * Set authorization certificate alias
         * @param a_strAuthCertAlias
         */
        public void SetAuthCertAlias(string a_strAuthCertAlias)
        {
            m_strAuthCertAlias = a_strAuthCertAlias;
        }

        /**
         * Add Subject Alternative Name
         * @param a_strKey
         * @param a_strValue
         */
        public void AddSubjectAlternativeName(string a_strKey, string a_strValue)
        {
            if (m_listSubjectAlternativeName == null)
            {
                m_listSubjectAlternativeName = new ArrayList();
            }
            // The key is stored as given. WriteCertificateInfo later matches it exactly against
            // the five SAN type constants, and entries keep their insertion order.
            m_listSubjectAlternativeName.Add(new SubjectAlternativeNameElement(a_strKey, a_strValue));
        }


        /**
         * This function parse response of certification request sent through simple http
         */
        protected override Response ParseResponse(Object a_objDocument)
        {
            CertificationResponse certificationResponse;
            // The response receives the base request's signing certificates before parsing. Here
            // a_objDocument is the three-entry list Send builds: reply, mode and request type.
            certificationResponse = new CertificationResponse(m_objResponseSigningCertificates);
            certificationResponse.Parse(a_objDocument);
            return certificationResponse;
            
        }

        /**
         * This function return parse exception as error response of certification request
         */
        protected override Response ParseResponse(string a_strErrorMessage, System.Exception ex)
        {
            // Used when an XML reply fails to parse, so Send returns an error response instead of
            // throwing.
            return new CertificationResponse(a_strErrorMessage, ex);
        }

        /**
         * Send Adss Get Certification request
         */
        public override Response Send(string a_strUrl)
        {
            // Filled in order with the reply, the request mode and the request type. The reply is
            // decoded bytes in CMC mode and an XmlDocument otherwise. ParseResponse receives the
            // whole list as one object.
            ArrayList certificationResponse = new ArrayList();

            // Only GET_PROFILE_INFO is validated here. Other types are sent with whatever was set,
            // and missing CMC inputs are caught later by ToCMC.
            if (this.m_strRequestType.Equals(REQUEST_TYPE_GET_PROFILE_INFO))
            {
                if (Util.Util.isNullOrEmptyString(this.m_strOriginatorId))
                {
                    throw new System.ArgumentException("Client id is required");
                }
                if (Util.Util.isNullOrEmptyString(this.m_strProfileId))
                {
                    throw new System.ArgumentException("Profile Id is required");
                }
            }

            /*
             * Send Request
             */

            if (m_iRequestMode == CMC)
            {

                // ToCMC runs first, so an unsupported type or a missing input throws before any
                // HTTP object is created or anything is posted.
                byte[] cmcDocument = ToCMC();
                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(a_strUrl);
                HttpWebResponse httpWebResponse=null;
                httpWebRequest.Method = "POST";
                // A TLS client certificate is attached only when both the PFX path and the
                // password from the base request are set. A wrong path or password throws from the
                // X509Certificate2 constructor.
                if (m_strClientPfxPath != null && m_strClientPfxPassword != null)
                {
                    // Load the client certificate from the PFX file
                    var clientcertificatesX509 = new X509Certificate2(m_strClientPfxPath, m_strClientPfxPassword);
                    httpWebRequest.ClientCertificates.Add(clientcertificatesX509);
                }

                // The response slot is null here. It is filled when Send below reads the reply
                // header.
                CertificationHttpConnection httpConnection = new CertificationHttpConnection(httpWebRequest, httpWebResponse);
                var httpMultipartComposer = new HttpMultipartComposer(httpConnection);
          

                // The CMC bytes travel as base64 text encoded in ASCII, not as raw DER. For
                // example, 3 input bytes become 4 characters and therefore 4 bytes in the part.
                string base64 = System.Convert.ToBase64String(cmcDocument);
                byte[] bytesLower = System.Text.Encoding.ASCII.GetBytes(base64);

                // Simple mode posts the bytes as a PKCS#10 part. The profile part is added
                // whenever a profile ID is set, whatever the request type.
                if (m_strPKIRequestMode.ToUpper().Equals(SIMPLE_PKI_REQUEST))
                {
                    httpMultipartComposer.SetParameter("request", "request.p10", bytesLower, "application/pkcs10");
                    if (m_strProfileId != null)
                    {
                        httpMultipartComposer.SetParameter("certificate_profile", System.Text.Encoding.ASCII.GetBytes(m_strProfileId), "text/plain");
                    }

                }
                else
                {
                    // Full mode posts a PKCS#7 part. The profile part is added only for CREATE,
                    // compared after upper-casing, and only when a profile ID is set.
                    httpMultipartComposer.SetParameter("request", "request.p7m", bytesLower, "application/pkcs7-mime");
                    if(m_strRequestType.ToUpper().Equals((REQUEST_TYPE_CREATE_CERTIFICATE)) && m_strProfileId!=null) {
                        httpMultipartComposer.SetParameter("certificate_profile", System.Text.Encoding.ASCII.GetBytes(m_strProfileId), "text/plain");
                    }
                }

                // Writes the multipart body and waits for the reply. An HTTP error status throws a
                // WebException here instead of producing an error response.
                httpMultipartComposer.Send();

                byte[] bytesUpper = null;

                // Reads the body of the reply that Send received.
                StreamReader reader = new StreamReader(httpConnection.GetInputStream());

                // The reply text is turned into ASCII bytes. Any character outside ASCII becomes
                // '?' at this step.
                bytesUpper = System.Text.Encoding.ASCII.GetBytes(reader.ReadToEnd());
                // Closing the reply hands its connection back; without it the third CMC request to
                // the same host waits for a free connection until it times out.
                httpConnection.Dispose();


                // The bytes are decoded back to text with UTF-8. Because they are plain ASCII,
                // this yields the same characters. The text must be base64: FromBase64String
                // throws FormatException otherwise, and that exception leaves Send.
                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

                System.Text.Decoder decoder = encoding.GetDecoder();
                int charCount =
                    decoder.GetCharCount(bytesUpper, 0, bytesUpper.Length);
                char[] chars = new char[charCount];
                int numChars =
                    decoder.GetChars(bytesUpper, 0, bytesUpper.Length, chars, 0);

                string s = new string(chars);

                byte[] decodedresult = System.Convert.FromBase64String(s);
                // For CMC, the first list entry is the decoded reply bytes rather than a document.
                certificationResponse.Add(decodedresult);
               
            }
            else
            {
                // ToXML returns the cached document if one was built by an earlier call.
                XmlDocument message = ToXML();

                XmlDocument xmlDocument=null;
                try
                {
                    // XmlSend belongs to the base request. Only a ParsingException is turned into
                    // an error response; any other exception propagates to the caller.
                    xmlDocument = XmlSend(message, a_strUrl);
                }
                catch(ParsingException ex)
                {
                    return ParseResponse(ex.Message,ex);
                } 
                certificationResponse.Add(xmlDocument);

            }
            // The mode and type are appended after the reply in both branches, so the list always
            // holds exactly three entries in this order.
            certificationResponse.Add(m_iRequestMode);
            certificationResponse.Add(m_strRequestType);
           return ParseResponse(certificationResponse);
        }


        /**
         * Creates XML document from request message
         * @return XmlDocument
         */
        public override XmlDocument ToXML()
        {
            // Once built, the same document is returned on every later call, and nothing in this
            // class clears it. Setters called after the first ToXML or Send therefore do not
            // change what the XML path sends.
            if (m_objRequestDoc != null)
            {
                return m_objRequestDoc;
            }
            m_objRequestDoc = new XmlDocument();
            // Generate produces text, and LoadXml parses it back. Anything malformed would fail
            // here with an XmlException instead of reaching the network.
            string certificationString = Generate();
            m_objRequestDoc.LoadXml(certificationString);
            return m_objRequestDoc;
        }

        /**
         * Creates a cmc document from request message
         * @return cmcDocument
         */
        private byte[] ToCMC()
        {
            CmcEnrollmentRequest cmcCertificationRequest = null;
            CmcRevocationRequest cmcRevocationRequest = null;
            byte[] cmcDocument = null;
            // The request type is upper-cased, so "create" and "Create" are both accepted.
            if (m_strRequestType.ToUpper().Equals(REQUEST_TYPE_CREATE_CERTIFICATE))
            {

                if (m_byteArrPKCS10 == null)
                {
                    throw new System.Exception("PKCS10 is not available");
                }

                // The PKI mode string is passed on unchanged, the same value that Send checks to
                // choose the content type of the posted part.
                cmcCertificationRequest = new CmcEnrollmentRequest(m_byteArrPKCS10, m_strPKIRequestMode);
                cmcDocument = cmcCertificationRequest.GetEncoded();
            }
            else if (m_strRequestType.ToUpper().Equals(REQUEST_TYPE_REVOKE))
            {
                // Because the reason defaults to unspecified, this fails on the reason only if
                // null was set explicitly. A missing issuer DN is the usual cause.
                if (m_strIssuerDN == null || m_strRevocationReason == null)
                {
                    throw new System.Exception("Required properties are missing i.e. issuerDN ");
                }

                // The alias is parsed as a decimal number, so "1234" becomes serial 1234. A hex
                // form such as "4D2" is not read as hex and fails to parse.
                BigInteger biCertSerial = new BigInteger(m_strCertAlias);
                cmcRevocationRequest = new
                        CmcRevocationRequest
                        (m_strIssuerDN, biCertSerial, m_strRevocationReason);

                cmcDocument = cmcRevocationRequest.GetEncoded();

            }

            else
            {
                // RENEW, REKEY, IMPORT and every other type land here. In CMC mode only creation
                // and revocation can be encoded.
                throw new System.Exception("Request Type  is not supported");
            }

            return cmcDocument;
        }

        /**
         * Returns a request string
         * @return
         */
        private string Generate()
        {
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                // The writer appends into the StringBuilder. The XML declaration is written below
                // as a processing instruction, so the text carries an explicit UTF-8 declaration
                // that LoadXml then reads.
                settings.Encoding = Encoding.UTF8;
                XmlWriter certificationRequest = XmlWriter.Create(stringBuilder, settings);
                certificationRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");

                // The root declares the protocol namespace as the default. Children are opened
                // with a null namespace and so stay in that default namespace without their own
                // declarations.
                certificationRequest.WriteStartElement("CertificateRequest", "http://www.dallanix.com/products/adss/protocol/certification/xml");

                certificationRequest.WriteAttributeString("ProfileID", m_strProfileId);
                // RequestID comes from the base request. ProfileID and CertificateID are this
                // class's fields.
                certificationRequest.WriteAttributeString("RequestID", m_strRequestId);
                certificationRequest.WriteAttributeString("CertificateID", m_strCertificateId);


                // The child sections are always written in this order: profile overrides,
                // certificate info, response items, request type, then originator info. Each
                // helper may write nothing.
                WriteProfileAttributes(certificationRequest);
                WriteCertificateInfo(certificationRequest);
                WriteRespondWithItems(certificationRequest);
                WriteRequestType(certificationRequest);
                WriteOriginatorInfo(certificationRequest);

                certificationRequest.WriteEndElement();

                certificationRequest.WriteEndDocument();
                certificationRequest.Flush();
                certificationRequest.Close();

            }
            catch(System.Exception ex)
            {
                // Any writer failure is rethrown as a general Exception with the original as its
                // inner exception, so callers see one message for all causes.
                throw new System.Exception("Unable to create certification request string",ex);
            }
            return stringBuilder.ToString();
        }


        /**
         * Writes profile attributes
         * @param certificationRequest
         */
        private void WriteProfileAttributes(XmlWriter certificationRequest)
        {

            // No ProfileAttributes element is written when there are no overrides.
            if (m_htAttributesTBOverridden != null && m_htAttributesTBOverridden.Count != 0)
            {
                /** Profile Attribute*/
                certificationRequest.WriteStartElement("ProfileAttributes", null);
                ICollection keys = m_htAttributesTBOverridden.Keys;
                string strOverriddenAttributeValue;

                foreach (string ssOverriddenAttributeKey in keys)
                {
                    certificationRequest.WriteStartElement("ProfileAttribute", null);

                    certificationRequest.WriteStartElement("AttributeID", null);
                    certificationRequest.WriteString(ssOverriddenAttributeKey);
                    certificationRequest.WriteEndElement();
                    /*end AttributeID */

                    strOverriddenAttributeValue = (string)m_htAttributesTBOverridden[ssOverriddenAttributeKey];
                    // A null override value is written as an empty string instead of a missing
                    // element.
                    strOverriddenAttributeValue =
                            (strOverriddenAttributeValue == null)
                                    ? string.Empty : strOverriddenAttributeValue;

                    certificationRequest.WriteStartElement("AttributeValue", null);
                    // Only SUBJECT_DN gets a structured value. For example, "CN=Test,O=Example"
                    // becomes two RDNEntry elements inside SubjectDN instead of one StringValue.
                    if (ssOverriddenAttributeKey.Equals(SUBJECT_DN))
                    {
                        SetSubjectDN(strOverriddenAttributeValue, certificationRequest);
                    }
                    else
                    {
                        certificationRequest.WriteStartElement("StringValue", null);
                        certificationRequest.WriteString(strOverriddenAttributeValue);
                        certificationRequest.WriteEndElement();
                    }
                    /*End AttributeValue*/
                    certificationRequest.WriteEndElement();

                    /*End ProfileAttribute*/
                    certificationRequest.WriteEndElement();
                }
                /*End ProfileAttributes*/
                certificationRequest.WriteEndElement();
            }
        }

        /**
         * Set (parse) subject DN in XML request string
         * @param a_strCertSubjectDN
         */
        private void SetSubjectDN(string a_strCertSubjectDN, XmlWriter certificationRequest)
        {
            try
            {
                string strRDN = "";
                string strRDNValue = "";

                // Splitting on every comma also cuts values that contain commas. The loop below
                // joins such pieces back onto the value before them.
                string[] tokens = a_strCertSubjectDN.Split(',');
                int i = 0;
                List<string> values = new List<string>();

                for (int j = 0; j < tokens.Length; j++)
                {
                    string token = tokens[j];
                    // A piece with no '=' continues the previous value. For "CN=Test,OU=R,D,C=GB",
                    // the pieces CN=Test, OU=R, D and C=GB give the entries CN/Test, OU/"R,D" and
                    // C/GB.
                    if (token.IndexOf("=") != -1)
                    {
                        // The name is the text before the first '=' and the value is everything
                        // after it, so "CN=a=b" gives CN and "a=b". Spaces are not trimmed: "CN=x,
                        // O=y" gives the name " O".
                        strRDN = token.Substring(0, token.IndexOf('='));
                        strRDNValue = token.Substring(token.IndexOf('=') + 1, token.Length - (token.IndexOf('=') + 1)); ;
                        // Name and value are kept as one string joined by "!!" until they are
                        // written out.
                        values.Add(strRDN + "!!" + strRDNValue);
                    }
                    else
                    {
                        // The last entry is split at "!!", the current piece is appended to its
                        // value with the comma restored, and the entry is replaced in place, so
                        // the order of entries is preserved.
                        string strLastItem = values[values.Count - 1];
                        string strprevValue = strLastItem.Split(new string[] { "!!" }, StringSplitOptions.None)[0];
                        string strPrevRDNValue = strLastItem.Split(new string[] { "!!" }, StringSplitOptions.None)[1] + "," + token;
                        values.RemoveAt(values.Count - 1);
                        values.Add(strprevValue + "!!" + strPrevRDNValue);
                    }
                }

                // One RDNEntry is written per merged pair, in the order the pairs appear in the DN
                // string.
                certificationRequest.WriteStartElement("SubjectDN", null);
                for (; i < values.Count; i++)
                {
                    string temp_value = values[i];
                    strRDN = temp_value.Split(new string[] { "!!" }, StringSplitOptions.None)[0];
                    strRDNValue = temp_value.Split(new string[] { "!!" }, StringSplitOptions.None)[1];

                    certificationRequest.WriteStartElement("RDNEntry", null);
                    certificationRequest.WriteStartElement("RDN", null);
                    certificationRequest.WriteString(strRDN);
                    certificationRequest.WriteEndElement();
                    certificationRequest.WriteStartElement("RDNValue", null);
                    certificationRequest.WriteString(strRDNValue);
                    certificationRequest.WriteEndElement();
                    certificationRequest.WriteEndElement();
                }
                certificationRequest.WriteEndElement();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }



        /**
         * Writes certificate info
         * @param certificationRequest
         */
        private void WriteCertificateInfo(XmlWriter certificationRequest)
        {

            // CertificateInfo is written only when an alias, a PKCS#12 password or a certificate
            // is set, or the type is CHANGE_PASSWORD. The user ID, authorisation alias, PKCS
            // blobs, alternative names and revocation fields are written only inside this block.
            if (m_strCertAlias != null || m_strPKCS12Password != null
                    || m_objCertificate != null
                    || m_strRequestType.Equals(REQUEST_TYPE_CHANGE_PASSWORD, System.StringComparison.InvariantCultureIgnoreCase))
            {
                certificationRequest.WriteStartElement("CertificateInfo", null);


                // Each set value becomes one CertificateInfoElement that pairs an ElementID with
                // either a StringValue or a Base64Value. Elements appear in the fixed order of
                // these checks.
                if (m_strCertAlias != null)
                {
                    certificationRequest.WriteStartElement("CertificateInfoElement", null);
                    {
                        certificationRequest.WriteStartElement("ElementID", null);
                        certificationRequest.WriteString("ALIAS");
                        certificationRequest.WriteEndElement();
                        certificationRequest.WriteStartElement("CertificateElement", null);
                        {
                            certificationRequest.WriteStartElement("StringValue", null);
                            certificationRequest.WriteString(m_strCertAlias);
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }
                    certificationRequest.WriteEndElement();
                }
                if (m_strUserId != null)
                {
                    certificationRequest.WriteStartElement("CertificateInfoElement", null);
                    {
                        certificationRequest.WriteStartElement("ElementID", null);
                        certificationRequest.WriteString("USER_ID");
                        certificationRequest.WriteEndElement();
                        certificationRequest.WriteStartElement("CertificateElement", null);
                        {
                            certificationRequest.WriteStartElement("StringValue", null);
                            certificationRequest.WriteString(m_strUserId);
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }
                    certificationRequest.WriteEndElement();
                }
                if (m_strAuthCertAlias != null)
                {
                    certificationRequest.WriteStartElement("CertificateInfoElement", null);
                    {
                        certificationRequest.WriteStartElement("ElementID", null);
                        certificationRequest.WriteString("AUTHORISATION_ALIAS");
                        certificationRequest.WriteEndElement();
                        certificationRequest.WriteStartElement("CertificateElement", null);
                        {
                            certificationRequest.WriteStartElement("StringValue", null);
                            certificationRequest.WriteString(m_strAuthCertAlias);
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }
                    certificationRequest.WriteEndElement();
                }
                if (m_strPKCS12Password != null)
                {
                    certificationRequest.WriteStartElement("CertificateInfoElement", null);
                    {
                        certificationRequest.WriteStartElement("ElementID", null);
                        certificationRequest.WriteString("PASSWORD");
                        certificationRequest.WriteEndElement();
                        certificationRequest.WriteStartElement("CertificateElement", null);
                        {
                            certificationRequest.WriteStartElement("StringValue", null);
                            certificationRequest.WriteString(m_strPKCS12Password);
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }
                    certificationRequest.WriteEndElement();
                }
                if (m_objCertificate != null)
                {
                    certificationRequest.WriteStartElement("CertificateInfoElement", null);
                    {
                        certificationRequest.WriteStartElement("ElementID", null);
                        certificationRequest.WriteString("CERTIFICATE");
                        certificationRequest.WriteEndElement();
                        certificationRequest.WriteStartElement("CertificateElement", null);
                        {
                            certificationRequest.WriteStartElement("Base64Value", null);
                            {
                                // GetRawCertData returns the DER bytes of the certificate, which
                                // are written as base64 text.
                                certificationRequest.WriteString(System.Convert.ToBase64String(m_objCertificate.GetRawCertData()));
                            }
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }
                    certificationRequest.WriteEndElement();
                }
                // NEW_PASSWORD is written for every CHANGE_PASSWORD request, even when no new
                // password was set.
                if (m_strRequestType.Equals(REQUEST_TYPE_CHANGE_PASSWORD, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    certificationRequest.WriteStartElement("CertificateInfoElement", null);
                    {
                        certificationRequest.WriteStartElement("ElementID", null);
                        certificationRequest.WriteString("NEW_PASSWORD");
                        certificationRequest.WriteEndElement();
                        certificationRequest.WriteStartElement("CertificateElement", null);
                        {
                            certificationRequest.WriteStartElement("StringValue", null);
                            {
                                certificationRequest.WriteString(m_strPKCS12NewPassword);
                            }
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }
                    certificationRequest.WriteEndElement();
                }
                if (m_byteArrPKCS12 != null)
                {
                    certificationRequest.WriteStartElement("CertificateInfoElement", null);
                    {
                        certificationRequest.WriteStartElement("ElementID", null);
                        certificationRequest.WriteString("PKCS_12");
                        certificationRequest.WriteEndElement();
                        certificationRequest.WriteStartElement("CertificateElement", null);
                        {
                            certificationRequest.WriteStartElement("Base64Value", null);
                            {

                                certificationRequest.WriteString(System.Convert.ToBase64String(m_byteArrPKCS12));
                            }
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }
                    certificationRequest.WriteEndElement();
                }
                if (m_byteArrPKCS7 != null)
                {
                    certificationRequest.WriteStartElement("CertificateInfoElement", null);
                    {
                        certificationRequest.WriteStartElement("ElementID", null);
                        certificationRequest.WriteString("PKCS_7");
                        certificationRequest.WriteEndElement();
                        certificationRequest.WriteStartElement("CertificateElement", null);
                        {
                            certificationRequest.WriteStartElement("Base64Value", null);
                            {

                                certificationRequest.WriteString(System.Convert.ToBase64String(m_byteArrPKCS7));
                            }
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }
                    certificationRequest.WriteEndElement();
                }
                if (m_byteArrPKCS10 != null)
                {
                    certificationRequest.WriteStartElement("CertificateInfoElement", null);
                    {
                        certificationRequest.WriteStartElement("ElementID", null);
                        certificationRequest.WriteString("PKCS_10");
                        certificationRequest.WriteEndElement();
                        certificationRequest.WriteStartElement("CertificateElement", null);
                        {
                            certificationRequest.WriteStartElement("Base64Value", null);
                            {

                                certificationRequest.WriteString(System.Convert.ToBase64String(m_byteArrPKCS10));
                            }
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }
                    certificationRequest.WriteEndElement();
                }
                // One SUBJECT_ALTERNATIVE_NAME element holds all alternative names as
                // AlternativeName children. Each child's type attribute is set to the element name
                // that matched.
                if (m_listSubjectAlternativeName != null && m_listSubjectAlternativeName.Count > 0)
                {
                    certificationRequest.WriteStartElement("CertificateInfoElement", null);
                    {
                        certificationRequest.WriteStartElement("ElementID", null);
                        certificationRequest.WriteString(SUBJECT_ALTERNATIVE_NAME);
                        certificationRequest.WriteEndElement();
                        certificationRequest.WriteStartElement("CertificateElement", null);
                        {
                            certificationRequest.WriteStartElement("SubjectAlternativeName", null);
                            SubjectAlternativeNameElement subjectAlternativeNameElement;
                            // Entries keep the order in which they were added. A name that matches
                            // none of the five constants is skipped without an error.
                            foreach (var loop in m_listSubjectAlternativeName)
                            {
                                subjectAlternativeNameElement = (SubjectAlternativeNameElement)loop;
                                if (RFC_822_NAME.Equals(subjectAlternativeNameElement.GetElementName()))
                                {
                                    certificationRequest.WriteStartElement("AlternativeName", null);
                                    certificationRequest.WriteAttributeString("type", RFC_822_NAME);
                                    certificationRequest.WriteString(subjectAlternativeNameElement.GetElementValue());
                                    certificationRequest.WriteEndElement();

                                }
                                else if (D_NS_NAME.Equals(subjectAlternativeNameElement.GetElementName()))
                                {
                                    certificationRequest.WriteStartElement("AlternativeName", null);
                                    certificationRequest.WriteAttributeString("type", D_NS_NAME);
                                    certificationRequest.WriteString(subjectAlternativeNameElement.GetElementValue());
                                    certificationRequest.WriteEndElement();
                                }
                                else if (I_P_ADDRESS.Equals(subjectAlternativeNameElement.GetElementName()))
                                {
                                    certificationRequest.WriteStartElement("AlternativeName", null);
                                    certificationRequest.WriteAttributeString("type", I_P_ADDRESS);
                                    certificationRequest.WriteString(subjectAlternativeNameElement.GetElementValue());
                                    certificationRequest.WriteEndElement();

                                }
                                else if (UNIFORM_RESOURCE_IDENTIFIER.Equals(subjectAlternativeNameElement.GetElementName()))
                                {
                                    certificationRequest.WriteStartElement("AlternativeName", null);
                                    certificationRequest.WriteAttributeString("type", UNIFORM_RESOURCE_IDENTIFIER);
                                    certificationRequest.WriteString(subjectAlternativeNameElement.GetElementValue());
                                    certificationRequest.WriteEndElement();

                                }
                                else if (OTHER_NAME.Equals(subjectAlternativeNameElement.GetElementName()))
                                {
                                    certificationRequest.WriteStartElement("AlternativeName", null);
                                    certificationRequest.WriteAttributeString("type", OTHER_NAME);
                                    certificationRequest.WriteString(subjectAlternativeNameElement.GetElementValue());
                                    certificationRequest.WriteEndElement();

                                }
                            }
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }
                    certificationRequest.WriteEndElement();
                }
                // Revocation fields are written only for REVOKE, compared without regard to case.
                // With other types, the reason and invalidity date are ignored.
                if (m_strRequestType.Equals(REQUEST_TYPE_REVOKE, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    if (m_strRevocationReason != null)
                    {
                        certificationRequest.WriteStartElement("CertificateInfoElement", null);
                        {
                            certificationRequest.WriteStartElement("ElementID", null);
                            certificationRequest.WriteString("REVOCATION_REASON");
                            certificationRequest.WriteEndElement();
                            certificationRequest.WriteStartElement("CertificateElement", null);
                            {
                                certificationRequest.WriteStartElement("StringValue", null);

                                // Onhold CRL-reason
                                if (m_strRevocationReason.Equals(REVOCATION_REASON_CERTIFICATE_HOLD, System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    certificationRequest.WriteString(m_strRevocationReason + "," + m_strOnholdInstructionCode);
                                }
                                else
                                {
                                    certificationRequest.WriteString(m_strRevocationReason);
                                }
                                certificationRequest.WriteEndElement();
                            }
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }

                    // The invalidity date is optional and sent exactly as it was set.
                    if (m_strInvalidityDate != null)
                    {
                        certificationRequest.WriteStartElement("CertificateInfoElement", null);
                        {
                            certificationRequest.WriteStartElement("ElementID", null);
                            certificationRequest.WriteString("INVALIDITY_DATE");
                            certificationRequest.WriteEndElement();
                            certificationRequest.WriteStartElement("CertificateElement", null);
                            {
                                certificationRequest.WriteStartElement("StringValue", null);

                                certificationRequest.WriteString(m_strInvalidityDate);

                                certificationRequest.WriteEndElement();
                            }
                            certificationRequest.WriteEndElement();
                        }
                        certificationRequest.WriteEndElement();
                    }
                }
                certificationRequest.WriteEndElement();
            }
            else
            {
                // With nothing to send, a GET_PROFILE_INFO request still gets an empty
                // CertificateInfo element. This comparison is exact, unlike the case-insensitive
                // checks above.
                if (m_strRequestType.Equals(REQUEST_TYPE_GET_PROFILE_INFO))
                {
                    certificationRequest.WriteStartElement("CertificateInfo", null);
                    certificationRequest.WriteEndElement();
                }
            }
        }


        /**
         * Write response items
         * @param certificationRequest
         */
        private void WriteRespondWithItems(XmlWriter certificationRequest)
        {
            // One RespondWith element holds a ResponseItemID per added item. Each item must be a
            // string, or the cast throws.
            if (m_listRespondWithItems != null && m_listRespondWithItems.Count > 0)
            {
                System.Collections.IEnumerator respondWithEnum = m_listRespondWithItems.GetEnumerator();
                certificationRequest.WriteStartElement("RespondWith", null);
                while (respondWithEnum.MoveNext())
                {
                    string strRespondWithId = (string)respondWithEnum.Current;
                    certificationRequest.WriteStartElement("ResponseItemID", null);
                    certificationRequest.WriteString(strRespondWithId);
                    certificationRequest.WriteEndElement();
                }
                certificationRequest.WriteEndElement();
            }
            else
            {
                // As with CertificateInfo, GET_PROFILE_INFO gets an empty RespondWith element when
                // no items were added.
                if (m_strRequestType.Equals(REQUEST_TYPE_GET_PROFILE_INFO))
                {
                    certificationRequest.WriteStartElement("RespondWith", null);
                    certificationRequest.WriteEndElement();

                }
            }

        }

        /**
         * Write originator information
         * @param certificationRequest
         */
        private void WriteOriginatorInfo(XmlWriter certificationRequest)
        {
            // The originator ID, application name and respond address all come from the base
            // request. The whole block is skipped when the ID is empty.
            if (this.m_strOriginatorId != "")
            {
                certificationRequest.WriteStartElement("OriginatorInfo", null);
                certificationRequest.WriteStartElement("OriginatorID", null);
                certificationRequest.WriteString(this.m_strOriginatorId);
                certificationRequest.WriteEndElement();

                // ApplicationName is optional, but RespondAddress is always written inside the
                // block, even if it holds no value.
                if (this.m_strApplicationName != "")
                {
                    certificationRequest.WriteStartElement("ApplicationName", null);
                    certificationRequest.WriteString(m_strApplicationName);
                    certificationRequest.WriteEndElement();
                }
                certificationRequest.WriteStartElement("RespondAddress", null);
                certificationRequest.WriteString(m_strRespondAddress);
                certificationRequest.WriteEndElement();

                certificationRequest.WriteEndElement();
            }

        }

        /**
         * Write request type 
         * @param certificationRequest
         */
        private void WriteRequestType(XmlWriter certificationRequest)
        {

            // The type is written with exactly the casing the caller supplied.
            certificationRequest.WriteStartElement("RequestType", null);
            certificationRequest.WriteString(m_strRequestType);
            certificationRequest.WriteEndElement();
        }

        /**
         * Override profile attribute
         * @param a_strAttributeId
         * @param a_strAttributeValue
         */
        public void OverrideProfileAttribute(string a_strAttributeId, string a_strAttributeValue)
        {
            // Hashtable.Add throws an ArgumentException for an ID that is already present and for
            // a null ID. Each attribute can therefore be overridden only once per request.
            m_htAttributesTBOverridden.Add(a_strAttributeId, a_strAttributeValue);
        }

        /**
         * Add response Item
         * @param a_strRespondWith
         */
        public void AddRespondWithItem(string a_strRespondWith)
        {
            // Items are added without a check, so duplicates and strings outside the
            // RESPOND_WITH_* constants are accepted.
            m_listRespondWithItems.Add(a_strRespondWith);;
        }

        /// <summary>
        /// Passes the request and response objects to WebRequestHttpConnection unchanged and adds
        /// no members. Send passes it to HttpMultipartComposer and reads the reply through it.
        /// </summary>
        class CertificationHttpConnection : WebRequestHttpConnection
        {
            public CertificationHttpConnection(HttpWebRequest obj_httpWebRequest, HttpWebResponse obj_httpWebResponse)
                : base(obj_httpWebRequest, obj_httpWebResponse)
            {
            }
        }

    }
}
