/*
 * Builds a self-signed RSA certificate and its private key in memory with BouncyCastle, then hands
 * it to .NET as an X509Certificate2. The key generation and the certificate signature share one
 * SecureRandom. The certificate and its key are packed into a PKCS#12 blob and reloaded, so the
 * result carries a usable private key.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace AdssClient.Tests
{
    // A throw-away self-signed RSA certificate with its private key, made in memory for a test.
    static class TestCertificate
    {
        public static X509Certificate2 Create()
        {
            var random = new SecureRandom();
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();
            var generator = new X509V3CertificateGenerator();
            var name = new X509Name("CN=Test Signer");
            // The local clock's tick count is the serial, so certificates made at different
            // instants get different serials.
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            // Validity runs from one day before to one day after the call, so the certificate is
            // current when made and expires soon after.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(pair.Public);
            Org.BouncyCastle.X509.X509Certificate cert = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));

            var store = new Pkcs12StoreBuilder().Build();
            // One entry under the alias "k" pairs the private key with a chain of just this
            // certificate.
            store.SetKeyEntry("k", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
            var pfx = new MemoryStream();
            store.Save(pfx, "pw".ToCharArray(), random);
            // Exportable lets the private key be exported again from the returned certificate. The
            // password must match the one the PKCS#12 was saved with.
            return new X509Certificate2(pfx.ToArray(), "pw", X509KeyStorageFlags.Exportable);
        }
    }
}
