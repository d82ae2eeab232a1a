/*
 * Drives RA registration requests against the in-process server that ServerFixture starts, sharing
 * one fixture across all tests of the class. Send posts each request to the adss/ra path and fails
 * the test on any unsuccessful reply, so later steps can assume that earlier ones took effect. The
 * user test chains register, update, get and get-devices calls on one user ID, and the certificate
 * test polls a pending transaction until it completes.
 */
using System.IO;
using System.Linq;
using Com.Dallanix.ADSS.Client.API.RA;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Xunit;

namespace AdssServer.Tests
{
    // RA registration (RegistrationRequest) against the stand-in.
    public class CertificationRaTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture m_fx;

        public CertificationRaTests(ServerFixture fx) { m_fx = fx; }

        private RegistrationResponse Send(RegistrationRequest r)
        {
            RegistrationResponse rsp = (RegistrationResponse)r.Send(m_fx.Url("adss/ra"));
            // Passing GetErrorMessage as the assertion message puts the server's reason into the
            // failure output.
            Assert.True(rsp.IsSuccessful(), rsp.GetErrorMessage());
            return rsp;
        }

        [Fact]
        public void UsersAreRegisteredUpdatedAndGetTheirDevices()
        {
            RegistrationRequest register = new RegistrationRequest("tester", RegistrationRequest.REQUEST_TYPE_REGISTER_USER, "una", "+3100000001");
            register.SetUserName("Una");
            Assert.Equal("+3100000001", Send(register).GetUsers().Single().userMobile);

            // In this update, the fourth constructor argument is the value that the get request
            // below must read back as userStatus.
            RegistrationRequest update = new RegistrationRequest("tester", RegistrationRequest.REQUEST_TYPE_UPDATE_USER, "una", "SUSPENDED");
            update.SetDeviceID("phone-1");
            Send(update);

            RegistrationRequest get = new RegistrationRequest("tester", RegistrationRequest.REQUEST_TYPE_GET_USER);
            get.SetUserID("una");
            Assert.Equal("SUSPENDED", Send(get).GetUsers().Single().userStatus);
            RegistrationRequest devices = new RegistrationRequest("tester", RegistrationRequest.REQUEST_TYPE_GET_USER_DEVICES);
            devices.SetUserID("una");
            // The device ID that was set on the update is the one that must now be listed for the
            // user.
            Assert.Equal("phone-1", Send(devices).GetDevices().Single().deviceID);
        }

        [Fact]
        public void CreateIsPendingUntilStatusGivesCertificateAndBinaryPkcs12()
        {
            RegistrationRequest create = new RegistrationRequest("tester", RegistrationRequest.REQUEST_TYPE_CREATE_CERTIFICATE, "ra-key");
            create.SetProfileId("ra-profile");
            create.SetSubjectDN("CN=Ra User, O=Example");   // names after ", " are trimmed
            create.SetPkcs12Password("pw");
            // While the status is Pending, the create reply gives a transaction ID that the status
            // request uses in place of a certificate.
            RegistrationResponse pending = Send(create);
            Assert.Equal("Pending", pending.GetStatus());

            RegistrationRequest status = new RegistrationRequest("tester", RegistrationRequest.REQUEST_TYPE_STATUS);
            status.SetTransactionID(pending.GetTransactionId());
            // The same status request is sent twice. The test expects the first poll to be still
            // Pending and only the second to be Success, so dropping a poll makes it fail.
            Assert.Equal("Pending", Send(status).GetStatus());
            RegistrationResponse done = Send(status);
            Assert.Equal("Success", done.GetStatus());

            X509Certificate cert = new X509CertificateParser().ReadCertificate(done.GetCertificate().GetRawCertData());
            // BouncyCastle prints the DN with a bare comma between attributes.
            Assert.Equal("CN=Ra User,O=Example", cert.SubjectDN.ToString());
            // The issued certificate must appear in the PKCS#7 bundle and also as the key entry of
            // the PKCS#12, which opens with the password set on the create request.
            Assert.Contains(cert, new X509CertificateParser().ReadCertificates(done.GetPKCS7()).Cast<X509Certificate>());
            Pkcs12Store p12 = new Pkcs12StoreBuilder().Build();
            p12.Load(new MemoryStream(done.GetPKCS12()), "pw".ToCharArray());
            Assert.Equal(cert, p12.GetCertificate(p12.Aliases.Cast<string>().First(p12.IsKeyEntry)).Certificate);

            // a subject DN attribute without an element name is reported, not sent as no request
            RegistrationRequest unmapped = new RegistrationRequest("tester", RegistrationRequest.REQUEST_TYPE_CREATE_CERTIFICATE, "ra-key-2");
            unmapped.SetProfileId("ra-profile");
            unmapped.SetSubjectDN("CN=Ra User, XYZ=Example");
            Assert.Throws<System.ArgumentException>(() => unmapped.Send(m_fx.Url("adss/ra")));
        }
    }
}
