// Part of the ADSS server stand-in (see AdssServer.cs): the certification family. The XML
// CertificateRequest (SOAP) is answered here; CMC (Cmc.cs), RA registration (Ra.cs) and SCEP
// (Scep.cs) share this service's key store, so a certificate issued on one path can be renewed,
// revoked or fetched on another. The test CA really issues, and revoking adds to its CRL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using X509Name = Org.BouncyCastle.Asn1.X509.X509Name;
using GeneralName = Org.BouncyCastle.Asn1.X509.GeneralName;
using GeneralNames = Org.BouncyCastle.Asn1.X509.GeneralNames;

namespace AdssServer
{
    public partial class AdssServer
    {
        partial void RegisterCertification()
        {
            CertificationService c = new CertificationService(Ca);
            Handle(c.Serve);
            Handle(new CmcService(c).Serve);
            Handle(new RaService(c).Serve);
            Handle(new ScepService(c).Serve);
        }
    }

    /// <summary>A certificate the stand-in keeps under an alias, with its key when the server made it.</summary>
    public class KeyRecord
    {
        public string Alias, UserId, Password;
        public AsymmetricCipherKeyPair Key;
        public X509Certificate Cert;
        public byte[] Pkcs10;
        /// <summary>An unauthorised certificate is kept but not renewed, re-keyed or handed out with its key.</summary>
        public bool Authorized = true;
    }

    public class CertificationService
    {
        public const string Ns = "http://www.dallanix.com/products/adss/protocol/certification/xml";
        public readonly TestCa Ca;
        public readonly Dictionary<string, KeyRecord> Keys = new Dictionary<string, KeyRecord>();
        public readonly Dictionary<BigInteger, X509Certificate> Issued = new Dictionary<BigInteger, X509Certificate>();

        public CertificationService(TestCa ca) { Ca = ca; }

        // ---- shared by the certification, CMC, RA and SCEP paths ----

        public X509Certificate Issue(X509Name subject, AsymmetricKeyParameter publicKey, GeneralNames altNames = null)
        {
            X509Certificate cert = Ca.Issue(subject, publicKey, false, null, altNames);
            lock (Issued) Issued[cert.SerialNumber] = cert;
            return cert;
        }

        private static readonly Dictionary<string, int> s_altNameTags = new Dictionary<string, int> { { "rfc822Name", GeneralName.Rfc822Name },
            { "dNSName", GeneralName.DnsName }, { "iPAddress", GeneralName.IPAddress }, { "uniformResourceIdentifier", GeneralName.UniformResourceIdentifier } };

        /// <summary>The request's AlternativeName elements (an otherName as a UPN), or null when it has none.</summary>
        public static GeneralNames AltNames(XmlElement req)
        {
            GeneralName[] names = All(req, "AlternativeName").Select(e => e.GetAttribute("type") == "otherName"
                ? new GeneralName(GeneralName.OtherName, new DerSequence(new DerObjectIdentifier("1.3.6.1.4.1.311.20.2.3"), new DerTaggedObject(0, new DerUtf8String(e.InnerText))))
                : new GeneralName(s_altNameTags[e.GetAttribute("type")], e.InnerText)).ToArray();
            return names.Length == 0 ? null : new GeneralNames(names);
        }

        public void Revoke(X509Certificate cert) { lock (Ca.Revoked) Ca.Revoked[cert.SerialNumber] = DateTime.UtcNow; }

        /// <summary>The subject and key of a PKCS#10 whose signature holds.</summary>
        public static Pkcs10CertificationRequest ReadCsr(byte[] der)
        {
            Pkcs10CertificationRequest csr = new Pkcs10CertificationRequest(der);
            if (!csr.Verify()) throw new InvalidDataException("PKCS#10 signature is not valid");
            return csr;
        }

        public KeyRecord Find(string alias, X509Certificate cert)
        {
            KeyRecord r;
            if (alias != null && Keys.TryGetValue(alias, out r)) return r;
            return cert == null ? null : Keys.Values.FirstOrDefault(k => k.Cert.Equals(cert));
        }

