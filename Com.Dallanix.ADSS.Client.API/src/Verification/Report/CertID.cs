/*
 * A plain holder for four strings (digest method, digest value, serial number and issuer name)
 * whose setters store values unchanged and whose getters return them as stored, with no parsing or
 * validation.
 */
using System;

namespace Com.Dallanix.ADSS.Client.API.Verification.Report
{
    public class CertID
    {
        /// <summary>
        /// Every field stays null until its setter runs, and any string, including null, is
        /// accepted.
        /// </summary>
        private String m_strDigestMethod;
        private String m_strDigestValue;
        private String m_strSerialNumber;
        private String m_strIssuerName;
        public String GetDigestMethod()
        {
            return m_strDigestMethod;
        }

        public void SetDigestMethod(String a_strDigestMethod)
        {
            m_strDigestMethod = a_strDigestMethod;
        }


        public void SetSerialNumber(String a_strSerialNumber)
        {
            m_strSerialNumber = a_strSerialNumber;
        }

        public void SetIssuerName(String a_strIssuerName)
        {
            m_strIssuerName = a_strIssuerName;
        }

        public void SetDigestValue(String a_strDigestValue)
        {
            m_strDigestValue = a_strDigestValue;
        }

        public String GetDigestValue()
        {
            return m_strDigestValue;
        }

        public String GetIssuerName()
        {
            return m_strIssuerName;
        }

        public String GetSerialNumber()
        {
            return m_strSerialNumber;
        }

    }
}
