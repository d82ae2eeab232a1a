using System;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces
{
    public interface IEventLogger
    {
        void Debug(string s);
        void Info(string s);
        /// <summary>Logs the error and returns the log id the service gave it (-1 when none).</summary>
        int Error(Exception e);
    }
}
