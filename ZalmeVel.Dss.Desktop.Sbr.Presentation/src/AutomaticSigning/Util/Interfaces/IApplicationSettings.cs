namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces
{
    public interface IApplicationSettings
    {
        /// <summary>Seconds between two token refreshes of the heartbeat.</summary>
        int HeartbeatTimeSeconds { get; }
        /// <summary>Folder for the downloaded and extracted documents of this run.</summary>
        string TempDirectory { get; }
        void ClearTempDirectory();
    }
}
