using System;
using Com.Dallanix.ADSS.Client.API.Certification;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Xunit;
using SysCert = System.Security.Cryptography.X509Certificates.X509Certificate;

namespace AdssServer.Tests
{
    public class CertificationTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture m_fx;

        public CertificationTests(ServerFixture fx) { m_fx = fx; }

        private CertificationResponse Send(CertificationRequest r) { return (CertificationResponse)r.Send(m_fx.Url("adss/certification")); }

        [Fact]
        public void XmlCreateFromPkcs10IssuesThenRevokeRevokes()
        {
            AsymmetricCipherKeyPair key = m_fx.Server.Ca.NewKeyPair();
            byte[] csr = new Pkcs10CertificationRequest("SHA256WithRSA", new X509Name("CN=Alice,O=Example"), key.Public, null, key.Private).GetEncoded();
            CertificationRequest create = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_CREATE_CERTIFICATE, "alice");
            create.SetProfileId("profile-1");
            create.SetPKCS10(csr);
            CertificationResponse issued = Send(create);
            Assert.True(issued.IsSuccessful(), issued.GetErrorMessage());
            X509Certificate cert = new X509CertificateParser().ReadCertificate(issued.GetCertificate().GetRawCertData());
            Assert.Equal("CN=Alice,O=Example", cert.SubjectDN.ToString());
            cert.Verify(m_fx.Server.Ca.CaCert.GetPublicKey());

            CertificationRequest revoke = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_REVOKE, new SysCert(cert.GetEncoded()));
            revoke.SetProfileId("profile-1");
            Assert.True(Send(revoke).IsSuccessful());
            string reason;
            Assert.False(m_fx.Server.Ca.IsTrusted(cert, out reason));
        }

        [Fact]
        public void XmlCreateRefusesPkcs10WithBrokenSignature()
        {
            AsymmetricCipherKeyPair key = m_fx.Server.Ca.NewKeyPair();
            byte[] csr = new Pkcs10CertificationRequest("SHA256WithRSA", new X509Name("CN=Mallory"), key.Public, null, key.Private).GetEncoded();
            csr[csr.Length - 1] ^= 1;
            CertificationRequest create = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_CREATE_CERTIFICATE, "mallory");
            create.SetProfileId("profile-1");
            create.SetPKCS10(csr);
            CertificationResponse r = Send(create);
            Assert.False(r.IsSuccessful());
            Assert.Contains("PKCS#10", r.GetErrorMessage());
        }
    }
}
