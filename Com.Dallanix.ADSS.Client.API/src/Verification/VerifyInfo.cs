/*
 * Holds the outcome of one signature verification as plain values that callers read back through
 * getters. Three constructors fill it. One reads a table of named string properties and converts
 * the times, flags and retention period as it goes. The other two take positional arguments and
 * set only their own subset of fields. Nothing changes the fields after construction, so anything
 * a constructor leaves unset keeps its default for the life of the object: null for strings and
 * the list, false for flags, 0 for the retention period and DateTime.MinValue for the times.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Collections;

namespace Com.Dallanix.ADSS.Client.API.Verification
{
    public class VerifyInfo
    {
        private static string SIGNATURE_STATUS_VALID = "Valid";
        private static string SIGNATURE_STATUS_INVALID = "Invalid";
        private static string SIGNATURE_STATUS_INDETERMINATE = "Indeterminate";

        /// <summary>
        /// Filled from the Assertion-Status property or from the status argument; stays null when
        /// neither supplies it.
        /// </summary>
        private string m_strSignatureStatus = null;
        private string m_strSignatureId = null;
        private string m_strFailureReason = null;
        /// <summary>
        /// Signer identity comes from Signer-Identity in the table, or from the signer-name
        /// argument of the positional constructors.
        /// </summary>
        private string m_strSignerDN = null;
        private DateTime m_calHistoricalValidation;
        /// <summary>
        /// The validity window bounds are kept as raw text and never parsed: ThisUpdate comes from
        /// Valid-From and NextUpdate from Valid-To.
        /// </summary>
        private string m_strThisUpdate = null;
        private string m_strNextUpdate = null;
        /// <summary>
        /// The signer certificate is kept exactly as the string supplied; no decoding happens in
        /// this class.
        /// </summary>
        private string m_strCertificate = null;
        /// <summary>
        /// Only the positional constructors set this list reference, so the property-table
        /// constructor leaves it null.
        /// </summary>
        private ArrayList m_lstResponseItem = null;
        /// <summary>
        /// Only the ten-argument constructor sets these four quality and assurance levels;
        /// otherwise they stay null.
        /// </summary>
        private string m_strCertificateQualityLevel = null;
        private string m_strIndependentAssuranceLevel = null;
        private string m_strHashAlgQualityLevel = null;
        private string m_strPublicKeyAlgQualityLevel = null;

        private string m_strContentType = null;
        private string m_strSerialNumber = null;
        private string m_strCrlNumber = null;
        private string m_strIssuerName = null;
        /// <summary>
        /// Parsed with Convert.ToDateTime in the property-table constructor; it is
        /// DateTime.MinValue when the key is absent or a positional constructor was used.
        /// </summary>
        private DateTime m_objVerificationTimeInfo;
        private DateTime m_objSigningTimeInfo;
        private bool m_bIsQcCompliance;
        private bool m_bIsQcSSCD;
        private bool m_bIsQcSemanticsInfo;
        private bool m_bIsQcSemanticsIdNatural;
        private string m_strQcSemanticsIdNaturalURI;
        private string m_strQcSemanticsIdLegalURI;
        private bool m_bIsQcSemanticsIdLegal;
        private bool m_bIsQcEuPDS;
        private string m_strQcEuPDSURL;
        private string m_strQcEuPDSLanguage;
        private bool m_bIsQcEuType;
        private bool m_bIsQcEuTypeESign;
        private bool m_bIsQcEuTypeESeal;
        private bool m_bIsQcEuTypeWeb;
        /// <summary>
        /// Parsed through Convert.ToInt16 and then widened, so the accepted range is -32768 to
        /// 32767 even though the field is an int.
        /// </summary>
        private int m_iQcCaRetentionPeriod;
        private string m_strQcCurrency;
        /// <summary>
        /// Amount and exponent are kept as separate raw strings; nothing here combines them into a
        /// number.
        /// </summary>
        private string m_strQcAmount;
        private string m_strQcExponent;
        private string m_strEpesSigPolicyId;
        private string m_strEpesSigPolicyUri;
        private string m_strEpesSigPolicyUserNotice;
        private string m_strSignatureType;
        private string m_strTSAName;
        private string m_strTSAHashAlgorithm;
        /// <summary>
        /// The timestamp time stays raw text, unlike the signing and verification times, which are
        /// parsed into DateTime.
        /// </summary>
        private string m_strTSATime;

        /// <summary>
        /// Copies each recognised key of the table into its field and skips keys whose value is
        /// null, so those fields keep their defaults. Values are cast to string, so a non-string
        /// value throws InvalidCastException, and a null table throws NullReferenceException at the
        /// first lookup. Any failed conversion aborts the whole construction; there is no per-key
        /// recovery. Lookups use the table's own key comparer, so with a default Hashtable the key
        /// names must match case exactly.
        /// </summary>
        public VerifyInfo(Hashtable a_objProperties)
        {
            if (a_objProperties["Content-Type"] != null)
            {
                m_strContentType = (string)a_objProperties["Content-Type"];
            }

            // The Content-ID value becomes the signature id, the same field the positional
            // constructors fill from their id argument.
            if (a_objProperties["Content-ID"] != null)
            {
                m_strSignatureId = (string)a_objProperties["Content-ID"];
            }

            if (a_objProperties["Assertion-Status"] != null)
            {
                m_strSignatureStatus = (string)a_objProperties["Assertion-Status"];
            }

            if (a_objProperties["Verification-Time"] != null)
            {
                // Convert.ToDateTime parses with the current culture, so the same text can give a
                // different date, or a FormatException, on machines with different regional
                // settings.
                m_objVerificationTimeInfo = Convert.ToDateTime((string)a_objProperties["Verification-Time"]);
            }

            if (a_objProperties["Signing-Time"] != null)
            {
                m_objSigningTimeInfo = Convert.ToDateTime((string)a_objProperties["Signing-Time"]);
            }

            if (a_objProperties["Signer-Identity"] != null)
            {
                m_strSignerDN = (string)a_objProperties["Signer-Identity"];
            }

            // Valid-From and Valid-To land as text in the fields returned by GetThisUpdate and
            // GetNextUpdate.
            if (a_objProperties["Valid-From"] != null)
            {
                m_strThisUpdate = (string)a_objProperties["Valid-From"];
            }

            if (a_objProperties["Valid-To"] != null)
            {
                m_strNextUpdate = (string)a_objProperties["Valid-To"];
            }


            if (a_objProperties["Serial-Number"] != null)
            {
                m_strSerialNumber = (string)a_objProperties["Serial-Number"];
            }

            if (a_objProperties["Crl-Number"] != null)
            {
                m_strCrlNumber = (string)a_objProperties["Crl-Number"];
            }

            if (a_objProperties["Issuer-Name"] != null)
            {
                m_strIssuerName = (string)a_objProperties["Issuer-Name"];
            }

            if (a_objProperties["Signer-Certificate"] != null)
            {
                m_strCertificate = (string)a_objProperties["Signer-Certificate"];
            }

            if (a_objProperties["Failure-Reason"] != null)
            {
                m_strFailureReason = (string)a_objProperties["Failure-Reason"];
            }

            if (a_objProperties["QcEuCompliance"] != null)
            {
                // Convert.ToBoolean accepts only "True" or "False" in any letter case, with
                // surrounding spaces allowed; text such as "1" or "yes" throws FormatException.
                m_bIsQcCompliance = Convert.ToBoolean((string)a_objProperties["QcEuCompliance"]);
            }

            if (a_objProperties["QcEuSSCD"] != null)
            {
                m_bIsQcSSCD = Convert.ToBoolean((string)a_objProperties["QcEuSSCD"]);
            }

            if (a_objProperties["QcCaRetentionPeriod"] != null)
            {
                // Example: "10" gives 10, while "40000" exceeds Int16 and throws
                // OverflowException.
                m_iQcCaRetentionPeriod = Convert.ToInt16((string)a_objProperties["QcCaRetentionPeriod"]);
            }

            if (a_objProperties["QcCurrency"] != null)
            {
                m_strQcCurrency = (string)a_objProperties["QcCurrency"];
            }

            if (a_objProperties["QcAmount"] != null)
            {
                m_strQcAmount = (string)a_objProperties["QcAmount"];
            }

            if (a_objProperties["QcExponent"] != null)
            {
                m_strQcExponent = (string)a_objProperties["QcExponent"];
            }

            // Each semantics flag and its URI are read as separate keys, so a URI is stored even
            // when its flag is false or absent.
            if (a_objProperties["SemanticsInformation"] != null)
            {
                m_bIsQcSemanticsInfo = Convert.ToBoolean((string)a_objProperties["SemanticsInformation"]);
            }

            if (a_objProperties["SemanticsId-Natural"] != null)
            {
                m_bIsQcSemanticsIdNatural = Convert.ToBoolean((string)a_objProperties["SemanticsId-Natural"]);
            }

            if (a_objProperties["SemanticsId-Legal"] != null)
            {
                m_bIsQcSemanticsIdLegal = Convert.ToBoolean((string)a_objProperties["SemanticsId-Legal"]);
            }

            if (a_objProperties["SemanticsId-Natural-URI"] != null)
            {
                m_strQcSemanticsIdNaturalURI = (string)a_objProperties["SemanticsId-Natural-URI"];
            }

            if (a_objProperties["SemanticsId-Legal-URI"] != null)
            {
                m_strQcSemanticsIdLegalURI = (string)a_objProperties["SemanticsId-Legal-URI"];
            }

            // The PDS flag, URL and language are likewise independent keys with no check between
            // them.
            if (a_objProperties["QcEuPDS"] != null)
            {
                m_bIsQcEuPDS = Convert.ToBoolean((string)a_objProperties["QcEuPDS"]);
            }

            if (a_objProperties["QcEuPDS-URL"] != null)
            {
                m_strQcEuPDSURL = (string)a_objProperties["QcEuPDS-URL"];
            }

            if (a_objProperties["QcEuPDS-Language"] != null)
            {
                m_strQcEuPDSLanguage = (string)a_objProperties["QcEuPDS-Language"];
            }

            // Each type flag has its own key, so several can be true at once; nothing here limits
            // them to a single type.
            if (a_objProperties["QcEuType"] != null)
            {
                m_bIsQcEuType = Convert.ToBoolean((string)a_objProperties["QcEuType"]);
            }

            if (a_objProperties["QcEuTypeESign"] != null)
            {
                m_bIsQcEuTypeESign = Convert.ToBoolean((string)a_objProperties["QcEuTypeESign"]);
            }

            if (a_objProperties["QcEuTypeESeal"] != null)
            {
                m_bIsQcEuTypeESeal = Convert.ToBoolean((string)a_objProperties["QcEuTypeESeal"]);
            }

            if (a_objProperties["QcEuTypeWeb"] != null)
            {
                m_bIsQcEuTypeWeb = Convert.ToBoolean((string)a_objProperties["QcEuTypeWeb"]);
            }

            // The signature policy keys use underscore names, unlike the hyphenated keys above,
            // and must arrive in that exact form.
            if (a_objProperties["EPES_SIG_POLICY_ID"] != null)
            {
                m_strEpesSigPolicyId = (string)a_objProperties["EPES_SIG_POLICY_ID"];
            }

            if (a_objProperties["EPES_SP_URI"] != null)
            {
                m_strEpesSigPolicyUri = (string)a_objProperties["EPES_SP_URI"];
            }

            if (a_objProperties["EPES_SP_USER_NOTICE"] != null)
            {
                m_strEpesSigPolicyUserNotice = (string)a_objProperties["EPES_SP_USER_NOTICE"];
            }

            if (a_objProperties["Signature-Type"] != null)
            {
                m_strSignatureType = (string)a_objProperties["Signature-Type"];
            }

            // The TSA name, hash algorithm and Timestamp-Time are stored as the text given.
            if (a_objProperties["Tsa-Name"] != null)
            {
                m_strTSAName = (string)a_objProperties["Tsa-Name"];
            }

            if (a_objProperties["Tsa-Hash-Algorithm"] != null)
            {
                m_strTSAHashAlgorithm = (string)a_objProperties["Tsa-Hash-Algorithm"];
            }

            if (a_objProperties["Timestamp-Time"] != null)
            {
                m_strTSATime = (string)a_objProperties["Timestamp-Time"];
            }
        }

        /// <summary>
        /// Positional form that carries the validity window and a response items list but no
        /// quality levels; every property-table-only field keeps its default. The list is stored by
        /// reference, so later changes the caller makes to it show through GetResponseItems.
        /// </summary>
        public VerifyInfo(string a_strSignatureId, string a_strSignatureStatus, ArrayList a_lstResponseItem, string a_strThisUpdate, string a_strNextUpdate, string a_strCertificate, string a_strFailureReason, string a_strSignerName)
        {
            m_strSignatureId = a_strSignatureId;
            m_strSignatureStatus = a_strSignatureStatus;
            // The signer-name argument fills the same field as Signer-Identity, which GetSignerDN
            // returns.
            m_strSignerDN = a_strSignerName;
            m_strThisUpdate = a_strThisUpdate;
            m_strNextUpdate = a_strNextUpdate;
            m_strCertificate = a_strCertificate;
            m_lstResponseItem = a_lstResponseItem;
            m_strFailureReason = a_strFailureReason;
        }

        /// <summary>
        /// Positional form that carries the four quality levels; the validity window fields stay
        /// null here. The argument order differs from the other positional overload: the list comes
        /// first and the failure reason last. Because most arguments are strings, swapping
        /// positions between the two overloads still compiles.
        /// </summary>
        public VerifyInfo(ArrayList a_lstResponseItem, string a_strSignatureId, string a_strSignatureStatus, string a_strCertificateQualityLevel, string a_strIndependentAssuranceLevel, string a_strHashAlgQualityLevel, string a_strPublicKeyAlgQualityLevel, string a_strCertificate, string a_strSignerName, string a_strFailureReason)
        {
            m_strSignatureId = a_strSignatureId;
            m_strSignatureStatus = a_strSignatureStatus;
            m_lstResponseItem = a_lstResponseItem;
            m_strCertificateQualityLevel = a_strCertificateQualityLevel;
            m_strIndependentAssuranceLevel = a_strIndependentAssuranceLevel;
            m_strHashAlgQualityLevel = a_strHashAlgQualityLevel;
            m_strPublicKeyAlgQualityLevel = a_strPublicKeyAlgQualityLevel;
            m_strCertificate = a_strCertificate;
            m_strSignerDN = a_strSignerName;
            m_strFailureReason = a_strFailureReason;

        }

        public string GetSignatureId()
        {
            return m_strSignatureId;
        }

        public string GetFailureReason()
        {
            return m_strFailureReason;
        }

        public string GetSignerDN()
        {
            return m_strSignerDN;
        }

        /// <summary>
        /// Returns the Valid-From text or the this-update argument; it is null when the
        /// ten-argument constructor was used.
        /// </summary>
        public string GetThisUpdate()
        {
            return m_strThisUpdate;
        }

        public string GetNextUpdate()
        {
            return m_strNextUpdate;
        }

        public string GetCertificate()
        {
            return m_strCertificate;
        }

        public DateTime GetHistoricalValidation()
        {
            return m_calHistoricalValidation;
        }

        public string GetSignatureStatus()
        {
            return m_strSignatureStatus;
        }

        /// <summary>
        /// Returns the stored list itself, so a caller that changes it changes what this object
        /// reports; it is null from the property-table constructor.
        /// </summary>
        public ArrayList GetResponseItems()
        {
            return m_lstResponseItem;
        }

        /// <summary>
        /// Null unless the ten-argument constructor was used.
        /// </summary>
        public string GetCertificateQualityLevel()
        {
            return m_strCertificateQualityLevel;
        }

        public string GetIndependentAssuranceLevel()
        {
            return m_strIndependentAssuranceLevel;
        }

        public string GetHashAlgoQualityLevel()
        {
            return m_strHashAlgQualityLevel;
        }

        public string GetPublicKeyAlgoQualityLevel()
        {
            return m_strPublicKeyAlgQualityLevel;
        }

        public string GetCertificateSerialNumber()
        {
            return m_strSerialNumber;
        }

        public string GetCrlNumber()
        {
            return m_strCrlNumber;
        }

        public string GetIssuerName()
        {
            return m_strIssuerName;
        }

        public string GetContentType()
        {
            return m_strContentType;
        }

        /// <summary>
        /// DateTime.MinValue means the Verification-Time key was missing or a positional
        /// constructor was used; it is not a real verification time.
        /// </summary>
        public DateTime GetVerificationTimeInfo()
        {
            return m_objVerificationTimeInfo;
        }

        public DateTime GetSigningTimeInfo()
        {
            return m_objSigningTimeInfo;
        }

        /// <summary>
        /// Returns false both when the key said False and when it was absent; the two cases cannot
        /// be told apart here.
        /// </summary>
        public bool IsQcCompliance()
        {
            return m_bIsQcCompliance;
        }

        public bool IsQcSSCD()
        {
            return m_bIsQcSSCD;
        }

        /// <summary>
        /// Returns 0 when the key was absent, which cannot be told apart from an explicit 0.
        /// </summary>
        public int GetQcCaRetentionPeriod()
        {
            return m_iQcCaRetentionPeriod;
        }

        public string GetQcCurrency()
        {
            return m_strQcCurrency;
        }

        public string GetQcAmount()
        {
            return m_strQcAmount;
        }

        public string GetQcExponent()
        {
            return m_strQcExponent;
        }

        /// <summary>
        /// This group of accessors uses lower-case is and get prefixes, unlike the rest; callers
        /// must use the names as spelled.
        /// </summary>
        public bool isQcSemanticsInfo()
        {
            return m_bIsQcSemanticsInfo;
        }

        public bool isQcSemanticsIdNatural()
        {
            return m_bIsQcSemanticsIdNatural;
        }

        public string getQcSemanticsIdNaturalURI()
        {
            return m_strQcSemanticsIdNaturalURI;
        }

        public string getQcSemanticsIdLegalURI()
        {
            return m_strQcSemanticsIdLegalURI;
        }

        public bool isQcSemanticsIdLegal()
        {
            return m_bIsQcSemanticsIdLegal;
        }

        public bool isQcEuPDS()
        {
            return m_bIsQcEuPDS;
        }

        public string getQcEuPDSURL()
        {
            return m_strQcEuPDSURL;
        }

        public string getQcEuPDSLanguage()
        {
            return m_strQcEuPDSLanguage;
        }

        public bool isQcEuType()
        {
            return m_bIsQcEuType;
        }

        public bool isQcEuTypeESign()
        {
            return m_bIsQcEuTypeESign;
        }

        public bool isQcEuTypeESeal()
        {
            return m_bIsQcEuTypeESeal;
        }

        /// <summary>
        /// Returns the QcEuTypeWeb flag, which is false when the key was absent.
        /// </summary>
        public bool iQcEuTypeWeb()
        {
            return m_bIsQcEuTypeWeb;
        }

        public string GetEpesSigPolicyId()
        {
            return m_strEpesSigPolicyId;
        }

        public string GetEpesSigPolicyUri()
        {
            return m_strEpesSigPolicyUri;
        }

        public string GetEpesSigPolicyUserNotice()
        {
            return m_strEpesSigPolicyUserNotice;
        }

        public string GetSignatureType()
        {
            return m_strSignatureType;
        }

        public string GetTSAName()
        {
            return m_strTSAName;
        }

        public string GetTSAHashAlgorithm()
        {
            return m_strTSAHashAlgorithm;
        }

        /// <summary>
        /// Returns Timestamp-Time unparsed, so callers that need a DateTime must convert it
        /// themselves.
        /// </summary>
        public string GetTSATime()
        {
            return m_strTSATime;
        }
    }
}
