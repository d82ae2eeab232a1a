/*
 * Reads the package description from the file named exactly info.json among the folder's top-level
 * files and deserializes it with Json.NET; First throws InvalidOperationException when no such
 * file exists.
 */
using System.IO;
using System.Linq;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Services.SBB;
using Newtonsoft.Json;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util
{
    public class FileInfoParser : IFileInfoParser
    {
        static string info_json = "info.json";

        public DocumentsToSignInfo Parse(string folder)
        {
            return JsonConvert.DeserializeObject<DocumentsToSignInfo>(File.ReadAllText(Directory.GetFiles(folder).First(n => new FileInfo(n).Name == info_json)));
        }
    }
}
