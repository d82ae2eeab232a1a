using System.Configuration;

namespace ZalmeVel.Dss.Desktop.Sbr.Services.Signing
{
    public interface ISettingsReader
    {
        string GetSetting(string key);
    }

    /// <summary>Reads the application's appSettings; null when a key is absent.</summary>
    public class SettingsReader : ISettingsReader
    {
        public string GetSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
