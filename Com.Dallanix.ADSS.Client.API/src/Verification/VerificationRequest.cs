using System;
using System.Collections;
using System.Net;
using System.Xml;
using System.Security.Cryptography.X509Certificates;

using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.Multipart;

namespace Com.Dallanix.ADSS.Client.API.Verification
{
    /// <summary>
    /// Base for verification requests; Send goes through XML when the mode is XML or DSS, and
    /// through multipart HTTP otherwise.
    /// </summary>
    public abstract class VerificationRequest : Request
    {

        public static int XML = 1;
        public static int DSS = 2;
        public static int HTTP = 3;

        public static string KEY_USAGE_DIGITAL_SIGNATURE = "DIGITAL_SIGNATURE";
        public static string KEY_USAGE_NON_REPUDIATION = "NON_REPUDIATION";
        public static string KEY_USAGE_KEY_ENCIPHERMENT = "KEY_ENCIPHERMENT";
        public static string KEY_USAGE_DATA_ENCIPHERMENT = "DATA_ENCIPHERMENT";
        public static string KEY_USAGE_KEY_AGREEMENT = "KEY_AGREEMENT";
        public static string KEY_USAGE_KEY_CERT_SIGN = "KEY_CERT_SIGN";
        public static string KEY_USAGE_CRL_SIGN = "CRL_SIGN";
        public static string KEY_USAGE_ENCIPHER_ONLY = "ENCIPHER_ONLY";
        public static string KEY_USAGE_DECIPHER_ONLY = "DECIPHER_ONLY";

        public static string RESPOND_WITH_KEY_VALUE = "KEY_VALUE";
        public static string RESPOND_WITH_HASH_ALGORITHM = "HASH_ALGORITHM";
        public static string RESPOND_WITH_X509_CERTIFICATE_CHAIN = "X_509_CERTIFICATE_CHAIN";
        public static string RESPOND_WITH_X509_CRL = "X_509_CRL";
        public static string RESPOND_WITH_SKI = "SKI";
        public static string RESPOND_WITH_OCSP = "OCSP";
        public static string RESPOND_WITH_TIMESTAMP = "TIMESTAMP";
        public static string RESPOND_WITH_SIGN_HASH = "SIGN_HASH";
        public static string RESPOND_WITH_CONTENT_HASH = "CONTENT_HASH";
        public static string RESPOND_WITH_CONTENT = "CONTENT";
        public static string RESPOND_WITH_SIGNATURE_QUALITY_LEVEL = "SIGNATURE_QUALITY_LEVEL";
        public static string RESPOND_WITH_CERTIFICATE_QUALITY_LEVEL = "CERTIFICATE_QUALITY_LEVEL";
        public static string RESPOND_WITH_KEY_USAGE = "KEY_USAGE";
        public static string RESPOND_WITH_EXTENDED_KEY_USAGE = "EXTENDED_KEY_USAGE";
        public static string RESPOND_WITH_BASIC_CONSTRAINTS = "BASIC_CONSTRAINTS";
        public static string RESPOND_WITH_VALID_FROM = "VALID_FROM";
        public static string RESPOND_WITH_VALID_TO = "VALID_TO";
        public static string RESPOND_WITH_CERTIFICATE_SERIAL_NUMBER = "CERTIFICATE_SERIAL_NUMBER";
        public static string RESPOND_WITH_ISSUER_NAME = "ISSUER_NAME";
        public static string RESPOND_WITH_SUBJECT = "SUBJECT";
        public static string RESPOND_WITH_CRL_URL = "CRL_URL";
        public static string RESPOND_WITH_CRL_NUMBER = "CRL_NUMBER";
        public static string RESPOND_WITH_LONG_TERM = "LONG_TERM";
        public static string RESPOND_WITH_TSA_TIME = "TIMESTAMP_TIME";
        public static string RESPOND_WITH_TSA_NAME = "TSA_NAME";
        public static string RESPOND_WITH_TSA_HASH_ALGORITHM = "TSA_HASH_ALGORITHM";
        public static string RESPOND_WITH_SIGNATURE_TYPE = "SIGNATURE_TYPE";

        public static string REPORT_LEVEL_NO_DETAILS = "urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:reportdetail:noDetails";
        public static string REPORT_LEVEL_NO_PATH_DETAILS = "urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:reportdetail:noPathDetails";
        public static string REPORT_LEVEL_ALL_DETAILS = "urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:reportdetail:allDetails";

        public static string PEPPOL_COMPLIANCE_PROFILE_ID = "urn:oasis:names:tc:dss:1.0:profiles:extended-validation";

        protected string m_strTransactionId;
        protected string m_strVersion;

        protected DateTime m_calTimeInstant;
        protected DateTime m_calHistoricalValidation;
        protected bool m_bCurrentTimeValidation;
        protected string m_strCertificateQualityLevel;
        protected string m_strPublicKeyAlgoQualityLevel;
        protected ArrayList m_lstKeyUsage;
        protected ArrayList m_lstRespondWithItems;

