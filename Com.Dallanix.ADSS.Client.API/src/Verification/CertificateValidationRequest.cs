/*
 * Builds a certificate validation request in one of three forms and turns the server's answer into
 * a VerificationResponse. Callers add CertificateInfo entries and set flags. The inherited request
 * mode then decides whether ToXML emits the OASIS DSS VerifyRequest from GenerateDSS or the
 * VerifyRequest with a CV block from Generate. GenerateHTTP instead fills an HttpMultipartComposer
 * with headers and one part per certificate. ToXML caches its document, so every setting must be
 * in place before the first call. In PEPPOL mode GenerateDSS rewrites the transaction id, profile,
 * originator and respond-with list on the object itself, and those changes stay for any later
 * GenerateHTTP call.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Verification;
using Com.Dallanix.ADSS.Client.API.Util;

/**
 * A Certificate Validation request is used to make requests for the validation of
 * identity or attribute certificates. A certificate validation request allows to retrieve detailed
 * certification path validation information and allows to request various quality levels
 * that the VA Server can employ when validating certificates.
 */
namespace Com.Dallanix.ADSS.Client.API.Verification
{
    /// <summary>
    /// Holds the certificates to validate and the verification-time flag; the other settings read
    /// by the generators (originator, profile, quality levels, respond-with list, PEPPOL mode,
    /// request mode) are inherited from VerificationRequest.
    /// </summary>
    public  class CertificateValidationRequest : VerificationRequest
    {
        /// <summary>
        /// CertificateInfo entries in the order added; GenerateDSS sends only the first, while
        /// Generate and GenerateHTTP send all of them.
        /// </summary>
        private ArrayList m_lstCertificateInfo = new ArrayList();

        /// <summary>
        /// False until SetReturnVerificationTimeInfo runs or GenerateDSS forces it in PEPPOL mode;
        /// read by GenerateDSS and GenerateHTTP but not by Generate.
        /// </summary>
        private bool m_bIsReturnVerificationTimeInfo;

        /**
         * Constructs a Certificate Validation request with the given Originator ID
         * and request ID
         */
        public CertificateValidationRequest(String a_strOriginatorId, String a_strTransactionId)
            : base(a_strOriginatorId, "2.0", a_strTransactionId)
        {
        }

        /**
         * Adds certificate info for the server to validate.
         * 
         * @param a_objCertificateInfo
         *            contains certificate object to be validated along with Hash Algorithm and
         *            Public Key Algorithm Quality level.
         */
        public  void AddCertificateInfo(CertificateInfo a_objCertificateInfo)
        {
            // There is no null or duplicate check: a null entry is tolerated only by GenerateDSS,
            // while Generate and GenerateHTTP fail on it, and a duplicate is sent twice by those
            // two.
            m_lstCertificateInfo.Add(a_objCertificateInfo);
        }


        /**
         * Requests for additional certificate validation information.
         */
        public void SetReturnVerificationTimeInfo()
        {
            // This only sets the flag; nothing in this class clears the cached ToXML document, so
            // a call made after ToXML has run does not change that document.
            m_bIsReturnVerificationTimeInfo = true;
        }

        protected override Response ParseResponse(Object a_objDocument)
        {
            // Success path: the inherited response-signing certificates are passed to the response
            // before Parse reads the server document.
            VerificationResponse objVerificationResponse = new VerificationResponse(m_objResponseSigningCertificates);
            objVerificationResponse.Parse(a_objDocument);
            return objVerificationResponse;
        }

        protected override Response ParseResponse(String a_strErrorMessage, Exception ex)
        {
            // Error path: no document exists, so the response is built from the message and the
            // exception alone.
            return new VerificationResponse(a_strErrorMessage, ex);
        }

        public override XmlDocument ToXML()
        {
            // The first call builds and caches the document, and later calls return that same
            // XmlDocument, so a later AddCertificateInfo or setter call is not reflected in it.
            if (m_objRequestDoc != null)
            {
                return m_objRequestDoc;
            }
            
            // Request mode XML selects the layout from Generate; any other mode falls through to
            // the DSS layout below.
            if (m_iRequestMode == XML)
            {
                //For XML Request Type
                m_objRequestDoc = new XmlDocument();
                // The generated text is parsed back so that callers receive an XmlDocument rather
                // than a string.
                String strRequest = Generate();
				m_objRequestDoc.LoadXml(strRequest);
                return m_objRequestDoc;
            }

            m_objRequestDoc = new XmlDocument();
            String strDSSRequest = GenerateDSS();
			m_objRequestDoc.LoadXml(strDSSRequest);
            return m_objRequestDoc;
        }

