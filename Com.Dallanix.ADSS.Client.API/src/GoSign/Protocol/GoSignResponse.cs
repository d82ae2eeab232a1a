/*
 * Holds the outcome of a signing-server call and converts it to and from XML. The stored values
 * are a request id, the major and minor result, a result message, an optional document id and
 * type, and a table of typed response items. A caller either fills it through the setters and
 * AddResponseItem and then calls ToXML, or creates it and calls Parse on the received bytes, which
 * fills the same fields the getters read. ToXML and Parse both branch on each item's id to choose
 * the payload layout: wrapped lists for revocation data, direct child elements for certificates,
 * signature and verification entries, and bare encoded text for hash, appearance, contacts, key
 * bag and wrapping XML. Null or empty strings are left out when writing.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol.Constants;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol.Util;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol
{
    /// <summary>
    /// Response message returned by the signing server in response to a signing request.
    /// The response contains information of the request and additional return data.
    /// </summary>
    public class GoSignResponse : GoSignMessage
    {
        private String m_strRequestId;
        private String m_strResultMajor;
        private String m_strResultMinor;
        private String m_strResultMessage;
        private String m_strDocumentId;
        private String m_strDocumentType;
        /// <summary>
        /// Response items keyed by their id, so the response holds at most one item per id. Both
        /// AddResponseItem and Parse fill this table, and ToXML reads it.
        /// </summary>
        private System.Collections.Hashtable m_htResponseItems = new Hashtable();
        /// <summary>
        /// Carried only through SetDocument and GetDocument; neither ToXML nor Parse writes or
        /// reads it.
        /// </summary>
        private Byte[] m_byteArrDocument;

        /// <summary>
        /// Success xml tag value
        /// </summary>
        public static readonly String SUCCESS = "SUCCESS";

        /// <summary>
        /// Failed xml tag value
        /// </summary>
        public static readonly String FAILED = "FAILED";


        /// <summary>
        /// Creaes a GoSignResponse object
        /// </summary>
        /// <param name="a_strResultMajor">result major value</param>
        public GoSignResponse(String a_strResultMajor)
        {
            // Only the major result is set here. The other fields stay null until their setters or
            // Parse assign them, and ToXML leaves out any that are still null or empty.
            m_strResultMajor = a_strResultMajor;
        }

        /// <summary>
        /// Sets the request Id in the response
        /// </summary>
        /// <param name="a_strRequestId">the request Id</param>
        public void SetRequestId(String a_strRequestId)
        {
            m_strRequestId = a_strRequestId;
        }

        /// <summary>
        /// Sets the result minor in the response
        /// </summary>
        /// <param name="a_strResultMinor">the result minor</param>
        public void SetResultMinor(String a_strResultMinor)
        {
            m_strResultMinor = a_strResultMinor;
        }

        /// <summary>
        /// Sets the result message in the response
        /// </summary>
        /// <param name="a_strResultMessage">the result message</param>
        public void SetResultMessage(String a_strResultMessage)
        {
            m_strResultMessage = a_strResultMessage;
        }

        /// <summary>
        /// Sets the document Id and document type in the response
        /// </summary>
        /// <param name="a_strDocumentId">the document Id</param>
        /// <param name="a_strDocumentType">the document type</param>
        public void SetDocumentInfo(String a_strDocumentId, String a_strDocumentType)
        {
            // Both values are replaced, so passing null for one clears it. ToXML still writes the
            // document-info element as long as either value is non-empty.
            m_strDocumentId = a_strDocumentId;
            m_strDocumentType = a_strDocumentType;
        }

        /// <summary>
        /// Sets the document type
        /// </summary>
        /// <param name="a_strDocumentType">the document type</param>
        public void SetDocumentInfo(String a_strDocumentType)
        {
            // This overload changes only the type and leaves any document id already set in place.
            m_strDocumentType = a_strDocumentType;
        }

        /// <summary>
        /// Adds a response item In the response
        /// </summary>
        /// <param name="a_htResponseItems">the response item</param>
        public void AddResponseItem(ResponseItem a_htResponseItems)
        {
            // The key is the item's GetId() value at the time of adding. Hashtable.Add throws
            // ArgumentException when an item with the same id is already present and
            // ArgumentNullException for a null id, so each id can be added only once per response.
            m_htResponseItems.Add(a_htResponseItems.GetId(), a_htResponseItems);
        }

        /// <summary>
        /// Gets the request Id of the response
        /// </summary>
        /// <returns></returns>
        public String GetRequestId()
        {
            return m_strRequestId;
        }

        /// <summary>
        /// Gets the result major of the response
        /// </summary>
        /// <returns></returns>
        public String GetResultMajor()
        {
            return m_strResultMajor;
        }

        /// <summary>
        /// Gets the result minor of the response
        /// </summary>
        /// <returns></returns>
        public String GetResultMinor()
        {
            return m_strResultMinor;
        }

        /// <summary>
        /// Gets the result message of the response
        /// </summary>
        /// <returns></returns>
        public String GetResultMessage()
        {
            return m_strResultMessage;
        }

        /// <summary>
        /// Gets the document Id of the response
        /// </summary>
        /// <returns></returns>
        public String GetDocumentId()
        {
            return m_strDocumentId;
        }

        /// <summary>
        /// Gets the document type of the response
        /// </summary>
        /// <returns></returns>
        public String GetDocumentType()
        {
            return m_strDocumentType;
        }

        /// <summary>
        /// Gets the response items of the response
        /// </summary>
        /// <returns>Table containing the response items</returns>
        public Hashtable GetResponseItems()
        {
            // Returns the table itself rather than a copy, so items a caller adds or removes
            // through it change what ToXML writes.
            return m_htResponseItems;
        }

        /// <summary>
        /// Sets the document
        /// </summary>
        /// <param name="a_byteArrDocument"></param>
        public void SetDocument(Byte[] a_byteArrDocument)
        {
            m_byteArrDocument = a_byteArrDocument;
        }

        /// <summary>
        /// Gets the document
        /// </summary>
        /// <returns></returns>
        public Byte[] GetDocument()
        {
            return m_byteArrDocument;
        }

        /// <summary>
        /// Tansforms the response into XML object
        /// </summary>
        /// <returns>the response as XML object</returns>
        public override XmlDocument ToXML()
        {
            // Elements go under the root in a fixed order: request id, result major, result minor,
            // result message, document info, then response data. Each one is written only when it
            // has content, so a response built with just a major result becomes a root holding one
            // element.
            try
            {
                /* Create an XML response object */
                XmlDocument d_docXMLResponse = Util.Util.GetDocument();

                /* Create main root element */
                XmlElement d_elmntGoSignResponse = d_docXMLResponse.CreateElement(Constants.Constants.GOSIGN_RESPONSE);

                // The root is attached as the single document element first, and every later
                // AppendChild on it builds the tree in place inside the returned document.
                d_docXMLResponse.AppendChild(d_elmntGoSignResponse);

                /* Append request Id value */
                if (m_strRequestId != null && !m_strRequestId.Equals(""))
                    d_elmntGoSignResponse.AppendChild(
                        Util.Util.CreateElement(d_docXMLResponse,
                            Constants.Constants.REQUEST_ID, null, null, m_strRequestId));

                /* Append result major value */
                if (m_strResultMajor != null && !m_strResultMajor.Equals(""))
                    d_elmntGoSignResponse.AppendChild(
                        Util.Util.CreateElement(d_docXMLResponse,
                            Constants.Constants.RESULT_MAJOR, null, null, m_strResultMajor));

                /* Append result minor value */
                if (m_strResultMinor != null && !m_strResultMinor.Equals(""))
                    d_elmntGoSignResponse.AppendChild(
                        Util.Util.CreateElement(d_docXMLResponse,
                            Constants.Constants.RESULT_MINOR, null, null, m_strResultMinor));

                /* Append result message value */
                if (m_strResultMessage != null && !m_strResultMessage.Equals(""))
                    d_elmntGoSignResponse.AppendChild(
                        Util.Util.CreateElement(d_docXMLResponse,
                            Constants.Constants.RESULT_MESSAGE, null, null, m_strResultMessage));

                /* Check if document information is present */
                if ((m_strDocumentId != null && !m_strDocumentId.Equals("")) ||
                    (m_strDocumentType != null && !m_strDocumentType.Equals("")))
                {
                    /* Create document information element */
                    XmlElement d_elmntDocumentInfo = Util.Util.CreateElement(d_docXMLResponse,
                        Constants.Constants.DOCUMENT_INFO, null, null, null);

                    /* Append document Id value */
                    if (m_strDocumentId != null && !m_strDocumentId.Equals(""))
                        d_elmntDocumentInfo.AppendChild(
                            Util.Util.CreateElement(d_docXMLResponse,
                                Constants.Constants.DOCUMENT_ID, null, null, m_strDocumentId));

                    /* Append document type value */
                    if (m_strDocumentType != null && !m_strDocumentType.Equals(""))
                        d_elmntDocumentInfo.AppendChild(
                            Util.Util.CreateElement(d_docXMLResponse,
                                Constants.Constants.DOCUMENT_TYPE, null, null, m_strDocumentType));

                    // The document-info element is attached only after its id and type children,
                    // and only when at least one of them was written.
                    d_elmntGoSignResponse.AppendChild(d_elmntDocumentInfo);
                }
                
                /* Check if response items are present */
                if (m_htResponseItems != null && m_htResponseItems.Count > 0)
                {
                    // The response-data container is filled item by item in the loop below and
                    // attached to the root only once every item is in it.
                    XmlElement d_elmntResponseData = Util.Util.CreateElement(d_docXMLResponse,
                        Constants.Constants.RESPONSE_DATA, null, null, null);

                    // Hashtable enumerates keys in its own bucket order, not in the order items
                    // were added. For example, a hash item added before a signature item may still
                    // be written after it.
                    ICollection keys = m_htResponseItems.Keys;


                    /* For each response item */
                    foreach (string sKey in keys)
                    {
                        // Each item element carries the table key, which is the item id, as its ID
                        // attribute. Parse later trims this attribute and uses it to pick the same
                        // branch.
                        XmlElement d_elmntResponseItem = Util.Util.CreateElement(d_docXMLResponse, Constants.Constants.RESPONSE_ITEM, 
                            Constants.Constants.ID, sKey, null);

                        // Looked up by the same key so that the branch below works on the item
                        // stored under this id.
                        ResponseItem d_respItem = (ResponseItem)m_htResponseItems[sKey];

                        /* Check item Id */
                        if (d_respItem.GetId().Equals(ResponseItem.REVOCATION_INFO))
                        {
                            /* Check if CRLs are present */
                            if (d_respItem.GetCRLs() != null && d_respItem.GetCRLs().Count > 0)
                            {
                                /* Create X509CRLs element */
                                XmlElement d_elmntX509CRLs = Util.Util.CreateElement(d_docXMLResponse, Constants.Constants.X509CRLS,
                                    null, null, null);

                                // Each CRL entry must be a byte array or the cast throws
                                // InvalidCastException. Two entries, for example, give one
                                // X509CRLS wrapper holding two X509CRL elements, each containing
                                // the Util.Encode text of one array.
                                for (int i = 0; i < d_respItem.GetCRLs().Count; i++)
                                {
                                    /* Create X509CRL element */
                                    d_elmntX509CRLs.AppendChild(Util.Util.CreateElement(d_docXMLResponse,
                                        Constants.Constants.X509CRL, null, null, Util.Util.Encode(
                                            (byte[])d_respItem.GetCRLs()[i])));
                                }

                                // The wrapper is attached only when the list had at least one
                                // entry, so an item with no CRLs gets no X509CRLS element at all.
                                d_elmntResponseItem.AppendChild(d_elmntX509CRLs);
                            }

                            /* Check if OCSP responses are present */
                            if (d_respItem.GetOcspResponses() != null && d_respItem.GetOcspResponses().Count > 0)
                            {
                                /* Create OCSPResponses element */
                                XmlElement d_elmntOCSPResponses = Util.Util.CreateElement(d_docXMLResponse, Constants.Constants.OCSP_RESPONSES,
                                    null, null, null);

                                // OCSP responses use the same wrapper-plus-entries layout as CRLs,
                                // with each entry cast to a byte array and encoded into its own
                                // element.
                                for (int i = 0; i < d_respItem.GetOcspResponses().Count; i++)
                                {
                                    /* Create OCSPResponse element */
                                    d_elmntOCSPResponses.AppendChild(Util.Util.CreateElement(d_docXMLResponse,
                                        Constants.Constants.OCSP_RESPONSE, null, null, Util.Util.Encode(
                                            (byte[])d_respItem.GetOcspResponses()[i])));
                                }

                                // CRLs and OCSP responses can both be present in one revocation
                                // item; the CRL wrapper is always written before the OCSP wrapper.
                                d_elmntResponseItem.AppendChild(d_elmntOCSPResponses);
                            }
                        }
                        else if (d_respItem.GetId().Equals(ResponseItem.CERTIFICATE_CHAIN))
                        {
                            /* Check if certificate chain is present */
                            if (d_respItem.GetCertificateChain() != null && d_respItem.GetCertificateChain().Length > 0)
                            {
                                // Certificates are written directly under the item with no wrapper
                                // element, one element per certificate in chain order. Each holds
                                // the encoded GetRawCertData bytes, the certificate's DER
                                // encoding.
                                for (int i = 0; i < d_respItem.GetCertificateChain().Length; i++)
                                {
                                    /* Create X509Certificate element */
                                    d_elmntResponseItem.AppendChild(Util.Util.CreateElement(d_docXMLResponse,
                                        Constants.Constants.X509CERTIFICATE, null, null, Util.Util.Encode(
                                            d_respItem.GetCertificateChain()[i].GetRawCertData())));
                                }
                            }
                        }
                        else if (d_respItem.GetId().Equals(Constants.Constants.SIGNATURE))
                        {
                            // The signature type element goes before the signature value and is
                            // skipped when empty.
                            if (d_respItem.GetSignaureType() != null && !d_respItem.GetSignaureType().Equals(""))
                            {
                                d_elmntResponseItem.AppendChild(Util.Util.CreateElement(d_docXMLResponse,
                                                Constants.Constants.SIGNATURE_TYPE, null, null,
                                                    d_respItem.GetSignaureType()));
                            }

                            /* Check if signature is present */
                            if (d_respItem.GetSignature() != null)
                            {
                                /* Add signature value */
                                d_elmntResponseItem.AppendChild(Util.Util.CreateElement(d_docXMLResponse,
                                    Constants.Constants.SIGNATURE, null, null, Util.Util.Encode(
                                        d_respItem.GetSignature())));
                            }
                        }
                        else if (d_respItem.GetId().Equals(ResponseItem.HASH))
                        {
                            /* Create Hash value text*/
                            XmlText d_textHash = d_docXMLResponse.CreateTextNode(Util.Util.Encode(d_respItem.GetHash()));
                            /* Add hash value */
                            d_elmntResponseItem.AppendChild(d_textHash);
                        }
                        else if (d_respItem.GetId().Equals(ResponseItem.SIGNATURE_VERIFY_INFO))
                        {
                            /* Check if signature verify info is present */
                            if (d_respItem.GetSignatureVerifyInfos() != null && d_respItem.GetSignatureVerifyInfos().Length > 0)
                            {
                                // Each verification entry becomes its own element with its id as
                                // the ID attribute. Children are added only for non-empty fields,
                                // so an entry with just a status and a failure reason gets exactly
                                // two children.
                                for (int i = 0; i < d_respItem.GetSignatureVerifyInfos().Length; i++)
                                {
                                    SignatureVerifyInfo d_sigVerifyInfo = 
                                        d_respItem.GetSignatureVerifyInfos()[i];
                                    
                                    /* Create signature verify info element */
                                    XmlElement d_elmntSignatureVerifyInfo =
                                        Util.Util.CreateElement(d_docXMLResponse,
                                            Constants.Constants.SIGNATURE_VERIFY_INFO, Constants.Constants.ID,
                                            d_sigVerifyInfo.GetId(), null);

                                    // Children are written in the order status, key usage, valid
                                    // from, valid to, issuer name, failure reason. Parse asks for
                                    // each one by its constant in a different order.
                                    if (d_sigVerifyInfo.GetAssertionStatus() != null &&
                                        !d_sigVerifyInfo.GetAssertionStatus().Equals(""))
                                    {
                                        /* Add signature verify info assertion status value */
                                        d_elmntSignatureVerifyInfo.AppendChild(Util.Util.CreateElement(d_docXMLResponse,
                                            Constants.Constants.SIGNATURE_ASSERTION_STATUS, null, null, 
                                            d_sigVerifyInfo.GetAssertionStatus()));
                                    }

                                    if (d_sigVerifyInfo.GetKeyUsages() != null &&
                                        !d_sigVerifyInfo.GetKeyUsages().Equals(""))
                                    {
                                        /* Add signature verify info key usage value */
                                        d_elmntSignatureVerifyInfo.AppendChild(Util.Util.CreateElement(d_docXMLResponse,
                                            Constants.Constants.CERTIFICATE_KEY_USAGE, null, null,
                                            d_sigVerifyInfo.GetKeyUsages()));
                                    }

                                    if (d_sigVerifyInfo.GetValidFrom() != null &&
                                        !d_sigVerifyInfo.GetValidFrom().Equals(""))
                                    {
                                        /* Add signature verify info cert valid from value */
                                        d_elmntSignatureVerifyInfo.AppendChild(Util.Util.CreateElement(d_docXMLResponse,
                                            Constants.Constants.CERTIFICATE_VALID_FROM, null, null,
                                            d_sigVerifyInfo.GetValidFrom()));
                                    }

                                    if (d_sigVerifyInfo.GetValidTo() != null &&
                                        !d_sigVerifyInfo.GetValidTo().Equals(""))
                                    {
                                        /* Add signature verify info cert valid to value */
                                        d_elmntSignatureVerifyInfo.AppendChild(Util.Util.CreateElement(d_docXMLResponse,
                                            Constants.Constants.CERTIFICATE_VALID_TO, null, null,
                                            d_sigVerifyInfo.GetValidTo()));
                                    }

                                    if (d_sigVerifyInfo.GetIssuerName() != null &&
                                        !d_sigVerifyInfo.GetIssuerName().Equals(""))
                                    {
                                        /* Add signature verify info issuer name value */
                                        d_elmntSignatureVerifyInfo.AppendChild(Util.Util.CreateElement(d_docXMLResponse,
                                            Constants.Constants.CERTIFICATE_ISSUER_NAME, null, null,
                                            d_sigVerifyInfo.GetIssuerName()));
                                    }

                                    if (d_sigVerifyInfo.GetFailureReason() != null &&
                                        !d_sigVerifyInfo.GetFailureReason().Equals(""))
                                    {
                                        /* Add signature verify info failure reason value */
                                        d_elmntSignatureVerifyInfo.AppendChild(Util.Util.CreateElement(d_docXMLResponse,
                                            Constants.Constants.FAILURE_REASON, null, null,
                                            d_sigVerifyInfo.GetFailureReason()));
                                    }

                                    // The entry element is attached only after all its optional
                                    // children are in place.
                                    d_elmntResponseItem.AppendChild(d_elmntSignatureVerifyInfo);
                                }
                            }
                        }
                        else if (d_respItem.GetId().Equals(ResponseItem.SIGNATURE_APPEARANCE))
                        {
                            /* Check if signature appearance is present */
                            if (d_respItem.GetSignatureAppearance() != null && d_respItem.GetSignatureAppearance().Length > 0)
                            {
                                /* Create signature appearance text*/
                                XmlText d_textSignatureAppearance =
                                    d_docXMLResponse.CreateTextNode(
                                        Util.Util.Encode(d_respItem.GetSignatureAppearance()));
                                /* Add signature appearance */
                                d_elmntResponseItem.AppendChild(d_textSignatureAppearance);
                            }
                        }
                        else if (d_respItem.GetId().Equals(ResponseItem.CONTACTS))
                        {
                            /* Check if contact is present */
                            if (d_respItem.GetContactsXML() != null && d_respItem.GetContactsXML().Length > 0)
                            {
                                /* Create contact text*/
                                XmlText d_textContacts =
                                    d_docXMLResponse.CreateTextNode(
                                        Util.Util.Encode(d_respItem.GetContactsXML()));
                                /* Add Contacts */
                                d_elmntResponseItem.AppendChild(d_textContacts);
                            }
                        }
                        else if (d_respItem.GetId().Equals(ResponseItem.KEY_BAG))
                        {
                            /* Check if Key Bag is present */
                            if (d_respItem.GetKeyBag() != null && d_respItem.GetKeyBag().Length > 0)
                            {
                                /* Create Key Bag text*/
                                XmlText d_textKeyBag =
                                    d_docXMLResponse.CreateTextNode(
                                        Util.Util.Encode(d_respItem.GetKeyBag()));
                                /* Add Key Bag */
                                d_elmntResponseItem.AppendChild(d_textKeyBag);
                            }
                        }
                        else if (d_respItem.GetId().Equals(ResponseItem.WRAPPING_XML))
                        {
                            /* Check if Wrapping XML is present */
                            if (d_respItem.GetWrappingXML() != null && d_respItem.GetWrappingXML().Length > 0)
                            {
                                /* Create Wrapping XML text*/
                                XmlText d_textWXML =
                                    d_docXMLResponse.CreateTextNode(
                                        Util.Util.Encode(d_respItem.GetWrappingXML()));
                                /* Add Wrapping XML*/
                                d_elmntResponseItem.AppendChild(d_textWXML);
                            }
                        }

                        // The item element is attached even when its branch wrote nothing. This
                        // happens for an id matching no branch or for an empty payload, and leaves
                        // an element with only its ID attribute, which Parse turns back into an
                        // item with no payload.
                        d_elmntResponseData.AppendChild(d_elmntResponseItem);
                    }

                    d_elmntGoSignResponse.AppendChild(d_elmntResponseData);
                }
                
                // The caller receives the whole document, with the root element as its document
                // element.
                return d_docXMLResponse;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Parses the response from the byte array
        /// </summary>
        /// <param name="a_byteArrContent">response byte array</param>
        public override void Parse(byte[] a_byteArrContent)
        {
            // The four result strings are always overwritten from the document, including the
            // major value given to the constructor. Document id and type are replaced only when a
            // document-info element exists. Items are added into the existing table, so parsing
            // into an object that already holds an item with the same id throws from
            // Hashtable.Add.
            try
            {
                /* Create XML document from the response string and get the root element */
                XmlDocument d_docXMLResponse = Util.Util.GetDocument(a_byteArrContent);

                // The root element is used as it is; its tag name is not checked against the
                // response root constant used by ToXML.
                XmlElement d_elmntRoot = d_docXMLResponse.DocumentElement;

                /* Parse request Id value */
                m_strRequestId = Util.Util.GetTextValue(d_elmntRoot, Constants.Constants.REQUEST_ID);

                /* Parse result major value */
                m_strResultMajor = Util.Util.GetTextValue(d_elmntRoot, Constants.Constants.RESULT_MAJOR);

                /* Parse result minor value */
                m_strResultMinor = Util.Util.GetTextValue(d_elmntRoot, Constants.Constants.RESULT_MINOR);

                /* Parse result message value */
                m_strResultMessage = Util.Util.GetTextValue(d_elmntRoot, Constants.Constants.RESULT_MESSAGE);

                /* Check if document information is present */
                if (d_docXMLResponse.GetElementsByTagName(Constants.Constants.DOCUMENT_INFO).Count > 0)
                {
                    // GetElementsByTagName searches the whole document at any depth. The first
                    // matching element in document order is used even if it is not a direct child
                    // of the root.
                    XmlElement d_elmntDocumentInfo =
                        (XmlElement)d_docXMLResponse.GetElementsByTagName(
                            Constants.Constants.DOCUMENT_INFO).Item(0);

                    /* Parse document Id value */
                    m_strDocumentId = Util.Util.GetTextValue(d_elmntDocumentInfo,
                        Constants.Constants.DOCUMENT_ID);

                    /* Parse document id type */
                    m_strDocumentType = Util.Util.GetTextValue(d_elmntDocumentInfo,
                       Constants.Constants.DOCUMENT_TYPE);
                }

                /* Parse response items */
                XmlNodeList d_nodelstX509Certificates = null;
                // Only the first response-data element is used, and its item elements are
                // collected from any depth below it in document order.
                XmlNodeList d_nodelstResponseData =
                    d_docXMLResponse.GetElementsByTagName(Constants.Constants.RESPONSE_DATA);
                if (d_nodelstResponseData.Count > 0)
                {
                    XmlNodeList d_nodelstResponseItem = ((XmlElement)d_nodelstResponseData.Item(0)).
                        GetElementsByTagName(Constants.Constants.RESPONSE_ITEM);

                    for (int i = 0; i < d_nodelstResponseItem.Count; i++)
                    {
                        // Each item becomes a new ResponseItem that goes into the table at the end
                        // of this pass, whatever its id.
                        XmlElement d_elmntResponseItem = (XmlElement)d_nodelstResponseItem.Item(i);

                        /* Create response item object that holds the response item */
                        String d_strItemId = d_elmntResponseItem.GetAttribute(Constants.Constants.ID).Trim();
                        // The id is trimmed before matching, so whitespace around the attribute
                        // value still selects the right branch. A missing ID attribute reads as an
                        // empty string, matches no branch and yields an item with an empty id. A
                        // second such item throws on Add.
                        ResponseItem d_respItem = new ResponseItem(d_strItemId);

                        // Holds the wrapper element of the list being read and is reused for the
                        // CRL wrapper and then the OCSP wrapper.
                        XmlElement d_elmntItemInfo = null;

                        /* Check id of the response item */
                        if (d_strItemId.Equals(ResponseItem.REVOCATION_INFO))
                        {
                            /* Check if CRLs are present */
                            if (d_elmntResponseItem.GetElementsByTagName(Constants.Constants.X509CRLS).Count > 0)
                            {
                                // The first CRL wrapper anywhere inside the item is used, and any
                                // further wrappers are ignored.
                                d_elmntItemInfo =
                                    (XmlElement)d_elmntResponseItem.GetElementsByTagName(
                                        Constants.Constants.X509CRLS).Item(0);

                                /* Get X509CRL elements */
                                d_nodelstX509Certificates = d_elmntItemInfo.GetElementsByTagName(Constants.Constants.X509CRL);

                                // CRLs are kept as decoded byte arrays, the same element type
                                // ToXML casts back to when writing them.
                                ArrayList d_lstByteCRLs = new ArrayList();
                                for (int j = 0; j < d_nodelstX509Certificates.Count; j++)
                                {
                                    XmlElement d_elmntX509Certificate = (XmlElement)d_nodelstX509Certificates.Item(j);

                                    d_lstByteCRLs.Add(Util.Util.Decode(d_elmntX509Certificate.InnerText));
                                }

                                // Set only when a wrapper was found; otherwise the item keeps
                                // whatever CRL list ResponseItem starts with.
                                d_respItem.SetCRLs(d_lstByteCRLs);
                            }

                            /* Check if OCSP responses are present */
                            if (d_elmntResponseItem.GetElementsByTagName(Constants.Constants.OCSP_RESPONSES).Count > 0)
                            {
                                d_elmntItemInfo =
                                    (XmlElement)d_elmntResponseItem.GetElementsByTagName(
                                        Constants.Constants.OCSP_RESPONSES).Item(0);

                                /* Get OCSPResponse elements */
                                d_nodelstX509Certificates = d_elmntItemInfo.GetElementsByTagName(Constants.Constants.OCSP_RESPONSE);

                                // OCSP responses are read the same way as CRLs: first wrapper in
                                // the item, each entry decoded to bytes in document order.
                                ArrayList d_lstByteOcspResponses = new ArrayList();
                                for (int j = 0; j < d_nodelstX509Certificates.Count; j++)
                                {
                                    XmlElement d_elmntX509Certificate = (XmlElement)d_nodelstX509Certificates.Item(j);

                                    d_lstByteOcspResponses.Add(Util.Util.Decode(d_elmntX509Certificate.InnerText));
                                }

                                d_respItem.SetOcspResponses(d_lstByteOcspResponses);
                            }
                        }
                        else if (d_strItemId.Equals(ResponseItem.CERTIFICATE_CHAIN))
                        {
                            // Unlike revocation data, the chain has no wrapper, so every
                            // certificate element at any depth under the item is read.
                            d_nodelstX509Certificates = d_elmntResponseItem.
                                    GetElementsByTagName(Constants.Constants.X509CERTIFICATE);

                            ArrayList d_lstX509Certificates = new ArrayList();
                            for (int j = 0; j < d_nodelstX509Certificates.Count; j++)
                            {
                                XmlElement d_elmntX509Certificate = (XmlElement)d_nodelstX509Certificates.Item(j);
                                // Each entry is decoded to bytes and then turned into a
                                // certificate object by Util.GetCertificate, giving the objects
                                // ToXML later calls GetRawCertData on.
                                d_lstX509Certificates.Add(
                                    Util.Util.GetCertificate(Util.Util.Decode(d_elmntX509Certificate.InnerText)));
                            }

                            // Set even when no certificate element was found, which gives the item
                            // an empty list.
                            d_respItem.SetCertificateChain(d_lstX509Certificates);
                        }
                        else if (d_strItemId.Equals(Constants.Constants.SIGNATURE))
                        {
                            // The value comes from the child element tagged with the same
                            // SIGNATURE constant that identifies this item, and is decoded back to
                            // bytes.
                            d_respItem.SetSignature(Util.Util.Decode(Util.Util.GetTextValue(d_elmntResponseItem,
                                    Constants.Constants.SIGNATURE)));

                            String d_strSigType = Util.Util.GetTextValue(d_elmntResponseItem,
                                    Constants.Constants.SIGNATURE_TYPE);

                            // The type is stored whenever GetTextValue returns a non-null value,
                            // so an empty type string is kept here, although ToXML would leave it
                            // out.
                            if (d_strSigType != null)
                            {
                                d_respItem.SetSignaureType(d_strSigType);
                            }
                        }
                        else if (d_strItemId.Equals(ResponseItem.HASH))
                        {
                            // ToXML writes the hash as bare text in the item.
                            d_respItem.SetHash(Util.Util.Decode(d_elmntResponseItem.InnerText));
                        }
                        else if (d_strItemId.Equals(ResponseItem.SIGNATURE_VERIFY_INFO))
                        {
                            // Every verification element under the item is read, whichever wrapper
                            // it sits in.
                            XmlNodeList d_nodelstSignatureVerifyInfo =
                                d_elmntResponseItem.GetElementsByTagName(Constants.Constants.SIGNATURE_VERIFY_INFO);

                            if (d_nodelstSignatureVerifyInfo != null && d_nodelstSignatureVerifyInfo.Count > 0)
                            {
                                for (int j = 0; j < d_nodelstSignatureVerifyInfo.Count; j++)
                                {
                                    XmlElement d_elmntSignatureVerifyInfo =
                                        (XmlElement)d_nodelstSignatureVerifyInfo.Item(j);

                                    String d_strSigId =
                                        d_elmntSignatureVerifyInfo.GetAttribute(Constants.Constants.ID).Trim();

                                    // Entries whose trimmed ID attribute is empty are skipped
                                    // entirely, so none of their values reach the item.
                                    if (d_strSigId != null && !d_strSigId.Equals(""))
                                    {
                                        /* Create signature verification info object that 
                                         * holds the signature verify info */
                                        SignatureVerifyInfo d_sigVerifyInfo = new SignatureVerifyInfo(d_strSigId);
                                        // Reused for each field. A value is stored only when it is
                                        // non-empty, and otherwise the SignatureVerifyInfo keeps
                                        // its default for that field.
                                        String d_strTmpValue = null;

                                        /* Parse signature verify info assertion status value */
                                        d_strTmpValue = Util.Util.GetTextValue(d_elmntSignatureVerifyInfo,
                                            Constants.Constants.SIGNATURE_ASSERTION_STATUS);
                                        if (d_strTmpValue != null && !d_strTmpValue.Equals(""))
                                        {
                                            d_sigVerifyInfo.SetAssertionStatus(d_strTmpValue);
                                        }

                                        /* Parse signature verify info certificate valid from value */
                                        d_strTmpValue = Util.Util.GetTextValue(d_elmntSignatureVerifyInfo,
                                            Constants.Constants.CERTIFICATE_VALID_FROM);
                                        if (d_strTmpValue != null && !d_strTmpValue.Equals(""))
                                        {
                                            d_sigVerifyInfo.SetValidFrom(d_strTmpValue);
                                        }

                                        /* Parse signature verify info certificate valid to value */
                                        d_strTmpValue = Util.Util.GetTextValue(d_elmntSignatureVerifyInfo,
                                            Constants.Constants.CERTIFICATE_VALID_TO);
                                        if (d_strTmpValue != null && !d_strTmpValue.Equals(""))
                                        {
                                            d_sigVerifyInfo.SetValidTo(d_strTmpValue);
                                        }

                                        /* Parse signature verify info certificate key usage value */
                                        d_strTmpValue = Util.Util.GetTextValue(d_elmntSignatureVerifyInfo,
                                            Constants.Constants.CERTIFICATE_KEY_USAGE);
                                        if (d_strTmpValue != null && !d_strTmpValue.Equals(""))
                                        {
                                            d_sigVerifyInfo.SetKeyUsages(d_strTmpValue);
                                        }

                                        /* Parse signature verify info certificate issuer name value */
                                        d_strTmpValue = Util.Util.GetTextValue(d_elmntSignatureVerifyInfo,
                                            Constants.Constants.CERTIFICATE_ISSUER_NAME);
                                        if (d_strTmpValue != null && !d_strTmpValue.Equals(""))
                                        {
                                            d_sigVerifyInfo.SetIssuerName(d_strTmpValue);
                                        }

                                        /* Parse signature verification info failure reason value */
                                        d_strTmpValue = Util.Util.GetTextValue(d_elmntSignatureVerifyInfo,
                                            Constants.Constants.FAILURE_REASON);
                                        if (d_strTmpValue != null && !d_strTmpValue.Equals(""))
                                        {
                                            d_sigVerifyInfo.SetFailureReason(d_strTmpValue);
                                        }

                                        /* Add signature verification info to list */
                                        d_respItem.AddSignatureVerifyInfo(d_sigVerifyInfo);
                                    }
                                }
                            }
                        }
                        else if (d_strItemId.Equals(ResponseItem.SIGNATURE_APPEARANCE))
                        {
                            // As with the hash, ToXML writes the appearance, contacts, key bag and
                            // wrapping XML as bare text in the item.
                            d_respItem.SetSignatureAppearance(Util.Util.Decode(d_elmntResponseItem.InnerText));
                        }
                        else if (d_strItemId.Equals(ResponseItem.CONTACTS))
                        {
                           // The whole inner text of the item is decoded, which matches the
                           // bare-text layout ToXML writes for contacts.
                           d_respItem.SetContactsXML(Util.Util.Decode(d_elmntResponseItem.InnerText));
                        }
                        else if (d_strItemId.Equals(ResponseItem.KEY_BAG))
                        {
                            // The key bag is read the same way: the full inner text of the item,
                            // decoded to bytes.
                            d_respItem.SetKeyBag(Util.Util.Decode(d_elmntResponseItem.InnerText));
                        }
                        else if (d_strItemId.Equals(ResponseItem.WRAPPING_XML))
                        {
                            // The wrapping XML is likewise taken from the decoded inner text of
                            // the whole item.
                            d_respItem.SetWrappingXML(Util.Util.Decode(d_elmntResponseItem.InnerText));
                        }

                        /* Add response item to list of response items in the response */
                        AddResponseItem(d_respItem);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
