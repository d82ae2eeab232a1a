// Part of the ADSS server stand-in (see AdssServer.cs): the signing work itself, done with
// BouncyCastle, System.Security.Cryptography.Xml and the iTextSharp port, with the test CA's
// signer key. CMS for files, enveloped XML signatures, PDF signatures (detached CMS in the
// signature dictionary), Office signature lines (through RalleNia's OfficeSigningSession), PKCS#1
// values for data signed on the client side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509.Store;
using BcCert = Org.BouncyCastle.X509.X509Certificate;
using CmsAttribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using ContentInfo = Org.BouncyCastle.Asn1.Cms.ContentInfo;
using SignerInfo = Org.BouncyCastle.Asn1.Cms.SignerInfo;
using SignedData = Org.BouncyCastle.Asn1.Cms.SignedData;
using IssuerAndSerialNumber = Org.BouncyCastle.Asn1.Cms.IssuerAndSerialNumber;
using Time = Org.BouncyCastle.Asn1.Cms.Time;

namespace AdssServer
{
    /// <summary>A PDF whose signature dictionary is reserved and whose byte ranges are hashed,
    /// waiting for the CMS that goes into /Contents.</summary>
    public class PreparedPdf
    {
        public const int ContentsBytes = 8192;
        public PdfSignatureAppearance Appearance;
        public MemoryStream Output;
        public byte[] Digest;

        public byte[] Complete(byte[] cms)
        {
            if (cms.Length > ContentsBytes) throw new InvalidOperationException("Signature does not fit in the signature dictionary");
            byte[] contents = new byte[ContentsBytes];
            Array.Copy(cms, contents, cms.Length);
            PdfDictionary update = new PdfDictionary();
            update.Put(PdfName.Contents, new PdfString(contents).SetHexWriting(true));
            Appearance.Close(update);
            return Output.ToArray();
        }
    }

    public class SigningCrypto
    {
        private readonly TestCa m_ca;
        public SigningCrypto(TestCa ca) { m_ca = ca; }

        /// <summary>Digest algorithm OID for a digest of the given length (SHA-1/256/384/512), or null.</summary>
        public static DerObjectIdentifier DigestOidForLength(int length)
        {
            switch (length)
            {
                case 20: return OiwObjectIdentifiers.IdSha1;
                case 32: return NistObjectIdentifiers.IdSha256;
                case 48: return NistObjectIdentifiers.IdSha384;
                case 64: return NistObjectIdentifiers.IdSha512;
            }
            return null;
        }

        public static byte[] Digest(DerObjectIdentifier oid, byte[] data)
        {
            return DigestUtilities.CalculateDigest(oid.Id, data);
        }

        /// <summary>A CMS SignedData over the document, the content kept inside (FILE, CADES, MIME).</summary>
        public byte[] Cms(byte[] data)
        {
            CmsSignedDataGenerator gen = new CmsSignedDataGenerator();
            gen.AddSigner(m_ca.SignerKey.Private, m_ca.SignerCert, CmsSignedGenerator.DigestSha256);
            gen.AddCertificates(X509StoreFactory.Create("Certificate/Collection",
                new X509CollectionStoreParameters(new[] { m_ca.SignerCert, m_ca.CaCert })));
            return gen.Generate(new CmsProcessableByteArray(data), true).GetEncoded();
        }

        /// <summary>The signed attributes (content type, signing time, message digest) of a detached CMS, DER encoded.</summary>
        public static byte[] SignedAttributes(byte[] digest)
        {
            Asn1EncodableVector v = new Asn1EncodableVector();
            v.Add(new CmsAttribute(CmsAttributes.ContentType, new DerSet(CmsObjectIdentifiers.Data)));
            v.Add(new CmsAttribute(CmsAttributes.SigningTime, new DerSet(new Time(DateTime.UtcNow))));
            v.Add(new CmsAttribute(CmsAttributes.MessageDigest, new DerSet(new DerOctetString(digest))));
            return new DerSet(v).GetEncoded(Asn1Encodable.Der);
        }

