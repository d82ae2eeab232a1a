/*
 * Builds a signature verification request from the queued SignatureInfo entries and option flags,
 * and wraps the server's reply in a VerificationResponse. ToXML picks the wire form from
 * m_iRequestMode: the XML mode goes through Generate and its Write helpers, and every other mode
 * goes through GenerateDSS, which writes a DSS VerifyRequest. GenerateHTTP instead fills an
 * HttpMultipartComposer with headers and one part per signature. All three read the same fields,
 * so the setters and AddSignatureInfo must run before ToXML or GenerateHTTP, and ToXML keeps the
 * first document it builds. When m_bPeppolCompliance is set, GenerateDSS also rewrites shared
 * state: the transaction id, profile id, originator id, the return-verification-time flag and the
 * respond-with list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Verification;
using Com.Dallanix.ADSS.Client.API.Multipart;
using System.Security.Cryptography;
using Com.Dallanix.ADSS.Client.API.Util;
using System.Security.Cryptography.X509Certificates;

namespace Com.Dallanix.ADSS.Client.API.Verification
{

    /// <summary>
    /// Adds signature-specific options and the signature list to VerificationRequest, and overrides
    /// request generation and response parsing for signature verification.
    /// </summary>
    public class SignatureVerificationRequest : VerificationRequest
    {
        #region "Variables"


        /// <summary>
        /// CAdES and XAdES hold plain family names, while the other constants below hold form URNs
        /// that are sent verbatim as a Type value, e.g. through SetReturnUpdatedSignature.
        /// </summary>
        public static String CAdES = "CAdES";
        /// <summary>
        /// CAdES_T and XAdES_T hold the same string, as do each _C, _X, _X_L and _A pair. PAdES_LTV
        /// equals the ES-X-L value and PAdES_A the ES-A value, so a stored form string does not
        /// show which family it was picked from.
        /// </summary>
        public static String CAdES_T = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-T";
        public static String CAdES_C = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-C";
        public static String CAdES_X = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-X";
        public static String CAdES_X_L = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-X-L";
        public static String CAdES_A = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-A";

        public static String XAdES = "XAdES";
        public static String XAdES_T = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-T";
        public static String XAdES_C = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-C";
        public static String XAdES_X = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-X";
        public static String XAdES_X_L = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-X-L";
        public static String XAdES_A = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-A";
        /// <summary>
        /// These two forms use a profile namespace other than the AdES one and have no CAdES or
        /// PAdES counterpart.
        /// </summary>
        public static String XAdES_X_TYPE1 = "urn:oasis:names:tc:dss:1.0:profiles:dallanix:forms:ES-X-Type1";
        public static String XAdES_X_TYPE2 = "urn:oasis:names:tc:dss:1.0:profiles:dallanix:forms:ES-X-Type2";

        public static String PAdES_LTV = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-X-L";
        public static String PAdES_A = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-A";


        /// <summary>
        /// Document content set by SetContent. Generate sends it as ContentInfo whenever it is
        /// non-null. GenerateDSS uses it only for a single non-PDF, non-Office binary signature
        /// that has no content hash. GenerateHTTP never reads it.
        /// </summary>
        private byte[] m_byteContent;


        /// <summary>
        /// Can be set by SetReturnVerificationTimeInfo, and GenerateDSS also forces it to true in
        /// Peppol mode.
        /// </summary>
        protected bool m_bIsReturnVerificationTimeInfo;
        protected bool m_bIsReturnSigningTimeInfo;
        /// <summary>
        /// Read only by GenerateDSS. GenerateHTTP sends its signer-identity header from the
        /// RESPOND_WITH_SUBJECT item instead.
        /// </summary>
        protected bool m_bIsReturnSignerIdentity;

        /// <summary>
        /// Takes precedence over m_strReturnUpdatedSignature in both GenerateDSS and GenerateHTTP;
        /// when true, the updated-signature value is not sent.
        /// </summary>
        private bool m_isReturnTimeStampSignature;
        /// <summary>
        /// Null means no updated signature is requested. Otherwise the string is sent unchanged as
        /// the ReturnUpdatedSignature Type attribute or as its HTTP header.
        /// </summary>
        private System.String m_strReturnUpdatedSignature;
        /// <summary>
        /// When true, MS Office documents are not sent whole; only the signature lines extracted by
        /// OfficeUtil are sent, in both the DSS and the HTTP paths.
        /// </summary>
        private bool m_bSendOfficeSignaturesOnly;

        /// <summary>
        /// Holds SignatureInfo objects in the order added; readers cast each item back to
        /// SignatureInfo. In GenerateDSS a count of one and a count above one produce different
        /// layouts.
        /// </summary>
        private System.Collections.ArrayList m_lstSignatureInfo = new System.Collections.ArrayList();
        #endregion

        #region "Constructor"
        /// <summary>
        /// Passes the fixed version string "2.0" to the base constructor along with the caller's
        /// originator and transaction ids.
        /// </summary>
        public SignatureVerificationRequest(System.String a_strOriginatorId,
                    System.String a_strTransactionId)
            : base(
                    a_strOriginatorId,
                    "2.0",
                    a_strTransactionId)
        {

        }
        #endregion

        #region "Setters"
        /// <summary>
        /// This flag and the flags set by the setters below can only be switched on; the class
        /// offers no way to clear them.
        /// </summary>
        public void SendOfficeSignaturesOnly()
        {
            m_bSendOfficeSignaturesOnly = true;
        }
        public void SetReturnTimeStampSignature()
        {
            this.m_isReturnTimeStampSignature = true;
        }

        /// <summary>
        /// Passing null switches the option back off. The value is also ignored whenever
        /// SetReturnTimeStampSignature has been called.
        /// </summary>
        public void SetReturnUpdatedSignature(System.String a_strReturnUpdatedSignature)
        {
            this.m_strReturnUpdatedSignature = a_strReturnUpdatedSignature;
        }
        public void SetReturnVerificationTimeInfo()
        {
            this.m_bIsReturnVerificationTimeInfo = true;
        }
        public void SetReturnSigningTimeInfo()
        {
            this.m_bIsReturnSigningTimeInfo = true;
        }

        public void SetReturnSignerIdentity()
        {
            this.m_bIsReturnSignerIdentity = true;
        }
        /// <summary>
        /// Only the reference is stored, and it is read when a request is generated, so the content
        /// must be set before ToXML or GenerateHTTP.
        /// </summary>
        public void SetContent(byte[] a_byteContent)
        {
            this.m_byteContent = a_byteContent;
        }

        /**
         * This method is used to add signature information to the list
         * @param a_objSignatureInfo SignatureInfo object containing signature to be verified 
         * and signature id
         * */
        public void AddSignatureInfo(SignatureInfo a_objSignatureInfo)
        {
            // Duplicates and order are kept. The order fixes the "Part n" numbering in
            // GenerateHTTP and the element order in every XML form.
            this.m_lstSignatureInfo.Add(a_objSignatureInfo);
        }
        #endregion

        #region "parseResponse Override Methods"
        /// <summary>
        ///  This method will parse verification response document
        /// </summary>
        /// <param name="a_objDocument">Signature Verification Response document</param>
        /// <returns>VerificationResponse object containing parsed information</returns>
        override protected Response ParseResponse(System.Object a_objDocument)
        {
            // Gives the inherited m_objResponseSigningCertificates to the response before parsing,
            // so the response has them while it parses the document.
            VerificationResponse objVerificationResponse = new VerificationResponse(this.m_objResponseSigningCertificates);
            objVerificationResponse.Parse(a_objDocument);
            return objVerificationResponse;
        }

        /// <summary>
        /// This method will create a verification response for an invalid response
        /// </summary>
        /// <param name="a_strErrorMessage">Error Message</param>
        /// <param name="a_objParsingException">Exception object if any</param>
        /// <returns></returns>
        override protected Response ParseResponse(System.String a_strErrorMessage, System.Exception a_objParsingException)
        {
            // Error path: no document is parsed; the message and exception (possibly null) are
            // stored in the response.
            return new VerificationResponse(a_strErrorMessage, a_objParsingException);
        }
        #endregion

        /// <summary>
        /// writes the request data in XML format
        /// </summary>
        public override XmlDocument ToXML()
        {
            // Once a document exists it is returned as is, so option or signature changes made
            // after the first ToXML call never reach the XML.
            if (this.m_objRequestDoc != null)
            {
                return this.m_objRequestDoc;
            }
            // Mode XML uses the Generate layout; the unlabelled block below runs for any other
            // value of m_iRequestMode.
            if(this.m_iRequestMode == VerificationRequest.XML)
            {
                this.m_objRequestDoc = new XmlDocument();
                String verifyRequestString = this.Generate();
                // LoadXml parses the generated string, so any text that is not well-formed XML
                // fails here with an XmlException.
                this.m_objRequestDoc.LoadXml(verifyRequestString);
                return this.m_objRequestDoc;
            }
            {
                // The DSS form is built for every mode other than XML.
                this.m_objRequestDoc = new XmlDocument();
                String verifyRequestString = this.GenerateDSS();
                this.m_objRequestDoc.LoadXml(verifyRequestString);
                return this.m_objRequestDoc;
            }
        }

        /// <summary>
        /// Writes the DSS VerifyRequest in a fixed order: root attributes, then OptionalInputs
        /// (identity, verification time, quality levels, return options, respond-with items), then
        /// the signature and input-document elements. Its Peppol branches change fields of this
        /// object, and those changes stay for later calls.
        /// </summary>
        private String GenerateDSS()
        {
            StringBuilder strRequest = new StringBuilder();
            XmlWriterSettings oSettings = new XmlWriterSettings();
            oSettings.Encoding = System.Text.Encoding.UTF8;
            // The writer appends to the StringBuilder, which is turned into the returned string
            // only after Flush and Close at the end.
            XmlWriter VerifySignatureRequest = System.Xml.XmlWriter.Create(strRequest, oSettings);
            // The XML declaration is written by hand as a processing instruction naming UTF-8,
            // before the root element.
            VerifySignatureRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
            // The root element carries the DSS core namespace as its default, so unprefixed
            // children such as OptionalInputs belong to it.
            VerifySignatureRequest.WriteStartElement("VerifyRequest", "urn:oasis:names:tc:dss:1.0:core:schema");
            // Declares prefixes ns2 to ns7 on the root. Later calls such as
            // WriteStartElement("ns7", ..., null) pass no namespace and rely on these prefixes
            // being in scope.
            VerifySignatureRequest.WriteAttributeString("xmlns", "ns2", null, "urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#");
            VerifySignatureRequest.WriteAttributeString("xmlns", "ns3", null, "http://www.w3.org/2000/09/xmldsig#");
            VerifySignatureRequest.WriteAttributeString("xmlns", "ns4", null, "http://uri.etsi.org/01903/v1.3.2#");
            VerifySignatureRequest.WriteAttributeString("xmlns", "ns5", null, "http://uri.etsi.org/02231/v2#");
            VerifySignatureRequest.WriteAttributeString("xmlns", "ns6", null, "http://www.dallanix.com/products/adss/protocol/dss/extensions");
            VerifySignatureRequest.WriteAttributeString("xmlns", "ns7", null, "urn:oasis:names:tc:dss:1.0:profiles:VA:schema#");
            
            // In Peppol mode the caller's transaction id is replaced by the originator id followed
            // by a random non-negative int. For example, originator "client" and draw 4711 give
            // "client4711". This happens before RequestID is written below.
            if (this.m_bPeppolCompliance)
            {
                Random random = new Random();
                String random_number = random.Next().ToString();
                this.m_strTransactionId = this.m_strOriginatorId + random_number;
                // No Profile attribute is written in this branch; the profile id is only stored,
                // and GenerateHTTP sends it as a header if it runs afterwards.
                this.m_strProfileId = VerificationRequest.PEPPOL_COMPLIANCE_PROFILE_ID;
                // Set here so that the ReturnVerificationTimeInfo check further down always emits
                // that element in Peppol mode.
                this.m_bIsReturnVerificationTimeInfo = true;
            }
            else if (this.m_strProfileId != null && !this.m_strProfileId.Equals(""))
            {
                VerifySignatureRequest.WriteAttributeString("Profile", this.m_strProfileId);
            }
            // Written after the Peppol branch, so in that mode RequestID carries the generated id.
            VerifySignatureRequest.WriteAttributeString("RequestID", this.m_strTransactionId);
            // OptionalInputs stays open until the respond-with and gateway items are written
            // further down.
            VerifySignatureRequest.WriteStartElement("OptionalInputs");

            // There are three identity cases. Peppol without gateway writes RequesterIdentity.
            // Non-Peppol writes ClaimedIdentity. Peppol with gateway writes nothing here, and
            // GatewayRequesterIdentity is added near the end of OptionalInputs instead.
            if(this.m_bPeppolCompliance && !this.m_bGatewayCompliance)
            {
                if (this.m_objSslKey != null)
                {
                    // Overwrites the stored originator id with the SSL key's subject. The change
                    // persists, so later GenerateHTTP calls send the subject as the originator
                    // header.
                    this.m_strOriginatorId = this.m_objSslKey.Subject;
                }
                VerifySignatureRequest.WriteStartElement("RequesterIdentity");
                VerifySignatureRequest.WriteStartElement("Name");
                VerifySignatureRequest.WriteString(this.m_strOriginatorId);
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
            }
            else if(!this.m_bPeppolCompliance)
            {
                VerifySignatureRequest.WriteStartElement("ClaimedIdentity");
                VerifySignatureRequest.WriteStartElement("Name");
                VerifySignatureRequest.WriteString(this.m_strOriginatorId);
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
            }

            // A specific historical time is sent only when m_calHistoricalValidation differs from
            // both temp and DateTime.MinValue. It wins over m_bCurrentTimeValidation when both are
            // set.
            if (this.m_calHistoricalValidation != temp && this.m_calHistoricalValidation != DateTime.MinValue)
            {
                VerifySignatureRequest.WriteStartElement("UseVerificationTime");
                VerifySignatureRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                VerifySignatureRequest.WriteAttributeString("xsi", "type", null, "UseVerificationTimeType");
                VerifySignatureRequest.WriteStartElement("SpecificTime");
                // With this format, 13:45:00 at an offset of two hours east becomes
                // "...T13:45:00+02:00". The 'T' is a literal and zzz gives the signed
                // hours:minutes offset.
                VerifySignatureRequest.WriteString(this.m_calHistoricalValidation.ToString("yyyy-MM-ddTHH:mm:sszzz"));
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
            }
            else if (this.m_bCurrentTimeValidation)
            {
                VerifySignatureRequest.WriteStartElement("UseVerificationTime");
                VerifySignatureRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                VerifySignatureRequest.WriteAttributeString("xsi", "type", null, "UseVerificationTimeType");
                VerifySignatureRequest.WriteStartElement("CurrentTime");
                VerifySignatureRequest.WriteAttributeString("xmlns", "xs", null, "http://www.w3.org/2001/XMLSchema");
                // CurrentTime is typed as xs:string and carries the literal text "currentTime".
                // The xs prefix is declared on this element just before it is used.
                VerifySignatureRequest.WriteAttributeString("xsi", "type", null, "xs:string");
                VerifySignatureRequest.WriteString("currentTime");
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
            }
            // QualityLevelRequirements is always written. It is empty when no level is set and
            // Peppol mode is off.
            VerifySignatureRequest.WriteStartElement("ns7", "QualityLevelRequirements", null);

            // Each of the four levels follows the same rule: a caller-set value wins, otherwise
            // Peppol mode sends "0", otherwise the child is omitted.
            if (this.m_strCertificateQualityLevel != null)
            {
                VerifySignatureRequest.WriteStartElement("ns7", "CertificateQuality", null);
                VerifySignatureRequest.WriteString(this.m_strCertificateQualityLevel);
                VerifySignatureRequest.WriteEndElement();
            }
            else if (this.m_bPeppolCompliance)
            {
                VerifySignatureRequest.WriteStartElement("ns7", "CertificateQuality", null);
                VerifySignatureRequest.WriteString("0");
                VerifySignatureRequest.WriteEndElement();
            }
            if (this.m_strIndependentAssuranceLevel != null)
            {
                VerifySignatureRequest.WriteStartElement("ns7", "IndependentAssurance", null);
                VerifySignatureRequest.WriteString(this.m_strIndependentAssuranceLevel);
                VerifySignatureRequest.WriteEndElement();
            }
            else if (this.m_bPeppolCompliance)
            {
                VerifySignatureRequest.WriteStartElement("ns7", "IndependentAssurance", null);
                VerifySignatureRequest.WriteString("0");
                VerifySignatureRequest.WriteEndElement();
            }

            if (this.m_strHashAlgoQualityLevel != null)
            {
                VerifySignatureRequest.WriteStartElement("ns7", "HashAlgQuality", null);
                VerifySignatureRequest.WriteString(this.m_strHashAlgoQualityLevel);
                VerifySignatureRequest.WriteEndElement();
            }
            else if (this.m_bPeppolCompliance)
            {
                VerifySignatureRequest.WriteStartElement("ns7", "HashAlgQuality", null);
                VerifySignatureRequest.WriteString("0");
                VerifySignatureRequest.WriteEndElement();
            }
            if (this.m_strPublicKeyAlgoQualityLevel != null)
            {
                VerifySignatureRequest.WriteStartElement("ns7", "PublicKeyAlgQuality", null);
                VerifySignatureRequest.WriteString(this.m_strPublicKeyAlgoQualityLevel);
                VerifySignatureRequest.WriteEndElement();
            }
            else if (this.m_bPeppolCompliance)
            {
                VerifySignatureRequest.WriteStartElement("ns7", "PublicKeyAlgQuality", null);
                VerifySignatureRequest.WriteString("0");
                VerifySignatureRequest.WriteEndElement();
            }
            // Closes QualityLevelRequirements.
            VerifySignatureRequest.WriteEndElement();

            // Only one of the two signature-return options is ever written, and the timestamp
            // option has priority.
            if (this.m_isReturnTimeStampSignature)
            {
                VerifySignatureRequest.WriteStartElement("ReturnTimestampedSignature");
                VerifySignatureRequest.WriteAttributeString("Type", "Timestamp");
                VerifySignatureRequest.WriteEndElement();
            }
            else if (this.m_strReturnUpdatedSignature != null)
            {
                VerifySignatureRequest.WriteStartElement("ReturnUpdatedSignature");
                VerifySignatureRequest.WriteAttributeString("Type", this.m_strReturnUpdatedSignature);
                VerifySignatureRequest.WriteEndElement();
            }
            // In Peppol mode this flag was forced to true above, so this element is always present
            // there.
            if (this.m_bIsReturnVerificationTimeInfo)
            {
                VerifySignatureRequest.WriteStartElement("ReturnVerificationTimeInfo");
                VerifySignatureRequest.WriteEndElement();
            }
            if (this.m_bIsReturnSigningTimeInfo)
            {
                VerifySignatureRequest.WriteStartElement("ReturnSigningTimeInfo");
                VerifySignatureRequest.WriteEndElement();
            }
            if (this.m_bIsReturnSignerIdentity)
            {
                VerifySignatureRequest.WriteStartElement("ReturnSignerIdentity");
                VerifySignatureRequest.WriteEndElement();
            }
            // When a report is requested, all four Include/Expand flags are always written.
            // bool.ToString gives "True" or "False", and ToLower turns these into the xs:boolean
            // forms "true" and "false".
            if (this.m_bIsReturnVarificationReport)
            {
                VerifySignatureRequest.WriteStartElement("ns2", "ReturnVerificationReport", null);
                VerifySignatureRequest.WriteStartElement("ns2", "IncludeVerifier", null);
                VerifySignatureRequest.WriteString(this.m_bIncludeVerifier.ToString().ToLower());
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteStartElement("ns2", "IncludeCertificateValues", null);
                VerifySignatureRequest.WriteString(this.m_bIncludeCertificateValues.ToString().ToLower());
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteStartElement("ns2", "IncludeRevocationValues", null);
                VerifySignatureRequest.WriteString(this.m_bIncludeRevocationValues.ToString().ToLower());
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteStartElement("ns2", "ExpandBinaryValues", null);
                VerifySignatureRequest.WriteString(this.m_bExpandBinaryValues.ToString().ToLower());
                VerifySignatureRequest.WriteEndElement();
                // ReportDetailLevel is optional and sent verbatim.
                if (this.m_strReportDetailLevel != null)
                {
                    VerifySignatureRequest.WriteStartElement("ns2", "ReportDetailLevel", null);
                    VerifySignatureRequest.WriteString(this.m_strReportDetailLevel);
                    VerifySignatureRequest.WriteEndElement();
                }
                VerifySignatureRequest.WriteEndElement();
            }
            if (this.m_bPeppolCompliance)
            {
                // Peppol mode adds subject, issuer name and serial number to the shared
                // respond-with list. Contains keeps repeated generation from adding them twice,
                // but they stay in the list for later calls such as GenerateHTTP.
                if (!m_lstRespondWithItems.Contains(VerificationRequest.RESPOND_WITH_SUBJECT))
                {
                    this.m_lstRespondWithItems.Add(VerificationRequest.RESPOND_WITH_SUBJECT);
                }
                if (!m_lstRespondWithItems.Contains(VerificationRequest.RESPOND_WITH_ISSUER_NAME))
                {
                    this.m_lstRespondWithItems.Add(VerificationRequest.RESPOND_WITH_ISSUER_NAME);
                }
                if (!m_lstRespondWithItems.Contains(VerificationRequest.RESPOND_WITH_CERTIFICATE_SERIAL_NUMBER))
                {
                    this.m_lstRespondWithItems.Add(VerificationRequest.RESPOND_WITH_CERTIFICATE_SERIAL_NUMBER);
                }
            }

            // Items must be strings, since each is cast to String. Codes that
            // GetStringFromRespondWithEnum does not know map to "" and are skipped here, unlike in
            // the Generate path.
            for (int i = 0; i < this.m_lstRespondWithItems.Count; i++)
            {
                String strRespondWithItem = GetStringFromRespondWithEnum((String)this.m_lstRespondWithItems[i]);
                if (strRespondWithItem != null && !strRespondWithItem.Equals(""))
                {
                    VerifySignatureRequest.WriteStartElement("ns7", "RespondWith", null);
                    VerifySignatureRequest.WriteString(strRespondWithItem);
                    VerifySignatureRequest.WriteEndElement();
                }
            }
            // Only the Peppol-with-gateway case names the originator here, under the ns7 prefix,
            // in place of the identity elements above.
            if(this.m_bPeppolCompliance && this.m_bGatewayCompliance)
            {
                VerifySignatureRequest.WriteStartElement("ns7", "GatewayRequesterIdentity", null);
                VerifySignatureRequest.WriteStartElement("ns7", "Name", null);
                VerifySignatureRequest.WriteString(this.m_strOriginatorId);
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
            }
            // Closes OptionalInputs; everything below is a sibling of it under VerifyRequest.
            VerifySignatureRequest.WriteEndElement();

            // With no SignatureInfo entries the request has neither SignatureObject nor
            // InputDocuments.
            if (this.m_lstSignatureInfo != null && this.m_lstSignatureInfo.Count > 0)
            {
                // One entry is handled inline by document type. Two or more go through
                // WriteInputDocuments and WriteSignatureObject.
                if (this.m_lstSignatureInfo.Count == 1)
                {
                    SignatureInfo Info = (SignatureInfo)this.m_lstSignatureInfo[0];

                    // If Signatures is a single PKCS#7 detached signature then 
                    // client must construct Base64Signature of Type PKCS#7 and 
                    // InputDocuments/DocumentHash containing digestMethod and
                    // the corresponding digestValue.
                    if(Info.GetSignature() != null)
                    {
                        // PKCS7 signatures always use the literal Type "PKCS7". A content hash is
                        // preferred over m_byteContent; with neither, only the SignatureObject is
                        // sent.
                        if (Info.GetDocumentType() != null && Info.GetDocumentType().Equals(SignatureInfo.SIGNED_DOCUMENT_TYPE_PKCS7))
                        {
                            VerifySignatureRequest.WriteStartElement("SignatureObject");
                            VerifySignatureRequest.WriteStartElement("Base64Signature");
                            VerifySignatureRequest.WriteAttributeString("Type", "PKCS7");
                            VerifySignatureRequest.WriteString(Convert.ToBase64String(Info.GetSignature()));
                            VerifySignatureRequest.WriteEndElement();
                            VerifySignatureRequest.WriteEndElement();
                            if (Info.GetContentHash() != null)
                            {
                                VerifySignatureRequest.WriteStartElement("InputDocuments");
                                VerifySignatureRequest.WriteStartElement("DocumentHash");
                                VerifySignatureRequest.WriteAttributeString("ID", Info.GetSignatureId());
                                VerifySignatureRequest.WriteStartElement("ns3", "DigestMethod", null);
                                VerifySignatureRequest.WriteAttributeString("Algorithm", Info.GetContentHashAlgorithm());
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteStartElement("ns3", "DigestValue", null);
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(Info.GetContentHash()));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                            }
                            else if (this.m_byteContent != null)
                            {
                                // The detached content goes in a Document element with MimeType
                                // fixed to "PKCS7".
                                VerifySignatureRequest.WriteStartElement("InputDocuments");
                                VerifySignatureRequest.WriteStartElement("Document");
                                VerifySignatureRequest.WriteStartElement("Base64Data");
                                VerifySignatureRequest.WriteAttributeString("MimeType", "PKCS7");
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(this.m_byteContent));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                            }
                        }
                        // PDF and MS Office documents without a content hash are
                        // sent in an InputDocuments element containing a Document
                        // element with the Base64Data of the signed document and
                        // the document type as MimeType
                        else if (Info.GetDocumentType() != null &&  Info.GetDocumentType().Equals(SignatureInfo.SIGNED_DOCUMENT_TYPE_PDF) )
                        {
                            // With a content hash, GetSignature is sent as the signature plus a
                            // DocumentHash; without one, the same bytes are sent as the whole PDF
                            // document.
                            if(Info.GetContentHash() != null)
                            {
                                VerifySignatureRequest.WriteStartElement("SignatureObject");
                                VerifySignatureRequest.WriteStartElement("Base64Signature");
                                VerifySignatureRequest.WriteAttributeString("Type", "PDF");
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(Info.GetSignature()));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteStartElement("InputDocuments");
                                VerifySignatureRequest.WriteStartElement("DocumentHash");
                                VerifySignatureRequest.WriteAttributeString("ID", Info.GetSignatureId());
                                VerifySignatureRequest.WriteStartElement("ns3", "DigestMethod", null);
                                VerifySignatureRequest.WriteAttributeString("Algorithm", Info.GetContentHashAlgorithm());
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteStartElement("ns3", "DigestValue", null);
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(Info.GetContentHash()));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                            }
                            else
                            {
                                VerifySignatureRequest.WriteStartElement("InputDocuments");
                                VerifySignatureRequest.WriteStartElement("Document");
                                VerifySignatureRequest.WriteStartElement("Base64Data");
                                // The MimeType is the document type string itself, not a MIME type
                                // derived from it.
                                VerifySignatureRequest.WriteAttributeString("MimeType", Info.GetDocumentType());
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(Info.GetSignature()));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                            }
                        }
                        else if (Info.GetDocumentType() != null && Info.GetDocumentType().Equals(SignatureInfo.SIGNED_DOCUMENT_TYPE_MS_OFFICE))
                        {
                            // With SendOfficeSignaturesOnly, only the signature lines returned by
                            // OfficeUtil are sent. Otherwise the whole Office file goes as one
                            // Base64Data document.
                            if(this.m_bSendOfficeSignaturesOnly)
                            {
                                List<SignatureLineContent> _signatures = OfficeUtil.GetVerifiedOfficeSignatures(Info.GetSignature());
                                // If the returned list is null or empty,
                                // WriteSignatureObjectForOffice writes nothing, and the request
                                // ends with no signature element at all.
                                this.WriteSignatureObjectForOffice(VerifySignatureRequest, _signatures, Info);
                            }
                            else
                            {
                                VerifySignatureRequest.WriteStartElement("InputDocuments");
                                VerifySignatureRequest.WriteStartElement("Document");
                                VerifySignatureRequest.WriteStartElement("Base64Data");
                                VerifySignatureRequest.WriteAttributeString("MimeType", Info.GetDocumentType());
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(Info.GetSignature()));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                            }
                            
                        }
                        else
                        {
                            // Any other binary type is sent as a SignatureObject whose Type is the
                            // raw document type. The hash and content fallbacks then work as in
                            // the PKCS7 branch, except that the content's MimeType is the document
                            // type.
                            VerifySignatureRequest.WriteStartElement("SignatureObject");
                            VerifySignatureRequest.WriteStartElement("Base64Signature");
                            VerifySignatureRequest.WriteAttributeString("Type", Info.GetDocumentType());
                            VerifySignatureRequest.WriteString(Convert.ToBase64String(Info.GetSignature()));
                            VerifySignatureRequest.WriteEndElement();
                            VerifySignatureRequest.WriteEndElement();
                            if (Info.GetContentHash() != null)
                            {
                                VerifySignatureRequest.WriteStartElement("InputDocuments");
                                VerifySignatureRequest.WriteStartElement("DocumentHash");
                                VerifySignatureRequest.WriteAttributeString("ID", Info.GetSignatureId());
                                VerifySignatureRequest.WriteStartElement("ns3", "DigestMethod", null);
                                VerifySignatureRequest.WriteAttributeString("Algorithm", Info.GetContentHashAlgorithm());
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteStartElement("ns3", "DigestValue", null);
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(Info.GetContentHash()));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                            }
                            else if (this.m_byteContent != null)
                            {
                                VerifySignatureRequest.WriteStartElement("InputDocuments");
                                VerifySignatureRequest.WriteStartElement("Document");
                                VerifySignatureRequest.WriteStartElement("Base64Data");
                                VerifySignatureRequest.WriteAttributeString("MimeType", Info.GetDocumentType());
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(this.m_byteContent));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                            }
                        }
                    }
                    // XML signatures are sent as a Base64Signature, or as an input
                    // document when the root element is not a Signature element.
                    else if (Info.GetXmlSignature() != null)
                    {
                        // With a content hash, the XML signature text is sent as-is with no
                        // parsing. The bytes are taken as UTF-8 here, as in the branches below.
                        if (Info.GetContentHash() != null)
                        {
                                VerifySignatureRequest.WriteStartElement("SignatureObject");
                                VerifySignatureRequest.WriteStartElement("Base64Signature");
                                VerifySignatureRequest.WriteAttributeString("Type", Info.GetDocumentType());
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(Encoding.UTF8.GetBytes(Info.GetXmlSignature())));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteStartElement("InputDocuments");
                                VerifySignatureRequest.WriteStartElement("DocumentHash");
                                VerifySignatureRequest.WriteAttributeString("ID", Info.GetSignatureId());
                                VerifySignatureRequest.WriteStartElement("ns3", "DigestMethod", null);
                                VerifySignatureRequest.WriteAttributeString("Algorithm", Info.GetContentHashAlgorithm());
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteStartElement("ns3", "DigestValue", null);
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(Info.GetContentHash()));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                        }
                        else
                        {
                            // Without a hash, the text is parsed only to read its root element.
                            // Malformed XML throws an XmlException out of GenerateDSS.
                            XmlDocument objSignatureInfo = new XmlDocument();
                            objSignatureInfo.LoadXml(Info.GetXmlSignature());
                            // LocalName ignores prefix and namespace, so a root written as
                            // <ds:Signature> or as <Signature> both give "Signature"; the
                            // comparison is case-sensitive.
                            String root = objSignatureInfo.DocumentElement.LocalName;
                            // A root other than Signature means the signature is inside a larger
                            // document, so the whole document is sent for the server to locate it.
                            if (!root.Equals("Signature"))
                            {
                                VerifySignatureRequest.WriteStartElement("InputDocuments");
                                VerifySignatureRequest.WriteStartElement("Document");
                                VerifySignatureRequest.WriteStartElement("Base64Data");
                                VerifySignatureRequest.WriteAttributeString("MimeType", Info.GetDocumentType());
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(Encoding.UTF8.GetBytes(Info.GetXmlSignature())));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                            }
                            else
                            {
                                VerifySignatureRequest.WriteStartElement("SignatureObject");
                                VerifySignatureRequest.WriteStartElement("Base64Signature");
                                VerifySignatureRequest.WriteAttributeString("Type", Info.GetDocumentType());
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(Encoding.UTF8.GetBytes(Info.GetXmlSignature())));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                            }
                        }
                    }
                }
                else
                {
                    // If Signatures contains more than one detached signature then the Client 
                    // constructs an InputDocuments element containing a DocumentHash element for each of 
                    // the detached signatures and a SignatureObject element of type Other containing a 
                    // Signatures element which in turn contains a Signature element with a Base64Signature 
                    // child element for each signature.

                    // Multiple MS Office documents in one request cause an exception
                    this.WriteInputDocuments(VerifySignatureRequest);
                    // InputDocuments is written before SignatureObject in this branch. Both
                    // helpers pair their entries by GetSignatureId and skip any entry without a
                    // content hash.
                    this.WriteSignatureObject(VerifySignatureRequest);
                }
            }
            // Closes VerifyRequest.
            VerifySignatureRequest.WriteEndElement();
            // The writer may hold text back until it is flushed, so Flush and Close must come
            // before strRequest is read.
            VerifySignatureRequest.Flush();
            VerifySignatureRequest.Close();
            return strRequest.ToString();
        }

        /// <summary>
        /// Writes one DocumentHash per entry that has a content hash, with its signature id, digest
        /// algorithm and Base64 digest. Entries without a hash are skipped, so the element can end
        /// up empty.
        /// </summary>
        private void WriteInputDocuments(XmlWriter VerifySignatureRequest)
        {
            // The guard matches the caller's multi-signature branch; with one entry or none, this
            // method writes nothing.
            if (this.m_lstSignatureInfo != null && this.m_lstSignatureInfo.Count > 1)
            {
                VerifySignatureRequest.WriteStartElement("InputDocuments");
                for (int i = 0; i < this.m_lstSignatureInfo.Count; i++)
                {
                    SignatureInfo objSignatureInfo = (SignatureInfo)this.m_lstSignatureInfo[i];
                    if (objSignatureInfo.GetContentHash() != null)
                    {
                        VerifySignatureRequest.WriteStartElement("DocumentHash");
                        VerifySignatureRequest.WriteAttributeString("ID", objSignatureInfo.GetSignatureId());
                        VerifySignatureRequest.WriteStartElement("ns3", "DigestMethod", null);
                        VerifySignatureRequest.WriteAttributeString("Algorithm", objSignatureInfo.GetContentHashAlgorithm());
                        VerifySignatureRequest.WriteEndElement();
                        VerifySignatureRequest.WriteStartElement("ns3", "DigestValue", null);
                        VerifySignatureRequest.WriteString(Convert.ToBase64String(objSignatureInfo.GetContentHash()));
                        VerifySignatureRequest.WriteEndElement();
                        VerifySignatureRequest.WriteEndElement();
                    }
                }
                VerifySignatureRequest.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a SignatureObject/Other/ns6:Signatures wrapper with one ns6:Signature per entry
        /// that has a content hash. Each Id equals the DocumentHash ID written by
        /// WriteInputDocuments for that entry.
        /// </summary>
        private void WriteSignatureObject(XmlWriter VerifySignatureRequest)
        {
            if (this.m_lstSignatureInfo != null && this.m_lstSignatureInfo.Count > 1)
            {
                VerifySignatureRequest.WriteStartElement("SignatureObject");
                VerifySignatureRequest.WriteStartElement("Other");
                VerifySignatureRequest.WriteStartElement("ns6", "Signatures", null);
                for (int i = 0; i < this.m_lstSignatureInfo.Count; i++)
                {
                    SignatureInfo objSignatureInfo = (SignatureInfo)this.m_lstSignatureInfo[i];
                    // The Office check runs inside the loop. Entries before the Office one are
                    // already written to the writer when the exception leaves GenerateDSS.
                    if (objSignatureInfo.GetDocumentType() != null && objSignatureInfo.GetDocumentType().Equals(SignatureInfo.SIGNED_DOCUMENT_TYPE_MS_OFFICE))
                    {
                        throw new System.Exception("Multiple MS Office documents can't be verified in a single request");
                    }
                    // Binary signatures need both signature bytes and a content hash. An entry
                    // lacking either is left out with no error.
                    if (objSignatureInfo.GetSignature() != null && objSignatureInfo.GetContentHash() != null)
                    {
                        // Only PKCS7 gets the literal Type "PKCS7". The PDF branch and the final
                        // branch write the same markup, with the raw document type as Type.
                        if (objSignatureInfo.GetDocumentType() != null && objSignatureInfo.GetDocumentType().Equals(SignatureInfo.SIGNED_DOCUMENT_TYPE_PKCS7))
                        {
                            VerifySignatureRequest.WriteStartElement("ns6", "Signature", null);
                            VerifySignatureRequest.WriteAttributeString("Id", objSignatureInfo.GetSignatureId());
                            VerifySignatureRequest.WriteStartElement("Base64Signature");
                            VerifySignatureRequest.WriteAttributeString("Type", "PKCS7");
                            VerifySignatureRequest.WriteString(Convert.ToBase64String(objSignatureInfo.GetSignature()));
                            VerifySignatureRequest.WriteEndElement();
                            VerifySignatureRequest.WriteEndElement();
                        }
                        else if (objSignatureInfo.GetDocumentType() != null && objSignatureInfo.GetDocumentType().Equals(SignatureInfo.SIGNED_DOCUMENT_TYPE_PDF))
                        {
                            VerifySignatureRequest.WriteStartElement("ns6", "Signature", null);
                            VerifySignatureRequest.WriteAttributeString("Id", objSignatureInfo.GetSignatureId());
                            VerifySignatureRequest.WriteStartElement("Base64Signature");
                            VerifySignatureRequest.WriteAttributeString("Type", objSignatureInfo.GetDocumentType());
                            VerifySignatureRequest.WriteString(Convert.ToBase64String(objSignatureInfo.GetSignature()));
                            VerifySignatureRequest.WriteEndElement();
                            VerifySignatureRequest.WriteEndElement();
                        }
                        else
                        {
                            
                                VerifySignatureRequest.WriteStartElement("ns6", "Signature", null);
                                VerifySignatureRequest.WriteAttributeString("Id", objSignatureInfo.GetSignatureId());
                                VerifySignatureRequest.WriteStartElement("Base64Signature");
                                VerifySignatureRequest.WriteAttributeString("Type", objSignatureInfo.GetDocumentType());
                                VerifySignatureRequest.WriteString(Convert.ToBase64String(objSignatureInfo.GetSignature()));
                                VerifySignatureRequest.WriteEndElement();
                                VerifySignatureRequest.WriteEndElement();
                        }
                    }
                    else if (objSignatureInfo.GetXmlSignature() != null && objSignatureInfo.GetContentHash() != null)
                    {
                        VerifySignatureRequest.WriteStartElement("ns6", "Signature", null);
                        VerifySignatureRequest.WriteAttributeString("Id", objSignatureInfo.GetSignatureId());
                        VerifySignatureRequest.WriteStartElement("Base64Signature");
                        VerifySignatureRequest.WriteAttributeString("Type", objSignatureInfo.GetDocumentType());
                        VerifySignatureRequest.WriteString(Convert.ToBase64String(Encoding.UTF8.GetBytes(objSignatureInfo.GetXmlSignature())));
                        VerifySignatureRequest.WriteEndElement();
                        VerifySignatureRequest.WriteEndElement();
                    }
                }
                // Closes ns6:Signatures, Other and SignatureObject, in that order.
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
            }
        }

        /// <summary>
        /// One ns6:Signature per extracted Office signature line, with the line's SetupID as Id and
        /// its signature XML as UTF-8 bytes. All entries use the type of the enclosing document.
        /// </summary>
        private void WriteSignatureObjectForOffice(XmlWriter VerifySignatureRequest, List<SignatureLineContent> a_listOfficeSigs, SignatureInfo Info)
        {

            // A null or empty list writes nothing. Otherwise the wrapper matches
            // WriteSignatureObject, so the server sees the Office lines as a multi-signature
            // request.
            if (a_listOfficeSigs != null && a_listOfficeSigs.Count > 0)
            {
                VerifySignatureRequest.WriteStartElement("SignatureObject");
                VerifySignatureRequest.WriteStartElement("Other");
                VerifySignatureRequest.WriteStartElement("ns6", "Signatures", null);
                foreach (SignatureLineContent _signature in a_listOfficeSigs)
                {
                    String setupId = _signature.SetupID;
                    String xmlsignature = _signature.SignatureXml;
                    // Each line's signature XML is sent as Base64 of its UTF-8 bytes; no document
                    // hash is attached to these entries.
                    Byte[] _signatureBytes = System.Text.Encoding.UTF8.GetBytes(xmlsignature);

                    VerifySignatureRequest.WriteStartElement("ns6", "Signature", null);
                    VerifySignatureRequest.WriteAttributeString("Id", setupId);
                    VerifySignatureRequest.WriteStartElement("Base64Signature");
                    VerifySignatureRequest.WriteAttributeString("Type", Info.GetDocumentType());
                    VerifySignatureRequest.WriteString(Convert.ToBase64String(_signatureBytes));
                    VerifySignatureRequest.WriteEndElement();
                    VerifySignatureRequest.WriteEndElement();
                }
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
            }
        }
        /// <summary>
        /// Builds the XML-mode VerifyRequest in this order: TimeInstant, OriginatorInfo,
        /// QualityLevelRequest, Version, top-level RespondWith items, optional historical time,
        /// then Request/SV with optional content and the Signatures list.
        /// </summary>
        private String Generate()

        {
            StringBuilder strRequest = new StringBuilder();
            try
            {
                XmlWriterSettings oSettings = new XmlWriterSettings();
                oSettings.Encoding = System.Text.Encoding.UTF8;
                XmlWriter VerifySignatureRequest = System.Xml.XmlWriter.Create(strRequest, oSettings);
                VerifySignatureRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
                // This mode has a different root namespace from the DSS form, and its transaction
                // id is sent as a TransactionID attribute.
                VerifySignatureRequest.WriteStartElement("VerifyRequest", "http://www.dnv.com/ict/va/xdsss/");
                VerifySignatureRequest.WriteAttributeString("TransactionID", this.m_strTransactionId);
                VerifySignatureRequest.WriteStartElement("TimeInstant", null);
                // m_calTimeInstant is formatted like the other times, e.g. "...T09:30:00+01:00".
                VerifySignatureRequest.WriteString(this.m_calTimeInstant.ToString("yyyy-MM-ddTHH:mm:sszzz"));
                VerifySignatureRequest.WriteEndElement();
                this.WriteOriginatorInfo(VerifySignatureRequest);
                this.WriteQualityLevelRequest(VerifySignatureRequest);
                this.WriteVersion(VerifySignatureRequest);
                this.WriteHighLevelRespondWithList(VerifySignatureRequest);
                this.WriteHighLevelHistoricalValidation(VerifySignatureRequest);
                VerifySignatureRequest.WriteStartElement("Request", null);
                VerifySignatureRequest.WriteStartElement("SV", null);
                // ContentInfo is written only when SetContent was given non-null bytes. It applies
                // to the whole request, not to one signature.
                if (this.m_byteContent != null)
                {
                    VerifySignatureRequest.WriteStartElement("ContentInfo", null);
                    VerifySignatureRequest.WriteStartElement("Content", null);
                    VerifySignatureRequest.WriteStartElement("Base64Value", null);
                    VerifySignatureRequest.WriteString(System.Convert.ToBase64String(this.m_byteContent));
                    VerifySignatureRequest.WriteEndElement();
                    VerifySignatureRequest.WriteEndElement();
                    VerifySignatureRequest.WriteEndElement();
                }
                VerifySignatureRequest.WriteStartElement("Signatures", null);
                // The Signatures element is always written, and stays empty when no SignatureInfo
                // was added.
                if (this.m_lstSignatureInfo.Count != 0)
                {
                    this.WriteSignaturesInfo(VerifySignatureRequest);
                }
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.Flush();
                VerifySignatureRequest.Close();
            }
            catch (System.Exception ex)
            {
                // Any failure while writing is rethrown as a new Exception with the original as
                // its inner exception.
                throw new System.Exception("Unable to create signing request soap envelope", ex);
            }
            return strRequest.ToString();
        }

        /// <summary>
        /// RespondAddress is optional; OriginatorID is always written, even when the originator id
        /// is null.
        /// </summary>
        private void WriteOriginatorInfo(XmlWriter VerifySignatureRequest)
        {
            VerifySignatureRequest.WriteStartElement("OriginatorInfo", null);
            VerifySignatureRequest.WriteStartElement("OriginatorID", null);
            VerifySignatureRequest.WriteString(this.m_strOriginatorId);
            VerifySignatureRequest.WriteEndElement();
            if (this.m_strRespondAddress != null)
            {
                VerifySignatureRequest.WriteStartElement("RespondAddress", null);
                VerifySignatureRequest.WriteString(this.m_strRespondAddress);
                VerifySignatureRequest.WriteEndElement();
            }
            VerifySignatureRequest.WriteEndElement();
        }
        private void WriteVersion(XmlWriter VerifySignatureRequest)
        {
            // Sends the stored m_strVersion inside a Version element.
            VerifySignatureRequest.WriteStartElement("Version", null);
            VerifySignatureRequest.WriteString(this.m_strVersion);
            VerifySignatureRequest.WriteEndElement();
        }
        private void WriteHighLevelRespondWithList(XmlWriter VerifySignatureRequest)
        {
            // Unlike GenerateDSS, unknown codes are not skipped here: they produce an empty
            // RespondWith element.
            if (this.m_lstRespondWithItems != null && this.m_lstRespondWithItems.Count > 0)
            {
                for (int i = 0; i < this.m_lstRespondWithItems.Count; i++)
                {
                    VerifySignatureRequest.WriteStartElement("RespondWith", null);
                    VerifySignatureRequest.WriteString(GetStringFromRespondWithEnum((String)this.m_lstRespondWithItems[i]));
                    VerifySignatureRequest.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// QualityLevelRequest is always written, even when empty. Each child joins two levels with
        /// a comma, e.g. certificate level "3" with assurance "1" gives "3,1".
        /// </summary>
        private void WriteQualityLevelRequest(XmlWriter VerifySignatureRequest)
        {
            VerifySignatureRequest.WriteStartElement("QualityLevelRequest", null);

            if (this.m_strCertificateQualityLevel != null)
            {
                VerifySignatureRequest.WriteStartElement("CertificateQualityLevel", null);
                // The independent assurance level is sent only together with a certificate level;
                // on its own it is dropped.
                if (this.m_strIndependentAssuranceLevel != null)
                {
                    VerifySignatureRequest.WriteString(this.m_strCertificateQualityLevel + "," + this.m_strIndependentAssuranceLevel);
                }
                else
                {
                    VerifySignatureRequest.WriteString(this.m_strCertificateQualityLevel);
                }
                VerifySignatureRequest.WriteEndElement();
            }
            if (this.m_strPublicKeyAlgoQualityLevel != null)
            {
                VerifySignatureRequest.WriteStartElement("SignatureQualityLevel", null);
                // The hash level is sent only together with a public-key level, placed after it; a
                // hash level alone is dropped.
                if (this.m_strHashAlgoQualityLevel != null)
                {
                    VerifySignatureRequest.WriteString(this.m_strPublicKeyAlgoQualityLevel + "," + this.m_strHashAlgoQualityLevel);
                }
                else
                {
                    VerifySignatureRequest.WriteString(this.m_strPublicKeyAlgoQualityLevel);
                }
                VerifySignatureRequest.WriteEndElement();
            }
            VerifySignatureRequest.WriteEndElement();
        }

        private void WriteHighLevelHistoricalValidation(XmlWriter VerifySignatureRequest)
        {

            // Uses the same unset test as GenerateDSS, so both XML forms send a historical time
            // under the same condition.
            if (this.m_calHistoricalValidation != temp && this.m_calHistoricalValidation != DateTime.MinValue)
            {
                VerifySignatureRequest.WriteStartElement("HistoricalValidationTimeInstant", null);
                VerifySignatureRequest.WriteString(this.m_calHistoricalValidation.ToString("yyyy-MM-ddTHH:mm:sszzz"));
                VerifySignatureRequest.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one SignatureInfo element per entry, in list order. Each carries the id, the
        /// mapped document type and format, the signature, the signer certificate, the global
        /// respond-with items and an optional content hash.
        /// </summary>
        private void WriteSignaturesInfo(XmlWriter VerifySignatureRequest)
        {
            // An empty list is rejected with an exception.
            if (this.m_lstSignatureInfo.Count == 0)
            {
                throw new System.Exception("SignatureInfo is mandatory element, you must add it");
            }
            for (int i = 0; i < this.m_lstSignatureInfo.Count; i++)
            {
                SignatureInfo objSignatureInfo = (SignatureInfo)this.m_lstSignatureInfo[i];
                VerifySignatureRequest.WriteStartElement("SignatureInfo", null);
                VerifySignatureRequest.WriteStartElement("Id", null);
                VerifySignatureRequest.WriteString(objSignatureInfo.GetSignatureId());
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteStartElement("SignedDocumentType", null);
                // Types the map does not list, such as MS Office or XAdES, are written as an empty
                // SignedDocumentType.
                VerifySignatureRequest.WriteString(GetStringFromSignedDocumentType(objSignatureInfo.GetDocumentType()));
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteStartElement("MultiSignatureFormat", null);
                VerifySignatureRequest.WriteString(GetStringFromMultiSignatureFormat(objSignatureInfo.GetSignatureFormat()));
                VerifySignatureRequest.WriteEndElement();
                VerifySignatureRequest.WriteStartElement("Signature", null);

                // Binary signature bytes take priority. XML text is used only when there are no
                // bytes and the text is non-empty; with neither, Signature is empty.
                if (objSignatureInfo.GetSignature() != null)
                {
                    VerifySignatureRequest.WriteStartElement("Base64Value", null);
                    // Binary signatures go through Util.Util.Encode, while the content hash below
                    // uses Convert.ToBase64String.
                    VerifySignatureRequest.WriteString(Util.Util.Encode(objSignatureInfo.GetSignature()));
                    VerifySignatureRequest.WriteEndElement();
                }
                else if (objSignatureInfo.GetXmlSignature() != null && objSignatureInfo.GetXmlSignature().Length > 0)
                {
                    VerifySignatureRequest.WriteStartElement("XML", null);
                    // The XML signature is written as element text, so the writer escapes its
                    // markup rather than embedding it as child elements.
                    VerifySignatureRequest.WriteString(objSignatureInfo.GetXmlSignature());
                    VerifySignatureRequest.WriteEndElement();
                }
                VerifySignatureRequest.WriteEndElement();

                VerifySignatureRequest.WriteStartElement("SignerInfo", null);
                // The Certificate element is written only for a non-null, non-empty certificate;
                // SignerInfo itself is always written.
                if (objSignatureInfo.GetCertificate() != null && objSignatureInfo.GetCertificate().Length > 0)
                {
                    VerifySignatureRequest.WriteStartElement("Certificate", null);
                    VerifySignatureRequest.WriteStartElement("X509Certificate", null);
                    VerifySignatureRequest.WriteString(System.Convert.ToString(objSignatureInfo.GetCertificate()));
                    VerifySignatureRequest.WriteEndElement();
                    VerifySignatureRequest.WriteEndElement();
                }
                VerifySignatureRequest.WriteEndElement();
                // The same respond-with list is repeated inside every SignatureInfo, on top of the
                // top-level copy written by WriteHighLevelRespondWithList.
                if (this.m_lstRespondWithItems != null && this.m_lstRespondWithItems.Count > 0)
                {
                    for (int j = 0; j < this.m_lstRespondWithItems.Count; j++)
                    {
                        VerifySignatureRequest.WriteStartElement("RespondWith", null);
                        VerifySignatureRequest.WriteString(GetStringFromRespondWithEnum((string)this.m_lstRespondWithItems[j]));
                        VerifySignatureRequest.WriteEndElement();
                    }
                }
                // ContentHash carries the algorithm name as given and the digest as Base64.
                if (objSignatureInfo.GetContentHash() != null && objSignatureInfo.GetContentHash() != null)
                {
                    VerifySignatureRequest.WriteStartElement("ContentHash", null);
                    VerifySignatureRequest.WriteStartElement("HashAlgorithm", null);
                    VerifySignatureRequest.WriteString(objSignatureInfo.GetContentHashAlgorithm());
                    VerifySignatureRequest.WriteEndElement();
                    VerifySignatureRequest.WriteStartElement("HashInfo", null);
                    VerifySignatureRequest.WriteString(System.Convert.ToBase64String(objSignatureInfo.GetContentHash()));
                    VerifySignatureRequest.WriteEndElement();
                    VerifySignatureRequest.WriteEndElement();
                }
                VerifySignatureRequest.WriteEndElement();
            }
        }

        /// <summary>
        /// Maps a format code to the wire text. A, B and C pass through, OTHER becomes "Other", and
        /// any other value, including null, becomes "".
        /// </summary>
        String GetStringFromMultiSignatureFormat(String value)
        {
            switch (value)
            {
                case "A":
                    return "A";
                case "B":
                    return "B";
                case "C":
                    return "C";
                case "OTHER":
                    return "Other";
                default:
                    return "";

            }
        }

        /// <summary>
        /// Maps a document type code to the wire text. Only S_MIME changes, to "SMIME"; unlisted
        /// values and null give "".
        /// </summary>
        String GetStringFromSignedDocumentType(String value)
        {
            switch (value)
            {
                case "CMS":
                    return "CMS";
                case "Other":
                    return "Other";
                case "PDF":
                    return "PDF";
                case "PKCS7":
                    return "PKCS7";
                case "S_MIME":
                    return "SMIME";
                case "XML":
                    return "XML";
                default:
                    return "";
            };
        }

        /// <summary>
        /// Maps an upper-case respond-with code to its wire name, e.g. "X_509_CRL" to "X509CRL" and
        /// "CRL_URL" to "CRLUrl". Any other value, including null, gives "". GenerateDSS skips an
        /// empty result, but the Generate path still writes it.
        /// </summary>
        String GetStringFromRespondWithEnum(String value)
        {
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
        #region "Http Request Methods"
        /// <summary>
        /// Builds the multipart HTTP form: the request options become headers on the composer, then
        /// each SignatureInfo becomes a part named "Part n" with its own Content-Type, Content-ID
        /// and hash headers.
        /// </summary>
        protected override HttpMultipartComposer GenerateHTTP(HttpMultipartComposer a_objHttpMultipartComposer)
        {
            // Hashtable.Add throws on a duplicate key, so each header may be added only once; for
            // example, a respond-with item listed twice makes the second Add throw.
            System.Collections.Hashtable httpHeaders = new System.Collections.Hashtable();
            if (m_strOriginatorId != null)
            {
                httpHeaders.Add(HttpMessageConstants.ORIGINATOR_ID, this.m_strOriginatorId);
            }
            if (m_strTransactionId != null)
            {
                httpHeaders.Add(HttpMessageConstants.REQUEST_ID, this.m_strTransactionId);
            }
            if (m_strProfileId != null)
            {
                httpHeaders.Add(HttpMessageConstants.VERIFICATION_PROFILE, this.m_strProfileId);
            }
            // Unlike the XML forms, this check compares only against DateTime.MinValue.
            if(this.m_calHistoricalValidation != DateTime.MinValue)
            {
                httpHeaders.Add(HttpMessageConstants.USE_VERIFICATION_TIME, this.m_calHistoricalValidation.ToString("yyyy-MM-ddTHH:mm:sszzz"));
            }
            if (this.m_bIsReturnSigningTimeInfo)
            {
                httpHeaders.Add(HttpMessageConstants.RETURN_SIGNING_TIME_INFO,"TRUE");
            }
            if (this.m_bIsReturnVerificationTimeInfo)
            {
                httpHeaders.Add(HttpMessageConstants.RETURN_VERIFICATION_TIME_INFO, "TRUE");
            }
            // As in GenerateDSS, the timestamp option wins over an updated-signature form.
            if (this.m_isReturnTimeStampSignature)
            {
                httpHeaders.Add(HttpMessageConstants.RETURN_TIMESTAMPED_SIGNATURE, "TRUE");
            }
            else if (this.m_strReturnUpdatedSignature != null)
            {
                httpHeaders.Add(HttpMessageConstants.RETURN_UPDATED_SIGNATURE, this.m_strReturnUpdatedSignature);
            }
            // Only the respond-with items checked below become headers; any other item is ignored
            // here. RESPOND_WITH_SUBJECT is what drives the signer-identity header, whatever
            // m_bIsReturnSignerIdentity holds.
            for (int i = 0; i < this.m_lstRespondWithItems.Count; i++)
            {
                if(this.m_lstRespondWithItems[i].Equals(VerificationRequest.RESPOND_WITH_SUBJECT))
                {
                    httpHeaders.Add(HttpMessageConstants.RETURN_SIGNER_IDENTITY, "TRUE");
                }
                else if(this.m_lstRespondWithItems[i].Equals(VerificationRequest.RESPOND_WITH_VALID_FROM))
                {
                    httpHeaders.Add(HttpMessageConstants.RETURN_VALID_FROM, "TRUE");
                }
                else if (this.m_lstRespondWithItems[i].Equals(VerificationRequest.RESPOND_WITH_VALID_TO))
                {
                    httpHeaders.Add(HttpMessageConstants.RETURN_VALID_TO, "TRUE");
                }
                else if (this.m_lstRespondWithItems[i].Equals(VerificationRequest.RESPOND_WITH_CERTIFICATE_SERIAL_NUMBER))
                {
                    httpHeaders.Add(HttpMessageConstants.RETURN_SERIAL_NUMBER, "TRUE");
                }
                else if (this.m_lstRespondWithItems[i].Equals(VerificationRequest.RESPOND_WITH_CRL_NUMBER))
                {
                    httpHeaders.Add(HttpMessageConstants.RETURN_CRL_NUMBER, "TRUE");
                }
                else if (this.m_lstRespondWithItems[i].Equals(VerificationRequest.RESPOND_WITH_ISSUER_NAME))
                {
                    httpHeaders.Add(HttpMessageConstants.RETURN_ISSUER_NAME, "TRUE");
                }
                else if (this.m_lstRespondWithItems[i].Equals(VerificationRequest.RESPOND_WITH_TSA_TIME))
                {
                    httpHeaders.Add(HttpMessageConstants.RETURN_TSA_TIME, "TRUE");
                }
                else if (this.m_lstRespondWithItems[i].Equals(VerificationRequest.RESPOND_WITH_TSA_NAME))
                {
                    httpHeaders.Add(HttpMessageConstants.RETURN_TSA_NAME, "TRUE");
                }
                else if (this.m_lstRespondWithItems[i].Equals(VerificationRequest.RESPOND_WITH_TSA_HASH_ALGORITHM))
                {
                    httpHeaders.Add(HttpMessageConstants.RETURN_TSA_HASH_ALGORITHM, "TRUE");
                }
                else if (this.m_lstRespondWithItems[i].Equals(VerificationRequest.RESPOND_WITH_SIGNATURE_TYPE))
                {
                    httpHeaders.Add(HttpMessageConstants.RETURN_SIGNATURE_TYPE, "TRUE");
                }
            }
            // Headers are set before any part is added.
            a_objHttpMultipartComposer.SetHeaders(httpHeaders);
            
            if (this.m_lstSignatureInfo != null && this.m_lstSignatureInfo.Count > 0)
            {
                // This first assignment is replaced on the first pass of the loop.
                SignatureInfo Info = (SignatureInfo)this.m_lstSignatureInfo[0];
                for (int i = 0; i < this.m_lstSignatureInfo.Count; i++)
                {
                    Info = (SignatureInfo)this.m_lstSignatureInfo[i];
                    System.Collections.Hashtable PartHeaders = new System.Collections.Hashtable();
                    // A PKCS7 entry gets "signature/PKCS7"; every other entry gets "signature/"
                    // followed by its raw document type.
                    if (Info.GetDocumentType() != null && Info.GetDocumentType().Equals(SignatureInfo.SIGNED_DOCUMENT_TYPE_PKCS7))
                    {
                        PartHeaders.Add("Content-Type", "signature/PKCS7");
                    }
                    else
                    {
                        PartHeaders.Add("Content-Type", "signature/" + Info.GetDocumentType());
                    }
                    if (Info.GetSignatureId() != null)
                    {
                        PartHeaders.Add("Content-ID", Info.GetSignatureId());
                    }
                    // Content-Hash-Algorithm is added only together with a hash; an algorithm
                    // given without a hash is not sent.
                    if (Info.IsSetContentHash())
                    {
                        PartHeaders.Add("Content-Hash", Convert.ToBase64String(Info.GetContentHash()));
                        if (Info.GetContentHashAlgorithm() != null)
                        {
                            PartHeaders.Add("Content-Hash-Algorithm", Info.GetContentHashAlgorithm());
                        }
                    }
                    // GetDocumentType is called here without a null check, so every entry needs a
                    // document type in this path.
                    if (Info.GetDocumentType().Equals(SignatureInfo.SIGNED_DOCUMENT_TYPE_XML))
                    {
                        // XML entries send their text as UTF-8 bytes; XAdES entries send
                        // GetSignature bytes instead.
                        a_objHttpMultipartComposer.SetParameter("Part " + (i+1), PartHeaders, Encoding.UTF8.GetBytes(Info.GetXmlSignature()));
                    }
                    else if(Info.GetDocumentType().Equals(SignatureInfo.SIGNED_DOCUMENT_TYPE_XAdES))
                    {
                        a_objHttpMultipartComposer.SetParameter("Part " + (i + 1), PartHeaders, Info.GetSignature());
                    }
                    else if (Info.GetDocumentType().Equals(SignatureInfo.SIGNED_DOCUMENT_TYPE_MS_OFFICE))
                    {
                        // In Office-only mode the extracted lines replace this entry's part, and
                        // the PartHeaders built above, including any Content-Hash, are not used
                        // for them.
                        if (this.m_bSendOfficeSignaturesOnly)
                        {
                            SetOfficeSignaturesInHttpRequest(a_objHttpMultipartComposer, Info);
                        }
                        else
                        {
                            a_objHttpMultipartComposer.SetParameter("Part " + (i + 1), PartHeaders, Info.GetSignature());
                        }

                    }
                    else
                    {
                        a_objHttpMultipartComposer.SetParameter("Part " + (i + 1), PartHeaders, Info.GetSignature());
                    }
                }
            }

            return a_objHttpMultipartComposer;
        }

        /// <summary>
        /// Adds one part per Office signature line returned by OfficeUtil. Each part has the
        /// document's signature type as Content-Type, the line's SetupID as Content-ID and its
        /// signature XML as UTF-8 bytes.
        /// </summary>
        private void SetOfficeSignaturesInHttpRequest(HttpMultipartComposer a_objHttpMultipartComposer, SignatureInfo a_objSigInfo)
        {
            List<SignatureLineContent> _signatures = OfficeUtil.GetVerifiedOfficeSignatures(a_objSigInfo.GetSignature());
            // Part names count Office lines from "Part 1" upward on their own counter, independent
            // of the entry index in GenerateHTTP.
            int _iPartNumber = 0;
            foreach (SignatureLineContent _signature in _signatures)
            {
                String setupId = _signature.SetupID;
                String xmlsignature = _signature.SignatureXml;
                System.Collections.Hashtable _part = new System.Collections.Hashtable();
                _part.Add("Content-Type", "signature/" + a_objSigInfo.GetDocumentType());
                _part.Add("Content-ID", setupId);
                a_objHttpMultipartComposer.SetParameter("Part " + (_iPartNumber + 1), _part, System.Text.Encoding.UTF8.GetBytes(xmlsignature));
                ++_iPartNumber;
            }
        }
        #endregion
    }
}
