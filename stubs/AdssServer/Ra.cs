// Part of the ADSS server stand-in (see AdssServer.cs): the registration authority (RA XML over
// SOAP). Users, their devices and certificates are kept in memory; a certificate request (CREATE)
// is queued and answered Pending, the RA operator approves it on the first STATUS poll (still
// Pending), and later polls answer with the issued certificate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using X509Name = Org.BouncyCastle.Asn1.X509.X509Name;

namespace AdssServer
{
    public class RaService
    {
        public const string Ns = "http://www.dallanix.com/products/adss/protocol/ra/xml";

        private class User
        {
            public string Originator, Profile, Id, Name, Email, Mobile, Status = "ACTIVE", Created, Updated;
            public readonly List<string> Devices = new List<string>();
        }

        private class Pending
        {
            public string Id, Alias;
            public X509Name Subject;
            public Org.BouncyCastle.Asn1.X509.GeneralNames AltNames;
            public KeyRecord Record;
        }

        /// <summary>RA subject DN element names and the attributes they stand for.</summary>
        private static readonly Dictionary<string, DerObjectIdentifier> s_rdn = new Dictionary<string, DerObjectIdentifier>
        {
            { "CommonName", X509Name.CN }, { "SurName", X509Name.Surname }, { "EmailAddress", X509Name.EmailAddress },
            { "OrganisationUnit", X509Name.OU }, { "Organisation", X509Name.O }, { "Locality", X509Name.L }, { "State", X509Name.ST },
            { "Country", X509Name.C }, { "SubjectSerialNumber", X509Name.SerialNumber }, { "BusinessCategory", X509Name.BusinessCategory },
            { "StreetAddress", X509Name.Street }, { "PostalCode", X509Name.PostalCode }, { "GivenName", X509Name.GivenName },
            { "Title", X509Name.T }, { "OrganisationIdentifier", new DerObjectIdentifier("2.5.4.97") },
            { "EVLocality", new DerObjectIdentifier("1.3.6.1.4.1.311.60.2.1.1") }, { "EVState", new DerObjectIdentifier("1.3.6.1.4.1.311.60.2.1.2") },
            { "EVCountry", new DerObjectIdentifier("1.3.6.1.4.1.311.60.2.1.3") },
        };

        private readonly CertificationService m_certs;
        private readonly Dictionary<string, User> m_users = new Dictionary<string, User>();
        private readonly Dictionary<string, Pending> m_pending = new Dictionary<string, Pending>();

        public RaService(CertificationService certs) { m_certs = certs; }

        public bool Serve(Exchange ex)
        {
            XmlElement req = ex.SoapPayload;
            if (req == null || req.LocalName != "CertificateRequest" || req.NamespaceURI != Ns) return false;
            string profile = req.GetAttribute("ProfileID"), tx = req.GetAttribute("TransactionID"), status = "Success", body;
            try { lock (m_certs) body = Answer(req, (Text(req, "RequestType") ?? "").ToUpperInvariant(), profile, ref tx, ref status); }
            catch (System.IO.InvalidDataException e) { status = "Failed"; body = "<Message>" + Esc(e.Message) + "</Message>"; }
            ex.ReplySoap("<CertificateResponse xmlns=\"" + Ns + "\" ProfileID=\"" + Esc(profile) + "\" RequestID=\"" + Esc(req.GetAttribute("RequestID"))
                + "\" TransactionID=\"" + Esc(tx) + "\" ResponseStatus=\"" + status + "\">" + body + "</CertificateResponse>");
            return true;
        }

