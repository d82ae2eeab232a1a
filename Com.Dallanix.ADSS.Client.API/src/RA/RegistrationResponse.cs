/*
 * Holds the result of a registration request and turns the server's XML reply into typed fields.
 * Parse unpacks an ArrayList holding the reply XmlDocument, the request mode and the request type,
 * then hands the document to ParseXML. ParseXML reads the root attributes and branches on
 * ResponseStatus. Success fills whichever certificate, PKCS#7, PKCS#12, profile, user, device,
 * certificate-list and OTP-contact elements are present. Pending sets only the transaction ID and
 * PKCS#10, and other statuses except declined record an error through the base Response. The
 * getters and Publish methods only read these fields, so they give null or throw until Parse has
 * run with a matching status.
 */
using Com.Dallanix.ADSS.Client.API.Util;
using System ;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using static Com.Dallanix.ADSS.Client.API.RA.RegistrationRequest;

namespace Com.Dallanix.ADSS.Client.API.RA
{
    public class RegistrationResponse : Response
    {
        /// <summary>
        /// Set by Parse from the third slot of its argument; ParseXML does not consult it.
        /// </summary>
        protected String m_strRequestType;
        /// <summary>
        /// Starts as RegistrationRequest.XML and is replaced by Parse with the int in the second
        /// slot of its argument.
        /// </summary>
        protected int m_iRequestMode = RegistrationRequest.XML;

        private String m_strProfileId;
        /// <summary>
        /// Filled from the TransactionID root attribute; the Pending branch reads that attribute a
        /// second time.
        /// </summary>
        protected String m_strTransactionId;
        /// <summary>
        /// Built only from ResponseData/Certificate in a Success reply; while it is null the
        /// certificate Publish methods throw when they dereference it.
        /// </summary>
        private X509Certificate m_objCertificate;
        /// <summary>
        /// Holds the Base64-decoded ResponseData/PKCS7 bytes from a Success reply, so PublishPKCS7
        /// writes binary, not text.
        /// </summary>
        private byte[] m_bytePKCS7;
        private byte[] m_bytePKCS12;
        /// <summary>
        /// Holds the Base64-decoded ResponseData/PKCS10 bytes; only a Pending reply sets it.
        /// </summary>
        private byte[] m_bytePKCS10;
        /// <summary>
        /// Each comes from the first element of that name (Mobile, MobileOtpID, Email, EmailOtpID)
        /// found at any depth under the root, and only in a Success reply.
        /// </summary>
        private String m_strMobileOtpID, m_strMobile, m_strEmailOtpID, m_strEmail;
        /// <summary>
        /// Each list stays null unless its container element (Users, UserDevices, UserCertificates)
        /// exists; an empty container gives an empty list rather than null.
        /// </summary>
        private List<User> m_objUsers;
        private List<Device> m_objDevices; 
        private List<Certificate> m_objCertificates;
        /// <summary>
        /// The same XmlDocument instance that Parse received; ToXML hands it back without copying.
        /// </summary>
        private XmlDocument m_docCertificationResponse;
        /// <summary>
        /// A struct field that is filled member by member in place, so any profile element missing
        /// from the reply keeps its null default.
        /// </summary>
        private ProfileInfoType profileInfoType;
       
        /// <summary>
        /// One entry per child node of the first Users element; each field stays null when its
        /// matching child element is absent.
        /// </summary>
        public struct User
        {
            /// <summary>
            /// Read from a child element spelled OrininatorID, the same spelling as this field.
            /// </summary>
            public String orininatorID;

            public String profileID;

            public String userID;

            public String userName;

            public String userEmail;

            public String userMobile;

            public String userStatus;

            public String createdAt;

            public String lastUpdatedAt;
        }

        /// <summary>
        /// One entry per child node of the first UserDevices element, with null for any child
        /// element that is absent.
        /// </summary>
        public struct Device
        {
            public String deviceID;

            public String deviceName;

            public String secureElement;

            /// <summary>
            /// Read from a child element named Biometric.
            /// </summary>
            public String bioMetric;
        }

        /// <summary>
        /// One entry per child node of the first UserCertificates element; certificate keeps the
        /// element text as a string and is not parsed.
        /// </summary>
        public struct Certificate
        {
            public String userID;

            public String keyAlias;

            public String KeyStatus;

