using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.IO;
using System.Collections;
using Com.Dallanix.ADSS.Client.API.Certification.CMC;
using System.Collections.Generic;

namespace Com.Dallanix.ADSS.Client.API.Certification
{
    /// <summary>
    /// Fills its fields from Parse; which getters return data depends on the ResponseItem entries
    /// or CMC result received, and the others stay null or default.
    /// </summary>
    public class CertificationResponse : Response
    {

        private ProfileInfoType obj_profileInfo;

        protected string m_strRequestType;

        /// <summary>
        /// This variable holds the request mode requested
        /// either XML or CMC
        /// </summary>
        protected int m_iRequestMode = CertificationRequest.XML;

        /// <summary>
        /// This variable hold the profile id of the profile
        /// the response returned for
        /// </summary>
        private string m_strProfileId;

        /// <summary>
        /// This variable hold the expiry date of certificate
        /// issued to the caller application
        /// </summary>
        private System.DateTime m_dateExpiry;

        /// <summary>
        /// This variable hold the issued certificate
        /// </summary>
        private X509Certificate m_objCertificate;

        /// <summary>
        /// This property holds the PKCS7 object
        /// created by the ADSS Server
        /// </summary>
        private byte[] m_bytePKCS7;

        /// <summary>
        /// This property holds the PKCS12 object if available
        /// in the response of the <c>CertificationRequest</c>
        /// </summary>
        private byte[] m_bytePKCS12;

        /// <summary>
        /// This property holds the PKCS10 object if available
        /// in the response of the <c>CertificationRequest</c>
        /// </summary>
        private byte[] m_bytePKCS10;

        /// <summary>
        /// This property holds the PD encrypted password if any
        /// is returned in response to an certification request
        /// </summary>
        private string m_strPassword;

        /// <summary>
        /// This response holds the whole certification request
        /// XML in the XmlDocument format
        /// </summary>
        private XmlDocument m_docCertificationResponse;


        /// <summary>
        /// Creates a new instance of <c>CertificationResponse</c> with the response received from the 
        /// SAOP interface of the ADSS Server. The purpose of this constructor is to feed in the response
        /// only when it was successful.
        ///
        /// The constructor requires the array of signing certificates returned by the SAOP interface.
        ///
        /// </summary>
        /// <param name="a_objSigningCertificates"></param>
		protected internal CertificationResponse(X509Certificate[] a_objSigningCertificates):base(a_objSigningCertificates)
		{

		}

        /// <summary>
        /// Creates a new instance of <c>CertificationResponse</c> indicating that the request has failed.
        /// The reason of the failure are denoted by the error message that is set as one of the arguments
        /// to the constructor. If any exception is caught while communicating with the SAOP interface, then
        /// the exception should be supplied too.
        ///
        /// </summary>
        /// <param name="a_strErrorMessage">The error message.</param>
        /// <param name="ex">The exception reference.</param>
        protected internal CertificationResponse(System.String a_strErrorMessage, System.Exception ex):base(a_strErrorMessage, ex)
		{
		}

        /// <summary>
        /// This method can be used to retrieve the 
        /// Profile id of the profile the response was 
        /// returned for
        /// </summary>
        /// <returns>The strin profile id</returns>
        public string GetProfileId()
        {
            return m_strProfileId;
        }

        /// <summary>
        /// Returns the expiry date for the certificate issued by the ADSS Server.
        /// </summary>
        /// <returns>The expiry date of the certificate.</returns>
        public DateTime GetExpiryDate()
        {
            return m_dateExpiry;
        }

        /// <summary>
        /// Returns the certificate issued by the ADSS Server.
        /// </summary>
        /// <returns>The certificate issued by the ADSS Server.</returns>
        public X509Certificate GetCertificate()
        {
            return m_objCertificate;
        }

        /// <summary>
        /// Returns the PKCS7 formatted certificate object
        /// </summary>
        /// <returns>The byte array of PKCS7 certificate</returns>
        public byte[] GetPKCS7()
        {
            return m_bytePKCS7;
        }

