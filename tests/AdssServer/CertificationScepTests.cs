/*
 * Exercises ScepRequest and ScepResponse against the in-process ADSS server that ServerFixture
 * starts. CA certificate and capability queries go by GET to the base URL. Enrolment (PKCSReq)
 * goes once to the explicit PKIOperation URL and once by GET. A GetCert then fetches the issued
 * certificate by issuer and serial, and a GetCert for an unknown serial must fail. Keys and the
 * expected CA certificate come from the server's own Ca, so results can be compared byte for byte.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Com.Dallanix.ADSS.Client.API.RA;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Xunit;
using SysCert = System.Security.Cryptography.X509Certificates.X509Certificate;
using SysPublicKey = System.Security.Cryptography.X509Certificates.PublicKey;

namespace AdssServer.Tests
{
    // SCEP (ScepRequest) against the stand-in: the CA queries by GET, PKIOperation by POST and GET.
    public class CertificationScepTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture m_fx;

        public CertificationScepTests(ServerFixture fx) { m_fx = fx; }

        private static SysPublicKey PublicKey(AsymmetricCipherKeyPair key)
        {
            // Takes the content of the SubjectPublicKeyInfo bit string, which for RSA is the
            // encoded modulus and exponent without the algorithm wrapper.
            byte[] rsa = Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(key.Public).PublicKeyData.GetBytes();
            // Rewraps those key bytes as a System PublicKey under the RSA OID with encoded
            // parameters, which is the form the ScepRequest constructor takes.
            return new SysPublicKey(new Oid("1.2.840.113549.1.1.1"), new AsnEncodedData(new byte[] { 5, 0 }), new AsnEncodedData(rsa));
        }

        [Fact]
        public void GetCaCertAndCapsByGet()
        {
            ScepRequest caCert = new ScepRequest(ScepRequest.OPERATION_TYPE_GETCACERT);
            caCert.SetRequestMethod(ScepRequest.GET);
            ScepResponse cert = (ScepResponse)caCert.Send(m_fx.BaseUrl);
            Assert.True(cert.IsSuccessful(), cert.GetErrorMessage());
            // The returned CA/RA certificate must be exactly the server's CA certificate.
            Assert.Equal(m_fx.Server.Ca.CaCert.GetEncoded(), cert.GetCaRaCertificate().GetRawCertData());

            ScepRequest caps = new ScepRequest(ScepRequest.OPERATION_TYPE_GETCACAPS);
            caps.SetRequestMethod(ScepRequest.GET);
            Assert.Contains("POSTPKIOperation", ((ScepResponse)caps.Send(m_fx.BaseUrl)).GetCACaps());
        }

        [Fact]
        public void PkcsReqIsIssuedThenGetCertFetchesIt()
        {
            AsymmetricCipherKeyPair key = m_fx.Server.Ca.NewKeyPair();
            SysCert ca = new SysCert(m_fx.Server.Ca.CaCert.GetEncoded());
            // A GUID gives a 16-byte sender nonce, and the response must echo it back as the
            // recipient nonce.
            byte[] nonce = Guid.NewGuid().ToByteArray();
            ScepRequest enrol = new ScepRequest(PublicKey(key), key.Private, ca, "CN=Scep Device, O=Example", "tx-1", nonce);
            enrol.SetChallengePassword("secret");
            ScepResponse issued = (ScepResponse)enrol.Send(m_fx.Url("adss/ra/scep?operation=PKIOperation"));
            Assert.True(issued.IsSuccessful(), issued.GetErrorMessage());
            // In SCEP, pkiStatus 0 means SUCCESS.
            Assert.Equal(0, issued.GetPkiStatus());
            Assert.Equal("tx-1", issued.GetTransactionID());
            Assert.Equal(nonce, issued.GetRecipientNonce());
            // BouncyCastle prints the DN with no space after the comma, so the requested "CN=Scep
            // Device, O=Example" is matched in that form. Single also requires exactly one such
            // certificate among those returned.
            X509Certificate cert = issued.GetIssuedCerts().Select(c => new X509CertificateParser().ReadCertificate(c.GetRawCertData()))
                .Single(c => c.SubjectDN.ToString() == "CN=Scep Device,O=Example");
            // The issued certificate must certify the same key that signed the request.
            Assert.Equal(key.Public, cert.GetPublicKey());

            // the same PKCSReq by GET: its Base64 message (a few KB) holds '+', which must reach the server escaped
            ScepRequest enrolByGet = new ScepRequest(PublicKey(key), key.Private, ca, "CN=Scep Device 2, O=Example", "tx-4", nonce);
            enrolByGet.SetChallengePassword("secret");
            enrolByGet.SetRequestMethod(ScepRequest.GET);
            // Sent by GET to the base URL instead of the explicit PKIOperation URL used above.
            ScepResponse issuedByGet = (ScepResponse)enrolByGet.Send(m_fx.BaseUrl);
            Assert.True(issuedByGet.IsSuccessful(), issuedByGet.GetErrorMessage());
            Assert.Contains(issuedByGet.GetIssuedCerts(), c => c.Subject.Contains("Scep Device 2"));

            // This constructor asks for an existing certificate by issuer DN and serial number,
            // with the serial written in decimal.
            ScepRequest get = new ScepRequest(PublicKey(key), key.Private, ca, m_fx.Server.Ca.CaCert.SubjectDN.ToString(), cert.SerialNumber.ToString(), "tx-2", nonce);
            get.SetRequestMethod(ScepRequest.GET);
            ScepResponse fetched = (ScepResponse)get.Send(m_fx.BaseUrl);
            Assert.True(fetched.IsSuccessful(), fetched.GetErrorMessage());
            // The fetched set must hold the exact encoding of the certificate issued by the first
            // enrolment.
            Assert.Contains(fetched.GetIssuedCerts(), c => c.GetRawCertData().SequenceEqual(cert.GetEncoded()));
        }

        [Fact]
        public void GetCertOfUnknownSerialFailsWithBadCertId()
        {
            AsymmetricCipherKeyPair key = m_fx.Server.Ca.NewKeyPair();
            // Serial 12345 names no certificate that this server has issued.
            ScepRequest get = new ScepRequest(PublicKey(key), key.Private, new SysCert(m_fx.Server.Ca.CaCert.GetEncoded()),
                m_fx.Server.Ca.CaCert.SubjectDN.ToString(), "12345", "tx-3", new byte[16]);
            ScepResponse r = (ScepResponse)get.Send(m_fx.Url("adss/ra/scep?operation=PKIOperation"));
            Assert.False(r.IsSuccessful());
            // In SCEP, pkiStatus 2 is FAILURE and failInfo 4 is badCertId.
            Assert.Equal(2, r.GetPkiStatus());
            Assert.Equal(4, r.GetFailInfo());
        }
    }
}