        private String GenerateDSS()
        {
            // PEPPOL mode changes the request's own fields before anything is written, so the
            // values used below, and by any later GenerateHTTP call, are the altered ones.
            if (m_bPeppolCompliance == true)
            {
                //We have to set certain values when Peppol Compliance is enabled.
                //We set Transaction Id, because we have to set some value in this attribute.
                Random objRandom = new Random();
                // Random.Next returns a non-negative int, so the id is the originator id followed
                // by digits: originator "orgA" and a draw of 12345 give RequestID "orgA12345".
                String strRandomNumber = objRandom.Next().ToString();
                m_strTransactionId = m_strOriginatorId + strRandomNumber;
                //We set profile ID to the value of SRP ID.
                m_strProfileId = PEPPOL_COMPLIANCE_PROFILE_ID;

                //Requester Identity will be taken from the SSL Key, thus we
                //will not set the Originator.

                //We will add attributes in any case.
                m_bIsReturnVerificationTimeInfo = true;
            }

            StringBuilder strB = new StringBuilder();
            XmlWriterSettings objSettings = new XmlWriterSettings();
            objSettings.Encoding = System.Text.Encoding.UTF8;
            // The writer fills a StringBuilder, so the result is a .NET string that ToXML hands to
            // LoadXml; the UTF-8 label in it comes from the declaration written by hand on the
            // next line.
            System.Xml.XmlWriter VerifyCertificateRequest = System.Xml.XmlWriter.Create(strB, objSettings);
            VerifyCertificateRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");

            // Root element in the DSS core namespace; child elements written later without a
            // namespace argument take it as their default.
            VerifyCertificateRequest.WriteStartElement("VerifyRequest", "urn:oasis:names:tc:dss:1.0:core:schema");
            // Prefixes ns2 to ns7 are declared on the root because later calls such as
            // ns7:QualityLevelRequirements and ns2:ReturnVerificationReport pass a prefix with a
            // null namespace and rely on finding it in scope; without the declaration those writes
            // throw.
            VerifyCertificateRequest.WriteAttributeString("xmlns", "ns2", null, "urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#");
            VerifyCertificateRequest.WriteAttributeString("xmlns", "ns3", null, "http://www.w3.org/2000/09/xmldsig#");
            VerifyCertificateRequest.WriteAttributeString("xmlns", "ns4", null, "http://uri.etsi.org/01903/v1.3.2#");
            VerifyCertificateRequest.WriteAttributeString("xmlns", "ns5", null, "http://uri.etsi.org/02231/v2#");
            VerifyCertificateRequest.WriteAttributeString("xmlns", "ns6", null, "http://www.dallanix.com/products/adss/protocol/dss/extensions");
            VerifyCertificateRequest.WriteAttributeString("xmlns", "ns7", null, "urn:oasis:names:tc:dss:1.0:profiles:VA:schema#");
            // In PEPPOL mode this holds the id generated above; a null id gives an empty
            // attribute.
            VerifyCertificateRequest.WriteAttributeString("RequestID", this.m_strTransactionId);
            if (m_strProfileId != null)
            {
                VerifyCertificateRequest.WriteAttributeString("Profile", this.m_strProfileId);
            }

            // OptionalInputs collects identity, verification time, quality levels, report options
            // and RespondWith items, and is closed only after the respond-with loop.
            VerifyCertificateRequest.WriteStartElement("OptionalInputs");

            //RequestIdentity/RequesterIdentity
            if (m_bPeppolCompliance == true)
            {
                // Without an SSL key, the originator id set by the caller is kept and sent as
                // RequesterIdentity.
                if (m_objSslKey != null)
                {
                    //We override whatever Originator is set with the Subject of the SSL certificate.
                    //In this we will adhere to the PEPPOL compliance.
                    m_strOriginatorId = m_objSslKey.Subject;
                }

                VerifyCertificateRequest.WriteStartElement("RequesterIdentity");
                VerifyCertificateRequest.WriteStartElement("Name");
                VerifyCertificateRequest.WriteString(m_strOriginatorId);
                VerifyCertificateRequest.WriteEndElement();
                VerifyCertificateRequest.WriteEndElement();
            }
            else if (m_bPeppolCompliance == false)
            {
                // Outside PEPPOL mode the caller's originator id is sent as ClaimedIdentity; the
                // two branches cover both values of the flag, so exactly one identity element is
                // written.
                VerifyCertificateRequest.WriteStartElement("ClaimedIdentity");
                VerifyCertificateRequest.WriteStartElement("Name");
                VerifyCertificateRequest.WriteString(m_strOriginatorId);
                VerifyCertificateRequest.WriteEndElement();
                VerifyCertificateRequest.WriteEndElement();
            }
            
            // A set historical time wins over the current-time flag. The field counts as unset
            // when it equals either the inherited temp value or DateTime.MinValue. In that case
            // CurrentTime is sent only if m_bCurrentTimeValidation is true; otherwise no
            // UseVerificationTime element is written at all.
            if (m_calHistoricalValidation != temp && m_calHistoricalValidation != DateTime.MinValue)
            {
                VerifyCertificateRequest.WriteStartElement("UseVerificationTime");
                VerifyCertificateRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance"); //Attr is required.
                VerifyCertificateRequest.WriteAttributeString("xsi", "type", null, "UseVerificationTimeType");
                VerifyCertificateRequest.WriteStartElement("SpecificTime");
                // The literal T sits between date and time, and zzz appends the UTC offset in
                // hours and minutes, for example +02:00.
                VerifyCertificateRequest.WriteString(m_calHistoricalValidation.ToString("yyyy-MM-ddTHH:mm:sszzz"));
                VerifyCertificateRequest.WriteEndElement();
                VerifyCertificateRequest.WriteEndElement();
            }
            else if (m_bCurrentTimeValidation == true)
            {
                VerifyCertificateRequest.WriteStartElement("UseVerificationTime");
                VerifyCertificateRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                VerifyCertificateRequest.WriteAttributeString("xsi", "type", null, "UseVerificationTimeType");
                VerifyCertificateRequest.WriteStartElement("CurrentTime");
                // CurrentTime carries the literal text currentTime typed as xs:string, so the xs
                // and xsi prefixes are declared on the elements that use them.
                VerifyCertificateRequest.WriteAttributeString("xmlns", "xs", null, "http://www.w3.org/2001/XMLSchema");
                VerifyCertificateRequest.WriteAttributeString("xsi", "type", null, "xs:string");
                VerifyCertificateRequest.WriteString("currentTime");
                VerifyCertificateRequest.WriteEndElement();
                VerifyCertificateRequest.WriteEndElement();
            }
            
            // QualityLevelRequirements is always written; with no level set and PEPPOL mode off it
            // stays empty.
            VerifyCertificateRequest.WriteStartElement("ns7", "QualityLevelRequirements", null);
            //Certificate Quality Level
            if (this.m_strCertificateQualityLevel != null)
            {
                // Each of the four levels follows the same rule: the caller's value if set,
                // otherwise "0" in PEPPOL mode, otherwise the element is left out.
                VerifyCertificateRequest.WriteStartElement("ns7", "CertificateQuality", null);
                VerifyCertificateRequest.WriteString(m_strCertificateQualityLevel);
                VerifyCertificateRequest.WriteEndElement();
            }
            else if (m_bPeppolCompliance == true)
            {
                VerifyCertificateRequest.WriteStartElement("ns7", "CertificateQuality", null);
                VerifyCertificateRequest.WriteString("0");
                VerifyCertificateRequest.WriteEndElement();
            }
            //Independent assurance
            if (this.m_strIndependentAssuranceLevel != null)
            {
                VerifyCertificateRequest.WriteStartElement("ns7", "IndependentAssurance", null);
                VerifyCertificateRequest.WriteString(m_strIndependentAssuranceLevel);
                VerifyCertificateRequest.WriteEndElement();
            }
            else if (m_bPeppolCompliance == true)
            {
                VerifyCertificateRequest.WriteStartElement("ns7", "IndependentAssurance", null);
                VerifyCertificateRequest.WriteString("0");
                VerifyCertificateRequest.WriteEndElement();
            }
            //Hash Algorithm Quality Level
            if (this.m_strHashAlgoQualityLevel != null)
            {
                VerifyCertificateRequest.WriteStartElement("ns7", "HashAlgQuality", null);
                VerifyCertificateRequest.WriteString(m_strHashAlgoQualityLevel);
                VerifyCertificateRequest.WriteEndElement();
            }
            else if (m_bPeppolCompliance == true)
            {
                VerifyCertificateRequest.WriteStartElement("ns7", "HashAlgQuality", null);
                VerifyCertificateRequest.WriteString("0");
                VerifyCertificateRequest.WriteEndElement();
            }
            //Public Key Algorithm Quality Level
            if (this.m_strPublicKeyAlgoQualityLevel != null)
            {
                VerifyCertificateRequest.WriteStartElement("ns7", "PublicKeyAlgQuality", null);
                VerifyCertificateRequest.WriteString(m_strPublicKeyAlgoQualityLevel);
                VerifyCertificateRequest.WriteEndElement();
            }
            else if (m_bPeppolCompliance == true)
            {
                VerifyCertificateRequest.WriteStartElement("ns7", "PublicKeyAlgQuality", null);
                VerifyCertificateRequest.WriteString("0");
                VerifyCertificateRequest.WriteEndElement();
            }
            // Closes QualityLevelRequirements; any children present appear in the fixed order
            // certificate, independent assurance, hash, public key.
            VerifyCertificateRequest.WriteEndElement();

            // The flag may be true from SetReturnVerificationTimeInfo or from the PEPPOL block at
            // the top; the empty element is the whole request.
            if (m_bIsReturnVerificationTimeInfo == true)
            {
                VerifyCertificateRequest.WriteStartElement("ReturnVerificationTimeInfo");
                VerifyCertificateRequest.WriteEndElement();
            }

            // The report block appears only when the inherited report flag is set; inside it the
            // four boolean children are always present and ReportDetailLevel is optional.
            if (m_bIsReturnVarificationReport == true)
            {
                VerifyCertificateRequest.WriteStartElement("ns2", "ReturnVerificationReport", null);
                //Request to Include Verifier Info
                VerifyCertificateRequest.WriteStartElement("ns2", "IncludeVerifier", null);
                // bool.ToString gives "True"/"False"; lowercasing produces the xs:boolean forms
                // "true"/"false".
                VerifyCertificateRequest.WriteString(m_bIncludeVerifier.ToString().ToLower());
                VerifyCertificateRequest.WriteEndElement();
                //Request to Include Certificate Info
                VerifyCertificateRequest.WriteStartElement("ns2", "IncludeCertificateValues", null);
                VerifyCertificateRequest.WriteString(m_bIncludeCertificateValues.ToString().ToLower());
                VerifyCertificateRequest.WriteEndElement();
                //Request to Include Revocation Info
                VerifyCertificateRequest.WriteStartElement("ns2", "IncludeRevocationValues", null);
                VerifyCertificateRequest.WriteString(m_bIncludeRevocationValues.ToString().ToLower());
                VerifyCertificateRequest.WriteEndElement();
                //Request to Expand Binary Values
                VerifyCertificateRequest.WriteStartElement("ns2", "ExpandBinaryValues", null);
                VerifyCertificateRequest.WriteString(m_bExpandBinaryValues.ToString().ToLower());
                VerifyCertificateRequest.WriteEndElement();
                //Report Detail Level
                if (m_strReportDetailLevel != null)
                {
                    VerifyCertificateRequest.WriteStartElement("ns2", "ReportDetailLevel", null);
                    VerifyCertificateRequest.WriteString(m_strReportDetailLevel);
                    VerifyCertificateRequest.WriteEndElement();
                }
                VerifyCertificateRequest.WriteEndElement();
            }
            
            /*
             * Response Parameters
             */
            //respondWith
            //ns7:RespondWith Attribute Values.
            if (m_bPeppolCompliance)
            {
                //Check if this attribute is not present then add it.
                if (!m_lstRespondWithItems.Contains(RESPOND_WITH_SUBJECT))
                {
                    // The three PEPPOL items are added to the inherited list itself, and the
                    // Contains checks stop a repeat run from adding them again; duplicates the
                    // caller already put in are not removed.
                    m_lstRespondWithItems.Add(RESPOND_WITH_SUBJECT);
                }
                if (!m_lstRespondWithItems.Contains(RESPOND_WITH_ISSUER_NAME))
                {
                    m_lstRespondWithItems.Add(RESPOND_WITH_ISSUER_NAME);
                }
                if (!m_lstRespondWithItems.Contains(RESPOND_WITH_CERTIFICATE_SERIAL_NUMBER))
                {
                    m_lstRespondWithItems.Add(RESPOND_WITH_CERTIFICATE_SERIAL_NUMBER);
                }
            }
            // Each item is mapped to its wire name by GetStringFromRespondWithEnum, and unknown
            // items map to an empty string and are skipped: a list of "SUBJECT" and "FOO" writes
            // one ns7:RespondWith containing Subject.
            for (int i = 0; i < m_lstRespondWithItems.Count; i++)
            {
                String strValue = GetStringFromRespondWithEnum((String)m_lstRespondWithItems[i]);
                if (strValue != null && !strValue.Equals(""))
                {
                    VerifyCertificateRequest.WriteStartElement("ns7", "RespondWith", null);
                    VerifyCertificateRequest.WriteString(strValue);
                    VerifyCertificateRequest.WriteEndElement();
                }
            }

            // Closes OptionalInputs; the certificate follows as its sibling inside VerifyRequest.
            VerifyCertificateRequest.WriteEndElement();

            //To Be Validated Certificate
            if (m_lstCertificateInfo != null
                    && m_lstCertificateInfo.Count > 0)
            {
                // Only the first CertificateInfo is sent in DSS form and later entries are
                // ignored; a null first entry, or one without certificate bytes, leaves out
                // SignatureObject entirely.
                CertificateInfo objCertInfo = (CertificateInfo)m_lstCertificateInfo[0];
                if (objCertInfo != null && objCertInfo.GetCertificateToValidate() != null)
                {
                    VerifyCertificateRequest.WriteStartElement("SignatureObject");
                    VerifyCertificateRequest.WriteStartElement("Base64Signature");
                    // Type is set only when the entry's type equals
                    // CertificateInfo.CERTIFICATE_TYPE_X509; any other type, or null, sends the
                    // data with no Type attribute.
                    if (objCertInfo.GetCertificateType() != null
                            && objCertInfo.GetCertificateType().Equals(CertificateInfo.CERTIFICATE_TYPE_X509))
                    {
                        VerifyCertificateRequest.WriteAttributeString("Type", "X509");
                    }

                    // The raw certificate bytes are sent as standard Base64 text.
                    VerifyCertificateRequest.WriteString(Convert.ToBase64String(objCertInfo.GetCertificateToValidate()));
                    VerifyCertificateRequest.WriteEndElement();
                    VerifyCertificateRequest.WriteEndElement();
                }
            }


            // Closes VerifyRequest; Flush and Close must run before the StringBuilder is read, or
            // buffered text would be missing from the returned string.
            VerifyCertificateRequest.WriteEndElement();

            VerifyCertificateRequest.Flush();
            VerifyCertificateRequest.Close();
            return strB.ToString();
        }