        /// <summary>
        /// Returns the PKCS12 formatted certificate object
        /// </summary>
        /// <returns>the byte array of PKCS#12 certificate</returns>
        public byte[] GetPKCS12()
        {
            return m_bytePKCS12;
        }

        /// <summary>
        /// Returns the PKCS#10 formatted certificate object
        /// </summary>
        /// <returns>the byte arrays of PKCS 10 certificate</returns>
        public byte[] GetPKCS10()
        {
            return m_bytePKCS10;
        }

        /// <summary>
        /// Returns the encrypted password of the pkcs#12 keys
        /// protection encryption.
        /// </summary>
        /// <returns>the encrypted password</returns>
        public string GetPkcs12Password()
        {
            return m_strPassword;
        }

        /// <summary>
        /// Returns the <see cref="ProfileInfoType" /> object
        /// which contains detailed information about the profile. 
        /// </summary>
        /// <returns>The <see cref="ProfileInfoType" /> object</returns>
        public ProfileInfoType GetProfileInfo()
        {
            return this.obj_profileInfo;
        }

        /// <summary>
        /// Expects an ArrayList of exactly [response, request mode int, request type string]; any
        /// other shape throws here, before the try blocks in ParseXML/ParseCMC.
        /// </summary>
        public override void Parse(object a_objResponse)
        {
            ArrayList a_objArraylist = (ArrayList)a_objResponse;
            Object response = a_objArraylist[0];
            m_iRequestMode = (int)a_objArraylist[1];
            m_strRequestType = (string)a_objArraylist[2];

            if (m_iRequestMode == CertificationRequest.CMC)
            {
                // In CMC mode the payload must be raw bytes; only PKCS7 (for enrollment) and
                // status are filled in, and the certificate, expiry and other fields stay unset.
                ParseCMC((byte[])response);
            }
            else // Parse XML
            {
                ParseXML((XmlDocument)response);
            }

        }


        /// <summary>
        /// 
        /// Returns the certification request in XmlDocument Format
        /// </summary>
        /// <returns>The certification response in an XmlDocument format</returns>
        public override XmlDocument ToXML()
        {
            return m_docCertificationResponse;
        }

        /// <summary>
        ///
        ///Publishes the public key certificate to the file at the specified path.
        /// 
        /// </summary>
        /// <param name="a_strDestinationPath">The path of the file where to publish the certificate.</param>
        public void PublishCertificate(System.String a_strDestinationPath)
        {
            // FileMode.Create overwrites an existing file. The stream is not closed if Write
            // throws, and m_objCertificate is null when none was returned.
            System.IO.FileStream fileStream = new System.IO.FileStream(a_strDestinationPath, System.IO.FileMode.Create);
            fileStream.Write(this.m_objCertificate.GetRawCertData(), 0, m_objCertificate.GetRawCertData().Length);
            fileStream.Close();
        }


        /// <summary>
        /// Publishes the public key certificate to the supplied stream
        /// </summary>
        /// <param name="a_objOutStream">Th stream to which publish the certificate</param>
        public void PublishCertificate(System.IO.Stream a_objOutStream)
        {
            // The caller owns the stream; it is written to but never flushed or closed here.
            a_objOutStream.Write(this.m_objCertificate.GetRawCertData(), 0, m_objCertificate.GetRawCertData().Length);
        }

        /// <summary>
        /// Publishes the generated P7 to the file at the specified path
        /// </summary>
        /// <param name="a_strDestinationPath">The path of the file where to publish the P7</param>
        public void PublishPKCS7(System.String a_strDestinationPath)
        {
            // Throws NullReferenceException when the response carried no PKCS_7 item, since
            // m_bytePKCS7 is then null; the same holds for the PKCS12 and PKCS10 writers.
            System.IO.FileStream fileStream = new System.IO.FileStream(a_strDestinationPath, System.IO.FileMode.Create);
            fileStream.Write(m_bytePKCS7, 0, m_bytePKCS7.Length);
            fileStream.Close();
        }