        /// <summary>A certs-only PKCS#7 (DER) of the certificate and the CA.</summary>
        public byte[] Pkcs7(X509Certificate cert)
        {
            Asn1EncodableVector certs = new Asn1EncodableVector();
            certs.Add(Asn1Object.FromByteArray(cert.GetEncoded()));
            certs.Add(Asn1Object.FromByteArray(Ca.CaCert.GetEncoded()));
            return new ContentInfo(CmsObjectIdentifiers.SignedData, new SignedData(new DerSet(), new ContentInfo(CmsObjectIdentifiers.Data, null),
                new DerSet(certs), null, new DerSet())).GetEncoded(Asn1Encodable.Der);
        }

        public static string Pem(X509Certificate cert)
        {
            return "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(cert.GetEncoded(), Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n";
        }

        public static string NewPassword() { return Guid.NewGuid().ToString("N").Substring(0, 12); }

        public static X509Name Name(IList oids, IList values) { return new X509Name(oids, values); }

        // ---- XML CertificateRequest ----

        public bool Serve(Exchange ex)
        {
            XmlElement req = ex.SoapPayload;
            if (req == null || req.LocalName != "CertificateRequest" || req.NamespaceURI != Ns) return false;
            string profile = req.GetAttribute("ProfileID"), type = Text(req, "RequestType") ?? "";
            string head = "<CertificateResponse xmlns=\"" + Ns + "\" ProfileID=\"" + Esc(profile) + "\" RequestID=\"" + Esc(req.GetAttribute("RequestID")) + "\" ResponseStatus=\"";
            string body;
            try { lock (this) body = "SUCCESS\">" + Answer(req, type.ToUpperInvariant(), profile); }
            catch (InvalidDataException e) { body = "FAILED\"><Message>" + Esc(e.Message) + "</Message><ErrorCode>" + (e.Data["code"] ?? 400) + "</ErrorCode>"; }
            ex.ReplySoap(head + body + "</CertificateResponse>");
            return true;
        }

        private string Answer(XmlElement req, string type, string profile)
        {
            Dictionary<string, string> info = new Dictionary<string, string>();
            foreach (XmlElement e in All(req, "CertificateInfoElement"))
            {
                XmlElement value = All(e, "CertificateElement").First().ChildNodes.OfType<XmlElement>().FirstOrDefault();
                info[Text(e, "ElementID")] = value == null ? "" : value.InnerText.Trim();
            }
            string alias = Get(info, "ALIAS"), password = Get(info, "PASSWORD");
            X509Certificate given = info.ContainsKey("CERTIFICATE") ? new X509CertificateParser().ReadCertificate(Convert.FromBase64String(info["CERTIFICATE"])) : null;
            List<string> respondWith = All(req, "ResponseItemID").Select(e => e.InnerText.Trim()).ToList();
            if (type == "GET_PROFILE_INFO") return ProfileInfo(profile);

            KeyRecord rec = Find(alias, given);
            if (type == "CREATE" || type == "IMPORT")
            {
                if (alias == null) throw Fail("Certificate alias is required");
                if (Keys.ContainsKey(alias)) throw Fail("Certificate alias already exists: " + alias);
                rec = new KeyRecord { Alias = alias, UserId = Get(info, "USER_ID"), Password = password };
                if (type == "CREATE") Create(rec, req, info);
                else Import(rec, info, given);
                Keys[alias] = rec;
            }
            else
            {
                if (rec == null) throw Fail("Unknown certificate: " + (alias ?? "(no alias)"), 404);
                if (!rec.Authorized && new[] { "RENEW", "REKEY", "CHANGE_PASSWORD", "RECOVER_KEY" }.Contains(type)) throw Fail("Certificate is not authorised: " + rec.Alias, 403);
                switch (type)
                {
                    case "RENEW": rec.Cert = Issue(rec.Cert.SubjectDN, rec.Cert.GetPublicKey()); break;
                    case "REKEY": Rekey(rec, info); break;
                    case "REVOKE": Revoke(rec.Cert); break;
                    case "DELETE": Keys.Remove(rec.Alias); break;
                    case "AUTHORIZE": rec.Authorized = true; break;
                    case "UNAUTHORIZE": rec.Authorized = false; break;
                    case "CHANGE_PASSWORD":
                    case "RECOVER_KEY":
                        if (rec.Key == null) throw Fail("The key of " + rec.Alias + " is not held by the server");
                        if (rec.Password != password) throw Fail("Wrong PKCS#12 password", 401);
                        if (type == "CHANGE_PASSWORD") rec.Password = Get(info, "NEW_PASSWORD");
                        break;
                    default: throw Fail("Unsupported request type: " + type);
                }
            }
            if (respondWith.Count == 0 && type != "REVOKE" && type != "DELETE")
            {
                respondWith.Add("CERTIFICATE");
                if (rec.Key != null) respondWith.AddRange(new[] { "PKCS_12", "PASSWORD" });
            }
            StringBuilder sb = new StringBuilder("<ResponseItems>");
            foreach (string item in respondWith) sb.Append(Item(rec, item));
            return sb.Append("</ResponseItems>").ToString();
        }

