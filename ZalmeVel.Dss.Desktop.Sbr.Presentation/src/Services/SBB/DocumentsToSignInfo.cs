using System.Collections.Generic;

namespace ZalmeVel.Dss.Desktop.Sbr.Services.SBB
{
    /// <summary>
    /// Contents of info.json in a downloaded document package, e.g.
    /// {"Documents":{"KVKSBRA.XBRL":"jaarrekening.xbrl","NBA.XBRL":"verklaring.xbrl"},"ExtraFilesToSign":["bijlage.pdf"]}.
    /// File names are relative to the extracted folder.
    /// </summary>
    public class DocumentsToSignInfo
    {
        /// <summary>Financial statement under KVKSBRA.XBRL, audit statement under NBA.XBRL.</summary>
        public Dictionary<string, string> Documents { get; set; } = new Dictionary<string, string>();
        public List<string> ExtraFilesToSign { get; set; } = new List<string>();
        /// <summary>Path of the signature made for this package; set by the signing step.</summary>
        public string SignatureFile { get; set; }

        /// <summary>
        /// A package is complete when it names both the financial and the audit statement.
        /// </summary>
        public bool IsValid()
        {
            return Documents != null && ExtraFilesToSign != null
                && Documents.TryGetValue("KVKSBRA.XBRL", out var financialStatement) && !string.IsNullOrEmpty(financialStatement)
                && Documents.TryGetValue("NBA.XBRL", out var auditStatement) && !string.IsNullOrEmpty(auditStatement);
        }
    }
}