        /// <summary>
        /// Publishes the generated P7 to the supplied stream
        /// </summary>
        /// <param name="a_objOutStream">The outstream to which publish the P7</param>
        public void PublishPKCS7(System.IO.Stream a_objOutStream)
        {
            a_objOutStream.Write(m_bytePKCS7, 0, m_bytePKCS7.Length);
        }

        /// <summary>
        /// Publishes the generated P12 to the file at the specified path
        /// </summary>
        /// <param name="a_strDestinationPath">The path to file to which publish the P12</param>
        public void PublishPKCS12(System.String a_strDestinationPath)
        {
            System.IO.FileStream fileStream = new System.IO.FileStream(a_strDestinationPath, System.IO.FileMode.Create);
            fileStream.Write(m_bytePKCS12, 0, m_bytePKCS12.Length);
            fileStream.Close();
        }

        /// <summary>
        /// Publishes the generated P12 to the supplied stream
        /// </summary>
        /// <param name="a_objOutStream">The stream where to publish the P12</param>
        public void PublishPKCS12(System.IO.Stream a_objOutStream)
        {
            a_objOutStream.Write(m_bytePKCS12, 0, m_bytePKCS12.Length);
        }

        /// <summary>
        /// Publishes the P10 to the file at the specified path
        /// </summary>
        /// <param name="a_strDestinationPath">The path of the destination file</param>
        public void PublishPKCS10(System.String a_strDestinationPath)
        {
            System.IO.FileStream fileStream = new System.IO.FileStream(a_strDestinationPath, System.IO.FileMode.Create);
            fileStream.Write(m_bytePKCS10, 0, m_bytePKCS10.Length);
            fileStream.Close();
        }

        /// <summary>
        /// Publishes the P10 to the supplied stream
        /// </summary>
        /// <param name="a_objOutStream">OutputStream where to publish the P10</param>
        public void PublishPKCS10(System.IO.Stream a_objOutStream)
        {
            a_objOutStream.Write(m_bytePKCS10, 0, m_bytePKCS10.Length);
        }


        /// <summary>
        /// Each ResponseItem is expected as [type name, value wrapper]; the value sits in the first
        /// child of the second child. Unknown type names are ignored, and a later item of the same
        /// type replaces an earlier one.
        /// </summary>
        private void GetResponseData(XmlNode xmlNode)
        {
            string s = xmlNode.ChildNodes.Item(0).InnerText;

            switch (s)
            {
                case "PKCS_7":
                    {
                        m_bytePKCS7 = Convert.FromBase64String(xmlNode.ChildNodes.Item(1).ChildNodes.Item(0).InnerText);
                        break;
                    }

                case "PKCS_12":
                    {
                        m_bytePKCS12 = Convert.FromBase64String(xmlNode.ChildNodes.Item(1).ChildNodes.Item(0).InnerText);
                        break;
                    }

                case "PKCS_10":
                    {
                        m_bytePKCS10 = Convert.FromBase64String(xmlNode.ChildNodes.Item(1).ChildNodes.Item(0).InnerText);
                        break;
                    }

                case "EXPIRY_DATE":
                    {
                        String sDateExpiry = xmlNode.ChildNodes.Item(1).ChildNodes.Item(0).InnerText;
                        // Parsed with the current culture, so the same date text can give
                        // different results or fail on machines with different regional settings.
                        m_dateExpiry = Convert.ToDateTime(sDateExpiry);
                        break;
                    }

                case "PASSWORD":
                    {
                        m_strPassword = xmlNode.ChildNodes.Item(1).ChildNodes.Item(0).InnerText;
                        break;
                    }

                case "CERTIFICATE":
                    {
                        byte[] certBytes = Convert.FromBase64String(xmlNode.ChildNodes.Item(1).ChildNodes.Item(0).InnerText);
                        // The decoded bytes must be a DER/PEM certificate; a bad value throws and
                        // is turned into a parse error by ParseXML's catch.
                        X509Certificate certificate = new X509Certificate(certBytes);
                        m_objCertificate = certificate;
                        break;
                    }
            }
        }