        private string Answer(XmlElement req, string type, string profile, ref string tx, ref string status)
        {
            string userId = Text(req, "UserID"), alias = Text(req, "Alias"), now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            User user = userId != null && m_users.ContainsKey(userId) ? m_users[userId] : null;
            if (user == null && type != "REGISTER_USER" && (type.Contains("USER") || type == "CHANGE_EMAIL" || type == "CHANGE_MOBILE") && type != "GET_USERS")
                throw CertificationService.Fail("Unknown user: " + userId);
            KeyRecord rec = alias == null ? null : m_certs.Find(alias, null);
            switch (type)
            {
                case "REGISTER_USER":
                    if (userId == null || user != null) throw CertificationService.Fail("User id is missing or already registered: " + userId);
                    user = m_users[userId] = new User { Originator = Text(req, "OriginatorID"), Profile = profile, Id = userId, Created = now, Updated = now };
                    Update(user, req);
                    return Users(new[] { user });
                case "UPDATE_USER":
                    Update(user, req);
                    user.Updated = now;
                    return Users(new[] { user });
                case "GET_USER": return Users(new[] { user });
                case "GET_USERS": return Users(m_users.Values.Where(u => string.IsNullOrEmpty(profile) || u.Profile == profile));
                case "DELETE_USER": m_users.Remove(userId); return "";
                case "GET_USER_DEVICES": return Devices(user);
                case "DELETE_USER_DEVICE":
                    if (!user.Devices.Remove(Text(req, "DeviceID"))) throw CertificationService.Fail("Unknown device: " + Text(req, "DeviceID"));
                    return Devices(user);
                case "GET_USER_CERTIFICATES":
                    StringBuilder sb = new StringBuilder("<UserCertificates>");
                    foreach (KeyRecord k in m_certs.Keys.Values.Where(k => k.UserId == userId))
                        sb.Append("<UserCertificate><UserID>").Append(Esc(userId)).Append("</UserID><KeyAlias>").Append(Esc(k.Alias)).Append("</KeyAlias><KeyStatus>")
                          .Append(m_certs.Ca.Revoked.ContainsKey(k.Cert.SerialNumber) ? "REVOKED" : "ACTIVE").Append("</KeyStatus><Certificate>")
                          .Append(Convert.ToBase64String(k.Cert.GetEncoded())).Append("</Certificate></UserCertificate>");
                    return sb.Append("</UserCertificates>").ToString();
                case "GET_PROFILE_INFO":
                    return "<ResponseData><ProfileInfo><ProfileName>" + Esc(profile) + "</ProfileName><ProfileStatus>ACTIVE</ProfileStatus><CertProfileID>" + Esc(profile)
                        + "</CertProfileID><KeyAlgo>RSA</KeyAlgo><KeySize>2048</KeySize><Validity>2</Validity><ValidityUnit>YEARS</ValidityUnit><AutoApproval>false</AutoApproval>"
                        + "<UserRegistration>true</UserRegistration></ProfileInfo></ResponseData>";
                case "CREATE":
                    if (alias == null || rec != null || m_pending.Values.Any(q => q.Alias == alias)) throw CertificationService.Fail("Certificate alias is missing or in use: " + alias);
                    Pending pending = Queue(req, alias, userId);
                    if (user != null && Text(req, "DeviceID") != null && !user.Devices.Contains(Text(req, "DeviceID"))) user.Devices.Add(Text(req, "DeviceID"));
                    tx = pending.Id;
                    status = "Pending";
                    return "<ResponseData><PKCS10>" + Convert.ToBase64String(pending.Record.Pkcs10) + "</PKCS10></ResponseData>";
                case "STATUS":
                    Pending p;
                    if (tx == null || !m_pending.TryGetValue(tx, out p)) throw CertificationService.Fail("Unknown transaction: " + tx);
                    if (p.Record.Cert == null)
                    {
                        p.Record.Cert = m_certs.Issue(p.Subject, new Pkcs10CertificationRequest(p.Record.Pkcs10).GetPublicKey(), p.AltNames);
                        m_certs.Keys[p.Alias] = p.Record;
                        status = "Pending";
                        return "<ResponseData><PKCS10>" + Convert.ToBase64String(p.Record.Pkcs10) + "</PKCS10></ResponseData>";
                    }
                    return Issued(p.Record);
                case "RENEW":
                case "REVOKE":
                case "DELETE":
                    if (rec == null) throw CertificationService.Fail("Unknown certificate alias: " + alias);
                    if (type == "RENEW") rec.Cert = m_certs.Issue(rec.Cert.SubjectDN, rec.Cert.GetPublicKey());
                    else if (type == "REVOKE") m_certs.Revoke(rec.Cert);
                    else m_certs.Keys.Remove(alias);
                    return type == "RENEW" ? Issued(rec) : "";
                default: throw CertificationService.Fail("Request type not supported by the RA: " + type);
            }
        }

