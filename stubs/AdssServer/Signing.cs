// Part of the ADSS server stand-in (see AdssServer.cs): the signing family. Reads each request in
// the transport the client used (SOAP with a DSS or XML payload, HTTP with the fields in headers
// and the document as body, multipart/form-data) and answers in the same one:
// SignRequest (documents or hashes: CMS, XML, PDF, Office), HashRequest then AssemblyRequest (the prepared PDF is kept
// under its document id), EmptySigFieldRequest, and the status of pending transactions.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace AdssServer
{
    /// <summary>What a signing job produced, written out in whichever transport the request came in.</summary>
    public class SigningOutcome
    {
        public string Status = "SUCCESS";
        public string Message;
        public readonly List<byte[]> Documents = new List<byte[]>();
        public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();

        public static SigningOutcome Failed(string message) { return new SigningOutcome { Status = "FAILED", Message = message }; }
    }

    /// <summary>One document (or hash) to sign, with its MIME type as the request names it.</summary>
    public class SigningInput
    {
        public string MimeType;
        public byte[] Data;
    }

    public partial class AdssServer
    {
        private const string DssNs = "urn:oasis:names:tc:dss:1.0:core:schema";
        private const string XmlProtocolNs = "http://www.dallanix.com/products/adss/protocol/signing/xml";
        private SigningCrypto m_signing;
        private readonly ConcurrentDictionary<string, Tuple<PreparedPdf, byte[], X509Certificate>> m_hashedDocuments = new ConcurrentDictionary<string, Tuple<PreparedPdf, byte[], X509Certificate>>();
        private readonly ConcurrentDictionary<string, Task<SigningOutcome>> m_transactions = new ConcurrentDictionary<string, Task<SigningOutcome>>();

        partial void RegisterSigning()
        {
            m_signing = new SigningCrypto(Ca);
            Handle(ServeSigningSoap);
            Handle(ServeSigningHttp);
        }

        // ---- SOAP (DSS and XML payloads) ----

        private bool ServeSigningSoap(Exchange ex)
        {
            XmlElement req = ex.SoapPayload;
            if (req == null) return false;
            switch (req.LocalName)
            {
                case "SignRequest":
                    bool dss = req.NamespaceURI == DssNs;
                    List<SigningInput> inputs;
                    Dictionary<string, string> opts;
                    try { inputs = ReadSignInputs(req, out opts); }
                    catch (Exception e) { ex.ReplySoapFault("SOAP:Client", "Malformed SignRequest: " + e.Message); return true; }
                    SigningOutcome o = Sign(inputs, opts);
                    ReplySignResponse(ex, req, dss, o);
                    return true;
                case "HashRequest":
                    ReplyXmlProtocol(ex, "HashResponse", req, HashDocument(Base64Child(req, "Document"), Base64Child(req, "X509Certificate"), ProfileAttributes(req)), "Hash");
                    return true;
                case "AssemblyRequest":
                    ReplyXmlProtocol(ex, "AssemblyResponse", req, Assemble(ChildText(req, "DocumentID"), Base64Child(req, "Signature")), "Document");
                    return true;
                case "EmptySigFieldRequest":
                    ReplyXmlProtocol(ex, "EmptySigFieldResponse", req, EmptyField(Base64Child(req, "Document"), ProfileAttributes(req)), "Document");
                    return true;
            }
            return false;
        }

        /// <summary>Documents or hashes of a DSS/XML SignRequest, and the visible signature settings it carries.</summary>
        private static List<SigningInput> ReadSignInputs(XmlElement req, out Dictionary<string, string> opts)
        {
            opts = ProfileAttributes(req);
            foreach (XmlElement item in req.GetElementsByTagName("VisibleSignatureItem", "*").OfType<XmlElement>())
            {
                string name = ChildText(item, "ItemName");
                string key = name == "SignatureReason" ? "SIGNING_REASON" : name == "SignatureProductionPlace" ? "SIGNING_LOCATION"
                    : name == "SignerContactInfo" ? "CONTACT_INFO" : name == "SignerImage" ? "HAND_SIGNATURE" : null;
                XmlElement value = item.GetElementsByTagName("ItemValue", "*").OfType<XmlElement>().LastOrDefault();
                if (key != null && value != null) opts[key] = value.InnerText;
            }
            string field = ChildText(req, "FieldName");
            if (field != null) opts["SIGNING_FIELD"] = field;
            string page = ChildText(req, "PageNumber");
            if (page != null) opts["SIGNING_PAGE"] = page;

            List<SigningInput> inputs = new List<SigningInput>();
            XmlElement docs = req.GetElementsByTagName("InputDocuments", "*").OfType<XmlElement>().FirstOrDefault();
            if (docs == null) throw new FormatException("no InputDocuments");
            foreach (XmlElement d in docs.ChildNodes.OfType<XmlElement>())
            {
                XmlElement data = d.ChildNodes.OfType<XmlElement>().FirstOrDefault();
                if (data == null) throw new FormatException("empty " + d.LocalName);
                string mime = d.LocalName == "DocumentHash" ? "HASH" : data.LocalName == "Base64XML" ? "XML" : data.GetAttribute("MimeType");
                inputs.Add(new SigningInput { MimeType = mime, Data = Convert.FromBase64String(data.InnerText) });
            }
            if (inputs.Count == 0) throw new FormatException("no document to sign");
            return inputs;
        }

        /// <summary>SignResponse: Result, then one DocumentWithSignature per signed input under OptionalOutputs.</summary>
        private static void ReplySignResponse(Exchange ex, XmlElement req, bool dss, SigningOutcome o)
        {
            string major = o.Status == "SUCCESS" ? "Success" : "RequesterError";
            StringBuilder sb = new StringBuilder();
            sb.Append("<SignResponse xmlns=\"").Append(dss ? DssNs : XmlProtocolNs).Append("\" Profile=\"").Append(Esc(req.GetAttribute("Profile")))
              .Append("\" RequestID=\"").Append(Esc(req.GetAttribute("RequestID") + req.GetAttribute("RequestId"))).Append("\"><Result><ResultMajor>urn:oasis:names:tc:dss:1.0:resultmajor:")
              .Append(major).Append("</ResultMajor>");
            if (o.Message != null) sb.Append("<ResultMessage>").Append(Esc(o.Message)).Append("</ResultMessage>");
            sb.Append("</Result><OptionalOutputs>");
            foreach (byte[] d in o.Documents)
                sb.Append("<DocumentWithSignature><Document><Base64Data>").Append(Convert.ToBase64String(d)).Append("</Base64Data></Document></DocumentWithSignature>");
            sb.Append("</OptionalOutputs></SignResponse>");
            ex.ReplySoap(sb.ToString());
        }

        /// <summary>Replies of the XML protocol: status as attribute, then Message, DocumentID and the document (or hash) as elements.</summary>
        private static void ReplyXmlProtocol(Exchange ex, string name, XmlElement req, SigningOutcome o, string documentElement)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<").Append(name).Append(" xmlns=\"").Append(XmlProtocolNs).Append("\" ProfileID=\"").Append(Esc(req.GetAttribute("ProfileID")))
              .Append("\" RequestID=\"").Append(Esc(req.GetAttribute("RequestID"))).Append("\" ResponseStatus=\"").Append(o.Status).Append("\">");
            if (o.Message != null) sb.Append("<Message>").Append(Esc(o.Message)).Append("</Message>");
            if (o.Fields.ContainsKey("DOCUMENT_ID")) sb.Append("<DocumentID>").Append(o.Fields["DOCUMENT_ID"]).Append("</DocumentID>");
            foreach (byte[] d in o.Documents) sb.Append("<").Append(documentElement).Append(">").Append(Convert.ToBase64String(d)).Append("</").Append(documentElement).Append(">");
            sb.Append("</").Append(name).Append(">");
            ex.ReplySoap(sb.ToString());
        }

        // ---- HTTP (fields in headers) and multipart ----

        private bool ServeSigningHttp(Exchange ex)
        {
            if (ex.SoapPayload != null || !ex.Path.StartsWith("/adss/signing", StringComparison.OrdinalIgnoreCase)) return false;
            Dictionary<string, string> fields = ex.Request.Headers.AllKeys.ToDictionary(k => k, k => ex.Request.Headers[k]);
            bool multipart = ex.ContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase);
            string mime = Field(fields, "MIME_TYPE");
            SigningOutcome o;
            try
            {
                List<MultipartBody.Part> parts = multipart ? MultipartBody.Parse(ex.Body, ex.ContentType) : null;
                if (mime == "STATUS") o = Status(Field(fields, "TRANSACTION_ID"));
                else if (mime != null)
                {
                    List<SigningInput> inputs = multipart
                        ? parts.Where(p => p.Header("Content-Type") != "SignedAuthorisations").Select(p => new SigningInput { MimeType = p.Header("Content-Type") ?? mime, Data = p.Data }).ToList()
                        : new List<SigningInput> { new SigningInput { MimeType = mime, Data = ex.Body } };
                    if (inputs.Count == 0) throw new FormatException("no document to sign");
                    if (Field(fields, "USER_ID") != null) o = Pending(inputs, fields);
                    else o = Sign(inputs, fields);
                }
                else if (Field(fields, "USER_CERTIFICATE_CHAIN") != null)
                    o = HashDocument(ex.Body, Convert.FromBase64String(fields["USER_CERTIFICATE_CHAIN"]), fields);
                else if (Field(fields, "DOCUMENT_ID") != null) o = Assemble(fields["DOCUMENT_ID"], ex.Body);
                else if (ex.Body.Length > 4 && Encoding.ASCII.GetString(ex.Body, 0, 5) == "%PDF-") o = EmptyField(ex.Body, fields);
                else o = SigningOutcome.Failed("Unknown request: no MIME_TYPE, user certificate, document id or PDF document");
            }
            catch (Exception e) { o = SigningOutcome.Failed("Malformed request: " + e.Message); }

            foreach (string echo in new[] { "PROFILE_ID", "REQUEST_ID", "TRANSACTION_ID", "DOCUMENT_ID" })
                if (Field(fields, echo) != null && !o.Fields.ContainsKey(echo)) o.Fields[echo] = fields[echo];
            ex.ReplyHeaders["RESPONSE_STATUS"] = o.Status;
            if (o.Message != null) ex.ReplyHeaders["MESSAGE"] = o.Message.Replace('\r', ' ').Replace('\n', ' ');
            if (o.Status == "FAILED") ex.ReplyHeaders["ERROR_CODE"] = "1";
            foreach (KeyValuePair<string, string> f in o.Fields) ex.ReplyHeaders[f.Key] = f.Value;
            if (multipart) MultipartBody.Reply(ex, o.Documents);
            else ex.ReplyBytes(o.Documents.Count > 0 ? o.Documents[0] : new byte[0], "application/octet-stream");
            return true;
        }

        // ---- the jobs ----

        /// <summary>Signs every input by its MIME type; the first failure fails the whole request.</summary>
        private SigningOutcome Sign(List<SigningInput> inputs, Dictionary<string, string> opts)
        {
            SigningOutcome o = new SigningOutcome();
            try
            {
                foreach (SigningInput i in inputs)
                {
                    switch ((i.MimeType ?? "").ToUpperInvariant())
                    {
                        case "PDF": o.Documents.Add(m_signing.SignPdf(i.Data, DecodeTexts(opts))); break;
                        case "XML": case "XADES": o.Documents.Add(m_signing.SignXml(i.Data)); break;
                        case "HASH": o.Documents.Add(m_signing.SignHash(i.Data)); break;
                        case "FILE": case "CADES": case "MIME": o.Documents.Add(m_signing.Cms(i.Data)); break;
                        case "MS_WORD": case "MS_EXCEL": o.Documents.Add(m_signing.SignOffice(i.Data, i.MimeType.ToUpperInvariant() == "MS_WORD", opts)); break;
                        default: return SigningOutcome.Failed("Unsupported MIME type: " + i.MimeType);
                    }
                }
            }
            catch (Exception e) { Console.Error.WriteLine(e); return SigningOutcome.Failed("Signing failed: " + e.Message); }
            return o;
        }

        /// <summary>A request naming a user waits for that user: it is answered PENDING with a transaction id,
        /// and the signing runs on its own; StatusRequest fetches the outcome.</summary>
        private SigningOutcome Pending(List<SigningInput> inputs, Dictionary<string, string> fields)
        {
            string id = Field(fields, "TRANSACTION_ID") ?? Guid.NewGuid().ToString("N");
            m_transactions[id] = Task.Run(() => Sign(inputs, fields));
            SigningOutcome o = new SigningOutcome { Status = "PENDING" };
            o.Fields["TRANSACTION_ID"] = id;
            return o;
        }

        private SigningOutcome Status(string transactionId)
        {
            Task<SigningOutcome> t;
            if (transactionId == null || !m_transactions.TryGetValue(transactionId, out t)) return SigningOutcome.Failed("Unknown transaction: " + transactionId);
            SigningOutcome o = t.IsCompleted ? t.Result : new SigningOutcome { Status = "PENDING" };
            o.Fields["TRANSACTION_ID"] = transactionId;
            return o;
        }

        /// <summary>Prepares the PDF for the user's certificate and returns the SHA-256 digest of the signed
        /// attributes, which the user signs (PKCS#1); the prepared PDF stays under a new document id.</summary>
        private SigningOutcome HashDocument(byte[] pdf, byte[] userCert, Dictionary<string, string> opts)
        {
            try
            {
                X509Certificate cert = new X509CertificateParser().ReadCertificate(userCert);
                PreparedPdf p = SigningCrypto.PreparePdf(pdf, opts, cert.SubjectDN.GetValueList(X509Name.CN).Cast<object>().FirstOrDefault()?.ToString() ?? cert.SubjectDN.ToString());
                byte[] attrs = SigningCrypto.SignedAttributes(p.Digest);
                string id = Guid.NewGuid().ToString("N");
                m_hashedDocuments[id] = Tuple.Create(p, attrs, cert);
                SigningOutcome o = new SigningOutcome();
                o.Fields["DOCUMENT_ID"] = id;
                o.Documents.Add(SigningCrypto.Digest(NistObjectIdentifiers.IdSha256, attrs));
                return o;
            }
            catch (Exception e) { return SigningOutcome.Failed("Document hashing failed: " + e.Message); }
        }

        /// <summary>Checks the user's signature against the kept attributes and embeds the CMS in the kept PDF.</summary>
        private SigningOutcome Assemble(string documentId, byte[] signature)
        {
            Tuple<PreparedPdf, byte[], X509Certificate> kept;
            if (documentId == null || !m_hashedDocuments.TryRemove(documentId, out kept)) return SigningOutcome.Failed("Unknown document id: " + documentId);
            try
            {
                Org.BouncyCastle.Crypto.ISigner verifier = SignerUtilities.GetSigner("SHA256withRSA");
                verifier.Init(false, kept.Item3.GetPublicKey());
                verifier.BlockUpdate(kept.Item2, 0, kept.Item2.Length);
                if (!verifier.VerifySignature(signature)) return SigningOutcome.Failed("Signature does not match the document hash");
                SigningOutcome o = new SigningOutcome();
                o.Documents.Add(kept.Item1.Complete(m_signing.AssembleCms(kept.Item2, signature, NistObjectIdentifiers.IdSha256, kept.Item3)));
                return o;
            }
            catch (Exception e) { return SigningOutcome.Failed("Signature assembly failed: " + e.Message); }
        }

        private SigningOutcome EmptyField(byte[] pdf, Dictionary<string, string> opts)
        {
            try
            {
                SigningOutcome o = new SigningOutcome();
                o.Documents.Add(SigningCrypto.AddEmptySignatureField(pdf, opts));
                return o;
            }
            catch (Exception e) { return SigningOutcome.Failed("Empty signature field not added: " + e.Message); }
        }

        // ---- small readers ----

        /// <summary>PDF signing requests send the visible texts as Base64 of UTF-8; values that are not are kept as they are.</summary>
        private static Dictionary<string, string> DecodeTexts(Dictionary<string, string> opts)
        {
            Dictionary<string, string> decoded = new Dictionary<string, string>(opts);
            foreach (string key in new[] { "SIGNING_REASON", "SIGNING_LOCATION", "CONTACT_INFO", "SIGNED_BY" })
            {
                if (!opts.ContainsKey(key)) continue;
                try { decoded[key] = new UTF8Encoding(false, true).GetString(Convert.FromBase64String(opts[key])); }
                catch (Exception) { }
            }
            return decoded;
        }

        private static Dictionary<string, string> ProfileAttributes(XmlElement req)
        {
            Dictionary<string, string> opts = new Dictionary<string, string>();
            foreach (XmlElement a in req.GetElementsByTagName("ProfileAttribute", "*").OfType<XmlElement>())
            {
                string id = ChildText(a, "AttributeID");
                XmlElement value = a.GetElementsByTagName("AttributeValue", "*").OfType<XmlElement>().FirstOrDefault();
                if (id != null && value != null) opts[id] = value.InnerText;
            }
            return opts;
        }

        private static string ChildText(XmlElement e, string localName)
        {
            XmlNode n = e.GetElementsByTagName(localName, "*").OfType<XmlElement>().FirstOrDefault();
            return n == null ? null : n.InnerText;
        }

        private static byte[] Base64Child(XmlElement e, string localName)
        {
            string s = ChildText(e, localName);
            return s == null ? null : Convert.FromBase64String(s);
        }

        private static string Field(Dictionary<string, string> fields, string key)
        {
            string v;
            return fields.TryGetValue(key, out v) && !string.IsNullOrEmpty(v) ? v : null;
        }

        private static string Esc(string s) { return Exchange.SecurityElementEscape(s); }
    }
}