        private void ParseXML(XmlDocument a_objDocument)
        {

            // Check if the document is of type XmlDocument
            try
            {
                // Always true for a non-null argument; a null document throws
                // NullReferenceException instead, which the catch below records as a parse
                // failure.
                if(a_objDocument.GetType().IsInstanceOfType(new XmlDocument()))
                {
                    m_docCertificationResponse = a_objDocument;

                    XmlNode xmlNode = m_docCertificationResponse.DocumentElement;
                    XmlAttributeCollection xmlAttributes = xmlNode.Attributes;

                    // ProfileID and ResponseStatus are required: if either attribute is missing,
                    // indexing yields null and .Value throws, so the whole response is recorded as
                    // a parse failure. RequestID is optional.
                    m_strProfileId = xmlAttributes["ProfileID"].Value;
                    m_strResponseStatus = xmlAttributes["ResponseStatus"].Value;
                    if (xmlAttributes["RequestID"] != null)
                    {
                        m_strRequestId = xmlAttributes.GetNamedItem("RequestID").Value;
                    }

                    //Read child nodes
                    if (m_strResponseStatus != null && m_strResponseStatus.ToLower().Equals("failed"))
                    {
                        string errMessage = null;
                        int iErrorCode = 0;
                        foreach (XmlNode xmlNode1 in xmlNode.ChildNodes)
                        {
                            if (xmlNode1.Name.Equals("Message"))
                            {
                                errMessage = xmlNode1.InnerText.Trim();
                            }
                            else if(xmlNode1.Name.Equals("ErrorCode"))
                            {
                                // A non-numeric ErrorCode throws, and the catch then replaces the
                                // server message with a generic parse error.
                                iErrorCode = System.Convert.ToInt32(xmlNode1.InnerText.Trim());
                            }
                        }
                        // A FAILED response with no Message child gives a null error message, and
                        // a missing ErrorCode gives 0 rather than -1.
                        SetError(errMessage, iErrorCode, null);
                    }
                    else
                    {
                        if (xmlNode.ChildNodes != null && xmlNode.ChildNodes.Count > 0)
                        {
                            // Only the first child element is examined. ResponseItem entries must
                            // be its children; ones placed elsewhere are never read.
                            XmlNode parent = xmlNode.ChildNodes.Item(0);
                            XmlNodeList childNodes = parent.ChildNodes;

                            // ProfileInfo is read from the same first child whose ResponseItem
                            // children are scanned next, so one element can supply both.
                            if (parent.Name.Equals("ProfileInfo"))
                            {
                                GetProfileData(parent);
                            }
                            foreach (XmlNode child in childNodes)
                            {
                                string flag = child.LocalName;
                                switch (flag)
                                {
                                    case "ResponseItem":
                                        {
                                            GetResponseData(child);
                                            break;
                                        }

                                    default:
                                        {
                                            break;
                                        }
                                }

                            }
                        }
                    }
                }
                else
                {
                    throw new NotSupportedException("Unsupported certification response document type");
                }
            }
            catch (Exception e)
            {
                // Fields already set before the failure, such as the profile id or PKCS7, are kept
                // alongside the FAILED status.
                SetError("Failed to parse certification resoponse : " + e.Message, e);
            }
        }

