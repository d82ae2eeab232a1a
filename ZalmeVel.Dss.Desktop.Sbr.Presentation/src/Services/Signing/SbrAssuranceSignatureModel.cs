using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using ZalmeVel.Dss.Desktop.Sbr.Shared.SbrSignaturePolicy;

namespace ZalmeVel.Dss.Desktop.Sbr.Services.Signing
{
    public interface IDocumentModel
    {
        /// <summary>The file name the signature refers to the document by.</summary>
        string Filename { get; set; }
        Stream Content { get; set; }
    }

    public class DocumentModel : IDocumentModel
    {
        public string Filename { get; set; }
        public Stream Content { get; set; }
    }

    public class CertificateModel
    {
        /// <summary>The signing certificate, with its private key.</summary>
        public X509Certificate2 Certificate { get; set; }
    }

    /// <summary>What SbrAssuranceSignatureService signs: the audit statement, the financial statement and extra files.</summary>
    public class SbrAssuranceSignatureModel
    {
        public ISignaturePolicy Policy { get; set; }
        public IDocumentModel AuditStatement { get; set; }
        public IDocumentModel FinancialStatement { get; set; }
        public IList<IDocumentModel> ExtraFilesToSign { get; set; } = new List<IDocumentModel>();
        public CertificateModel Certificate { get; set; }
    }
}