        private void Create(KeyRecord rec, XmlElement req, Dictionary<string, string> info)
        {
            X509Name subject = SubjectDn(req);
            AsymmetricKeyParameter publicKey;
            if (info.ContainsKey("PKCS_10"))
            {
                rec.Pkcs10 = Convert.FromBase64String(info["PKCS_10"]);
                Pkcs10CertificationRequest csr = ReadCsr(rec.Pkcs10);
                publicKey = csr.GetPublicKey();
                subject = subject ?? csr.GetCertificationRequestInfo().Subject;
            }
            else
            {
                rec.Key = Ca.NewKeyPair();
                rec.Password = rec.Password ?? NewPassword();
                publicKey = rec.Key.Public;
            }
            if (subject == null) throw Fail("Subject DN is required");
            rec.Cert = Issue(subject, publicKey, AltNames(req));
        }

        private void Rekey(KeyRecord rec, Dictionary<string, string> info)
        {
            if (info.ContainsKey("PKCS_10"))
            {
                rec.Pkcs10 = Convert.FromBase64String(info["PKCS_10"]);
                rec.Cert = Issue(rec.Cert.SubjectDN, ReadCsr(rec.Pkcs10).GetPublicKey());
                rec.Key = null;
                return;
            }
            rec.Key = Ca.NewKeyPair();
            rec.Password = rec.Password ?? NewPassword();
            rec.Cert = Issue(rec.Cert.SubjectDN, rec.Key.Public);
        }

        private void Import(KeyRecord rec, Dictionary<string, string> info, X509Certificate given)
        {
            if (info.ContainsKey("PKCS_12"))
            {
                Pkcs12Store p12 = new Pkcs12StoreBuilder().Build();
                p12.Load(new MemoryStream(Convert.FromBase64String(info["PKCS_12"])), (rec.Password ?? "").ToCharArray());
                string a = p12.Aliases.Cast<string>().First(p12.IsKeyEntry);
                rec.Key = new AsymmetricCipherKeyPair(p12.GetCertificate(a).Certificate.GetPublicKey(), p12.GetKey(a).Key);
                rec.Cert = p12.GetCertificate(a).Certificate;
            }
            else if (info.ContainsKey("PKCS_7"))
                rec.Cert = new X509CertificateParser().ReadCertificates(Convert.FromBase64String(info["PKCS_7"])).Cast<X509Certificate>().First();
            else rec.Cert = given;
            if (rec.Cert == null) throw Fail("Nothing to import");
        }

