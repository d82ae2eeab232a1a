/*
 * Holds the three text parts of one verification result; each setter overwrites its own field and
 * each getter returns it as last set, with no checks, so empty strings and null pass through
 * unchanged.
 */
using System;

namespace Com.Dallanix.ADSS.Client.API.Verification.Report
{
    /// <summary>
    /// One ResultMajor / ResultMinor / ResultMessage triple of a verification report; each part
    /// stays null until set.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// The fields are independent: setting one part never clears or changes the others.
        /// </summary>
        private String m_strResultMajor;
        private String m_strResultMinor;
        private String m_strResultMessage;

        public void SetResultMajor(String a_strResultMajor)
        {
            m_strResultMajor = a_strResultMajor;
        }
        public void SetResultMinor(String a_strResultMinor)
        {
            m_strResultMinor = a_strResultMinor;
        }
        public void SetResultMessage(String a_strResultMessage)
        {
            m_strResultMessage = a_strResultMessage;
        }
        public String GetResultMajor()
        {
            return m_strResultMajor;
        }
        public String GetResultMinor()
        {
            return m_strResultMinor;
        }
        public String GetResultMessage()
        {
            return m_strResultMessage;
        }
    }
}