        /**
         * Generates an xml representation of the verification request to
         * be sent over http.
         */
        private String Generate()
        {
            // Writes the non-DSS request in a fixed order: TimeInstant, OriginatorInfo,
            // QualityLevelRequest, Version, RespondWith items, an optional
            // HistoricalValidationTimeInstant, then Request/CV/Certificates holding every
            // CertificateInfo. The PEPPOL adjustments made by GenerateDSS are not applied on this
            // path.
            StringBuilder strB = new StringBuilder();
            try
            {
                XmlWriterSettings objSettings = new XmlWriterSettings();
                objSettings.Encoding = System.Text.Encoding.UTF8;
                System.Xml.XmlWriter VerifyCertificateRequest = System.Xml.XmlWriter.Create(strB, objSettings);

                VerifyCertificateRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
                // Elements written below with a null namespace take this root namespace as their
                // default.
                VerifyCertificateRequest.WriteStartElement("VerifyRequest", "http://www.dnv.com/ict/va/xdsss/");
                // TransactionID comes straight from the field; no id is generated on this path.
                VerifyCertificateRequest.WriteAttributeString("TransactionID", m_strTransactionId);

                VerifyCertificateRequest.WriteStartElement("TimeInstant", null);
                // m_calTimeInstant is inherited and uses the same offset-bearing format as the DSS
                // times.
                VerifyCertificateRequest.WriteString(m_calTimeInstant.ToString("yyyy-MM-ddTHH:mm:sszzz"));
                VerifyCertificateRequest.WriteEndElement();

                WriteOriginatorInfo(VerifyCertificateRequest);

                WriteQualityLevelRequest(VerifyCertificateRequest);

                WriteVersion(VerifyCertificateRequest);

                WriteHighLevelRespondWithList(VerifyCertificateRequest);

                WriteHighLevelHistoricalValidation(VerifyCertificateRequest);

                VerifyCertificateRequest.WriteStartElement("Request", null);
                VerifyCertificateRequest.WriteStartElement("CV", null);

                VerifyCertificateRequest.WriteStartElement("Certificates", null);

                // An empty list still produces an empty Certificates element inside Request/CV.
                if (m_lstCertificateInfo.Count > 0)
                {
                    WriteCertificatesInfo(VerifyCertificateRequest);
                }

                // Closes Certificates here, then CV and Request; the root VerifyRequest is never
                // ended explicitly and is closed by Close, which ends all open elements.
                VerifyCertificateRequest.WriteEndElement();

                VerifyCertificateRequest.WriteEndElement();
                VerifyCertificateRequest.WriteEndElement();

                VerifyCertificateRequest.Flush();
                VerifyCertificateRequest.Close();

            }
            catch (Exception ex)
            {
                // Any failure while writing is wrapped with the original as InnerException, so
                // callers catch a plain Exception and find the cause inside it.
                throw new Exception("Unable to create signing request soap envelope", ex);
            }

            return strB.ToString();
        }

