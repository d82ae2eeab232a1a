/*
 * Runs the ADSS client's signing request classes, one per test, against the in-process server of
 * ServerFixture. Requests go to either the DSS endpoint adss/signing/dss or the HTTP endpoint
 * adss/signing/http. Each test builds a request, sends it, asserts success, then checks the
 * returned document with a verifier independent of the client: BouncyCastle CMS for files,
 * SignedXml for XML, iTextSharp for PDFs and OfficeTestDocs for Office files. Expected keys come
 * from the server's Ca, which supplies SignerCert for server-side and locally hashed signing and
 * issues a key for a remote user in the hashing-and-assembly flow. Failure cases check the
 * server's error text.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Signing;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Security.Tests.RalleNia;
using Xunit;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

namespace AdssServer.Tests
{
    // The signing jobs of the 001 client, each through its own request class, against the
    // stand-in server on loopback.
    public class SigningTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture m_fx;
        private readonly string m_url;
        /// <summary>
        /// m_url is the DSS endpoint; tests that need the HTTP endpoint build that URL from m_fx.
        /// </summary>
        public SigningTests(ServerFixture fx) { m_fx = fx; m_url = fx.Url("adss/signing/dss"); }

        /// <summary>
        /// Builds a one-page A4 PDF with one paragraph. It is made fresh on each call, so every
        /// request signs an unsigned document.
        /// </summary>
        static byte[] MakePdf()
        {
            MemoryStream ms = new MemoryStream();
            Document doc = new Document(PageSize.A4);
            // The writer is attached to the stream, and closing the document flushes the PDF into
            // it before ToArray.
            PdfWriter.GetInstance(doc, ms);
            doc.Open();
            doc.Add(new Paragraph("document to sign"));
            doc.Close();
            return ms.ToArray();
        }

        // Checks every signature of the PDF with the iTextSharp port and returns the signer's subject.
        static string VerifiedPdfSigner(byte[] pdf)
        {
            AcroFields fields = new PdfReader(pdf).AcroFields;
            // Single fails unless the PDF holds exactly one signature.
            string name = fields.GetSignatureNames().Single();
            PdfPkcs7 pk = fields.VerifySignature(name);
            Assert.True(pk.Verify());
            // Fails if bytes were appended after the signed revision.
            Assert.True(fields.SignatureCoversWholeDocument(name));
            return pk.SigningCertificate.SubjectDN.ToString();
        }

        // Checks that the CMS signs the content with the stand-in's signer key.
        void AssertCmsOf(byte[] cms, byte[] content)
        {
            CmsSignedData signed = new CmsSignedData(cms);
            // Missing encapsulated content means a detached signature, so the CMS is rebuilt over
            // the original content before verifying.
            if (signed.SignedContent == null) signed = new CmsSignedData(new CmsProcessableByteArray(content), cms);
            else Assert.Equal(content, (byte[])signed.SignedContent.GetContent());
            // Each signer must verify with the server's signer certificate, so a CMS signed with
            // any other key fails here.
            foreach (SignerInformation si in signed.GetSignerInfos().GetSigners())
                Assert.True(si.Verify(m_fx.Server.Ca.SignerCert));
        }

        [Fact]
        public void SigningRequestSignsAFileAsCmsOverDss()
        {
            byte[] data = Encoding.UTF8.GetBytes("contract text");
            // The file MIME type selects plain file signing, whose result AssertCmsOf checks as
            // CMS.
            SigningRequest req = new SigningRequest("client", data, SigningRequest.MIME_TYPE_FILE);
            req.SetProfileId("adss:signing:profile:001");
            req.SetRequestID("r-1");
            req.SetRequestMode(SigningRequest.DSS);
            SigningResponse rsp = (SigningResponse)req.Send(m_url);
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            // The server must echo the request ID that was set on the request.
            Assert.Equal("r-1", rsp.GetRequestId());
            AssertCmsOf(rsp.GetDocument(), data);
        }

        [Fact]
        public void SigningRequestSignsXmlOverHttp()
        {
            SigningRequest req = new SigningRequest("client", Encoding.UTF8.GetBytes("<order><item>1</item></order>"), SigningRequest.MIME_TYPE_XML);
            SigningResponse rsp = (SigningResponse)req.Send(m_fx.Url("adss/signing/http"));
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            // PreserveWhitespace keeps the document bytes as they were signed; reformatting them
            // could break the reference digest.
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(new MemoryStream(rsp.GetDocument()));
            SignedXml sx = new SignedXml(doc);
            // Verifies the first XML-DSig Signature element in the document, using the key
            // information that element carries.
            sx.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            Assert.True(sx.CheckSignature());
        }

        [Fact]
        public void SigningRequestSignsTwoDocumentsOverMultipart()
        {
            byte[] first = Encoding.UTF8.GetBytes("first"), second = Encoding.UTF8.GetBytes("second");
            SigningRequest req = new SigningRequest("client", first, SigningRequest.MIME_TYPE_FILE);
            // The second document follows the one given to the constructor, and the results are
            // checked by index in that order.
            req.AddDocument(second);
            SigningResponse rsp = (SigningResponse)req.Send(m_fx.Url("adss/signing/http"));
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            Assert.Equal(2, rsp.GetDocuments().Count);
            AssertCmsOf((byte[])rsp.GetDocuments()[0], first);
            AssertCmsOf((byte[])rsp.GetDocuments()[1], second);
        }

        [Fact]
        public void SigningRequestWithLocalHashGetsThePkcs1ValueItEmbeds()
        {
            byte[] data = Encoding.UTF8.GetBytes("hashed on the client");
            SigningRequest req = new SigningRequest("client", data, SigningRequest.MIME_TYPE_FILE);
            // With local hashing the request carries the signer certificate and chain, both taken
            // from the server's signer certificate. The resulting CMS must therefore verify
            // against that certificate.
            req.SetLocalHash(true);
            X509Certificate2 cert = new X509Certificate2(m_fx.Server.Ca.SignerCert.GetEncoded());
            req.SetSignerCertificate(cert);
            req.SetSignerCertificateChain(new System.Security.Cryptography.X509Certificates.X509Certificate2Collection(cert));
            req.SetRequestMode(SigningRequest.DSS);
            SigningResponse rsp = (SigningResponse)req.Send(m_url);
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            AssertCmsOf(rsp.GetDocument(), data);

            // two documents hashed locally in one request: each keeps its own signer
            byte[] second = Encoding.UTF8.GetBytes("also hashed on the client");
            SigningRequest two = new SigningRequest("client", data, SigningRequest.MIME_TYPE_FILE);
            two.AddDocument(second);
            two.SetLocalHash(true);
            two.SetSignerCertificate(cert);
            two.SetSignerCertificateChain(new System.Security.Cryptography.X509Certificates.X509Certificate2Collection(cert));
            two.SetRequestMode(SigningRequest.DSS);
            SigningResponse both = (SigningResponse)two.Send(m_url);
            Assert.True(both.IsSuccessful(), both.GetErrorMessage());
            // Each document gets its own CMS, checked against its own content, so a swapped or
            // shared signature fails.
            AssertCmsOf((byte[])both.GetDocuments()[0], data);
            AssertCmsOf((byte[])both.GetDocuments()[1], second);
        }

        [Fact]
        public void SigningRequestOfUnknownMimeTypeFails()
        {
            // A MIME type the server does not know must be refused with an error instead of being
            // signed.
            SigningRequest req = new SigningRequest("client", Encoding.UTF8.GetBytes("x"), "NO_SUCH_TYPE");
            SigningResponse rsp = (SigningResponse)req.Send(m_fx.Url("adss/signing/http"));
            Assert.False(rsp.IsSuccessful());
            Assert.Contains("Unsupported MIME type", rsp.GetErrorMessage());
        }

        [Fact]
        public void PdfSigningRequestSignsServerSideOverXmlProtocol()
        {
            PdfSigningRequest req = new PdfSigningRequest("client", MakePdf());
            // XML request mode with a signing reason, which must come back in the signature
            // dictionary.
            req.SetRequestMode(PdfSigningRequest.XML);
            req.SetSigningReason("approval");
            PdfSigningResponse rsp = (PdfSigningResponse)req.Send(m_url);
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            Assert.Contains("Test Signer", VerifiedPdfSigner(rsp.GetDocument()));
            // Reads the field named Signature1, the name under which the server adds its signature
            // here.
            Assert.Equal("approval", new PdfReader(rsp.GetDocument()).AcroFields.VerifySignature("Signature1").Reason);
        }

        [Fact]
        public void PdfSigningRequestWithLocalHashAsTestMainSendsIt()
        {
            PdfSigningRequest req = new PdfSigningRequest("samples_test_client", MakePdf());
            req.SetProfileId("adss:signing:profile:005");
            // The settings copy a sample client call: profile 005, a signature dictionary size,
            // SHA-256 for both hash settings, PAdES-BES and detached mode over DSS.
            req.SetSignatureDictionarySize(40980);
            req.SetLocalHash(true);
            req.SetHashAlgorithm("SHA256");
            req.SetLocalDigestAlgorithm("SHA256");
            req.SetSignerCertificate(new X509Certificate2(m_fx.Server.Ca.SignerCert.GetEncoded()));
            req.SetPadesSignatureType(PdfSigningRequest.PADES_BES);
            req.SetPdfSignatureMode(PdfSigningRequest.SIGNATURE_MODE_DETACHED);
            req.SetRequestMode(PdfSigningRequest.DSS);
            PdfSigningResponse rsp = (PdfSigningResponse)req.Send(m_url);
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            // On success the error message must also be null or empty.
            Assert.True(string.IsNullOrEmpty(rsp.GetErrorMessage()));
            Assert.Contains("Test Signer", VerifiedPdfSigner(rsp.GetDocument()));
        }

        // The document hashing + signature assembly pair, the user's key signing the returned hash.
        byte[] HashSignAssemble(int mode, bool signCorrectly, out SignatureAssemblyResponse assembled)
        {
            // A fresh key pair for the remote user, certified by the server's CA as CN=Remote
            // User. The certificate goes with the hashing request, and VerifiedPdfSigner later
            // expects that subject.
            AsymmetricCipherKeyPair user = m_fx.Server.Ca.NewKeyPair();
            X509Certificate cert = m_fx.Server.Ca.Issue(new X509Name("CN=Remote User"), user.Public, false, null);
            DocumentHashingRequest hashing = new DocumentHashingRequest("client", MakePdf(), cert.GetEncoded());
            hashing.SetRequestMode(mode);
            // Hashing returns the hash to sign and a document ID, which ties the later assembly
            // request to this document.
            DocumentHashingResponse hashed = (DocumentHashingResponse)hashing.Send(m_url);
            Assert.True(hashed.IsSuccessful(), hashed.GetErrorMessage());
            // For the failure case, the SHA-256 of three fixed bytes replaces the server's hash,
            // giving a signature over a different value.
            byte[] hash = signCorrectly ? hashed.GetDocumentHash() : new SHA256Managed().ComputeHash(new byte[] { 1, 2, 3 });
            // NONEwithRSA does no hashing of its own. Signing the DER DigestInfo of SHA-256 and
            // the hash therefore gives the same PKCS#1 v1.5 value as SHA256withRSA over the data.
            ISigner rsa = SignerUtilities.GetSigner("NONEwithRSA");
            rsa.Init(true, user.Private);
            byte[] digestInfo = new DigestInfo(new AlgorithmIdentifier(NistObjectIdentifiers.IdSha256, DerNull.Instance), hash).GetDerEncoded();
            rsa.BlockUpdate(digestInfo, 0, digestInfo.Length);
            byte[] signature = rsa.GenerateSignature();
            // The assembly request carries only the raw signature and the document ID from
            // hashing.
            SignatureAssemblyRequest assembly = new SignatureAssemblyRequest("client", signature, hashed.GetDocumentId());
            assembly.SetRequestMode(mode);
            assembled = (SignatureAssemblyResponse)assembly.Send(m_url);
            // The document is returned even when assembly failed, so callers check the response
            // passed out first.
            return assembled.GetDocument();
        }

        [Fact]
        public void DocumentHashingThenSignatureAssemblyGivesAPdfSignedByTheUser()
        {
            SignatureAssemblyResponse rsp;
            // XML request mode for both steps; the PDF must then be signed by the remote user, not
            // by the server's signer.
            byte[] pdf = HashSignAssemble(SigningRequest.XML, true, out rsp);
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            Assert.Contains("Remote User", VerifiedPdfSigner(pdf));
        }

        [Fact]
        public void SignatureAssemblyWithAForeignSignatureFails()
        {
            SignatureAssemblyResponse rsp;
            // HTTP mode for both steps; the server must reject a signature that does not fit the
            // hash it issued.
            HashSignAssemble(SigningRequest.HTTP, false, out rsp);
            Assert.False(rsp.IsSuccessful());
            Assert.Contains("does not match", rsp.GetErrorMessage());
        }

        [Fact]
        public void EmptySignatureFieldRequestAddsTheNamedField()
        {
            EmptySignatureFieldRequest req = new EmptySignatureFieldRequest("client", MakePdf());
            req.SetRequestMode(SigningRequest.XML);
            // Overriding the profile's signing field attribute sets the name of the blank field
            // the server adds.
            req.OverrideProfileAttribute(EmptySignatureFieldRequest.SIGNING_FIELD, "Approval");
            EmptySignatureFieldResponse rsp = (EmptySignatureFieldResponse)req.Send(m_url);
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            // The PDF must contain exactly one blank signature field, and it must be named
            // Approval.
            Assert.Equal(new[] { "Approval" }, new PdfReader(rsp.GetDocument()).AcroFields.GetBlankSignatureNames().ToArray());
        }

        [Fact]
        public void OfficeSigningRequestSignsTheSignatureLineServerSide()
        {
            OfficeSigningRequest req = new OfficeSigningRequest("client", OfficeTestDocs.Make(false), OfficeSigningRequest.MIME_TYPE_EXCEL);
            // The setup ID is the ID of the signature line in the test document, and the server
            // signs that line.
            req.SetSetupId(OfficeTestDocs.SetupId);
            req.SetRequestMode(SigningRequest.DSS);
            OfficeSigningResponse rsp = (OfficeSigningResponse)req.Send(m_url);
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            // The result is checked with OfficeTestDocs' own verifier rather than the client.
            Assert.Equal("SUCCESSFULL_VERIFICATION", OfficeTestDocs.Verify(rsp.GetDocument(), false, out string part));

            OfficeSigningRequest unknownLine = new OfficeSigningRequest("client", OfficeTestDocs.Make(false), OfficeSigningRequest.MIME_TYPE_EXCEL);
            // A setup ID that matches no signature line in the document must be refused.
            unknownLine.SetSetupId("{00000000-0000-0000-0000-000000000000}");
            unknownLine.SetRequestMode(SigningRequest.DSS);
            OfficeSigningResponse refused = (OfficeSigningResponse)unknownLine.Send(m_url);
            Assert.False(refused.IsSuccessful());
            Assert.Contains("does not exist", refused.GetErrorMessage());
        }

        [Fact]
        public void OfficeSigningRequestWithLocalHashEmbedsTheServersSignature()
        {
            OfficeSigningRequest req = new OfficeSigningRequest("client", OfficeTestDocs.Make(true), OfficeSigningRequest.MIME_TYPE_WORD);
            req.SetSetupId(OfficeTestDocs.SetupId);
            // Local hash and signature hash are both on, with the server's signer certificate
            // supplied over the HTTP endpoint. The Word file must still verify.
            req.SetLocalHash(true);
            req.SetSignatureHash(true);
            req.SetSignerCertificate(new X509Certificate2(m_fx.Server.Ca.SignerCert.GetEncoded()));
            OfficeSigningResponse rsp = (OfficeSigningResponse)req.Send(m_fx.Url("adss/signing/http"));
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            Assert.Equal("SUCCESSFULL_VERIFICATION", OfficeTestDocs.Verify(rsp.GetDocument(), true, out string part));
        }

        [Fact]
        public void SigningForAUserIsPendingUntilStatusRequestFetchesIt()
        {
            byte[] data = Encoding.UTF8.GetBytes("needs the user's consent");
            SigningRequest req = new SigningRequest("client", data, SigningRequest.MIME_TYPE_FILE);
            // A user ID makes the server answer PENDING instead of returning the signed document
            // at once.
            req.SetUserID("alice");
            SigningResponse pending = (SigningResponse)req.Send(m_fx.Url("adss/signing/http"));
            Assert.Equal("PENDING", pending.GetStatus());
            StatusResponse status = null;
            // Polls at most 50 times, sleeping 100 ms after each request, about five seconds in
            // all. The null check lets the first request through, and the loop stops at the first
            // status that is not PENDING.
            for (int i = 0; i < 50 && (status == null || status.GetStatus() == "PENDING"); i++, Thread.Sleep(100))
                status = (StatusResponse)new StatusRequest("client", pending.GetTransactionID()).Send(m_fx.Url("adss/signing/http"));
            Assert.Equal("SUCCESS", status.GetStatus());
            // The first document of the finished transaction must be a CMS over the original data.
            AssertCmsOf((byte[])status.GetDocuments()[0], data);
        }

        [Fact]
        public void StatusRequestOfAnUnknownTransactionFails()
        {
            // A transaction ID that the server never issued.
            StatusResponse status = (StatusResponse)new StatusRequest("client", "no-such-transaction").Send(m_fx.Url("adss/signing/http"));
            Assert.Equal("FAILED", status.GetStatus());
            Assert.Contains("Unknown transaction", status.GetErrorMessage());
        }
    }
}
