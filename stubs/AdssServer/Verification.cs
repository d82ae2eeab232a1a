// Part of the ADSS server stand-in (see AdssServer.cs): the verification family. Really checks
// CMS, PDF and XML signatures and certificates against the test CA and answers in the transport
// the client used: DSS VerifyRequest (SOAP), the older XML VerifyRequest (SOAP), or multipart
// HTTP with one "Part n" per signature or certificate. TSP, SCVP, XKMS and decryption live in
// files of their own and are registered here too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Org.BouncyCastle.X509;

namespace AdssServer
{
    public partial class AdssServer
    {
        partial void RegisterVerification()
        {
            Verifier v = new Verifier(Ca);
            Handle(v.ServeSoap);
            Handle(v.ServeMultipart);
            Handle(new TspService(Ca).Serve);
            Handle(new ScvpService(Ca, v).Serve);
            Handle(new XkmsService(Ca, v).Serve);
            Handle(new DecryptionService(Ca).Serve);
        }
    }

    /// <summary>The verdict on one signature or certificate.</summary>
    public class Outcome
    {
        public string Id;
        public string Type;
        public bool Valid;
        public string Reason;
        public X509Certificate Cert;
        public DateTime? SigningTime;
    }

    /// <summary>Verifies signatures and certificates and writes the three reply forms.</summary>
    public partial class Verifier
    {
        public const string DssNs = "urn:oasis:names:tc:dss:1.0:core:schema";
        public const string XmlNs = "http://www.dnv.com/ict/va/xdsss/";
        private const string ExtNs = "http://www.dallanix.com/products/adss/protocol/dss/extensions";
        /// <summary>RespondWith items this stand-in can answer, by their wire names.</summary>
        private static readonly string[] Items = { "Subject", "IssuerName", "CertificateSerialNumber", "ValidFrom", "ValidTo",
            "X509CertificateChain", "X509CRL", "OCSP", "KeyUsage", "ExtendedKeyUsage", "BasicConstraints", "SKI", "KeyValue" };

        private readonly TestCa m_ca;
        public Verifier(TestCa ca) { m_ca = ca; }

        // ---- SOAP: DSS and XML VerifyRequest ----

        public bool ServeSoap(Exchange ex)
        {
            XmlElement req = ex.SoapPayload;
            if (req == null || req.LocalName != "VerifyRequest" || (req.NamespaceURI != DssNs && req.NamespaceURI != XmlNs)) return false;
            bool dss = req.NamespaceURI == DssNs;
            List<Outcome> outcomes;
            bool cv;
            try { outcomes = dss ? ReadDss(req, out cv) : ReadXml(req, out cv); }
            catch (Exception e)
            {
                ex.ReplySoap(dss ? DssFailure(req, e.Message) : XmlFailure(e.Message));
                return true;
            }
            List<string> respondWith = All(req, "RespondWith").Select(e => WireName(e.InnerText)).Where(s => s != null).Distinct().ToList();
            ex.ReplySoap(dss ? DssReply(req, outcomes, respondWith) : XmlReply(req, cv, outcomes, respondWith));
            return true;
        }

