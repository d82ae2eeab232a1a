/*
 * Holds the string keys and values used with HTTP-mode messages. These include parameter names
 * such as PROFILE_ID, REQUEST_ID, RESPONSE_STATUS and MESSAGE, which
 * EmptySignatureFieldResponse.ParseHTTP reads as header names, and short type codes such as PDF or
 * XADES. Every member is a public static string, so callers reach them through the class name, and
 * the strings are compared exactly, case included. The fields are not const or readonly, so
 * assigning to one changes it for every user in the process.
 */
namespace Com.Dallanix.ADSS.Client.API.Signing
{
    public class HTTPMessageConstants
    {
        /// <summary>
        /// Every member is static, so an instance holds no data; the constructor only makes an
        /// instance possible.
        /// </summary>
        public HTTPMessageConstants()
        {
        }
        public static string COMPANY_LOGO = "COMPANY_LOGO";
        public static string CONTACT_INFO = "CONTACT_INFO";
        public static string HAND_SIGNATURE = "HAND_SIGNATURE";
        public static string SIGNING_AREA = "SIGNING_AREA";
        public static string SIGNING_FIELD = "SIGNING_FIELD";
        public static string SIGNING_LOCATION = "SIGNING_LOCATION";
        public static string SIGNING_PAGE = "SIGNING_PAGE";
        public static string SIGNING_REASON = "SIGNING_REASON";
        public static string SIGNED_BY = "SIGNED_BY";
        public static string VISIBILITY = "VISIBILITY";
        /// <summary>
        /// The MIME_TYPE_ values are short codes such as "PDF" or "MS_WORD", not media types like
        /// application/pdf, so they must be used exactly as written.
        /// </summary>
        public static string MIME_TYPE_PDF = "PDF";
        public static string MIME_TYPE_FILE = "FILE";
        public static string MIME_TYPE_CADES = "CADES";
        public static string MIME_TYPE_MIME = "MIME";
        public static string MIME_TYPE_XML = "XML";
        public static string MIME_TYPE_XADES = "XADES";
        public static string MIME_TYPE_HASH = "HASH";
        public static string MIME_TYPE_STATUS = "STATUS";
        public static string MIME_TYPE_WORD = "MS_WORD";
        public static string MIME_TYPE_EXCEL = "MS_EXCEL";
        public static string DOCUMENT_SIGNATURE_RELATIONSHIP = "DOCUMENT_SIGNATURE_RELATIONSHIP";
        public static string MIME_TYPE = "MIME_TYPE";
        public static string ORIGINATOR_ID = "ORIGINATOR_ID";
        public static string PASSWORD = "PASSWORD";
        public static string MOBILE_NUMBER = "MOBILE_NUMBER";
        public static string USER_ID = "USER_ID";
        public static string RESPOND_ADDRESS = "RESPOND_ADDRESS";
        public static string CERTIFICATE_ALIAS = "CERTIFICATE_ALIAS";
        public static string PFX_PASSWORD = "PFX_PASSWORD";
        public static string SIGNING_PROFILE_ID = "SIGNING_PROFILE_ID";
        public static string REQUEST_ID = "REQUEST_ID";
        public static string TRANSACTION_ID = "TRANSACTION_ID";
        public static string SAML_ASSERTION = "SAML_ASSERTION";
        public static string DATA_TO_BE_DISPLAYED = "DATA_TO_BE_DISPLAYED";
        public static string RESPONSE_STATUS = "RESPONSE_STATUS";
        public static string DOCUMENT_ID = "DOCUMENT_ID";
        public static string ERROR_CODE = "ERROR_CODE";
        public static string MESSAGE = "MESSAGE";
        public static string PROFILE_ID = "PROFILE_ID";
        /// <summary>
        /// This value is the literal "N/A", not a key name like most members here.
        /// </summary>
        public static string NOT_APPLICABLE = "N/A";
        public static string PKCS12 = "PKCS12";
        public static string ASSEMBLING_SIGNATURE = "ASSEMBLING_SIGNATURE";
        public static string DOC_TYPE = "DOC_TYPE";
        public static string USER_CERTIFICATE_CHAIN = "USER_CERTIFICATE_CHAIN";
        /// <summary>
        /// The string carries an _ID suffix that the field name lacks. The string, not the field
        /// name, is what gets compared.
        /// </summary>
        public static string SIGNATURE_APPEARANCE = "SIGNATURE_APPEARANCE_ID";
        public static string SIGNATURE_FORM = "SIGNATURE_FORM";
        public static string UNSIGNED_PROPERTY_COUNTER_SIGNATURE = "UNSIGNED_PROPERTY_COUNTER_SIGNATURE";
        public static string SIGNED_PROPERTY_SIGNING_TIME = "SIGNED_PROPERTY_SIGNING_TIME";
        public static string SIGNED_PROPERTY_COMMITMENT_TYPE_INDICATION = "SIGNED_PROPERTY_COMMITMENT_TYPE_INDICATION";
        public static string SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_CITY = "SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_CITY";
        public static string SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_STREET_ADDRESS = "SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_STREET_ADDRESS";
        public static string SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_STATE_OR_PROVINCE = "SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_STATE_OR_PROVINCE";
        public static string SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_POSTAL_CODE = "SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_POSTAL_CODE";
        public static string SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_COUNTRY = "SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_COUNTRY";
        public static string SIGNED_PROPERTY_SIGNER_ROLE = "SIGNED_PROPERTY_SIGNER_ROLE";
        public static string DOCUMENT_NAME = "DOCUMENT_NAME";
        /// <summary>
        /// The value keeps the mixed-case "All". Because strings match exactly, writing it in upper
        /// case would produce a different key.
        /// </summary>
        public static string SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP = "SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP";
        public static string SIGNED_PROPERTY_DATA_OBJECT_FORMAT = "SIGNED_PROPERTY_DATA_OBJECT_FORMAT";
        public static string SIGNED_PROPERTY_MIME_TYPE = "SIGNED_PROPERTY_MIME_TYPE";
        /// <summary>
        /// The four visible-signature keys map to corner coordinates. X and Y give X1 and Y1, while
        /// WIDTH and HEIGHT give X2 and Y2, so a value stored under WIDTH uses the key
        /// VISIBLE_SIGNATURE_X2_COORDINATE.
        /// </summary>
        public static string VISIBLE_SIGNATURE_X_COORDINATE = "VISIBLE_SIGNATURE_X1_COORDINATE";
        public static string VISIBLE_SIGNATURE_Y_COORDINATE = "VISIBLE_SIGNATURE_Y1_COORDINATE";
        public static string VISIBLE_SIGNATURE_WIDTH = "VISIBLE_SIGNATURE_X2_COORDINATE";
        public static string VISIBLE_SIGNATURE_HEIGHT = "VISIBLE_SIGNATURE_Y2_COORDINATE";
        public static string GENERAL_POLICY = "GENERAL_POLICY";
        public static string SIGNING_ELEMENT_NAME = "SIGNING_ELEMENT_NAME";
        public static string SIGNING_CERTIFICATE = "SIGNING_CERTIFICATE";
        public static string XML_DOC_OBJECT_ID = "XML_DOC_OBJECT_ID";
        
    }
}
