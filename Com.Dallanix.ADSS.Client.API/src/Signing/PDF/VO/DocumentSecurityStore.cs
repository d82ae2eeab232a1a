using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.VO
{

    /// <summary>
    /// It holds Certificates, CRLs, OCSP Responses and SV Responses stored in DSS
    /// 
    /// </summary>
    public class DocumentSecurityStore
    {
        /// <summary>
        /// These three lists stay null until their setters are called, so each getter can return
        /// null.
        /// </summary>
        private List<byte[]> m_listCerts;
        private List<byte[]> m_listCrls;
        private List<byte[]> m_listOcspResponses;

        // storing SignatureValidationInformation retrieved from doc.getSignaturesValidationInfo()
        private List<SignatureValidationInformation> m_listSigValidInfo = new List<SignatureValidationInformation>();

        // Certificates
        public void SetCerts(List<byte[]> a_listCerts) { m_listCerts = a_listCerts; }
        /// <summary>
        /// The getters hand back the same list that was set, so changes made by a caller show up in
        /// this store.
        /// </summary>
        public List<byte[]> GetCerts() { return m_listCerts; }

        // CRLs
        public void SetCrls(List<byte[]> a_listCrls) { m_listCrls = a_listCrls; }
        public List<byte[]> GetCrls() { return m_listCrls; }

        // OCSP
        public void SetOcspResponses(List<byte[]> a_listOcspResponses) { m_listOcspResponses = a_listOcspResponses; }
        public List<byte[]> GetOcspResponses() { return m_listOcspResponses; }

        /// <summary>
        /// Adds SignatureValidationInformation i-e VRI and its associated VRI hash with respect to array of signature bytes 
        /// retrieved from doc.getSignaturesValidationInfo()
        /// </summary>
        /// <param name="a_objSigValidInfo"> SignatureValidationInformation object containing VRI and its associated VRI hash</param>
        public void AddSignaturesValidationInfo(SignatureValidationInformation a_objSigValidInfo) { m_listSigValidInfo.Add(a_objSigValidInfo); }

        /// <summary>
        /// Returns list of SignatureValidationInformation containing signature bytes(VRI) and its associated hash
        /// </summary>
        /// <returns> List of SignatureValidationInformation containing signature bytes(VRI) and its associated hash </returns>
        public List<SignatureValidationInformation> GetSignaturesValidationInfo() { return m_listSigValidInfo; }

        /// <summary>
        /// Returns an object of SignatureValidationInformation containing bytes of VRI and its associated VRIHash 
        /// 
        /// </summary>
        /// <param name="a_byteArrSig"> bytes of signature retrieved from DSS ( from PDF reader) </param>
        /// <returns> an object of SignatureValidationInformation containing VRI and its associated VRIHash </returns>          
        public SignatureValidationInformation GetSignatureValidInfo(byte[] a_byteArrSig)
        {
            SignatureValidationInformation objSigVRI = null;
            // With no stored entries, the loop is skipped and the method returns null.
            if (m_listSigValidInfo.Count > 0)
            {
                String sigVRI;
                String HashOfSig;
                foreach (SignatureValidationInformation objSigValidInfo in m_listSigValidInfo)
                {
                    // The stored bytes are read as UTF-8 text so that a hex string can be looked
                    // for inside them.
                    sigVRI = Encoding.UTF8.GetString(objSigValidInfo.GetSignature());
                    // The hash depends only on the argument, so every entry is tested against the
                    // same hex value.
                    HashOfSig = Util.Util.GetHashedHexValue(a_byteArrSig);

                    // This is a substring test, not an equality test: an entry matches whenever
                    // the hex hash appears anywhere in its decoded text.
                    if (sigVRI.Contains(HashOfSig))
                    {
                        objSigVRI = objSigValidInfo;
                        // Only the first matching entry in insertion order is returned, so later
                        // duplicates are never reached.
                        break;
                    }
                }
            }
            // Null means that no stored entry contains the hash of the given signature.
            return objSigVRI;
        }
    }
}