        /// <summary>
        /// Each call replaces any earlier ProfileInfoType. Element names are matched exactly and
        /// case-sensitively, and unknown names are skipped.
        /// </summary>
        private void GetProfileData(XmlNode xml_profileInfo)
        {

            obj_profileInfo = new ProfileInfoType();
            foreach (XmlNode xml_child in xml_profileInfo.ChildNodes)
            {
                switch (xml_child.Name)
                {
                    case "AutoProcessReq":
                        {
                            obj_profileInfo.SetAutoProcessReq(xml_child.InnerText);
                            break;
                        }
                    case "ProfileStatus":
                        {
                            obj_profileInfo.SetProfileStatus(xml_child.InnerText);
                            break;
                        }

                    case "ProfileName":
                        {
                            obj_profileInfo.SetProfileName(xml_child.InnerText);
                            break;
                        }

                    case "ProfileDescription":
                        {
                            obj_profileInfo.SetProfileDescription(xml_child.InnerText);
                            break;
                        }
                    case "CryptoSource":
                        {
                            obj_profileInfo.SetCryptoSource(xml_child.InnerText);
                            break;
                        }
                    case "CertPurpose":
                        {
                            obj_profileInfo.SetCertPurpose(xml_child.InnerText);
                            break;
                        }
                    case "EnableRAS":
                        {
                            obj_profileInfo.SetEnableRAS(xml_child.InnerText);
                            break;
                        }

                    case "RasProfile":
                        {
                            obj_profileInfo.SetRasProfile(xml_child.InnerText);
                            break;
                        }

                    case "RasOriginatorID":
                        {
                            obj_profileInfo.SetRasOriginatorID(xml_child.InnerText);
                            break;
                        }

                    case "RasClientAuth":
                        {
                            obj_profileInfo.SetRasClientAuth(xml_child.InnerText);
                            break;
                        }

                    case "RasClientAuthCert":
                        {
                            obj_profileInfo.SetRasClientAuthCert(xml_child.InnerText);
                            break;
                        }

                    case "RasServiceAddress":
                        {
                            // Split() with no arguments splits on any whitespace and keeps empty
                            // entries, so two spaces in a row produce an empty address in the
                            // list.
                            obj_profileInfo.SetRasServiceAddress(new List<string>(xml_child.InnerText.Split()));
                            break;
                        }
                    case "CertTemplate":
                        {
                            obj_profileInfo.SetCertTemplate(xml_child.InnerText);
                            break;
                        }

                    case "LocalCA":
                        {
                            obj_profileInfo.SetLocalCA(xml_child.InnerText);
                            break;
                        }

                    case "KeyAlgo":
                        {
                            KeyAlgo keyAlgo = new KeyAlgo();
                            keyAlgo.SetValue(xml_child.InnerText);
                            // Any value other than "false", ignoring case, means overrideable. A
                            // missing "overrideable" attribute throws and aborts the whole parse;
                            // the same applies to KeySize, SubjectDN, Validity and ValidityUnit.
                            if (!(xml_child.Attributes["overrideable"].Value.Equals("false", StringComparison.InvariantCultureIgnoreCase)))
                            {
                                keyAlgo.SetOverrideable(true);
                            }
                            else
                            {
                                keyAlgo.SetOverrideable(false);
                            }
                            obj_profileInfo.SetKeyAlgo(keyAlgo);

                            break;

                        }

                    case "KeySize":
                        {
                            KeySize keySize = new KeySize();
                            keySize.SetValue(xml_child.InnerText);
                            if (!(xml_child.Attributes["overrideable"].Value.Equals("false", StringComparison.InvariantCultureIgnoreCase)))
                            {
                                keySize.SetOverrideable(true);
                            }
                            else
                            {
                                keySize.SetOverrideable(false);
                            }
                            obj_profileInfo.SetKeySize(keySize);
                            break;

                        }

                    case "SubjectDN":
                        {
                            SubjectDN subjectDN = new SubjectDN();
                            subjectDN.SetValue(xml_child.InnerText);
                            if (!(xml_child.Attributes["overrideable"].Value.Equals("false", StringComparison.InvariantCultureIgnoreCase)))
                            {
                                subjectDN.SetOverrideable(true);
                            }
                            else
                            {
                                subjectDN.SetOverrideable(false);
                            }
                            obj_profileInfo.SetSubjectDN(subjectDN);
                            break;

                        }

                    case "SubjectAltName":
                        {
                            SubjectAltName subjectAltName = new SubjectAltName();
                            subjectAltName.SetValue(xml_child.InnerText);
                            // Inverse default to the blocks above: only "true" sets critical. The
                            // attribute name "Critical" is capitalised, and a missing attribute
                            // throws.
                            if ((xml_child.Attributes["Critical"].Value.Equals("true", StringComparison.InvariantCultureIgnoreCase)))
                            {
                                subjectAltName.SetCritical(true);
                            }
                            else
                            {
                                subjectAltName.SetCritical(false);
                            }
                            obj_profileInfo.SetSubjectAltName(subjectAltName);
                            break;

                        }

                    case "Validity":
                        {
                            Validity validity = new Validity();
                            validity.SetValue(xml_child.InnerText);
                            if (!(xml_child.Attributes["overrideable"].Value.Equals("false", StringComparison.InvariantCultureIgnoreCase)))
                            {
                                validity.SetOverrideable(true);
                            }
                            else
                            {
                                validity.SetOverrideable(false);
                            }
                            obj_profileInfo.SetValidity(validity);
                            break;

                        }

                    case "ValidityUnit":
                        {
                            ValidityUnit validityUnit = new ValidityUnit();
                            validityUnit.SetValue(xml_child.InnerText);
                            if (!(xml_child.Attributes["overrideable"].Value.Equals("false", StringComparison.InvariantCultureIgnoreCase)))
                            {
                                validityUnit.SetOverrideable(true);
                            }
                            else
                            {
                                validityUnit.SetOverrideable(false);
                            }
                            obj_profileInfo.SetValidityUnit(validityUnit);
                            break;

                        }

                    case "CertRenewalOption":
                        {
                            obj_profileInfo.SetCertRenewalOption(xml_child.InnerText);
                            break;
                        }

                    case "ExternalCA":
                        {
                            obj_profileInfo.SetExternalCA(xml_child.InnerText);
                            break;
                        }
                }
            }
        }