        private Pending Queue(XmlElement req, string alias, string userId)
        {
            Pending p = new Pending { Id = Guid.NewGuid().ToString("N"), Alias = alias, AltNames = CertificationService.AltNames(req) };
            p.Record = new KeyRecord { Alias = alias, UserId = userId, Password = Text(req, "PKCS12Password") };
            XmlElement dn = CertificationService.All(req, "SubjectDN").FirstOrDefault();
            if (dn != null)
            {
                ArrayList oids = new ArrayList(), values = new ArrayList();
                foreach (XmlElement e in dn.ChildNodes.OfType<XmlElement>())
                {
                    if (!s_rdn.ContainsKey(e.LocalName)) throw CertificationService.Fail("Unknown subject attribute: " + e.LocalName);
                    oids.Add(s_rdn[e.LocalName]);
                    values.Add(e.InnerText);
                }
                p.Subject = CertificationService.Name(oids, values);
            }
            if (Text(req, "PKCS10") != null)
            {
                p.Record.Pkcs10 = Convert.FromBase64String(Text(req, "PKCS10"));
                p.Subject = p.Subject ?? CertificationService.ReadCsr(p.Record.Pkcs10).GetCertificationRequestInfo().Subject;
            }
            else
            {
                if (p.Subject == null) throw CertificationService.Fail("Subject DN or PKCS#10 is required");
                p.Record.Key = m_certs.Ca.NewKeyPair();
                p.Record.Password = p.Record.Password ?? CertificationService.NewPassword();
                p.Record.Pkcs10 = new Pkcs10CertificationRequest("SHA256WithRSA", p.Subject, p.Record.Key.Public, null, p.Record.Key.Private).GetEncoded();
            }
            m_pending[p.Id] = p;
            return p;
        }

        private string Issued(KeyRecord rec)
        {
            return "<ResponseData><Certificate>" + CertificationService.Pem(rec.Cert) + "</Certificate><PKCS7>" + Convert.ToBase64String(m_certs.Pkcs7(rec.Cert)) + "</PKCS7>"
                + (rec.Key == null ? "" : "<PKCS12>" + Convert.ToBase64String(m_certs.Ca.Pkcs12(rec.Key, rec.Cert, rec.Password)) + "</PKCS12>") + "</ResponseData>";
        }

        private static void Update(User u, XmlElement req)
        {
            u.Name = Text(req, "UserName") ?? u.Name;
            u.Email = Text(req, "EmailAddress") ?? u.Email;
            u.Mobile = Text(req, "MobileNumber") ?? u.Mobile;
            u.Status = Text(req, "UserStatus") ?? u.Status;
            string device = Text(req, "DeviceID");
            if (device != null && !u.Devices.Contains(device)) u.Devices.Add(device);
        }

        private static string Users(IEnumerable<User> users)
        {
            StringBuilder sb = new StringBuilder("<Users>");
            foreach (User u in users)
                sb.Append("<User><OrininatorID>").Append(Esc(u.Originator)).Append("</OrininatorID><ProfileID>").Append(Esc(u.Profile)).Append("</ProfileID><UserID>")
                  .Append(Esc(u.Id)).Append("</UserID><UserName>").Append(Esc(u.Name)).Append("</UserName><UserEmail>").Append(Esc(u.Email)).Append("</UserEmail><UserMobile>")
                  .Append(Esc(u.Mobile)).Append("</UserMobile><UserStatus>").Append(Esc(u.Status)).Append("</UserStatus><CreatedAt>").Append(u.Created)
                  .Append("</CreatedAt><LastUpdatedAt>").Append(u.Updated).Append("</LastUpdatedAt></User>");
            return sb.Append("</Users>").ToString();
        }

        private static string Devices(User u)
        {
            return "<UserDevices>" + string.Concat(u.Devices.Select(d => "<Device><DeviceID>" + Esc(d) + "</DeviceID><DeviceName>" + Esc(d) + "</DeviceName></Device>")) + "</UserDevices>";
        }

        private static string Text(XmlNode n, string localName) { return CertificationService.Text(n, localName); }
        private static string Esc(string s) { return Exchange.SecurityElementEscape(s); }
    }
}