        private void WriteOriginatorInfo(XmlWriter VerifyCertificateRequest)
        {
            // OriginatorID is always written, and a null id gives an empty element; RespondAddress
            // is written only when set.
            VerifyCertificateRequest.WriteStartElement("OriginatorInfo", null);

            VerifyCertificateRequest.WriteStartElement("OriginatorID", null);
            VerifyCertificateRequest.WriteString(m_strOriginatorId);
            VerifyCertificateRequest.WriteEndElement();

            if (m_strRespondAddress != null)
            {
                VerifyCertificateRequest.WriteStartElement("RespondAddress", null);
                VerifyCertificateRequest.WriteString(m_strRespondAddress);
                VerifyCertificateRequest.WriteEndElement();
            }

            VerifyCertificateRequest.WriteEndElement();
        }

        private void WriteQualityLevelRequest(XmlWriter VerifyCertificateRequest)
        {
            // QualityLevelRequest is always written, even if it ends up empty.
            VerifyCertificateRequest.WriteStartElement("QualityLevelRequest", null);

            if (m_strCertificateQualityLevel != null)
            {
                VerifyCertificateRequest.WriteStartElement("CertificateQualityLevel", null);
                // The independent assurance level is only sent joined to the certificate level
                // with a comma: levels "3" and "2" give "3,2". An independent level set without a
                // certificate level is not sent at all.
                if (m_strIndependentAssuranceLevel != null)
                {
                    VerifyCertificateRequest.WriteString(m_strCertificateQualityLevel + "," + m_strIndependentAssuranceLevel);
                }
                else
                {
                    VerifyCertificateRequest.WriteString(m_strCertificateQualityLevel);
                }
                VerifyCertificateRequest.WriteEndElement();
            }


            if (m_strPublicKeyAlgoQualityLevel != null)
            {
                VerifyCertificateRequest.WriteStartElement("SignatureQualityLevel", null);
                // Same pairing for signatures, with the public key level first and then the hash
                // level, e.g. "2,1"; a hash level with no public key level is dropped.
                if (m_strHashAlgoQualityLevel != null)
                {
                    VerifyCertificateRequest.WriteString(m_strPublicKeyAlgoQualityLevel + "," + m_strHashAlgoQualityLevel);
                }
                else
                {
                    VerifyCertificateRequest.WriteString(m_strPublicKeyAlgoQualityLevel);
                }
                VerifyCertificateRequest.WriteEndElement();
            }

            // Each key-usage entry becomes its own KeyUsage element inside
            // SignQualityRequirements, and entries must be strings or the cast throws; an empty
            // list writes no wrapper.
            if (m_lstKeyUsage.Count != 0)
            {
                VerifyCertificateRequest.WriteStartElement("SignQualityRequirements", null);
                for (int i = 0; i < m_lstKeyUsage.Count; i++)
                {
                    VerifyCertificateRequest.WriteStartElement("KeyUsage", null);
                    VerifyCertificateRequest.WriteString((String)m_lstKeyUsage[i]);
                    VerifyCertificateRequest.WriteEndElement();
                }
                VerifyCertificateRequest.WriteEndElement();
            }
            VerifyCertificateRequest.WriteEndElement();
        }