        private void ParseCMC(byte[] a_objByteArray)
        {

            CmcEnrollmentResponse cmcEnrollmentResponse = null;
            CmcRevocationResponse cmcRevocationResponse = null;
            try
            {
                // A request type other than create or revoke leaves the status at its constructor
                // value, normally "SUCCESS", with no data set.
                if (m_strRequestType.ToUpper().Equals(CertificationRequest.REQUEST_TYPE_CREATE_CERTIFICATE))
                {
                    cmcEnrollmentResponse = new CmcEnrollmentResponse(a_objByteArray);
                    if (cmcEnrollmentResponse.GetErrorMessage() == null)
                    {
                        m_strResponseStatus = "SUCCESS";
                        m_bytePKCS7 = cmcEnrollmentResponse.GetP7b();
                    }
                    else
                    {
                        // This assignment is immediately overwritten with "FAILED" by SetError;
                        // IsSuccessful() is false either way.
                        m_strResponseStatus = "Failure";
                        SetError(cmcEnrollmentResponse.GetErrorMessage(), null);
                    }
                }
                else if (m_strRequestType.ToUpper().Equals(CertificationRequest.REQUEST_TYPE_REVOKE))
                {
                   
                    cmcRevocationResponse = new CmcRevocationResponse(a_objByteArray);
                    if (cmcRevocationResponse.GetErrorMessage() == null)
                    {
                        // Revocation success stores no payload, only the status.
                        m_strResponseStatus = "Success";
                    }
                    else
                    {
                        m_strResponseStatus = "Failure";
                        SetError(cmcRevocationResponse.GetErrorMessage(), null);
                    }
                }
            }
            catch (Exception exception)
            {
                m_strResponseStatus = "Failure";
                SetError(exception.Message, exception);
            }
        }
    }
}