        /// <summary>
        /// HTTP is the default mode; the other modes must be chosen with SetRequestMode.
        /// </summary>
        protected int m_iRequestMode = HTTP;        //By default do it using HTTPTransporter
        protected internal DateTime temp;

        protected string m_strProfileId;

        protected bool m_bIncludeCertificateValues;
        protected bool m_bIncludeRevocationValues;
        protected bool m_bIncludeVerifier = true;       //by default include verifier info

        protected bool m_bExpandBinaryValues;
        protected string m_strReportDetailLevel;

        protected bool m_bIsReturnVarificationReport;

        protected string m_strIndependentAssuranceLevel;
        protected string m_strHashAlgoQualityLevel;

        protected bool m_bPeppolCompliance;// flag for Peppol request
        protected bool m_bGatewayCompliance;// flag for Gateway request

        public VerificationRequest(string a_strOriginatorId, string a_strVersion, string a_strTransactionId)
            : base(a_strOriginatorId)
        {

            // These checks run after the base constructor has already received the originator id.
            if (a_strOriginatorId == null || a_strOriginatorId.Trim().Equals(""))
            {
                throw new System.Exception("originator id is required");
            }

            if (a_strTransactionId == null || a_strTransactionId.Trim().Equals(""))
            {
                throw new System.Exception("transaction id is required");
            }

            m_strTransactionId = a_strTransactionId;
            m_strVersion = a_strVersion;
            m_lstKeyUsage = new ArrayList();
            m_lstRespondWithItems = new ArrayList();
            // The time instant is taken when the request is constructed, using local time, not
            // when it is sent.
            m_calTimeInstant = DateTime.Now;

        }

        /// <summary>
        /// This function sets whether verification report shoud be returned.
        /// </summary>
        /// <param name="a_bIncludeVerifier">include verifier identity or not.</param>
        /// <param name="a_bIncludeCertificateValues">include certificate values or not.</param>
        /// <param name="a_bIncludeRevocationValues">include revocation values or not.</param>
        /// <param name="a_bExpandBinaryValues">expand binary values or not.</param>
        /// <param name="a_strReportDetailLevel">required report detail level.</param>
        public void SetReturnVerificationReport(bool a_bIncludeVerifier, bool a_bIncludeCertificateValues, bool a_bIncludeRevocationValues,
                                                            bool a_bExpandBinaryValues, String a_strReportDetailLevel)
        {
            // Once set, this flag is never cleared by the shown code; any later call overwrites
            // all four options together.
            m_bIsReturnVarificationReport = true;
            m_bIncludeVerifier = a_bIncludeVerifier;
            m_bIncludeCertificateValues = a_bIncludeCertificateValues;
            m_bIncludeRevocationValues = a_bIncludeRevocationValues;
            m_bExpandBinaryValues = a_bExpandBinaryValues;
            m_strReportDetailLevel = a_strReportDetailLevel;
        }

        /// <summary>
        /// This function is used to set Profile ID.
        /// </summary>
        /// <param name="a_strProfileId">profile id.</param>
        public void SetProfileId(string a_strProfileId)
        {
            m_strProfileId = a_strProfileId;
        }

        /// <summary>
        /// This function is used to set Independent Assurance Level.
        /// </summary>
        /// <param name="a_strIndependentAssuranceLevel"> independant assurance level.</param>
        public void SetIndependentAssuranceLevel(string a_strIndependentAssuranceLevel)
        {
            m_strIndependentAssuranceLevel = a_strIndependentAssuranceLevel;
        }

        /// <summary>
        /// This function is used to set Hash Algo Quality Level. 
        /// </summary>
        /// <param name="a_strHashAlgoQualityLevel">Hash Algo Quality Level.</param>
        public void SetHashAlgoQualityLevel(string a_strHashAlgoQualityLevel)
        {
            m_strHashAlgoQualityLevel = a_strHashAlgoQualityLevel;
        }

        /// <summary>
        /// This function is used to set Certificate Quality Level.
        /// </summary>
        /// <param name="a_strCertificateQualityLevel">Certificate Quality Level.</param>
        public void SetCertificateQualityLevel(string a_strCertificateQualityLevel)
        {
            m_strCertificateQualityLevel = a_strCertificateQualityLevel;
        }

        /// <summary>
        /// This function is used to Public Key Algo Quality Level.
        /// </summary>
        /// <param name="a_strPublicKeyAlgoQualityLevel">Public Key Algo Quality Level.</param>
        public void SetPublicKeyAlgoQualityLevel(string a_strPublicKeyAlgoQualityLevel)
        {
            m_strPublicKeyAlgoQualityLevel = a_strPublicKeyAlgoQualityLevel;
        }

        /// <summary>
        /// This function is used to set Request mode.
        /// </summary>
        /// <param name="a_iRequestMode">request mode</param>
        public void SetRequestMode(int a_iRequestMode)
        {
            if (!isRequestModeValid(a_iRequestMode))
            {
                throw new ArgumentException("Invalid request mode");
            }
            m_iRequestMode = a_iRequestMode;
        }

