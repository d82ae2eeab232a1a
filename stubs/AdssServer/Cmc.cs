// Part of the ADSS server stand-in (see AdssServer.cs): certification requests in CMC mode, a
// multipart POST whose "request" part holds the Base64 of a full CMC PKIData (enrollment or
// revocation) or of a bare PKCS#10 (simple enrollment). Read with the client's own CMC classes and
// answered, as Base64 text, with CmcEnrollmentResponse / CmcRevocationResponse.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Com.Dallanix.ADSS.Client.API.Certification.CMC;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using X509Name = Org.BouncyCastle.Asn1.X509.X509Name;

namespace AdssServer
{
    public class CmcService
    {
        private const int CmcSuccess = 0, CmcFailed = 2;
        private readonly CertificationService m_certs;

        public CmcService(CertificationService certs) { m_certs = certs; }

        public bool Serve(Exchange ex)
        {
            if (!ex.ContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase)) return false;
            List<MultipartBody.Part> parts = MultipartBody.Parse(ex.Body, ex.ContentType);
            MultipartBody.Part request = parts.FirstOrDefault(p => (p.Header("Content-Disposition") ?? "").Contains("name=\"request\""));
            if (request == null) return false;
            byte[] der = Convert.FromBase64String(Encoding.ASCII.GetString(request.Data));
            string kind;
            try { kind = CmcUtil.GetRequestType(der); }
            catch (InvalidCastException) { kind = Constant.SIMPLE_ENROLLMENT_REQUEST; }   // no CMS around it: a bare PKCS#10
            byte[] reply = kind == Constant.FULL_REVOKE_REQUEST ? Revoke(new CmcRevocationRequest(der)) : Enroll(der, kind);
            ex.ReplyText(Convert.ToBase64String(reply), "application/pkcs7-mime");
            return true;
        }

        private byte[] Enroll(byte[] der, string kind)
        {
            try
            {
                bool simple = kind == Constant.SIMPLE_ENROLLMENT_REQUEST;
                Pkcs10CertificationRequest csr = CertificationService.ReadCsr(simple ? der : new CmcEnrollmentRequest(der).getPkcs10());
                X509Certificate cert = m_certs.Issue(csr.GetCertificationRequestInfo().Subject, csr.GetPublicKey());
                return new CmcEnrollmentResponse(m_certs.Pkcs7(cert), simple ? Constant.SIMPLE_MODE : Constant.FULL_MODE).GetEncoded();
            }
            catch (Exception e) { return new CmcEnrollmentResponse(CmcFailed, e.Message).GetEncoded(); }
        }

        private byte[] Revoke(CmcRevocationRequest r)
        {
            X509Certificate cert;
            lock (m_certs.Issued) m_certs.Issued.TryGetValue(r.GetCertificateSerialNumber(), out cert);
            if (cert == null || !new X509Name(r.GetIssuerDN()).Equivalent(cert.IssuerDN))
                return new CmcRevocationResponse(CmcFailed, "No certificate " + r.GetCertificateSerialNumber() + " issued by " + r.GetIssuerDN()).GetEncoded();
            m_certs.Revoke(cert);
            return new CmcRevocationResponse(CmcSuccess).GetEncoded();
        }
    }
}
