using System.IO;
using System.Linq;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;

namespace ZalmeVel.Dss.Desktop.Sbr.Services.SBB
{
    /// <summary>
    /// Turns the info.json of an extracted package into the data to sign, with the files as paths
    /// under the package folder.
    /// </summary>
    public class DocumentsToSignToSignatureData
    {
        private readonly string _rootFolder;

        public DocumentsToSignToSignatureData(string rootFolder)
        {
            _rootFolder = rootFolder;
        }

        /// <summary>
        /// The audit statement is the auditor's statement (NBA.XBRL); the financial statement is
        /// the filing (KVKSBRA.XBRL).
        /// </summary>
        public ISignatureData CreateToSignPackage(DocumentsToSignInfo documentsInfo)
        {
            return new SignatureData
            {
                AuditStatementDocument = ToDocument<StatementDocument>(documentsInfo.Documents["NBA.XBRL"]),
                FinancialStatementDocument = ToDocument<FinancialStatementDocument>(documentsInfo.Documents["KVKSBRA.XBRL"]),
                ExtraFilesToSign = documentsInfo.ExtraFilesToSign.Select(ToDocument<Document>).ToList()
            };
        }

        private T ToDocument<T>(string name) where T : Document, new()
        {
            return new T { Name = name, FileName = Path.Combine(_rootFolder, name) };
        }
    }
}