        private void WriteVersion(XmlWriter VerifyCertificateRequest)
        {
            VerifyCertificateRequest.WriteStartElement("Version", null);
            // Writes the inherited m_strVersion as it stands.
            VerifyCertificateRequest.WriteString(m_strVersion);
            VerifyCertificateRequest.WriteEndElement();
        }

        private void WriteHighLevelRespondWithList(XmlWriter VerifyCertificateRequest)
        {
            // Unlike the DSS path, the mapped value is not checked here, so an item the switch
            // does not recognise still yields an empty RespondWith element.
            if (m_lstRespondWithItems != null && m_lstRespondWithItems.Count > 0)
            {
                for (int i = 0; i < m_lstRespondWithItems.Count; i++)
                {
                    VerifyCertificateRequest.WriteStartElement("RespondWith", null);
                    VerifyCertificateRequest.WriteString(GetStringFromRespondWithEnum((String)m_lstRespondWithItems[i]));
                    VerifyCertificateRequest.WriteEndElement();
                }
            }
        }

        private void WriteHighLevelHistoricalValidation(XmlWriter VerifyCertificateRequest)
        {
            // Same unset test as GenerateDSS: nothing is written when the time equals temp or
            // DateTime.MinValue.
            if (m_calHistoricalValidation != temp && m_calHistoricalValidation != DateTime.MinValue)
            {
                VerifyCertificateRequest.WriteStartElement("HistoricalValidationTimeInstant", null);
                VerifyCertificateRequest.WriteString(m_calHistoricalValidation.ToString("yyyy-MM-ddTHH:mm:sszzz"));
                VerifyCertificateRequest.WriteEndElement();
            }
        }