            public String certificate;
        }

        /// <summary>
        /// Profile settings copied as raw text from the children of ResponseData/ProfileInfo;
        /// nothing is converted, so keySize, validity and the flags stay strings.
        /// </summary>
        public struct ProfileInfoType
        {
            public String profileStatus;

            public String profileName;

            public String profileDescription;

            public String certProfileID;

            public String certServiceAddress;

            public String profileCategory;

            public String keyAlgo;

            public String keySize;

            public String subjectDN;

            public String validity;

            public String validityUnit;

            public String renewalNotification;

            public String autoApproval;

            public String userRegistration;

            public String rasProfile;

            public String rasOriginatorID;

            public String rasClientAuth;

            public String rasClientAuthCert;

            /// <summary>
            /// The whitespace-separated parts of the RasServiceAddress text.
            /// </summary>
            public List<String> rasServiceAddress;
        }
        /// <summary>
        /// Hands the response-signing certificates to the base Response; all parsed fields stay
        /// unset until Parse runs.
        /// </summary>
        public RegistrationResponse(X509Certificate[] a_objSigningCertificates)
            : base(a_objSigningCertificates)
        {
        }
        /// <summary>
        /// Builds a response that carries only an error message and exception, with no parsed data,
        /// so the getters return null.
        /// </summary>
        public RegistrationResponse(String a_strErrorMessage, Exception ex)
            : base(a_strErrorMessage, ex)
        {
        }


        public String GetProfileId()
        {
            return m_strProfileId;
        }


        public String GetTransactionId()
        {
            return m_strTransactionId;
        }


        public X509Certificate GetCertificate()
        {
            return m_objCertificate;
        }

        /// <summary>
        /// Returns the stored list itself, so changes the caller makes show up in this response.
        /// </summary>
        public List<User> GetUsers()
        {
            return m_objUsers;
        }


        public List<Device> GetDevices()
        {
            return m_objDevices;
        }


        public List<Certificate> GetCertificates()
        {
            return m_objCertificates;
        }

        public byte[] GetPKCS7()
        {
            return m_bytePKCS7;
        }


        public byte[] GetPKCS12()
        {
            return m_bytePKCS12;
        }

        /// <summary>
        /// Returns a copy of the struct because ProfileInfoType is a value type, but the
        /// rasServiceAddress list inside the copy is still the same list.
        /// </summary>
        public ProfileInfoType GetProfileInfo()
        {
            return profileInfoType;
        }
        public byte[] GetPKCS10()
        {
            return m_bytePKCS10;
        }


        /// <summary>
        /// Expects an ArrayList of [XmlDocument, int request mode, string request type]. A wrong
        /// shape or type throws on these casts, outside ParseXML's try block, so the caller gets
        /// the exception and no error state is set.
        /// </summary>
        public override void Parse(Object a_objResponse)
        {
            ArrayList arrObject = (ArrayList)a_objResponse;
            Object objResponse = arrObject[0];
            m_iRequestMode = (int)arrObject[1];
            m_strRequestType = (string)arrObject[2];

            ParseXML((XmlDocument)objResponse);
        }


        /// <summary>
        /// Returns the document given to Parse, or null if Parse has not run.
        /// </summary>
        public override XmlDocument ToXML()
        {
            return m_docCertificationResponse;
        }


        /// <summary>
        /// Save the certificate in under the
        /// specified path.It is assumed that this function
        /// will only be called when registrationResponses
        /// status is <code>Success</code।
        /// </summary>
        /// <param name="a_strDestinationpath">is the path where user
        /// wants to publish certificate.</param>
        public void PublishCertificate(String a_strDestinationPath)
        {
            // FileMode.Create replaces any existing file at the path. The bytes from
            // GetRawCertData are written, and GetRawCertData is called twice, once for the data
            // and once for its length.
            FileStream objStream = new FileStream(a_strDestinationPath, FileMode.Create);
            objStream.Write(m_objCertificate.GetRawCertData(), 0, m_objCertificate.GetRawCertData().Length);
            objStream.Close();
        }


