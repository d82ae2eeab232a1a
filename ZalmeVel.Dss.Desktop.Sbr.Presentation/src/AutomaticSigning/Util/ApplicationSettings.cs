using System;
using System.Configuration;
using System.IO;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util
{
    public class ApplicationSettings : IApplicationSettings
    {
        /// <summary>
        /// Lazy, so the folder only exists once it is read; a new GUID per instance keeps separate
        /// runs in separate folders.
        /// </summary>
        private readonly Lazy<string> _tempDirectory = new Lazy<string>(() =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "YouSignSbr", Guid.NewGuid().ToString())).FullName);

        /// <summary>
        /// appSettings HeartbeatTimeSeconds; 300 when missing.
        /// </summary>
        public int HeartbeatTimeSeconds =>
            int.TryParse(ConfigurationManager.AppSettings["HeartbeatTimeSeconds"], out var seconds) ? seconds : 300;

        /// <summary>
        /// A folder of its own for this run, made on first use.
        /// </summary>
        public string TempDirectory => _tempDirectory.Value;

        public void ClearTempDirectory()
        {
            // The IsValueCreated check keeps clearing from creating the folder just to delete it.
            if (_tempDirectory.IsValueCreated && Directory.Exists(_tempDirectory.Value))
            {
                // Recursive, so everything placed below the folder is removed too.
                Directory.Delete(_tempDirectory.Value, true);
            }
        }
    }
}