        /// <summary>
        /// This function is used to set historical validation date.
        /// </summary>
        /// <param name="a_calHistoricalValidation">historical validation date</param>
        public void SetHistoricalValidation(DateTime a_calHistoricalValidation)
        {
            // The overload is called with zone 0.
            SetHistoricalValidation(a_calHistoricalValidation, 0);
        }

        /// <summary>
        /// This function is used to set historical validation date and time zone.
        /// </summary>
        /// <param name="a_calHistoricalValidation">historical validation date</param>
        /// <param name="a_iTimeZone">historical validation time zone</param>
        public void SetHistoricalValidation(DateTime a_calHistoricalValidation, int a_iTimeZone)
        {
            // a_iTimeZone is ignored, and no flag records that a historical time was set; the
            // value is stored as given.
            m_calHistoricalValidation = a_calHistoricalValidation;
        }

        /// <summary>
        /// This function is used to validation at current time.
        /// </summary>
        /// <param name="a_bCurrentTime">flag for current time</param>
        public void SetValidationAtCurrentTime(bool a_bCurrentTime)
        {
            m_bCurrentTimeValidation = a_bCurrentTime;
        }

        /// <summary>
        /// This function is used to Set Peppol Compliance.
        /// </summary>
        /// <param name="a_bPeppolCompliance">flag for Peppol Compliance</param>
        public void SetPeppolCompliance(bool a_bPeppolCompliance)
        {
            m_bPeppolCompliance = a_bPeppolCompliance;
        }

        /// <summary>
        /// This function is used to Set Gateway Compliance.
        /// </summary>
        /// <param name="a_bGatewayCompliance">flag for Gateway Compliance</param>
        public void SetGatewayCompliance(bool a_bGatewayCompliance)
        {
            m_bGatewayCompliance = a_bGatewayCompliance;
        }

        /// <summary>
        /// This function is used to set key usage.
        /// </summary>
        /// <param name="a_strKeyUsage">key usage</param>
        public void AddKeyUsage(string a_strKeyUsage)
        {
            // Values are not validated or deduplicated; the KEY_USAGE_* constants are the expected
            // values.
            m_lstKeyUsage.Add(a_strKeyUsage);
        }

        /// <summary>
        /// This function is used to set respond with items.
        /// </summary>
        /// <param name="a_strRespondWith">respond with item</param>
        public void AddRespondWithItem(string a_strRespondWith)
        {
            m_lstRespondWithItems.Add(a_strRespondWith);
        }

        protected abstract HttpMultipartComposer GenerateHTTP(HttpMultipartComposer a_objHttpMultipartComposer);

        public override Response Send(string a_strUrl)
        {
            ArrayList arrList = new ArrayList();

            // XML and DSS both go through ToXML and XmlSend; only HTTP uses the multipart path.
            if (m_iRequestMode != HTTP)
            {
                XmlDocument requestXML = ToXML();

                XmlDocument responseXML = null;
                try
                {
                    // Only ParsingException turns into an error response here; other exceptions
                    // from XmlSend reach the caller.
                    responseXML = XmlSend(requestXML, a_strUrl);
                }
                catch (Exceptions.ParsingException e)
                {
                    //if error occured while parsing, in that case ToXML returns its error xml
                    return ParseResponse(e.Message, e);
                }

                arrList.Add(responseXML);
            }
            else
            {
                try
                {
                    HttpWebRequest httpConnection = (HttpWebRequest)WebRequest.Create(a_strUrl);
                    HttpWebResponse httpResponse = null;
                    httpConnection.Method = "POST";

                    // A client certificate is attached only when both the PFX path and the
                    // password are set; a wrong password throws and is reported through
                    // ParseResponse.
                    if (m_strClientPfxPath != null && m_strClientPfxPassword != null)
                    {
                        X509Certificate2 cert = new X509Certificate2(m_strClientPfxPath, m_strClientPfxPassword);

                        httpConnection.ClientCertificates.Add(cert);
                    }

                    // httpResponse is still null here; the connection wrapper is shared by the
                    // composer and the parser.
                    VerificationHttpConnection verificationHttpConnection = new VerificationHttpConnection(httpConnection, httpResponse);
                    HttpMultipartComposer composer = new HttpMultipartComposer(verificationHttpConnection);

                    // The subclass adds its parts, and the composer it returns is the one that is
                    // sent.
                    composer = GenerateHTTP(composer);
                    composer.Send();

                    // Parsing is left to ParseResponse, which gets the parser unread.
                    HttpMultipartParser parser = new HttpMultipartParser(verificationHttpConnection);

                    arrList.Add(parser);
                }
                catch (System.Exception e)
                {
                    return ParseResponse(e.Message, e);
                }
            }

            // The mode is appended last so ParseResponse receives [response, mode] for either
            // transport.
            arrList.Add(m_iRequestMode);

            return ParseResponse(arrList);
        }

    }
}