        private void WriteCertificatesInfo(XmlWriter VerifyCertificateRequest)
        {
            // Every entry is written in list order, each as one CertificateInfo element.
            for (int i = 0; i < m_lstCertificateInfo.Count; i++)
            {
                CertificateInfo objCertificateInfo = (CertificateInfo)m_lstCertificateInfo[i];
                VerifyCertificateRequest.WriteStartElement("CertificateInfo", null);

                VerifyCertificateRequest.WriteStartElement("Id", null);
                VerifyCertificateRequest.WriteString(objCertificateInfo.GetCertificateId());
                VerifyCertificateRequest.WriteEndElement();

                VerifyCertificateRequest.WriteStartElement("CertificateType", null);
                // The type string is translated: X_509 becomes X509, PGP stays as is, and anything
                // else gives an empty CertificateType.
                VerifyCertificateRequest.WriteString(GetStringFromCertificateType(objCertificateInfo.GetCertificateType()));
                VerifyCertificateRequest.WriteEndElement();

                VerifyCertificateRequest.WriteStartElement("CertificateToValidate", null);
                VerifyCertificateRequest.WriteStartElement("Certificate", null);

                // The bytes are encoded by Util.Util.Encode, not by Convert as in GenerateDSS.
                VerifyCertificateRequest.WriteString(Util.Util.Encode(objCertificateInfo.GetCertificateToValidate()));

                VerifyCertificateRequest.WriteEndElement();
                VerifyCertificateRequest.WriteEndElement();


                // Per-certificate respond-with items are written exactly as stored, without the
                // name mapping used for the request-level list.
                ArrayList lstRespondWith = objCertificateInfo.GetRespondWithItems();
                if (lstRespondWith != null && lstRespondWith.Count > 0)
                {
                    IEnumerator objEnumRespItems = lstRespondWith.GetEnumerator();
                    while (objEnumRespItems.MoveNext())
                    {
                        VerifyCertificateRequest.WriteStartElement("RespondWith", null);
                        VerifyCertificateRequest.WriteString((String)objEnumRespItems.Current);
                        VerifyCertificateRequest.WriteEndElement();
                    }
                }

                VerifyCertificateRequest.WriteEndElement();
            }
        }

