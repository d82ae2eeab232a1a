/*
 * Builds a CMS signed-data structure around a supplied hash, signs it with the given private key
 * and certificate chain, and can later attach a timestamp token to it. The constructor takes the
 * hash, key and chain. Generate turns them into m_objSignedData, which GetSignature,
 * GetEncryptedDigest and EmbedTimeStamp all read, so Generate must run before any of them.
 * EmbedTimeStamp replaces m_objSignedData with a copy whose first signer carries the token, so
 * GetSignature called afterwards returns the timestamped encoding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Constants;
using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Cms;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Util;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
{
    /// <summary>
    /// One instance holds one signature; each call to Generate rebuilds m_objSignedData from
    /// scratch, discarding any timestamp embedded before it.
    /// </summary>
    public class PAdESSignature
    {
        /// <summary>
        /// The bytes the constructor receives as a_byteHash; Generate wraps them as the CMS content
        /// and digests them again for the signed message digest attribute.
        /// </summary>
        private byte[] m_byteArrHash = null;

        /// <summary>
        /// Holds a short algorithm name until Generate maps it in place to the CMS digest
        /// identifier; a second Generate call finds that identifier, matches none of the names and
        /// keeps it unchanged.
        /// </summary>
        private String m_strDigestAlgorithm = null;
        private List<byte[]> m_objCrls = null;
        private List<byte[]> m_objOcspResponses = null;
        /// <summary>
        /// Result of Generate, replaced wholesale by EmbedTimeStamp; null until Generate has run.
        /// </summary>
        private CmsSignedData m_objSignedData = null;
        private AsymmetricKeyParameter m_objPrivateKey = null;
        /// <summary>
        /// Index 0 must be the signer's certificate: Generate passes it to AddSigner and also puts
        /// every entry, index 0 included, into the certificate store, so an empty array fails at
        /// that index.
        /// </summary>
        private Org.BouncyCastle.X509.X509Certificate[] m_objCertChain = null;

        /// <summary>
        /// Defaults to enveloping; only a case-insensitive match with DETACHED makes Generate leave
        /// the content out, and any other value keeps it in.
        /// </summary>
        private String m_strSignatureType = Constants.Constants.ENVELOPING;

        private byte[] m_byteArrProductionPlace = null;
        private byte[] m_byteArrSignerRole = null;
        private byte[] m_byteArrCommitmentTypeIndication = null;
        private byte[] m_byteArrContentReference = null;

        private String m_strContentIdentifier = null;
        private String m_strSignaturePolicyOID = null;
        private String m_strSignaturePolicyURI = null;
        private String m_strSignaturePolicyUserNotice = null;

        private static String MESSAGE_DIGEST_OID = "1.2.840.113549.1.9.4";
        /// <summary>
        /// Used as a string by EmbedTimeStamp, while TIMESTAMP_TOKEN_OID below holds the same value
        /// as a DerObjectIdentifier.
        /// </summary>
        private static String TIMESTAMP_OID = "1.2.840.113549.1.9.16.2.14";

        private static DerObjectIdentifier COMPLETE_CERT_REF_OID = new DerObjectIdentifier("1.2.840.113549.1.9.16.2.21");
        private static DerObjectIdentifier TIMESTAMP_TOKEN_OID = new DerObjectIdentifier("1.2.840.113549.1.9.16.2.14");
        private static DerObjectIdentifier COMPLETE_REVOCATION_REF_OID = new DerObjectIdentifier("1.2.840.113549.1.9.16.2.22");
        private static DerObjectIdentifier CERT_VALUES_OID = new DerObjectIdentifier("1.2.840.113549.1.9.16.2.23");
        private static DerObjectIdentifier REVOCATION_VALUES_OID = new DerObjectIdentifier("1.2.840.113549.1.9.16.2.24");

        private static DerObjectIdentifier SIG_POLICY_OID = new DerObjectIdentifier("1.2.840.113549.1.9.16.2.15");
        private static DerObjectIdentifier SIG_POLICY_SPURI_OID = new DerObjectIdentifier("1.2.840.113549.1.9.16.5.1");
        private static DerObjectIdentifier SIG_POLICY_SPUSERNOTICE_OID = new DerObjectIdentifier("1.2.840.113549.1.9.16.5.2");
        private static DerObjectIdentifier ARCHIVE_TIMESTAMP_OID = new DerObjectIdentifier("1.2.840.113549.1.9.16.2.48");

        public PAdESSignature(byte[] a_byteHash, AsymmetricKeyParameter a_objPrivateKey,
            Org.BouncyCastle.X509.X509Certificate[] a_objCertChain)
        {
            m_byteArrHash = a_byteHash;
            m_objPrivateKey = a_objPrivateKey;
            m_objCertChain = a_objCertChain;
        }

        /// <summary>
        /// Produces m_objSignedData in one pass: a single signed attribute, an empty unsigned
        /// attribute table, and the whole chain as embedded certificates.
        /// </summary>
        public void Generate()
        {
            // Translates the short name to the identifier CmsSignedGenerator expects; a name
            // matching none of the four is passed on unchanged to both the hash lookup and
            // AddSigner.
            if (m_strDigestAlgorithm.Equals(Constants.Constants.SHA1))
            {
                m_strDigestAlgorithm = CmsSignedGenerator.DigestSha1;
            }
            else if (m_strDigestAlgorithm.Equals(Constants.Constants.SHA256))
            {
                m_strDigestAlgorithm = CmsSignedGenerator.DigestSha256;
            }
            else if (m_strDigestAlgorithm.Equals(Constants.Constants.SHA384))
            {
                m_strDigestAlgorithm = CmsSignedGenerator.DigestSha384;
            }
            else if (m_strDigestAlgorithm.Equals(Constants.Constants.SHA512))
            {
                m_strDigestAlgorithm = CmsSignedGenerator.DigestSha512;
            }

            // The encapsulated content is the caller's hash bytes, not a document.
            CmsProcessable objCMSProcessable = new CmsProcessableByteArray(m_byteArrHash);

            CmsSignedDataGenerator objCmsSignedDataGenerator = new CmsSignedDataGenerator();

            Asn1EncodableVector objSignedAttEncodVector = new Asn1EncodableVector();

            // Digest of the content bytes, obtained via Util.GetHashAlgorithm with the mapped
            // value; it is then wrapped as an octet string inside a one-element DerSet, because
            // attribute values are a SET.
            byte[] msgDigestValue = Util.Util.GetHashAlgorithm(m_strDigestAlgorithm).ComputeHash(m_byteArrHash);

            objSignedAttEncodVector.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier(MESSAGE_DIGEST_OID), new DerSet(new DerOctetString(msgDigestValue))));
            AttributeTable objAttributeTable = new AttributeTable(objSignedAttEncodVector);

            // The signer certificate is chain[0]; the empty Hashtable gives an unsigned attribute
            // table with no entries, which EmbedTimeStamp later replaces.
            objCmsSignedDataGenerator.AddSigner(m_objPrivateKey, m_objCertChain[0], m_strDigestAlgorithm, objAttributeTable, new AttributeTable(new Hashtable()));

            ArrayList objCertList = new ArrayList();

            // Copies the whole chain, signer certificate included, into the list the certificate
            // store is built from.
            for (int counter = 0; counter < m_objCertChain.LongLength; counter++)
            {
                objCertList.Add(m_objCertChain[counter]);
            }

            // Passed as the encapsulate flag of Generate: true embeds the content bytes, false
            // yields a detached signature holding only the signer info and certificates.
            Boolean blnData = true;
            if (String.Compare(m_strSignatureType, Constants.Constants.DETACHED, true) == 0)
            {
                // Set Detached if needed
                blnData = false;
            }

            // BouncyCastle's collection store type string; AddCertificates pulls every certificate
            // in it into the output.
            IX509Store objX509CertificateStore = X509StoreFactory.Create("Certificate/Collection",
                new X509CollectionStoreParameters(objCertList));

            objCmsSignedDataGenerator.AddCertificates(objX509CertificateStore);

            // The content type is plain data; the result replaces any earlier m_objSignedData,
            // including one that already had a timestamp embedded.
            m_objSignedData = objCmsSignedDataGenerator.Generate(CmsSignedGenerator.Data, objCMSProcessable, blnData);
        }

        public void SetSignatureProductionPlace(byte[] a_byteArrSignatureProductionPlace)
        {
            m_byteArrProductionPlace = a_byteArrSignatureProductionPlace;
        }

        public void SetSignerRole(byte[] a_byteArrSignerRole)
        {
            m_byteArrSignerRole = a_byteArrSignerRole;
        }

        public void SetCommitmentTypeIndication(byte[] a_byteArrCommitmentTypeIndication)
        {
            m_byteArrCommitmentTypeIndication = a_byteArrCommitmentTypeIndication;
        }

        public void SetContentReference(byte[] a_byteArrContentRefernce)
        {
            m_byteArrContentReference = a_byteArrContentRefernce;
        }

        public void SetContentIdentifier(String a_strContentIdentifier)
        {
            m_strContentIdentifier = a_strContentIdentifier;
        }

        public void SetSignaturePolicyOID(String a_strSignaturePolicyOID)
        {
            m_strSignaturePolicyOID = a_strSignaturePolicyOID;
        }

        public void SetSignaturePolicyURI(String a_strSignaturePolicyURI)
        {
            m_strSignaturePolicyURI = a_strSignaturePolicyURI;
        }

        public void SetSignaturePolicyUserNotice(String a_strSignaturePolicyUserNotice)
        {
            m_strSignaturePolicyUserNotice = a_strSignaturePolicyUserNotice;
        }

        private Org.BouncyCastle.Asn1.Cms.Attribute AddSignaturePolicy()
        {
            return null;
        }

        public void SetSignatureType(String a_strSignatureType)
        {
            m_strSignatureType = a_strSignatureType;
        }

        /// <summary>
        /// Encoding of the current signed data; it throws if Generate has not run, because
        /// m_objSignedData is still null then.
        /// </summary>
        public byte[] GetSignature()
        {
            return m_objSignedData.GetEncoded();
        }

        /// <summary>
        /// Signature value of the first signer, reached by copying the signer collection into an
        /// ArrayList for indexed access; Generate adds just one signer, so this is its signature.
        /// </summary>
        public byte[] GetEncryptedDigest()
        {
            ArrayList objList = new ArrayList(m_objSignedData.GetSignerInfos().GetSigners());
            return ((SignerInformation)objList[0]).GetSignature();
        }

        /// <summary>
        /// Attaches a timestamp token as the only unsigned attribute of the first signer and
        /// rebuilds the signed data around it. Signed attributes and signature bytes stay as they
        /// were, and CMS unsigned attributes are outside the signature, so the existing signature
        /// still verifies.
        /// </summary>
        public void EmbedTimeStamp(byte[] a_byteArrTimestampToken)
        {
            ICollection signers = m_objSignedData.GetSignerInfos().GetSigners();
            ArrayList signersList = new ArrayList(signers);
            SignerInformation objSignerInfo = (SignerInformation)signersList[0];

            // The token bytes must form one ASN.1 object; it is parsed and put into a one-element
            // set as the attribute's value.
            DerSet valueSET = new DerSet(new Asn1InputStream(a_byteArrTimestampToken).ReadObject());

            Asn1Set unsigned = new DerSet(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier(TIMESTAMP_OID), valueSET));

            AttributeTable unsignedAttributes = new AttributeTable(unsigned);

            // ReplaceUnsignedAttributes swaps the whole unsigned table, so a second call drops the
            // earlier token rather than adding another.
            objSignerInfo = SignerInformation.ReplaceUnsignedAttributes(objSignerInfo, unsignedAttributes);

            // Only index 0 changes; any other signers are copied into the new store as they were.
            signersList[0] = objSignerInfo;

            SignerInformationStore Signerinfos = new SignerInformationStore(signersList);

            // ReplaceSigners returns a new object; assigning it back is what lets GetSignature see
            // the timestamp.
            m_objSignedData = CmsSignedData.ReplaceSigners(m_objSignedData, Signerinfos);
        }
    }
}
