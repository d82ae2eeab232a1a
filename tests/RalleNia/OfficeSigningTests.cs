/*
 * Builds minimal Word and Excel packages with one signature line, signs that line through
 * OfficeSigningSession with an in-memory RSA key and a hand-built certificate, and checks the
 * result with the Word or Excel verifier. Make writes the package, and Sign runs Start,
 * IntegrateSignatureBytes and IntegrateSignedXML in that order. Change rewrites one part of a
 * signed package, and Verify returns the verifier's result name and the part it blames. Key and
 * Cert are static and shared, so any signature made with the default key matches the certificate.
 */
using System;
using System.IO;
using System.Linq;
using System.IO.Packaging;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using RalleNia;
using Xunit;

namespace Security.Tests.RalleNia
{
    /// <summary>Minimal .docx/.xlsx with one signature line, signed through OfficeSigningSession with a test key.</summary>
    public static class OfficeTestDocs
    {
        /// <summary>
        /// The ID of the signature line written into every package; Sign, Verify and the server
        /// tests all address the line by it.
        /// </summary>
        public const string SetupId = "{6A3E0F4B-1C2D-4E5F-8A9B-0C1D2E3F4A5B}";
        const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        const string Vml = "xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\"";
        /// <summary>
        /// The VML shape of the signature line. Its image reference rId1 must match the
        /// relationship to the image part that Make adds to whichever part holds the shape.
        /// </summary>
        const string SigLine = "<v:shape id=\"s1\" type=\"#_x0000_t75\" alt=\"Signature line\"><v:imagedata r:id=\"rId1\" o:title=\"\"/>"
            + "<o:lock v:ext=\"edit\" rotation=\"t\"/><o:signatureline v:ext=\"edit\" id=\"" + SetupId + "\" provid=\"{00000000-0000-0000-0000-000000000000}\""
            + " o:suggestedsigner=\"Test Signer\" o:suggestedsigner2=\"Tester\" o:suggestedsigneremail=\"signer@example.com\" issignatureline=\"t\"/></v:shape>";
        /// <summary>
        /// Generated once per run. Cert certifies this key's public half, so the two must stay
        /// paired.
        /// </summary>
        public static readonly RSA Key = RSA.Create();
        public static readonly X509Certificate2 Cert = SelfSigned(Key);

