// Part of the ADSS server stand-in: the test CA it creates at start, with a signing key and a
// time-stamping key issued by it. Nothing of it is kept on disk.
using System;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace AdssServer
{
    public class TestCa
    {
        public readonly SecureRandom Random = new SecureRandom();
        public readonly AsymmetricCipherKeyPair CaKey;
        public readonly X509Certificate CaCert;
        public readonly AsymmetricCipherKeyPair SignerKey;
        public readonly X509Certificate SignerCert;
        public readonly AsymmetricCipherKeyPair TsaKey;
        public readonly X509Certificate TsaCert;
        /// <summary>Serial numbers revoked by this CA, with the time of revocation.</summary>
        public readonly Dictionary<BigInteger, DateTime> Revoked = new Dictionary<BigInteger, DateTime>();
        private long m_serial = DateTime.UtcNow.Ticks;

        public TestCa()
        {
            CaKey = NewKeyPair();
            CaCert = Issue(new X509Name("CN=Test CA,O=ADSS stand-in"), CaKey.Public, true, null);
            SignerKey = NewKeyPair();
            SignerCert = Issue(new X509Name("CN=Test Signer,O=ADSS stand-in"), SignerKey.Public, false, null);
            TsaKey = NewKeyPair();
            TsaCert = Issue(new X509Name("CN=Test TSA,O=ADSS stand-in"), TsaKey.Public, false, KeyPurposeID.IdKPTimeStamping);
        }

        public AsymmetricCipherKeyPair NewKeyPair()
        {
            RsaKeyPairGenerator gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(Random, 2048));
            return gen.GenerateKeyPair();
        }

        /// <summary>Issues a certificate for the key under this CA (the CA's own when isCa and no CA yet), with the alternative names given.</summary>
        public X509Certificate Issue(X509Name subject, AsymmetricKeyParameter publicKey, bool isCa, KeyPurposeID extendedUsage, GeneralNames altNames = null)
        {
            X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.ValueOf(System.Threading.Interlocked.Increment(ref m_serial)));
            gen.SetIssuerDN(CaCert == null ? subject : CaCert.SubjectDN);
            gen.SetSubjectDN(subject);
            gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(DateTime.UtcNow.AddYears(isCa ? 10 : 2));
            gen.SetPublicKey(publicKey);
            gen.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(isCa));
            gen.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(isCa
                ? KeyUsage.KeyCertSign | KeyUsage.CrlSign
                : KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyEncipherment));
            if (extendedUsage != null)
                gen.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(extendedUsage));
            if (altNames != null)
                gen.AddExtension(X509Extensions.SubjectAlternativeName, false, altNames);
            return gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", CaKey.Private, Random));
        }

        /// <summary>True when the certificate was issued by this CA, is in its validity period and is not revoked.</summary>
        public bool IsTrusted(X509Certificate cert, out string reason)
        {
            reason = null;
            try { cert.Verify(CaCert.GetPublicKey()); }
            catch (Exception) { reason = "Certificate is not issued by a trusted CA"; return false; }
            if (!cert.IsValidNow) { reason = "Certificate is expired or not yet valid"; return false; }
            if (Revoked.ContainsKey(cert.SerialNumber)) { reason = "Certificate is revoked"; return false; }
            return true;
        }

        /// <summary>A CRL of this CA listing the revoked serial numbers.</summary>
        public X509Crl Crl()
        {
            X509V2CrlGenerator gen = new X509V2CrlGenerator();
            gen.SetIssuerDN(CaCert.SubjectDN);
            gen.SetThisUpdate(DateTime.UtcNow.AddMinutes(-1));
            gen.SetNextUpdate(DateTime.UtcNow.AddDays(1));
            lock (Revoked)
                foreach (KeyValuePair<BigInteger, DateTime> r in Revoked)
                    gen.AddCrlEntry(r.Key, r.Value, CrlReason.Unspecified);
            return gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", CaKey.Private, Random));
        }

        /// <summary>The key pair and certificate as a PKCS#12 file protected by the password.</summary>
        public byte[] Pkcs12(AsymmetricCipherKeyPair key, X509Certificate cert, string password)
        {
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("key", new AsymmetricKeyEntry(key.Private),
                new[] { new X509CertificateEntry(cert), new X509CertificateEntry(CaCert) });
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            store.Save(ms, (password ?? "").ToCharArray(), Random);
            return ms.ToArray();
        }
    }
}
