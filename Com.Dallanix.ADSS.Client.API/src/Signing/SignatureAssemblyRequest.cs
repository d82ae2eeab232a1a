/*
 * Builds a signature assembly request to the signing server, carrying a document ID, a signature
 * byte array and an optional profile ID on top of what the Request base class holds. The request
 * is rendered either as an XML AssemblyRequest document by ToXML, which works only in XML request
 * mode and caches its result, or as an HTTPMessage by ToHTTP with the raw signature as body. Both
 * successful and failed replies become SignatureAssemblyResponse objects through the two
 * ParseResponse overrides. SetProfileId has to be called before the first ToXML call if the
 * profile is to appear, because a cached document is never rebuilt.
 */
using System;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Transporter;
using System.Text;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    public class SignatureAssemblyRequest : Request
    {
        /// <summary>
        /// Neither the signature nor the document ID is checked here; a null signature only fails
        /// later, when ToXML reads its Length.
        /// </summary>
        public SignatureAssemblyRequest(
            #region Parameters
            String a_strOriginatorId,                                               // OriginatorId   ---> Identifying the requesting client/application 
            byte[] a_byteSignature,                                                 // Signature ---> base64 Signature
            String a_strDocumentId                                                   // Document Id
            #endregion
            ) : base(a_strOriginatorId)
        {
            #region Method Implementation
            this.m_byteSignature = a_byteSignature;
            this.m_strDocumentId = a_strDocumentId;
            #endregion
        }
        public void SetProfileId(
            #region Parameters
            String a_strProfileId
            #endregion
            )
        {
            #region Method Implementation
            this.m_strProfileId = a_strProfileId;
            #endregion
        }
        protected override API.Response ParseResponse(
            #region Parameters
            Object a_objDocument
            #endregion
            )
        {
            #region Method Implementation
            // Passes the base class's response signing certificates into the response before
            // parsing, so Parse has them available.
            SignatureAssemblyResponse objSAResponse = new SignatureAssemblyResponse(m_objResponseSigningCertificates);
            objSAResponse.Parse(a_objDocument);
            return objSAResponse;
            #endregion
        }
        protected override API.Response ParseResponse(
            #region Parameters
            String a_strErrorMessage,
            Exception ex
            #endregion
            )
        {
            #region Method Implementation
            return new SignatureAssemblyResponse(a_strErrorMessage, ex);
            #endregion
        }
        public override XmlDocument ToXML()
        {

            #region Method Implementation
            // Once built, the cached document is returned as is, so values changed after the first
            // call, such as the profile ID, do not appear in later results.
            if (m_objRequestDoc != null)
            {
                #region Handling collection object
                return m_objRequestDoc;
                #endregion
            }
            else if (m_iRequestMode == XML)
            {
                StringBuilder objSBDoc = new StringBuilder(); ;
                XmlWriterSettings objXMLWriterSettings = new XmlWriterSettings();
                objXMLWriterSettings.Encoding = Encoding.UTF8;
                XmlWriter objXMLWriter = XmlWriter.Create(objSBDoc, objXMLWriterSettings);

                objXMLWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
                // The root element lives in the ns3 namespace; the child elements below give only
                // the ns3 prefix and take their namespace from this binding.
                objXMLWriter.WriteStartElement("ns3", "AssemblyRequest", "http://www.dallanix.com/products/adss/protocol/signing/xml");
                objXMLWriter.WriteAttributeString("xmlns", null, null, "http://www.w3.org/2000/09/xmldsig#");
                objXMLWriter.WriteAttributeString("xmlns", "ns2", null, "http://www.docs.oasis-open.org/dss/oasis-dss-1.0-core-schema-cd-02.xsd");
                objXMLWriter.WriteAttributeString("ProfileID", m_strProfileId);

                objXMLWriter.WriteStartElement("ns3", "DocumentID", null);
                objXMLWriter.WriteString(m_strDocumentId);
                // WriteFullEndElement writes an explicit closing tag even when the document ID is
                // empty, instead of a self-closing element.
                objXMLWriter.WriteFullEndElement();

                objXMLWriter.WriteStartElement("ns3", "Signature", null);
                // The signature is base64-encoded over its full length for the XML body, whereas
                // ToHTTP sends the same bytes unencoded.
                objXMLWriter.WriteString(Convert.ToBase64String(m_byteSignature, 0, m_byteSignature.Length));
                objXMLWriter.WriteEndElement();

                objXMLWriter.WriteStartElement("ns3", "OriginatorInfo", null);
                objXMLWriter.WriteStartElement("ns3", "OriginatorID", null);
                objXMLWriter.WriteString(m_strOriginatorId);
                objXMLWriter.WriteEndElement();
                objXMLWriter.WriteFullEndElement();

                objXMLWriter.WriteEndElement();

                objXMLWriter.WriteEndDocument();

                objXMLWriter.Flush();
                objXMLWriter.Close();

                // Reparses the written text into an XmlDocument and caches it in the base-class
                // field used by the check at the top.
                m_objRequestDoc = new XmlDocument();
                m_objRequestDoc.LoadXml(objSBDoc.ToString());

                return m_objRequestDoc;
            }
            // Reached only when no document is cached and the request mode is not XML.
            throw new Exception("Signature Assembly is not supported over DSS");
            #endregion
        }

        #region Private Member Variables
        private String m_strProfileId;
        private byte[] m_byteSignature;
        private String m_strDocumentId;
        #endregion

        #region Protected/Friend Internal internal/protected internal Methods
        protected internal override HTTPMessage ToHTTP()
        {
            #region Method Implementation
            HTTPMessage objHTTPMessage = new HTTPMessage();
            objHTTPMessage.SetHeader(HTTPMessageConstants.ORIGINATOR_ID, m_strOriginatorId);
            objHTTPMessage.SetHeader(HTTPMessageConstants.PROFILE_ID, m_strProfileId);
            objHTTPMessage.SetHeader(HTTPMessageConstants.REQUEST_ID, m_strRequestId);
            objHTTPMessage.SetHeader(HTTPMessageConstants.RESPOND_ADDRESS, m_strRespondAddress);
            objHTTPMessage.SetHeader(HTTPMessageConstants.DOCUMENT_ID, m_strDocumentId);
            // The raw signature bytes form the body; header values are passed as stored, including
            // a null profile ID if SetProfileId was never called.
            objHTTPMessage.SetBody(m_byteSignature);
            return objHTTPMessage;
            #endregion
        }
        #endregion
    }
}
