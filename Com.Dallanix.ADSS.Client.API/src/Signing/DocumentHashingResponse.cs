/*
 * Turns a server's document-hashing reply into a profile id, document id, hash bytes, status and
 * message, whichever transport carried it. Parse receives an ArrayList whose second item picks the
 * mode. In XML mode the first item is an XmlDocument, read through its root attributes and child
 * elements. Otherwise it is an HTTPMessage, read through headers and body. Both parsers fill
 * status, request id and error fields inherited from Response, and any exception they raise is
 * recorded through SetError rather than thrown.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Collections;
using Com.Dallanix.ADSS.Client.API.Transporter;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    public class DocumentHashingResponse : Response
    {
        private string m_strProfileId;
        /// <summary>
        /// Filled from Base64 text in XML mode, or taken as the raw body in HTTP mode.
        /// </summary>
        private byte[] m_byteDocumentHash;
        private string m_strDocumentId;
        /// <summary>
        /// Set only in XML mode, so ToXML returns null after an HTTP-mode parse.
        /// </summary>
        private XmlDocument m_docDocumentHashingResponse;
        private HTTPMessage m_objHttpResponse;

        /// <summary>
        /// Hands the certificates straight to Response; no field of this class is set until Parse
        /// runs.
        /// </summary>
        protected internal DocumentHashingResponse(X509Certificate[] a_objSigningCertificates)
            :base(a_objSigningCertificates)
        {
        }
        /// <summary>
        /// Builds a response that already carries an error, with nothing to parse.
        /// </summary>
        protected internal DocumentHashingResponse(String a_strErrorMessage, Exception ex)
            : base(a_strErrorMessage, ex)
        {
        }
        public String GetProfileId()
        {
            return m_strProfileId;
        }
        /// <summary>
        /// Returns the stored array itself, not a copy; it is null if no hash was parsed.
        /// </summary>
        public byte[] GetDocumentHash()
        {
            return m_byteDocumentHash;
        }
        public String GetDocumentId()
        {
            return m_strDocumentId;
        }

        public override void Parse(object a_objResponse)
        {
            // Expects item 0 to be the payload and item 1 a boxed Int32 mode. Any other layout
            // throws a cast exception here, outside both parsers' try blocks, so it reaches the
            // caller.
            ArrayList objArrayList = (ArrayList)a_objResponse;

            m_iRequestMode = (Int32)objArrayList[1];

            // Any mode other than Request.XML is handled as HTTP.
            if (m_iRequestMode == Request.XML)
            {
                m_docDocumentHashingResponse = (XmlDocument)objArrayList[0];
                ParseXML(m_docDocumentHashingResponse);
            }
            else
            {
                m_objHttpResponse = (HTTPMessage)objArrayList[0];
                ParseHTTP(m_objHttpResponse);
            }
        }
        private void ParseXML(XmlDocument a_objDocument)
        {
            try
            {
                XmlNode objInputNode = a_objDocument.DocumentElement;
                XmlAttributeCollection objAttrColl = objInputNode.Attributes;

                // Root attributes are matched by local name, so a namespace prefix is ignored.
                // Unknown names are skipped, and a later match overwrites an earlier one.
                for (int iAttrCounter = 0; iAttrCounter < objAttrColl.Count; iAttrCounter++)
                {
                    String strAttrName = objAttrColl.Item(iAttrCounter).LocalName;

                    switch (strAttrName)
                    {
                        case "ProfileID":
                            m_strProfileId = objAttrColl.Item(iAttrCounter).Value;
                            break;
                        case "ResponseStatus":
                            m_strResponseStatus = objAttrColl.Item(iAttrCounter).Value;
                            break;
                        case "RequestID":
                            m_strRequestId = objAttrColl.Item(iAttrCounter).Value;
                            break;
                    }
                }
                // get child nodes
                XmlNodeList objChildNodesList = objInputNode.ChildNodes;

                // Only direct children of the root are read. Non-Base64 text in Hash makes
                // FromBase64String throw; the catch below records that, and fields already set
                // keep their values.
                foreach (XmlNode objChildNode in objChildNodesList)
                {
                    switch (objChildNode.LocalName)
                    {
                        case "Message":
                            m_strErrorMessage = objChildNode.InnerText;
                            break;
                        case "Hash":
                            m_byteDocumentHash = System.Convert.FromBase64String(objChildNode.InnerText);
                            break;
                        case "DocumentID":
                            m_strDocumentId = objChildNode.InnerText;
                            break;
                    }
                }
            }
            catch (Exception objEx)
            {
                SetError(objEx.Message, objEx);
            }
        }
        private void ParseHTTP(HTTPMessage a_httpMessage)
        {
            try
            {
                m_objHttpResponse = a_httpMessage;

                m_strProfileId = a_httpMessage.GetHeader(HTTPMessageConstants.PROFILE_ID);
                m_strResponseStatus = a_httpMessage.GetHeader(HTTPMessageConstants.RESPONSE_STATUS);
                m_strDocumentId = a_httpMessage.GetHeader(HTTPMessageConstants.DOCUMENT_ID);

                // A non-empty status header means the body is read as the hash. Both branches copy
                // the Message header, so server text is available on success too.
                if (m_strResponseStatus != null && !m_strResponseStatus.Equals(""))
                {
                    m_byteDocumentHash = a_httpMessage.GetBody();
                    m_strErrorMessage = a_httpMessage.GetHeader(HTTPMessageConstants.MESSAGE);
                }
                else
                    m_strErrorMessage = a_httpMessage.GetHeader(HTTPMessageConstants.MESSAGE);
            }
            catch (Exception objEx)
            {
                SetError(objEx.Message, objEx);
            }
        }
        public override XmlDocument ToXML()
        {
            return m_docDocumentHashingResponse;
        }
        /// <summary>
        /// ResultMajor and ResultMinor write the same field, so whichever comes later decides. For
        /// example "AccessGranted" lowercases to text containing "granted" and becomes SUCCESS,
        /// while "Denied" becomes FAILURE.
        /// </summary>
        private void GetResultsFromResponse(XmlNode xmlResultsNode)
        {
            XmlNodeList results = xmlResultsNode.ChildNodes;
            foreach (XmlNode node in results)
            {
                switch (node.LocalName)
                {
                    case "ResultMajor":
                        m_strResponseStatus = node.InnerText;
                        // The match is a substring test, not an equality test. Null InnerText
                        // cannot occur for an element, but empty text falls through to FAILURE.
                        if (m_strResponseStatus.ToUpper().Contains("SUCCESS") || m_strResponseStatus.ToLower().Contains("granted"))
                        {
                            m_strResponseStatus = "SUCCESS";
                        }
                        else { m_strResponseStatus = "FAILURE"; }
                        break;
                    case "ResultMinor":
                        m_strResponseStatus = node.InnerText;
                        if (m_strResponseStatus.ToUpper().Contains("SUCCESS") || m_strResponseStatus.ToLower().Contains("granted"))
                        {
                            m_strResponseStatus = "SUCCESS";
                        }
                        else { m_strResponseStatus = "FAILURE"; }
                        break;
                    case "ResultMessage":
                        m_strErrorMessage = node.InnerText;
                        break;
                }

            }
        }
        /// <summary>
        /// Only an attribute whose local name is ID is used, and it overwrites any document id
        /// already set.
        /// </summary>
        private void GetIDFromResponse(XmlNode xmlResultsNode)
        {
            XmlAttributeCollection objAttrColl = xmlResultsNode.Attributes;
            for (int iAttrCounter = 0; iAttrCounter < objAttrColl.Count; iAttrCounter++)
            {
                String strAttrName = objAttrColl.Item(iAttrCounter).LocalName;
                switch (strAttrName)
                {
                    case "ID":
                        m_strDocumentId = objAttrColl.Item(iAttrCounter).Value;
                        break;
                }
            }
        }
    }
}