        /// <summary>
        /// Saves the certificate in the output stream.
        /// It is assumed that this function will only be called 
        /// when registrationResponses status is <code>Success</code>
        /// </summary>
        /// <param name="a_objOutStream">is the stream where user
        /// wants to publish certificate.</param>
        public void PublishCertificate(Stream a_objOutStream)
        {
            // Writes the certificate's raw bytes at the stream's current position and leaves
            // flushing and closing to the caller.
            a_objOutStream.Write(m_objCertificate.GetRawCertData(), 0, m_objCertificate.GetRawCertData().Length);
        }


        /// <summary>
        /// Save PKCS#7 which contains the DCSigned certificate 
        /// under the specified path.It is assumed that this 
        /// function will only be called when registrationResponses
        /// status is <code>Success</code।
        /// </summary>
        /// <param name="a_strDestinationpath">is the path where user
        /// wants to publish PKCS#7.</param>
        public void PublishPKCS7(String a_strDestinationPath)
        {
            // FileMode.Create replaces any existing file at the path.
            FileStream objStream = new FileStream(a_strDestinationPath, FileMode.Create);
            // Writes the decoded PKCS#7 bytes, not the Base64 text from the reply.
            objStream.Write(m_bytePKCS7, 0, m_bytePKCS7.Length);
            objStream.Close();
        }


        /// <summary>
        /// Saves the PKCS#7 which contains the DCSigned certificate
        /// in the output stream.It is assumed that this function 
        /// will only be called when registrationResponses status is
        /// <code>Success</code>.
        /// </summary>
        /// <param name="a_objOutStream">is the stream where user
        /// wants to publish PKCS#7.</param>
        public void PublishPKCS7(Stream a_objOutStream)
        {
            // The stream stays open; the caller owns it.
            a_objOutStream.Write(m_bytePKCS7, 0, m_bytePKCS7.Length);
        }


        /// <summary>
        /// Save PKCS#12 which contains the DCPKCS10 certificate 
        /// under the specified path.It is assumed that this 
        /// function will only be called when registrationResponses
        /// status is <code>Success</code।
        /// </summary>
        /// <param name="a_strDestinationpath">is the path where user
        /// wants to publish PKCS#12.</param>
        public void PublishPKCS12(String a_strDestinationPath)
        {
            // FileMode.Create replaces any existing file at the path.
            FileStream objStream = new FileStream(a_strDestinationPath, FileMode.Create);
            // Writes the Base64-decoded PKCS#12 bytes exactly as they were received.
            objStream.Write(m_bytePKCS12, 0, m_bytePKCS12.Length);
            objStream.Close();
        }


        /// <summary>
        /// Saves the PKCS#12 which contains the DCPKCS10 certificate
        /// in the output stream.It is assumed that this function 
        /// will only be called when registrationResponses status is
        /// <code>Success</code>.
        /// </summary>
        /// <param name="a_objOutStream">is the stream where user
        /// wants to publish PKCS#12.</param>
        public void PublishPKCS12(Stream a_objOutStream)
        {
            // The stream stays open; the caller owns it.
            a_objOutStream.Write(m_bytePKCS12, 0, m_bytePKCS12.Length);
        }


        /// <summary>
        /// Save PKCS#10 certificate under the specified path.It 
        /// is assumed that this function will only be called 
        /// when registrationResponses status is
        /// <code>Pending</code>.
        /// </summary>
        /// <param name="a_strDestinationpath">is the path where user
        /// wants to publish PKCS#10.</param>
        public void PublishPKCS10(String a_strDestinationPath)
        {
            // Only a Pending reply sets m_bytePKCS10, so after any other status the array is null
            // and the Write call throws.
            FileStream objStream = new FileStream(a_strDestinationPath, FileMode.Create);
            objStream.Write(m_bytePKCS10, 0, m_bytePKCS10.Length);
            objStream.Close();
        }


        /// <summary>
        /// Saves the PKCS#10 certificate in the output stream.It 
        /// is assumed that this function will only be called when
        /// status of registrationResponse is <code>Pending</code>.
        /// </summary>
        /// <param name="a_objOutStream">is the stream where user
        /// wants to publish PKCS#10.</param>
        public void PublishPKCS10(Stream a_objOutStream)
        {
            // Like the other stream overloads, this writes the whole array and leaves the stream
            // open.
            a_objOutStream.Write(m_bytePKCS10, 0, m_bytePKCS10.Length);
        }

        public String GetEmailOtpID()
        {
            return m_strEmailOtpID;
        }

        public String GetEmail()
        {
            return m_strEmail;
        }

