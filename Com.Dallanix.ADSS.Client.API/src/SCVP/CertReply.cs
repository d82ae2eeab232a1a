/*
 * Wraps a decoded SCVP certificate reply from the ASN1 namespace in a plain object for callers.
 * The constructor hands the decoded reply to ParseReply, which reads every value once through the
 * decoded object's getters and stores it in a field. After that, the public getters only return
 * those stored values and never go back to the decoded reply. The type names CertReply exist in
 * both namespaces, so the decoded type is written with its full namespace.
 */
using Com.Dallanix.ADSS.Client.API.SCVP.ASN1;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Com.Dallanix.ADSS.Client.API.SCVP
{
    public class CertReply
    {
        /// <summary>
        /// Reply status codes numbered 0 to 8. The int returned by GetReplyStatus can be compared
        /// with these constants.
        /// </summary>
        public static readonly int SUCCESS = 0;
        public static readonly int MALFORMED_PKC = 1;
        public static readonly int MALFORMED_AC = 2;
        public static readonly int UNAVAILABLE_VALIDATION_TIME = 3;
        public static readonly int REFERENCE_CERT_HASH_FAIL = 4;
        public static readonly int CERT_PATH_CONSTRUCT_FAIL = 5;
        public static readonly int CERT_PATH_NOT_VALID = 6;
        public static readonly int CERT_PATH_NOT_VALID_NOW = 7;
        public static readonly int WANT_BACK_UNSATISFIED = 8;

        /// <summary>
        /// These fields are set only by ParseReply, which the constructor calls. So once
        /// construction finishes, each one holds whatever the matching getter on the decoded reply
        /// returned.
        /// </summary>
        private X509Certificate m_objValidatedCertificate = null;
        private int m_iReplyStatus = -1;
        private DateTime m_dtReplyValidationTime = new DateTime(1900, 1, 1);
        private String m_strReplyCheckOID = null;
        private int m_iReplyCheckStatus = -1;
        private List<String> m_lstReplyWantBacks;
        private DateTime m_dtNextUpdate = new DateTime(1900, 1, 1);
        private List<String> m_listValidationErrors;
        private List<X509Certificate> m_lstBestPath;
        private List<Hashtable> m_lstPkcRevocationInfos;
        private byte[] m_byteWantBackPublicKey;
        private List<X509Certificate> m_lstAllCertPaths;
        private List<Hashtable> m_lstEERevocationInfo;
        private List<Hashtable> m_lstCAsRevocationInfo;

        /// <summary>
        /// A null argument throws a NullReferenceException on the first getter call inside
        /// ParseReply, so no object is created.
        /// </summary>
        public CertReply(Com.Dallanix.ADSS.Client.API.SCVP.ASN1.CertReply a_objCertReply)
        {
            ParseReply(a_objCertReply);
        }


        /// <summary>
        /// Each field is assigned exactly once, in a fixed order, with no checks or conversion. If
        /// any getter on the decoded reply throws, construction fails.
        /// </summary>
        private void ParseReply(Com.Dallanix.ADSS.Client.API.SCVP.ASN1.CertReply a_objCertReply)
        {
            m_objValidatedCertificate = a_objCertReply.GetCertificate();
            m_iReplyStatus = a_objCertReply.GetReplyStatus();
            m_dtReplyValidationTime = a_objCertReply.GetReplyValidationTime();

            m_strReplyCheckOID = a_objCertReply.GetReplyCheckOID();
            m_iReplyCheckStatus = a_objCertReply.GetReplyCheckStatus();

            m_lstReplyWantBacks = a_objCertReply.GetWantBacks();
            m_dtNextUpdate = a_objCertReply.GetNextUpdate();
            m_listValidationErrors = a_objCertReply.GetValidationErrors();
            m_lstBestPath = a_objCertReply.GetWantBackBestCertPath();
            m_lstPkcRevocationInfos = a_objCertReply.GetWantBackRevocationInfo();
            m_byteWantBackPublicKey = a_objCertReply.GetWantBackPublicKeyInfo();
            m_lstAllCertPaths = a_objCertReply.GetWantBackAllCertPaths();
            m_lstEERevocationInfo = a_objCertReply.GetWantBackEndEntityRevocationInfo();
            m_lstCAsRevocationInfo = a_objCertReply.GetWantBackCAsRevocationInfo();
        }

        public X509Certificate GetCertificate()
        {
            return m_objValidatedCertificate;
        }

        public int GetReplyStatus()
        {
            return m_iReplyStatus;
        }

        public DateTime GetReplyValidationTime()
        {
            return m_dtReplyValidationTime;
        }

        public string GetReplyCheckOID()
        {
            return m_strReplyCheckOID;
        }

        public int GetReplyCheckStatus()
        {
            return m_iReplyCheckStatus;
        }

        /// <summary>
        /// Returns the stored list reference itself, not a copy. Changes a caller makes to it are
        /// seen by every later call on this object.
        /// </summary>
        public List<string> GetWantBacks()
        {
            return m_lstReplyWantBacks;
        }

        public DateTime GetNextUpdate()
        {
            return m_dtNextUpdate;
        }

        public List<string> GetValidationErrors()
        {
            return m_listValidationErrors;
        }

        /// <summary>
        /// Like the other list getters, this hands out the shared stored list. It is filled from
        /// GetWantBackBestCertPath on the decoded reply.
        /// </summary>
        public List<X509Certificate> GetBestCertPath()
        {
            return m_lstBestPath;
        }

        /// <summary>
        /// Holds the value of the decoded reply's GetWantBackRevocationInfo, kept apart from the
        /// end-entity and CA lists below.
        /// </summary>
        public List<Hashtable> GetRevocationInfo()
        {
            return m_lstPkcRevocationInfos;
        }

        /// <summary>
        /// Returns the stored array reference, not a copy. Writing into it changes the bytes this
        /// object holds.
        /// </summary>
        public byte[] GetPublicKeyInfo()
        {
            return m_byteWantBackPublicKey;
        }

        public List<X509Certificate> GetAllCertPaths()
        {
            return m_lstAllCertPaths;
        }

        /// <summary>
        /// Comes from GetWantBackEndEntityRevocationInfo on the decoded reply and is returned as
        /// stored.
        /// </summary>
        public List<Hashtable> GetEndEntityRevocationInfo()
        {
            return m_lstEERevocationInfo;
        }

        /// <summary>
        /// Comes from GetWantBackCAsRevocationInfo on the decoded reply and is returned as stored.
        /// </summary>
        public List<Hashtable> GetCAsRevocationInfo()
        {
            return m_lstCAsRevocationInfo;
        }
    }
}
