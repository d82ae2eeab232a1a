using System.Linq;

namespace Com.Dallanix.ADSS.Client.API.SCVP.ASN1
{
    /// <summary>
    /// Constants used in SCVP protocol.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// OID for the basicValidationAlgorithm (id_svp_basicValAlg) type.
        /// 
        /// value: 1.3.6.1.5.5.7.19.3
        /// </summary>
        /// <remarks>RFC 5055 section 5</remarks>
        public static readonly string id_svp_basicValAlg = "1.3.6.1.5.5.7.19.3";

        /// <summary>
        /// OID for the nameValidationAlgorithm (id_svp_nameValAlg) type, and it's normalized form for name algorithms
        /// that use it.
        /// 
        /// value: 1.3.6.1.5.5.7.19.2
        /// </summary>
        /// <remarks>RFC 5055 section 5.2</remarks>
        public static readonly string id_svp_nameValAlg = "1.3.6.1.5.5.7.19.2";

        /// <summary>
        /// OID for the distinguished name comparison algorithm (id_nva_dnCompAlg) type.
        /// <p/>
        /// value: 1.3.6.1.5.5.7.19.4
        /// </summary>
        /// <remarks>RFC 5055 section 5.2.4</remarks>
        public static readonly string id_nva_dnCompAlg = "1.3.6.1.5.5.7.19.4";

        /// <summary>
        /// Keyusage digitalSignature
        /// </summary>
        public static readonly string digitalSignature = "0";
        /// <summary>
        /// Keyusage nonRepudiation
        /// </summary>
        public static readonly string nonRepudiation = "1";
        /// <summary>
        /// Keyusage keyEncipherment
        /// </summary>
        public static readonly string keyEncipherment = "2";
        /// <summary>
        /// Keyusage dataEncipherment
        /// </summary>
        public static readonly string dataEncipherment = "3";
        /// <summary>
        /// Keyusage keyAgreement
        /// </summary>
        public static readonly string keyAgreement = "4";
        /// <summary>
        /// Keyusage keyCertSign
        /// </summary>
        public static readonly string keyCertSign = "5";
        /// <summary>
        /// Keyusage cRLSign
        /// </summary>
        public static readonly string cRLSign = "6";
        /// <summary>
        /// Keyusage encipherOnly
        /// </summary>
        public static readonly string encipherOnly = "7";
        /// <summary>
        /// Keyusage decipherOnly
        /// </summary>
        public static readonly string decipherOnly = "8";

        /// <summary>
        /// Extended key usage id_kp_serverAuth
        /// </summary>
        public static readonly string id_kp_serverAuth = "1.3.6.1.5.5.7.3.1";
        /// <summary>
        /// Extended key usage id_kp_clientAuth
        /// </summary>
        public static readonly string id_kp_clientAuth = "1.3.6.1.5.5.7.3.2";
        /// <summary>
        /// Extended key usage id_kp_codeSigning
        /// </summary>
        public static readonly string id_kp_codeSigning = "1.3.6.1.5.5.7.3.3";
        /// <summary>
        /// Extended key usage id_kp_emailProtection
        /// </summary>
        public static readonly string id_kp_emailProtection = "1.3.6.1.5.5.7.3.4";
        /// <summary>
        /// Extended key usage id_kp_timeStamping
        /// </summary>
        public static readonly string id_kp_timeStamping = "1.3.6.1.5.5.7.3.8";
        /// <summary>
        /// Extended key usage id_kp_OCSPSigning
        /// </summary>
        public static readonly string id_kp_OCSPSigning = "1.3.6.1.5.5.7.3.9";
        /// <summary>
        /// Extended key usage id_kp_smartcardlogon
        /// </summary>
        public static readonly string id_kp_smartcardlogon = "id_kp_smartcardlogon";
        /// <summary>
        /// Extended key usage anyExtendedKeyUsage
        /// </summary>
        public static readonly string anyExtendedKeyUsage = "anyExtendedKeyUsage";
        /// <summary>
        /// Extended key usage id_kp_ipsecEndSystem
        /// </summary>
        public static readonly string id_kp_ipsecEndSystem = "id_kp_ipsecEndSystem";
        /// <summary>
        /// Extended key usage id_kp_ipsecTunnel
        /// </summary>
        public static readonly string id_kp_ipsecTunnel = "id_kp_ipsecTunnel";
        /// <summary>
        /// Extended key usage id_kp_ipsecUser
        /// </summary>
        public static readonly string id_kp_ipsecUser = "id_kp_ipsecUser";

