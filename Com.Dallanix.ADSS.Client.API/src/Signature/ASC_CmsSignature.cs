/*
 * Builds a CMS signature in two passes around an external signer. GetToBeSignedData assembles the
 * signed attributes: a fixed content type, the current UTC time and the message digest, plus
 * optional revocation data and, for the CADES type, further signer and policy attributes. It
 * DER-encodes them, keeps that set in obj_derSetSignedAttrs, and returns either those bytes or a
 * digest structure over them. The caller signs that output elsewhere and passes the raw signature
 * to GetCmsSignature, which wraps the stored attribute set, the certificate chain and the
 * signature into a SignedData inside an outer content sequence. All options come from setters and
 * belong before GetToBeSignedData, and the digest name should not change between the two calls,
 * because hashing, algorithm identifiers and PSS salt length all read the same field.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.X509;
using IssuerAndSerialNumber = Org.BouncyCastle.Asn1.Cms.IssuerAndSerialNumber;

namespace Com.Dallanix.ADSS.Client.API.Signature
{ 
    /// <summary>
    /// An instance holds the state for one signature; each GetToBeSignedData call replaces
    /// obj_derSetSignedAttrs and captures a new signing time, so only the output of the latest call
    /// matches what GetCmsSignature embeds.
    /// </summary>
    public class ASC_CmsSignature
    {
        /// <summary>
        /// Input bytes: the document data to be hashed or, when m_bDigestComputed is true, an
        /// already computed digest used as is; in ENVELOPING mode these same bytes are embedded as
        /// the encapsulated content.
        /// </summary>
        private byte[] m_bytePdfHash;
        /// <summary>
        /// Each entry is one DER-encoded CRL; null or an empty list means none.
        /// </summary>
        private List<byte[]> m_objCRLs;
        /// <summary>
        /// Each entry is one DER-encoded OCSP response; when this and the CRL list are both null or
        /// empty, no revocation attribute is added.
        /// </summary>
        private List<byte[]> m_objOcspResponses;
        /// <summary>
        /// Every certificate here is written into the SignedData certificates set, and
        /// GetCmsSignature needs it non-null.
        /// </summary>
        private X509Certificate2Collection m_objSignerCertificateChain;
        /// <summary>
        /// Supplies the issuer and serial number for the signer info and, for CADES, the
        /// certificate hash in the signing-certificate attribute.
        /// </summary>
        private X509Certificate2 m_objSignerCertificate;
       
        /// <summary>
        /// Matched case-insensitively against SHA1, SHA224, SHA256, SHA384 and SHA512; any other
        /// value falls back to SHA-256 behaviour everywhere it is read.
        /// </summary>
        private string m_strDigestAlgorithm ="SHA256";
        /// <summary>
        /// Only the exact, case-sensitive value CADES adds the extra attributes from
        /// setCadesSignedAttributes.
        /// </summary>
        private string m_strSignatureType = "CMS";
        /// <summary>
        /// Only ENVELOPING, in any case, embeds m_bytePdfHash as content; every other value leaves
        /// the content detached.
        /// </summary>
        private string m_strSignatureMode = "DETACHED";
        /// <summary>
        /// PSS, in any case, selects the PSS identifiers in the signer info; any other value uses
        /// the PKCS#1 identifiers.
        /// </summary>
        private string m_strSignaturePaddingScheme = "PKCS1";

        /// <summary>
        /// Must be a dotted object identifier string, because it is parsed as an OID when the
        /// document format attribute is built.
        /// </summary>
        private string m_strDocumentFormat;
        private string m_strCommitmentType;        
        private string m_strPostalCode;
        private string m_strCountryName;
        private string m_strSignerRole;
        private byte[] m_byteArrSamlAscertion;                
        private string m_strStateOrProvince;
        private string m_strSignaturePolicyOID;
        private string m_strSignaturePolicyURI;
        private string m_strSignaturePolicyUserNotice;
        /// <summary>
        /// Hashed into the signature policy attribute; it must be non-empty whenever a policy OID,
        /// URI or user notice is set, or attribute building throws.
        /// </summary>
        private byte[] m_byteArrPolicyDocument;
        private string m_strMimeTypeAttribute;
        /// <summary>
        /// Built by GetToBeSignedData and reused unchanged by AddSignerInfo, so the external
        /// signature has to cover exactly these encoded bytes.
        /// </summary>
        private DerSet obj_derSetSignedAttrs;
        /// <summary>
        /// When true, GetToBeSignedData returns a digest structure over the signed attributes
        /// instead of the attributes themselves.
        /// </summary>
        private bool m_bReturnHash = false;
        /// <summary>
        /// Tells AddMessageDigestSignedAttribute whether m_bytePdfHash is already a digest or still
        /// has to be hashed.
        /// </summary>
        private bool m_bDigestComputed = false;

        /// <summary>
        /// Only the reference is stored; how the bytes are read depends on SetDigestComputed, which
        /// may still be called before GetToBeSignedData.
        /// </summary>
        public ASC_CmsSignature(byte[] a_byteData){

            m_bytePdfHash = a_byteData;          
        }

        /// <summary>
        /// A null name makes every later Equals comparison on this field throw
        /// NullReferenceException.
        /// </summary>
        public void SetDigestAlgorithm(String a_strDigestAlgorithm){

            m_strDigestAlgorithm = a_strDigestAlgorithm;
        }

        /// <summary>
        /// Null or empty restores the PKCS1 default instead of storing the empty value.
        /// </summary>
        public void SetSignaturePaddingScheme(String a_strSignaturePaddingScheme) {
			
			if (a_strSignaturePaddingScheme != null && !a_strSignaturePaddingScheme.Equals(""))
				m_strSignaturePaddingScheme = a_strSignaturePaddingScheme;
			else
				m_strSignaturePaddingScheme = "PKCS1";
		}

        public void SetRevocationInformationOCSP(List<byte[]> a_objOcspResponses) {

		    m_objOcspResponses = a_objOcspResponses;
	    }

        public void SetRevocationInformationCRL(List<byte[]> a_objCRLs) {

		    m_objCRLs = a_objCRLs;
	    }

        public void SetSignatureType(String a_strSignatureType) {

		    m_strSignatureType = a_strSignatureType;
	    }

        public void SetSignerCertificateChain(X509Certificate2Collection a_objSignerCertificateChain) {

		    m_objSignerCertificateChain = a_objSignerCertificateChain;
	    }

        public void SetSignerCertificate(X509Certificate2 a_objSignerCertificate) {

		    m_objSignerCertificate = a_objSignerCertificate;
	    }

        public void SetSignatureMode(String a_strSignatureMode) {

		    m_strSignatureMode = a_strSignatureMode;
	    }

        /// <summary>
        /// Choose this before GetToBeSignedData; the stored attribute set, and so GetCmsSignature,
        /// is the same whichever form is returned.
        /// </summary>
        public void SetSignHash(bool a_bReturnHash) {

		    m_bReturnHash = a_bReturnHash;		
	    }

        public bool IsDigestComputed() {

		    return m_bDigestComputed;
	    }

        /// <summary>
        /// Set to true when the constructor bytes already hold the digest; the caller must then
        /// match their length and algorithm to the configured digest name, since nothing here
        /// checks them.
        /// </summary>
        public void SetDigestComputed(bool a_bDigestComputed) {

		    m_bDigestComputed = a_bDigestComputed;
	    }
           
        public void SetDocumentFormat(String a_strDocumentFormat) {

		        m_strDocumentFormat = a_strDocumentFormat;
	    }

        public void SetCommitmentType(String a_strCommitmentType) {

		        m_strCommitmentType = a_strCommitmentType;
	    }

        public void SetPostalCode(String a_strPostalCode) {

            m_strPostalCode = a_strPostalCode;
	    }

        public void SetCountryName(String a_strCountryName) {

            m_strCountryName = a_strCountryName;
	    }

        public void SetStateOrProvince(String a_strStateOrPro) {

            m_strStateOrProvince = a_strStateOrPro;
	    }

        public void SetSignerRole(String a_strSignerRole) {

            m_strSignerRole = a_strSignerRole;
	    }

        /// <summary>
        /// Arrays of one byte or fewer are not embedded as a SAML entry.
        /// </summary>
        public void SetSamlAscertion(byte[] a_byteArrSamlAscertion) {

            m_byteArrSamlAscertion = a_byteArrSamlAscertion;
	    }

        public void SetMimeTypeAttribute(string a_strMimeTypeAttribute)
        {
            m_strMimeTypeAttribute = a_strMimeTypeAttribute;
        }

        /// <summary>
        /// Setting any of policy OID, URI or user notice enables the signature policy attribute for
        /// CADES, and the OID is parsed then, so it needs a value as well.
        /// </summary>
        public void SetSignaturePolicyOID(String a_strSignaturePolicyOID) {

            m_strSignaturePolicyOID = a_strSignaturePolicyOID;
	    }

        public void SetSignaturePolicyURI(String a_strSignaturePolicyURI) {

            m_strSignaturePolicyURI = a_strSignaturePolicyURI;
	    }

        public void SetSignaturePolicyUserNotice(String a_strSignaturePolicyUserNotice) {

            m_strSignaturePolicyUserNotice = a_strSignaturePolicyUserNotice;
	    }

        public void SetPolicyDocument(byte[] a_byteArrPolicyDocument) {

            m_byteArrPolicyDocument = a_byteArrPolicyDocument;
	    }
        /// <summary>
        /// Assembles the signed attributes and returns the bytes the caller must sign. Three
        /// attributes are always present, revocation data is added when either list has an entry,
        /// and the CADES type appends more. Because the signing time is captured here, a second
        /// call yields different bytes and replaces the stored set.
        /// </summary>
        public byte[] GetToBeSignedData()
				{

					byte[] byteArrSignedData = null;
					
					Asn1EncodableVector signedAttVector = new Asn1EncodableVector();
                    signedAttVector.Add(AddContentTypeSignedAttribute());					
                    signedAttVector.Add(AddSigningTimeSignedAttribute());
                    signedAttVector.Add(AddMessageDigestSignedAttribute());

                    // AddRevocationInformation is called only after this check, so it always sees
                    // at least one CRL or OCSP response.
                    if ((m_objCRLs != null && m_objCRLs.Count > 0) ||
                        (m_objOcspResponses != null && m_objOcspResponses.Count > 0)) 
                    {

                            signedAttVector.Add(AddRevocationInformation());
                    }

					if (m_strSignatureType.Equals("CADES")) {

                        setCadesSignedAttributes(signedAttVector);
                    }

					// DerSet sorts its members by their DER encoding, so the order of the Add
					// calls above does not fix the encoded order; the result is kept for
					// AddSignerInfo.
					obj_derSetSignedAttrs = new DerSet(signedAttVector);
										
					// The signature is computed over this SET-tagged encoding, even though the
					// signer info later carries the same content under an implicit [0] tag.
					byte[] signedAttrData = obj_derSetSignedAttrs.GetEncoded("DER");

					byteArrSignedData = signedAttrData;

					// Example with SHA256: the result is SEQUENCE { SEQUENCE { digest OID, NULL },
					// OCTET STRING of the 32-byte hash of signedAttrData }, the DigestInfo form
					// that a raw PKCS#1 v1.5 signer pads directly.
					if (m_bReturnHash) {
						
						Asn1EncodableVector hashToBeSignedVector = new Asn1EncodableVector();
						hashToBeSignedVector.Add(new DerObjectIdentifier(GetDigestAlgorithmOID(m_strDigestAlgorithm)));
						hashToBeSignedVector.Add(DerNull.Instance);

						DerSequence hashAlogoritmAndParametersSequence = new DerSequence(hashToBeSignedVector);

						Asn1EncodableVector algorithmToBeBasedVector = new Asn1EncodableVector();
						algorithmToBeBasedVector.Add(hashAlogoritmAndParametersSequence);
						algorithmToBeBasedVector.Add(new DerOctetString(ComputeHash(signedAttrData)));

						DerSequence DerSequenceHashToBeSigned = new DerSequence(algorithmToBeBasedVector);

						byteArrSignedData = DerSequenceHashToBeSigned.GetDerEncoded();
					}

					return byteArrSignedData;		
				}

        /// <summary>
        /// Takes the signature over GetToBeSignedData's output and returns the DER encoding of a
        /// sequence holding a type identifier and the SignedData under an explicit [0] tag.
        /// GetToBeSignedData must have run first on this instance, since the signer info embeds
        /// obj_derSetSignedAttrs.
        /// </summary>
        public byte[] GetCmsSignature(byte[] a_bytePkcs1Signature)
        {
            Asn1EncodableVector cmsSignatureVector = new Asn1EncodableVector();
            cmsSignatureVector.Add(new DerObjectIdentifier("1.2.840.113549.1.7.2"));           
			cmsSignatureVector.Add(new DerTaggedObject(true, 0, AddSignedData(a_bytePkcs1Signature)));
			
			DerSequence objDerCmsSignature = new DerSequence(cmsSignatureVector);
			
			byte[] byteCmsSignature = objDerCmsSignature.GetEncoded();

			return byteCmsSignature;
        }

        /// <summary>
        /// Hashes with the configured algorithm, compared case-insensitively; an unrecognised name
        /// uses SHA-256, the same fallback used by the OID and salt methods, so the written
        /// identifiers stay consistent with the hash.
        /// </summary>
        private byte[] ComputeHash(byte[] a_byteDataToBeHashed)
        {
            
            if (m_strDigestAlgorithm.Equals("SHA1", StringComparison.InvariantCultureIgnoreCase)) {

				SHA1 objSHA1 = new SHA1Managed();
                return objSHA1.ComputeHash(a_byteDataToBeHashed);
			}
			else if (m_strDigestAlgorithm.Equals("SHA256", StringComparison.InvariantCultureIgnoreCase)) {

				SHA256 objSHA256 = new SHA256Managed();
                return objSHA256.ComputeHash(a_byteDataToBeHashed);
			}
			else if (m_strDigestAlgorithm.Equals("SHA384", StringComparison.InvariantCultureIgnoreCase)) {

				SHA384 objSHA384 = new SHA384Managed();
                return objSHA384.ComputeHash(a_byteDataToBeHashed);
			}
			else if (m_strDigestAlgorithm.Equals("SHA512", StringComparison.InvariantCultureIgnoreCase)) {

				SHA512 objSHA512 = new SHA512Managed();
                return objSHA512.ComputeHash(a_byteDataToBeHashed);
			}
			else if (m_strDigestAlgorithm.Equals("SHA224", StringComparison.InvariantCultureIgnoreCase)) {

				// SHA-224 goes through BouncyCastle's incremental digest: BlockUpdate takes all
				// bytes, then DoFinal writes the 28-byte result into the buffer sized by
				// GetDigestSize.
				Sha224Digest objSHA224 = new Sha224Digest();
				objSHA224.BlockUpdate(a_byteDataToBeHashed, 0, a_byteDataToBeHashed.Length);
				byte[] byteSHA224Hash = new byte[objSHA224.GetDigestSize()];
				objSHA224.DoFinal(byteSHA224Hash, 0);
                return byteSHA224Hash;
			}
            else{

                SHA256 objSHA256 = new SHA256Managed();
                return objSHA256.ComputeHash(a_byteDataToBeHashed);
            }
        }

        /// <summary>
        /// Returns an attribute as SEQUENCE { attribute OID, SET { value } }, the shape every
        /// attribute builder here produces; the value is the same identifier AddSignedData writes
        /// into the encapsulated content info, so the two agree.
        /// </summary>
        private DerSequence AddContentTypeSignedAttribute()
        {

            DerObjectIdentifier contentTypeSignedAttributeOid = new DerObjectIdentifier("1.2.840.113549.1.9.3");
			DerSet contentTypeSignedAttributeSet = new DerSet(new DerObjectIdentifier("1.2.840.113549.1.7.1"));
			
			Asn1EncodableVector contentTypeSignedAttributeVector = new Asn1EncodableVector(new Asn1Encodable[] {contentTypeSignedAttributeOid, contentTypeSignedAttributeSet});
            DerSequence objDerContentTypeSignedAttribute = new DerSequence(contentTypeSignedAttributeVector); 

            return objDerContentTypeSignedAttribute;
        }
        private DerSequence AddSigningTimeSignedAttribute()
        {
            
        	DerObjectIdentifier signingTimeSignedAttributeOid = new DerObjectIdentifier("1.2.840.113549.1.9.5");			
			// Uses the clock in UTC. The value is fixed when GetToBeSignedData runs, not when the
			// signature is assembled.
			DerSet signingTimeSignedAttributeSet = new DerSet(new Org.BouncyCastle.Asn1.Cms.Time(System.DateTime.UtcNow));			
			
			Asn1EncodableVector signingTimeSignedAttributeVector = new Asn1EncodableVector(new Asn1Encodable[] {signingTimeSignedAttributeOid, signingTimeSignedAttributeSet});
            DerSequence objDerSigningTimeSignedAttribute = new DerSequence(signingTimeSignedAttributeVector);

            return objDerSigningTimeSignedAttribute;
        }
     
        /// <summary>
        /// Carries either m_bytePdfHash unchanged, when the caller flagged it as a digest, or its
        /// hash with the configured algorithm; for example, one megabyte of document bytes with
        /// SHA384 becomes a 48-byte octet string.
        /// </summary>
        private DerSequence AddMessageDigestSignedAttribute()
        {

            DerObjectIdentifier messageDigestSignedAttributeOid = new DerObjectIdentifier("1.2.840.113549.1.9.4");  
			
			byte[] messageDigestSignedAttributeValueByteArray = null;

            if (m_bDigestComputed) {
				
				messageDigestSignedAttributeValueByteArray = m_bytePdfHash;
			}
			else {

                messageDigestSignedAttributeValueByteArray = ComputeHash(m_bytePdfHash);
			}

			DerSet messageDigestSignedAttributeSet = new DerSet(new DerOctetString(messageDigestSignedAttributeValueByteArray));
			
			Asn1EncodableVector messageDigestSignedAttributeVector = new Asn1EncodableVector(new Asn1Encodable[] {messageDigestSignedAttributeOid, messageDigestSignedAttributeSet});
            DerSequence objDerMessageDigestSignedAttribute = new DerSequence(messageDigestSignedAttributeVector);

            return objDerMessageDigestSignedAttribute;
        }

        /// <summary>
        /// CRLs go under explicit [0] and OCSP responses under explicit [1], each as a sequence of
        /// parsed structures, and the pair is wrapped in a sequence inside the attribute's value
        /// set. Example: two CRLs and no OCSP response give one [0] element holding a two-item
        /// sequence.
        /// </summary>
        private DerSequence AddRevocationInformation()
        {
            DerSequence objDerSeqCrls = null;

            DerSequence objDerSeqOcspResponses = null;

            Asn1EncodableVector revocationInfoVector = new Asn1EncodableVector();
           
			if (m_objCRLs != null && m_objCRLs.Count > 0) 
            {
                Asn1Encodable[] arrBouncyCertificateList = new Asn1Encodable[m_objCRLs.Count];
				for (int i = 0; i < m_objCRLs.Count; i++) {
                    // Each byte array is parsed into a structure rather than embedded as opaque
                    // bytes, so it has to be a valid DER encoding.
                    arrBouncyCertificateList[i] = CertificateList.GetInstance(m_objCRLs[i]);
				}
			
				objDerSeqCrls = new DerSequence(arrBouncyCertificateList);
                revocationInfoVector.Add(new DerTaggedObject(true, 0, objDerSeqCrls));
			}

			if (m_objOcspResponses != null && m_objOcspResponses.Count > 0) 
            {
                Asn1Encodable[] arrObjOcspResponse = new Asn1Encodable[m_objOcspResponses.Count];
				for (int i = 0; i < m_objOcspResponses.Count; i++) {
                    arrObjOcspResponse[i] = OcspResponse.GetInstance(m_objOcspResponses[i]);
				}				
				
				objDerSeqOcspResponses = new DerSequence(arrObjOcspResponse);
				revocationInfoVector.Add(new DerTaggedObject(true, 1, objDerSeqOcspResponses));
			}

			DerObjectIdentifier objDerObjRevocationInfo = new DerObjectIdentifier("1.2.840.113583.1.1.8");
			
			DerSet objDerSetRevocationInfo = new DerSet(new DerSequence(revocationInfoVector));
			
			Asn1EncodableVector vecObjDerRevocationInfoList = new Asn1EncodableVector();
            vecObjDerRevocationInfoList.Add(objDerObjRevocationInfo);
            vecObjDerRevocationInfoList.Add(objDerSetRevocationInfo);
            DerSequence objDerSeqRevocationInfo = new DerSequence(vecObjDerRevocationInfoList);

            return objDerSeqRevocationInfo;
        }

        /// <summary>
        /// Hashes the signer certificate's DER bytes with the configured digest. With SHA1 it
        /// builds the version 1 form holding only that hash; with any other name it builds the
        /// version 2 form, which also names the algorithm and the issuer plus serial number. Needs
        /// m_objSignerCertificate to be set.
        /// </summary>
        private DerSequence AddSigningCertificate()
        {
            byte[] certHash = ComputeHash(m_objSignerCertificate.GetRawCertData());

            if (m_strDigestAlgorithm.Equals("SHA1", StringComparison.InvariantCultureIgnoreCase))
            {
                EssCertID essCertId = new EssCertID(certHash);
                SigningCertificate objSigningCertificate = new SigningCertificate(essCertId);

                DerObjectIdentifier objSigningCertAttrOID = new DerObjectIdentifier("1.2.840.113549.1.9.16.2.12");
                DerSet objSigningCertSet = new DerSet(objSigningCertificate);

                Asn1EncodableVector vSigningCertAttrVector = new Asn1EncodableVector();
                vSigningCertAttrVector.Add(objSigningCertAttrOID);
                vSigningCertAttrVector.Add(objSigningCertSet);

                DerSequence objSigningCertAttr = new DerSequence(vSigningCertAttrVector);

                return objSigningCertAttr;
            }

            // The certificate is parsed again with BouncyCastle so the issuer name and serial
            // number come straight from its encoding.
            X509CertificateParser objCertParser = new X509CertificateParser();
            Org.BouncyCastle.X509.X509Certificate objBouncyCertificate = objCertParser.ReadCertificate(m_objSignerCertificate.GetRawCertData());

            IssuerSerial issuerSerial = new IssuerSerial(new GeneralNames(new GeneralName(PrincipalUtilities.GetIssuerX509Principal(objBouncyCertificate))), new DerInteger(objBouncyCertificate.SerialNumber));

            EssCertIDv2 essCertIdv2 = new EssCertIDv2(new AlgorithmIdentifier(GetDigestAlgorithmOID(m_strDigestAlgorithm)), certHash, issuerSerial);
            EssCertIDv2[] essCertIdv2Array = new EssCertIDv2[1];
            essCertIdv2Array[0] = essCertIdv2;
            SigningCertificateV2 objSigningCertificateV2 = new SigningCertificateV2(essCertIdv2Array);

            DerObjectIdentifier objSigningCertV2AttrOID = new DerObjectIdentifier("1.2.840.113549.1.9.16.2.47");
            DerSet objSigningCertV2Set = new DerSet(objSigningCertificateV2);

            Asn1EncodableVector vSigningCertV2AttrVector = new Asn1EncodableVector();
            vSigningCertV2AttrVector.Add(objSigningCertV2AttrOID);
            vSigningCertV2AttrVector.Add(objSigningCertV2Set);

            DerSequence objSigningCertV2Attr = new DerSequence(vSigningCertV2AttrVector);

            return objSigningCertV2Attr;
        }

		/// <summary>
		/// Appends CADES attributes in a fixed sequence: the signing certificate always, then each
		/// optional attribute only when its inputs are set. Empty strings count as unset for most
		/// inputs; the mime type is checked after trimming but written untrimmed.
		/// </summary>
		private void setCadesSignedAttributes(Asn1EncodableVector obj_signedAttVector)
		{
            obj_signedAttVector.Add(AddSigningCertificate());

			if ((m_strDocumentFormat != null) && (!m_strDocumentFormat.Equals("")))
			{
				Asn1EncodableVector objTempVector = new Asn1EncodableVector();
				DerObjectIdentifier ESIC_DOCUMENT_FORMAT_OID = new DerObjectIdentifier(m_strDocumentFormat);			
				objTempVector.Add(ESIC_DOCUMENT_FORMAT_OID);			
				DerSequence ESIC_DOCUMENT_FORMAT_SEQ = new DerSequence(objTempVector);		
				
		        obj_signedAttVector.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier("1.2.840.113549.1.9.16.2.4"), new DerSet(ESIC_DOCUMENT_FORMAT_SEQ)));				
			}

		    if ( (m_strMimeTypeAttribute != null) && (!m_strMimeTypeAttribute.Trim().Equals("")) ) {
				
                obj_signedAttVector.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier("0.4.0.1733.2.1"), new DerSet(new DerUtf8String(m_strMimeTypeAttribute))));	
			}

			// Only the six exact, case-sensitive URIs below are mapped; any other value adds no
			// commitment attribute and raises no error.
			if ((m_strCommitmentType != null) && (!m_strCommitmentType.Equals("")))
			{
					
				Asn1EncodableVector objTempVector = new Asn1EncodableVector();
				String strESIC_COMMITMENT_TYPE = null;
				if (m_strCommitmentType.Equals("http://uri.etsi.org/01903/v1.2.2#ProofOfApproval")){
					strESIC_COMMITMENT_TYPE = "1.2.840.113549.1.9.16.6.5";
				}else if (m_strCommitmentType.Equals("http://uri.etsi.org/01903/v1.2.2#ProofOfCreation")){
					strESIC_COMMITMENT_TYPE = "1.2.840.113549.1.9.16.6.6";
				}else if (m_strCommitmentType.Equals("http://uri.etsi.org/01903/v1.2.2#ProofOfDelivery")){
					strESIC_COMMITMENT_TYPE = "1.2.840.113549.1.9.16.6.3";
				}else if (m_strCommitmentType.Equals("http://uri.etsi.org/01903/v1.2.2#ProofOfOrigin")){
					strESIC_COMMITMENT_TYPE = "1.2.840.113549.1.9.16.6.1";
				}else if (m_strCommitmentType.Equals("http://uri.etsi.org/01903/v1.2.2#ProofOfReceipt")){
					strESIC_COMMITMENT_TYPE = "1.2.840.113549.1.9.16.6.2";
				}else if (m_strCommitmentType.Equals("http://uri.etsi.org/01903/v1.2.2#ProofOfSender")){
					strESIC_COMMITMENT_TYPE = "1.2.840.113549.1.9.16.6.4";
				}
		
				if (strESIC_COMMITMENT_TYPE != null) {

					DerObjectIdentifier ESIC_COMMITMENT_TYPE_OID = new DerObjectIdentifier(strESIC_COMMITMENT_TYPE);			
					objTempVector.Add(ESIC_COMMITMENT_TYPE_OID);
			
					DerSequence ESIC_COMMITMENT_TYPE_SEQ = new DerSequence(objTempVector);
					
		            obj_signedAttVector.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier("1.2.840.113549.1.9.16.2.16"), new DerSet(ESIC_COMMITMENT_TYPE_SEQ)));
				}
			}
			
			// Adding certified attributes
			if ((m_strCountryName != null) || (m_strPostalCode != null) || (m_strStateOrProvince != null))
			{
					
				// Country, state and postal code take explicit tags 0, 1 and 2, and the postal
				// code is additionally wrapped in a one-element sequence; empty strings are
				// skipped inside.
				Asn1EncodableVector certifiedAttributeVector = new Asn1EncodableVector();
				if ((m_strCountryName != null) && (!m_strCountryName.Equals(""))) {
					
					DerPrintableString countryName = new DerPrintableString(m_strCountryName);
					certifiedAttributeVector.Add(new DerTaggedObject(true, 0, countryName));
				}

				if ((m_strStateOrProvince != null) && (!m_strStateOrProvince.Equals(""))) {
					
					DerPrintableString strStateOrProvince = new DerPrintableString(m_strStateOrProvince);
					certifiedAttributeVector.Add(new DerTaggedObject(true, 1, strStateOrProvince));
				}

				if ((m_strPostalCode != null) && (!m_strPostalCode.Equals(""))) {

					Asn1EncodableVector postalCodeVector = new Asn1EncodableVector();
					DerPrintableString postalCode = new DerPrintableString(m_strPostalCode);

					postalCodeVector.Add(postalCode);
					DerSequence postalCodeSeq = new DerSequence(postalCodeVector);
					certifiedAttributeVector.Add(new DerTaggedObject(true, 2, postalCodeSeq));
				}
				
				DerSequence objDerCertifiedAttributesSequence = new DerSequence(certifiedAttributeVector);
				obj_signedAttVector.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier("1.2.840.113549.1.9.16.2.17"), new DerSet(objDerCertifiedAttributesSequence)));
			}

			// Adding claimed attributes.
			if ( (m_strSignerRole!= null && !m_strSignerRole.Equals("")) || m_byteArrSamlAscertion != null)
			{
					
				// Role and SAML entries use implicit tags 0 and 2, each holding a one-element
				// sequence of an attribute SEQUENCE { OID, SET { value } }.
				Asn1EncodableVector claimedAttributeVector = new Asn1EncodableVector();
				if (m_strSignerRole != null && (!m_strSignerRole.Equals(""))) {

					Asn1EncodableVector claimedAttributeRoleVector = new Asn1EncodableVector();
					
					DerGeneralString derGeneralRoleString = new DerGeneralString(m_strSignerRole);
					claimedAttributeRoleVector.Add(derGeneralRoleString);
					
					DerSet roleSignerAttributeSet = new DerSet(claimedAttributeRoleVector);
					DerObjectIdentifier objRoleSignerAttributeOID = new DerObjectIdentifier("1.2.3");
					
					Asn1EncodableVector roleSignerAttributeVector = new Asn1EncodableVector();
					roleSignerAttributeVector.Add(objRoleSignerAttributeOID);
					roleSignerAttributeVector.Add(roleSignerAttributeSet);
					DerSequence roleSignerAttributeSequence = new DerSequence(roleSignerAttributeVector);
					
					Asn1EncodableVector roleAttributeVector = new Asn1EncodableVector();
					roleAttributeVector.Add(roleSignerAttributeSequence);
					DerSequence roleAttributeSequence = new DerSequence(roleAttributeVector);
					claimedAttributeVector.Add(new DerTaggedObject(false, 0, roleAttributeSequence));
				}

				if (m_byteArrSamlAscertion != null && (m_byteArrSamlAscertion.Length > 1)) {
					
					Asn1EncodableVector SAMLAssertionSignerAttributeVector = new Asn1EncodableVector();
					DerOctetString SAMLAssertionSequence = new DerOctetString(m_byteArrSamlAscertion);
					
					SAMLAssertionSignerAttributeVector.Add(SAMLAssertionSequence);
					
					DerSet SAMLAssertionSignerAttributeSet = new DerSet(SAMLAssertionSignerAttributeVector);
					DerObjectIdentifier objSAMLAssertionSignerAttributeOID = new DerObjectIdentifier("0.4.0.19122.1.2");
					
					Asn1EncodableVector SAMLAssertionSignerAttributeVector1 = new Asn1EncodableVector();
					SAMLAssertionSignerAttributeVector1.Add(objSAMLAssertionSignerAttributeOID);
					SAMLAssertionSignerAttributeVector1.Add(SAMLAssertionSignerAttributeSet);
					DerSequence SAMLAssertionSignerAttributeSequence = new DerSequence(SAMLAssertionSignerAttributeVector1);
					
					Asn1EncodableVector samlAttributeVector = new Asn1EncodableVector();
					samlAttributeVector.Add(SAMLAssertionSignerAttributeSequence);
					DerSequence samlAttributeSequence = new DerSequence(samlAttributeVector);
					claimedAttributeVector.Add(new DerTaggedObject(false, 2, samlAttributeSequence));
				}
				
				DerSequence claimedAttributeSequence = new DerSequence(claimedAttributeVector);
				obj_signedAttVector.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier("0.4.0.19122.1.1"), new DerSet(claimedAttributeSequence)));
			}

			// Entered when any of the policy OID, URI or user notice is non-null; the OID is
			// parsed unconditionally and the policy document must be non-empty, otherwise this
			// throws and GetToBeSignedData returns nothing.
			if ((m_strSignaturePolicyOID != null) || (m_strSignaturePolicyURI != null) || (m_strSignaturePolicyUserNotice != null))
			{
				Asn1EncodableVector epesVector = new Asn1EncodableVector();
				
				DerObjectIdentifier sigPolicyIdentifier = new DerObjectIdentifier(m_strSignaturePolicyOID);
				epesVector.Add(sigPolicyIdentifier);

				// The policy hash uses the same digest as the signature; for example, with SHA512
				// it is 64 bytes, paired with that algorithm's identifier.
				if (m_byteArrPolicyDocument != null && m_byteArrPolicyDocument.Length > 0){
					Asn1EncodableVector digestSigPolicyVector = new Asn1EncodableVector();
					
					digestSigPolicyVector.Add(new AlgorithmIdentifier(GetDigestAlgorithmOID(m_strDigestAlgorithm)));
					digestSigPolicyVector.Add(new DerOctetString(ComputeHash(m_byteArrPolicyDocument)));					
					
					DerSequence digestSigPolicy = new DerSequence(digestSigPolicyVector);
					epesVector.Add(digestSigPolicy);
				}else
				{
					throw new Exception("Failed to find signature policy file");
				}
				
				DerSequence  sigPolicyQualifier = null;
				
				Asn1EncodableVector sigPolicyQualifiers = new Asn1EncodableVector();

				if (m_strSignaturePolicyURI != null && (!m_strSignaturePolicyURI.Equals(""))) {
					
					Asn1EncodableVector spUriVector = new Asn1EncodableVector(); 
					spUriVector.Add(new DerObjectIdentifier("1.2.840.113549.1.9.16.5.1")); 
					spUriVector.Add(new DerIA5String(m_strSignaturePolicyURI));

					DerSequence spUri = new DerSequence(spUriVector);
					sigPolicyQualifiers.Add(spUri);
				}
				
				if (m_strSignaturePolicyUserNotice != null && (!m_strSignaturePolicyUserNotice.Equals(""))) {

					Asn1EncodableVector spUserNoticeVector = new Asn1EncodableVector(); 
					spUserNoticeVector.Add(new DerObjectIdentifier("1.2.840.113549.1.9.16.5.2"));
					Asn1EncodableVector spTempVector = new Asn1EncodableVector();					
					spTempVector.Add(new DerPrintableString(m_strSignaturePolicyUserNotice));					
					
					DerSequence spTemp = new DerSequence(spTempVector);
					spUserNoticeVector.Add(spTemp); 
					
					DerSequence spUserNotice = new DerSequence(spUserNoticeVector);
					sigPolicyQualifiers.Add(spUserNotice);
				}
				
				// The qualifier sequence is appended only when a URI or user notice was added, so
				// an empty qualifier list is never written.
				if (sigPolicyQualifiers.Count > 0) { 

					sigPolicyQualifier = new DerSequence(sigPolicyQualifiers);
					epesVector.Add(sigPolicyQualifier);
				}

				DerSequence epesPolicy = new DerSequence(epesVector);

		        obj_signedAttVector.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier("1.2.840.113549.1.9.16.2.15"), new DerSet(epesPolicy)));
			}
		}

        /// <summary>
        /// Builds the single signer info: version 1, issuer and serial number, digest algorithm
        /// with NULL parameters, the stored signed attributes, the signature algorithm, and then
        /// the signature bytes as an octet string.
        /// </summary>
        private DerSequence AddSignerInfo(byte[] a_bytePkcs1Signature)
        {

            Asn1EncodableVector signerInfoVector = new Asn1EncodableVector();
            DerInteger versionNumber = new DerInteger(1);
			
			signerInfoVector.Add(versionNumber);

            //BigInteger removes leading zero before converting
            System.Numerics.BigInteger temp;           

            // Example: the serial string 00A1 parses to 161, and its decimal text 161 is what the
            // BouncyCastle BigInteger constructor reads, since that constructor takes base ten.
            temp = System.Numerics.BigInteger.Parse(m_objSignerCertificate.GetSerialNumberString(), System.Globalization.NumberStyles.HexNumber);
            
            // The true flag makes X509Name reverse the component order of the .NET name string
            // before encoding.
            IssuerAndSerialNumber objIssuerAndSerialNumber = new IssuerAndSerialNumber(new X509Name(true, m_objSignerCertificate.IssuerName.Name), new DerInteger(new Org.BouncyCastle.Math.BigInteger(temp.ToString())));

            signerInfoVector.Add(objIssuerAndSerialNumber);

            Asn1EncodableVector digesetAlgoAndParamsVector = new Asn1EncodableVector();
            digesetAlgoAndParamsVector.Add(new DerObjectIdentifier(this.GetDigestAlgorithmOID(m_strDigestAlgorithm)));
		    digesetAlgoAndParamsVector.Add(DerNull.Instance);
			signerInfoVector.Add(new DerSequence(digesetAlgoAndParamsVector));

            // Implicit tagging swaps the SET tag for [0] but keeps the content, so a verifier can
            // rebuild the signed SET encoding by restoring that tag.
            signerInfoVector.Add(new DerTaggedObject(false, 0, obj_derSetSignedAttrs));

            AlgorithmIdentifier hashingAlgoId = new AlgorithmIdentifier(new DerObjectIdentifier(this.GetDigestAlgorithmOID(m_strDigestAlgorithm)), null);

            // Uses the same hash for the message and for MGF1, with a salt as long as the hash
            // output; these parameters are built on every call but written only for PSS.
            RsassaPssParameters pssParams = new RsassaPssParameters(hashingAlgoId, new AlgorithmIdentifier(PkcsObjectIdentifiers.IdMgf1, hashingAlgoId), new DerInteger(this.getSaltLength()), RsassaPssParameters.DefaultTrailerField);

            Asn1EncodableVector digestAndEncryptionVector = new Asn1EncodableVector();
			if (m_strSignaturePaddingScheme.Equals("PSS", StringComparison.InvariantCultureIgnoreCase))
			{
                digestAndEncryptionVector.Add(new DerObjectIdentifier(CmsSignedGenerator.EncryptionRsaPss));
			    digestAndEncryptionVector.Add(pssParams); 
			}
			else
			{
				digestAndEncryptionVector.Add(new DerObjectIdentifier(this.GetSignatureAlgorithmOID(m_strDigestAlgorithm)));
				digestAndEncryptionVector.Add(DerNull.Instance);
			}
			signerInfoVector.Add(new DerSequence(digestAndEncryptionVector));

            // The signature bytes are written unchanged, so the algorithm that produced them has
            // to match the identifiers chosen above.
            signerInfoVector.Add(new DerOctetString(a_bytePkcs1Signature));

            DerSequence objDerSignerInfo = new DerSequence(signerInfoVector);

            return objDerSignerInfo;
        }

        /// <summary>
        /// Builds the SignedData: version 1, a single digest algorithm, the encapsulated content
        /// info, all chain certificates under implicit [0], and one signer info. Revocation data is
        /// not placed here; it only travels in the signed attribute.
        /// </summary>
        private DerSequence AddSignedData(byte[] a_bytePkcs1Signature)
        {
            Asn1EncodableVector signedDataVector = new Asn1EncodableVector();
            DerInteger versionNumber = new DerInteger(1);
			signedDataVector.Add(versionNumber);

			Asn1EncodableVector digestAlgosVector = new Asn1EncodableVector();
			digestAlgosVector.Add(new DerObjectIdentifier(this.GetDigestAlgorithmOID(m_strDigestAlgorithm)));
			digestAlgosVector.Add(DerNull.Instance);
			DerSet digestAlgoSet = new DerSet(new DerSequence(digestAlgosVector));
			signedDataVector.Add(digestAlgoSet);

			Asn1EncodableVector encapContentInfoSequenceVector = new Asn1EncodableVector();
			encapContentInfoSequenceVector.Add(new DerObjectIdentifier("1.2.840.113549.1.7.1"));

			// Content is embedded only in ENVELOPING mode; otherwise the content info carries just
			// its type, and the data travels separately.
			if (m_strSignatureMode.Equals("ENVELOPING", StringComparison.InvariantCultureIgnoreCase)) {

				encapContentInfoSequenceVector.Add(new DerTaggedObject(true, 0, new DerOctetString(m_bytePdfHash)));
			}
			signedDataVector.Add(new DerSequence(encapContentInfoSequenceVector));

            Asn1EncodableVector certificatesVector = new Asn1EncodableVector();

            // Each certificate's raw DER is parsed back into an ASN.1 object so it is embedded as
            // structure; a null chain throws NullReferenceException in this loop.
            foreach (X509Certificate2 objSignerCertificate in m_objSignerCertificateChain)
            {
                Asn1InputStream asn1InputStream = new Asn1InputStream(objSignerCertificate.GetRawCertData());
                certificatesVector.Add(asn1InputStream.ReadObject());
            }

            DerSet objDerSetCertificates = new DerSet(certificatesVector);
            signedDataVector.Add(new DerTaggedObject(false, 0, objDerSetCertificates));

            DerSet objDerSetSignerInfos = new DerSet(AddSignerInfo(a_bytePkcs1Signature));
            signedDataVector.Add(objDerSetSignerInfos);    

            DerSequence objDerSignedData = new DerSequence(signedDataVector);
			
			return objDerSignedData;
        }

        /// <summary>
        /// Maps the digest name to its algorithm OID, falling back to the SHA256 entry; the choice
        /// reads m_strDigestAlgorithm, and every caller passes that same field.
        /// </summary>
        private String GetDigestAlgorithmOID(String a_strDigestAlgorithm)
        {                       
     
            if (m_strDigestAlgorithm.Equals("SHA1", StringComparison.InvariantCultureIgnoreCase)) {
                return "1.3.14.3.2.26";
            }
	     	else if (m_strDigestAlgorithm.Equals("SHA224", StringComparison.InvariantCultureIgnoreCase)) {
                return "2.16.840.1.101.3.4.2.4";
            }
		    else if (m_strDigestAlgorithm.Equals("SHA256", StringComparison.InvariantCultureIgnoreCase)) {
                return "2.16.840.1.101.3.4.2.1";
            }
		    else if (m_strDigestAlgorithm.Equals("SHA384", StringComparison.InvariantCultureIgnoreCase)) {
                return "2.16.840.1.101.3.4.2.2";
            }
		    else if (m_strDigestAlgorithm.Equals("SHA512", StringComparison.InvariantCultureIgnoreCase)) {
                return "2.16.840.1.101.3.4.2.3";
            }
		    else {
                return "2.16.840.1.101.3.4.2.1";
            }
        }

        /// <summary>
        /// The parameter shadows the field of the same name, and the choice reads the parameter;
        /// unknown names get the SHA256 entry.
        /// </summary>
        private String GetSignatureAlgorithmOID(string m_strDigestAlgorithm) {
		    
		    if (m_strDigestAlgorithm.Equals("SHA1", StringComparison.InvariantCultureIgnoreCase)) {
			    return "1.2.840.113549.1.1.5";
		    }
		    else if (m_strDigestAlgorithm.Equals("SHA224", StringComparison.InvariantCultureIgnoreCase)) {
			    return "1.2.840.113549.1.1.14";
		    }
		    else if (m_strDigestAlgorithm.Equals("SHA256", StringComparison.InvariantCultureIgnoreCase)) {
			    return "1.2.840.113549.1.1.11";
		    }
		    else if (m_strDigestAlgorithm.Equals("SHA384", StringComparison.InvariantCultureIgnoreCase)) {
			    return "1.2.840.113549.1.1.12";
		    }
		    else if (m_strDigestAlgorithm.Equals("SHA512", StringComparison.InvariantCultureIgnoreCase)) {
			    return "1.2.840.113549.1.1.13";
		    }
		    else {
			    return "1.2.840.113549.1.1.11";
		    }
	    }

        /// <summary>
        /// The salt length in bytes equals the hash output size: SHA1 gives 20, SHA224 28, SHA256
        /// 32, SHA384 48 and SHA512 64, and unknown names get 32 to match the SHA-256 fallback.
        /// </summary>
        public int getSaltLength() {
		    
		    if (m_strDigestAlgorithm.Equals("SHA1", StringComparison.InvariantCultureIgnoreCase)) {
			    return 20;
		    }
		    else if (m_strDigestAlgorithm.Equals("SHA224", StringComparison.InvariantCultureIgnoreCase)) {
			    return 28;
		    }
		    else if (m_strDigestAlgorithm.Equals("SHA256", StringComparison.InvariantCultureIgnoreCase)) {
			    return 32;
		    }
		    else if (m_strDigestAlgorithm.Equals("SHA384", StringComparison.InvariantCultureIgnoreCase)) {
			    return 48;
		    }
		    else if (m_strDigestAlgorithm.Equals("SHA512", StringComparison.InvariantCultureIgnoreCase)) {
			    return 64;
		    }
		    return 32;
	    }
    }
}