        private String GetStringFromCertificateType(String value)
        {
            switch (value)
            {
                case "X_509":
                    return "X509";
                case "PGP":
                    return "PGP";
            }

            // A null value matches no case and also ends here.
            return "";
        }

        private String GetStringFromRespondWithEnum(String value)
        {
			// Maps the upper-case item names in the respond-with lists to the names written into
			// XML, e.g. CRL_URL becomes CRLUrl; unknown or null input returns an empty string,
			// which GenerateDSS skips.
			switch (value)
            {
                case "BASIC_CONSTRAINTS":
                    return "BasicConstraints";
                case "CERTIFICATE_QUALITY_LEVEL":
                    return "CertificateQualityLevel";
                case "CERTIFICATE_SERIAL_NUMBER":
                    return "CertificateSerialNumber";
                case "CONTENT":
                    return "Content";
                case "CONTENT_HASH":
                    return "ContentHash";
                case "CRL_NUMBER":
                    return "CRLNumber";
                case "CRL_URL":
                    return "CRLUrl";
                case "EXTENDED_KEY_USAGE":
                    return "ExtendedKeyUsage";
                case "HASH_ALGORITHM":
                    return "HashAlgorithm";
                case "ISSUER_NAME":
                    return "IssuerName";
                case "KEY_USAGE":
                    return "KeyUsage";
                case "KEY_VALUE":
                    return "KeyValue";
                case "OCSP":
                    return "OCSP";
                case "SIGNATURE_QUALITY_LEVEL":
                    return "SignatureQualityLevel";
                case "SIGN_HASH":
                    return "SignHash";
                case "SKI":
                    return "SKI";
                case "TIMESTAMP":
                    return "Timestamp";
                case "VALID_FROM":
                    return "ValidFrom";
                case "VALID_TO":
                    return "ValidTo";
                case "X_509_CERTIFICATE_CHAIN":
                    return "X509CertificateChain";
                case "X_509_CRL":
                    return "X509CRL";
                case "LONG_TERM":
                    return "LongTerm";
                case "SUBJECT":
                    return "Subject";
                default:
                    return "";
            }
        }

