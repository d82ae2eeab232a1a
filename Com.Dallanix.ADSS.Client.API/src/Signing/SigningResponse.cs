/*
 * Turns a raw signing-service reply into signed documents, reading it in one of three formats:
 * XML, DSS or plain/multipart HTTP. Parse receives a packed list from the caller, stores its
 * signer objects and optional upgrade settings, then sends control to the matching parser by
 * request mode. Each parser fills the shared signed-document list and the status, ID and error
 * fields. Where signer objects are present, each returned item is passed through the signer at the
 * same position. If a target signature form is set, the result is sent to a verification service
 * for an upgraded signature. The getters and PublishDocument should only be used after Parse has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Linq;
using Com.Dallanix.ADSS.Client.API.Signature;
using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Verification;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    public class SigningResponse : Response
    {
        /// <summary>
        /// Signer objects taken from element 2 of the parsed list. The entry at position i handles
        /// returned item i. Only ASC_CmsSignature and ASC_XmlSignature entries produce output; an
        /// entry of any other type adds nothing.
        /// </summary>
        private ArrayList m_lstSigners = null;

        protected string m_strProfileId;

        /// <summary>
        /// Holds the results in the order they were parsed, each as either a byte array or an
        /// XmlDocument. Parse replaces this list with a new one on every call.
        /// </summary>
        protected ArrayList m_listSignedDocument = null;

        protected XmlDocument m_docSignResponse;

        protected HTTPMessage m_objHttpResponse;

        protected String m_strResultMajor;

        protected String m_strResultMinor;

        protected String m_strTransactionID;

        protected X509Certificate2 m_objSslKey = null;

        private String m_strOriginatorId = null;
        private String m_strVerificationURL = null;
        private String m_strVerificationProfileID = null;
        /// <summary>
        /// A null value, or the plain CAdES/XAdES form, means signatures are stored as returned.
        /// Any other value triggers a verification round trip to upgrade each signature.
        /// </summary>
        private String m_strSignatureForm = null;


        protected internal SigningResponse(X509Certificate[] a_objSigningCertificates)
           : base(a_objSigningCertificates)
        {
        }

        protected internal SigningResponse(String a_strErrorMessage, Exception ex)
           : base(a_strErrorMessage, ex)
        {
        }

        public void SetSslKey(X509Certificate2 a_objSslKey)
        {
            this.m_objSslKey = a_objSslKey;
        }

        public String GetProfileId()
        {
            return m_strProfileId;
        }

        public byte[] GetDocument()
        {
            // Returns only the first entry and casts it to a byte array. An empty list throws, and
            // so does an entry that holds an XmlDocument.
            return (byte[])m_listSignedDocument[0];
        }

        public XmlDocument GetXmlDocument()
        {
            // The check is true for an XmlDocument entry and false for a byte array. A byte array
            // is parsed into a new document.
            if (this.m_listSignedDocument[0].GetType().IsInstanceOfType(new XmlDocument()))
            {
                return (XmlDocument)this.m_listSignedDocument[0];
            }
            else
            {
                return Util.Util.CreateDocument((byte[])m_listSignedDocument[0]);
            }
        }

        /// <summary>
        /// Returns the live list itself, so changes a caller makes show up in later PublishDocument
        /// calls.
        /// </summary>
        public ArrayList GetDocuments()
        {
            return this.m_listSignedDocument;
        }

        public String GetResultMajor()
        {
            return m_strResultMajor;
        }

        public String GetResultMinor()
        {
            return m_strResultMinor;

        }

        public override void Parse(Object a_objResponse)
        {
            this.m_listSignedDocument = new ArrayList();
            // Expected layout: [0] the payload, [1] the request mode, [2] the signer list. After
            // that come either [3] verification URL, [4] verification profile, [5] originator, [6]
            // signature form, or, with only six entries, [3] URL, [4] originator, [5] form.
            ArrayList alValues = (ArrayList)a_objResponse;

            // With three to five entries only the signers are read, so the upgrade settings stay
            // as they are. For example, with six entries the verification profile stays null and
            // upgradeSignature sends no profile.
            if (alValues.Count >= 3)
            {
                this.m_lstSigners = (ArrayList)alValues[2];
                if (alValues.Count >= 7)
                {
                    this.m_strVerificationURL = (string)alValues[3];
                    this.m_strVerificationProfileID = (string)alValues[4];
                    this.m_strOriginatorId = (string)alValues[5];
                    this.m_strSignatureForm = (string)alValues[6];                                      
                }
                else if (alValues.Count >= 6)
                {
                    this.m_strVerificationURL = (string)alValues[3];
                    this.m_strOriginatorId = (string)alValues[4];
                    this.m_strSignatureForm = (string)alValues[5];
                }
            }

            // Element 1 may be any value Convert.ToInt32 accepts, such as a boxed int or a numeric
            // string.
            this.m_iRequestMode = Convert.ToInt32(alValues[1]);

            if (m_iRequestMode == Request.XML)
            {
                this.m_docSignResponse = (XmlDocument)alValues[0];
                ParseXML(this.m_docSignResponse);
            }
            else if (m_iRequestMode == Request.DSS)
            {
                this.m_docSignResponse = (XmlDocument)alValues[0];
                ParseDSS(this.m_docSignResponse, this.m_lstSigners);
            }
            else if (m_iRequestMode == Request.HTTP)
            {
                // A payload that is neither type leaves all result fields untouched and the
                // document list empty.
                if(alValues[0] is HTTPMessage)
                {
                    this.ParseHTTP((HTTPMessage)alValues[0], this.m_lstSigners);
                }
                else if (alValues[0] is HttpMultipartParser)
                {
                     this.ParseHTTP((HttpMultipartParser)alValues[0], this.m_lstSigners);
                }
            }
            else
            {
                // Any unrecognised mode is treated as success without inspecting the payload. The
                // XmlDocument itself is stored as the single result.
                this.m_docSignResponse = (XmlDocument)alValues[0];
                this.m_strResponseStatus = "SUCCESS";

                this.m_listSignedDocument.Add(m_docSignResponse);

            }

        }

        /// <summary>
        /// Reads status fields from the HTTP headers and treats the whole body as one document.
        /// Exceptions are recorded with SetError and not rethrown, so Parse returns normally and
        /// the caller must check the error state.
        /// </summary>
        private void ParseHTTP(HTTPMessage a_objHttpMessage, ArrayList a_listSigners)
        {
            try
            {
                this.m_objHttpResponse = a_objHttpMessage;

                this.m_strProfileId = this.m_objHttpResponse.GetHeader(HTTPMessageConstants.PROFILE_ID);
                this.m_strRequestId = this.m_objHttpResponse.GetHeader(HTTPMessageConstants.REQUEST_ID);
                this.m_strTransactionID = this.m_objHttpResponse.GetHeader(HTTPMessageConstants.TRANSACTION_ID);
                this.m_strResponseStatus = this.m_objHttpResponse.GetHeader(HTTPMessageConstants.RESPONSE_STATUS);
                this.m_strErrorMessage = this.m_objHttpResponse.GetHeader(HTTPMessageConstants.MESSAGE);
                String strErrorCode = this.m_objHttpResponse.GetHeader(HTTPMessageConstants.ERROR_CODE);
                // A missing or empty error-code header leaves the error code unchanged. A
                // non-numeric code throws and is recorded by the catch below.
                if (strErrorCode != null && !strErrorCode.Equals(""))
                {
                    this.m_iErrorCode = Convert.ToInt32(strErrorCode.Trim());
                }
                
                // The body is used only when the status is neither FAILED nor PENDING, compared
                // without regard to case. If the status header is absent, the comparison throws
                // and the catch records the error.
                if (!this.m_strResponseStatus.Equals("FAILED", StringComparison.InvariantCultureIgnoreCase)
                      && !this.m_strResponseStatus.Equals("PENDING", StringComparison.InvariantCultureIgnoreCase))
                {

                    if (a_listSigners != null)
                    {
                        // The single body always pairs with the first signer, at index 0.
                        embedSignaturesInDocuments(0, m_objHttpResponse.GetBody());
                    }
                    else
                    {
                        m_listSignedDocument.Add(m_objHttpResponse.GetBody());
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.StackTrace);
                this.SetError(ex.Message, ex);
            }


            return;
        }

        /// <summary>
        /// Runs the signer at the given index over one returned item and appends the result. Errors
        /// are recorded, not rethrown, so a failure leaves the list one entry short and processing
        /// continues with the next item. An index past the end of the signer list fails the same
        /// way.
        /// </summary>
        private void embedSignaturesInDocuments(int index, byte[] a_byteArrData)
        {
            try
            {
                Object objSigner = this.m_lstSigners[index];
                if (objSigner is ASC_CmsSignature)
                {
                    ASC_CmsSignature objCms = (ASC_CmsSignature)objSigner;
                    byte[] baCmsSignature = objCms.GetCmsSignature(a_byteArrData);
                    // Upgrading is skipped when no form is set or the form is plain CAdES. Any
                    // other form is sent through upgradeSignature as CAdES.
                    if (m_strSignatureForm != null && ! m_strSignatureForm.Equals(SigningRequest.FILE_SIG_CADES))
                    {
                        byte[] objCmsToBeAdded = upgradeSignature(baCmsSignature, m_strSignatureForm, SignatureInfo.SIGNED_DOCUMENT_TYPE_CAdES);
                        this.m_listSignedDocument.Add(objCmsToBeAdded);
                    }
                    else
                    {
                        this.m_listSignedDocument.Add(baCmsSignature);
                    }


                }
                else if (objSigner is ASC_XmlSignature)
                {
                    ASC_XmlSignature objXml = (ASC_XmlSignature)objSigner;
                    byte[] baXmlSignature = objXml.GetSignature(a_byteArrData);
                    // Same rule for XML signers: only forms other than plain XAdES go through the
                    // upgrade call.
                    if (m_strSignatureForm != null && !m_strSignatureForm.Equals(SigningRequest.XML_SIG_XADES))
                    {
                        byte[] objXmlToBeAdded = upgradeSignature(baXmlSignature, m_strSignatureForm, SignatureInfo.SIGNED_DOCUMENT_TYPE_XAdES);
                        this.m_listSignedDocument.Add(objXmlToBeAdded);
                    }
                    else
                    {
                        this.m_listSignedDocument.Add(baXmlSignature);
                    }

                }


            }
            catch (Exception ex)
            {
                Console.Write(ex.StackTrace);
                this.SetError(ex.Message, ex);
            }
        }

        /// <summary>
        /// Pairs byte array i in the given list with signer i and appends each result after the
        /// documents already present. A null or empty list throws before anything is added. An
        /// element that is not a byte array fails the cast in the loop, and that error is not
        /// caught here.
        /// </summary>
        public void embedSignatures(ArrayList a_lstByteArrData)
        {
            if( a_lstByteArrData == null || a_lstByteArrData.Count <= 0)
            {
                throw (new Exception("Signatures are not available for embedding"));
            }
            int index = 0;
            foreach (byte[] itrByteData in a_lstByteArrData)
            {
                embedSignaturesInDocuments( index, itrByteData );
                index ++;
            }
            
        }

        /// <summary>
        /// Sends one signature to the verification service at m_strVerificationURL as a DSS
        /// request. It asks for the signature back in the advanced form mapped from the requested
        /// type. The transaction and signature IDs are fixed strings, since each call carries a
        /// single signature. An unsuccessful reply throws with the server's message, which
        /// embedSignaturesInDocuments then records.
        /// </summary>
        private byte[] upgradeSignature(byte[] a_bArrSignatureToBeUpgrade, String a_strSignatureType, String a_strSignedDocType)
        {
            byte[] bArrSignature = null;
            SignatureVerificationRequest svReq = new SignatureVerificationRequest(this.m_strOriginatorId, "Trans-1");
            svReq.SetRequestMode(VerificationRequest.DSS);
            SignatureInfo siggInfo = new SignatureInfo("signature.id.001", a_bArrSignatureToBeUpgrade, a_strSignedDocType);
            svReq.AddSignatureInfo(siggInfo);
            svReq.SetReturnUpdatedSignature(getAdvanceSignatureType(a_strSignatureType));
            // The verification profile is sent only when it is non-empty. Otherwise the request
            // carries no profile ID.
            if (this.m_strVerificationProfileID != null && !m_strVerificationProfileID.Equals(""))
            {
                svReq.SetProfileId(this.m_strVerificationProfileID);
            }
            VerificationResponse svRes = (VerificationResponse)svReq.Send(this.m_strVerificationURL);
            if (svRes.IsSuccessful())
            {
                bArrSignature = svRes.GetUpdatedSignature();
            }
            else
            {
                throw (new Exception(svRes.GetErrorMessage()));
            }
            return bArrSignature;

        }


        /// <summary>
        /// Maps a signing-form constant to the matching verification constant. For example,
        /// FILE_SIG_CADES_T becomes CAdES_T. Any form not listed, including the plain CAdES and
        /// XAdES forms, throws, although the callers never pass those two.
        /// </summary>
        private String getAdvanceSignatureType(String a_strSignatureType)
        {
            if (a_strSignatureType.Equals(SigningRequest.FILE_SIG_CADES_T))
            {
                return SignatureVerificationRequest.CAdES_T;
            }
            else if (a_strSignatureType.Equals(SigningRequest.FILE_SIG_CADES_C))
            {
                return SignatureVerificationRequest.CAdES_C;

            }
            else if (a_strSignatureType.Equals(SigningRequest.FILE_SIG_CADES_X))
            {
                return SignatureVerificationRequest.CAdES_X;
            }
            else if (a_strSignatureType.Equals(SigningRequest.FILE_SIG_CADES_X_L))
            {
                return SignatureVerificationRequest.CAdES_X_L;

            }
            else if (a_strSignatureType.Equals(SigningRequest.FILE_SIG_CADES_A))
            {
                return SignatureVerificationRequest.CAdES_A;

            }
            else if (a_strSignatureType.Equals(SigningRequest.XML_SIG_XADES_T))
            {
                return SignatureVerificationRequest.XAdES_T;
            }
            else if (a_strSignatureType.Equals(SigningRequest.XML_SIG_XADES_C))
            {
                return SignatureVerificationRequest.XAdES_C;

            }
            else if (a_strSignatureType.Equals(SigningRequest.XML_SIG_XADES_X_TYPE1))
            {
                return SignatureVerificationRequest.XAdES_X;
            }
            else if (a_strSignatureType.Equals(SigningRequest.XML_SIG_XADES_X_L_TYPE1))
            {
                return SignatureVerificationRequest.XAdES_X_L;

            }
            else
            {
                throw (new Exception("Signature Type " + a_strSignatureType + " not supported"));
            }
        }

        /// <summary>
        /// Multipart variant: it reads the same headers, but each form-data part is a separate
        /// document. Like the single-body variant, it records errors instead of throwing them.
        /// </summary>
        private void ParseHTTP(HttpMultipartParser a_objHttpResponse, ArrayList a_listSigners)
        {
            try
            {
                HttpMultipartParser objHttpResponse = a_objHttpResponse;
                this.m_strProfileId = objHttpResponse.GetHeader(HTTPMessageConstants.PROFILE_ID);
                this.m_strRequestId = objHttpResponse.GetHeader(HTTPMessageConstants.REQUEST_ID);
                this.m_strTransactionID = objHttpResponse.GetHeader(HTTPMessageConstants.TRANSACTION_ID);
                this.m_strResponseStatus = objHttpResponse.GetHeader(HTTPMessageConstants.RESPONSE_STATUS);
                this.m_strErrorMessage = objHttpResponse.GetHeader(HTTPMessageConstants.MESSAGE);
                String strErrorCode = objHttpResponse.GetHeader(HTTPMessageConstants.ERROR_CODE);
                if (strErrorCode != null && !strErrorCode.Equals(""))
                {
                    this.m_iErrorCode = Convert.ToInt32(strErrorCode.Trim());
                }

                if (!this.m_strResponseStatus.Equals("FAILED", StringComparison.InvariantCultureIgnoreCase)
                       && !this.m_strResponseStatus.Equals("PENDING", StringComparison.InvariantCultureIgnoreCase))
                {


                    List<Com.Dallanix.ADSS.Client.API.Multipart.FormData> objFormDataList = objHttpResponse.GetAllFormDataList();
                    if (objFormDataList != null && objFormDataList.Count > 0)
                    {
                        // The index advances only when signers are present, so part i pairs with
                        // signer i. Without signers the raw part data is stored as is.
                        int index = 0;
                        foreach (Com.Dallanix.ADSS.Client.API.Multipart.FormData itrFormData in objFormDataList)
                        {


                            if (a_listSigners != null)
                            {
                                embedSignaturesInDocuments(index, itrFormData.GetData());
                                index++;
                            }
                            else
                            {
                                m_listSignedDocument.Add(itrFormData.GetData());
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Console.Write(ex.StackTrace);
                this.SetError(ex.Message, ex);
            }


            return;
        }

        /// <summary>
        /// DSS responses may carry several outputs. Child i of OptionalOutputs holds the base64
        /// data for document i and is passed to signer i. A missing Profile or RequestID attribute,
        /// a shorter child chain, or bad base64 throws, and the error is recorded and rethrown
        /// wrapped.
        /// </summary>
        private void ParseDSS(XmlDocument a_objDocument, ArrayList a_listSigners)
        {
            try
            {
                this.m_docSignResponse = a_objDocument;
                XmlNode xmlSignResponse = a_objDocument.DocumentElement;
               

                XmlAttributeCollection xmlResAttrList = xmlSignResponse.Attributes;

                this.m_strProfileId = xmlResAttrList["Profile"].Value;

                this.m_strRequestId = xmlResAttrList["RequestID"].Value;

                XmlNodeList lstXmlNodes = xmlSignResponse.ChildNodes;
                foreach (XmlNode xmlNode in lstXmlNodes)
                {
                    

                    switch (xmlNode.LocalName)
                    {
                        case "Result":
                            this.GetResultsFromResponse(xmlNode);
                            break;
                        case "OptionalOutputs":
                            for (int index = 0; index < xmlNode.ChildNodes.Count; index++)
                            {
                                XmlNode child = xmlNode.ChildNodes.Item(index);
                                if (child != null)
                                {
                                    // Expects each output to nest three levels deep, with the
                                    // base64 text in the first child at each level. Every level
                                    // after the child itself is dereferenced without a null check.
                                    XmlNode xmlAsynResponse = child.ChildNodes.Item(0);
                                    XmlNode xmlSignatureNode = xmlAsynResponse.ChildNodes.Item(0);
                                    XmlNode base64Node = xmlSignatureNode.ChildNodes.Item(0);

                                    // Unlike the HTTP path, no signature upgrade happens here.
                                    // Signer results are stored as returned, whatever the
                                    // signature form.
                                    if (a_listSigners != null)
                                    {
                                        Object objSigner = a_listSigners[index];
                                        if (objSigner is ASC_CmsSignature)
                                        {
                                            ASC_CmsSignature objCms = (ASC_CmsSignature)objSigner;
                                            byte[] baCmsSignature = objCms.GetCmsSignature(Convert.FromBase64String(base64Node.InnerText));
                                            this.m_listSignedDocument.Add(baCmsSignature);
                                        }
                                        else if (objSigner is ASC_XmlSignature)
                                        {
                                            ASC_XmlSignature objXml = (ASC_XmlSignature)objSigner;
                                            byte[] baXmlSignature = objXml.GetSignature(Convert.FromBase64String(base64Node.InnerText));
                                            this.m_listSignedDocument.Add(baXmlSignature);
                                        }
                                    }
                                    else
                                    {
                                        this.m_listSignedDocument.Add(Convert.FromBase64String(base64Node.InnerText));
                                    }
                                }
                            }
                            break;


                    }


                }

            }
            catch (Exception ex)
            {

                this.SetError(ex.Message, ex);
                throw (new Exception("Unable to parse assembly response data", ex));

            }
        }

        /// <summary>
        /// Plain XML responses carry at most one document, taken from the first child of
        /// OptionalOutputs. Unlike ParseDSS, signers are never applied here. Any failure is
        /// recorded and rethrown wrapped.
        /// </summary>
        private void ParseXML(XmlDocument a_objDocument)
        {
            try
            {
                this.m_docSignResponse = a_objDocument;
                XmlNode xmlSignResponse = a_objDocument.DocumentElement;


                
                XmlAttributeCollection xmlResAttrList = xmlSignResponse.Attributes;

                this.m_strProfileId = xmlResAttrList["Profile"].Value;

                this.m_strRequestId = xmlResAttrList["RequestID"].Value;

                XmlNodeList lstXmlNodes = xmlSignResponse.ChildNodes;
                foreach (XmlNode xmlNode in lstXmlNodes)
                {
                    

                    switch (xmlNode.LocalName)
                    {
                        case "Result":
                            this.GetResultsFromResponse(xmlNode);
                            break;
                        case "OptionalOutputs":
                            {
                                XmlNode xmlAsynResponse = xmlNode.ChildNodes.Item(0);

                                // An empty OptionalOutputs element adds no document, while the
                                // status from Result is still kept.
                                if (xmlAsynResponse != null)
                                {
                                    XmlNode xmlSignatureNode = xmlAsynResponse.ChildNodes.Item(0);
                                    XmlNode base64Node = xmlSignatureNode.ChildNodes.Item(0);

                                    this.m_listSignedDocument.Add(Convert.FromBase64String(base64Node.InnerText));
                                }
                            }
                            break;


                    }


                }

            }
            catch (Exception ex)
            {

                this.SetError(ex.Message, ex);
                throw (new Exception("Unable to parse assembly response data", ex));

            }
        }

        public override XmlDocument ToXML()
        {
            return m_docSignResponse;
        }
        /// <summary>
        /// Writes one document directly to the given path. With several documents, it writes one
        /// file per entry with the index put before the extension.
        /// </summary>
        public void PublishDocument(String a_strDestinationPath)
        {
            try
            {
                // The list is null only before Parse has run. An empty list after parsing falls
                // through to the multi-document branch and writes nothing.
                if (m_listSignedDocument != null)
                {
                    if (m_listSignedDocument.Count == 1)
                    {
                        if (this.m_listSignedDocument[0].GetType().IsInstanceOfType(new XmlDocument()))
                        {
                            Util.Util.WriteToFile((System.Xml.XmlDocument)m_listSignedDocument[0], a_strDestinationPath);
                        }
                        else
                        {
                            Util.Util.WriteToFile((byte[])m_listSignedDocument[0], a_strDestinationPath);
                        }
                    }
                    else
                    {
                        // For example, "/out/signed.pdf" with two documents gives the directory
                        // "/out/", the base name "signed" and the extension ".pdf". The files are
                        // then "/out/signed0.pdf" and "/out/signed1.pdf". A path without a
                        // separator gives an empty directory, so files go in the current folder.
                        String strDirectory = a_strDestinationPath.Substring(0, a_strDestinationPath.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
                        String strFilename = Path.GetFileName(a_strDestinationPath);
                        // A file name with no dot gives LastIndexOf -1, and Substring throws. That
                        // error is caught below and wrapped as a publish failure.
                        strFilename = strFilename.Substring(0, strFilename.LastIndexOf("."));
                        String strExtension = Path.GetExtension(a_strDestinationPath);

                        XmlDocument docOfXmlSignature;
                        byte[] byteDocOfOtherSignature;
                        for (int index = 0; index < m_listSignedDocument.Count; index++)
                        {
                            if (this.m_listSignedDocument[index].GetType().IsInstanceOfType(new XmlDocument()))
                            {
                                docOfXmlSignature = (XmlDocument)this.m_listSignedDocument[index];
                                Util.Util.WriteToFile(docOfXmlSignature, strDirectory + strFilename + index + strExtension);
                            }
                            else
                            {
                                byteDocOfOtherSignature = (byte[])this.m_listSignedDocument[index];
                                Util.Util.WriteToFile(byteDocOfOtherSignature, strDirectory + strFilename + index + strExtension);
                            }
                        }
                    }
                }
                else
                {
                    throw (new Exception("No signed document available"));
                }
            }
            catch (Exception ex)
            {
                this.SetError(ex.Message, ex);
                throw (new Exception("Unable to publish Document", ex));
            }

        }
        /// <summary>
        /// Writes only the first document. Unlike the path overload, there is no error wrapping,
        /// and an empty or null list throws directly.
        /// </summary>
        public void PublishDocument(Stream a_objOutStream)
        {
            if (this.m_listSignedDocument[0].GetType().IsInstanceOfType(new XmlDocument()))
            {
                Util.Util.WriteToStream((System.Xml.XmlDocument)m_listSignedDocument[0], a_objOutStream);
            }
            else
            {
                Util.Util.WriteToStream((byte[])m_listSignedDocument[0], a_objOutStream);
            }
        }

        /// <summary>
        /// Reads the DSS Result block. ResultMajor sets both the response status and the major
        /// result, so later IsSuccessful-style checks see the server's value. ResultMessage is
        /// stored as the error message even on success, and child elements with other names are
        /// ignored.
        /// </summary>
        private void GetResultsFromResponse(XmlNode xmlResultsNode)
        {
            XmlNodeList lstXmlNodes = xmlResultsNode.ChildNodes;
            foreach (XmlNode xmlNode in lstXmlNodes)
            {
                switch (xmlNode.LocalName)
                {
                    case "ResultMajor":
                        this.m_strResponseStatus = xmlNode.InnerText;
                        m_strResultMajor = this.m_strResponseStatus;
                        break;

                    case "ResultMinor":
                        m_strResultMinor = xmlNode.InnerText;
                        break;

                    case "ResultMessage":
                        this.m_strErrorMessage = xmlNode.InnerText;
                        break;
                }

            }
        }

        public String GetTransactionID()
        {
            return m_strTransactionID;
        }
    }
}
