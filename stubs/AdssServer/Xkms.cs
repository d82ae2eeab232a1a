// Part of the ADSS server stand-in (see AdssServer.cs): XKMS 2.0 key validation. A ValidateRequest
// (or each one inside a CompoundRequest) carries the certificate, then its chain, in KeyInfo; the
// first certificate is checked against the test CA and the KeyBinding status is Valid or Invalid
// with the reasons behind it, plus the KeyInfo items the RespondWith list asks for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.X509;

namespace AdssServer
{
    public class XkmsService
    {
        private const string XkmsNs = "http://www.w3.org/2002/03/xkms#";
        private const string DsigNs = "http://www.w3.org/2000/09/xmldsig#";
        private readonly TestCa m_ca;
        private readonly Verifier m_verifier;

        public XkmsService(TestCa ca, Verifier verifier) { m_ca = ca; m_verifier = verifier; }

        public bool Serve(Exchange ex)
        {
            XmlElement req = ex.SoapPayload;
            if (req == null || req.NamespaceURI != XkmsNs || (req.LocalName != "ValidateRequest" && req.LocalName != "CompoundRequest")) return false;
            StringBuilder sb = new StringBuilder();
            if (req.LocalName == "ValidateRequest") sb.Append(Result(req, true));
            else
            {
                sb.Append("<ns3:CompoundResult xmlns:ns3=\"").Append(XkmsNs).Append("\" xmlns:ns2=\"").Append(DsigNs).Append("\"").Append(Attributes(req))
                  .Append(" ResultMajor=\"").Append(XkmsNs).Append("Success\">");
                foreach (XmlElement inner in req.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "ValidateRequest")) sb.Append(Result(inner, false));
                sb.Append("</ns3:CompoundResult>");
            }
            ex.ReplySoap(sb.ToString());
            return true;
        }

        private static string Attributes(XmlElement req)
        {
            return " Id=\"" + Guid.NewGuid().ToString("N") + "\"" + (req.HasAttribute("Id") ? " RequestId=\"" + Verifier.Esc(req.GetAttribute("Id")) + "\"" : "")
                + (req.HasAttribute("Service") ? " Service=\"" + Verifier.Esc(req.GetAttribute("Service")) + "\"" : "");
        }

        /// <summary>The ValidateResult for one ValidateRequest.</summary>
        private string Result(XmlElement req, bool root)
        {
            StringBuilder sb = new StringBuilder("<ns3:ValidateResult");
            if (root) sb.Append(" xmlns:ns3=\"").Append(XkmsNs).Append("\" xmlns:ns2=\"").Append(DsigNs).Append("\"");
            sb.Append(Attributes(req));
            List<XmlElement> certs = Verifier.All(req, "X509Certificate").Where(e => e.NamespaceURI == DsigNs).ToList();
            if (certs.Count == 0)
                return sb.Append(" ResultMajor=\"").Append(XkmsNs).Append("Sender\" ResultMinor=\"").Append(XkmsNs).Append("MessageNotSupported\"/>").ToString();
            Outcome o = m_verifier.ValidateCertificate("1", Convert.FromBase64String(certs[0].InnerText));
            sb.Append(" ResultMajor=\"").Append(XkmsNs).Append("Success\">");
            XmlElement opaque = Verifier.First(req, "OpaqueClientData");
            if (opaque != null) sb.Append("<ns3:OpaqueClientData><ns3:OpaqueData>").Append(Verifier.Esc(opaque.InnerText)).Append("</ns3:OpaqueData></ns3:OpaqueClientData>");
            sb.Append("<ns3:KeyBinding Id=\"").Append(Guid.NewGuid().ToString("N")).Append("\"><ns2:KeyInfo>").Append(KeyInfo(o, Verifier.All(req, "RespondWith").Select(e => e.InnerText.Trim()).ToList()))
              .Append("</ns2:KeyInfo>");
            foreach (XmlElement usage in Verifier.All(req, "KeyUsage")) sb.Append("<ns3:KeyUsage>").Append(Verifier.Esc(usage.InnerText)).Append("</ns3:KeyUsage>");
            sb.Append("<ns3:Status StatusValue=\"").Append(XkmsNs).Append(o.Valid ? "Valid" : "Invalid").Append("\">");
            // the four checks of XKMS 2.0 (3.5.2.1): each one either passed or names why it did not
            bool issued = o.Cert != null && IssuedByCa(o.Cert);
            bool revoked = o.Cert != null && m_ca.Revoked.ContainsKey(o.Cert.SerialNumber);
            Reason(sb, issued, "IssuerTrust");
            Reason(sb, issued, "Signature");
            Reason(sb, o.Cert != null && o.Cert.IsValidNow, "ValidityInterval");
            Reason(sb, issued && !revoked, "RevocationStatus");
            return sb.Append("</ns3:Status></ns3:KeyBinding></ns3:ValidateResult>").ToString();
        }

        private bool IssuedByCa(X509Certificate cert)
        {
            try { cert.Verify(m_ca.CaCert.GetPublicKey()); return true; }
            catch (Exception) { return false; }
        }

        private static void Reason(StringBuilder sb, bool passed, string what)
        {
            string element = passed ? "ValidReason" : "InvalidReason";
            sb.Append("<ns3:").Append(element).Append(">").Append(XkmsNs).Append(what).Append("</ns3:").Append(element).Append(">");
        }

        /// <summary>KeyInfo items asked for with RespondWith: key name, RSA key value, certificate, chain, CRL, OCSP.</summary>
        private string KeyInfo(Outcome o, List<string> respondWith)
        {
            if (o.Cert == null) return "";
            StringBuilder sb = new StringBuilder();
            Func<string, bool> asked = s => respondWith.Any(r => r.EndsWith("#" + s));
            if (asked("KeyName")) sb.Append("<ns2:KeyName>").Append(Verifier.Esc(o.Cert.SubjectDN.ToString())).Append("</ns2:KeyName>");
            RsaKeyParameters rsa = o.Cert.GetPublicKey() as RsaKeyParameters;
            if (asked("KeyValue") && rsa != null)
                sb.Append("<ns2:KeyValue><ns2:RSAKeyValue><ns2:Modulus>").Append(Convert.ToBase64String(rsa.Modulus.ToByteArrayUnsigned())).Append("</ns2:Modulus><ns2:Exponent>")
                  .Append(Convert.ToBase64String(rsa.Exponent.ToByteArrayUnsigned())).Append("</ns2:Exponent></ns2:RSAKeyValue></ns2:KeyValue>");
            List<string> data = new List<string>();
            if (asked("X509Chain")) data.AddRange(m_verifier.Chain(o.Cert).Select(c => "<ns2:X509Certificate>" + Convert.ToBase64String(c.GetEncoded()) + "</ns2:X509Certificate>"));
            else if (asked("X509Cert")) data.Add("<ns2:X509Certificate>" + Convert.ToBase64String(o.Cert.GetEncoded()) + "</ns2:X509Certificate>");
            foreach (KeyValuePair<string, object> item in m_verifier.ResponseItems(o, new[] { asked("X509CRL") ? "X509CRL" : null, asked("OCSP") ? "OCSP" : null }.Where(s => s != null)))
                data.Add("<ns2:" + (item.Key == "OCSP" ? "OCSP" : "X509CRL") + ">" + Convert.ToBase64String(((List<byte[]>)item.Value)[0]) + "</ns2:" + (item.Key == "OCSP" ? "OCSP" : "X509CRL") + ">");
            if (data.Count > 0) sb.Append("<ns2:X509Data>").Append(string.Concat(data)).Append("</ns2:X509Data>");
            return sb.ToString();
        }
    }
}
