/*
 * Appends timestamped, type-tagged debug lines and exception reports to one log file shared by the
 * whole process, which is opened by the first Init call.
 */
using System;
using System.IO;

namespace Com.Dallanix.ADSS.Client.API.GoSign
{
    public class LogManager
    {
        /// <summary>
        /// Stays null until Init runs, so logging calls made before Init do nothing.
        /// </summary>
        private static TextWriter m_textWriter;
        public static void Init(string a_strLogFilePath)
        {
            // Only the first call opens a file, so later calls with another path are ignored.
            if (m_textWriter == null)
            {
                // The true argument appends to an existing file, and the synchronized wrapper
                // serializes writes from concurrent threads.
                m_textWriter = TextWriter.Synchronized(new StreamWriter(a_strLogFilePath, true));
            }
        }
        public static void LogDebug(Type a_objType, String a_strDebugMessage)
        {
            if (m_textWriter != null)
            {
                String strDateTime = DateTime.Now.ToLocalTime().ToString();
                m_textWriter.WriteLine(strDateTime + "  " + a_objType.FullName + " - " + a_strDebugMessage);
                // Flushing after every entry gets each line to the file at once.
                m_textWriter.Flush();
            }
        }
        public static void LogException(Type a_objType, Exception a_ex)
        {
            if (m_textWriter != null)
            {
                String strDateTime = DateTime.Now.ToLocalTime().ToString();
                m_textWriter.WriteLine(strDateTime + "  " + a_objType.FullName + " - Error occured while processing");
                // Writes the exception's ToString text.
                m_textWriter.Write(a_ex);
                m_textWriter.Flush();
            }
        }
    }
}
