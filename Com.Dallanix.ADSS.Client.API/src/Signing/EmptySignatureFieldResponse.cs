/*
 * Reads a server reply that carries a profile ID, a request ID, a response status, a message and a
 * document, and exposes these values through getters and publish methods. Parse receives the raw
 * reply and, based on its request mode, hands it to ParseXML or ParseHTTP. Both parsers fill this
 * class's fields and the status, request ID and message fields it inherits from Response. Parse
 * must run before the getters, ToXML or PublishDocument, because until then every field declared
 * here is null. Errors inside either parser are caught and passed to SetError instead of being
 * thrown.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Com.Dallanix.ADSS.Client.API;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    public class EmptySignatureFieldResponse : Response
    {
        private string m_strProfileId;
        private byte[] m_byteSignedDocument;
        /// <summary>
        /// Set only when the reply arrives as XML, so ToXML returns null for an HTTP-mode reply.
        /// </summary>
        private XmlDocument m_docEmptySigFieldResponse;
        private HTTPMessage m_objHttpResponse;

        protected internal EmptySignatureFieldResponse(X509Certificate[] a_objSigningCertificates)
            : base(a_objSigningCertificates)
        {
        }
        protected internal EmptySignatureFieldResponse(String a_strErrorMessage, Exception ex)
            : base(a_strErrorMessage, ex)
        {
        }
        public string GetProfileId()
        {
            return m_strProfileId;
        }
        public byte[] GetDocument()
        {
            return m_byteSignedDocument;
        }
        /// <summary>
        /// Expects an ArrayList whose item 0 is the payload and whose item 1 is a boxed int request
        /// mode. A wrong shape throws here, outside the parsers' try blocks, so that exception
        /// reaches the caller.
        /// </summary>
        public override void Parse(object a_objResponse)
        {
            ArrayList alResponse = (ArrayList)a_objResponse;
            m_iRequestMode = (int)alResponse[1];
            // Any mode other than Request.XML is treated as HTTP, so in that case item 0 must be
            // an HTTPMessage.
            if (m_iRequestMode == Request.XML)
            {
                this.m_docEmptySigFieldResponse = (XmlDocument)alResponse[0];
                ParseXML(m_docEmptySigFieldResponse);
            }
            else
            {
                m_objHttpResponse = (HTTPMessage)alResponse[0];
                ParseHTTP(m_objHttpResponse);
            }
        }
        private void ParseXML(XmlDocument a_objDocument)
        {
            try
            {
                XmlNode root = a_objDocument.DocumentElement;
                XmlAttributeCollection attributes = root.Attributes;
                // Root attributes are matched by local name, so a namespace prefix makes no
                // difference. Unknown attributes are skipped, and an attribute that is absent
                // leaves its field unchanged.
                for(int i=0; i < attributes.Count; i++)
                {
                    string localName = attributes.Item(i).LocalName;
                    switch (localName)
                    {
                        case "ProfileID": 
                            this.m_strProfileId = attributes.Item(i).Value;
                            break;
                        
                        case "ResponseStatus":
                            this.m_strResponseStatus = attributes.Item(i).Value;
                            break;
                        
                        case "RequestID":
                            this.m_strRequestId = attributes.Item(i).Value;
                            break;

                        default:
                            break;
                    }
                }

                XmlNodeList childNodes = root.ChildNodes;
                // If a child name appears more than once, the last one wins, because each match
                // overwrites the field.
                foreach(XmlNode xmlNode in childNodes)
                {
                    string localName = xmlNode.LocalName;
                    switch (localName)
                    {
                        case "Message":
                            this.m_strErrorMessage = xmlNode.InnerText;
                            break;
                        case "Document":
                            // Invalid Base64 throws a FormatException, which the catch below
                            // reports through SetError. Fields set before that point keep their
                            // values.
                            this.m_byteSignedDocument = Convert.FromBase64String(xmlNode.InnerText);
                            break;
                        default:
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
                this.m_objHttpResponse = a_objHttpMessage;
                this.m_strProfileId = a_objHttpMessage.GetHeader(HTTPMessageConstants.PROFILE_ID);
                this.m_strRequestId = a_objHttpMessage.GetHeader(HTTPMessageConstants.REQUEST_ID);
                this.m_strResponseStatus = a_objHttpMessage.GetHeader(HTTPMessageConstants.RESPONSE_STATUS);
                // The comparison ignores case, so "success" and "Success" also match. The body is
                // taken as the document only in this case.
                if (this.m_strResponseStatus.ToUpper().Equals("SUCCESS"))
                {
                    this.m_byteSignedDocument = a_objHttpMessage.GetBody();
                    // The MESSAGE header is read in both branches, so a successful reply can still
                    // carry a message.
                    this.m_strErrorMessage = a_objHttpMessage.GetHeader(HTTPMessageConstants.MESSAGE);
                }
                else
                {
                    this.m_strErrorMessage = a_objHttpMessage.GetHeader(HTTPMessageConstants.MESSAGE);
                }
            }
            catch (Exception ex)
            {
                SetError(ex.Message, ex);
            }
        }
        /// <summary>
        /// Returns the XML reply exactly as received, not a document rebuilt from the parsed
        /// fields.
        /// </summary>
        public override XmlDocument ToXML()
        {
            return this.m_docEmptySigFieldResponse;
        }
        /// <summary>
        /// Writes the document bytes from the last Parse to a file path. The stream overload below
        /// does the same to a stream the caller owns.
        /// </summary>
        public void PublishDocument(String a_strDestinationPath)
        {
            Util.Util.WriteToFile(m_byteSignedDocument, a_strDestinationPath);
        }
        public void PublishDocument(System.IO.Stream a_objOutStream)
        {
            Util.Util.WriteToStream(m_byteSignedDocument, a_objOutStream);
        }
        /// <summary>
        /// Reads result child nodes into the status and message fields. ResultMajor and ResultMinor
        /// both overwrite the status, so whichever comes later in the node list decides it.
        /// </summary>
        private void GetResultsFromResponse(XmlNode xmlResultsNode)
        {
            XmlNodeList xmlResultNodeList = xmlResultsNode.ChildNodes;
            foreach(XmlNode childNode in xmlResultNodeList)
            {
                string localName = childNode.LocalName;
                switch (localName)
                {
                    case "ResultMajor":
                        m_strResponseStatus = childNode.InnerText;
                        // Reduces the status to SUCCESS or FAILURE. "ResultSuccess" gives SUCCESS,
                        // and so does "AccessGranted" because its lowercase form "accessgranted"
                        // contains "granted". "RequesterError" gives FAILURE.
                        if (m_strResponseStatus.ToUpper().Contains("SUCCESS") || m_strResponseStatus.ToLower().Contains("granted"))
                            m_strResponseStatus = "SUCCESS";
                        else
                            m_strResponseStatus = "FAILURE";
                        break;
                    case "ResultMinor":
                        // Follows the same rule as ResultMajor, so a later ResultMinor of
                        // "Pending" turns an earlier SUCCESS into FAILURE.
                        m_strResponseStatus = childNode.InnerText;
                        if (m_strResponseStatus.ToUpper().Contains("SUCCESS") || m_strResponseStatus.ToLower().Contains("granted"))
                            m_strResponseStatus = "SUCCESS";
                        else
                            m_strResponseStatus = "FAILURE";
                        break;
                    case "ResultMessage":
                        m_strErrorMessage = childNode.InnerText;
                        break;
                    default:
                        break;
                }
            }
        }

    }
}
