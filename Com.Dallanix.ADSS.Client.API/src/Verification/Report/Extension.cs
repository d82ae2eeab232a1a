/*
 * Holds one extension's identifier, value, critical flag and three result strings (major, minor,
 * message) as a mutable record, where each field has a plain setter and getter with no checks, so
 * any value, null included, is stored and returned as given.
 */
using System;

namespace Com.Dallanix.ADSS.Client.API.Verification.Report
{
    public class Extension
    {
        /// <summary>
        /// Every string field starts as null, and its getter returns null until the matching setter
        /// runs.
        /// </summary>
        String m_strExtensionId;
        /// <summary>
        /// Defaults to false, so an extension reads as non-critical until SetCritical is called.
        /// </summary>
        bool m_boolIsCritical;
        String m_strExtensionValue;
        /// <summary>
        /// Major, minor and message are set independently, and nothing keeps them consistent with
        /// one another.
        /// </summary>
        String m_strExtensionVerificationResultMajor;
        String m_strExtensionVerificationResultMinor;
        String m_strExtensionVerificationResultMessage;

        public bool IsCritical()
        {
            return m_boolIsCritical;
        }
        public void SetCritical(bool a_boolIsCritical)
        {
            this.m_boolIsCritical = a_boolIsCritical;
        }
        /// <summary>
        /// Setters may be called in any order and repeatedly, and the last call wins.
        /// </summary>
        public void SetResultMinor(String a_strResultMinor)
        {
            this.m_strExtensionVerificationResultMinor = a_strResultMinor;
        }
        public void SetResultMessage(String a_strResultMessage)
        {
            this.m_strExtensionVerificationResultMessage = a_strResultMessage;
        }
        public void SetResultMajor(String a_strResultMajor)
        {
            this.m_strExtensionVerificationResultMajor = a_strResultMajor;
        }
        public void SetExtensionValue(String a_strExtensionValue)
        {
            this.m_strExtensionValue = a_strExtensionValue;
        }
        public void SetExtensionId(String a_strExtensionId)
        {
            this.m_strExtensionId = a_strExtensionId;
        }

        public String GetExtensionId()
        {
            return m_strExtensionId;
        }
        public String GetExtensionValue()
        {
            return m_strExtensionValue;
        }
        public String GetResultMajor()
        {
            return m_strExtensionVerificationResultMajor;
        }
        public String GetResultMessage()
        {
            return m_strExtensionVerificationResultMessage;
        }
        public String GetResultMinor()
        {
            return m_strExtensionVerificationResultMinor;
        }



    }
}
