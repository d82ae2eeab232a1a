/*
 * Carries what is read from one signed field of a PDF, filled through setters and read back
 * through getters. Every setter stores its value as given except SetRevision, which keeps the
 * bytes read from a stream. GetSignedPdfContent is the one method that computes: it cuts the
 * signed bytes out of the stored revision using the /ByteRange of the stored dictionary, so
 * SetDictionary and SetRevision must both have been called first, or it throws a
 * NullReferenceException.
 */
using System;
using System.IO;
using iTextSharp.text.pdf;
using Org.BouncyCastle.X509;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.VO
{
    /// <summary>
    /// A signed signature field of a PDF as PDFParser reads it: position (screen coordinates, like
    /// EmptySignatureFieldVO), signature dictionary values, signer, and the revision of the
    /// document that the signature covers.
    /// </summary>
    public class FilledSignatureFieldVO
    {
        private String m_strName;
        private int m_iPageNo;
        private Single m_fX;
        private Single m_fY;
        private Single m_fWidth;
        private Single m_fHeight;
        private bool m_bLocked;
        private bool m_bDocumentTimeStamp;
        private bool m_bSignatureCoversWholeDocument;
        /// <summary>
        /// Null when no long-term validation time is known.
        /// </summary>
        private DateTime? m_dtLtvSignatureValidity;
        private DocumentSecurityStore m_objDocumentSecurityStore;
        private String m_strSigner;
        private X509Certificate m_objSigningCertificate;
        private X509Certificate[] m_objCertificateChain;
        /// <summary>
        /// Read only by GetSignedPdfContent, for its /ByteRange.
        /// </summary>
        private PdfDictionary m_objDictionary;
        private String m_strFilter;
        private String m_strSubFilter;
        private String m_strSigningReason;
        private String m_strSigningLocation;
        private String m_strContactInfo;
        /// <summary>
        /// The parsed time, null when none; the text form is kept separately, as read.
        /// </summary>
        private DateTime? m_dtSigningTime;
        private String m_strSigningTime;
        /// <summary>
        /// Set by the reader; nothing here derives or checks it.
        /// </summary>
        private int m_iRevisionNo;
        /// <summary>
        /// All bytes of the revision; GetRevision hands out this same array.
        /// </summary>
        private byte[] m_byteArrRevision;
        private byte[] m_byteArrSignature;
        private String m_strSignatureAlgorithm;
        private String m_strHashAlgorithm;
        private String m_strSignerName;
        private int m_iCertificationLevel;

        public void SetName(String a_strName) { m_strName = a_strName; }
        public String GetName() { return m_strName; }

        public void SetPageNo(int a_iPageNo) { m_iPageNo = a_iPageNo; }

        public void SetX(Single a_fX) { m_fX = a_fX; }

        public void SetY(Single a_fY) { m_fY = a_fY; }

        public void SetWidth(Single a_fWidth) { m_fWidth = a_fWidth; }

        public void SetHeight(Single a_fHeight) { m_fHeight = a_fHeight; }

        public void SetLocked(bool a_bLocked) { m_bLocked = a_bLocked; }

        public void SetDocumentTimeStamp(bool a_bDocumentTimeStamp) { m_bDocumentTimeStamp = a_bDocumentTimeStamp; }
        public bool IsDocumentTimeStamp() { return m_bDocumentTimeStamp; }

        public void SetSignatureCoversWholeDocument(bool a_bCovers) { m_bSignatureCoversWholeDocument = a_bCovers; }
        public bool IsSignatureCoversWholeDocument() { return m_bSignatureCoversWholeDocument; }

        // Time up to which the long-term validation data is valid (GenTime of a document time stamp).
        public void SetLtvSignatureValidity(DateTime? a_dtValidity) { m_dtLtvSignatureValidity = a_dtValidity; }

        public void SetDocumentSecurityStore(DocumentSecurityStore a_objDss) { m_objDocumentSecurityStore = a_objDss; }

        public void SetSigner(String a_strSigner) { m_strSigner = a_strSigner; }

        public void SetSigningCertificate(X509Certificate a_objCert) { m_objSigningCertificate = a_objCert; }
        public X509Certificate GetSigningCertificate() { return m_objSigningCertificate; }

        public void SetCertificateChain(X509Certificate[] a_objChain) { m_objCertificateChain = a_objChain; }
        public X509Certificate[] GetCertificateChain() { return m_objCertificateChain; }

        public void SetDictionary(PdfDictionary a_objDictionary) { m_objDictionary = a_objDictionary; }

        public void SetFilter(String a_strFilter) { m_strFilter = a_strFilter; }
        public String GetFilter() { return m_strFilter; }

        public void SetSubFilter(String a_strSubFilter) { m_strSubFilter = a_strSubFilter; }

        public void SetSigningReason(String a_strReason) { m_strSigningReason = a_strReason; }

        public void SetSigningLocation(String a_strLocation) { m_strSigningLocation = a_strLocation; }
        public String GetSigningLocation() { return m_strSigningLocation; }

        public void SetContactInfo(String a_strContactInfo) { m_strContactInfo = a_strContactInfo; }

        public void SetSigningTime(DateTime? a_dtSigningTime) { m_dtSigningTime = a_dtSigningTime; }
        public DateTime? GetSigningTime() { return m_dtSigningTime; }

        public void SetSigningTimeAsString(String a_strSigningTime) { m_strSigningTime = a_strSigningTime; }

        public void SetRevisionNo(int a_iRevisionNo) { m_iRevisionNo = a_iRevisionNo; }
        public int GetRevisionNo() { return m_iRevisionNo; }

        // The document as it was when this signature was applied.
        public void SetRevision(Stream a_objRevision) { m_byteArrRevision = Com.Dallanix.ADSS.Client.API.Util.Util.ReadStreamBytes(a_objRevision); }
        public byte[] GetRevision() { return m_byteArrRevision; }

        // Raw /Contents of the signature dictionary (PKCS#7/CMS, with its zero padding).
        public void SetSignature(byte[] a_byteArrSignature) { m_byteArrSignature = a_byteArrSignature; }
        /// <summary>
        /// Returns the same array given to SetSignature, padding included.
        /// </summary>
        public byte[] GetEncodedPKCS7() { return m_byteArrSignature; }

        public void SetSignatureAlogrithm(String a_strAlgorithm) { m_strSignatureAlgorithm = a_strAlgorithm; }

        public void SetHashAlgorithm(String a_strHashAlgorithm) { m_strHashAlgorithm = a_strHashAlgorithm; }
        public String GetHashAlgorithm() { return m_strHashAlgorithm; }

        public void SetSignerName(String a_strSignerName) { m_strSignerName = a_strSignerName; }

        public void SetCertificationLevel(int a_iLevel) { m_iCertificationLevel = a_iLevel; }

        /// <summary>
        /// The bytes the signature covers: the /ByteRange pieces of the signature's revision.
        /// </summary>
        public byte[] GetSignedPdfContent()
        {
            // /ByteRange holds offset/length pairs; if the dictionary has no such entry, byteRange
            // is null.
            PdfArray byteRange = m_objDictionary.GetAsArray(PdfName.Byterange);
            MemoryStream objContent = new MemoryStream();
            // Steps by pairs, and an odd last entry is ignored. Example: [0 1000 3000 500] copies
            // bytes 0–999 and 3000–3499 of the revision, 1500 bytes in all, leaving out the gap
            // between them.
            for (int i = 0; i + 1 < byteRange.Size; i += 2)
            {
                // A range reaching past the end of the revision makes Write throw
                // ArgumentException.
                objContent.Write(m_byteArrRevision, byteRange.GetAsNumber(i).IntValue, byteRange.GetAsNumber(i + 1).IntValue);
            }
            // Pieces are joined in /ByteRange order with nothing between them.
            return objContent.ToArray();
        }
    }
}