        private string Item(KeyRecord rec, string id)
        {
            string value;
            switch (id)
            {
                case "CERTIFICATE": value = B64(rec.Cert.GetEncoded()); break;
                case "PKCS_7": value = B64(Pkcs7(rec.Cert)); break;
                case "PKCS_12": value = rec.Key == null ? null : B64(Ca.Pkcs12(rec.Key, rec.Cert, rec.Password)); break;
                case "PKCS_10":
                    value = rec.Pkcs10 != null ? B64(rec.Pkcs10) : rec.Key == null ? null
                        : B64(new Pkcs10CertificationRequest("SHA256WithRSA", rec.Cert.SubjectDN, rec.Key.Public, null, rec.Key.Private).GetEncoded());
                    break;
                case "EXPIRY_DATE": value = Str(rec.Cert.NotAfter.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ")); break;
                case "PASSWORD": value = rec.Password == null ? null : Str(rec.Password); break;
                default: value = null; break;
            }
            return value == null ? "" : "<ResponseItem><ResponseItemID>" + Esc(id) + "</ResponseItemID><ResponseItemValue>" + value + "</ResponseItemValue></ResponseItem>";
        }

        private string ProfileInfo(string profile)
        {
            return "<ProfileInfo><ProfileName>" + Esc(profile) + "</ProfileName><ProfileStatus>ACTIVE</ProfileStatus><ProfileDescription>Test CA profile "
                + Esc(profile) + "</ProfileDescription><AutoProcessReq>true</AutoProcessReq><CryptoSource>SOFTWARE</CryptoSource><CertPurpose>SIGNING</CertPurpose>"
                + "<LocalCA>" + Esc(Ca.CaCert.SubjectDN.ToString()) + "</LocalCA><KeyAlgo overrideable=\"false\">RSA</KeyAlgo><KeySize overrideable=\"false\">2048</KeySize>"
                + "<SubjectDN overrideable=\"true\"></SubjectDN><Validity overrideable=\"false\">2</Validity><ValidityUnit overrideable=\"false\">YEARS</ValidityUnit>"
                + "<SubjectAltName Critical=\"false\"></SubjectAltName></ProfileInfo>";
        }

        /// <summary>The SUBJECT_DN profile attribute (RDNEntry list) as a name, or null.</summary>
        private static X509Name SubjectDn(XmlElement req)
        {
            List<XmlElement> entries = All(req, "RDNEntry");
            if (entries.Count == 0) return null;
            ArrayList oids = new ArrayList(), values = new ArrayList();
            foreach (XmlElement e in entries)
            {
                DerObjectIdentifier oid;
                string rdn = Text(e, "RDN").Trim().ToLowerInvariant();
                if (!X509Name.DefaultLookup.Contains(rdn)) throw Fail("Unknown RDN: " + rdn);
                oid = (DerObjectIdentifier)X509Name.DefaultLookup[rdn];
                oids.Add(oid);
                values.Add(Text(e, "RDNValue"));
            }
            return Name(oids, values);
        }

        // ---- small helpers ----

        public static InvalidDataException Fail(string message, int code = 400)
        {
            InvalidDataException e = new InvalidDataException(message);
            e.Data["code"] = code;
            return e;
        }

        public static List<XmlElement> All(XmlNode n, string localName)
        {
            return n.SelectNodes(".//*[local-name()='" + localName + "']").Cast<XmlElement>().ToList();
        }

        public static string Text(XmlNode n, string localName)
        {
            XmlElement e = All(n, localName).FirstOrDefault();
            return e == null ? null : e.InnerText.Trim();
        }

        private static string Get(Dictionary<string, string> d, string key) { string v; return d.TryGetValue(key, out v) ? v : null; }
        private static string B64(byte[] b) { return "<Base64Value>" + Convert.ToBase64String(b) + "</Base64Value>"; }
        private static string Str(string s) { return "<StringValue>" + Esc(s) + "</StringValue>"; }
        public static string Esc(string s) { return Exchange.SecurityElementEscape(s); }
    }
}