        protected override HttpMultipartComposer GenerateHTTP(HttpMultipartComposer a_objHttpMultipartComposer)
        {
            // Fills the multipart form from the current state; it applies no PEPPOL defaults of
            // its own, so it uses whatever values earlier calls left in place.
            Hashtable objReqHeaders = new Hashtable();

            //originatorId
            if (m_strOriginatorId != null)
            {
                // Hashtable.Add throws ArgumentException on a repeated key, so each header can be
                // added only once.
                objReqHeaders.Add(HttpMessageConstants.ORIGINATOR_ID, m_strOriginatorId);
            }

            //transactionId
            if (m_strTransactionId != null)
            {
                objReqHeaders.Add(HttpMessageConstants.REQUEST_ID, m_strTransactionId);
            }

            //profileId
            if (m_strProfileId != null)
            {
                objReqHeaders.Add(HttpMessageConstants.VERIFICATION_PROFILE, m_strProfileId);
            }

            //for historical validation
            if (m_calHistoricalValidation != DateTime.MinValue)
            {
                // Here only DateTime.MinValue counts as unset; the temp value tested by the XML
                // writers is not checked, so it would be sent as a header.
                objReqHeaders.Add(HttpMessageConstants.USE_VERIFICATION_TIME, m_calHistoricalValidation.ToString("yyyy-MM-ddTHH:mm:sszzz"));
            }

            if (m_bIsReturnVerificationTimeInfo == true)
            {
               // Boolean headers carry the literal value TRUE.
               objReqHeaders.Add(HttpMessageConstants.RETURN_VERIFICATION_TIME_INFO, "TRUE");
            }

            //respondWith
            for (int i = 0; i < m_lstRespondWithItems.Count; i++)
            {
                // Only six respond-with items have header equivalents, with the subject item sent
                // as RETURN_SIGNER_IDENTITY; other items are ignored. A repeated mapped item makes
                // the second Add throw.
                if (m_lstRespondWithItems[i].Equals(RESPOND_WITH_SUBJECT))
                {
                    objReqHeaders.Add(HttpMessageConstants.RETURN_SIGNER_IDENTITY, "TRUE");
                }
                else if (m_lstRespondWithItems[i].Equals(RESPOND_WITH_VALID_FROM))
                {
                    objReqHeaders.Add(HttpMessageConstants.RETURN_VALID_FROM, "TRUE");
                }
                else if (m_lstRespondWithItems[i].Equals(RESPOND_WITH_VALID_TO))
                {
                    objReqHeaders.Add(HttpMessageConstants.RETURN_VALID_TO, "TRUE");
                }
                else if (m_lstRespondWithItems[i].Equals(RESPOND_WITH_CERTIFICATE_SERIAL_NUMBER))
                {
                    objReqHeaders.Add(HttpMessageConstants.RETURN_SERIAL_NUMBER, "TRUE");
                }
                else if (m_lstRespondWithItems[i].Equals(RESPOND_WITH_CRL_NUMBER))
                {
                    objReqHeaders.Add(HttpMessageConstants.RETURN_CRL_NUMBER, "TRUE");
                }
                else if (m_lstRespondWithItems[i].Equals(RESPOND_WITH_ISSUER_NAME))
                {
                    objReqHeaders.Add(HttpMessageConstants.RETURN_ISSUER_NAME, "TRUE");
                }
            }

            // Headers are handed over before any part is added, so an exception below leaves the
            // composer with headers and only the parts added so far.
            a_objHttpMultipartComposer.SetHeaders(objReqHeaders);

            if (m_lstCertificateInfo != null && m_lstCertificateInfo.Count > 0)
            {
                CertificateInfo objCertificateInfo = null;
                // Parts are named by one-based position: the third entry becomes "Part 3".
                for (int i = 0; i < m_lstCertificateInfo.Count; i++)
                {
                    objCertificateInfo = (CertificateInfo)m_lstCertificateInfo[i];
                    if (objCertificateInfo != null)
                    {
                        if (objCertificateInfo.GetCertificateToValidate() != null)
                        {
                            Hashtable objAttrHeaders = new Hashtable();
                            // Every part is labelled X509 whatever the entry's certificate type;
                            // Content-ID is added only when the entry has an id.
                            objAttrHeaders.Add(HttpMessageConstants.CONTENT_TYPE, "X509");
                            if (objCertificateInfo.GetCertificateId() != null)
                            {
                                objAttrHeaders.Add("Content-ID", objCertificateInfo.GetCertificateId());
                            }

                            //certificateToValidate - must be an X509 certificate
                            a_objHttpMultipartComposer.SetParameter("Part " + (i + 1), objAttrHeaders,
                                    objCertificateInfo.GetCertificateToValidate());
                        }
                        else
                        {
                            // A missing certificate or a null entry stops the whole build with the
                            // same message.
                            throw (new Exception("Certificate Info. is not present"));
                        }
                    }
                    else
                    {
                        throw (new Exception("Certificate Info. is not present"));
                    }

                }
            }

            // Returns the same composer that was passed in, now filled.
            return a_objHttpMultipartComposer;
        }
    }
}