        /// <summary>Self-signed certificate of the key, DER written by hand (Mono has no CertificateRequest).</summary>
        static X509Certificate2 SelfSigned(RSA key)
        {
            // Only the public parameters are needed: the modulus and exponent for the key info.
            RSAParameters p = key.ExportParameters(false);
            // A name with a single common-name attribute, "Test Signer", used as both issuer and
            // subject.
            byte[] name = Der(0x30, Der(0x31, Der(0x30, Der(6, new byte[] { 0x55, 4, 3 }), Der(0x0C, Encoding.ASCII.GetBytes("Test Signer")))));
            byte[] alg = Der(0x30, Der(6, new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 1, 1, 11 }), Der(5));
            // The to-be-signed body in X.509 order: version, serial 1, signature algorithm,
            // issuer, validity, subject and public key info. The zero byte before the modulus
            // keeps that integer positive when its high bit is set, and the zero byte that opens
            // each bit string states that no bits are unused.
            byte[] tbs = Der(0x30, Der(0xA0, Der(2, new byte[] { 2 })), Der(2, new byte[] { 1 }), alg, name,
                Der(0x30, Der(0x17, Encoding.ASCII.GetBytes("240101000000Z")), Der(0x17, Encoding.ASCII.GetBytes("491231000000Z"))), name,
                Der(0x30, Der(0x30, Der(6, new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 1, 1, 1 }), Der(5)),
                    Der(3, new byte[1], Der(0x30, Der(2, new byte[1], p.Modulus), Der(2, p.Exponent)))));
            // The certificate is the body, the algorithm and the body's SHA-256 PKCS#1 v1.5
            // signature by the same key, which makes it self-signed.
            return new X509Certificate2(Der(0x30, tbs, alg, Der(3, new byte[1], key.SignData(tbs, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))));
        }

        static byte[] Der(int tag, params byte[][] content)
        {
            // Joins all content arrays, then prefixes the tag and the length.
            byte[] c = content.SelectMany(x => x).ToArray();
            // Uses the short length form below 128, otherwise 0x81 or 0x82 followed by the length
            // bytes; for example, 300 content bytes give 0x82 0x01 0x2C.
            byte[] len = c.Length < 128 ? new[] { (byte)c.Length } : c.Length < 256 ? new byte[] { 0x81, (byte)c.Length } : new byte[] { 0x82, (byte)(c.Length >> 8), (byte)c.Length };
            return new[] { (byte)tag }.Concat(len).Concat(c).ToArray();
        }

        /// <summary>
        /// For Excel this returns the worksheet, not the workbook; the change tests edit this part
        /// and expect the verifier to name it.
        /// </summary>
        public static string MainPart(bool word) { return word ? "/word/document.xml" : "/xl/worksheets/sheet1.xml"; }

        public static byte[] Make(bool word)
        {
            MemoryStream ms = new MemoryStream();
            using (Package p = Package.Open(ms, FileMode.Create))
            {
                p.GetRelationships(); // Mono reads the package rels part it has just created, unless they are loaded first
                // Word keeps the shape in its main document, while Excel's workbook only points to
                // a sheet whose legacy drawing holds the shape.
                string main = word ? "/word/document.xml" : "/xl/workbook.xml";
                PackagePart doc = Part(p, main, word ? "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml" : "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml",
                    word ? "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:r=\"" + R + "\" " + Vml + "><w:body><w:p><w:r><w:pict>" + SigLine + "</w:pict></w:r></w:p></w:body></w:document>"
                         : "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + R + "\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                // A package-level relationship that marks the main part.
                p.CreateRelationship(doc.Uri, TargetMode.Internal, R + "/officeDocument", "rId1");
                PackagePart withImage = doc;
                if (!word)
                {
                    PackagePart sheet = Part(p, MainPart(false), "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml",
                        "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + R + "\"><sheetData/><legacyDrawing r:id=\"rId1\"/></worksheet>");
                    // Chains workbook to sheet to VML drawing, each relationship using the ID rId1
                    // relative to its own source part.
                    doc.CreateRelationship(new Uri("worksheets/sheet1.xml", UriKind.Relative), TargetMode.Internal, R + "/worksheet", "rId1");
                    withImage = Part(p, "/xl/drawings/vmlDrawing1.vml", "application/vnd.openxmlformats-officedocument.vmlDrawing", "<xml " + Vml + " xmlns:r=\"" + R + "\">" + SigLine + "</xml>");
                    sheet.CreateRelationship(new Uri("../drawings/vmlDrawing1.vml", UriKind.Relative), TargetMode.Internal, R + "/vmlDrawing", "rId1");
                }
                // The image part holds plain text bytes, and its relationship ID rId1 matches the
                // shape's image reference.
                Part(p, (word ? "/word" : "/xl") + "/media/image1.emf", "image/x-emf", "blank signature line image");
                // The relative target is media/... from word/document.xml, but from xl/drawings/
                // it climbs one level to reach xl/media.
                withImage.CreateRelationship(new Uri((word ? "" : "../") + "media/image1.emf", UriKind.Relative), TargetMode.Internal, R + "/image", "rId1");
            }
            // ToArray runs after the package is disposed, so the written parts are in the stream.
            return ms.ToArray();
        }

        static PackagePart Part(Package p, string uri, string contentType, string text)
        {
            PackagePart part = p.CreatePart(new Uri(uri, UriKind.Relative), contentType);
            using (Stream s = part.GetStream()) { byte[] b = Encoding.UTF8.GetBytes(text); s.Write(b, 0, b.Length); }
            return part;
        }

        /// <summary>Start, sign the hash as the signing server would (plain RSA), integrate.</summary>
        public static byte[] Sign(byte[] doc, bool word, RSA key = null)
        {
            OfficeSigningSession session = new OfficeSigningSession(doc);
            // Addresses the signature line by SetupId and supplies signer name, reason and region.
            Assert.True(session.SetSigLineSettings(SetupId, "Test Signer", "approved", false, "DE"));
            // Start yields the hash to sign for the chosen format, using SHA-256 and Cert.
            Assert.True(session.Start(word ? OfficeSigningSession.DocumentFormat.DOCUMENT_WORD : OfficeSigningSession.DocumentFormat.DOCUMENT_EXCEL,
                OfficeSigningSession.AscHashingAlgo.ASC_die_SHA256, Cert, out byte[] hash), session.ErrorDescription);
            string xml = null;
            // The hash is signed with the given key or the shared Key. With another key
            // IntegrateSignatureBytes returns false and Sign returns null, as
            // SignatureValueOfAnotherKeyIsRefused expects.
            if (!session.IntegrateSignatureBytes((key ?? Key).SignHash(hash, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1), ref xml))
                return null;
            // The XML returned by the previous step is merged into the package to give the signed
            // document.
            Assert.True(session.IntegrateSignedXML(xml, out byte[] signed));
            return signed;
        }

        public static byte[] Change(byte[] doc, string partUri, Func<string, string> change)
        {
            MemoryStream ms = new MemoryStream();
            // The bytes are copied into an expandable stream so the package can rewrite parts in
            // place.
            ms.Write(doc, 0, doc.Length);
            using (Package p = Package.Open(ms, FileMode.Open, FileAccess.ReadWrite))
            {
                PackagePart part = p.GetPart(new Uri(partUri, UriKind.Relative));
                string text;
                using (StreamReader r = new StreamReader(part.GetStream())) text = r.ReadToEnd();
                // FileMode.Create truncates the part before writing, and the new text is written
                // as UTF-8 without a byte order mark.
                using (Stream s = part.GetStream(FileMode.Create)) { byte[] b = new UTF8Encoding(false).GetBytes(change(text)); s.Write(b, 0, b.Length); }
            }
            // The package is disposed first, so the changes are flushed before ToArray.
            return ms.ToArray();
        }

        /// <summary>Verifier of the part: ProcessDocument, then Verify of the signature line; gives the result name and the part it names.</summary>
        public static string Verify(byte[] doc, bool word, out string badPart)
        {
            string xml = null;
            badPart = null;
            if (word)
            {
                OfficeSigningWORDVerification v = new OfficeSigningWORDVerification();
                OfficeSigningWORDVerification.AscOSDKVerifyError e = 0;
                // ProcessDocument must succeed, and the error enum becomes the failure message if
                // it does not.
                Assert.True(v.ProcessDocument(doc, ref e), e.ToString());
                // Verify's result enum is returned by name. badPart names the failing part and is
                // empty on success, as SignedSignatureLineVerifies checks.
                string result = v.Verify(SetupId, ref xml, ref badPart).ToString();
                // The session is closed once the result has been read.
                v.CloseSession();
                return result;
            }
            // The same steps as above, with the Excel verifier types.
            OfficeSigningExcelVerification x = new OfficeSigningExcelVerification();
            OfficeSigningExcelVerification.AscOSDKVerifyError err = 0;
            Assert.True(x.ProcessDocument(doc, ref err), err.ToString());
            string res = x.Verify(SetupId, ref xml, ref badPart).ToString();
            x.CloseSession();
            return res;
        }
    }

    public class OfficeSigningTests
    {
        [Theory, InlineData(true), InlineData(false)]
        public void SignedSignatureLineVerifies(bool word)
        {
            // Runs for both formats: a freshly made and signed package must verify with no part
            // named.
            byte[] signed = OfficeTestDocs.Sign(OfficeTestDocs.Make(word), word);
            Assert.Equal("SUCCESSFULL_VERIFICATION", OfficeTestDocs.Verify(signed, word, out string part));
            Assert.Equal("", part);
        }

        [Theory, InlineData(true), InlineData(false)]
        public void PartChangedAfterSigningIsNamed(bool word)
        {
            string main = OfficeTestDocs.MainPart(word);
            // Appending an XML comment to the main part after signing changes its bytes without
            // breaking its XML.
            byte[] changed = OfficeTestDocs.Change(OfficeTestDocs.Sign(OfficeTestDocs.Make(word), word), main, t => t + "<!--changed-->");
            Assert.Equal("DOCUMENT_CORRUPTED", OfficeTestDocs.Verify(changed, word, out string part));
            // The verifier names the changed part by its package URI.
            Assert.Equal(main, part);
        }

        [Fact]
        public void ChangedSignatureValueFailsWordVerification()
        {
            // "<SignatureValue>" is 16 characters long, so i lands on the fifth character of the
            // Base64 value. That one character is flipped between A and B, which alters the
            // signature bytes.
            byte[] changed = OfficeTestDocs.Change(OfficeTestDocs.Sign(OfficeTestDocs.Make(true), true), "/_xmlsignatures/sig1.xml",
                t => { int i = t.IndexOf("<SignatureValue>") + 20; return t.Substring(0, i) + (t[i] == 'A' ? 'B' : 'A') + t.Substring(i + 1); });
            Assert.Equal("DOCUMENT_CORRUPTED", OfficeTestDocs.Verify(changed, true, out string part));
            Assert.Equal("/_xmlsignatures/sig1.xml", part);
        }

        [Fact]
        public void SignatureValueOfAnotherKeyIsRefused()
        {
            // A fresh key that does not match Cert, so Sign must return null.
            Assert.Null(OfficeTestDocs.Sign(OfficeTestDocs.Make(true), true, RSA.Create()));
        }

        [Fact]
        public void StartFailsForUnknownSetupId()
        {
            OfficeSigningSession session = new OfficeSigningSession(OfficeTestDocs.Make(false));
            // A setup ID that is not in the package, so Start must fail and report it in
            // ErrorDescription.
            session.SetSigLineSettings("{00000000-1111-2222-3333-444444444444}", "x", "", false, null);
            Assert.False(session.Start(OfficeSigningSession.DocumentFormat.DOCUMENT_EXCEL, OfficeSigningSession.AscHashingAlgo.ASC_die_SHA1, OfficeTestDocs.Cert, out byte[] hash));
            Assert.Contains("not found", session.ErrorDescription);
        }
    }
}
