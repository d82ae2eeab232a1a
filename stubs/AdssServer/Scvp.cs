// Part of the ADSS server stand-in (see AdssServer.cs): SCVP (RFC 5055) certificate validation.
// The request (a ContentInfo, or a SignedData when the client signs it) is read with the client
// tree's own ScvpValidationRequest parser; each certificate is checked against the test CA and the
// answer is encoded with the tree's ScvpValidationResponse and ASN1.CertReply.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Com.Dallanix.ADSS.Client.API.SCVP;
using Com.Dallanix.ADSS.Client.API.SCVP.ASN1;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using CertReply = Com.Dallanix.ADSS.Client.API.SCVP.ASN1.CertReply;
using SysCert = System.Security.Cryptography.X509Certificates.X509Certificate;

namespace AdssServer
{
    public class ScvpService
    {
        private const int ReplySuccess = 0, ReplyCertPathNotValid = 6;
        private readonly TestCa m_ca;
        private readonly Verifier m_verifier;

        public ScvpService(TestCa ca, Verifier verifier) { m_ca = ca; m_verifier = verifier; }

        public bool Serve(Exchange ex)
        {
            if (!ex.ContentType.StartsWith("application/scvp-", StringComparison.OrdinalIgnoreCase)) return false;
            ScvpValidationResponse rsp;
            try { rsp = Validate(RequestBytes(ex.Body)); }
            catch (Exception e)
            {
                rsp = new ScvpValidationResponse(1, DateTime.Now, ScvpResponse.UNABLE_TO_DECODE);
                rsp.SetErrorMessage(e.Message);
            }
            byte[] body = Com.Dallanix.ADSS.Client.API.Util.Util.GetContentInfo(rsp.GetEncoded(), ScvpResponse.SCVP_RESPONSE_OID);
            ex.ReplyBytes(body, "application/scvp-cv-response");
            return true;
        }

        /// <summary>The CVRequest inside the ContentInfo; a signed one must carry a valid signature.</summary>
        private static byte[] RequestBytes(byte[] body)
        {
            ContentInfo ci = ContentInfo.GetInstance(Asn1Object.FromByteArray(body));
            if (ci.ContentType.Id == ScvpRequest.SCVP_REQUEST_OID) return ci.Content.ToAsn1Object().GetEncoded(Asn1Encodable.Der);
            CmsSignedData signed = new CmsSignedData(body);
            foreach (SignerInformation s in signed.GetSignerInfos().GetSigners())
            {
                Org.BouncyCastle.X509.X509Certificate cert = signed.GetCertificates("Collection").GetMatches(s.SignerID).Cast<Org.BouncyCastle.X509.X509Certificate>().FirstOrDefault();
                if (cert == null || !s.Verify(cert)) throw new CmsException("signature on the SCVP request does not verify");
            }
            return (byte[])signed.SignedContent.GetContent();
        }

        private ScvpValidationResponse Validate(byte[] request)
        {
            ScvpValidationRequest req = new ScvpValidationRequest(request);
            ScvpValidationResponse rsp = new ScvpValidationResponse(1, DateTime.Now, ScvpResponse.OKAY);
            string hashOid = req.GetHashAlgorithm() ?? "1.3.14.3.2.26";
            rsp.SetHashAlgorithm(hashOid);
            if (req.IsFullRequestInResponse()) rsp.SetFullRequest(request);
            else rsp.SetRequestHash(DigestUtilities.CalculateDigest(hashOid, request));
            if (req.GetNonce() != null) rsp.SetResNonce(req.GetNonce());
            if (req.GetRequestorRef() != null) foreach (DictionaryEntry e in req.GetRequestorRef()) rsp.AddRequestorRef((string)e.Key, (string)e.Value);
            if (req.GetRequestorName() != null) foreach (DictionaryEntry e in req.GetRequestorName()) rsp.AddRequestorName((string)e.Key, (string)e.Value);
            if (req.GetRequestorText() != null) rsp.SetRequestorText(req.GetRequestorText());
            if (!string.IsNullOrEmpty(req.GetValidationPolicyRef()))
            {
                rsp.SetResponseValidationPolicy(req.GetValidationPolicyRef());
                rsp.SetBasicValidationAlgorithmOID(req.GetBasicValidationAlgorithmOID() ?? Constants.id_svp_basicValAlg);
            }
            List<string> wantBacks = req.GetWantBacks() != null && req.GetWantBacks().Count > 0 ? req.GetWantBacks() : new List<string> { Constants.id_swb_pkc_cert };
            // Only the first requested check is kept, and every reply reports just that one. RFC
            // 5055 has the server answer each check the client asked for.
            string check = req.GetCertChecks() != null && req.GetCertChecks().Count > 0 ? req.GetCertChecks()[0] : Constants.id_stc_build_status_checked_pkc_path;
            List<CertReply> replies = new List<CertReply>();
            foreach (SysCert cert in req.GetCertToValidate())
            {
                Outcome o = m_verifier.ValidateCertificate("1", cert.GetRawCertData());
                CertReply reply = new CertReply();
                reply.SetCertificate(cert);
                reply.SetReplyStatus(o.Valid ? ReplySuccess : ReplyCertPathNotValid);
                reply.SetReplyValidationTime(DateTime.Now);
                reply.SetReplyCheckOID(check);
                reply.SetReplyCheckStatus(o.Valid ? 0 : 1);
                reply.SetNextUpdate(DateTime.Now.AddDays(1));
                foreach (string w in wantBacks) reply.AddWantBack(w);
                if (o.Cert != null)
                {
                    reply.SetTargetCertChain(m_verifier.Chain(o.Cert).Select(c => new SysCert(c.GetEncoded())).ToList());
                    reply.SetRevocationInfos(new List<Hashtable> { new Hashtable { { CertReply.REVOCATION_TYPE_CRL, m_ca.Crl().GetEncoded() } } });
                }
                // RFC 5055 basic validation errors (id-bvae): expired 1, noValidCertPath 4, revoked 5
                if (!o.Valid && o.Cert != null)
                    reply.AddValidationError(Constants.id_svp_basicValAlg + (m_ca.Revoked.ContainsKey(o.Cert.SerialNumber) ? ".5" : !o.Cert.IsValidNow ? ".1" : ".4"));
                replies.Add(reply);
            }
            rsp.SetReplyObjects(replies);
            return rsp;
        }
    }
}
