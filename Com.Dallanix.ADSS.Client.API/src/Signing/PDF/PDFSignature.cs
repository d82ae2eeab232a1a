/*
 * Builds a CMS SignedData structure over a byte array, such as a PDF document hash, using
 * BouncyCastle with a signer private key and certificate chain. Callers construct it with the
 * hash, key and chain, can then set the digest algorithm, signature type and revocation data, and
 * then call Generate. Generate must run before GetSignature, GetEncryptedDigest or EmbedTimeStamp,
 * because those read m_objSignedData, which stays null until then. Generate signs a message-digest
 * attribute and, when CRLs or OCSP responses are set, a revocation attribute built by
 * PopulateRevocationInfo, and it embeds every chain certificate. EmbedTimeStamp later swaps the
 * first signer's unsigned attributes for a time-stamp token and rebuilds the signed data.
 */
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using System.Security.Cryptography;
using System.Collections.Generic;
using System;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Constants;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Util;
using Org.BouncyCastle.X509.Store;
using System.Collections;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
{
	/// <summary>
	/// PDFSignature builds the CMS signature of a PDF document hash.
	/// </summary>
	public class PDFSignature
    {
        /// <summary>
        /// Attribute type of the signed revocation-info attribute that PopulateRevocationInfo
        /// returns, carrying the CRLs and OCSP responses.
        /// </summary>
        private static string REVOCATION_OID = "1.2.840.113583.1.1.8";
        /// <summary>
        /// PKCS#9 messageDigest attribute type, whose value Generate computes over the hash bytes.
        /// </summary>
        private static string MESSAGE_DIGEST_OID = "1.2.840.113549.1.9.4";
        /// <summary>
        /// Attribute type of the time-stamp token that EmbedTimeStamp puts in the unsigned
        /// attributes.
        /// </summary>
        private static string TIMESTAMP_OID = "1.2.840.113549.1.9.16.2.14";

        private byte[] m_byteArrHash;
		/// <summary>
		/// Holds a Constants name until Generate maps it to a BouncyCastle digest OID and writes
		/// that back here. A second Generate call matches no branch and keeps the OID.
		/// </summary>
		private string m_strDigestAlgorithm = Constants.Constants.SHA1;
		private List<byte[]> m_objCrls;
		private List<byte[]> m_objOcspResponses;
		private CmsSignedData m_objSignedData;
		private AsymmetricKeyParameter m_objPrivateKey;
		private X509Certificate[] m_objCertChain;
		/// <summary>
		/// Only a case-insensitive match with DETACHED changes the output, and any other value
		/// encapsulates the content.
		/// </summary>
		private string m_strSignatureType = Constants.Constants.ENVELOPING;
        
        /// <summary>
        /// This is a constructor that accepts, hash for which signature is required,
        /// Signer Private Key
        /// Signers Certificate
        /// </summary>
        public PDFSignature(byte[] a_byteHash, AsymmetricKeyParameter a_objPrivateKey, X509Certificate[] a_objCertChain)
		{
            this.m_byteArrHash = a_byteHash;
            this.m_objPrivateKey = a_objPrivateKey;
			this.m_objCertChain = a_objCertChain;
        }

        /// <summary>
        /// Generates the CMS signature
        /// </summary>
		public void Generate() 
		{
            // Maps the Constants name to the digest OID that AddSigner expects. A value matching
            // none of the four branches is passed on unchanged to GetHashAlgorithm and AddSigner.
            if(this.m_strDigestAlgorithm.Equals(Constants.Constants.SHA1))
            {
                this.m_strDigestAlgorithm = CmsSignedGenerator.DigestSha1;
            }
            else if (this.m_strDigestAlgorithm.Equals(Constants.Constants.SHA256))
            {
                this.m_strDigestAlgorithm = CmsSignedGenerator.DigestSha256;
            }
            else if (this.m_strDigestAlgorithm.Equals(Constants.Constants.SHA384))
            {
                this.m_strDigestAlgorithm = CmsSignedGenerator.DigestSha384;
            }
            else if (this.m_strDigestAlgorithm.Equals(Constants.Constants.SHA512))
            {
                this.m_strDigestAlgorithm = CmsSignedGenerator.DigestSha512;
            }

            // The hash bytes themselves are the signed content, and they are embedded in the
            // output unless the type is detached.
            var msg = new CmsProcessableByteArray(m_byteArrHash);
            var gen = new CmsSignedDataGenerator();

            Asn1EncodableVector signedAttributes = new Asn1EncodableVector(new Asn1Encodable[] { });

            Org.BouncyCastle.Asn1.Cms.Attribute attribute = null;
            // The revocation attribute is added only when at least one of the two lists has an
            // entry, so null and empty lists both leave it out.
            if ((this.m_objCrls != null && this.m_objCrls.Count > 0) || (this.m_objOcspResponses != null && this.m_objOcspResponses.Count > 0))
            {
                attribute = PopulateRevocationInfo();
                signedAttributes.Add(attribute);
            }

            // Hashes the hash bytes again with the mapped algorithm, so the messageDigest value is
            // the digest of the content given to the generator.
            var messageDigestHash = Util.Util.GetHashAlgorithm(this.m_strDigestAlgorithm).ComputeHash(this.m_byteArrHash);
            signedAttributes.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier(MESSAGE_DIGEST_OID), new DerSet(new DerOctetString(messageDigestHash))));

            AttributeTable attributeTable = new AttributeTable(signedAttributes);

            // Index 0 of the chain is taken as the signer certificate, so an empty chain throws
            // here. The unsigned attribute table starts empty, and only EmbedTimeStamp fills it.
            gen.AddSigner(m_objPrivateKey, m_objCertChain[0], m_strDigestAlgorithm, attributeTable,
                        new AttributeTable(new Hashtable()));

            // For Storing the certificates in the signature
            // certificates will be Signer + Sub CA + Root CA
            ArrayList certList = new ArrayList();
            // Every chain entry, the signer included, is copied in its given order into the
            // certificate set.
            for(int i =0; i< this.m_objCertChain.LongLength; i++)
            {
                certList.Add(this.m_objCertChain[i]);
            }

            bool encapsulate = true;
            // For example, "detached" or "DETACHED" sets encapsulate to false, so the SignedData
            // holds no content, and anything else keeps it true.
            if(string.Compare(this.m_strSignatureType, Constants.Constants.DETACHED, true) == 0)
            {
                encapsulate = false;
            }
            
            // AddCertificates takes a store, so the list is wrapped in a collection store.
            var store = X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(certList));
            gen.AddCertificates(store);

            // The result is kept in a field so that the getters and EmbedTimeStamp can work on it
            // later.
            this.m_objSignedData = gen.Generate(CmsSignedDataGenerator.Data, msg, encapsulate);
        }

        /// <summary>
        /// Returns, signed data
        /// </summary>
		public byte[] GetSignature () 
		{
			// Encodes the whole SignedData, including certificates and any embedded time-stamp.
			return m_objSignedData.GetEncoded();
		}

        /// <summary>
        /// Returns, encypted data
        /// </summary>
		public byte[] GetEncryptedDigest () 
		{
			// Generate adds just one signer, so index 0 is that signer.
			var objSignerInfo = this.m_objSignedData.GetSignerInfos().GetSigners();
			ArrayList objSignerInfoList = new ArrayList(objSignerInfo);
			SignerInformation signer = (SignerInformation) objSignerInfoList[0];
			// Returns the raw signature value of that signer, not the full CMS structure.
			return signer.GetSignature();
		}

        /// <summary>
        /// Embeds, timestamp in the signature
        /// </summary>
		public void EmbedTimeStamp(byte[] a_byteArrTimestampToken) 
		{
			var objSignerInfo = this.m_objSignedData.GetSignerInfos().GetSigners();
			ArrayList objSignerInfoList = new ArrayList(objSignerInfo);
			SignerInformation signer = (SignerInformation) objSignerInfoList[0];

			// Parses the token bytes as one ASN.1 object, which becomes the single value of the
			// time-stamp attribute.
			Asn1Object obj = new Asn1InputStream(a_byteArrTimestampToken).ReadObject();
			Asn1Set newAttr = new DerSet(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier(TIMESTAMP_OID), new DerSet(obj)));

			// The new table replaces the existing unsigned attributes instead of merging with
			// them, so a second call keeps only the latest token.
			AttributeTable objUnsignedAT = new AttributeTable(newAttr);
            signer = SignerInformation.ReplaceUnsignedAttributes(signer, objUnsignedAT);

            objSignerInfoList[0] = signer;
            SignerInformationStore objSignerStore = new SignerInformationStore(objSignerInfoList);

            // ReplaceSigners returns a new object, and reassigning the field makes a later
            // GetSignature include the token.
            m_objSignedData = CmsSignedData.ReplaceSigners(this.m_objSignedData, objSignerStore);
        }

        /// <summary>
        /// Sets the CRL and OCSP
        /// </summary>
        public void SetRevocationInformation(List<byte[]> a_objCrls, List<byte[]> a_objOcspResponses)
        {
            // Only references are stored, and the lists are read when Generate runs, so they must
            // be set before that call.
            this.m_objCrls = a_objCrls;
            this.m_objOcspResponses = a_objOcspResponses;
        }

        /// <summary>
        /// Builds CRL and OCSP asn1 objects
        /// </summary>
        private Org.BouncyCastle.Asn1.Cms.Attribute PopulateRevocationInfo()
        {
            // Builds the CRL objects
            List<Org.BouncyCastle.Asn1.X509.CertificateList> objCrls = new List<Org.BouncyCastle.Asn1.X509.CertificateList>();
            // If have CRL, adding.
            if (this.m_objCrls != null && this.m_objCrls.Count > 0)
            {
                for (int i = 0; i < this.m_objCrls.Count; i++)
                {
                    // Parses each DER-encoded CRL and skips any that equals one already added, so
                    // two identical byte arrays yield one entry.
                    var crl = Org.BouncyCastle.Asn1.X509.CertificateList.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(this.m_objCrls[i]));
                    if (!objCrls.Contains(crl))
                        objCrls.Add(crl);
                }
            }

            // Builds the OCSP Resoponses
            List<Org.BouncyCastle.Asn1.Ocsp.OcspResponse> objOcspResps = new List<Org.BouncyCastle.Asn1.Ocsp.OcspResponse>();
            // If have OCSP, adding.
            if (this.m_objOcspResponses != null && this.m_objOcspResponses.Count > 0)
            {
                for (int i = 0; i < this.m_objOcspResponses.Count; i++)
                {
                    // OCSP responses are parsed and deduplicated the same way as the CRLs above.
                    var ocsp = Org.BouncyCastle.Asn1.Ocsp.OcspResponse.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(this.m_objOcspResponses[i]));
                    if (!objOcspResps.Contains(ocsp))
                        objOcspResps.Add(ocsp);
                }
            }

            Asn1Sequence derObjectCrl = null;
            Asn1Sequence derObjectOcsp = null;

            // A sequence is built only for a non-empty list, so an empty list leaves its variable
            // null and its tag out.
            if (objCrls.Count > 0)
            {
                Asn1Encodable[] arrCrls = new Asn1Encodable[objCrls.Count];
                for (int i = 0; i < objCrls.Count; i++)
                {
                    arrCrls[i] = objCrls[i];
                }
                derObjectCrl = new DerSequence(arrCrls);
            }
            if (objOcspResps.Count > 0)
            {
                Asn1Encodable[] arrOSCP = new Asn1Encodable[objOcspResps.Count];
                for (int i = 0; i < objOcspResps.Count; i++)
                {
                    arrOSCP[i] = objOcspResps[i];
                }
                derObjectOcsp = new DerSequence(arrOSCP);
            }

            // Adding the crl and responses in asn1 vector
            Asn1EncodableVector v = new Asn1EncodableVector(new Asn1Encodable[] { });
            // CRLs go under explicit tag [0] and OCSP responses under [1]. For example, two CRLs
            // and no OCSP give SEQUENCE { [0] SEQUENCE { crl1, crl2 } }.
            if (derObjectCrl != null)
            {
                v.Add(
                    new DerTaggedObject(true, 0, derObjectCrl)
                );
            }
            if (derObjectOcsp != null)
            {
                v.Add(
                    new DerTaggedObject(true, 1, derObjectOcsp)
                );
            }

            DerSequence seq = new DerSequence(v);
            // Attribute values are a SET, so the one sequence is wrapped as that set's single
            // element.
            DerSet set = new DerSet(seq);

            return new Org.BouncyCastle.Asn1.Cms.Attribute(
                    new DerObjectIdentifier(REVOCATION_OID), set);
        }

        /// <summary>
        /// Sets the signature type Antached or detached
        /// </summary>
        public void SetSignatureType(string a_strSignatureType)
        {
            // The value is read only by Generate, so it must be set before that call.
            this.m_strSignatureType = a_strSignatureType;
        }

        /// <summary>
        /// Set the Signature digest option, sha1 sha256 sha384 sha 512
        /// </summary>
        public void SetDigestAlgorithm(string a_strDigestAlgorithm)
        {
            // Expects one of the Constants digest names, which Generate converts. It has no effect
            // after Generate has run.
            this.m_strDigestAlgorithm = a_strDigestAlgorithm;
        }
    }
}