        /// <summary>Signatures (or the certificate) of a DSS VerifyRequest, each verified.</summary>
        private List<Outcome> ReadDss(XmlElement req, out bool cv)
        {
            // the report options are xs:boolean: "true"/"false"/"1"/"0", nothing else
            XmlElement report = First(req, "ReturnVerificationReport");
            if (report != null)
                foreach (XmlElement flag in report.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName != "ReportDetailLevel"))
                    try { XmlConvert.ToBoolean(flag.InnerText); }
                    catch (FormatException) { throw new FormatException(flag.LocalName + " is not an xs:boolean: " + flag.InnerText); }
            XmlElement sigObj = First(req, "SignatureObject");
            XmlElement inputs = First(req, "InputDocuments");
            List<XmlElement> hashes = inputs == null ? new List<XmlElement>() : All(inputs, "DocumentHash");
            XmlElement doc = inputs == null ? null : First(inputs, "Base64Data");
            List<Outcome> outcomes = new List<Outcome>();
            cv = false;
            if (sigObj != null && First(sigObj, "Signatures") != null)
            {
                foreach (XmlElement s in All(sigObj, "Signature").Where(e => e.NamespaceURI == ExtNs))
                {
                    XmlElement b64 = First(s, "Base64Signature");
                    XmlElement hash = hashes.FirstOrDefault(h => h.GetAttribute("ID") == s.GetAttribute("Id"));
                    outcomes.Add(VerifySignature(s.GetAttribute("Id"), b64.GetAttribute("Type"), Convert.FromBase64String(b64.InnerText), null,
                        hash == null ? null : Convert.FromBase64String(First(hash, "DigestValue").InnerText)));
                }
                if (outcomes.Count == 0) throw new FormatException("Request carries no signature to verify");
                return outcomes;
            }
            if (sigObj != null)
            {
                XmlElement b64 = First(sigObj, "Base64Signature");
                if (b64 == null) throw new FormatException("SignatureObject carries no Base64Signature");
                byte[] value = Convert.FromBase64String(b64.InnerText);
                if (b64.GetAttribute("Type") == "X509")
                {
                    cv = true;
                    outcomes.Add(ValidateCertificate("1", value));
                    return outcomes;
                }
                XmlElement hash = hashes.FirstOrDefault();
                outcomes.Add(VerifySignature(hash == null ? "1" : hash.GetAttribute("ID"), b64.GetAttribute("Type"), value,
                    doc == null ? null : Convert.FromBase64String(doc.InnerText), hash == null ? null : Convert.FromBase64String(First(hash, "DigestValue").InnerText)));
                return outcomes;
            }
            if (doc == null) throw new FormatException("Request carries no signature to verify");
            outcomes.Add(VerifySignature("1", doc.GetAttribute("MimeType"), Convert.FromBase64String(doc.InnerText), null, null));
            return outcomes;
        }

        /// <summary>Signatures (SV) or certificates (CV) of an XML VerifyRequest, each verified.</summary>
        private List<Outcome> ReadXml(XmlElement req, out bool cv)
        {
            List<Outcome> outcomes = new List<Outcome>();
            cv = First(req, "CV") != null;
            if (cv)
            {
                foreach (XmlElement c in All(req, "CertificateInfo"))
                    outcomes.Add(ValidateCertificate(Text(c, "Id"), Convert.FromBase64String(Text(c, "Certificate"))));
            }
            else
            {
                XmlElement content = First(req, "ContentInfo");
                byte[] data = content == null ? null : Convert.FromBase64String(content.InnerText);
                foreach (XmlElement s in All(req, "SignatureInfo"))
                {
                    XmlElement sig = First(s, "Signature");
                    XmlElement b64 = First(sig, "Base64Value"), xml = First(sig, "XML");
                    byte[] value = b64 != null ? Convert.FromBase64String(b64.InnerText) : xml != null ? Encoding.UTF8.GetBytes(xml.InnerText) : new byte[0];
                    string hash = Text(s, "HashInfo");
                    outcomes.Add(VerifySignature(Text(s, "Id"), xml != null ? "XML" : Text(s, "SignedDocumentType"), value, data,
                        hash == null ? null : Convert.FromBase64String(hash)));
                }
            }
            if (outcomes.Count == 0) throw new FormatException("Request carries no " + (cv ? "certificate" : "signature") + " to verify");
            return outcomes;
        }

        private static string Status(List<Outcome> outcomes) { return outcomes.All(o => o.Valid) ? "Trusted" : "NotTrusted"; }

