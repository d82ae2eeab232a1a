/*
 * Tests the file validators and the assurance signature service, and provides the verification and
 * test-certificate helpers that the automatic flow tests reuse. The theory feeds a well-formed
 * XBRL root, plain text and a non-XBRL XML root to both validators. The signing test writes three
 * files and signs them under policy 2.1 with a freshly made certificate. It verifies the result,
 * then appends one space to a statement and expects verification to fail.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;
using ZalmeVel.Dss.Desktop.Sbr.Services.Signing;
using ZalmeVel.Dss.Desktop.Sbr.Shared.SbrSignaturePolicy;

namespace ZalmeVelDesktop
{
    public class SigningServiceTests
    {
        private const string Xbrl = "<xbrli:xbrl xmlns:xbrli=\"http://www.xbrl.org/2003/instance\">{0}</xbrli:xbrl>";

        [Theory]
        [InlineData("<xbrli:xbrl xmlns:xbrli=\"http://www.xbrl.org/2003/instance\"/>", true, true)]
        [InlineData("geen xml", false, false)]
        [InlineData("<rapport/>", true, false)]
        public void ValidatorsTellXmlAndXbrl(string content, bool xml, bool xbrl)
        {
            // Each case writes its content to a new temporary file, because both validators take a
            // path.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, content);
            Assert.Equal(xml, new XmlWellFormedValidator().IsValid(path));
            Assert.Equal(xbrl, new XbrlBasicValidator().IsValid(path));
        }

        [Fact]
        public void SignatureOverBothStatementsAndAnExtraFileVerifies()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Func<string, DocumentModel> document = name =>
            {
                // Each file's content embeds its own name, so the three digests differ.
                File.WriteAllText(Path.Combine(folder, name), string.Format(Xbrl, name));
                // The stream stays open through Sign and is disposed only afterwards, so the files
                // can later be appended to.
                return new DocumentModel { Filename = name, Content = File.OpenRead(Path.Combine(folder, name)) };
            };
            var model = new SbrAssuranceSignatureModel
            {
                Policy = new SignaturePolicy2_1(),
                AuditStatement = document("verklaring.xbrl"),
                FinancialStatement = document("jaar rekening.xbrl"),
                ExtraFilesToSign = { document("bijlage.pdf") },
                Certificate = new CertificateModel { Certificate = TestSigner(folder) }
            };
            var signatureFile = Path.Combine(folder, "handtekening.xml");
            using (var signature = new SbrAssuranceSignatureService().Sign(model))
            using (var file = File.Create(signatureFile))
            {
                signature.CopyTo(file);
            }
            // Closing the signed streams first lets the later append open the statement for
            // writing.
            foreach (var d in new[] { model.AuditStatement, model.FinancialStatement, model.ExtraFilesToSign[0] }) d.Content.Dispose();

            Assert.True(Verifies(signatureFile, folder, model.Certificate.Certificate));
            Assert.Contains(new SignaturePolicy2_1().Identifier, File.ReadAllText(signatureFile));
            // A single trailing space changes the statement's bytes and therefore its digest.
            File.AppendAllText(Path.Combine(folder, "jaar rekening.xbrl"), " ");
            Assert.False(Verifies(signatureFile, folder, model.Certificate.Certificate));
        }

        /// <summary>
        /// SignedXml (as Mono runs it) opens no file references, so each referenced file is handed to it as a stream,
        /// in the same order; SignedXml digests the files and the signed properties and checks the signature value.
        /// </summary>
        internal static bool Verifies(string signatureFile, string documentsFolder, X509Certificate2 certificate)
        {
            // Whitespace is kept so the signed info is canonicalized exactly as it was signed.
            var xml = new XmlDocument { PreserveWhitespace = true };
            xml.Load(signatureFile);
            var signedXml = new SignedXml(xml);
            signedXml.LoadXml(xml.DocumentElement);
            // The references are copied out first, because the collection is cleared before they
            // are added back.
            var references = new ArrayList(signedXml.SignedInfo.References);
            signedXml.SignedInfo.References.Clear();
            foreach (Reference r in references)
            {
                // Same-document references starting with "#" are kept as they are; each file
                // reference is rebuilt over the file's bytes with its stored URI, digest method
                // and digest value, so the stored digest is compared with the file.
                signedXml.SignedInfo.AddReference(r.Uri.StartsWith("#") ? r : new Reference(new MemoryStream(File.ReadAllBytes(Path.Combine(documentsFolder, Uri.UnescapeDataString(r.Uri)))))
                    { Uri = r.Uri, DigestMethod = r.DigestMethod, DigestValue = r.DigestValue });
            }
            // Passing true checks only the signature value against the certificate's key, without
            // building a chain for the self-signed certificate.
            return signedXml.CheckSignature(certificate, true);
        }

        internal static X509Certificate2 TestSigner(string folder)
        {
            var pfx = Path.Combine(folder, "signer.pfx");
            X509Certificate2 signer;
            // Mono's makecert writes a self-signed certificate with its key, but about 1 in 100 of its pfx files
            // loads without the key (so signing fails with "Signing key is not loaded"); such a one is made again.
            do
            {
                // -r makes the certificate self-signed, and the key goes into a PKCS#12 file
                // protected with the password test, which the constructor below uses.
                using (var makecert = Process.Start(new ProcessStartInfo("makecert", $"-r -n \"CN=ZalmeVel test signer\" -p12 \"{pfx}\" test \"{pfx}.cer\"") { UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    // Reading all output before WaitForExit keeps makecert from blocking on a full
                    // output pipe.
                    makecert.StandardOutput.ReadToEnd();
                    makecert.WaitForExit();
                }
                // Exportable and PersistKeySet keep the private key usable after loading for the
                // signing service.
                signer = new X509Certificate2(pfx, "test", X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            } while (!signer.HasPrivateKey);
            return signer;
        }
    }
}
