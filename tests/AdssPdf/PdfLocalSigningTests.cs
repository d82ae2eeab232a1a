/*
 * Exercises the PDF classes of the client API on documents built in memory. MakePdf gives a
 * one-page A4 PDF and MakeKeyAndCert a fresh self-signed RSA signer, and each test feeds these
 * through a request, signer or field writer and reads the result back with PDFParser. The signing
 * test follows the order the signer expects: configure it, take the hash of the prepared document,
 * build a detached CMS over that hash outside the signer, then embed it and fetch the signed
 * bytes. Each test builds its own inputs, so none depends on another.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Signing;
using Com.Dallanix.ADSS.Client.API.Signing.PDF;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace AdssPdf.Tests
{
    // The local PDF jobs of the client API that need no server: local hashing, embedding a
    // locally made CMS signature, reading signature fields back, and the /DSS store.
    public class PdfLocalSigningTests
    {
        // A one-page PDF made with the iTextSharp port.
        internal static byte[] MakePdf()
        {
            // iTextSharp completes the PDF only at Close, so ToArray must come after it.
            MemoryStream ms = new MemoryStream();
            Document doc = new Document(PageSize.A4);
            PdfWriter.GetInstance(doc, ms);
            doc.Open();
            doc.Add(new Paragraph("test document"));
            doc.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// Returns a new 2048-bit RSA private key and a certificate signed SHA256withRSA with that
        /// same key. The certificate has serial 1 and CN=Test Signer as both subject and issuer,
        /// and it is valid only from one day before to one day after the moment it is made.
        /// </summary>
        static (AsymmetricKeyParameter, X509Certificate) MakeKeyAndCert()
        {
            RsaKeyPairGenerator gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair kp = gen.GenerateKeyPair();
            X509V3CertificateGenerator cg = new X509V3CertificateGenerator();
            X509Name name = new X509Name("CN=Test Signer");
            cg.SetSerialNumber(BigInteger.One);
            cg.SetIssuerDN(name);
            cg.SetSubjectDN(name);
            cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            cg.SetNotAfter(DateTime.UtcNow.AddDays(1));
            cg.SetPublicKey(kp.Public);
            return (kp.Private, cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", kp.Private)));
        }

        [Fact]
        public void LocalHashRequest_SendsDigestOfTheRequestedAlgorithm()
        {
            PdfSigningRequest req = new PdfSigningRequest("test_client", MakePdf());
            req.SetProfileId("profile");
            req.SetLocalHash(true);
            req.SetRequestMode(PdfSigningRequest.XML);
            req.SetSignatureDictionarySize(8192);
            req.SetPdfSignatureMode(PdfSigningRequest.SIGNATURE_MODE_DETACHED);
            req.SetHashAlgorithm(PdfSigningRequest.SHA512);

            // With local hashing on, the XML carries a digest that the client computed with the
            // algorithm set above.
            XmlDocument xml = req.ToXML();

            XmlNode digest = xml.GetElementsByTagName("DigestValue", "http://www.w3.org/2000/09/xmldsig#")[0];
            // SHA-512 yields 512 bits, so the decoded DigestValue must be 64 bytes; a SHA-256
            // digest would give 32 and fail here.
            Assert.Equal(64, Convert.FromBase64String(digest.InnerText).Length);
        }

        [Fact]
        public void LocalSignature_IsEmbeddedAndReadBackByTheParser()
        {
            (AsymmetricKeyParameter key, X509Certificate cert) = MakeKeyAndCert();
            PDFSigner signer = new PDFSigner(MakePdf());
            signer.SetContentSize(16384);
            signer.SetHashAlgorithm("SHA256");
            signer.SetSignatureMode(PDFSigner.SIGNATURE_MODE_DETACHED);
            // The hash is taken after every setting is made, and the same value is later compared
            // with the bytes that the parser reports as signed.
            byte[] hash = signer.GetHash();

            PDFSignature cms = new PDFSignature(hash, key, new[] { cert });
            cms.SetDigestAlgorithm("SHA256");
            cms.SetSignatureType("DETACHED");
            cms.Generate();
            signer.EmbedSignature(cms.GetSignature());

            // Single throws unless exactly one filled signature field is found, so this also
            // checks that embedding added one field and no more.
            FilledSignatureFieldVO field = new PDFParser(signer.GetSignedDocument()).GetFilledSignatureFields().Single();
            Assert.True(field.IsSignatureCoversWholeDocument());
            Assert.Equal("CN=Test Signer", field.GetSigningCertificate().SubjectDN.ToString());
            // GetSignedPdfContent returns the bytes the signature covers; their SHA-256 must
            // reproduce the value from GetHash, which ties the embedded CMS to the prepared
            // document.
            Assert.Equal(hash, SHA256.Create().ComputeHash(field.GetSignedPdfContent()));
            // a digest name spelled with a hyphen is the same algorithm; an unknown one is refused
            Assert.Equal(hash, Com.Dallanix.ADSS.Client.API.Signing.PDF.Util.Util.GetHashAlgorithm("SHA-256").ComputeHash(field.GetSignedPdfContent()));
            Assert.Throws<CryptographicException>(() => Com.Dallanix.ADSS.Client.API.Signing.PDF.Util.Util.GetHashAlgorithm("SHA224"));
            // The parser also accepts a Stream, and reading the same signed bytes that way must
            // find the same single field.
            Assert.Single(new PDFParser(new MemoryStream(signer.GetSignedDocument())).GetFilledSignatureFields());
        }

        [Fact]
        public void EmptyField_AtPresetLocationInPdfCoordinatesIsReadBackThere()
        {
            PDFEmptySignature empty = new PDFEmptySignature(MakePdf());
            empty.SetUsePdfCoordinates(true);
            EmptySignatureFieldVO vo = new EmptySignatureFieldVO();
            vo.SetName("Preset");
            vo.SetPageNo(1);
            vo.SetLocation(PDFEmptySignature.TOP_RIGHT);
            empty.createEmptyFields(new[] { vo });

            EmptySignatureFieldVO field = new PDFParser(empty.GetOutput()).GetEmptySignatureFields().Single();
            // The expected array starts with page 1. Its second value, 415, is the A4 page width
            // of 595 points less 180, and TOP_RIGHT is expected to produce that value on this
            // page.
            Assert.Equal(new float[] { 1, 595 - 180, 0, 180, 90 }, field.GetPosition());
        }

        [Fact]
        public void SecurityStore_IsWrittenAsDssAndReadBack()
        {
            (AsymmetricKeyParameter key, X509Certificate cert) = MakeKeyAndCert();
            // The signature bytes are arbitrary, because only the certificates are checked after
            // the round trip.
            byte[] signature = { 1, 2, 3 };
            SignatureValidationInformation info = new SignatureValidationInformation();
            info.SetCerts(new System.Collections.Generic.List<byte[]> { cert.GetEncoded() });
            info.SetSignature(signature);
            DocumentSecurityStore store = new DocumentSecurityStore();
            store.AddSignaturesValidationInfo(info);

            PDFSigner signer = new PDFSigner(MakePdf());
            signer.EmbedSecurityStore(MakePdf(), store);

            DocumentSecurityStore read = new PDFParser(signer.GetSignedDocument()).GetDocumentSecurityStore();
            // After reading, the certificate must appear twice: in the store's top-level list and
            // inside the per-signature validation info added above.
            Assert.Equal(cert.GetEncoded(), read.GetCerts().Single());
            Assert.Equal(cert.GetEncoded(), read.GetSignaturesValidationInfo().Single().GetCerts().Single());
        }
    }
}