        private string DssReply(XmlElement req, List<Outcome> outcomes, List<string> respondWith)
        {
            bool valid = outcomes.All(o => o.Valid);
            StringBuilder sb = new StringBuilder();
            sb.Append("<VerifyResponse xmlns=\"").Append(DssNs).Append("\" xmlns:ns6=\"").Append(ExtNs).Append("\" RequestID=\"").Append(Esc(req.GetAttribute("RequestID"))).Append("\"");
            if (req.HasAttribute("Profile")) sb.Append(" Profile=\"").Append(Esc(req.GetAttribute("Profile"))).Append("\"");
            sb.Append("><Result><ResultMajor>urn:oasis:names:tc:dss:1.0:resultmajor:Success</ResultMajor><ResultMinor>urn:oasis:names:tc:dss:1.0:resultminor:")
              .Append(valid ? "valid:signature:OnAllDocuments" : "invalid:IncorrectSignature").Append("</ResultMinor></Result><OptionalOutputs>");
            Outcome first = outcomes[0];
            if (First(req, "ReturnVerificationTimeInfo") != null)
                sb.Append("<VerificationTimeInfo><VerificationTime>").Append(Time(DateTime.Now)).Append("</VerificationTime></VerificationTimeInfo>");
            if (First(req, "ReturnSigningTimeInfo") != null && first.SigningTime.HasValue)
                sb.Append("<SigningTimeInfo><SigningTime>").Append(Time(first.SigningTime.Value)).Append("</SigningTime></SigningTimeInfo>");
            if (First(req, "ReturnSignerIdentity") != null && first.Cert != null)
                sb.Append("<SignerIdentity>").Append(Esc(first.Cert.SubjectDN.ToString())).Append("</SignerIdentity>");
            sb.Append("<ns6:ContentVerifyInfo OverallAssertionStatus=\"").Append(Status(outcomes)).Append("\">");
            foreach (Outcome o in outcomes)
            {
                sb.Append("<ns6:VerifyInfo Id=\"").Append(Esc(o.Id)).Append("\" AssertionStatus=\"").Append(o.Valid ? "Valid" : "Invalid").Append("\">");
                foreach (KeyValuePair<string, object> item in ResponseItems(o, respondWith))
                {
                    sb.Append("<ns6:ResponseItem Id=\"").Append(item.Key).Append("\">");
                    if (item.Value is string) sb.Append("<ns6:StringValue>").Append(Esc((string)item.Value)).Append("</ns6:StringValue>");
                    else foreach (byte[] b in (List<byte[]>)item.Value) sb.Append("<ns6:Base64Value>").Append(Convert.ToBase64String(b)).Append("</ns6:Base64Value>");
                    sb.Append("</ns6:ResponseItem>");
                }
                if (o.Reason != null) sb.Append("<ns6:FailureReason>").Append(Esc(o.Reason)).Append("</ns6:FailureReason>");
                sb.Append("</ns6:VerifyInfo>");
            }
            if (!valid) sb.Append("<ns6:Reason>").Append(Esc(outcomes.First(o => !o.Valid).Reason)).Append("</ns6:Reason>");
            return sb.Append("</ns6:ContentVerifyInfo></OptionalOutputs></VerifyResponse>").ToString();
        }

        private static string DssFailure(XmlElement req, string message)
        {
            return "<VerifyResponse xmlns=\"" + DssNs + "\" RequestID=\"" + Esc(req.GetAttribute("RequestID")) + "\"><Result><ResultMajor>urn:oasis:names:tc:dss:1.0:resultmajor:RequesterError</ResultMajor>"
                + "<ResultMinor>urn:oasis:names:tc:dss:1.0:resultminor:GeneralError</ResultMinor><ResultMessage>" + Esc(message) + "</ResultMessage></Result></VerifyResponse>";
        }

