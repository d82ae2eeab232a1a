/*
 * Gathers what is known about one signature in a PDF: hash algorithm, signer certificate and
 * chain, three hash arrays, the original content and revision bytes, filter, PKCS7 bytes, revision
 * number, coverage and time-stamp flags, signing time, location, field name and an untyped
 * validation result. Each Get/Set method pair stores or returns the reference as given, so byte
 * arrays and certificate arrays are shared with the caller and later changes to them show through.
 * CompareTo orders instances by signing time with the newest first, which works only when every
 * compared instance has a signing time set.
 */
using Com.Dallanix.ADSS.Client.API.Signing.PDF;
using Org.BouncyCastle.X509;
using System;
namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.VO
{
    public class SignatureInfo : IComparable
    {
        public void SetHashAlgorithm(
            #region Parameters
            String a_strHashAlgorithm
            #endregion
            )
        {
            #region Method Implementation
            this.m_strHashAlgorithm = a_strHashAlgorithm;
            #endregion
        }
        public string GetHashAlgorithm()
        {
            #region Handling collection object
            return m_strHashAlgorithm;
            #endregion
        }
        public void SetSignerCertificate(
            #region Parameters
            X509Certificate a_objSignerCert
            #endregion
            )
        {
            #region Method Implementation
            this.m_objSignerCert = a_objSignerCert;
            #endregion
        }
        public X509Certificate GetSignerCertificate()
        {
            #region Handling collection object
            return m_objSignerCert;
            #endregion
        }
        /// <summary>
        /// The chain array is stored as given; its order and whether it includes the signer
        /// certificate are up to the caller.
        /// </summary>
        public void SetSignerCertificateChain(
            #region Parameters
            X509Certificate[] a_objSignerCertificateChain
            #endregion
            )
        {
            #region Method Implementation
            this.m_objSignerCertificateChain = a_objSignerCertificateChain;
            #endregion
        }
        public X509Certificate[] GetSignerCertificateChain()
        {
            #region Handling collection object
            return m_objSignerCertificateChain;
            #endregion
        }
        /// <summary>
        /// The default content hash, the content hash and the content rehash are three separate
        /// slots; nothing in this class computes or compares them.
        /// </summary>
        public void SetDefaultContentHash(
            #region Parameters
            byte[] a_byteArrDefaultHash
            #endregion
            )
        {
            #region Method Implementation
            this.m_byteArrDefaultHash = a_byteArrDefaultHash;
            #endregion
        }
        public byte[] GetDefaultContentHash()
        {
            #region Handling collection object
            return m_byteArrDefaultHash;
            #endregion
        }
        public void SetContentHash(
            #region Parameters
            byte[] a_byteContentHash
            #endregion
            )
        {
            #region Method Implementation
            this.m_byteContentHash = a_byteContentHash;
            #endregion
        }
        public byte[] GetContentHash()
        {
            #region Handling collection object
            return m_byteContentHash;
            #endregion
        }
        public void SetContentReHash(
            #region Parameters
            byte[] a_byteContentReHash
            #endregion
            )
        {
            #region Method Implementation
            this.m_byteContentReHash = a_byteContentReHash;
            #endregion
        }
        public byte[] GetContentReHash()
        {
            #region Handling collection object
            return m_byteContentReHash;
            #endregion
        }
        /// <summary>
        /// Keeps a reference to the whole input document, so a large PDF stays in memory for as
        /// long as this object does.
        /// </summary>
        public void SetOriginalPDFContent(
            #region Parameters
            byte[] a_byteContent
            #endregion
            )
        {
            #region Method Implementation
            this.m_byteContent = a_byteContent;
            #endregion
        }
        public byte[] GetOriginalPDFContent()
        {
            #region Handling collection object
            return m_byteContent;
            #endregion
        }
        public void SetRevisionBytes(
            #region Parameters
            byte[] a_btRevisionBytes
            #endregion
            )
        {
            this.m_btRevisionBytes = a_btRevisionBytes;
        }
        public byte[] GetRevisionBytes()
        {
            #region Handling collection object
            return m_btRevisionBytes;
            #endregion
        }
        public void SetFilter(
            #region Parameters
            String a_strFilter
            #endregion
            )
        {
            this.m_strFilter = a_strFilter;
        }
        public String GetFilter()
        {
            #region Handling collection object
            return m_strFilter;
            #endregion
        }
        /// <summary>
        /// The parameter has the same name as the field, so the this. prefix is what makes the
        /// assignment reach the field; without it the parameter would be assigned to itself and the
        /// field would stay null.
        /// </summary>
        public void SetValidationResult(
            #region Parameters
            object m_objValidationResult
            #endregion
            )
        {
            this.m_objValidationResult = m_objValidationResult;
        }
        public object GetValidationResult()
        {
            #region Handling collection object
            return m_objValidationResult;
            #endregion
        }
        public void SetPKCS7(
            #region Parameters
            byte[] a_bytePKCS7
            #endregion
            )
        {
            #region Method Implementation
            this.m_bytePKCS7 = a_bytePKCS7;
            #endregion
        }
        public byte[] GetPKCS7()
        {
            #region Handling collection object
            return m_bytePKCS7;
            #endregion
        }
        /// <summary>
        /// Returns -1 until SetRevision is called, because the field starts at -1.
        /// </summary>
        public int GetRevision()
        {
            #region Handling collection object
            return m_iRevision;
            #endregion
        }
        public void SetRevision(
            #region Parameters
            int a_iRevision
            #endregion
            )
        {
            this.m_iRevision = a_iRevision;
        }
        public void SetSignatureCoverageWholeDocument(
            #region Parameters
            bool a_bSigCoverageWhole
            #endregion
            )
        {
            #region Method Implementation
            this.m_bSigCoverageWhole = a_bSigCoverageWhole;
            #endregion
        }
        public bool GetSignatureCoverageWholeDocument()
        {
            #region Handling collection object
            return m_bSigCoverageWhole;
            #endregion
        }
        /// <summary>
        /// A null time is accepted here, but CompareTo cannot handle it, so any instance that will
        /// be sorted needs an actual time.
        /// </summary>
        public void SetSigningTime(
            #region Parameters
            DateTime? a_dtSigningTime
            #endregion
            )
        {
            #region Method Implementation
            this.m_dtSigningTime = a_dtSigningTime;
            #endregion
        }
        public DateTime? GetSigningTime()
        {
            #region Handling collection object
            return m_dtSigningTime;
            #endregion
        }
        public void SetLocation(
            #region Parameters
            String a_strLocation
            #endregion
            )
        {
            #region Method Implementation
            this.m_strLocation = a_strLocation;
            #endregion
        }
        public String GetLocation()
        {
            return m_strLocation;
        }
        public void SetFieldName(
            #region Parameters
            String a_strFieldName
            #endregion
            )
        {
            #region Method Implementation
            this.m_strFieldName = a_strFieldName;
            #endregion
        }
        public String GetFieldName()
        {
            #region Handling collection object
            return m_strFieldName;
            #endregion
        }
        public void SetDocumentTimeStamp(
            #region Parameters
            bool a_bDocTimeStamp
            #endregion
            )
        {
            #region Method Implementation
            this.m_bDocTimeStamp = a_bDocTimeStamp;
            #endregion
        }
        public bool IsDocumentTimeStamp()
        {
            #region Handling collection object
            return m_bDocTimeStamp;
            #endregion
        }
        /// <summary>
        /// Sorts by signing time, newest first: if this time is 10:00 and the other is 11:00,
        /// DateTime.Compare gives a negative value and 1 is returned, placing this instance after
        /// the later one. Every other outcome, equal times included, returns -1, so 0 is never
        /// returned.
        /// </summary>
        public int CompareTo(
            #region Parameters
            object a_objSigInfo
            #endregion
            )
        {
            #region Method Implementation
            // Null and objects of other types both fail the is test and raise a plain
            // System.Exception.
            if (!(a_objSigInfo is SignatureInfo))
            {
                throw new Exception("SignatureInfo object expected");
            }
            DateTime? dtThisSigningTime = GetSigningTime();
            DateTime? dtTargetSigningTime = ((SignatureInfo)a_objSigInfo).GetSigningTime();
            // Casting a null DateTime? to DateTime throws InvalidOperationException, so both
            // signing times must be set before instances are compared.
            Int32 iCompare = DateTime.Compare((DateTime)dtThisSigningTime, (DateTime)dtTargetSigningTime);
            if (iCompare < 0)
                return 1;
            // Latest signature coming first if sorting on 'DateTime'
            return -1;
            #endregion
        }
        #region Private Member Variables
        private string m_strHashAlgorithm;
        private X509Certificate m_objSignerCert = null;
        private byte[] m_byteArrDefaultHash = null;
        private byte[] m_byteContentHash = null;
        private byte[] m_byteContentReHash = null;
        private byte[] m_byteContent = null;
        private byte[] m_btRevisionBytes = null;
        private string m_strFilter;
        private object m_objValidationResult;
        private byte[] m_bytePKCS7;
        /// <summary>
        /// -1 is the value GetRevision reports before a revision has been assigned.
        /// </summary>
        private int m_iRevision = -1;
        private bool m_bVerified;
        private bool m_bSigCoverageWhole;
        private X509Certificate[] m_objSignerCertificateChain;
        private string m_strLocation;
        /// <summary>
        /// Nullable so that a missing signing time can be held; it starts as null.
        /// </summary>
        private Nullable<DateTime> m_dtSigningTime;
        private String m_strFieldName;
        private bool m_bDocTimeStamp;
        #endregion
    }
}