        /// <summary>Assembles a detached CMS SignedData from signed attributes and the RSA signature over them.</summary>
        public byte[] AssembleCms(byte[] signedAttributes, byte[] signature, DerObjectIdentifier digestOid, BcCert signer)
        {
            AlgorithmIdentifier digestAlg = new AlgorithmIdentifier(digestOid, DerNull.Instance);
            SignerInfo si = new SignerInfo(
                new SignerIdentifier(new IssuerAndSerialNumber(signer.IssuerDN, signer.SerialNumber)), digestAlg,
                Asn1Set.GetInstance(Asn1Object.FromByteArray(signedAttributes)),
                new AlgorithmIdentifier(PkcsObjectIdentifiers.RsaEncryption, DerNull.Instance), new DerOctetString(signature), null);
            Asn1EncodableVector certs = new Asn1EncodableVector();
            certs.Add(Asn1Object.FromByteArray(signer.GetEncoded()));
            if (!signer.Equals(m_ca.CaCert)) certs.Add(Asn1Object.FromByteArray(m_ca.CaCert.GetEncoded()));
            SignedData sd = new SignedData(new DerSet(digestAlg), new ContentInfo(CmsObjectIdentifiers.Data, null),
                new DerSet(certs), null, new DerSet(si));
            return new ContentInfo(CmsObjectIdentifiers.SignedData, sd).GetEncoded(Asn1Encodable.Der);
        }

        /// <summary>A detached CMS whose messageDigest is the digest given (PDF signing with the hash made elsewhere).</summary>
        public byte[] DetachedCms(byte[] digest)
        {
            DerObjectIdentifier oid = DigestOidForLength(digest.Length);
            if (oid == null) throw new ArgumentException("Digest of " + digest.Length + " bytes matches no known algorithm");
            byte[] attrs = SignedAttributes(digest);
            return AssembleCms(attrs, SignRsa(oid, attrs), oid, m_ca.SignerCert);
        }

        /// <summary>PKCS#1 v1.5 signature of the data hashed with the algorithm.</summary>
        public byte[] SignRsa(DerObjectIdentifier digestOid, byte[] data)
        {
            return RawPkcs1(new DigestInfo(new AlgorithmIdentifier(digestOid, DerNull.Instance), Digest(digestOid, data)).GetDerEncoded());
        }

        private byte[] RawPkcs1(byte[] digestInfo)
        {
            Pkcs1Encoding rsa = new Pkcs1Encoding(new RsaBlindedEngine());
            rsa.Init(true, m_ca.SignerKey.Private);
            return rsa.ProcessBlock(digestInfo, 0, digestInfo.Length);
        }

        /// <summary>
        /// Signs what a client computed itself. A DigestInfo is signed as it is (PKCS#1); a bare digest
        /// gets a detached CMS carrying it as messageDigest (the content of a PDF signature dictionary);
        /// any other data (signed attributes, a SignedInfo) gets its SHA-256 PKCS#1 signature value.
        /// </summary>
        public byte[] SignHash(byte[] data)
        {
            if (DigestOidForLength(data.Length) != null) return DetachedCms(data);
            try
            {
                DigestInfo di = DigestInfo.GetInstance(Asn1Object.FromByteArray(data));
                if (DigestOidForLength(di.GetDigest().Length) != null) return RawPkcs1(data);
            }
            catch (Exception) { }
            return SignRsa(NistObjectIdentifiers.IdSha256, data);
        }

