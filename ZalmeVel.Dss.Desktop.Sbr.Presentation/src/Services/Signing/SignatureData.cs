using System.Collections.Generic;

namespace ZalmeVel.Dss.Desktop.Sbr.Services.Signing
{
    /// <summary>A document file to sign: its display name and its path.</summary>
    public class Document
    {
        public string Name { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>The financial statement (jaarrekening).</summary>
    public class FinancialStatementDocument : Document
    {
    }

    /// <summary>The statement (verklaring): the audit statement that is signed.</summary>
    public class StatementDocument : Document
    {
    }

    public interface ISignatureData
    {
        Document AuditStatementDocument { get; set; }
        Document FinancialStatementDocument { get; set; }
        IList<Document> ExtraFilesToSign { get; set; }
        string SigningCertificateThumbprint { get; set; }
    }

    /// <summary>What is signed, and with which certificate.</summary>
    public class SignatureData : ISignatureData
    {
        public Document AuditStatementDocument { get; set; }
        public Document FinancialStatementDocument { get; set; }
        public IList<Document> ExtraFilesToSign { get; set; } = new List<Document>();
        public string SigningCertificateThumbprint { get; set; }
    }
}
