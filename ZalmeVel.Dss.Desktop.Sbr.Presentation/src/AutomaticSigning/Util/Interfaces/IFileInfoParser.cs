using ZalmeVel.Dss.Desktop.Sbr.Services.SBB;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces
{
    public interface IFileInfoParser
    {
        /// <summary>
        /// Builds the documents-to-sign info from the files in folder.
        /// </summary>
        DocumentsToSignInfo Parse(string folder);
    }
}