        /// <summary>
        /// General name OTHER_NAME
        /// </summary>
        public static readonly string OTHER_NAME = "0";
        /// <summary>
        /// General name RFC822_NAME
        /// </summary>
        public static readonly string RFC822_NAME = "1";
        /// <summary>
        /// General name DNS_NAME
        /// </summary>
        public static readonly string DNS_NAME = "2";
        /// <summary>
        /// General name X400_ADDRESS
        /// </summary>
        public static readonly string X400_ADDRESS = "3";
        /// <summary>
        /// General name DIRECTORY_NAME
        /// </summary>
        public static readonly string DIRECTORY_NAME = "4";
        /// <summary>
        /// General name EDI_PARTY_NAME
        /// </summary>
        public static readonly string EDI_PARTY_NAME = "5";
        /// <summary>
        /// General name  URI_NAME
        /// </summary>
        public static readonly string URI = "6";
        /// <summary>
        /// General name IP_ADDRESS
        /// </summary>
        public static readonly string IP_ADDRESS = "7";
        /// <summary>
        /// General name REGISTERED_ID
        /// </summary>
        public static readonly string REGISTERED_ID = "8";

        /// <summary>
        /// This identifies return all matching certificate chains as constructed from each passed certificate as
        /// the target of certificate path discovery and also include the specified Certificate Storesas trust
        /// anchors.
        /// </summary>
        /// <remarks>RFC 5055 section 6.4</remarks>
        public static readonly string id_swb_pkc_all_cert_paths = "1.3.6.1.5.5.7.18.12";

        /// <summary>
        /// This identifies return valid certification paths constructed from each passed certificate as the target of
        /// certification path discovery and also include the specified Certificate Stores as trust anchors
        /// </summary>
        /// <remarks>RFC 5055 section 6.2</remarks>
        public static readonly string id_swb_pkc_best_cert_path = "1.3.6.1.5.5.7.18.1";

        /// <summary>
        /// This identifies that all revocation information is to be based on the intersection of the specified
        /// policies and any policy information in the respective certificates and attribute certificates.
        /// </summary>
        /// <remarks>RFC 5055 section 6.7</remarks>
        public static readonly string id_swb_pkc_revocation_info = "1.3.6.1.5.5.7.18.2";

        /// <summary>
        /// This identifies return the valid certification path public key information.
        /// </summary>
        /// <remarks>RFC 5055 section 6.3</remarks>
        public static readonly string id_swb_pkc_public_key_info = "1.3.6.1.5.5.7.18.4";

        /// <summary>
        /// This identifies return the valid public key certificate.
        /// </summary>
        /// <remarks>RFC 5055 section 6.1</remarks>
        public static readonly string id_swb_pkc_cert = "1.3.6.1.5.5.7.18.10";

        /// <summary>
        /// This identifies that all revocation information is to be based only on the respective certificates and
        /// attribute certificates.
        /// </summary>
        /// <remarks>RFC 5055 section 6.8</remarks>
        public static readonly string id_swb_pkc_ee_revocation_info = "1.3.6.1.5.5.7.18.13";

        /// <summary>
        /// This identifies that all revocation information is to be based only on the certification authority
        /// certificates and attribute authority.InCertificates except for their certification path constraints.
        /// The CA certificates and attribute authority certificates must include the AuthorityInfoAccess
        /// extension (See RFC 5280) containing a pointer to scvp server that contains revocation information
        /// about the EE certificate..
        /// </summary>
        /// <remarks>RFC 5055 section 6.9</remarks>
        public static readonly string id_swb_pkc_CAs_revocation_info = "1.3.6.1.5.5.7.18.14";

        /// <summary>
        ///  This identifies that the validPolicyTree and explicitPolicyIndicator items are to be used in
        /// building the certification path, not policy constraint checking.We recommend this check always be
        /// performed.
        /// </summary>
        public static string id_stc_build_status_checked_pkc_path = "1.3.6.1.5.5.7.17.3";

        /// <summary>
        /// REPLY_STATUS_SUCCESS
        /// </summary>
        public static readonly int REPLY_STATUS_SUCCESS = 0;
        /// <summary>
        /// REPLY_STATUS_MALFORMED_PKC
        /// </summary>
        public static readonly int REPLY_STATUS_MALFORMED_PKC = 1;
        /// <summary>
        /// REPLY_STATUS_MALFORMED_AC
        /// </summary>
        public static readonly int REPLY_STATUS_MALFORMED_AC = 2;
        /// <summary>
        /// REPLY_STATUS_UNAVAILABLE_VALIDATION_TIME
        /// </summary>
        public static readonly int REPLY_STATUS_UNAVAILABLE_VALIDATION_TIME = 3;
        /// <summary>
        /// REPLY_STATUS_REFERENCE_CERT_HASH_FAIL
        /// </summary>
        public static readonly int REPLY_STATUS_REFERENCE_CERT_HASH_FAIL = 4;
        /// <summary>
        /// REPLY_STATUS_CERT_PATH_CONSTRUCT_FAIL
        /// </summary>
        public static readonly int REPLY_STATUS_CERT_PATH_CONSTRUCT_FAIL = 5;
        /// <summary>
        /// REPLY_STATUS_CERT_PATH_NOT_VALID
        /// </summary>
        public static readonly int REPLY_STATUS_CERT_PATH_NOT_VALID = 6;
        /// <summary>
        /// REPLY_STATUS_CERT_PATH_NOT_VALID_NOW
        /// </summary>
        public static readonly int REPLY_STATUS_CERT_PATH_NOT_VALID_NOW = 7;
        /// <summary>
        /// REPLY_STATUS_WANT_BACK_UNSATISFIED
        /// </summary>
        public static readonly int REPLY_STATUS_WANT_BACK_UNSATISFIED = 8;