        /// <summary>Enveloped XML signature (RSA-SHA256) over the whole document, with the signer certificate in KeyInfo.</summary>
        public byte[] SignXml(byte[] data)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(new MemoryStream(data));
            SignedXml sx = new SignedXml(doc) { SigningKey = DotNetUtilities.ToRSA((Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters)m_ca.SignerKey.Private) };
            sx.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            Reference reference = new Reference("") { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            sx.AddReference(reference);
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(new X509Certificate2(m_ca.SignerCert.GetEncoded())));
            sx.KeyInfo = keyInfo;
            sx.ComputeSignature();
            doc.DocumentElement.AppendChild(doc.ImportNode(sx.GetXml(), true));
            return Encoding.UTF8.GetBytes(doc.OuterXml);
        }

        /// <summary>
        /// Opens a signature on the PDF (incremental update) and hashes its byte ranges with SHA-256.
        /// The field is the named one when it exists, a new visible one when a page or rectangle is
        /// given, else an invisible one.
        /// </summary>
        public static PreparedPdf PreparePdf(byte[] pdf, IDictionary<string, string> opts, string signerName)
        {
            PdfReader reader = new PdfReader(pdf);
            PreparedPdf p = new PreparedPdf { Output = new MemoryStream() };
            PdfStamper stamper = PdfStamper.CreateSignature(reader, p.Output, '\0', null, true);
            PdfSignatureAppearance sap = stamper.SignatureAppearance;
            string field = Opt(opts, "SIGNING_FIELD");
            string page = Opt(opts, "SIGNING_PAGE");
            if (field != null && reader.AcroFields.GetBlankSignatureNames().Contains(field))
                sap.SetVisibleSignature(field);
            else if (page != null || Opt(opts, "VISIBLE_SIGNATURE_X1_COORDINATE") != null)
            {
                int pageNo = page == null ? 1 : int.Parse(page.Split(',')[0]);
                sap.SetVisibleSignature(new Rectangle(Num(opts, "VISIBLE_SIGNATURE_X1_COORDINATE", 36), Num(opts, "VISIBLE_SIGNATURE_Y1_COORDINATE", 36),
                    Num(opts, "VISIBLE_SIGNATURE_X2_COORDINATE", 236), Num(opts, "VISIBLE_SIGNATURE_Y2_COORDINATE", 96)), pageNo, field);
            }
            PdfSignature dic = new PdfSignature(PdfName.AdobePpklite, PdfName.AdbePkcs7Detached)
            {
                Name = signerName,
                Date = new PdfDate(DateTime.Now),
                Reason = Opt(opts, "SIGNING_REASON") ?? "",
                Location = Opt(opts, "SIGNING_LOCATION") ?? "",
                Contact = Opt(opts, "CONTACT_INFO") ?? ""
            };
            sap.Layer2Text = "Digitally signed by " + signerName + "\nDate: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss zzz")
                + (Opt(opts, "SIGNING_REASON") == null ? "" : "\nReason: " + Opt(opts, "SIGNING_REASON"));
            sap.Reason = Opt(opts, "SIGNING_REASON");
            sap.Location = Opt(opts, "SIGNING_LOCATION");
            sap.CryptoDictionary = dic;
            sap.PreClose(new System.util.NullValueDictionary<PdfName, int> { { PdfName.Contents, PreparedPdf.ContentsBytes * 2 + 2 } });
            MemoryStream range = new MemoryStream();
            Stream rs = sap.RangeStream;
            byte[] buf = new byte[8192];
            int n;
            while ((n = rs.Read(buf, 0, buf.Length)) > 0) range.Write(buf, 0, n); // the port's stream ends with -1
            p.Appearance = sap;
            p.Digest = Digest(NistObjectIdentifiers.IdSha256, range.ToArray());
            return p;
        }

        /// <summary>Server-side PDF signing: prepare, sign the byte-range digest, embed the CMS.</summary>
        public byte[] SignPdf(byte[] pdf, IDictionary<string, string> opts)
        {
            PreparedPdf p = PreparePdf(pdf, opts, SignerName);
            return p.Complete(DetachedCms(p.Digest));
        }

        /// <summary>
        /// Server-side Office signing with the project's own OfficeSigningSession: signs the signature
        /// line named by SIGNING_FIELD (its setup id or suggested signer e-mail), showing HAND_SIGNATURE.
        /// </summary>
        public byte[] SignOffice(byte[] doc, bool word, IDictionary<string, string> opts)
        {
            string line = Opt(opts, "SIGNING_FIELD");
            string setupId = null;
            try { setupId = line == null ? null : Com.Dallanix.ADSS.Client.API.Util.OfficeUtil.GetSetupId(line, doc); }
            catch (Exception) { }
            if (setupId == null) throw new ArgumentException("Signature line '" + line + "' does not exist in document");
            RalleNia.OfficeSigningSession session = new RalleNia.OfficeSigningSession(doc);
            if (!session.SetSigLineSettings(setupId, SignerName, null, false, null)) throw new InvalidOperationException(session.ErrorDescription);
            if (Opt(opts, "HAND_SIGNATURE") != null) session.SetSigningImage(Convert.FromBase64String(opts["HAND_SIGNATURE"]));
            byte[] hash, signed;
            string xml = null;
            if (!session.Start(word ? RalleNia.OfficeSigningSession.DocumentFormat.DOCUMENT_WORD : RalleNia.OfficeSigningSession.DocumentFormat.DOCUMENT_EXCEL,
                    RalleNia.OfficeSigningSession.AscHashingAlgo.ASC_die_SHA256, new X509Certificate2(m_ca.SignerCert.GetEncoded()), out hash)
                || !session.IntegrateSignatureBytes(RawPkcs1(new DigestInfo(new AlgorithmIdentifier(NistObjectIdentifiers.IdSha256, DerNull.Instance), hash).GetDerEncoded()), ref xml)
                || !session.IntegrateSignedXML(xml, out signed))
                throw new InvalidOperationException(session.ErrorDescription);
            return signed;
        }

        private string SignerName { get { return m_ca.SignerCert.SubjectDN.GetValueList(X509Name.CN)[0].ToString(); } }

        /// <summary>Adds an empty signature field (named, on a page, at a rectangle) to the PDF.</summary>
        public static byte[] AddEmptySignatureField(byte[] pdf, IDictionary<string, string> opts)
        {
            PdfReader reader = new PdfReader(pdf);
            MemoryStream os = new MemoryStream();
            PdfStamper stamper = new PdfStamper(reader, os, '\0', true);
            string page = Opt(opts, "SIGNING_PAGE");
            int pageNo = page == null ? 1 : int.Parse(page);
            if (pageNo < 1 || pageNo > reader.NumberOfPages) throw new ArgumentException("Page '" + pageNo + "' does not exist");
            string name = Opt(opts, "SIGNING_FIELD") ?? "Signature" + (reader.AcroFields.Fields.Count + 1);
            if (reader.AcroFields.GetFieldItem(name) != null) throw new ArgumentException("Field '" + name + "' already exists");
            PdfFormField field = PdfFormField.CreateSignature(stamper.Writer);
            field.FieldName = name;
            field.Flags = PdfAnnotation.FLAGS_PRINT;
            field.SetWidget(new Rectangle(Num(opts, "VISIBLE_SIGNATURE_X1_COORDINATE", 36), Num(opts, "VISIBLE_SIGNATURE_Y1_COORDINATE", 36),
                Num(opts, "VISIBLE_SIGNATURE_X2_COORDINATE", 236), Num(opts, "VISIBLE_SIGNATURE_Y2_COORDINATE", 96)), null);
            stamper.AddAnnotation(field, pageNo);
            stamper.Close();
            return os.ToArray();
        }

        private static string Opt(IDictionary<string, string> opts, string key)
        {
            string v;
            return opts != null && opts.TryGetValue(key, out v) && !string.IsNullOrEmpty(v) ? v : null;
        }

        private static float Num(IDictionary<string, string> opts, string key, float fallback)
        {
            string v = Opt(opts, key);
            return v == null ? fallback : float.Parse(v.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