        private string XmlReply(XmlElement req, bool cv, List<Outcome> outcomes, List<string> respondWith)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<VerifyResponse xmlns=\"").Append(XmlNs).Append("\" ResponseID=\"").Append(Esc(req.GetAttribute("TransactionID"))).Append("\" ResponseType=\"")
              .Append(cv ? "CV" : "SV").Append("\"><VASID>ADSS stand-in</VASID><TimeInstant>").Append(Time(DateTime.Now)).Append("</TimeInstant><Version>")
              .Append(Esc(Text(req, "Version"))).Append("</Version><OriginatorInfo><OriginatorID>").Append(Esc(Text(req, "OriginatorID")))
              .Append("</OriginatorID></OriginatorInfo><ResultMajor>Success</ResultMajor><ResultMinor>").Append(outcomes.All(o => o.Valid) ? "Valid" : "Invalid")
              .Append("</ResultMinor><ContentsVerifyResult><ContentVerifyInfo OverallAssertionStatus=\"").Append(Status(outcomes)).Append("\">");
            XmlElement[] infos = All(req, cv ? "CertificateInfo" : "SignatureInfo").ToArray();
            for (int i = 0; i < outcomes.Count; i++)
            {
                Outcome o = outcomes[i];
                // a certificate's own RespondWith items come on top of the request-wide ones
                List<string> asked = respondWith.Union(All(infos[i], "RespondWith").Select(e => WireName(e.InnerText)).Where(s => s != null)).ToList();
                sb.Append("<VerifyInfo Id=\"").Append(Esc(o.Id)).Append("\" AssertionStatus=\"").Append(o.Valid ? "Valid" : "Invalid").Append("\"><SignatureAuxInfo>");
                foreach (KeyValuePair<string, object> item in ResponseItems(o, asked))
                {
                    sb.Append("<ResponseItem Id=\"").Append(item.Key).Append("\">");
                    List<byte[]> list = item.Value as List<byte[]>;
                    if (list == null) sb.Append("<StringValue>").Append(Esc((string)item.Value)).Append("</StringValue>");
                    else if (item.Key == "X509CertificateChain") sb.Append("<Certificate>").Append(string.Concat(list.Select(b => "<X509Certificate>" + Convert.ToBase64String(b) + "</X509Certificate>"))).Append("</Certificate>");
                    else sb.Append("<Base64Value>").Append(Convert.ToBase64String(list[0])).Append("</Base64Value>");
                    sb.Append("</ResponseItem>");
                }
                sb.Append("</SignatureAuxInfo>");
                if (o.Cert != null)
                    sb.Append("<CertificateValidityInfo><ValidityInfo><ThisUpdate>").Append(Time(o.Cert.NotBefore)).Append("</ThisUpdate><NextUpdate>").Append(Time(o.Cert.NotAfter))
                      .Append("</NextUpdate></ValidityInfo><Certificate>").Append(Convert.ToBase64String(o.Cert.GetEncoded())).Append("</Certificate></CertificateValidityInfo><Name>")
                      .Append(Esc(o.Cert.SubjectDN.ToString())).Append("</Name>");
                if (o.Reason != null) sb.Append("<FailureReason>").Append(Esc(o.Reason)).Append("</FailureReason>");
                sb.Append("</VerifyInfo>");
            }
            if (!outcomes.All(o => o.Valid)) sb.Append("<Reason>").Append(Esc(outcomes.First(o => !o.Valid).Reason)).Append("</Reason>");
            return sb.Append("</ContentVerifyInfo></ContentsVerifyResult></VerifyResponse>").ToString();
        }

        private static string XmlFailure(string message)
        {
            return "<Fault xmlns=\"" + XmlNs + "\"><ResultMajor>RequesterError</ResultMajor><ResultMinor>GeneralError</ResultMinor><ResultMessage>" + Esc(message) + "</ResultMessage></Fault>";
        }

        // ---- multipart HTTP ----

        public bool ServeMultipart(Exchange ex)
        {
            if (!ex.ContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) || ex.Header("ORIGINATOR_ID") == null) return false;
            List<MultipartBody.Part> parts = MultipartBody.Parse(ex.Body, ex.ContentType);
            if (!parts.All(p => (p.Header("Content-Type") ?? "").StartsWith("signature/") || p.Header("Content-Type") == "X509")) return false;
            List<Outcome> outcomes = new List<Outcome>();
            for (int i = 0; i < parts.Count; i++)
            {
                MultipartBody.Part p = parts[i];
                string type = p.Header("Content-Type"), id = p.Header("Content-ID") ?? "Part " + (i + 1);
                string hash = p.Header("Content-Hash");
                outcomes.Add(type == "X509" ? ValidateCertificate(id, p.Data)
                    : VerifySignature(id, type.Substring("signature/".Length), p.Data, null, hash == null ? null : Convert.FromBase64String(hash)));
            }
            ex.ReplyHeaders["REQUEST_ID"] = ex.Header("REQUEST_ID") ?? "";
            if (ex.Header("VERIFICATION_PROFILE") != null) ex.ReplyHeaders["VERIFICATION_PROFILE"] = ex.Header("VERIFICATION_PROFILE");
            if (outcomes.Count == 0)
            {
                ex.ReplyHeaders["STATUS"] = "FAILED";
                ex.ReplyHeaders["FAILURE_REASON"] = "Request carries no part to verify";
            }
            else
            {
                ex.ReplyHeaders["STATUS"] = "SUCCESS";
                ex.ReplyHeaders["OVERALL_ASSERTION_STATUS"] = outcomes.All(o => o.Valid) ? "TRUSTED" : "NOT_TRUSTED";
                if (!outcomes.All(o => o.Valid)) ex.ReplyHeaders["FAILURE_REASON"] = outcomes.First(o => !o.Valid).Reason;
            }
            string boundary = "----AdssStandIn" + Guid.NewGuid().ToString("N");
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < outcomes.Count; i++)
            {
                Outcome o = outcomes[i];
                sb.Append("--").Append(boundary).Append("\r\nContent-Disposition: form-data; name=\"Part ").Append(i + 1).Append("\"\r\nContent-Type: ")
                  .Append(parts[i].Header("Content-Type")).Append("\r\nContent-ID: ").Append(o.Id).Append("\r\nAssertion-Status: ").Append(o.Valid ? "Valid" : "Invalid").Append("\r\n");
                if (o.Type != null) Line(sb, "Signature-Type", ex.Header("RETURN_SIGNATURE_TYPE"), o.Type);
                if (o.Reason != null) sb.Append("Failure-Reason: ").Append(o.Reason).Append("\r\n");
                if (o.SigningTime.HasValue) Line(sb, "Signing-Time", ex.Header("RETURN_SIGNING_TIME_INFO"), Time(o.SigningTime.Value));
                Line(sb, "Verification-Time", ex.Header("RETURN_VERIFICATION_TIME_INFO"), Time(DateTime.Now));
                if (o.Cert != null)
                {
                    Line(sb, "Signer-Identity", ex.Header("RETURN_SIGNER_IDENTITY"), o.Cert.SubjectDN.ToString());
                    Line(sb, "Valid-From", ex.Header("RETURN_VALID_FROM"), Time(o.Cert.NotBefore));
                    Line(sb, "Valid-To", ex.Header("RETURN_VALID_TO"), Time(o.Cert.NotAfter));
                    Line(sb, "Serial-Number", ex.Header("RETURN_SERIAL_NUMBER"), o.Cert.SerialNumber.ToString());
                    Line(sb, "Issuer-Name", ex.Header("RETURN_ISSUER_NAME"), o.Cert.IssuerDN.ToString());
                }
                // the part itself carries no body: the verdict is all in its headers
                sb.Append("\r\n\r\n");
            }
            sb.Append("--").Append(boundary).Append("--\r\n");
            ex.ReplyText(sb.ToString(), "multipart/form-data; boundary=" + boundary);
            return true;
        }

        private static void Line(StringBuilder sb, string name, string asked, string value)
        {
            if ("TRUE".Equals(asked, StringComparison.OrdinalIgnoreCase)) sb.Append(name).Append(": ").Append(value).Append("\r\n");
        }

        // ---- RespondWith items ----

        /// <summary>Maps a RespondWith value (wire name or the client's constant, e.g. X_509_CRL) to its wire name; null when unknown.</summary>
        private static string WireName(string asked)
        {
            string key = asked.Replace("_", "").Trim();
            return Items.FirstOrDefault(w => w.Equals(key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The asked items this outcome can answer: string values or lists of binary values.</summary>
        public List<KeyValuePair<string, object>> ResponseItems(Outcome o, IEnumerable<string> asked)
        {
            List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();
            if (o.Cert == null) return items;
            X509Certificate c = o.Cert;
            foreach (string name in asked)
            {
                object value = null;
                switch (name)
                {
                    case "Subject": value = c.SubjectDN.ToString(); break;
                    case "IssuerName": value = c.IssuerDN.ToString(); break;
                    case "CertificateSerialNumber": value = c.SerialNumber.ToString(); break;
                    case "ValidFrom": value = Time(c.NotBefore); break;
                    case "ValidTo": value = Time(c.NotAfter); break;
                    case "X509CertificateChain": value = Chain(c).Select(x => x.GetEncoded()).ToList(); break;
                    case "X509CRL": value = new List<byte[]> { m_ca.Crl().GetEncoded() }; break;
                    case "OCSP": value = new List<byte[]> { Ocsp(c) }; break;
                    case "KeyUsage":
                        bool[] ku = c.GetKeyUsage();
                        string[] names = { "digitalSignature", "nonRepudiation", "keyEncipherment", "dataEncipherment", "keyAgreement", "keyCertSign", "cRLSign", "encipherOnly", "decipherOnly" };
                        value = ku == null ? "" : string.Join(",", names.Where((n, i) => i < ku.Length && ku[i]));
                        break;
                    case "ExtendedKeyUsage": value = string.Join(",", (c.GetExtendedKeyUsage() ?? new List<string>()).Cast<object>()); break;
                    case "BasicConstraints": value = c.GetBasicConstraints() >= 0 ? "CA" : "EndEntity"; break;
                    case "SKI": value = new List<byte[]> { new Org.BouncyCastle.X509.Extension.SubjectKeyIdentifierStructure(c.GetPublicKey()).GetKeyIdentifier() }; break;
                    case "KeyValue": value = new List<byte[]> { Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(c.GetPublicKey()).GetEncoded() }; break;
                }
                if (value != null) items.Add(new KeyValuePair<string, object>(name, value));
            }
            return items;
        }

        /// <summary>The certificate and, when this CA issued it, the CA certificate.</summary>
        public List<X509Certificate> Chain(X509Certificate c)
        {
            List<X509Certificate> chain = new List<X509Certificate> { c };
            if (c.IssuerDN.Equivalent(m_ca.CaCert.SubjectDN) && !c.Equals(m_ca.CaCert)) chain.Add(m_ca.CaCert);
            return chain;
        }

        // ---- small XML helpers (namespaces ignored) ----

        public static List<XmlElement> All(XmlNode n, string localName)
        {
            return n.SelectNodes(".//*[local-name()='" + localName + "']").Cast<XmlElement>().ToList();
        }

        public static XmlElement First(XmlNode n, string localName) { return n == null ? null : All(n, localName).FirstOrDefault(); }

        public static string Text(XmlNode n, string localName) { XmlElement e = First(n, localName); return e == null ? null : e.InnerText.Trim(); }

        public static string Esc(string s) { return Exchange.SecurityElementEscape(s); }

        public static string Time(DateTime t) { return t.ToLocalTime().ToString("yyyy-MM-ddTHH:mm:ss"); }
    }
}
