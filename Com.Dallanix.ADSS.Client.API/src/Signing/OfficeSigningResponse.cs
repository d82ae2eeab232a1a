/*
 * Turns a signing server's reply, either a DSS XML document or an HTTP message or multipart
 * response, into a list of signed Office documents. Parse reads a positional list that holds the
 * payload, the request mode and, optionally, local signing sessions and verification settings,
 * then sends the payload to the matching parser. When local sessions exist, each returned
 * signature is matched to the session at the same position, embedded into it, and optionally
 * upgraded to a stronger XAdES form through a call to a verification server. Parse must run first,
 * because it sets the signers, signature form and verification settings that the embedding and
 * upgrade steps read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalleNia;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Verification;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using Com.Dallanix.ADSS.Client.API.Signing;
using FormData = Com.Dallanix.ADSS.Client.API.Multipart.FormData;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    /// <summary>
    /// This class contains the parsed response for the Generic Office Document Server 
    /// </summary>
    public class OfficeSigningResponse : SigningResponse
    {
        /// <summary>
        /// Holds OfficeSigningSession objects in the same order as the signatures the server
        /// returns, so signature k is always embedded by the session at position k. Parse sets it
        /// only when the response list has more than two entries.
        /// </summary>
        private ArrayList m_lstLocalSigners;        //Will be set to null unless Complete Signing transsaction is performed
        /// <summary>
        /// Kept only in DSS mode and handed out by ToXML; in HTTP mode it keeps whatever value it
        /// already had.
        /// </summary>
        private XmlDocument m_docOfficeSigningResponse;
        private string m_strProfileId;
        protected string m_strResultMajor;
        protected string m_strResultMinor;
        /// <summary>
        /// Set only by the HTTPMessage overload of ParseHTTP; the multipart overload leaves it
        /// unchanged.
        /// </summary>
        protected HTTPMessage m_objHttpResponse;        //HTTP Message in case of stand alone signing

        /// <summary>
        /// These four values come from Parse. UpgradeSignature uses the originator, URL and profile
        /// to reach the verification server, and the signature form decides whether an upgrade
        /// happens at all.
        /// </summary>
        private string m_strOriginatorId;
        private string m_strVerificationURL;
        private string m_strVerificationProfileID;
        private string m_strSignatureForm;

        /// <summary>
        /// Construct an OfficeSigningResponse object to store the X509Certificate parameter
        /// </summary>
        /// <param name="a_objSigningCertificates">X509 Certificate</param>
        protected internal OfficeSigningResponse(X509Certificate[] a_objSigningCertificates)
            : base(a_objSigningCertificates)
        {
        }

        /// <summary>
        /// Construct an OfficeSigningResponse object to store the parameters
        /// </summary>
        /// <param name="a_strErrorMessage">Error message</param>
        /// <param name="ex">Exception</param>
        protected internal OfficeSigningResponse(string a_strErrorMessage, Exception ex) : base(a_strErrorMessage,ex)
        {
        }

        /// <summary>
        /// Returns profile ID of the current transaction
        /// </summary>
        /// <returns>The profile ID of the signing response object is returned</returns>
        public string GetProfileId()
        {
            return this.m_strProfileId;
        }

        /// <summary>
        /// Method to get the single signed office document that was signed using the generic office signer.
        /// Applications using single document signing should always call GetDocument to retrieve the signed document.
        /// </summary>
        /// <returns>The first signed office document in the ArrayList m_listSignedDocument is return</returns>
        public byte[] GetDocument()
        {
            // Reads element zero, so if parsing produced no document, for example for a FAILED or
            // PENDING status, the ArrayList indexer throws instead of returning null.
            return (byte[])m_listSignedDocument[0];
        }

        /// <summary>
        /// Method to get the list of signed office documents that were signed using the generic office signer as in the case of multiple document signing profiles.
        /// Single document signing profiles should use the GetDocument() method instead.
        /// </summary>
        /// <returns>ArrayList m_listSignedDocument is returned</returns>
        public ArrayList GetDocuments()
        {
            return this.m_listSignedDocument;
        }

        /// <summary>
        /// Filled only by GetResultsFromResponse, so after an HTTP-mode parse it keeps its earlier
        /// value.
        /// </summary>
        public string GetResultMajor()
        {
            return this.m_strResultMajor;
        }

        public string GetResultMinor()
        {
            return this.m_strResultMinor;
        }

        /// <summary>
        /// This method parses the parameters received from Signing Server and constructs appropriate objects. It gets the local signers from the array received in parameters.
        /// </summary>
        /// <param name="a_objResponse">Object containing the DSS/HTTP request</param>
        public override void Parse(Object a_objResponse)
        {
            // A fresh list is created on every Parse because all parse paths only append to it;
            // without this reset, a second Parse would mix in documents from the first.
            this.m_listSignedDocument = new ArrayList();

            // Layout: [0] payload, [1] request mode, [2] signer list, then verification settings.
            // With 6 entries, [3] is the URL, [4] the originator and [5] the form, and no
            // verification profile is set. With 7 or more, the profile sits at [4] and the
            // originator and form move to [5] and [6].
            ArrayList lstResponseData = (ArrayList)a_objResponse;
            // Two entries means no local signers are passed, so m_lstLocalSigners keeps its
            // current value, null on a fresh object, and the parsers store the payload bytes as
            // they are.
            if (lstResponseData.Count == 2)
            {
                this.m_iRequestMode = (int)lstResponseData[1];
            }
            else
            {
                this.m_iRequestMode = (int)lstResponseData[1];
                this.m_lstLocalSigners = (ArrayList)lstResponseData[2];

                //--------------------------Added for Sign and Verify of new version
                if (lstResponseData.Count >= 7)
                {
                    this.m_strVerificationURL = (string)lstResponseData[3];
                    this.m_strVerificationProfileID = (string)lstResponseData[4];
                    this.m_strOriginatorId = (string)lstResponseData[5];
                    this.m_strSignatureForm = (string)lstResponseData[6];
                }
                else
                {
                    this.m_strVerificationURL = (string)lstResponseData[3];
                    this.m_strOriginatorId = (string)lstResponseData[4];
                    this.m_strSignatureForm = (string)lstResponseData[5];
                }
                //--------------------------
            }

            // The mode decides how element zero is cast. A mode that matches neither constant, or
            // an HTTP payload of any other type, leaves the document list empty without any error.
            if (this.m_iRequestMode == Request.DSS)
            {
                this.m_docOfficeSigningResponse = (XmlDocument)lstResponseData[0];
                ParseDSS(this.m_docOfficeSigningResponse, this.m_lstLocalSigners);
            }
            else if (this.m_iRequestMode == Request.HTTP)
            {
                if (lstResponseData[0] is HTTPMessage)
                {
                    ParseHTTP((HTTPMessage)lstResponseData[0], this.m_lstLocalSigners);
                }
                else if (lstResponseData[0] is HttpMultipartParser)
                {
                    ParseHTTP((HttpMultipartParser)lstResponseData[0], this.m_lstLocalSigners);
                }
            }
        }

        /// <summary>
        /// This method parses the HTTP request to get the response.
        /// </summary>
        /// <param name="a_objHttpMessage">Object containing the HTTP Response</param>
        /// <param name="a_listSigners">List of Signers</param>
        private void ParseHTTP(HTTPMessage a_objHttpMessage, ArrayList a_listSigners)
        {
            try
            {
                // Every header is copied as returned by GetHeader; later steps test the status and
                // error code for null or empty before using them.
                this.m_objHttpResponse = a_objHttpMessage;  //Store HTTP Message as it could be useful to the calling method.
                this.m_strProfileId = a_objHttpMessage.GetHeader(HTTPMessageConstants.PROFILE_ID);
                this.m_strRequestId = a_objHttpMessage.GetHeader(HTTPMessageConstants.REQUEST_ID);
                this.m_strTransactionID = a_objHttpMessage.GetHeader(HTTPMessageConstants.TRANSACTION_ID);
                this.m_strResponseStatus = a_objHttpMessage.GetHeader(HTTPMessageConstants.RESPONSE_STATUS);
                this.m_strErrorMessage = a_objHttpMessage.GetHeader(HTTPMessageConstants.MESSAGE);

                // The error code is converted only when the header has text; a non-numeric value
                // makes Convert.ToInt32 throw, which the catch below records through SetError.
                string strErrorCode = a_objHttpMessage.GetHeader(HTTPMessageConstants.ERROR_CODE);
                if (!string.IsNullOrEmpty(strErrorCode))
                {
                    this.m_iErrorCode = Convert.ToInt32(strErrorCode);
                }

                //----------------------------Ammended for Sign and Verify of new version
                if (!string.IsNullOrEmpty(this.m_strResponseStatus) && !this.m_strResponseStatus.Equals("FAILED", StringComparison.InvariantCultureIgnoreCase) && !this.m_strResponseStatus.Equals("PENDING", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Reached only when a status is present and is neither FAILED nor PENDING
                    // (ignoring case); a missing status header yields no documents even if a body
                    // was sent.
                    byte[] byteArrData = a_objHttpMessage.GetBody();
                    // With at least one local signer, the body is one signature for signer 0 and
                    // is embedded into that session. Otherwise the body is already the signed
                    // document.
                    if (a_listSigners != null && a_listSigners.Count > 0)
                    {
                        this.embedAndEnhancedSignatures(0, byteArrData);
                    }
                    else
                    {
                        this.m_listSignedDocument.Add(byteArrData);
                    }
                }
                //------------------------------------
            }
            catch (Exception ex)
            {
                // The exception is recorded and not rethrown, so callers must check the inherited
                // error state rather than rely on an exception.
                SetError(ex.Message, ex);
            }
        }

        private void ParseHTTP(HttpMultipartParser a_objHttpResponse, ArrayList a_listSigners)
        {
            try
            {
                HttpMultipartParser multipartResponse = a_objHttpResponse;
                this.m_strProfileId = multipartResponse.GetHeader(HTTPMessageConstants.PROFILE_ID);
                this.m_strRequestId = multipartResponse.GetHeader(HTTPMessageConstants.REQUEST_ID);
                this.m_strTransactionID = multipartResponse.GetHeader(HTTPMessageConstants.TRANSACTION_ID);
                this.m_strResponseStatus = multipartResponse.GetHeader(HTTPMessageConstants.RESPONSE_STATUS);
                this.m_strErrorMessage = multipartResponse.GetHeader(HTTPMessageConstants.MESSAGE);

                string strErrorCode = multipartResponse.GetHeader(HTTPMessageConstants.ERROR_CODE);
                if (!string.IsNullOrEmpty(strErrorCode))
                {
                    this.m_iErrorCode = Convert.ToInt32(strErrorCode);
                }

                //------------------Ammended for Sign and Verify of new version
                if (!string.IsNullOrEmpty(this.m_strResponseStatus) && !this.m_strResponseStatus.Equals("FAILED", StringComparison.InvariantCultureIgnoreCase) && !this.m_strResponseStatus.Equals("PENDING", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Each form-data part is one signature or document, taken in the order
                    // GetAllFormDataList returns them.
                    List<FormData> lstFormData = multipartResponse.GetAllFormDataList();
                    if (lstFormData != null && lstFormData.Count > 0)
                    {
                        int index = 0;
                        FormData pFormData;
                        foreach (Object objFormData in lstFormData)
                        {
                            pFormData = (FormData)objFormData;
                            if (a_listSigners != null)
                            {
                                // index advances only in this branch, so part 0 goes to signer 0,
                                // part 1 to signer 1, and so on; a failure in any part stops the
                                // loop and ends in SetError.
                                embedAndEnhancedSignatures(index, pFormData.GetData());
                                index++;
                            }
                            else
                            {
                                this.m_listSignedDocument.Add(pFormData.GetData());
                            }
                        }
                    }
                }
                //-------------------------------------
            }
            catch (Exception e)
            {
                SetError(e.Message, e);
            }
        }

        //***************************************************//
        private void embedAndEnhancedSignatures(int index, byte[] a_byteArrData)
        {
            OfficeSigningSession pSigningSession;
            byte[] signedDocumentBytes = null;


            // Takes the session at the payload's position; if there are fewer sessions than
            // payloads, the ArrayList indexer throws ArgumentOutOfRangeException.
            pSigningSession = (OfficeSigningSession)m_lstLocalSigners[index++];

            String xmlSignature = null;
            // On success IntegrateSignatureBytes fills xmlSignature through the ref parameter; on
            // failure the session's ErrorDescription becomes the exception text.
            if (pSigningSession.IntegrateSignatureBytes(a_byteArrData, ref xmlSignature))
            {
                // A null form or plain XAdES embeds the signature as produced. Any other form
                // first passes through UpgradeSignature; for example the XAdES-T office form is
                // upgraded with SignatureVerificationRequest.XAdES_T before IntegrateSignedXML
                // builds the document.
                if (m_strSignatureForm != null && !m_strSignatureForm.Equals(OfficeSigningRequest.OFFICE_SIG_XADES))
                {
                    String strUpdatedSignature = UpgradeSignature(xmlSignature, m_strSignatureForm);
                    pSigningSession.IntegrateSignedXML(strUpdatedSignature, out signedDocumentBytes);
                }
                else
                {
                    pSigningSession.IntegrateSignedXML(xmlSignature, out signedDocumentBytes);
                }
            }
            else
            {
                // This propagates to the ParseHTTP catch, or out of embedSignatures to its caller,
                // so one failing signer stops all later signers.
                throw new Exception(pSigningSession.ErrorDescription.ToString());
            }
            // Appending in call order keeps the document list aligned with the signer list.
            m_listSignedDocument.Add(signedDocumentBytes);

        }

        /// <summary>
        /// Embeds signatures obtained outside Parse, item i into signer i, using the signers and
        /// signature form that Parse stored. A null or empty list throws before any session is
        /// touched, and unlike the parse paths, errors here reach the caller.
        /// </summary>
        public void embedSignatures(ArrayList a_lstByteArrData)
        {
            int i = 0;
            if (a_lstByteArrData == null || a_lstByteArrData.Count <= 0)
            {
                throw new Exception("Signatures are not available for embedding");
            }
            foreach (byte[] a_byteArrData in a_lstByteArrData)
            {
                this.embedAndEnhancedSignatures(i, a_byteArrData);
                i++;
            }
        }

        protected XmlDocument ToXML()
        {
            return this.m_docOfficeSigningResponse;

        }
        //--------------------------------------------------//
        /// <summary>
        /// This method parses the response document received from remote Signing Server for DSS signing request.
        /// The document will consist of PKCS1 Signature(s)
        /// </summary>
        /// <param name="a_objDocument">Document containing the signature</param>
        /// <param name="a_listSigners">List of Signers</param>
        private void ParseDSS(XmlDocument a_objDocument, ArrayList a_listSigners)
        {
            try
            {
                // Also stored in the inherited DSS response field so base-class accessors see the
                // same document.
                this.m_docSignResponse = a_objDocument;

                XmlNode xmlRoot = a_objDocument.DocumentElement;
                XmlAttributeCollection xmlAttributes = xmlRoot.Attributes;

                // The attribute indexer returns null for a missing attribute, so a missing Profile
                // or RequestID raises NullReferenceException, which the catch below records.
                m_strProfileId = xmlAttributes["Profile"].Value;
                m_strRequestId = xmlAttributes["RequestID"].Value;

                XmlNodeList xmlChildren = xmlRoot.ChildNodes;
                // Children are processed in document order; any element other than Result or
                // OptionalOutputs is ignored.
                foreach (XmlNode xmlChild in xmlChildren)
                {
                    switch (xmlChild.LocalName)
                    {
                        case "Result":
                            GetResultsFromResponse(xmlChild);
                            break;
                        case "OptionalOutputs":
                            GetOptionalOutputs(xmlChild, a_listSigners);
                            break;
                    }//switch
                }//for
            }
            catch (Exception e)
            {
                // The exception is written to the console and then recorded through SetError; it
                // is not rethrown.
                System.Console.Write(e);
                System.Console.WriteLine(e.Source);
                System.Console.WriteLine(e.StackTrace);
                SetError(e.Message, e);
            }
        }

        /// <summary>
        /// This method parses the primary response information 
        /// </summary>
        /// <param name="xmlResultsNode"></param>
        private void GetResultsFromResponse(XmlNode xmlResultsNode)
        {
            XmlNodeList arrResults = xmlResultsNode.ChildNodes;
            foreach (XmlNode xmlResult in arrResults)
            {
                switch (xmlResult.LocalName)
                {
                    // ResultMajor fills both the generic response status used by the base class
                    // and the DSS-specific result major.
                    case "ResultMajor":
                        this.m_strResponseStatus = xmlResult.InnerText;
                        this.m_strResultMajor = xmlResult.InnerText;
                        break;
                    case "ResultMinor":
                        this.m_strResultMinor = xmlResult.InnerText;
                        break;
                    case "ResultMessage":
                        this.m_strErrorMessage = xmlResult.InnerText;
                        try
                        {
                            // Reads the five characters starting at index 7, so the message must
                            // be at least 12 characters long. A shorter or non-numeric message
                            // makes the code -1.
                            this.m_iErrorCode = Convert.ToInt32((this.m_strErrorMessage).Substring(7, 5));
                        }
                        catch (Exception)
                        {
                            this.m_iErrorCode = -1;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Parses OptionalOutputs XML node and gets the Signature object.The parsed object is then integrated into the local signing object
        /// </summary>
        /// <param name="xmlResultNode">XmlNode containing the results received from the remote Signing Server</param>
        /// <param name="a_listSigners">List of Signers</param>
        private void GetOptionalOutputs(XmlNode xmlResultNode, ArrayList a_listSigners)
        {
            // Each child of OptionalOutputs is one signature result; its first child's first child
            // holds the Base64 text of the signature.
            XmlNodeList arrDssResultNodes = xmlResultNode.ChildNodes;

            int i = 0;
            foreach (XmlNode xmlDssResult in arrDssResultNodes)
            {
                XmlNode xmlSignatureObjectNode = xmlDssResult.ChildNodes.Item(0);
                XmlNode xmlConvertedSigObjectNode = xmlSignatureObjectNode.ChildNodes.Item(0);
                // Text that is not valid Base64 makes FromBase64String throw FormatException,
                // which ends parsing in ParseDSS's catch.
                byte[] arrSignatureBytes = Convert.FromBase64String(xmlConvertedSigObjectNode.InnerText);

                // Without signers, the raw signature bytes are stored, not an embedded document.
                if (a_listSigners != null)
                {
                    // i counts every child, so the nth child of OptionalOutputs always pairs with
                    // the nth signer, the same pairing the HTTP paths use.
                    OfficeSigningSession pSigningSession = (OfficeSigningSession)a_listSigners[i];

                    String xmlSignature = null;
                    Byte[] signedDocumentBytes = null;
                    if (pSigningSession.IntegrateSignatureBytes(arrSignatureBytes, ref xmlSignature))
                    {
                        if (m_strSignatureForm != null && !m_strSignatureForm.Equals(OfficeSigningRequest.OFFICE_SIG_XADES))
                        {
                            String strUpdatedSignature = UpgradeSignature(xmlSignature, m_strSignatureForm);
                            pSigningSession.IntegrateSignedXML(strUpdatedSignature, out signedDocumentBytes);
                        }
                        else
                        {
                            pSigningSession.IntegrateSignedXML(xmlSignature, out signedDocumentBytes);
                        }
                    }
                    else
                    {
                        throw new Exception(pSigningSession.ErrorDescription.ToString());
                    }

                    // The document is added only after a successful integration, keeping document
                    // order equal to signer order.
                    m_listSignedDocument.Add(signedDocumentBytes);
                }
                else
                {
                    m_listSignedDocument.Add(arrSignatureBytes);
                }

                i++;
            }
        }

        /// <summary>
        /// Sends the embedded XML signature to the verification server as a DSS request carrying
        /// the originator and a fixed transaction ID. It asks for an updated signature in the
        /// requested form and returns that updated signature decoded as UTF-8 text. Each call makes
        /// one network request for each signature.
        /// </summary>
        private string UpgradeSignature(String a_strXmlSignature, String a_strSignatureType)
        {
            String strUpdatedSignature = null;
            SignatureVerificationRequest pVerificationRequest = new SignatureVerificationRequest(m_strOriginatorId, "Trans-1");
            pVerificationRequest.SetRequestMode(VerificationRequest.DSS);
            SignatureInfo pSignatureInfo = new SignatureInfo("signature.id.001", System.Text.Encoding.UTF8.GetBytes(a_strXmlSignature), SignatureInfo.SIGNED_DOCUMENT_TYPE_MS_OFFICE);
            pVerificationRequest.AddSignatureInfo(pSignatureInfo);
            // GetAdvanceSignatureType throws for any form it cannot map, so an unsupported form
            // fails here before any request is sent.
            pVerificationRequest.SetReturnUpdatedSignature(GetAdvanceSignatureType(a_strSignatureType));

            // A null or empty verification profile means the request is sent without a profile ID.
            if (m_strVerificationProfileID != null && !m_strVerificationProfileID.Equals(""))
                pVerificationRequest.SetProfileId(m_strVerificationProfileID);

            VerificationResponse pVerificationResponse = (VerificationResponse)(object)pVerificationRequest.Send(m_strVerificationURL);
            // An unsuccessful verification throws with the server's error message, which stops
            // embedding for this signer and every later one.
            if (pVerificationResponse.IsSuccessful())
            {
                Byte[] byteUpgradedSignature = pVerificationResponse.GetUpdatedSignature();
                strUpdatedSignature = System.Text.Encoding.UTF8.GetString(byteUpgradedSignature);
            }
            else
            {
                throw new Exception(pVerificationResponse.GetErrorMessage());
            }

            return strUpdatedSignature;
        }

        /// <summary>
        /// Maps the office signature form to the matching verification constant, for example the
        /// X-L type 1 form to XAdES_X_L. Unmatched values, plain XAdES included, throw; callers
        /// avoid that by handling plain XAdES before they reach here.
        /// </summary>
        private string GetAdvanceSignatureType(String a_strSignatureType)
        {
            if (a_strSignatureType.Equals(OfficeSigningRequest.OFFICE_SIG_XADES_T))
            {
                return SignatureVerificationRequest.XAdES_T;
            }
            else if (a_strSignatureType.Equals(OfficeSigningRequest.OFFICE_SIG_XADES_C))
            {
                return SignatureVerificationRequest.XAdES_C;
            }
            else if (a_strSignatureType.Equals(OfficeSigningRequest.OFFICE_SIG_XADES_X_TYPE1))
            {
                return SignatureVerificationRequest.XAdES_X;
            }
            else if (a_strSignatureType.Equals(OfficeSigningRequest.OFFICE_SIG_XADES_X_L_TYPE1))
            {
                return SignatureVerificationRequest.XAdES_X_L;
            }
            else
            {
                throw new Exception("Signature Type " + a_strSignatureType + " not supported");
            }
        }
    }
}
