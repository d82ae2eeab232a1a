/*
 * Logs signing events through log4net and sends error messages to the task signing service without
 * letting that report block for long. Debug lines are also appended to a process-wide
 * StringBuilder shared by every instance; Info goes to log4net only. Error reports carry the
 * Windows user name and the current step from the shared state.
 */
using System;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningService;
using log4net;
using log4net.Config;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util
{
    public class EventLogger : IEventLogger
    {
        private readonly ILog _log4net;
        private readonly IAutomaticSigningState _state;
        private readonly IServiceClientFactory _serviceClientFactory;
        /// <summary>
        /// Static, so it collects the Debug lines of every instance for the life of the process.
        /// </summary>
        public static StringBuilder Log = new StringBuilder();

        static EventLogger()
        {
            // Loads the log4net configuration from the application configuration once, before the
            // first instance is created.
            XmlConfigurator.Configure();
        }
        public EventLogger(ILog log4net, IAutomaticSigningState state, IServiceClientFactory serviceClientFactory)
        {
            this._log4net = log4net;
            this._state = state;
            this._serviceClientFactory = serviceClientFactory;
        }
        public void Debug(string s)
        {
            Log.AppendLine(s);
            _log4net.Debug(s);
        }

        public void Info(string s)
        {
            _log4net.Info(s);
        }

        private int ReportErrorToFrontEndServicesWithTimeout(string errorMessage)
        {
            var currentUserName = WindowsIdentity.GetCurrent().Name;
            var logEntry = new LogEntry { Type = "Error", Username = currentUserName, Item = "YouSignSBR", Method = _state.CurrentStep.ToString(), Message = errorMessage };
            ITaskSigningService errorLogger = _serviceClientFactory.BuildTaskSigningService();

            var waiter = new AutoResetEvent(false);
            var result = 0;
            // The service call runs on the thread pool and the caller waits at most 1500 ms. On
            // timeout, or when LogError throws so the event is never set, the method returns -1; a
            // late result is then dropped.
            Task.Run(() =>
            {
                result = errorLogger.LogError(_state.StartupArguments.UserId, logEntry);
                waiter.Set();
            });
            if (waiter.WaitOne(millisecondsTimeout: 1500))
            {
                return result;
            }

            return -1;
        }

        /// <summary>
        /// Returns the service's result, or -1 on timeout or on any exception while logging or
        /// reporting.
        /// </summary>
        public int Error(Exception e)
        {
            try
            {
                string errormessage = e.Message;
                _log4net.Error(errormessage);
                return ReportErrorToFrontEndServicesWithTimeout(errorMessage: errormessage);
            }
            catch (Exception)
            {
                return -1;
            }

        }
    }
}
