/*
 * Holds the element and attribute names of GoSign request and response XML as shared strings, plus
 * five integer codes for a signature area position. Every field is static readonly, so callers
 * read the values through the class itself. The fields are set when the type initializes rather
 * than being compile-time constants, so they cannot serve as switch case labels.
 */
namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol.Constants
{
	/// <summary>
	/// Constants used for the GoSign protocol tag names.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// The public constructor allows an instance, but an instance carries no state because
		/// every field is static.
		/// </summary>
		public Constants()	{}

		public static readonly string	ID = "id";
		public static readonly string	BLANK_FIELDS = "BlankFields";
		public static readonly string	EMAIL_ADDRESS = "EmailAddress";
		public static readonly string	SIGNATURE = "Signature";
		public static readonly string	ALGORITHM = "Algorithm";
		public static readonly string	GOSIGN_REQUEST = "GoSignRequest";
		/// <summary>
		/// Holds the same text as TYPE_ATTR below, so both name an attribute called type; changing
		/// one value leaves the other unchanged.
		/// </summary>
		public static readonly string	REQUEST_TYPE_ATTR = "type";
		public static readonly string	WORK_FLOW_ATTR = "workflow";
		public static readonly string	DOCUMENT_INFO = "DocumentInfo";
		public static readonly string	DOCUMENT_ID = "DocumentId";
		public static readonly string	DOCUMENT_TYPE = "DocumentType";
		public static readonly string	USER_INFO = "UserInfo";
		public static readonly string	LOGGED_IN_USER_ID = "LoggedInUserId";
		public static readonly string	LOGGED_IN_USER_NAME = "LoggedInUserName";
		public static readonly string	FIELD = "Field";
		public static readonly string	CREATE_ATTR = "create";
		/// <summary>
		/// ORDER and ORDER_ATTR differ only in case. XML names are case-sensitive, so "Order" and
		/// "order" match different nodes.
		/// </summary>
		public static readonly string	ORDER = "Order";
		public static readonly string	ORDER_ATTR = "order";
		public static readonly string	NAME = "Name";
		public static readonly string	PAGE = "Page";
		public static readonly string	TO_BE_SIGNED_BY = "ToBeSignedBy";
		public static readonly string	CONTACT = "Contact";
		public static readonly string	POSITION = "Position";
		public static readonly string    X = "x";
		public static readonly string    Y = "y";
		public static readonly string    WIDTH = "width";
		public static readonly string    HEIGHT = "height";
		public static readonly string    SIGNING_PARAMETERS = "SigningParameters";
		public static readonly string    AREA = "Area";
		/// <summary>
		/// TOP_LEFT through BOTTOM_RIGHT are the integers 1 to 5 rather than tag names. Each value
		/// is distinct and none is zero, so an int that was never set, which defaults to 0, matches
		/// none of them.
		/// </summary>
		public static readonly int       TOP_LEFT = 1;
		public static readonly int       TOP_RIGHT = 2;
		public static readonly int       CENTER = 3;
		public static readonly int       BOTTOM_LEFT = 4;
		public static readonly int       BOTTOM_RIGHT = 5;
		public static readonly string    CERTIFICATE_ALIAS = "CertificateAlias";
		public static readonly string    REASON = "Reason";
		public static readonly string    LOCATION = "Location";
		public static readonly string    CONTACT_INFO = "ContactInfo";
		public static readonly string    PASSWORD = "Password";
		/// <summary>
		/// This field name keeps the mixed case of its value, unlike the upper-case names of the
		/// other fields.
		/// </summary>
		public static readonly string    X509Data = "X509Data";
		public static readonly string    X509CERTIFICATE = "X509Certificate";
		public static readonly string    SIGNATURES = "Signatures";
		public static readonly string	HASH_INFO = "HashInfo";
		public static readonly string	VALUE = "Value";
		public static readonly string 	SIGNATURE_VALUE = "SignatureValue";
		public static readonly string	KEY_INFO = "KeyInfo";
		public static readonly string	KEY_BAG = "KeyBag";
		public static readonly string	KEY_NAME = "KeyName";
		public static readonly string	PUBLIC_KEY = "PublicKey";
		public static readonly string	PKCS10 = "PKCS10";
		public static readonly string	RESPOND_WITH = "RespondWith";
		public static readonly string	RESPONSE_ITEM = "ResponseItem";
		public static readonly string	TYPE_ATTR = "type";
		public static readonly string	DOCUMENT = "Document";
		public static readonly string	BASIC_CONSTRAINTS = "BasicConstraints";
		public static readonly string	GROUP = "Group";

		/// <summary>
		/// This group starts with the response root element name, as GOSIGN_REQUEST above is the
		/// request root name.
		/// </summary>
		public static readonly string	GOSIGN_RESPONSE = "GoSignResponse";
		public static readonly string	REQUEST_ID = "RequestId";
		public static readonly string    RESULT_MAJOR = "ResultMajor";
		public static readonly string    RESULT_MINOR = "ResultMinor";
		public static readonly string    RESULT_MESSAGE = "ResultMessage";
		public static readonly string    RESPONSE_DATA = "ResponseData";
		public static readonly string    RESPONSE_ITEMS = "ResponseItems";
		public static readonly string    SIGNATURE_TYPE = "SignatureType";
		public static readonly string    X509CRLS = "X509CRLs";
		public static readonly string    X509CRL = "X509CRL";
		public static readonly string	OCSP_RESPONSES = "OCSPResponses";
		public static readonly string 	OCSP_RESPONSE = "OCSPResponse";
		public static readonly string    SIGNATURE_VERIFY_INFO = "SignatureVerifyInfo";
		/// <summary>
		/// Several names from here on differ from their values. For example,
		/// SIGNATURE_ASSERTION_STATUS holds "AssertionStatus" and CERTIFICATE_VALID_FROM holds
		/// "ValidFrom", so search by value when matching XML text.
		/// </summary>
		public static readonly string    SIGNATURE_ASSERTION_STATUS = "AssertionStatus";
		public static readonly string    CERTIFICATE_VALID_FROM = "ValidFrom";
		public static readonly string    CERTIFICATE_VALID_TO = "ValidTo";
		public static readonly string    CERTIFICATE_ISSUER_NAME = "IssuerName";
		public static readonly string    CERTIFICATE_KEY_USAGE = "KeyUsage";
		public static readonly string	FAILURE_REASON = "FailureReason";
	}
}
