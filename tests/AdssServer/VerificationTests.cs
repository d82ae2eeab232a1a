/*
 * Sends verification, certificate validation, time-stamp, SCVP, XKMS and decryption requests to
 * the in-process server and checks each answer. Most tests pair an input that the fixture's CA
 * trusts with one that must be rejected. Trusted inputs are made with the CA's signer key and
 * certificate; rejected ones use a self-signed foreign signer created once and shared, or content
 * altered by Flip after signing. Verify and Validate build the request for a given mode and send
 * it to adss/verification, so the DSS, XML and HTTP tests differ mainly in the mode they pass.
 * Where a reply holds several results, tests either index them in reply order or sort them by ID.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Encryption;
using Com.Dallanix.ADSS.Client.API.SCVP;
using Com.Dallanix.ADSS.Client.API.TSP;
using Com.Dallanix.ADSS.Client.API.Verification;
using Com.Dallanix.ADSS.Client.API.XKMS;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Xunit;
using SysCert = System.Security.Cryptography.X509Certificates.X509Certificate;

namespace AdssServer.Tests
{
    public class VerificationTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture m_fx;
        /// <summary>
        /// This is the CA owned by the server that the fixture started, and it is used both to make
        /// trusted inputs and to compare results.
        /// </summary>
        private TestCa Ca { get { return m_fx.Server.Ca; } }

        public VerificationTests(ServerFixture fx) { m_fx = fx; }

        // ---- inputs made here: a CA-less signer, CMS, PDF ----

        private static readonly Lazy<Tuple<AsymmetricCipherKeyPair, X509Certificate>> s_foreign = new Lazy<Tuple<AsymmetricCipherKeyPair, X509Certificate>>(MakeForeign);
        /// <summary>
        /// The Lazy builds the pair on first use and then hands the same key and certificate to
        /// every test of the class.
        /// </summary>
        private static Tuple<AsymmetricCipherKeyPair, X509Certificate> Foreign() { return s_foreign.Value; }

        /// <summary>A self-signed signer that the stand-in's CA never issued.</summary>
        private static Tuple<AsymmetricCipherKeyPair, X509Certificate> MakeForeign()
        {
            // The certificate uses serial 1, has the same name as issuer and subject, and is
            // signed with its own key, so it chains to nothing but itself.
            Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair key = keys.GenerateKeyPair();
            X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.One);
            gen.SetIssuerDN(new X509Name("CN=Foreign"));
            gen.SetSubjectDN(new X509Name("CN=Foreign"));
            gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(DateTime.UtcNow.AddDays(1));
            gen.SetPublicKey(key.Public);
            return Tuple.Create(key, gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private)));
        }

        private static byte[] Cms(AsymmetricKeyParameter key, X509Certificate cert, byte[] data, bool encapsulate = true)
        {
            CmsSignedDataGenerator gen = new CmsSignedDataGenerator();
            // The signer's certificate also goes into the CMS certificate set, so a verifier can
            // find the signer from the CMS alone.
            gen.AddSigner(key, cert, CmsSignedGenerator.DigestSha256);
            gen.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { cert })));
            // With encapsulate false the content is left out, giving a detached signature whose
            // content has to be described some other way, such as by the content hash below.
            return gen.Generate(new CmsProcessableByteArray(data), encapsulate).GetEncoded();
        }

        private static void Flip(byte[] data, string inside)
        {
            // This code page maps each byte to one character, so a string index is also the byte
            // offset in data.
            string latin = Encoding.GetEncoding(28591).GetString(data);
            // Flips the low bit of the byte after the match's first character, so "contract text"
            // becomes "cnntract text" and "/Producer" becomes "/Qroducer". If inside is absent,
            // IndexOf gives -1 and the first byte is flipped instead.
            data[latin.IndexOf(inside) + 1] ^= 1;
        }

        private VerificationResponse Verify(int mode, params SignatureInfo[] infos)
        {
            // The transaction ID is "tx-" plus the mode number, so all requests sent in one mode
            // share an ID.
            SignatureVerificationRequest r = new SignatureVerificationRequest("tester", "tx-" + mode);
            r.SetRequestMode(mode);
            r.AddRespondWithItem(VerificationRequest.RESPOND_WITH_SUBJECT);
            // With no infos the request carries nothing to verify, and
            // DssFailureKeepsTheServerMessage relies on that.
            foreach (SignatureInfo i in infos) r.AddSignatureInfo(i);
            return (VerificationResponse)r.Send(m_fx.Url("adss/verification"));
        }

        /// <summary>
        /// Indexes the results in the order the reply lists them; tests that do not rely on that
        /// order sort by GetSignatureId instead.
        /// </summary>
        private static VerifyInfo Info(VerificationResponse r, int i) { return (VerifyInfo)r.GetVerifyInfo()[i]; }

        // ---- signature verification, one mode each ----

        [Fact]
        public void DssVerifiesCmsAndRejectsTamperedContent()
        {
            byte[] cms = Cms(Ca.SignerKey.Private, Ca.SignerCert, Encoding.ASCII.GetBytes("contract text"));
            VerificationResponse good = Verify(VerificationRequest.DSS, new SignatureInfo("s1", cms, SignatureInfo.SIGNED_DOCUMENT_TYPE_PKCS7));
            Assert.True(good.IsSuccessful(), good.GetErrorMessage());
            Assert.Equal("TRUSTED", good.GetOverallAssertionStatus());
            Assert.Equal("Valid", Info(good, 0).GetSignatureStatus());
            Assert.Equal(Ca.SignerCert.SubjectDN.ToString(), Info(good, 0).GetSignerDN());

            // The first match lies in the encapsulated content, so the signature no longer fits it
            // while the CMS still parses.
            Flip(cms, "contract text");
            VerificationResponse bad = Verify(VerificationRequest.DSS, new SignatureInfo("s1", cms, SignatureInfo.SIGNED_DOCUMENT_TYPE_PKCS7));
            Assert.Equal("NOT_TRUSTED", bad.GetOverallAssertionStatus());
            Assert.Equal("Invalid", Info(bad, 0).GetSignatureStatus());

            // two detached signatures in one request, each checked against its content hash
            byte[] first = Encoding.ASCII.GetBytes("first"), second = Encoding.ASCII.GetBytes("second");
            SignatureInfo s1 = new SignatureInfo("s1", Cms(Ca.SignerKey.Private, Ca.SignerCert, first, false), SignatureInfo.SIGNED_DOCUMENT_TYPE_PKCS7);
            // The algorithm is named by its XML Encryption SHA-256 identifier, which matches the
            // SHA256 digest computed here.
            s1.SetContentHash(DigestUtilities.CalculateDigest("SHA256", first), "http://www.w3.org/2001/04/xmlenc#sha256");
            SignatureInfo s2 = new SignatureInfo("s2", Cms(Ca.SignerKey.Private, Ca.SignerCert, second, false), SignatureInfo.SIGNED_DOCUMENT_TYPE_PKCS7);
            // s2 signs "second" but is given the hash of "first", so only s1 can match; sorting by
            // ID then gives Valid for s1 and Invalid for s2.
            s2.SetContentHash(DigestUtilities.CalculateDigest("SHA256", first), "http://www.w3.org/2001/04/xmlenc#sha256");
            VerificationResponse two = Verify(VerificationRequest.DSS, s1, s2);
            Assert.True(two.IsSuccessful(), two.GetErrorMessage());
            Assert.Equal(new[] { "Valid", "Invalid" }, two.GetVerifyInfo().Cast<VerifyInfo>().OrderBy(i => i.GetSignatureId()).Select(i => i.GetSignatureStatus()));
        }

        [Fact]
        public void DssFailureKeepsTheServerMessage()
        {
            // a DSS ResultMessage without a numeric code at 7..11 must not turn into a parse error
            VerificationResponse r = Verify(VerificationRequest.DSS);
            Assert.False(r.IsSuccessful());
            Assert.Contains("no signature", r.GetErrorMessage());
            // The expected error code is -1 when the server's message carries no numeric code.
            Assert.Equal(-1, r.GetErrorCode());
        }

        [Fact]
        public void DssCurrentTimeValidationIsTypedAsSchemaString()
        {
            foreach (VerificationRequest r in new VerificationRequest[] { new CertificateValidationRequest("tester", "cv-now"), new SignatureVerificationRequest("tester", "sv-now") })
            {
                r.SetRequestMode(VerificationRequest.DSS);
                r.SetValidationAtCurrentTime(true);
                // The request is only turned into XML and is not sent.
                XmlElement current = (XmlElement)r.ToXML().GetElementsByTagName("CurrentTime")[0];
                string type = current.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");
                // The xsi:type value has the form prefix:name, so for a value such as xs:string
                // the prefix xs must be declared for the XML Schema namespace at the CurrentTime
                // element.
                Assert.Equal("http://www.w3.org/2001/XMLSchema", current.GetNamespaceOfPrefix(type.Split(':')[0]));
            }
        }

        [Fact]
        public void XmlModeVerifiesXmlSignatureAndRejectsForeignSigner()
        {
            // The XML is signed with the fixture CA's material, so its signature is expected to be
            // Valid.
            byte[] signedXml = new SigningCrypto(Ca).SignXml(Encoding.UTF8.GetBytes("<order><item>1</item></order>"));
            Tuple<AsymmetricCipherKeyPair, X509Certificate> foreign = Foreign();
            byte[] foreignCms = Cms(foreign.Item1.Private, foreign.Item2, Encoding.ASCII.GetBytes("x"));
            // XML mode carries an XML and a PKCS#7 signature in one request, and a single failure
            // makes the overall status NOT_TRUSTED even though the other signature is Valid.
            VerificationResponse r = Verify(VerificationRequest.XML,
                new SignatureInfo("x1", signedXml, SignatureInfo.SIGNED_DOCUMENT_TYPE_XML),
                new SignatureInfo("c2", foreignCms, SignatureInfo.SIGNED_DOCUMENT_TYPE_PKCS7));
            Assert.True(r.IsSuccessful(), r.GetErrorMessage());
            Assert.Equal("NOT_TRUSTED", r.GetOverallAssertionStatus());
            Assert.Equal("Valid", Info(r, 0).GetSignatureStatus());
            Assert.Equal("Invalid", Info(r, 1).GetSignatureStatus());
            // The foreign signer's failure reason must mention the trusted CA it lacks.
            Assert.Contains("trusted CA", Info(r, 1).GetFailureReason());

            // text outside ASCII reaches the server over HTTP as it was signed
            byte[] accented = new SigningCrypto(Ca).SignXml(Encoding.UTF8.GetBytes("<order><item>Crème brûlée</item></order>"));
            // The accented text is UTF-8 before signing, so any change to its bytes on the way
            // would turn the result Invalid.
            Assert.Equal("Valid", Info(Verify(VerificationRequest.HTTP, new SignatureInfo("x3", accented, SignatureInfo.SIGNED_DOCUMENT_TYPE_XML)), 0).GetSignatureStatus());
        }

        [Fact]
        public void HttpModeVerifiesPdfAndRejectsChangedPdf()
        {
            MemoryStream ms = new MemoryStream();
            Document doc = new Document();
            PdfWriter.GetInstance(doc, ms);
            doc.Open();
            doc.Add(new Paragraph("Invoice 42"));
            doc.Close();
            byte[] pdf = new SigningCrypto(Ca).SignPdf(ms.ToArray(), new System.Collections.Generic.Dictionary<string, string>());
            // changed is a copy, which keeps pdf intact for p1.
            byte[] changed = (byte[])pdf.Clone();
            Flip(changed, "/Producer");

            // three in a row: each reply must give its connection back
            for (int n = 0; n < 3; n++)
            {
                VerificationResponse r = Verify(VerificationRequest.HTTP,
                    new SignatureInfo("p1", pdf, SignatureInfo.SIGNED_DOCUMENT_TYPE_PDF), new SignatureInfo("p2", changed, SignatureInfo.SIGNED_DOCUMENT_TYPE_PDF));
                Assert.True(r.IsSuccessful(), r.GetErrorMessage());
                Assert.Equal("NOT_TRUSTED", r.GetOverallAssertionStatus());
                // Sorting by ID puts p1 before p2 whatever order the reply uses.
                VerifyInfo[] infos = r.GetVerifyInfo().Cast<VerifyInfo>().OrderBy(i => i.GetSignatureId()).ToArray();
                Assert.Equal("Valid", infos[0].GetSignatureStatus());
                Assert.Equal(Ca.SignerCert.SubjectDN.ToString(), infos[0].GetSignerDN());
                Assert.Equal("Invalid", infos[1].GetSignatureStatus());
            }
        }

        // ---- certificate validation ----

        private VerificationResponse Validate(int mode, bool report, params SysCert[] certs)
        {
            CertificateValidationRequest r = new CertificateValidationRequest("tester", "cv-" + mode);
            r.SetRequestMode(mode);
            // Only the first flag asks for the verification report; the others are false and null
            // is passed for the last argument.
            if (report) r.SetReturnVerificationReport(true, false, false, false, null);
            // Both CRLs and OCSP responses are requested, and
            // DssCertificateValidationAnswersCrlAndOcsp reads both back.
            r.AddRespondWithItem(VerificationRequest.RESPOND_WITH_X509_CRL);
            r.AddRespondWithItem(VerificationRequest.RESPOND_WITH_OCSP);
            // The IDs run c0, c1 and so on, so sorting by ID keeps the input order for up to ten
            // certificates, since c10 would sort before c2.
            for (int i = 0; i < certs.Length; i++) r.AddCertificateInfo(new CertificateInfo("c" + i, CertificateInfo.CERTIFICATE_TYPE_X509, certs[i].GetRawCertData()));
            return (VerificationResponse)r.Send(m_fx.Url("adss/verification"));
        }

        [Fact]
        public void DssCertificateValidationAnswersCrlAndOcsp()
        {
            VerificationResponse good = Validate(VerificationRequest.DSS, true, new SysCert(Ca.SignerCert.GetEncoded()));
            Assert.True(good.IsSuccessful(), good.GetErrorMessage());
            Assert.Equal("TRUSTED", good.GetOverallAssertionStatus());
            ResponseItem[] items = Info(good, 0).GetResponseItems().Cast<ResponseItem>().ToArray();
            // Each item is found by its ID, and Single throws if that item is missing or repeated.
            byte[] crl = (byte[])items.Single(i => i.GetResponseItemId() == "X509CRL").GetResponseItemValueAsCrlsOrOcspResponses()[0];
            // The CRL must be issued by the fixture's CA.
            Assert.Equal(Ca.CaCert.SubjectDN, new X509CrlParser().ReadCrl(crl).IssuerDN);
            byte[] ocsp = (byte[])items.Single(i => i.GetResponseItemId() == "OCSP").GetResponseItemValueAsCrlsOrOcspResponses()[0];
            // In OCSP, response status 0 means successful.
            Assert.Equal(0, new Org.BouncyCastle.Ocsp.OcspResp(ocsp).Status);

            VerificationResponse bad = Validate(VerificationRequest.DSS, true, new SysCert(Foreign().Item2.GetEncoded()));
            Assert.Equal("NOT_TRUSTED", bad.GetOverallAssertionStatus());
        }

        [Fact]
        public void XmlAndHttpCertificateValidationSeparateTrustedFromForeign()
        {
            SysCert ours = new SysCert(Ca.SignerCert.GetEncoded()), foreign = new SysCert(Foreign().Item2.GetEncoded());
            foreach (int mode in new[] { VerificationRequest.XML, VerificationRequest.HTTP })
            {
                VerificationResponse r = Validate(mode, false, ours, foreign);
                Assert.True(r.IsSuccessful(), r.GetErrorMessage());
                Assert.Equal("NOT_TRUSTED", r.GetOverallAssertionStatus());
                VerifyInfo[] infos = r.GetVerifyInfo().Cast<VerifyInfo>().OrderBy(i => i.GetSignatureId()).ToArray();
                // Since ours is c0 and foreign is c1, the sorted results must read Valid then
                // Invalid in both XML and HTTP modes.
                Assert.Equal(new[] { "Valid", "Invalid" }, infos.Select(i => i.GetSignatureStatus()));
            }
        }

        // ---- TSP ----

        [Fact]
        public void TspGrantsWithPolicyAndNonceAndRejectsBadImprint()
        {
            TspRequest r = new TspRequest(Encoding.ASCII.GetBytes("to be stamped"));
            r.SetNonce(4242);
            r.SetPolicyId("1.2.3.4.5");
            r.SetRequestCertificate(true);
            r.SetVerifyResponse(true);
            TspResponse good = (TspResponse)r.Send(m_fx.Url("adss/tsp"));
            Assert.True(good.IsSuccessful(), good.GetErrorMessage());
            Assert.Equal(4242, good.GetNonce());
            Assert.Equal("1.2.3.4.5", good.GetTimestampToken().TimeStampInfo.Policy);
            // The token's imprint must equal the SHA-256 digest of the data, so the client hashed
            // the data before sending it.
            Assert.Equal(DigestUtilities.CalculateDigest("SHA256", Encoding.ASCII.GetBytes("to be stamped")), good.GetTimestampToken().TimeStampInfo.GetMessageImprintDigest());

            TspRequest badRequest = new TspRequest(new byte[5]);
            // With imprint computation off the five-byte value is not hashed first, and the server
            // is expected to reject the request.
            badRequest.SetComputeMessageImprint(false);
            TspResponse bad = (TspResponse)badRequest.Send(m_fx.Url("adss/tsp"));
            Assert.Equal(TspResponse.REJECTION, bad.GetPkiStatus());
        }

        // ---- SCVP ----

        [Fact]
        public void ScvpValidatesEachCertificateAndEchoesNonce()
        {
            // The string is the validation policy OID that is sent with the request.
            ScvpRequest r = new ScvpRequest(new SysCert(Ca.SignerCert.GetEncoded()), "1.3.6.1.5.5.7.19.1");
            r.AddCertToValidate(new SysCert(Foreign().Item2.GetEncoded()));
            byte[] nonce = { 1, 2, 3, 4, 5, 6, 7, 8 };
            r.SetNonce(nonce);
            r.AddCertChecks(Com.Dallanix.ADSS.Client.API.SCVP.ASN1.Constants.id_stc_build_status_checked_pkc_path);
            r.AddWantBack(ScvpRequest.BEST_CERT_PATH);
            ScvpResponse rsp = (ScvpResponse)r.Send(m_fx.Url("adss/scvp"));
            // GetException is appended so that a client-side exception appears in the failure
            // output.
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage() + rsp.GetException());
            Assert.Equal(nonce, rsp.GetNonce());
            // Replies are compared in request order: SUCCESS for the CA's signer and
            // CERT_PATH_NOT_VALID for the foreign certificate.
            Assert.Equal(new[] { CertReply.SUCCESS, CertReply.CERT_PATH_NOT_VALID }, rsp.GetReplyObjects().Select(c => c.GetReplyStatus()));
        }

        // ---- XKMS ----

        private ValidateRequest Xkms(X509Certificate cert)
        {
            // The request asks for the X.509 chain in the result, and the key info is the
            // certificate's DER encoding.
            ValidateRequest r = new ValidateRequest(ValidateRequest.RESPONDWITH_X509CHAIN);
            r.SetKeyInfo(cert.GetEncoded());
            return r;
        }

        [Fact]
        public void XkmsValidateGivesValidOrInvalidReasons()
        {
            ValidateResult ok = (ValidateResult)Xkms(Ca.SignerCert).Send(m_fx.Url("adss/xkms"));
            Assert.True(ok.IsSuccessful(), ok.GetErrorMessage());
            // A trusted certificate must yield four valid reasons, and the foreign one must list
            // IssuerTrust among its invalid reasons.
            Assert.Equal(4, ok.GetValidReason().Count);
            ValidateResult r = (ValidateResult)Xkms(Foreign().Item2).Send(m_fx.Url("adss/xkms"));
            Assert.True(r.IsSuccessful(), r.GetErrorMessage());
            Assert.Contains("http://www.w3.org/2002/03/xkms#IssuerTrust", r.GetInvalidReason().Cast<string>());
        }

        [Fact]
        public void XkmsCompoundValidatesEachRequest()
        {
            // The compound request holds the two validate requests in order, and the results
            // follow that order: index 0 for the CA's signer and index 1 for the foreign
            // certificate.
            CompoundRequest r = new CompoundRequest(new ArrayList { Xkms(Ca.SignerCert), Xkms(Foreign().Item2) });
            CompoundResult rsp = (CompoundResult)r.Send(m_fx.Url("adss/xkms"));
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            Assert.Equal(4, rsp.GetResults()[0].GetValidReason().Count);
            // The chain returned for the CA's signer must hold two certificates.
            Assert.Equal(2, rsp.GetResults()[0].GetCertificateChain().Count);
            Assert.NotEmpty(rsp.GetResults()[1].GetInvalidReason());
        }

        // ---- decryption ----

        private static byte[] Envelope(X509Certificate recipient, byte[] data)
        {
            CmsEnvelopedDataGenerator gen = new CmsEnvelopedDataGenerator();
            gen.AddKeyTransRecipient(recipient);
            // The content is encrypted with AES-256-CBC under a key wrapped for the recipient
            // certificate's public key.
            return gen.Generate(new CmsProcessableByteArray(data), CmsEnvelopedDataGenerator.Aes256Cbc).GetEncoded();
        }

        [Fact]
        public void DecryptsCmsForItsKeyAndRefusesOthers()
        {
            // The envelope for the CA's signer is expected to decrypt back to "secret", while the
            // one for the foreign certificate must give FAILURE.
            DecryptionResponse good = (DecryptionResponse)new DecryptionRequest("tester", Envelope(Ca.SignerCert, Encoding.ASCII.GetBytes("secret")), DecryptionRequest.MIME_TYPE_FILE).Send(m_fx.Url("adss/decryption"));
            Assert.Equal("SUCCESS", good.GetStatus());
            Assert.Equal("secret", Encoding.ASCII.GetString(good.GetDocument()));

            DecryptionResponse bad = (DecryptionResponse)new DecryptionRequest("tester", Envelope(Foreign().Item2, Encoding.ASCII.GetBytes("secret")), DecryptionRequest.MIME_TYPE_FILE).Send(m_fx.Url("adss/decryption"));
            Assert.Equal("FAILURE", bad.GetStatus());
        }

        [Fact]
        public void DecryptsXmlEncryption()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<order><card>4111</card></order>");
            EncryptedXml exml = new EncryptedXml(doc);
            // The RSA public key of the CA's signer certificate wraps the session key, and
            // "server" is the key name written into the encrypted data.
            RSA rsa = DotNetUtilities.ToRSA((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)Ca.SignerCert.GetPublicKey());
            exml.AddKeyNameMapping("server", rsa);
            EncryptedData data = exml.Encrypt((XmlElement)doc.DocumentElement.FirstChild, "server");
            // With content set to false, the whole card element is replaced by the EncryptedData
            // rather than only its text.
            EncryptedXml.ReplaceElement((XmlElement)doc.DocumentElement.FirstChild, data, false);

            DecryptionResponse r = (DecryptionResponse)new DecryptionRequest("tester", doc).Send(m_fx.Url("adss/decryption"));
            Assert.Equal("SUCCESS", r.GetStatus());
            // After decryption the card element is again the root's only child, so the root's
            // inner text is "4111".
            Assert.Equal("4111", r.GetXmlDocument().DocumentElement.InnerText);
        }
    }
}
