/*
 * Builds a request for certificate and user-account operations, serializes it to XML, sends it
 * through the inherited transport and returns a RegistrationResponse. A caller picks the
 * constructor that fits the request type. That constructor checks the arguments the type needs and
 * routes them to fields, and the Set methods then fill optional fields. Send checks the
 * profile-info case, calls ToXML, posts the document with XmlSend and hands the reply, a format
 * marker and the request type to RegistrationResponse for parsing. ToXML writes only the fields
 * that are set and nests certificate data under CertificateInfo. It also caches the built
 * document, so changes made after the first ToXML or Send call do not reach later output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.RA
{
    /// <summary>
    /// Holds one request as mutable state: constructors and setters fill the fields, and ToXML
    /// reads them all in a single pass. Most fields that are null or empty are left out of the XML,
    /// so an unset field and an empty one usually give the same output.
    /// </summary>
    public class RegistrationRequest : Request
    {
        // public declarations
        public static int XML = 1;

        // Certificate Info
        // subject info: CN=<>,SN=<>,E=<>,OU=<>,O=<>,L=<>,S=<>,C=<>
        public static String COMMON_NAME = "CN";
        /// <summary>
        /// These short names are the keys a subject DN string uses. GetSubjectDN matches them
        /// ignoring case and maps each to an XML element name, so "cn=Alice" and "CN=Alice" both
        /// become CommonName.
        /// </summary>
        public static String SUR_NAME = "SN";
        public static String EMAIL_ADDRESS = "E";
        public static String ORGANISATION_UNIT = "OU";
        public static String ORGANISATION = "O";
        public static String LOCALITY = "L";
        public static String STATE = "S";
        public static String COUNTRY = "C";
        /// <summary>
        /// Matched as a whole word in any case, so the DN must spell out SERIALNUMBER; it maps to
        /// the SubjectSerialNumber element.
        /// </summary>
        public static String SERIAL_NUMBER = "SERIALNUMBER";
        public static String BUSINESS_CATEGORY = "B";
        public static String STREET_ADDRESS = "ST";
        public static String POSTAL_CODE = "P";
        public static String EV_LOCALITY = "EVL";
        public static String EV_STATE = "EVS";
        public static String EV_COUNTRY = "EVC";
        public static String G = "G";
        public static String T = "T";
        public static String OI = "OI";

        public static String SUBJECT_DN = "SUBJECT_DN";

        // Request Functions Types	
        public static String REQUEST_TYPE_CREATE_CERTIFICATE = "CREATE";
        /// <summary>
        /// ToXML compares the request type to this value ignoring case, so a type of "revoke" also
        /// gets RevocationReason and HoldInstructionCode written. The constructors compare their
        /// types case-sensitively.
        /// </summary>
        public static String REQUEST_TYPE_REVOKE = "REVOKE";
        public static String REQUEST_TYPE_RENEW = "RENEW";
        public static String REQUEST_TYPE_REKEY = "REKEY";
        public static String REQUEST_TYPE_DELETE = "DELETE";
        public static String REQUEST_TYPE_STATUS = "STATUS";
        public static String REQUEST_TYPE_IMPORT = "IMPORT";

        // User Management Functions Types
        public static String REQUEST_TYPE_DELETE_USER = "DELETE_USER";
        /// <summary>
        /// With the four-argument constructor, the user-info argument becomes the user status for
        /// this type, and an empty value is accepted.
        /// </summary>
        public static String REQUEST_TYPE_UPDATE_USER = "UPDATE_USER";
        public static String REQUEST_TYPE_REGISTER_USER = "REGISTER_USER";
        public static String REQUEST_TYPE_GET_USER = "GET_USER";
        public static String REQUEST_TYPE_GET_USER_DEVICES = "GET_USER_DEVICES";
        public static String REQUEST_TYPE_GET_USER_CERTIFICATES = "GET_USER_CERTIFICATES";
        public static String REQUEST_TYPE_GET_USERS = "GET_USERS";
        public static String REQUEST_TYPE_DELETE_USER_DEVICE = "DELETE_USER_DEVICE";

        /// <summary>
        /// For this type Send requires both an originator id and a profile id before any XML is
        /// built. The three-argument constructor stores its third argument as the profile id for
        /// it.
        /// </summary>
        public static String REQUEST_TYPE_GET_PROFILE_INFO = "GET_PROFILE_INFO";
        public static String REQUEST_TYPE_RECOVER_PASSWORD = "RECOVER_PASSWORD";
        /// <summary>
        /// The OTP constructor requires a new password only for this type; for other types the new
        /// password may be empty and is then omitted from the XML.
        /// </summary>
        public static String REQUEST_TYPE_CONFIRM_RECOVER_PASSWORD = "CONFIRM_RECOVER_PASSWORD";
        public static String REQUEST_TYPE_CHANGE_EMAIL = "CHANGE_EMAIL";
        public static String REQUEST_TYPE_CONFIRM_CHANGE_EMAIL = "CONFIRM_CHANGE_EMAIL";
        public static String REQUEST_TYPE_CHANGE_MOBILE = "CHANGE_MOBILE";
        public static String REQUEST_TYPE_CHANGE_PASSWORD = "CHANGE_PASSWORD";
        public static String REQUEST_TYPE_CONFIRM_CHANGE_MOBILE = "CONFIRM_CHANGE_MOBILE";

        // Revocation Reasons
        public static String REVOCATION_REASON_UNSPECIFIED = "unspecified";
        /// <summary>
        /// Reasons and the hold instructions below are stored unchanged by SetRevocationReason and
        /// SetOnholdInstructionCode. ToXML writes them only for a revoke request, and only inside
        /// CertificateInfo.
        /// </summary>
        public static String REVOCATION_REASON_KEYCOMPROMISE = "keyCompromise";
        public static String REVOCATION_REASON_CACOMPROMISE = "cACompromise";
        public static String REVOCATION_REASON_AFFILIATIONCHANGED = "affiliationChanged";
        public static String REVOCATION_REASON_SUPERSEDED = "superseded";
        public static String REVOCATION_REASON_CESSATION_OF_OPERATION = "cessationOfOperation";
        public static String REVOCATION_REASON_CERTIFICATE_HOLD = "certificateHold";
        public static String REVOCATION_REASON_REMOVE_FROM_CRL = "removeFromCRL";
        public static String REVOCATION_REASON_PRIVILEGEWITHDRAWN = "privilegeWithdrawn";
        public static String REVOCATION_REASON_AACOMPROMISE = "aACompromise";

        // Hold Instructions
        public static String HOLD_INSTRUCTION_NONE = "id-holdinstruction-none";
        public static String HOLD_INSTRUCTION_CALLISSUER = "id-holdinstruction-callissuer";
        public static String HOLD_INSTRUCTION_REJECT = "id-holdinstruction-reject";

        /// <summary>
        /// Subject alternative name types: ToXML writes an AlternativeName entry only when an added
        /// element's name equals one of these five strings exactly, with case. Any other name is
        /// skipped without error.
        /// </summary>
        public static String DNS_NAME = "dNSName";
        public static String RFC_822_NAME = "rfc822Name";
        public static String IP_ADDRESS = "iPAddress";
        public static String OTHER_NAME = "otherName";
        public static String UNIFORM_RESOURCE_IDENTIFIER = "uniformResourceIdentifier";

        //Validity Units
        public static String VALIDITY_UNIT_MINUTES = "MINS";
        /// <summary>
        /// Units are written verbatim as the ValidityUnit element. Nothing here checks that the
        /// unit is one of these values or that the period is numeric.
        /// </summary>
        public static String VALIDITY_UNIT_HOURS = "HOURS";
        public static String VALIDITY_UNIT_DAYS = "DAYS";
        public static String VALIDITY_UNIT_MONTHS = "MONTHS";
        public static String VALIDITY_UNIT_YEARS = "YEARS";

        // private declarations
        private String m_strSubjectDN;
        /// <summary>
        /// Written as the ProfileID attribute of the root element. It is set by SetProfileId, or by
        /// the three-argument constructor for profile-info requests.
        /// </summary>
        private String m_strProfileId;
        private String m_strCertAlias;
        private byte[] m_byteArrCertificate;
        private String m_strPKCS12Password;
        /// <summary>
        /// Set by every constructor. Send and ToXML call Equals on it, so it must be non-null
        /// before either runs.
        /// </summary>
        private String m_strRequestType;
        private byte[] m_byteArrPKCS10;
        private String m_strChallengePassword;
        private String m_strEmailAddress;
        private String m_strTransactionID;
        private String m_strCertificateID;
        private String m_strUserName;
        private String m_strUserStatus;
        private String m_strUserID;
        private String m_strMobileNumber;
        private String m_strRevocationReason;
        private String m_strOnholdInstructionCode;
        /// <summary>
        /// Created on the first AddSubjectAlternativeName call. It holds
        /// SubjectAlternativeNameElement items in insertion order, which is also their order in the
        /// XML.
        /// </summary>
        private ArrayList m_subjectAlterName;
        private String m_strMobileOtp;
        private String m_strEmailOtp;
        private String m_strDeviceID;
        private String m_strKeyAlias;
        private String m_strUserOldPassword;
        private String m_strUserNewPassword;
        private String m_strUserNewMobile;
        private String m_strUserNewEmail;
        private String m_strValidityPeriod;
        private String m_strValidityUnit;

        /// <summary>
        /// Shared entry for the user-management constructors, which chain here, so these checks run
        /// before theirs. It rejects a null or empty originator id or request type with
        /// ArgumentException. The base constructor has already received the id by the time it is
        /// checked.
        /// </summary>
        public RegistrationRequest(String a_strOriginatorId, String a_strRequestType) : base(a_strOriginatorId)
        {
            if (Util.Util.isNullOrEmptyString(a_strOriginatorId))
            {
                throw new ArgumentException("Client id is required");
            }

            if (Util.Util.isNullOrEmptyString(a_strRequestType))
            {
                throw new ArgumentException("Request type is required");
            }

            m_strRequestType = a_strRequestType;
        }

        /// <summary>
        /// Takes one per-type value in a_strUserInfo and routes it by request type; for types not
        /// listed below the value is ignored. For example ("c1", REQUEST_TYPE_CHANGE_MOBILE, "u1",
        /// "0700") sets m_strUserNewMobile to "0700" and m_strUserID to "u1".
        /// </summary>
        public RegistrationRequest(String a_strOriginatorId, String a_strRequestType, String a_strUserId, String a_strUserInfo):
            this(a_strOriginatorId, a_strRequestType)
        {
            if (Util.Util.isNullOrEmptyString(a_strUserId))
            {
                throw new ArgumentException("User id is required");
            }


            // An empty value is rejected only for the four types that need it. UPDATE_USER passes
            // with it empty and stores an empty status, which ToXML then leaves out.
            if (Util.Util.isNullOrEmptyString(a_strUserInfo))
            {
                if (a_strRequestType.Equals(REQUEST_TYPE_CHANGE_EMAIL))
                {
                    throw new ArgumentException("User new email is required");
                }else if (a_strRequestType.Equals(REQUEST_TYPE_CHANGE_MOBILE))
                {
                    throw new ArgumentException("User new mobile is required");
                }
                else if (a_strRequestType.Equals(REQUEST_TYPE_DELETE_USER_DEVICE))
                {
                    throw new ArgumentException("Device id is required");
                }
                else if (a_strRequestType.Equals(REQUEST_TYPE_REGISTER_USER))
                {
                    throw new ArgumentException("User mobile number is required");
                }
            }

            if (a_strRequestType.Equals(REQUEST_TYPE_CHANGE_EMAIL))
            {
                m_strUserNewEmail = a_strUserInfo;
            }
            else if (a_strRequestType.Equals(REQUEST_TYPE_CHANGE_MOBILE))
            {
                m_strUserNewMobile = a_strUserInfo;
            }
            else if (a_strRequestType.Equals(REQUEST_TYPE_DELETE_USER_DEVICE))
            {
                m_strDeviceID = a_strUserInfo;
            }
            else if (a_strRequestType.Equals(REQUEST_TYPE_REGISTER_USER))
            {
                m_strMobileNumber = a_strUserInfo;
            }
            else if (a_strRequestType.Equals(REQUEST_TYPE_UPDATE_USER))
            {
                m_strUserStatus = a_strUserInfo;
            }

            m_strUserID = a_strUserId;
        }

        /// <summary>
        /// Password-change form. With five string arguments C# picks this overload, while six
        /// strings pick the OTP form below. The user id, old password and new password must all be
        /// non-empty.
        /// </summary>
        public RegistrationRequest(String a_strOriginatorId, String a_strRequestType, String a_strUserId, String a_strUserOldPassword,
            String a_strUserNewPassword):
            this(a_strOriginatorId, a_strRequestType)
        {
            if (Util.Util.isNullOrEmptyString(a_strUserId))
            {
                throw new ArgumentException("User ID is required");
            }

            if (Util.Util.isNullOrEmptyString(a_strUserOldPassword))
            {
                throw new ArgumentException("User old password is required");
            }

            if (Util.Util.isNullOrEmptyString(a_strUserNewPassword))
            {
                throw new ArgumentException("User new password is required");
            }

            m_strUserOldPassword = a_strUserOldPassword;
            m_strUserNewPassword = a_strUserNewPassword;

            m_strUserID = a_strUserId;
        }

        /// <summary>
        /// OTP form: both OTPs are stored as given, and the new password is stored whatever the
        /// request type. Empty values are simply omitted later by ToXML.
        /// </summary>
        public RegistrationRequest(String a_strOriginatorId, String a_strRequestType, String a_strUserId, String a_strEmailOtp, String a_strMobileOtp,
            String a_strUserNewPassword):
            this(a_strOriginatorId, a_strRequestType)
        {
            if (Util.Util.isNullOrEmptyString(a_strUserId))
            {
                throw new ArgumentException("User ID is required");
            }

            // Throws only when both OTPs are empty. For example, an email OTP with a null mobile
            // OTP passes, and only EmailOTP is written.
            if (Util.Util.isNullOrEmptyString(a_strMobileOtp) && Util.Util.isNullOrEmptyString(a_strEmailOtp))
            {
                throw new ArgumentException("Email/SMS OTP is required");
            }
            if (a_strRequestType.Equals(REQUEST_TYPE_CONFIRM_RECOVER_PASSWORD)){
                if (Util.Util.isNullOrEmptyString(a_strUserNewPassword))
                {
                    throw new ArgumentException("User new password is required");
                }
            }
            m_strUserID = a_strUserId;
            m_strMobileOtp = a_strMobileOtp;
            m_strEmailOtp = a_strEmailOtp;
            m_strUserNewPassword = a_strUserNewPassword;
        }

        /// <summary>
        /// This constructor is mainly used for requests like
        /// GET_PROFILE_INFO. In this case field a_strCertAlias
        /// will be used as profile id
        /// </summary>
        public RegistrationRequest(String a_strOriginatorId, String a_strRequestType, String a_strCertAlias)
            : base(a_strOriginatorId)
        {
            // Unlike the other constructors, this one validates none of its arguments. A missing
            // profile id for GET_PROFILE_INFO is only caught later, in Send.
            m_strRequestType = a_strRequestType;
            // Exactly one of the alias and the profile id is set, depending on whether the type is
            // GET_PROFILE_INFO.
            if (!a_strRequestType.Equals(REQUEST_TYPE_GET_PROFILE_INFO))
            {
                m_strCertAlias = a_strCertAlias;
            }
            if (a_strRequestType.Equals(REQUEST_TYPE_GET_PROFILE_INFO))
            {
                m_strProfileId = a_strCertAlias;
            }
        }

        /// <summary>
        /// Form used for creating a certificate from a PKCS#10 request, with all four arguments
        /// required. The byte array is only checked for null, so an empty array passes and later
        /// produces an empty PKCS10 element.
        /// </summary>
        public RegistrationRequest(String a_strOriginatorId, String a_strRequestType, String a_strCertAlias, byte[] a_byteArrPKCS10)
            : base(a_strOriginatorId)
        {
            if (Util.Util.isNullOrEmptyString(a_strOriginatorId))
            {
                throw new ArgumentException("Client id is required");
            }

            if (Util.Util.isNullOrEmptyString(a_strRequestType))
            {
                throw new ArgumentException("Request type is required");
            }

            if (Util.Util.isNullOrEmptyString(a_strCertAlias))
            {
                throw new ArgumentException("Cert alias is required");
            }

            if (a_byteArrPKCS10 == null)
            {
                throw new ArgumentException("Pkcs10 data is required");
            }

            m_strRequestType = a_strRequestType;
            m_strCertAlias = a_strCertAlias;
            m_byteArrPKCS10 = a_byteArrPKCS10;
        }

        public void SetProfileId(String a_strProfileId)
        {
            m_strProfileId = a_strProfileId;
        }

        /// <summary>
        /// The bytes are Base64-encoded into the Certificate element, but only when CertificateInfo
        /// is written at all.
        /// </summary>
        public void SetCertificate(byte[] a_objCertificate)
        {
            m_byteArrCertificate = a_objCertificate;
        }

        /// <summary>
        /// Reads the file through Util.ReadFile now, not at send time, so later changes to the file
        /// are not picked up.
        /// </summary>
        public void SetCertificate(String a_strCertificateFilePath)
        {
            m_byteArrCertificate = Util.Util.ReadFile(a_strCertificateFilePath);
        }

        /// <summary>
        /// PKCS12Password is written only when non-empty. However, any non-null value, even an
        /// empty one, is enough to make ToXML open CertificateInfo.
        /// </summary>
        public void SetPkcs12Password(String a_strPKCS12Password)
        {
            m_strPKCS12Password = a_strPKCS12Password;
        }

        /// <summary>
        /// Stored raw. The comma-separated text is parsed into elements only when ToXML builds
        /// CertificateInfo, so a malformed DN fails there, not here.
        /// </summary>
        public void SetSubjectDN(String a_strSubjectDN)
        {
            m_strSubjectDN = a_strSubjectDN;
        }

        /// <summary>
        /// A non-null alias, even an empty one, makes ToXML write CertificateInfo. Without an alias
        /// or a PKCS12 password, the subject DN, PKCS10, certificate, revocation data and
        /// alternative names are all left out.
        /// </summary>
        public void SetCertAlias(String a_strCertAlias)
        {
            m_strCertAlias = a_strCertAlias;
        }

        public void SetPKCS10(byte[] a_byteArrPKCS10)
        {
            m_byteArrPKCS10 = a_byteArrPKCS10;
        }

        /// <summary>
        /// Like the certificate overload, this loads the file contents immediately; ToXML later
        /// Base64-encodes them into the PKCS10 element.
        /// </summary>
        public void SetPKCS10(String a_strPKCS10FilePath)
        {
            m_byteArrPKCS10 = Util.Util.ReadFile(a_strPKCS10FilePath);
        }

        public void SetRevocationReason(String a_strRevocationReason)
        {
            m_strRevocationReason = a_strRevocationReason;
        }

        public void SetOnholdInstructionCode(String a_strOnholdInstructionCode)
        {
            m_strOnholdInstructionCode = a_strOnholdInstructionCode;
        }

        /// <summary>
        /// Appends rather than replaces, so a type may appear several times. The key must match one
        /// of the five alternative-name type constants exactly for the entry to be written.
        /// </summary>
        public void AddSubjectAlternativeName(String a_strKey, String a_strValue)
        {
            if (m_subjectAlterName == null)
            {
                m_subjectAlterName = new ArrayList();
            }

            m_subjectAlterName.Add(new SubjectAlternativeNameElement(a_strKey, a_strValue));
        }

        public void SetChallengePassword(String a_strChallengePassword)
        {
            m_strChallengePassword = a_strChallengePassword;
        }

        public void SetEmailAddress(String a_strEmailAddress)
        {
            m_strEmailAddress = a_strEmailAddress;
        }

        /// <summary>
        /// Written as the TransactionID attribute of the root element when non-empty.
        /// </summary>
        public void SetTransactionID(String a_strTransactionID)
        {
            m_strTransactionID = a_strTransactionID;
        }

        /// <summary>
        /// Written as the CertificateID attribute of the root element when non-empty.
        /// </summary>
        public void SetCertificateID(String a_strCertificateID)
        {
            m_strCertificateID = a_strCertificateID;
        }

        public void SetUserName(String a_strUserName)
        {
            m_strUserName = a_strUserName;
        }

        public void SetUserStatus(String a_strUserStatus)
        {
            m_strUserStatus = a_strUserStatus;
        }

        public void SetUserID(String a_strUserID)
        {
            m_strUserID = a_strUserID;
        }

        public void SetMobileNumber(String a_strMobileNumber)
        {
            m_strMobileNumber = a_strMobileNumber;
        }

        public void SetMobileOtp(String a_strMobileOtp)
        {
            m_strMobileOtp = a_strMobileOtp;
        }

        public void SetEmailOtp(String a_strEmailOtp)
        {
            m_strEmailOtp = a_strEmailOtp;
        }

        public void SetDeviceID(String a_strDeviceID)
        {
            m_strDeviceID = a_strDeviceID;
        }

        public void SetKeyAlias(String a_strKeyAlias)
        {
            m_strKeyAlias = a_strKeyAlias;
        }

        public void SetUserOldPassword(String a_strUserOldPassword)
        {
            m_strUserOldPassword = a_strUserOldPassword;
        }

        public void SetUserNewPassword(String a_strUserNewPassword)
        {
            m_strUserNewPassword = a_strUserNewPassword;
        }

        public void SetUserNewMobile(String a_strUserNewMobile)
        {
            m_strUserNewMobile = a_strUserNewMobile;
        }

        public void SetUserNewEmail(String a_strUserNewEmail)
        {
            m_strUserNewEmail = a_strUserNewEmail;
        }

        /// <summary>
        /// The parameter has the same name as the field, so this. is needed; without it the
        /// assignment would only change the parameter.
        /// </summary>
        public void SetValidityPeriod(String m_strValidityPeriod)
        {
            this.m_strValidityPeriod = m_strValidityPeriod;
        }

        public void SetValidityUnit(String m_strValidityUnit)
        {
            this.m_strValidityUnit = m_strValidityUnit;
        }

        /// <summary>
        /// Builds the success response from the list Send packs. The response is given the
        /// inherited signing certificates and reads the packed values in its Parse method.
        /// </summary>
        protected override Response ParseResponse(Object a_objDocument)
        {
            RegistrationResponse objResponse = new RegistrationResponse(m_objResponseSigningCertificates);
            objResponse.Parse(a_objDocument);
            return objResponse;
        }

        /// <summary>
        /// Used when XmlSend throws a FormatException. The response then carries the message and
        /// exception instead of parsed data.
        /// </summary>
        protected override Response ParseResponse(String a_strErrorMessage, Exception ex)
        {
            return new RegistrationResponse(a_strErrorMessage, ex);
        }

        public override Response Send(String a_strUrl)
        {
            // This check runs before ToXML, so a profile-info request without a profile id never
            // reaches the network.
            if (m_strRequestType.Equals(REQUEST_TYPE_GET_PROFILE_INFO))
            {
                if (Util.Util.isNullOrEmptyString(m_strOriginatorId))
                {
                    throw new ArgumentException("Client id is required");
                }

                if (Util.Util.isNullOrEmptyString(m_strProfileId))
                {
                    throw new ArgumentException(" RA Profile Id is required");
                }
            }

            ArrayList objResArrayList = new ArrayList();
            // ToXML sits outside the try, so its exceptions reach the caller directly. If a
            // document was built earlier, this returns that cached copy.
            XmlDocument reqXmlDoc = ToXML();

            XmlDocument resXmlDoc = null;

            try
            {
                // Only a FormatException from XmlSend is turned into an error response; any other
                // exception propagates to the caller.
                resXmlDoc = XmlSend(reqXmlDoc, a_strUrl);
            }
            catch (FormatException ex)
            {
                return ParseResponse(ex.Message, ex);
            }

            // Packed in this order: the response document, the XML format marker (1), then the
            // request type. RegistrationResponse.Parse reads them from this list.
            objResArrayList.Add(resXmlDoc);
            objResArrayList.Add(XML);
            objResArrayList.Add(m_strRequestType);

            return ParseResponse(objResArrayList);
        }

        /// <summary>
        /// Writes the request with XmlWriter into a StringBuilder, then reloads the text as an
        /// XmlDocument, which is cached in the inherited m_objRequestDoc.
        /// </summary>
        public override XmlDocument ToXML()
        {
            StringBuilder sb = new StringBuilder();

            // Returning the cached document means setters called after ToXML or Send have no
            // effect on what gets sent.
            if (m_objRequestDoc != null)
            {
                return m_objRequestDoc;
            }

            try
            {

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                XmlWriter certificationRequest = XmlWriter.Create(sb, settings);
                certificationRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
                certificationRequest.WriteStartElement("CertificateRequest", "http://www.dallanix.com/products/adss/protocol/ra/xml");

                // Attributes can only be written while the root start tag is still open. These
                // four must therefore stay before the first child element, which WriteRequestType
                // writes.
                if (!Util.Util.isNullOrEmptyString(m_strRequestId))
                {
                    certificationRequest.WriteAttributeString("RequestID", m_strRequestId);
                }

                if (!Util.Util.isNullOrEmptyString(m_strProfileId))
                {
                    certificationRequest.WriteAttributeString("ProfileID", m_strProfileId);
                }

                if (!Util.Util.isNullOrEmptyString(m_strTransactionID))
                {
                    certificationRequest.WriteAttributeString("TransactionID", m_strTransactionID);
                }

                if (!Util.Util.isNullOrEmptyString(m_strCertificateID))
                {
                    certificationRequest.WriteAttributeString("CertificateID", m_strCertificateID);
                }

                // RequestType and OriginatorID are always written, whatever their values.
                WriteRequestType(certificationRequest);
                WriteXMLElement(certificationRequest, "OriginatorID", m_strOriginatorId);

                // Each optional value below becomes a child element only when non-empty, and the
                // order of these writes sets the element order in the output.
                if (!Util.Util.isNullOrEmptyString(m_strEmailAddress))
                {
                    WriteXMLElement(certificationRequest, "EmailAddress", m_strEmailAddress);
                }

                if (!Util.Util.isNullOrEmptyString(m_strUserName))
                {
                    WriteXMLElement(certificationRequest, "UserName", m_strUserName);
                }
                if (!Util.Util.isNullOrEmptyString(m_strUserID))
                {
                    WriteXMLElement(certificationRequest, "UserID", m_strUserID);
                }
                if (!Util.Util.isNullOrEmptyString(m_strDeviceID))
                {
                    WriteXMLElement(certificationRequest, "DeviceID", m_strDeviceID);
                }
                if (!Util.Util.isNullOrEmptyString(m_strMobileNumber))
                {
                    WriteXMLElement(certificationRequest, "MobileNumber", m_strMobileNumber);
                }

                if (!Util.Util.isNullOrEmptyString(m_strUserStatus))
                {
                    WriteXMLElement(certificationRequest, "UserStatus", m_strUserStatus);
                }

                if (!Util.Util.isNullOrEmptyString(m_strMobileOtp))
                {
                    WriteXMLElement(certificationRequest, "MobileOTP", m_strMobileOtp);
                }

                if (!Util.Util.isNullOrEmptyString(m_strEmailOtp))
                {
                    WriteXMLElement(certificationRequest, "EmailOTP", m_strEmailOtp);
                }

                if (!Util.Util.isNullOrEmptyString(m_strUserOldPassword))
                {
                    WriteXMLElement(certificationRequest, "UserOldPassword", m_strUserOldPassword);
                }

                if (!Util.Util.isNullOrEmptyString(m_strUserNewPassword))
                {
                    WriteXMLElement(certificationRequest, "UserNewPassword", m_strUserNewPassword);
                }

                if (!Util.Util.isNullOrEmptyString(m_strUserNewEmail))
                {
                    WriteXMLElement(certificationRequest, "UserNewEmail", m_strUserNewEmail);
                }

                if (!Util.Util.isNullOrEmptyString(m_strUserNewMobile))
                {
                    WriteXMLElement(certificationRequest, "UserNewMobile", m_strUserNewMobile);
                }
                if (!Util.Util.isNullOrEmptyString(m_strChallengePassword))
                {
                    WriteXMLElement(certificationRequest, "ChallengePassword", m_strChallengePassword);
                }

                if (!Util.Util.isNullOrEmptyString(m_strValidityPeriod))
                {
                    WriteXMLElement(certificationRequest, "ValidityPeriod", m_strValidityPeriod);
                }

                if (!Util.Util.isNullOrEmptyString(m_strValidityUnit))
                {
                    WriteXMLElement(certificationRequest, "ValidityUnit", m_strValidityUnit);
                }

                // These are null checks rather than the emptiness checks used above, so an empty
                // alias still opens CertificateInfo and writes an empty Alias element.
                if (m_strCertAlias != null || m_strPKCS12Password != null)
                {
                    certificationRequest.WriteStartElement("CertificateInfo");

                    if (m_strCertAlias != null)
                    {
                        WriteXMLElement(certificationRequest, "Alias", m_strCertAlias);
                    }

                    // An empty subject DN passes this null check and reaches the parser in
                    // SetSubjectDN.
                    if (m_strSubjectDN != null)
                    {
                        SetSubjectDN(m_strSubjectDN, certificationRequest);
                    }

                    if (!Util.Util.isNullOrEmptyString(m_strPKCS12Password))
                    {
                        WriteXMLElement(certificationRequest, "PKCS12Password", m_strPKCS12Password);
                    }

                    if (m_byteArrPKCS10 != null)
                    {
                        WriteXMLElement(certificationRequest, "PKCS10", Convert.ToBase64String(m_byteArrPKCS10));
                    }

                    if (m_byteArrCertificate != null)
                    {
                        WriteXMLElement(certificationRequest, "Certificate", Convert.ToBase64String(m_byteArrCertificate));
                    }

                    // Revocation fields are written only for revoke requests, even if they were
                    // set on some other request type.
                    if (m_strRequestType.Equals(REQUEST_TYPE_REVOKE, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (m_strRevocationReason != null)
                        {
                            WriteXMLElement(certificationRequest, "RevocationReason", m_strRevocationReason);
                        }

                        if (m_strOnholdInstructionCode != null)
                        {
                            WriteXMLElement(certificationRequest, "HoldInstructionCode", m_strOnholdInstructionCode);
                        }
                    }

                    // The wrapper is written whenever the list has items. If none of their names
                    // matches a known type, it ends up empty.
                    if (m_subjectAlterName != null && m_subjectAlterName.Count > 0)
                    {
                        certificationRequest.WriteStartElement("SubjectAlternativeName", null);
                        SubjectAlternativeNameElement objSubjectAlternativeNameElement;
                        foreach (var item in m_subjectAlterName)
                        {
                            objSubjectAlternativeNameElement = (SubjectAlternativeNameElement)item;

                            // Names are compared exactly, so for example "dnsName" instead of
                            // "dNSName" is dropped without error.
                            if (RFC_822_NAME.Equals(objSubjectAlternativeNameElement.GetElementName()))
                            {
                                certificationRequest.WriteStartElement("AlternativeName", null);
                                certificationRequest.WriteAttributeString("type", RFC_822_NAME);
                                certificationRequest.WriteString(objSubjectAlternativeNameElement.GetElementValue());
                                certificationRequest.WriteEndElement();
                            }
                            else if (DNS_NAME.Equals(objSubjectAlternativeNameElement.GetElementName()))
                            {
                                certificationRequest.WriteStartElement("AlternativeName", null);
                                certificationRequest.WriteAttributeString("type", DNS_NAME);
                                certificationRequest.WriteString(objSubjectAlternativeNameElement.GetElementValue());
                                certificationRequest.WriteEndElement();
                            }
                            else if (IP_ADDRESS.Equals(objSubjectAlternativeNameElement.GetElementName()))
                            {
                                certificationRequest.WriteStartElement("AlternativeName", null);
                                certificationRequest.WriteAttributeString("type", IP_ADDRESS);
                                certificationRequest.WriteString(objSubjectAlternativeNameElement.GetElementValue());
                                certificationRequest.WriteEndElement();
                            }
                            else if (UNIFORM_RESOURCE_IDENTIFIER.Equals(objSubjectAlternativeNameElement.GetElementName()))
                            {
                                certificationRequest.WriteStartElement("AlternativeName", null);
                                certificationRequest.WriteAttributeString("type", UNIFORM_RESOURCE_IDENTIFIER);
                                certificationRequest.WriteString(objSubjectAlternativeNameElement.GetElementValue());
                                certificationRequest.WriteEndElement();
                            }
                            else if (OTHER_NAME.Equals(objSubjectAlternativeNameElement.GetElementName()))
                            {
                                certificationRequest.WriteStartElement("AlternativeName", null);
                                certificationRequest.WriteAttributeString("type", OTHER_NAME);
                                certificationRequest.WriteString(objSubjectAlternativeNameElement.GetElementValue());
                                certificationRequest.WriteEndElement();
                            }
                        }
                    }
                    // Closes CertificateInfo; the next WriteEndElement closes the root element.
                    certificationRequest.WriteEndElement();
                }

                certificationRequest.WriteEndElement();
                certificationRequest.WriteEndDocument();
                // Flush and Close push all buffered output into sb before it is parsed back.
                certificationRequest.Flush();
                certificationRequest.Close();

                // The cache is set only after a successful build. A failed build leaves nothing
                // cached, so the next call tries again.
                m_objRequestDoc = new XmlDocument();
                m_objRequestDoc.LoadXml(sb.ToString());
            }
            catch (Exception ex)
            {
                // The error is printed to the console and then rethrown unchanged to the caller.
                Console.WriteLine(ex.ToString());
                throw;
            }
            return m_objRequestDoc;
        }

        /// <summary>
        /// Writes the request type exactly as given; nothing here checks that it is one of the
        /// class's constants.
        /// </summary>
        private void WriteRequestType(XmlWriter certificationRequest)
        {
            certificationRequest.WriteStartElement("RequestType");
            certificationRequest.WriteString(m_strRequestType);
            certificationRequest.WriteEndElement();
        }

        /// <summary>
        /// Produces &lt;elementName&gt;elementValue&lt;/elementName&gt;; WriteString escapes markup
        /// characters such as &amp; and &lt; in the value.
        /// </summary>
        private void WriteXMLElement(XmlWriter certificationRequest, String elementName, String elementValue)
        {
            certificationRequest.WriteStartElement(elementName);
            certificationRequest.WriteString(elementValue);
            certificationRequest.WriteEndElement();
        }

        /// <summary>
        /// Turns a comma-separated DN into a SubjectDN element with one child per attribute, in
        /// input order, named by GetSubjectDN. For "CN=Alice,O=Org,C=GB" it writes CommonName
        /// "Alice", Organisation "Org" and Country "GB".
        /// </summary>
        private void SetSubjectDN(String a_strCertSubjectDN, XmlWriter certificationRequest)
        {
            try
            {
                String name = "";
                String value = "";

                // Splitting on commas also splits values that contain commas. A segment with no
                // '=' is joined back onto the previous attribute, with its comma restored. For
                // "CN=Sales, East,O=Org" the segments are "CN=Sales", " East" and "O=Org", which
                // gives CN "Sales, East" and O "Org". Names are trimmed, values are kept as given.
                String[] attributes = a_strCertSubjectDN.Split(',');
                int i = 0;
                List<String> sList = new List<String>();
                for (int j = 0; j < attributes.Length; j++)
                {
                    String attribute = attributes[j];
                    // Only the first '=' separates name from value, so "CN=a=b" gives name "CN"
                    // and value "a=b".
                    if (attribute.IndexOf("=") != -1)
                    {
                        name = attribute.Substring(0, attribute.IndexOf('=')).Trim();
                        value = attribute.Substring(attribute.IndexOf('=') + 1, attribute.Length - (attribute.IndexOf('=') + 1));
                        // The name and value are kept as one string joined by "!!" and split on
                        // the same marker when read back.
                        sList.Add(name + "!!" + value);
                    }else
                    {
                        // A segment without '=' needs an earlier pair to join onto. If the first
                        // segment has none, as with an empty DN, sList is empty, so this index
                        // throws ArgumentOutOfRangeException and the catch rethrows it.
                        String lastElement = sList[sList.Count - 1];
                        String key = lastElement.Split(new String[] { "!!" }, StringSplitOptions.None)[0];
                        String valueU = lastElement.Split(new String[] { "!!" }, StringSplitOptions.None)[1] + "," + attribute;
                        sList.RemoveAt(sList.Count - 1);
                        sList.Add(key + "!!" + valueU);
                    }
                }

                // All segments are collected before SubjectDN is opened, so the joining above can
                // still rewrite the last pair before anything is written.
                certificationRequest.WriteStartElement("SubjectDN", null);

                for (; i < sList.Count; i++)
                {
                    String element = sList[i];
                    name = element.Split(new String[] { "!!" }, StringSplitOptions.None)[0];
                    value = element.Split(new String[] { "!!" }, StringSplitOptions.None)[1];

                    // Duplicate names are not merged; "OU=a,OU=b" gives two OrganisationUnit
                    // elements.
                    certificationRequest.WriteStartElement(GetSubjectDN(name), null);
                    certificationRequest.WriteString(value);
                    certificationRequest.WriteEndElement();
                }

                certificationRequest.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Maps a DN attribute name to its XML element name, ignoring case. Each constant is
        /// compared as a whole word, so "S" gives State and "ST" gives StreetAddress. An
        /// unrecognized name such as "DC" returns an empty string, which SetSubjectDN still uses as
        /// the element name.
        /// </summary>
        private String GetSubjectDN(String a_strPropertyName)
        {
            if (COMMON_NAME.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase)){
                return "CommonName";
            } else if (SUR_NAME.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase)){
                return "SurName";
            }else if (EMAIL_ADDRESS.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase)){
                return "EmailAddress";
            }else if (ORGANISATION_UNIT.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase)){
                return "OrganisationUnit";
            }else if (ORGANISATION.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase)){
                return "Organisation";
            }else if (LOCALITY.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase)){
                return "Locality";
            }else if (STATE.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase)){
                return "State";
            }else if (COUNTRY.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase)){
                return "Country";
            }else if (SERIAL_NUMBER.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase)){
                return "SubjectSerialNumber";
            }
            else if (BUSINESS_CATEGORY.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase))
            {
                return "BusinessCategory";
            }
            else if (STREET_ADDRESS.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase))
            {
                return "StreetAddress";
            }
            else if (POSTAL_CODE.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase))
            {
                return "PostalCode";
            }
            else if (EV_LOCALITY.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase))
            {
                return "EVLocality";
            }
            else if (EV_STATE.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase))
            {
                return "EVState";
            }
            else if (EV_COUNTRY.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase))
            {
                return "EVCountry";
            }
            else if (G.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase))
            {
                return "GivenName";
            }
            else if (T.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase))
            {
                return "Title";
            }
            else if (OI.Equals(a_strPropertyName, StringComparison.InvariantCultureIgnoreCase))
            {
                return "OrganisationIdentifier";
            }
            return "";
        }
    }
}
