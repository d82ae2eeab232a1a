/*
 * Exercises certification requests in XML and CMC modes against the in-process server. The
 * fixture's CA object is used both to make key pairs and to check the server's effect, such as
 * trust after revocation and the list of revoked serials. Csr builds a signed PKCS#10 and returns
 * its key pair, so a test can compare that key with the issued certificate's key, while Bc and
 * FromPkcs7 turn returned certificates into BouncyCastle ones for comparison. Several tests send a
 * sequence of requests for one user ID, where each step relies on the server state that the
 * previous step left.
 */
using System.IO;
using System.Linq;
using Com.Dallanix.ADSS.Client.API;
using Com.Dallanix.ADSS.Client.API.Certification;
using Com.Dallanix.ADSS.Client.API.Certification.CMC;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Xunit;
using SysCert = System.Security.Cryptography.X509Certificates.X509Certificate;

namespace AdssServer.Tests
{
    // Certification requests (XML and CMC) against the stand-in.
    public class CertificationTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture m_fx;

        public CertificationTests(ServerFixture fx) { m_fx = fx; }

        /// <summary>
        /// XML-mode requests go to adss/certification; the CMC tests call Send themselves with the
        /// adss/certification/cmc path.
        /// </summary>
        private CertificationResponse Send(CertificationRequest r) { return (CertificationResponse)r.Send(m_fx.Url("adss/certification")); }

        private byte[] Csr(string dn, out AsymmetricCipherKeyPair key)
        {
            key = m_fx.Server.Ca.NewKeyPair();
            // The PKCS#10 is signed SHA256WithRSA with the new private key, and null adds no
            // attributes.
            return new Pkcs10CertificationRequest("SHA256WithRSA", new X509Name(dn), key.Public, null, key.Private).GetEncoded();
        }

        /// <summary>
        /// The raw DER is re-parsed so that equality checks and DN strings follow BouncyCastle's
        /// rules.
        /// </summary>
        private static X509Certificate Bc(SysCert c) { return new X509CertificateParser().ReadCertificate(c.GetRawCertData()); }

        private static X509Certificate FromPkcs7(byte[] p7, string subject)
        {
            // This matches on the BouncyCastle subject string, for example "CN=Cmc FULL", and
            // First throws if no certificate in the bundle has that subject.
            return new X509CertificateParser().ReadCertificates(p7).Cast<X509Certificate>().First(c => c.SubjectDN.ToString() == subject);
        }

        [Fact]
        public void XmlCreateFromPkcs10IssuesThenRevokeRevokes()
        {
            AsymmetricCipherKeyPair key;
            CertificationRequest create = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_CREATE_CERTIFICATE, "alice");
            create.SetProfileId("profile-1");
            create.SetPKCS10(Csr("CN=Alice,O=Example", out key));
            CertificationResponse issued = Send(create);
            Assert.True(issued.IsSuccessful(), issued.GetErrorMessage());
            X509Certificate cert = Bc(issued.GetCertificate());
            Assert.Equal("CN=Alice,O=Example", cert.SubjectDN.ToString());
            // A matching public key shows that the server certified the CSR's key.
            Assert.Equal(key.Public, cert.GetPublicKey());

