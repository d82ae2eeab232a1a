/*
 * Appends timestamped text lines to a log file. Either constructor fixes the file path and writes
 * a separator header with the current time. LogMessage, LogError, LogException and Close each then
 * reopen that file in append mode, write one entry and close it again, so no file handle stays
 * open between calls. Entries use an unpadded local timestamp followed by twelve spaces, and error
 * and exception entries carry a label in front. Failures to open or write the file are not caught
 * here and reach the caller.
 */
using System;
using System.IO;

namespace RalleNia
{
    class Logger
    {
        /// <summary>
        /// Set once by a constructor; every later write appends to this path.
        /// </summary>
        private string _filePath;
        public Logger()
        {
            string logFolder = System.IO.Path.GetTempPath();                
            logFolder += "ASCOfficeSigning\\";
            // CreateDirectory returns normally when the folder already exists, so repeated loggers
            // share it.
            DirectoryInfo tmp_di = Directory.CreateDirectory(logFolder);
            DateTime ds_current_date = DateTime.Now;

            string ss_file_name = "";
            // Parts are not zero-padded, so month 3 and day 5 add "35" to the name.
            ss_file_name += ds_current_date.Year.ToString() + ds_current_date.Month.ToString() + ds_current_date.Day.ToString() + "_";
            // The GUID gives each instance of this constructor its own file, even when several are
            // created on the same day.
            ss_file_name += Guid.NewGuid();
            ss_file_name += ".log";
            _filePath = logFolder + ss_file_name;

            StreamWriter objStreamWriter = new StreamWriter(_filePath, true);
            string current_logging_date = ds_current_date.Year.ToString() + "/" + ds_current_date.Month.ToString() + "/" + ds_current_date.Day.ToString() + " "
                + ds_current_date.Hour + ":" + ds_current_date.Minute + ":" + ds_current_date.Second;
            // The embedded "\n" plus WriteLine's own line break leaves a blank line after the
            // header.
            objStreamWriter.WriteLine("////////////////////////////////" + current_logging_date + "///////////////////////\n");
            objStreamWriter.Close();
        }
        /// <summary>
        /// Appends to the given path, creating the file if needed; StreamWriter throws when the
        /// folder does not exist.
        /// </summary>
        public Logger(string _fullPathWFName)
        {
            _filePath = _fullPathWFName;
            StreamWriter objStreamWriter;
            DateTime ds_current_date = DateTime.Now;
            string current_logging_date = ds_current_date.Year.ToString() + "/" + ds_current_date.Month.ToString() + "/" + ds_current_date.Day.ToString() + " "
                + ds_current_date.Hour + ":" + ds_current_date.Minute + ":" + ds_current_date.Second;
            objStreamWriter = new StreamWriter(_fullPathWFName, true);
            objStreamWriter.WriteLine("////////////////////////////////" + current_logging_date + "///////////////////////\n");
            objStreamWriter.Close();
        }
        /// <summary>
        /// Always returns true; an open or write failure throws instead of returning false.
        /// </summary>
        public bool LogMessage(string _msg)
        {            
            StreamWriter objStreamWriter = new StreamWriter(_filePath, true);
            DateTime ds_current_date = DateTime.Now;
            string current_logging_date = ds_current_date.Year.ToString() + "/" + ds_current_date.Month.ToString() + "/" + ds_current_date.Day.ToString() + " " 
                + ds_current_date.Hour + ":" + ds_current_date.Minute + ":" + ds_current_date.Second;
            current_logging_date += "            ";
            // Trim strips leading and trailing whitespace from the message; a null message throws
            // here.
            objStreamWriter.WriteLine(current_logging_date + _msg.Trim());
            objStreamWriter.Close();
            return true;

        }
        public bool LogException(Exception ex)
        {
            StreamWriter objStreamWriter = new StreamWriter(_filePath, true);
            DateTime ds_current_date = DateTime.Now;
            string current_logging_date = ds_current_date.Year.ToString() + "/" + ds_current_date.Month.ToString() + "/" + ds_current_date.Day.ToString() + " "
                + ds_current_date.Hour + ":" + ds_current_date.Minute + ":" + ds_current_date.Second;
            current_logging_date += "            ";
            // The label comes before the timestamp, and the message is written untrimmed.
            objStreamWriter.WriteLine("EXCEPTION: " + current_logging_date + ex.Message);
            // The stack trace goes on its own line or lines after the message.
            objStreamWriter.WriteLine(ex.StackTrace);            
            objStreamWriter.Close();
            return true;

        }
        public bool LogError(string ErrorString)
        {
            StreamWriter objStreamWriter = new StreamWriter(_filePath, true);
            DateTime ds_current_date = DateTime.Now;
            string current_logging_date = ds_current_date.Year.ToString() + "/" + ds_current_date.Month.ToString() + "/" + ds_current_date.Day.ToString() + " "
                + ds_current_date.Hour + ":" + ds_current_date.Minute + ":" + ds_current_date.Second;
            current_logging_date += "            ";
            objStreamWriter.WriteLine("ERROR: " + current_logging_date + ErrorString.Trim());
            objStreamWriter.Close();
            return true;

        }
        /// <summary>
        /// Only writes a CLOSED marker; nothing stays open, so later log calls still append to the
        /// same file.
        /// </summary>
        public void Close()
        {
            StreamWriter objStreamWriter = new StreamWriter(_filePath, true);
            DateTime ds_current_date = DateTime.Now;
            string current_logging_date = ds_current_date.Year.ToString() + "/" + ds_current_date.Month.ToString() + "/" + ds_current_date.Day.ToString() + " "
                + ds_current_date.Hour + ":" + ds_current_date.Minute + ":" + ds_current_date.Second;
            current_logging_date += "            ";
            objStreamWriter.WriteLine(current_logging_date + "CLOSED");
            objStreamWriter.Close();
        }
    }
}
