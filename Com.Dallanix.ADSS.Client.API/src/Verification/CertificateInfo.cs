/*
 * Holds one certificate to validate: its id, its type, its raw bytes (given directly or read from
 * a file), a list of respond-with items, and an optional historical validation time. Only this
 * assembly and subclasses can read these values, through the protected internal getters. Readers
 * should check IsHistoricalValidationSet before GetHistoricalValidation, because the time is only
 * meaningful once SetHistoricalValidation has run.
 */
using System;
using System.Collections;

using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.Verification
{
    /// <summary>
    /// Describes one certificate to validate, together with its id, type and optional historical
    /// validation time.
    /// </summary>
    public class CertificateInfo
    {
        /// <summary>
        /// One value that can be passed as the certificate type to either constructor.
        /// </summary>
        public static string CERTIFICATE_TYPE_X509 = "X_509";

        private String m_strCertificateId;
        private String m_strCertificateType;
        private byte[] m_byteCertificateToValidate;
        /// <summary>
        /// Starts empty in both constructors, and GetRespondWithItems returns this same list, so
        /// items added through it are kept here.
        /// </summary>
        private ArrayList m_listRespondWithItems;
        
        private DateTime m_calHistoricalValidation;
        private bool m_bHistoricalValidation;

        /// <summary>
        /// Stores the id, type and byte array as given, without null or empty checks and without
        /// copying the array.
        /// </summary>
        public CertificateInfo(String a_strCertificateId, String a_strCertificateType, byte[] a_byteCertificateToValidate)
        {
            this.m_strCertificateId = a_strCertificateId;
            this.m_strCertificateType = a_strCertificateType;
            this.m_byteCertificateToValidate = a_byteCertificateToValidate;
            this.m_listRespondWithItems = new ArrayList();
            this.m_bHistoricalValidation = false;
        }

        public CertificateInfo(String a_strCertificateId, String a_strCertificateType, String a_strFilePath)
        {
            this.m_strCertificateId = a_strCertificateId;
            this.m_strCertificateType = a_strCertificateType;
            // This constructor reads the certificate bytes from the given file path.
            this.m_byteCertificateToValidate = Util.Util.ReadFile(a_strFilePath);
            this.m_listRespondWithItems = new ArrayList();
            this.m_bHistoricalValidation = false;
        }

        protected internal String GetCertificateId()
        {
            return this.m_strCertificateId;
        }

        protected internal String GetCertificateType()
        {
            return this.m_strCertificateType;
        }

        protected internal byte[] GetCertificateToValidate()
        {
            // Returns the stored array itself, so any change a caller makes to it also changes
            // this object.
            return this.m_byteCertificateToValidate;
        }

        protected internal ArrayList GetRespondWithItems()
        {
            return this.m_listRespondWithItems;
        }

        /// <summary>
        /// A later call replaces the earlier time, and nothing shown clears the flag once it is
        /// set.
        /// </summary>
        public void SetHistoricalValidation(DateTime a_calHistoricalValidation)
        {
            this.m_calHistoricalValidation = a_calHistoricalValidation;
            // m_calHistoricalValidation is meaningful only once this flag is set; until then it
            // holds default(DateTime).
            this.m_bHistoricalValidation = true;
        }

        protected internal bool IsHistoricalValidationSet()
        {
            return this.m_bHistoricalValidation;
        }

        protected internal DateTime GetHistoricalValidation()
        {
            return this.m_calHistoricalValidation;
        }
    }
}