            // For REVOKE, the constructor takes the issued certificate itself in place of a user
            // ID.
            CertificationRequest revoke = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_REVOKE, issued.GetCertificate());
            revoke.SetProfileId("profile-1");
            Assert.True(Send(revoke).IsSuccessful());
            string reason;
            // The CA must now report the certificate as not trusted, which shows that the
            // revocation reached the CA's state and not only the reply.
            Assert.False(m_fx.Server.Ca.IsTrusted(cert, out reason));
        }

        [Fact]
        public void XmlCreateRefusesPkcs10WithBrokenSignature()
        {
            AsymmetricCipherKeyPair key;
            byte[] csr = Csr("CN=Mallory", out key);
            // The last byte of a DER-encoded PKCS#10 lies in its signature bit string, so flipping
            // its low bit breaks the signature while the structure still parses.
            csr[csr.Length - 1] ^= 1;
            CertificationRequest create = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_CREATE_CERTIFICATE, "mallory");
            create.SetProfileId("profile-1");
            create.SetPKCS10(csr);
            CertificationResponse r = Send(create);
            Assert.False(r.IsSuccessful());
            Assert.Contains("PKCS#10", r.GetErrorMessage());
        }

        [Fact]
        public void XmlServerKeyGenerationReturnsPkcs12ThenRenewAndChangePassword()
        {
            CertificationRequest create = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_CREATE_CERTIFICATE, "bob");
            create.SetProfileId("profile-1");
            // No CSR is given, so the key comes back inside a PKCS#12, and the subject comes from
            // the overridden profile attribute.
            create.OverrideProfileAttribute(CertificationRequest.SUBJECT_DN, "CN=Bob, Jr.,O=Example");
            create.SetPkcs12Password("old-pw");
            CertificationResponse created = Send(create);
            Assert.True(created.IsSuccessful(), created.GetErrorMessage());
            Pkcs12Store p12 = new Pkcs12StoreBuilder().Build();
            p12.Load(new MemoryStream(created.GetPKCS12()), "old-pw".ToCharArray());
            X509Certificate cert = p12.GetCertificate(p12.Aliases.Cast<string>().First(p12.IsKeyEntry)).Certificate;
            Assert.Equal(Bc(created.GetCertificate()), cert);
            // The comma inside "Bob, Jr." must stay part of the common name rather than split the
            // DN.
            Assert.Equal("Bob, Jr.", cert.SubjectDN.GetValueList(X509Name.CN)[0]);

            CertificationResponse renewed = Send(new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_RENEW_CERTIFICATE, "bob"));
            Assert.True(renewed.IsSuccessful(), renewed.GetErrorMessage());
            // Renewal must give a new serial number and keep the public key, while the rekey below
            // must change the key.
            Assert.NotEqual(cert.SerialNumber, Bc(renewed.GetCertificate()).SerialNumber);
            Assert.Equal(cert.GetPublicKey(), Bc(renewed.GetCertificate()).GetPublicKey());

            CertificationResponse rekeyed = Send(new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_REKEY_CERTIFICATE, "bob"));
            Assert.NotEqual(cert.GetPublicKey(), Bc(rekeyed.GetCertificate()).GetPublicKey());

            CertificationRequest change = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_CHANGE_PASSWORD, "bob");
            change.SetPkcs12Password("wrong");
            change.SetPkcs12NewPassword("new-pw");
            // A wrong current password must be refused, and a fresh request is then built for the
            // correct attempt.
            Assert.False(Send(change).IsSuccessful());
            change = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_CHANGE_PASSWORD, "bob");
            change.SetPkcs12Password("old-pw");
            change.SetPkcs12NewPassword("new-pw");
            CertificationResponse changed = Send(change);
            Assert.Equal("new-pw", changed.GetPkcs12Password());
            // Load throws if the password does not open the store, so this line checks the new
            // password without an Assert.
            new Pkcs12StoreBuilder().Build().Load(new MemoryStream(changed.GetPKCS12()), "new-pw".ToCharArray());
        }

        [Fact]
        public void XmlImportedKeyIsRecoveredOnlyWhileAuthorisedAndUntilDeleted()
        {
            AsymmetricCipherKeyPair key = m_fx.Server.Ca.NewKeyPair();
            // The certificate is issued by the fixture's CA directly rather than through a
            // request, and it is then imported with its key as a PKCS#12.
            X509Certificate cert = m_fx.Server.Ca.Issue(new X509Name("CN=Carol"), key.Public, false, null);
            CertificationRequest import = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_IMPORT_CERTIFICATE, "carol");
            import.SetPKCS12(m_fx.Server.Ca.Pkcs12(key, cert, "pw"));
            import.SetPkcs12Password("pw");
            Assert.True(Send(import).IsSuccessful());

            Assert.True(Send(new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_UNAUTHORIZE_CERTIFICATE, "carol")).IsSuccessful());
            // The same recover request is sent three times, and each outcome follows the
            // authorisation state: refused while unauthorised, granted after authorisation, and
            // refused after deletion.
            CertificationRequest recover = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_RECOVER_KEY, "carol");
            recover.SetPkcs12Password("pw");
            Assert.False(Send(recover).IsSuccessful());
            Assert.True(Send(new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_AUTHORIZE_CERTIFICATE, "carol")).IsSuccessful());
            CertificationResponse recovered = Send(recover);
            Pkcs12Store p12 = new Pkcs12StoreBuilder().Build();
            p12.Load(new MemoryStream(recovered.GetPKCS12()), "pw".ToCharArray());
            // The recovered private key must equal the one that was imported.
            Assert.Equal(key.Private, p12.GetKey(p12.Aliases.Cast<string>().First(p12.IsKeyEntry)).Key);

            Assert.True(Send(new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_DELETE_CERTIFICATE, "carol")).IsSuccessful());
            Assert.False(Send(recover).IsSuccessful());
        }

        [Fact]
        public void XmlProfileInfoNamesTheProfile()
        {
            // For this request type the third argument is the profile name, which the reply's
            // profile info must echo.
            CertificationResponse r = Send(new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_GET_PROFILE_INFO, "profile-7"));
            Assert.True(r.IsSuccessful(), r.GetErrorMessage());
            Assert.Equal("profile-7", r.GetProfileInfo().GetProfileName());
        }

        [Theory]
        [InlineData("FULL")]
        [InlineData("SIMPLE")]
        public void CmcEnrollmentIssuesFromPkcs10(string mode)
        {
            AsymmetricCipherKeyPair key;
            CertificationRequest create = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_CREATE_CERTIFICATE, "cmc-" + mode);
            create.SetRequestMode(CertificationRequest.CMC);
            // The theory runs once for FULL and once for SIMPLE, and the same mode string also
            // goes into the CMC request and response constructors below.
            create.SetCmcRequestMode(mode);
            byte[] pkcs10 = Csr("CN=Cmc " + mode, out key);
            create.SetPKCS10(pkcs10);
            CertificationResponse r = (CertificationResponse)create.Send(m_fx.Url("adss/certification/cmc"));
            Assert.True(r.IsSuccessful(), r.GetErrorMessage());
            // The certificate is picked out of the returned PKCS#7 by subject, and it must carry
            // the CSR's public key.
            Assert.Equal(key.Public, FromPkcs7(r.GetPKCS7(), "CN=Cmc " + mode).GetPublicKey());

            // a parsed request or response encodes as the bytes it was read from
            byte[] request = new CmcEnrollmentRequest(pkcs10, mode).GetEncoded();
            Assert.Equal(request, new CmcEnrollmentRequest(request).GetEncoded());
            // The response object is built from the PKCS#7 the server returned and is then
            // re-parsed from its own encoding.
            byte[] response = new CmcEnrollmentResponse(r.GetPKCS7(), mode).GetEncoded();
            Assert.Equal(response, new CmcEnrollmentResponse(response).GetEncoded());
        }

        [Fact]
        public void CmcRevocationRevokesOnlyWhatTheCaIssued()
        {
            AsymmetricCipherKeyPair key;
            // This certificate comes straight from the fixture's CA, without an enrolment, and the
            // server is expected to refuse to revoke it.
            X509Certificate cert = m_fx.Server.Ca.Issue(new X509Name("CN=Not via stand-in"), m_fx.Server.Ca.NewKeyPair().Public, false, null);
            CertificationRequest revoke = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_REVOKE, cert.SerialNumber.ToString());
            revoke.SetRequestMode(CertificationRequest.CMC);
            // In CMC mode, revocation names the certificate by its decimal serial number and
            // issuer DN rather than by passing the certificate.
            revoke.SetIssuerDN(m_fx.Server.Ca.CaCert.SubjectDN.ToString());
            Assert.False(revoke.Send(m_fx.Url("adss/certification/cmc")).IsSuccessful());

            CertificationRequest create = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_CREATE_CERTIFICATE, "cmc-rev");
            create.SetRequestMode(CertificationRequest.CMC);
            create.SetPKCS10(Csr("CN=Cmc Revoke", out key));
            cert = FromPkcs7(((CertificationResponse)create.Send(m_fx.Url("adss/certification/cmc"))).GetPKCS7(), "CN=Cmc Revoke");
            revoke = new CertificationRequest("tester", CertificationRequest.REQUEST_TYPE_REVOKE, cert.SerialNumber.ToString());
            revoke.SetRequestMode(CertificationRequest.CMC);
            revoke.SetIssuerDN(m_fx.Server.Ca.CaCert.SubjectDN.ToString());
            Response rsp = revoke.Send(m_fx.Url("adss/certification/cmc"));
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            // A successful revocation must also appear in the CA's Revoked map, keyed by serial
            // number.
            Assert.True(m_fx.Server.Ca.Revoked.ContainsKey(cert.SerialNumber));
        }
    }
}
