/*
 * Bundles a signature's bytes with lists of encoded certificates, CRLs and OCSP responses, an int
 * array of refs for each of those three kinds, and a date-time kept as a string. Each Set method
 * stores the caller's list or array reference and each Get returns it unchanged, so no copies are
 * kept and adding to a list after SetCerts changes what GetCerts returns. Nothing here checks that
 * the lists and the ref arrays line up with each other or that the date string can be parsed.
 */
using System;
using System.Collections.Generic;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.VO
{
    public class SignatureValidationInformation
    {
        public void SetSignature(
            #region Parameters
            Byte[] a_byteArrSignature
            #endregion
            )
        {
            #region Method Implementation
            m_byteArrSignature = a_byteArrSignature;
            #endregion
        }
        public Byte[] GetSignature()
        {
            #region Handling collection object
            return m_byteArrSignature;
            #endregion
        }
        /// <summary>
        /// Null is accepted and kept, so GetCerts then returns null rather than an empty list.
        /// </summary>
        public void SetCerts(
            #region Parameters
            List<Byte[]> a_listCerts
            #endregion
            )
        {
            #region Method Implementation
            m_listCerts = a_listCerts;
            #endregion
        }
        public List<Byte[]> GetCerts()
        {
            #region Handling collection object
            return m_listCerts;
            #endregion
        }
        public void SetCrls(
            #region Parameters
            List<Byte[]> a_listCrls
            #endregion
            )
        {
            #region Method Implementation
            m_listCrls = a_listCrls;
            #endregion
        }
        public List<Byte[]> GetCrls()
        {
            #region Handling collection object
            return m_listCrls;
            #endregion
        }
        public void SetOcspResponses(
            #region Parameters
            List<Byte[]> a_listOcspResponses
            #endregion
            )
        {
            #region Method Implementation
            m_listOcspResponses = a_listOcspResponses;
            #endregion
        }
        public List<Byte[]> GetOcspResponses()
        {
            #region Handling collection object
            return m_listOcspResponses;
            #endregion
        }
        /// <summary>
        /// All three ref arrays start null, and each Get returns the same array instance that was
        /// passed in.
        /// </summary>
        public void SetCertsRefs(
            #region Parameters
            int[] a_iCertsRefs
            #endregion
            )
        {
            #region Method Implementation
            m_iCertsRefs = a_iCertsRefs;
            #endregion
        }
        public int[] GetCertsRefs()
        {
            #region Handling collection object
            return m_iCertsRefs;
            #endregion
        }
        public void SetCrlsRefs(
            #region Parameters
            int[] a_iCrlsRefs
            #endregion
            )
        {
            #region Method Implementation
            this.m_iCrlsRefs = a_iCrlsRefs;
            #endregion
        }
        public int[] GetCrlsRefs()
        {
            #region Handling collection object
            return m_iCrlsRefs;
            #endregion
        }
        public void SetOcspResponseRefs(
            #region Parameters
            int[] a_iOcspResponseRefs
            #endregion
            )
        {
            #region Method Implementation
            m_iOcspResponseRefs = a_iOcspResponseRefs;
            #endregion
        }
        public int[] GetOcspResponseRefs()
        {
            #region Handling collection object
            return m_iOcspResponseRefs;
            #endregion
        }
        /// <summary>
        /// Kept as text with no parsing, so whatever format the caller supplies is returned as is.
        /// </summary>
        public void SetDateTime(
            #region Parameters
            String a_strDateTime
            #endregion
            )
        {
            #region Method Implementation
            m_strDateTime = a_strDateTime;
            #endregion
        }
        public String GetDateTime()
        {
            #region Handling collection object
            return m_strDateTime;
            #endregion

        }

        #region Private Member Variables
        /// <summary>
        /// Every field starts null, and no Get method substitutes an empty value.
        /// </summary>
        private Byte[] m_byteArrSignature;
        private List<Byte[]> m_listCerts;
        private List<Byte[]> m_listCrls;
        private List<Byte[]> m_listOcspResponses;
        private int[] m_iCertsRefs;
        private int[] m_iCrlsRefs;
        private int[] m_iOcspResponseRefs;
        private String m_strDateTime;
        #endregion
    }
}