        /// <summary>
        ///  scv-cert validation code  ResponseStatus CV_SC_OKAY
        /// </summary>
        public static readonly int CV_SC_OKAY = 0;

        // RFC 5055 - Server-based Certificate Validation Protocol (SCVP)
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_SKIP_UNRECOGNIZED_ITEMS
       /// </summary>
       public static readonly int CV_SC_SKIP_UNRECOGNIZED_ITEMS = 1;

       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_TOO_BUSY
       /// </summary>
       public static readonly int CV_SC_TOO_BUSY = 10;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_INVALID_REQUEST
       /// </summary>
       public static readonly int CV_SC_INVALID_REQUEST = 11;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_INTERNAL_ERROR
       /// </summary>
       public static readonly int CV_SC_INTERNAL_ERROR = 12;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_BAD_STRUCTURE
       /// </summary>
       public static readonly int CV_SC_BAD_STRUCTURE = 20;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_UNSUPPORTED_VERSION
       /// </summary>
       public static readonly int CV_SC_UNSUPPORTED_VERSION = 21;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_ABORT_UNRECOGNIZED_ITEMS
       /// </summary>
       public static readonly int CV_SC_ABORT_UNRECOGNIZED_ITEMS = 22;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_UNRECOGNIZED_SIG_KEY
       /// </summary>
       public static readonly int CV_SC_UNRECOGNIZED_SIG_KEY = 23;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_BAD_SIGNATUREORMAC
       /// </summary>
       public static readonly int CV_SC_BAD_SIGNATUREORMAC = 24;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_UNABLE_TO_DECODE
       /// </summary>
       public static readonly int CV_SC_UNABLE_TO_DECODE = 25;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_NOT_AUTHORIZED
       /// </summary>
       public static readonly int CV_SC_NOT_AUTHORIZED = 26;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_UNSUPPORTED_CHECKS
       /// </summary>
       public static readonly int CV_SC_UNSUPPORTED_CHECKS = 27;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_UNSUPPORTED_WANT_BACKS
       /// </summary>
       public static readonly int CV_SC_UNSUPPORTED_WANT_BACKS = 28;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_UNSUPPORTED_SIGNATUREORMAC
       /// </summary>
       public static readonly int CV_SC_UNSUPPORTED_SIGNATUREORMAC = 29;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_INVALID_SIGNATUREORMAC
       /// </summary>
       public static readonly int CV_SC_INVALID_SIGNATUREORMAC = 30;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_PROTECTED_RESPONSE_UNSUPPORTED
       /// </summary>
       public static readonly int CV_SC_PROTECTED_RESPONSE_UNSUPPORTED = 31;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_UNRECOGNIZED_RESPONDER_NAME
       /// </summary>
       public static readonly int CV_SC_UNRECOGNIZED_RESPONDER_NAME = 32;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_RELAYING_LOOP
       /// </summary>
       public static readonly int CV_SC_RELAYING_LOOP = 40;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_UNRECOGNIZED_VAL_POL
       /// </summary>
       public static readonly int CV_SC_UNRECOGNIZED_VAL_POL = 50;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_UNRECOGNIZED_VAL_ALG
       /// </summary>
       public static readonly int CV_SC_UNRECOGNIZED_VAL_ALG = 51;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_FULL_REQUEST_IN_RESPONSE_UNSUPPORTED
       /// </summary>
       public static readonly int CV_SC_FULL_REQUEST_IN_RESPONSE_UNSUPPORTED = 52;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_FULL_POL_RESPONSE_UNSUPPORTED
       /// </summary>
       public static readonly int CV_SC_FULL_POL_RESPONSE_UNSUPPORTED = 53;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_INHIBIT_POLICY_MAPPING_UNSUPPORTED
       /// </summary>
       public static readonly int CV_SC_INHIBIT_POLICY_MAPPING_UNSUPPORTED = 54;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_REQUIRE_EXPLICIT_POLICY_UNSUPPORTED
       /// </summary>
       public static readonly int CV_SC_REQUIRE_EXPLICIT_POLICY_UNSUPPORTED = 55;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_INHIBIT_ANY_POLICY_UNSUPPORTED
       /// </summary>
       public static readonly int CV_SC_INHIBIT_ANY_POLICY_UNSUPPORTED = 56;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_VALIDATION_TIME_UNSUPPORTED
       /// </summary>
       public static readonly int CV_SC_VALIDATION_TIME_UNSUPPORTED = 57;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_UNRECOGNIZED_CRIT_QUERY_EXT
       /// </summary>
       public static readonly int CV_SC_UNRECOGNIZED_CRIT_QUERY_EXT = 63;
       /// <summary>
       /// scv-cert validation code ResponseStatus CV_SC_UNRECOGNIZED_CRIT_REQUEST_EXT
       /// </summary>
       public static readonly int CV_SC_UNRECOGNIZED_CRIT_REQUEST_EXT = 64;

    }
}