        public String GetMobileOtpID()
        {
            return m_strMobileOtpID;
        }

        public String GetMobile()
        {
            return m_strMobile;
        }

        private void ParseXML(XmlDocument a_objDocument)
        {
            try
            {
                // Stored first, so ToXML returns the document even if a later step fails and the
                // catch records an error.
                m_docCertificationResponse = a_objDocument;
                XmlElement rootElement = m_docCertificationResponse.DocumentElement;
                XmlAttributeCollection xmlAttributeCollection = rootElement.Attributes;

                // Each root attribute is optional; a missing one leaves its field as it was.
                if (xmlAttributeCollection["ProfileID"] != null)
                {
                    m_strProfileId = xmlAttributeCollection["ProfileID"].Value;
                }

                if (xmlAttributeCollection["TransactionID"] != null)
                {
                    m_strTransactionId = xmlAttributeCollection["TransactionID"].Value;
                }

                if (xmlAttributeCollection["ResponseStatus"] != null)
                {
                    m_strResponseStatus = xmlAttributeCollection["ResponseStatus"].Value;
                }

                if (xmlAttributeCollection["RequestID"] != null)
                {
                    m_strRequestId = xmlAttributeCollection["RequestID"].Value;
                }

                // The comparison ignores case, so both "SUCCESS" and "success" take this branch.
                if (m_strResponseStatus.Equals("Success",StringComparison.InvariantCultureIgnoreCase))
                {
                    #region Get Repsonse Data
                    // GetElementsByTagName matches descendants at any depth. Each ResponseData
                    // element is visited in document order, so a later one overwrites values taken
                    // from an earlier one.
                    XmlNodeList responseDataNodeList =
                            rootElement.GetElementsByTagName("ResponseData");

                    if (responseDataNodeList != null)
                    {
                        for (int i = 0; i < responseDataNodeList.Count; i++)
                        {
                            // The XmlNode indexer returns the first child element with that name,
                            // or null when there is none.
                            if (responseDataNodeList[i]["Certificate"] != null)
                            {
                                // The element text becomes ASCII bytes that go straight to the
                                // X509Certificate constructor, with no Base64 decoding first,
                                // unlike PKCS7 and PKCS12 below.
                                m_objCertificate = new X509Certificate(
                                    Encoding.ASCII.GetBytes(responseDataNodeList[i]["Certificate"].InnerText));
                            }

                            if (responseDataNodeList[i]["PKCS7"] != null)
                            {
                                // PKCS7 and PKCS12 come as Base64 text and are kept decoded, so
                                // the Publish methods write the binary structures.
                                m_bytePKCS7 = Convert.FromBase64String(
                                    responseDataNodeList[i]["PKCS7"].InnerText);
                            }

                            if (responseDataNodeList[i]["PKCS12"] != null)
                            {
                                m_bytePKCS12 = Convert.FromBase64String(
                                    responseDataNodeList[i]["PKCS12"].InnerText);
                            }

                            // Each child of ProfileInfo is matched by its exact, case-sensitive
                            // element name; names the switch does not list are ignored.
                            if (responseDataNodeList[i]["ProfileInfo"] != null)
                            {
                                XmlNode profileNode = responseDataNodeList[i]["ProfileInfo"];
                                XmlNodeList profileList = profileNode.ChildNodes;
                                for (int j = 0; j < profileList.Count; j++)
                                {
                                    string key = profileList[j].Name;
                                    string value = profileList[j].InnerText;
                                    switch (key)
                                    {

                                        case "ProfileStatus":
                                            profileInfoType.profileStatus = value;
                                            break;

                                        case "ProfileName":
                                            profileInfoType.profileName = value;
                                            break;

                                        case "ProfileDescription":
                                            profileInfoType.profileDescription = value;
                                            break;

                                        case "CertProfileID":
                                            profileInfoType.certProfileID = value;
                                            break;

                                        case "CertServiceAddress":
                                            profileInfoType.certServiceAddress = value;
                                            break;

                                        case "ProfileCategory":
                                            profileInfoType.profileCategory = value;
                                            break;

                                        case "KeyAlgo":
                                            profileInfoType.keyAlgo = value;
                                            break;

                                        case "KeySize":
                                            profileInfoType.keySize = value;
                                            break;

                                        case "Validity":
                                            profileInfoType.validity = value;
                                            break;

                                        case "ValidityUnit":
                                            profileInfoType.validityUnit = value;
                                            break;

                                        case "SubjectDN":
                                            profileInfoType.subjectDN = value;
                                            break;

                                        case "RenewalNotification":
                                            profileInfoType.renewalNotification = value;
                                            break;

                                        case "AutoApproval":
                                            profileInfoType.autoApproval = value;
                                            break;

                                        case "UserRegistration":
                                            profileInfoType.userRegistration = value;
                                            break;

                                        case "RasServiceAddress":
                                            // Split with an empty separator array splits on
                                            // whitespace, so "hostA hostB" gives two entries.
                                            // Adjacent spaces yield empty strings, because no
                                            // option removes them.
                                            profileInfoType.rasServiceAddress = new List<string>(value.Split(new char[0]));
                                            break;

                                        case "RasProfile":
                                            profileInfoType.rasProfile = value;
                                            break;

                                        case "RasOriginatorID":
                                            profileInfoType.rasOriginatorID = value;
                                            break;

                                        case "RasClientAuth":
                                            profileInfoType.rasClientAuth = value;
                                            break;

                                        case "RasClientAuthCert":
                                            profileInfoType.rasClientAuthCert = value;
                                            break;
                                    }
                                }

                            }

                        }
                    }
                    #endregion Get Response Data

                    #region User Information
                    // An XmlNodeList index past its end returns null, so [0] is null when no Users
                    // element exists, and m_objUsers then stays null.
                    XmlNode userArrayNode =
                            rootElement.GetElementsByTagName("Users")[0];
                    if (userArrayNode != null)
                    {
                        // ChildNodes holds every child node, not only user elements, and each one
                        // becomes a User entry.
                        XmlNodeList userList = userArrayNode.ChildNodes;
                        // A new list is created on each parse, replacing any earlier one.
                        m_objUsers = new List<User>();
                        for (int i = 0; i < userList.Count; i++)
                        {
                            User userLocal = new User();

                            if (userList[i]["OrininatorID"] != null)
                            {
                                userLocal.orininatorID = userList[i]["OrininatorID"].InnerText;
                            }

                            if (userList[i]["ProfileID"] != null)
                            {
                                userLocal.profileID = userList[i]["ProfileID"].InnerText;
                            }

                            if (userList[i]["UserID"]  != null)
                            {
                                userLocal.userID = userList[i]["UserID"].InnerText;
                            }

                            if (userList[i]["UserName"] != null)
                            {
                                userLocal.userName = userList[i]["UserName"].InnerText;
                            }

                            if (userList[i]["UserEmail"] != null)
                            {
                                userLocal.userEmail = userList[i]["UserEmail"].InnerText;
                            }

                            if (userList[i]["UserMobile"] != null)
                            {
                                userLocal.userMobile = userList[i]["UserMobile"].InnerText;
                            }

                            if (userList[i]["UserStatus"] != null)
                            {
                                userLocal.userStatus = userList[i]["UserStatus"].InnerText;
                            }

                            if (userList[i]["CreatedAt"] != null)
                            {
                                userLocal.createdAt = userList[i]["CreatedAt"].InnerText;
                            }

                            if (userList[i]["LastUpdatedAt"] != null)
                            {
                                userLocal.lastUpdatedAt = userList[i]["LastUpdatedAt"].InnerText;
                            }
                            m_objUsers.Add(userLocal);
                        }
                    }
                    #endregion User Information

                    #region Device Information
                    // Uses the same lookup as Users, taking the first UserDevices element anywhere
                    // under the root.
                    XmlNode deviceArrayNode =
                           rootElement.GetElementsByTagName("UserDevices")[0];

                    if (deviceArrayNode != null)
                    {
                        XmlNodeList deviceList = deviceArrayNode.ChildNodes;
                        m_objDevices = new List<Device>();
                        for (int i = 0; i < deviceList.Count; i++)
                        {
                            Device deviceLocal = new Device();

                            if (deviceList[i]["DeviceID"] != null)
                            {
                                deviceLocal.deviceID = deviceList[i]["DeviceID"].InnerText;
                            }

                            if (deviceList[i]["DeviceName"] != null)
                            {
                                deviceLocal.deviceName = deviceList[i]["DeviceName"].InnerText;
                            }

                            if (deviceList[i]["SecureElement"] != null)
                            {
                                deviceLocal.secureElement = deviceList[i]["SecureElement"].InnerText;
                            }

                            if (deviceList[i]["Biometric"] != null)
                            {
                                deviceLocal.bioMetric = deviceList[i]["Biometric"].InnerText;
                            }
                            m_objDevices.Add(deviceLocal);
                        }
                    }
                    #endregion Device Information

                    #region Certificate Information

                    // Uses the same lookup as Users, taking the first UserCertificates element
                    // anywhere under the root.
                    XmlNode certificateArrayNode =
                        rootElement.GetElementsByTagName("UserCertificates")[0];

                    if (certificateArrayNode != null)
                    {
                        XmlNodeList certificateList = certificateArrayNode.ChildNodes;
                        m_objCertificates = new List<Certificate>();
                        for (int i = 0; i < certificateList.Count; i++)
                        {
                            Certificate certificateLocal = new Certificate();

                            if (certificateList[i]["UserID"] != null)
                            {
                                certificateLocal.userID = certificateList[i]["UserID"].InnerText;
                            }

                            if (certificateList[i]["KeyAlias"] != null)
                            {
                                certificateLocal.keyAlias = certificateList[i]["KeyAlias"].InnerText;
                            }

                            if (certificateList[i]["KeyStatus"] != null)
                            {
                                certificateLocal.KeyStatus = certificateList[i]["KeyStatus"].InnerText;
                            }

                            if (certificateList[i]["Certificate"] != null)
                            {
                                // Kept as element text; unlike m_objCertificate, no
                                // X509Certificate object is built from it.
                                certificateLocal.certificate = certificateList[i]["Certificate"].InnerText;
                            }
                            m_objCertificates.Add(certificateLocal);
                        }
                    }
                    #endregion
                    // Each of these four lookups takes the first element of that name at any
                    // depth, which may sit inside another section of the reply.
                    if (rootElement.GetElementsByTagName("Email")[0] != null)
                    {
                        m_strEmail = rootElement.GetElementsByTagName("Email")[0].InnerText;
                    }

                    if (rootElement.GetElementsByTagName("EmailOtpID")[0] != null)
                    {
                        m_strEmailOtpID = rootElement.GetElementsByTagName("EmailOtpID")[0].InnerText;
                    }

                    if (rootElement.GetElementsByTagName("Mobile")[0] != null)
                    {
                        m_strMobile = rootElement.GetElementsByTagName("Mobile")[0].InnerText;
                    }

                    if (rootElement.GetElementsByTagName("MobileOtpID")[0] != null)
                    {
                        m_strMobileOtpID = rootElement.GetElementsByTagName("MobileOtpID")[0].InnerText;
                    }
                }

                else if (m_strResponseStatus.Equals("Pending",StringComparison.InvariantCultureIgnoreCase))
                {
                    // The TransactionID attribute is dereferenced here without the null check used
                    // above; any exception this raises is handled by the catch below.
                    m_strTransactionId = xmlAttributeCollection["TransactionID"].Value;
                    XmlNodeList responseDataNodeList =
                        rootElement.GetElementsByTagName("ResponseData");

                    if (responseDataNodeList != null)
                    {
                        for (int i = 0; i < responseDataNodeList.Count; i++)
                        {

                            // Only PKCS10 is read in the Pending case; the certificate, PKCS7,
                            // PKCS12 and lists stay unset.
                            if (responseDataNodeList[i]["PKCS10"] != null)
                            {
                                m_bytePKCS10 = Convert.FromBase64String(
                                    responseDataNodeList[i]["PKCS10"].InnerText);
                            }
                        }
                    }
                }
                else if (!m_strResponseStatus.Equals("declined",StringComparison.InvariantCultureIgnoreCase))
                {
                    // Reached for any status other than Success, Pending or declined, compared
                    // without case. The root's Message text becomes the error, while a declined
                    // reply sets no error.
                    SetError(Util.Util.GetTextValue(rootElement, "Message"), null);
                }
            }
            catch (SystemException ex)
            {
                // The exception is printed to the console and also recorded, so the caller gets a
                // failed response instead of an exception.
                Console.WriteLine(ex.ToString());
                SetError("Failed to parse certification resoponse : " + ex.Message, ex);
            }
        }

    }
}
