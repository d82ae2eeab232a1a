using System;

namespace Com.Dallanix.ADSS.Client.API.Verification
{
    /// <summary>
    /// One signature to verify: its id, its bytes and the type of the signed document. An XML
    /// signature is held as text, so it goes out as XML rather than as Base64 bytes.
    /// </summary>
    public class SignatureInfo
    {
        public static String SIGNED_DOCUMENT_TYPE_PKCS7 = "PKCS7";
        public static String SIGNED_DOCUMENT_TYPE_PDF = "PDF";
        public static String SIGNED_DOCUMENT_TYPE_XML = "XML";
        public static String SIGNED_DOCUMENT_TYPE_XAdES = "XAdES";
        public static String SIGNED_DOCUMENT_TYPE_CAdES = "CAdES";
        public static String SIGNED_DOCUMENT_TYPE_MS_OFFICE = "MS_OFFICE";

        private String m_strSignatureId;
        private byte[] m_arrSignature;
        private String m_strXmlSignature;
        private String m_strDocumentType;
        private String m_strSignatureFormat;
        private String m_strCertificate;
        private byte[] m_arrContentHash;
        private String m_strContentHashAlgorithm;

        public SignatureInfo(String a_strSignatureId, byte[] a_arrSignature, String a_strDocumentType)
        {
            m_strSignatureId = a_strSignatureId;
            m_strDocumentType = a_strDocumentType;
            if (SIGNED_DOCUMENT_TYPE_XML.Equals(a_strDocumentType))
            {
                m_strXmlSignature = System.Text.Encoding.UTF8.GetString(a_arrSignature);
            }
            else
            {
                m_arrSignature = a_arrSignature;
            }
        }

        public String GetSignatureId()
        {
            return m_strSignatureId;
        }

        public byte[] GetSignature()
        {
            return m_arrSignature;
        }

        public String GetXmlSignature()
        {
            return m_strXmlSignature;
        }

        public String GetDocumentType()
        {
            return m_strDocumentType;
        }

        /// <summary>
        /// The multi-signature format: "A", "B", "C" or "OTHER".
        /// </summary>
        public void SetSignatureFormat(String a_strSignatureFormat)
        {
            m_strSignatureFormat = a_strSignatureFormat;
        }

        public String GetSignatureFormat()
        {
            return m_strSignatureFormat;
        }

        /// <summary>
        /// The signer certificate as Base64 text.
        /// </summary>
        public void SetCertificate(String a_strCertificate)
        {
            m_strCertificate = a_strCertificate;
        }

        /// <summary>
        /// The signer certificate as Base64 text, or null.
        /// </summary>
        public String GetCertificate()
        {
            return m_strCertificate;
        }

        /// <summary>
        /// The hash of the signed content, for a detached signature, and its algorithm.
        /// </summary>
        public void SetContentHash(byte[] a_arrContentHash, String a_strContentHashAlgorithm)
        {
            m_arrContentHash = a_arrContentHash;
            m_strContentHashAlgorithm = a_strContentHashAlgorithm;
        }

        public byte[] GetContentHash()
        {
            return m_arrContentHash;
        }

        public String GetContentHashAlgorithm()
        {
            return m_strContentHashAlgorithm;
        }

        public bool IsSetContentHash()
        {
            return m_arrContentHash != null;
        }
    }
}
