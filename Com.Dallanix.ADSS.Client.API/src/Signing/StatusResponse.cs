/*
 * Reads a signing-status reply into fields that callers then get through the getters. Parse
 * expects an ArrayList with the request mode at index 1 and the reply object at index 0. It acts
 * only in HTTP mode, where it picks one of two ParseHTTP overloads by the reply's runtime type. A
 * plain HTTPMessage gives the transaction ID, status, message, error code and its body as a single
 * document. A multipart reply gives the status, reads error details only on failure, and adds one
 * document per form-data part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Transporter;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    public class StatusResponse : Response
    {
        /// <summary>
        /// Created fresh by each Parse call; holds whatever GetBody or each part's GetData
        /// returned, in arrival order.
        /// </summary>
        protected ArrayList m_listSignedDocument;
        protected HTTPMessage m_objHttpResponse = null;
        private String m_strTransactionID;
        private byte[] m_byteArrComputedSignature;

        public StatusResponse(X509Certificate[] a_objSigningCertificates)
            : base(a_objSigningCertificates)
        {
        }

        protected internal StatusResponse(String a_strErrorMessage, Exception ex) : base(a_strErrorMessage, ex)
        {
        }

        public ArrayList GetDocuments()
        {
            return this.m_listSignedDocument;
        }
        public String GetTransactionID()
        {
            return this.m_strTransactionID;
        }
        public Byte[] GetComputedSignature()
        {
            return this.m_byteArrComputedSignature;
        }
        public override void Parse(Object a_objResponse)
        {
            // Resetting here keeps documents from an earlier Parse from piling up; in a non-HTTP
            // mode the list stays empty.
            m_listSignedDocument = new ArrayList();
            ArrayList objRespAL = (ArrayList)a_objResponse;
            m_iRequestMode = Convert.ToInt32(objRespAL[1]);
            if (m_iRequestMode == Request.HTTP)
            {
                // If index 0 is neither type, nothing beyond the request mode is set.
                if (objRespAL[0] is HTTPMessage)
                {
                    ParseHTTP((HTTPMessage)objRespAL[0]);
                }else if (objRespAL[0] is Com.Dallanix.ADSS.Client.API.Multipart.HttpMultipartParser){                    
                    ParseHTTP((Com.Dallanix.ADSS.Client.API.Multipart.HttpMultipartParser)objRespAL[0]);
                }
            }
        }
        private void ParseHTTP(HTTPMessage a_objHttpMessage)
        {
            // Any failure here, such as a non-numeric error code, is recorded through SetError
            // rather than thrown.
            try
            {
                m_objHttpResponse = a_objHttpMessage;
                m_strTransactionID = a_objHttpMessage.GetHeader(HTTPMessageConstants.TRANSACTION_ID);
                m_strResponseStatus = a_objHttpMessage.GetHeader(HTTPMessageConstants.RESPONSE_STATUS);
                m_strErrorMessage = a_objHttpMessage.GetHeader(HTTPMessageConstants.MESSAGE);
                String strErrorCode = a_objHttpMessage.GetHeader(HTTPMessageConstants.ERROR_CODE);
                // A missing or empty code leaves m_iErrorCode unchanged; Trim lets " 42 " parse as
                // 42.
                if ((null != strErrorCode) && (!"".Equals(strErrorCode)))
                {
                    m_iErrorCode = Convert.ToInt32(strErrorCode.Trim());
                }
                m_listSignedDocument.Add(a_objHttpMessage.GetBody());
            }
            catch (Exception ex)
            {
                Console.Write(ex.StackTrace);
                SetError(ex.Message, ex);
            }
        }
        private void ParseHTTP(Com.Dallanix.ADSS.Client.API.Multipart.HttpMultipartParser a_objHttpResponse)
        {
            m_strResponseStatus = a_objHttpResponse.GetHeader(HTTPMessageConstants.RESPONSE_STATUS);

            // The comparison is exact and case-sensitive, so only "FAILED" triggers reading the
            // message and error code.
            if (m_strResponseStatus.Equals("FAILED"))
            {
                m_strErrorMessage = a_objHttpResponse.GetHeader(HTTPMessageConstants.MESSAGE);
                String strErrorCode = a_objHttpResponse.GetHeader(HTTPMessageConstants.ERROR_CODE);
                // There is no try here, so a non-numeric error code throws out of Parse to the
                // caller.
                if ((null != strErrorCode) && (!"".Equals(strErrorCode)))
                {
                    m_iErrorCode = Convert.ToInt32(strErrorCode.Trim());
                }
            }

            List<Com.Dallanix.ADSS.Client.API.Multipart.FormData> listFormData = a_objHttpResponse.GetAllFormDataList();
            // A null or empty part list leaves the document list empty.
            if (listFormData != null && listFormData.Count > 0)
            {
                Com.Dallanix.ADSS.Client.API.Multipart.FormData oFd;
                foreach (var item in  listFormData)
		        {
		            oFd = item;
                    m_listSignedDocument.Add(oFd.GetData());
		        }
            }
        }
        public override System.Xml.XmlDocument ToXML()
        {
            // This response type has no XML form; calling ToXML always throws.
            throw new Exception("Not supported yet.");
        }
    }
}
