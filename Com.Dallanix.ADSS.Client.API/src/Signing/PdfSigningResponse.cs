/*
 * Turns a signing server's reply to a PDF signing request into signed document bytes, and can
 * upgrade each signature to PAdES-LTV form. Parse reads a positional list whose first entry is the
 * reply (an XML document, an HTTP message or a multipart parser) and whose later entries carry the
 * local PDF signers and PAdES settings. It then dispatches by request mode to ParseXML, ParseDSS
 * or one of the two ParseHTTP overloads. When signers are present, the signature at position i of
 * the reply goes to the signer at position i to be embedded. When PAdES-LTV was requested,
 * CreatePAdESLTV first fetches CRLs and OCSP responses from a verification service and embeds them
 * as a document security store, then adds a document timestamp from a TSA. Finished documents
 * collect in m_listSignedDocument in reply order, and errors inside the parse methods are recorded
 * through SetError.
 */
using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Signing.PDF;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using Com.Dallanix.ADSS.Client.API.TSP;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.Verification;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    /// <summary>
    /// This class is the Response class for PDF signature request sent to ADSS SOAP implementation
    /// This class also provide incorporation of extended forms of signature.
    /// </summary>
    public class PdfSigningResponse : SigningResponse
    {
        /// <summary>
        /// Compared case-insensitively with the PAdES type from Parse's list; in this class only
        /// PADES_LTV changes behaviour, by triggering CreatePAdESLTV.
        /// </summary>
        public static String PADES_BES = "PAdES-BES";
        public static String PADES_T = "PAdES-T";
        public static String PADES_LTV = "PAdES-LTV";

        /// <summary>
        /// Signers ordered to match the signatures in the reply. It stays null when Parse gets a
        /// two-entry list, and the parse methods then store the returned bytes as they are instead
        /// of embedding them.
        /// </summary>
        private ArrayList m_lstPdfSigners;
        /// <summary>
        /// Set only when Parse's list has more than three entries; once set, Parse also reads the
        /// hash algorithm and service settings that follow it.
        /// </summary>
        private String m_strPadesSignatureType = null;
        private String m_strVerificationURL = null;
        private String m_strVerificationProfileID = null;
        private String m_strTimestampURL = null;
        private String m_strPolicyOID = null;
        private String m_strOriginatorId = null;
        /// <summary>
        /// Digest name for the document timestamp request; Parse replaces it with list entry 4
        /// whenever a PAdES type is present.
        /// </summary>
        private String m_strHashAlgorithm = "SHA1";
        /// <summary>
        /// Parse sets this whenever the list carries signers, meaning the signature bytes were
        /// computed over a locally prepared hash.
        /// </summary>
        protected bool m_bLocalHash = false;

        protected internal PdfSigningResponse(System.Security.Cryptography.X509Certificates.X509Certificate[] a_objSigningCertificates)
            : base(a_objSigningCertificates)
        {
        }

        protected internal PdfSigningResponse(String a_strErrorMessage, System.Exception ex)
            : base(a_strErrorMessage, ex)
        {
        }


        /// <summary>
        /// Expects an ArrayList laid out as [reply, mode] or [reply, signers, mode, PAdES type,
        /// hash algorithm, service settings...]. The mode decides which parser runs and how entry 0
        /// is cast.
        /// </summary>
        public override void Parse(object a_objResponse)
        {
            // Recreated on each call, so a second Parse does not append to documents from an
            // earlier one.
            m_listSignedDocument = new ArrayList();

            ArrayList m_lst = (ArrayList)a_objResponse;
            // Example: [xmlDoc, Request.XML] leaves m_lstPdfSigners null, so ParseXML adds each
            // decoded Base64 signature to the document list unchanged.
            if (m_lst.Count == 2)
            {
                m_iRequestMode = (int) m_lst[1];
            }
            else
            {
                m_lstPdfSigners = (ArrayList)m_lst[1];
                m_iRequestMode = (int)m_lst[2];
                if (m_lst.Count > 3)
                {
                    m_strPadesSignatureType = (String)m_lst[3];
                }
                // Once a type string is present, entry 4 is read as the hash algorithm, so such a
                // list needs at least five entries.
                if (m_strPadesSignatureType != null)
                {
                    m_strHashAlgorithm = (String)m_lst[4];
                    // The longer layout adds a verification profile ID at 6 and a TSA policy OID
                    // at 8. In the shorter one, 6 is the timestamp URL and 7 the originator ID,
                    // and both profile ID and policy stay null.
                    if (m_lst.Count > 8)
                    {
                        m_strVerificationURL = (String)m_lst[5];
                        m_strVerificationProfileID = (String)m_lst[6];
                        m_strTimestampURL = (String)m_lst[7];
                        m_strPolicyOID = (String)m_lst[8];
                        m_strOriginatorId = (String)m_lst[9];
                    }
                    else
                    {
                        m_strVerificationURL = (String)m_lst[5];
                        m_strTimestampURL = (String)m_lst[6];
                        m_strOriginatorId = (String)m_lst[7];
                    }
                }
                m_bLocalHash = true;

            }

            // An HTTP-mode reply that is neither an HTTPMessage nor an HttpMultipartParser matches
            // no branch, so no document is added and no error is set.
            if (m_iRequestMode == Request.XML)
            {
                m_docSignResponse = (XmlDocument)m_lst[0];
                ParseXML(m_docSignResponse, m_lstPdfSigners);
            }
            else if (m_iRequestMode == Request.DSS)
            {
                m_docSignResponse = (XmlDocument)m_lst[0];
                ParseDSS(m_docSignResponse, m_lstPdfSigners);
            }
            else if (m_iRequestMode == Request.HTTP)
            {
                if (m_lst[0] is HTTPMessage)
                {
                    this.ParseHTTP((HTTPMessage)m_lst[0], m_lstPdfSigners);
                }
                else if (m_lst[0] is HttpMultipartParser)
                {
                    this.ParseHTTP((HttpMultipartParser)m_lst[0], m_lstPdfSigners);
                }

            }
        }

        /// <summary>
        /// Handles a single-body HTTP reply. Metadata comes from headers, and the whole body is one
        /// signature, which always goes to signer 0.
        /// </summary>
        private void ParseHTTP(HTTPMessage a_objHttpMessage, ArrayList a_listPdfSigners)
        {
            try
            {
                HTTPMessage httpRes = a_objHttpMessage;

                m_strProfileId = httpRes.GetHeader(HTTPMessageConstants.PROFILE_ID);
                m_strRequestId = httpRes.GetHeader(HTTPMessageConstants.REQUEST_ID);
                m_strTransactionID = httpRes.GetHeader(HTTPMessageConstants.TRANSACTION_ID);
                m_strResponseStatus = httpRes.GetHeader(HTTPMessageConstants.RESPONSE_STATUS);
                m_strErrorMessage = httpRes.GetHeader(HTTPMessageConstants.MESSAGE);

                // The error-code header is optional. Non-numeric text makes ToInt32 throw, and the
                // catch records that error while keeping the headers already read.
                String szTemp = httpRes.GetHeader(HTTPMessageConstants.ERROR_CODE);
                if (!String.IsNullOrEmpty(szTemp)) {
                    m_iErrorCode = (System.Convert.ToInt32(szTemp));
                }
                // A status of FAILED or PENDING, in any case, skips the body. The status header
                // must be present, because the Equals call needs a non-null string, and without it
                // the catch records the error.
                if (!m_strResponseStatus.Equals("FAILED", StringComparison.InvariantCultureIgnoreCase) && !m_strResponseStatus.Equals("PENDING", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (a_listPdfSigners != null)
                    {
                        embedAndEnhanceSignatures(0, httpRes.GetBody());

                    }
                    else
                    {
                        m_listSignedDocument.Add(httpRes.GetBody());
                    }
                }
            }
            catch (System.Exception ex)
            {
                SetError(ex.Message, ex);
            }
        }


        /// <summary>
        /// Handles a multipart HTTP reply in which each form-data part carries one signature. Parts
        /// are paired with signers by their position.
        /// </summary>
        private void ParseHTTP(HttpMultipartParser a_objHttpResponse, ArrayList a_listPdfSigners)
        {
            try
            {
                HttpMultipartParser httpRes = a_objHttpResponse;

                m_strProfileId = httpRes.GetHeader(HTTPMessageConstants.PROFILE_ID);
                m_strRequestId = httpRes.GetHeader(HTTPMessageConstants.REQUEST_ID);
                m_strTransactionID = httpRes.GetHeader(HTTPMessageConstants.TRANSACTION_ID);
                m_strResponseStatus = httpRes.GetHeader(HTTPMessageConstants.RESPONSE_STATUS);
                m_strErrorMessage = httpRes.GetHeader(HTTPMessageConstants.MESSAGE);

                String szTemp = httpRes.GetHeader(HTTPMessageConstants.ERROR_CODE);
                if (!String.IsNullOrEmpty(szTemp))
                {
                    m_iErrorCode = (System.Convert.ToInt32(szTemp));
                }
                if (!m_strResponseStatus.Equals("FAILED", StringComparison.InvariantCultureIgnoreCase) && !m_strResponseStatus.Equals("PENDING", StringComparison.InvariantCultureIgnoreCase))
                {
                    List<Com.Dallanix.ADSS.Client.API.Multipart.FormData> httpDataList = httpRes.GetAllFormDataList();
                    if (httpDataList != null && httpDataList.Count > 0)
                    {
                        // Counts only on the signer path, where it picks the signer for the
                        // current part; the pass-through branch adds each part's raw bytes.
                        int i = 0;
                        foreach (Com.Dallanix.ADSS.Client.API.Multipart.FormData formData in httpDataList)
                        {
                            if (a_listPdfSigners != null)
                            {

                                embedAndEnhanceSignatures(i,formData.GetData());
                                ++i;
                            }
                            else
                            {
                                m_listSignedDocument.Add(formData.GetData());
                            }
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                SetError(ex.Message, ex);
            }
        }


        /// <summary>
        /// Reads the signer from the field m_lstPdfSigners, not from the list passed to the
        /// callers, so Parse or the constructor path must have set it first. Each call catches its
        /// own error, so a failed signature is skipped and later ones still run. Their documents
        /// then sit one slot earlier in m_listSignedDocument than their signers.
        /// </summary>
        private void embedAndEnhanceSignatures(int a_index, byte[] a_byteArrData)
        {
            try
            {
                PDFSigner pdfSigner = (PDFSigner)m_lstPdfSigners[a_index];
                pdfSigner.EmbedSignature(a_byteArrData);
                if (m_strPadesSignatureType != null && m_strPadesSignatureType.Equals(PADES_LTV, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Only the case-insensitive PAdES-LTV type leads to revocation data and a
                    // document timestamp; any other type just embeds the signature.
                    this.CreatePAdESLTV(pdfSigner, a_byteArrData);
                }
                // Reads the document after the optional upgrade, so the stored bytes are what the
                // signer holds once the security store and document timestamp steps have run.
                m_listSignedDocument.Add(pdfSigner.GetSignedDocument());
            }
            catch (System.Exception ex)
            {
                this.SetError(ex.Message, ex);
            }
        }

        /// <summary>
        /// Public entry for signatures obtained outside Parse. The list order must match the signer
        /// order, and each item must be a byte array or the foreach cast throws. A null or empty
        /// list throws instead of adding nothing.
        /// </summary>
        public void embedSignatures(ArrayList a_lstByteArrData)
        {
            if (a_lstByteArrData != null && a_lstByteArrData.Count > 0)
            {
                int idx = 0;
                foreach (byte[] byteArrData in a_lstByteArrData)
                {
                    embedAndEnhanceSignatures(idx, byteArrData);
                    idx++;
                }
            }
            else
            {
                throw new System.Exception("Signatures are not available for embedding");
            }
        }



        /// <summary>
        /// Handles a DSS XML reply. The root needs Profile and RequestID attributes; if one is
        /// missing, reading Value throws and the catch records the error. Result children set
        /// status fields, and each child of OptionalOutputs gives one Base64 signature, read from
        /// the text of its first child's first child.
        /// </summary>
        private void ParseDSS(XmlDocument a_objDocument, ArrayList a_listPdfSigners)
        {
            try
            {
                m_docSignResponse = a_objDocument;
                /** 
                 * Get signed file. 
                 * */
                XmlNode signResponseNode = a_objDocument.DocumentElement;

                XmlAttributeCollection att = signResponseNode.Attributes;
                m_strProfileId = att["Profile"].Value; ;
                m_strRequestId = att["RequestID"].Value;

                XmlNodeList xmlRootNodeList = signResponseNode.ChildNodes;

                foreach (XmlNode xmlNode in xmlRootNodeList)
                {

                    string nodeName = xmlNode.LocalName;
                    switch (nodeName)
                    {
                        case "Result":
                            GetResultsFromResponse(xmlNode);
                            break;
                        case "OptionalOutputs":
                            XmlNodeList optionalOutputNodeList = xmlNode.ChildNodes;
                            int i = 0;
                            foreach (XmlNode ooNode in optionalOutputNodeList)
                            {
                                // Takes the first child of the output element, then that child's
                                // first child, whose InnerText is the Base64 payload; other
                                // siblings are ignored.
                                XmlNode n1 = ooNode.ChildNodes.Item(0);
                                XmlNode n2 = n1.ChildNodes.Item(0);
                                if (a_listPdfSigners != null)
                                {
                                    // Position i in OptionalOutputs picks the signer. More outputs
                                    // than signers makes the indexer throw, and the catch records
                                    // the error after earlier documents are added.
                                    PDFSigner pdfSigner = (PDFSigner)a_listPdfSigners[i];
                                    byte[] byteArrData = Convert.FromBase64String(n2.InnerText);
                                    pdfSigner.EmbedSignature(byteArrData);
                                    if (m_strPadesSignatureType != null && m_strPadesSignatureType.Equals(PADES_LTV, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        this.CreatePAdESLTV(pdfSigner, byteArrData);
                                    }
                                    m_listSignedDocument.Add(pdfSigner.GetSignedDocument());
                                }
                                else
                                {
                                    m_listSignedDocument.Add(System.Convert.FromBase64String(n2.InnerText));
                                }
                                i++;
                            }
                            break;
                        default:
                            break;
                    }

                }
            }
            catch (System.Exception ex)
            {
                // Unlike ParseXML, this path also writes the exception, its source and its stack
                // trace to the console before recording the error.
                System.Console.Write(ex);
                System.Console.WriteLine(ex.Source);
                System.Console.WriteLine(ex.StackTrace);
                this.SetError(ex.Message, ex);
            }

        }

        /// <summary>
        /// Appends to the caller's lists rather than replacing them, so CreatePAdESLTV can call it
        /// for two certificate chains and gather both results. A missing key is skipped, and each
        /// stored item must be a byte array.
        /// </summary>
        private void PopulateCrlOcspList(Hashtable a_htCrlOcspResponse, List<byte[]> a_lstCrl, List<byte[]> a_lstOCSP)
        {
            if (a_htCrlOcspResponse["X509CRL"] != null)
            {
                ArrayList lstArrList = (ArrayList)a_htCrlOcspResponse["X509CRL"];
                foreach (byte[] temp in lstArrList)
                {
                    a_lstCrl.Add(temp);
                }
            }

            if (a_htCrlOcspResponse["OCSP"] != null)
            {
                ArrayList lstArrList = (ArrayList)a_htCrlOcspResponse["OCSP"];
                foreach (byte[] temp in lstArrList)
                {
                    a_lstOCSP.Add(temp);
                }
            }
        }


        /// <summary>
        /// Sends one DSS certificate validation request that covers every certificate in the chain
        /// and asks for CRLs and OCSP responses. Items are merged by id into the keys X509CRL and
        /// OCSP of the returned table. If no item with either id is seen, the table holds only
        /// ERROR with part of the service's error message.
        /// </summary>
        private Hashtable getRevocationInformationFromVerService(X509Certificate[] a_certX509CertificateChain)
        {

            ArrayList lstArrListCRL = null;
            ArrayList lstArrListOCSP = null;
            Hashtable crlNOcspValues = null;

            try
            {
                /**
                 * Create request without configuration file.
                 */
                CertificateValidationRequest certValidationRequest = null;

                /**
                 * Response for request.
                 */
                VerificationResponse certValResp = null;

                /**
                 * Service URL.
                 */
                String m_szServiceURL = m_strVerificationURL;

                String clientId = m_strOriginatorId;
                // The request id is the decimal text of a pseudo-random non-negative number, and
                // the originator ID serves as the client id.
                System.Random rand = new System.Random();
                Int64 r = rand.Next();
                if (r < 0) r = r * -1;
                String requestId = "" + r;

                /**
                 * Create Service Request
                 */
                certValidationRequest = new CertificateValidationRequest(clientId, requestId);

                // SSL client credentials and the profile ID are applied only when set, so the
                // request otherwise uses the service's defaults.
                if (m_objSslKey != null)
                {
                    certValidationRequest.SetSslClientCredentials(m_objSslKey);
                }

                if (m_strVerificationProfileID != null)
                {
                    certValidationRequest.SetProfileId(m_strVerificationProfileID);
                }

                /**
                 * Set that we want to send Request as DSS.
                 * */
                certValidationRequest.SetRequestMode(Com.Dallanix.ADSS.Client.API.Verification.VerificationRequest.DSS);

                /**
                 * Ask to respond with CRLs.
                 */
                certValidationRequest.AddRespondWithItem(Com.Dallanix.ADSS.Client.API.Verification.VerificationRequest.RESPOND_WITH_X509_CRL);

                /**
                 * Ask to respond with OCSP responses.
                 */
                certValidationRequest.AddRespondWithItem(Com.Dallanix.ADSS.Client.API.Verification.VerificationRequest.RESPOND_WITH_OCSP);


                /**
                 * Add certificates in request for which Ver service
                 * needs to know revocation data.
                 */
                for (int i = 0; i < a_certX509CertificateChain.Length; i++)
                {
                    // Ids are "sig-medo" plus the chain position, for example sig-medo0 and
                    // sig-medo1.
                    CertificateInfo certInfo = new CertificateInfo(
                            "sig-medo" + i,
                            CertificateInfo.CERTIFICATE_TYPE_X509,
                            a_certX509CertificateChain[i].GetEncoded());

                    certValidationRequest.AddCertificateInfo(certInfo);
                }

                /**
                 * Send request and get response
                 **/
                certValResp = (VerificationResponse)certValidationRequest.Send(m_szServiceURL);

                ArrayList lstArrVerifyInfo = certValResp.GetVerifyInfo();
                if (lstArrVerifyInfo != null && lstArrVerifyInfo.Count > 0)
                {
                    for (int i = 0; i < lstArrVerifyInfo.Count; i++)
                    {
                        VerifyInfo verifInfo = (VerifyInfo)lstArrVerifyInfo[i];
                        ArrayList rIems = verifInfo.GetResponseItems();

                        if (rIems != null && rIems.Count > 0)
                        {
                            for (int j = 0; j < rIems.Count; j++)
                            {
                                ResponseItem rItem = (ResponseItem)rIems[j];
                                String id = rItem.GetResponseItemId();
                                if (id != null)
                                {
                                    // An X509CRL or OCSP item with no values still creates the
                                    // table without adding a key. The result is then empty but has
                                    // no ERROR entry, and CreatePAdESLTV treats it as no data.
                                    if (id.Equals("X509CRL", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        if (crlNOcspValues == null)
                                        {
                                            crlNOcspValues = new Hashtable();
                                        }
                                        ArrayList rvalues = rItem.GetResponseItemValueAsCrlsOrOcspResponses();
                                        if (rvalues != null && rvalues.Count > 0)
                                        {
                                            // Values of a repeated id across VerifyInfo entries
                                            // are merged into one list.
                                            if (lstArrListCRL == null)
                                            {
                                                lstArrListCRL = new ArrayList();
                                                crlNOcspValues.Add("X509CRL", lstArrListCRL);
                                            }
                                            lstArrListCRL.AddRange(rvalues);
                                        }
                                    }
                                    if (id.Equals("OCSP", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        if (crlNOcspValues == null)
                                        {
                                            crlNOcspValues = new Hashtable();
                                        }
                                        ArrayList rvalues = rItem.GetResponseItemValueAsCrlsOrOcspResponses();
                                        if (rvalues != null && rvalues.Count > 0)
                                        {
                                            if (lstArrListOCSP == null)
                                            {
                                                lstArrListOCSP = new ArrayList();
                                                crlNOcspValues.Add("OCSP", lstArrListOCSP);
                                            }
                                            lstArrListOCSP.AddRange(rvalues);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // A null table here means no X509CRL or OCSP item came back at all, which is
                // treated as a service error.
                if (crlNOcspValues == null)
                {
                    crlNOcspValues = new Hashtable();

                    // In case of Verification service error
                    string[] separator = { "] " };
                    // Splits at "] " and keeps the second piece. Example: "[x] Not found" gives
                    // ["[x", "Not found"], so ERROR becomes "Not found". The message must contain
                    // the separator followed by text for index 1 to exist.
                    string[] errorParts = certValResp.GetErrorMessage().Split(separator, StringSplitOptions.RemoveEmptyEntries);

                    crlNOcspValues.Add("ERROR", errorParts[1]);
                }

            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            return crlNOcspValues;
        }

        /**
    * This methods sends time stamp request to the Time Stamp Authority based on the content provided 
    **/
        private byte[] timeStamp(byte[] a_contentForTimeStamp, String a_tsaServiceURL, String a_hashAlgorithm)
        {
            // The client computes the message imprint from the content with the given digest, and
            // the token is asked to include the TSA certificate. A "rejection" status copies
            // status, message and code into this response and returns null. Otherwise the encoded
            // token is returned.
            TspRequest req = new TspRequest(a_contentForTimeStamp);
            req.SetDigestAlgorithm(a_hashAlgorithm);
            req.SetRequestCertificate(true);
            req.SetComputeMessageImprint(true);

            if (m_objSslKey != null)
            {
                req.SetSslClientCredentials(m_objSslKey);
            }

            if (m_strPolicyOID != null)
            {
                req.SetPolicyId(m_strPolicyOID);
            }


            Com.Dallanix.ADSS.Client.API.TSP.TspResponse res = (Com.Dallanix.ADSS.Client.API.TSP.TspResponse)req.Send(a_tsaServiceURL);
            if (res.GetStatus().Equals("rejection",StringComparison.InvariantCultureIgnoreCase))
            {
                m_strResponseStatus = res.GetStatus();
                m_strErrorMessage = res.GetErrorMessage();
                m_iErrorCode = res.GetErrorCode();
                return null;
            }
            return res.GetTimestampToken().GetEncoded();
        }

        /// <summary>
        /// Mirrors ParseDSS: it reads Profile and RequestID, processes Result and OptionalOutputs,
        /// and pairs outputs with signers by position. It differs in that errors are only recorded
        /// through SetError, with no console output.
        /// </summary>
        private void ParseXML(XmlDocument a_objDocument, ArrayList a_listPdfSigners)
        {
            try
            {
                m_docSignResponse = a_objDocument;
                /** 
                 * Get signed file. 
                 * */
                XmlNode signResponseNode = a_objDocument.DocumentElement;

                XmlAttributeCollection att = signResponseNode.Attributes;
                m_strProfileId = att["Profile"].Value; ;
                m_strRequestId = att["RequestID"].Value;

                XmlNodeList xmlRootNodeList = signResponseNode.ChildNodes;

                foreach (XmlNode xmlNode in xmlRootNodeList)
                {

                    string nodeName = xmlNode.LocalName;
                    switch (nodeName)
                    {
                        case "Result":
                            GetResultsFromResponse(xmlNode);
                            break;
                        case "OptionalOutputs":
                            XmlNodeList optionalOutputNodeList = xmlNode.ChildNodes;
                            int i = 0;
                            foreach (XmlNode ooNode in optionalOutputNodeList)
                            {
                                XmlNode n1 = ooNode.ChildNodes.Item(0);
                                XmlNode n2 = n1.ChildNodes.Item(0);
                                // This path embeds and, when PAdES-LTV was requested, upgrades
                                // each signature.
                                if (a_listPdfSigners != null)
                                {
                                    PDFSigner pdfSigner = (PDFSigner)a_listPdfSigners[i];
                                    byte[] byteArrData = System.Convert.FromBase64String(n2.InnerText);
                                    pdfSigner.EmbedSignature(byteArrData);
                                    if (m_strPadesSignatureType != null && m_strPadesSignatureType.Equals(PADES_LTV, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        this.CreatePAdESLTV(pdfSigner, byteArrData);
                                    }
                                    m_listSignedDocument.Add(pdfSigner.GetSignedDocument());
                                }
                                else
                                {
                                    m_listSignedDocument.Add(System.Convert.FromBase64String(n2.InnerText));
                                }
                                i++;
                            }
                            break;
                        default:
                            break;
                    }

                }
            }
            catch (System.Exception ex)
            {
                this.SetError(ex.Message, ex);
            }

        }

        /// <summary>
        /// Copies result fields from the children of a Result node, and each child name is matched
        /// on its local name only.
        /// </summary>
        private void GetResultsFromResponse(XmlNode xmlResultsNode)
        {
            XmlNodeList xmlNodeListResult = xmlResultsNode.ChildNodes;
            foreach (XmlNode node in xmlNodeListResult)
            {
                switch (node.LocalName)
                {
                    case "ResultMajor":
                        // The status is the text after the first 39 characters of ResultMajor;
                        // shorter text leaves the status as it was. The full ResultMajor text is
                        // kept either way.
                        if (node.InnerText != null && node.InnerText.Length > 39)
                        {
                            m_strResponseStatus = node.InnerText.Substring(39);
                        }
                        m_strResultMajor = node.InnerText;
                        break;
                    case "ResultMinor":
                        m_strResultMinor = node.InnerText;
                        break;
                    case "ResultMessage":
                        m_strErrorMessage = node.InnerText;
                        try
                        {
                            // Takes the five characters starting at index 7 as the code, so the
                            // message needs at least 12 characters. A short message or non-digit
                            // text gives -1.
                            m_iErrorCode = System.Convert.ToInt32(m_strErrorMessage.Substring(7, 5));
                        }
                        catch (System.Exception)
                        {
                            m_iErrorCode = -1;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Parses the CMS signature and reads each signer's signature-timestamp unsigned attribute,
        /// expecting it to be present. The timestamp token built from it supplies the certificates
        /// that match the token's signer ID. A later signer's matches overwrite an earlier one's,
        /// and the result is null when none match.
        /// </summary>
        [Obsolete("Deprecated. As of release 4.8.2, replaced by GetTimestampCertChain(byte[] a_byteSignature)")]
        public static X509Certificate[] getTimestampCertChain(byte[] a_byteSignature)
        {
            X509Certificate[] x509CertChain = null;
            CmsSignedData cmsSignedData = new CmsSignedData(new MemoryStream(a_byteSignature));
            SignerInformationStore signers = cmsSignedData.GetSignerInfos();

            foreach (SignerInformation signer in signers.GetSigners())
            {
                int count = 0;
                //Get the Certificate
                Org.BouncyCastle.Asn1.Cms.Attribute attribute = signer.UnsignedAttributes[PkcsObjectIdentifiers.IdAASignatureTimeStampToken];
                Org.BouncyCastle.Asn1.Cms.ContentInfo contentInfo = Org.BouncyCastle.Asn1.Cms.ContentInfo.GetInstance(attribute.AttrValues[0]);
                TimeStampToken timeStampToken = new TimeStampToken(contentInfo);
                IX509Store x509store = timeStampToken.GetCertificates("Collection");
                ICollection matches = x509store.GetMatches(timeStampToken.SignerID);

                if (matches != null && matches.Count > 0)
                {
                    x509CertChain = new X509Certificate[matches.Count];
                    // Copies the matched certificates in the order the store returns them, with
                    // count as the write position.
                    foreach (X509Certificate cert in matches)
                    {
                        x509CertChain[count] = cert;
                        count++;
                    }
                }
            }

            return x509CertChain;
        }
        /// <summary>
        /// Delegates to the older method, so both behave the same.
        /// </summary>
        public static X509Certificate[] GetTimestampCertChain(byte[] a_byteSignature)
        {
            return getTimestampCertChain(a_byteSignature);
        }

        /// <summary>
        /// Gets revocation data for the signer chain and then for the timestamp chain, and throws
        /// if either lookup returns ERROR. It embeds any CRLs and OCSP responses found as a
        /// document security store, then adds a document timestamp when a TSA URL is set. The order
        /// matters because each step works on the document left by the one before.
        /// </summary>
        private void CreatePAdESLTV(PDFSigner a_objPdfSigner, byte[] a_arrByteSignaturesData)
        {
            List<byte[]> lstCrl = new List<byte[]>();
            List<byte[]> lstOCSP = new List<byte[]>();
            X509Certificate[] certChain = Com.Dallanix.ADSS.Client.API.Util.Util.GetSignerCertChain(a_arrByteSignaturesData);
        Hashtable htCrlOcspResponse = getRevocationInformationFromVerService(certChain);
            String szError = null;
            if (htCrlOcspResponse["ERROR"] != null)
            {
                szError = (String)htCrlOcspResponse["ERROR"];

                throw new Exception(szError);
            }
            PopulateCrlOcspList(htCrlOcspResponse, lstCrl, lstOCSP);

            // Timestamp cert chain
            certChain = getTimestampCertChain(a_arrByteSignaturesData);
            htCrlOcspResponse = getRevocationInformationFromVerService(certChain);
            if (htCrlOcspResponse["ERROR"] != null)
            {
                szError = (String)htCrlOcspResponse["ERROR"];

                throw new Exception(szError);
            }
            PopulateCrlOcspList(htCrlOcspResponse, lstCrl, lstOCSP);

            // The security store is built only when at least one CRL or OCSP response was
            // collected; otherwise the method goes straight to the document timestamp.
            if ((lstCrl != null && lstCrl.Count > 0) || (lstOCSP != null && lstOCSP.Count > 0))
            {
                DocumentSecurityStore docSecurityStore = new DocumentSecurityStore();
                SignatureValidationInformation sigValInfo = new SignatureValidationInformation();
                // The same CRL and OCSP lists go to the document-wide store and to this
                // signature's validation entry, which is keyed by the signature bytes.
                if (lstCrl.Count > 0)
                {
                    docSecurityStore.SetCrls(lstCrl);
                    sigValInfo.SetCrls(lstCrl);
                }
                if (lstOCSP.Count > 0)
                {
                    docSecurityStore.SetOcspResponses(lstOCSP);
                    sigValInfo.SetOcspResponses(lstOCSP);
                }

                List<byte[]> lstCerts = new List<byte[]>();

                for (int i = 0; i < certChain.Length; i++)
                {

                    lstCerts.Add(certChain[i].GetEncoded());
                }

                sigValInfo.SetCerts(lstCerts);
                sigValInfo.SetSignature(a_arrByteSignaturesData);
                docSecurityStore.AddSignaturesValidationInfo(sigValInfo);
                try
                {
                    byte[] signedPdfData = a_objPdfSigner.GetSignedDocument();
                    a_objPdfSigner.EmbedSecurityStore(signedPdfData, docSecurityStore);

                }
                catch (System.Exception ex)
                {
                    throw ex;
                }

            }


            // Reads the document again after the store is embedded, so the timestamp data covers
            // the added revocation information.
            byte[] dataSigned = a_objPdfSigner.GetSignedDocument();
            byte[] contentForTimeStamp = a_objPdfSigner.GetDocumentTimeStampData(dataSigned);
            String szTSAServiceHandlerName = m_strTimestampURL;
            byte[] byteArrTimeStampToken = null;
            // No timestamp URL skips the document timestamp. A rejected request returns null, so
            // nothing is embedded and no exception is thrown; the rejection is visible only in the
            // status fields.
            if (szTSAServiceHandlerName != null)
            {
                byteArrTimeStampToken = timeStamp(contentForTimeStamp, szTSAServiceHandlerName, m_strHashAlgorithm);
                if (byteArrTimeStampToken != null)
                {
                    a_objPdfSigner.EmbedDocumentTimeStamp(dataSigned, byteArrTimeStampToken);
                }
            }
        }
    }
}
