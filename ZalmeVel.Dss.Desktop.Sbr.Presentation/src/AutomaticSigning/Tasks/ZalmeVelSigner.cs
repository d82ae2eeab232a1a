/*
 * Signs the extracted document package with the certificate the user supplied and writes the
 * resulting signature XML next to the documents. It builds a signing package from State.Documents,
 * looks up the certificate by State.SuppliedCertificateThumbprint, opens the audit statement,
 * financial statement and extra files as streams, and passes them with a fixed policy to
 * SbrAssuranceSignatureService. The signature path is stored on State.Documents.SignatureFile,
 * where FileUploader reads it. Debug markers go to the event logger so a failure can be placed
 * between them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.IoC;
using ZalmeVel.Dss.Desktop.Sbr.Services.LicenseValidation;
using ZalmeVel.Dss.Desktop.Sbr.Services.SBB;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;
using ZalmeVel.Dss.Desktop.Sbr.Shared.SbrSignaturePolicy;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Tasks
{
    class ZalmeVelSigner : SigningStepBase
    {
        private readonly IEventLogger _logger;
        private IZalmeVelLicenseValidator _validator;

        private readonly ICertificateSelector _certificateSelector;

        private DocumentsToSignInfo Documents => State.Documents;

        private string Location(string name)
        {
            return Path.Combine(State.ExtractedDocumentsToSignPath, name);
        }

        public ZalmeVelSigner(IResolver resolutionRoot, IEventLogger logger) : base(resolutionRoot)
        {
            _logger = logger;
            _validator = resolutionRoot.Get<IZalmeVelLicenseValidator>();
            _certificateSelector = resolutionRoot.Get<ICertificateSelector>();
        }


        private ISignaturePolicy GetSigningPolicy()
        {
            return new SignaturePolicy2_1();
        }

        protected override async Task StartInternal()
        {
            var signingPolicy = GetSigningPolicy();

            try
            {
                _logger.Debug("ZalmeVelSigner.StartInternal");

                var converter = new DocumentsToSignToSignatureData(rootFolder: State.ExtractedDocumentsToSignPath);
                _logger.Debug("ZalmeVelSigner.1");

                var dataToSign = converter.CreateToSignPackage(documentsInfo: Documents);

                dataToSign.SigningCertificateThumbprint = State.SuppliedCertificateThumbprint;
                var certificate = _certificateSelector.GetCertificate(thumbprint: dataToSign.SigningCertificateThumbprint);

                // A thumbprint with no matching certificate stops signing here, before any
                // document stream is opened.
                if (certificate == null)
                {
                    throw new ArgumentException($"Cannot find certificate with thumbprint:{dataToSign.SigningCertificateThumbprint}");
                }

                _logger.Debug("ZalmeVelSigner.2");

                var signer = new SbrAssuranceSignatureService();

                _logger.Debug("ZalmeVelSigner.2a " + dataToSign);
                // Every opened stream is recorded here so CloseStreams can dispose them all once
                // Sign has returned.
                List<Stream> streamsToClose = new List<Stream>();

                var auditStatementDocumentStream = File.OpenRead(dataToSign.AuditStatementDocument.FileName);
                var financialStatementDocumentStream = File.OpenRead(dataToSign.FinancialStatementDocument.FileName);
                streamsToClose.Add(auditStatementDocumentStream);
                streamsToClose.Add(financialStatementDocumentStream);

                var signedDocument = signer.Sign(new SbrAssuranceSignatureModel
                {
                    Policy = signingPolicy,
                    AuditStatement = new DocumentModel
                    {
                        Filename = Path.GetFileName(dataToSign.AuditStatementDocument.FileName),
                        Content = auditStatementDocumentStream
                    },
                    FinancialStatement = new DocumentModel
                    {
                        Filename = Path.GetFileName(dataToSign.FinancialStatementDocument.FileName),
                        Content = financialStatementDocumentStream
                    },
                    Certificate = new CertificateModel
                    {
                        Certificate = certificate
                    },
                    ExtraFilesToSign = dataToSign.ExtraFilesToSign.Select(extraFile =>
                    {
                        // ToList below runs this lambda for every extra file while the model is
                        // built, so all extra streams are open and listed in streamsToClose before
                        // Sign is called.
                        var extrastream = File.OpenRead(extraFile.FileName);
                        streamsToClose.Add(extrastream);
                        return (IDocumentModel)new DocumentModel()
                        {
                            Filename = Path.GetFileName(extraFile.FileName),
                            Content = extrastream
                        };
                    }).ToList()
                });
                // Disposal waits until Sign has returned, so the document streams stay open for
                // the whole call.
                CloseStreams(streamsToClose);

                _logger.Debug("ZalmeVelSigner.3");

                // The signature gets a GUID-named .xml file inside the extraction folder, such as
                // folder\guid.xml, so it does not clash with package file names.
                string signatureFile = Location(Guid.NewGuid() + ".xml");
                using (var strm = File.Create(signatureFile))
                {
                    // Rewinding makes the copy start at the first byte whatever position Sign left
                    // the stream at.
                    signedDocument.Seek(0, SeekOrigin.Begin);
                    await signedDocument.CopyToAsync(strm);
                }

                // Documents reads State.Documents, so this sets the path on the shared state
                // object that FileUploader uses.
                Documents.SignatureFile = signatureFile;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Disposes each stream in turn; a failure on one is ignored so the rest are still
        /// disposed.
        /// </summary>
        private void CloseStreams(List<Stream> streams)
        {
            foreach (var stream in streams)
            {
                try
                {
                    stream.Dispose();
                }
                catch (Exception)
                {
                    ;
                }
            }
        }

    }
}
