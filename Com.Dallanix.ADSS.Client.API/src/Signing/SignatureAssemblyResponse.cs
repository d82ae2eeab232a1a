/*
 * Turns the server's reply to a signature assembly request into the signed document, with its
 * status, request id and message, read either from an XML reply or from HTTP headers and body.
 * Parse must be called first: it records the request mode and sends the reply to ParseXML or
 * ParseHTTP, which fill fields held by the Response base class and m_byteSignedDocument. Failures
 * while reading are not thrown but handed to SetError.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Transporter;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    /// <summary>
    /// Response to a signature assembly request: the document with the signature assembled into
    /// it, filled in by Parse from either an XML reply or an HTTP-header reply.
    /// </summary>
    public class SignatureAssemblyResponse : Response
    {
        /// <summary>
        /// Stays null until a reply carrying a document is parsed; GetDocument then returns null.
        /// </summary>
        private byte[] m_byteSignedDocument;
        /// <summary>
        /// Set only for XML replies, so ToXML returns null after an HTTP reply.
        /// </summary>
        private XmlDocument m_docSignatureAssemblyResponse;

        protected internal SignatureAssemblyResponse(X509Certificate[] a_objSigningCertificates)
            : base(a_objSigningCertificates)
        {
        }
        protected internal SignatureAssemblyResponse(String a_strErrorMessage, Exception ex)
            : base(a_strErrorMessage, ex)
        {
        }
        public byte[] GetDocument()
        {
            return m_byteSignedDocument;
        }
        /// <summary>
        /// Expects [reply, request mode]; any mode other than Request.XML is an HTTP reply.
        /// </summary>
        public override void Parse(object a_objResponse)
        {
            ArrayList alResponse = (ArrayList)a_objResponse;
            // Index 1 holds the mode and index 0 the reply; a list holding other types fails these
            // casts, and that exception is not caught here.
            m_iRequestMode = (int)alResponse[1];
            if (m_iRequestMode == Request.XML)
            {
                m_docSignatureAssemblyResponse = (XmlDocument)alResponse[0];
                ParseXML(m_docSignatureAssemblyResponse);
            }
            else
            {
                ParseHTTP((HTTPMessage)alResponse[0]);
            }
        }
        private void ParseXML(XmlDocument a_objDocument)
        {
            try
            {
                XmlElement root = a_objDocument.DocumentElement;
                // Attributes and children are matched by local name, so a namespace prefix makes
                // no difference; unknown names are ignored.
                foreach (XmlAttribute attribute in root.Attributes)
                {
                    switch (attribute.LocalName)
                    {
                        case "ResponseStatus":
                            m_strResponseStatus = attribute.Value;
                            break;
                        case "RequestID":
                            m_strRequestId = attribute.Value;
                            break;
                    }
                }
                foreach (XmlNode xmlNode in root.ChildNodes)
                {
                    switch (xmlNode.LocalName)
                    {
                        case "Message":
                            m_strErrorMessage = xmlNode.InnerText;
                            break;
                        case "Document":
                            // Invalid Base64 throws FormatException, caught below; values read
                            // before it stay set, and later children are skipped.
                            m_byteSignedDocument = Convert.FromBase64String(xmlNode.InnerText);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SetError(ex.Message, ex);
            }
        }
        private void ParseHTTP(HTTPMessage a_objHttpMessage)
        {
            try
            {
                m_strRequestId = a_objHttpMessage.GetHeader(HTTPMessageConstants.REQUEST_ID);
                m_strResponseStatus = a_objHttpMessage.GetHeader(HTTPMessageConstants.RESPONSE_STATUS);
                // If the status header comes back null, the ToUpper call below throws, which ends
                // in SetError with no document.
                m_strErrorMessage = a_objHttpMessage.GetHeader(HTTPMessageConstants.MESSAGE);
                // The body is the assembled document only on SUCCESS.
                if (m_strResponseStatus.ToUpper().Equals("SUCCESS"))
                {
                    m_byteSignedDocument = a_objHttpMessage.GetBody();
                }
            }
            catch (Exception ex)
            {
                SetError(ex.Message, ex);
            }
        }
        public override XmlDocument ToXML()
        {
            return m_docSignatureAssemblyResponse;
        }
        public void PublishDocument(String a_strDestinationPath)
        {
            Util.Util.WriteToFile(m_byteSignedDocument, a_strDestinationPath);
        }
    }
}
