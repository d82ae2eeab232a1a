/*
 * Builds a SCEP request, sends it over HTTP and wraps the reply in a ScepResponse. The key-pair
 * constructors choose either a PKCSReq message, which requests a certificate for a subject DN, or
 * a GetCert message, which looks one up by issuer and serial. The one-argument constructor only
 * names a GetCACert or GetCACaps operation. Send calls ToSCEP, which builds the inner PKCS#10 or
 * IssuerAndSerialNumber and has ToPkiMessage envelope it for the CA certificate and sign it. The
 * message goes out by GET or POST through HTTPTransporter, using the proxy, SSL, retry and timeout
 * settings inherited from Request, and the setters take effect only if called before Send.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using Org.BouncyCastle.Asn1.Pkcs;
using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using X509Certificate = System.Security.Cryptography.X509Certificates.X509Certificate;


namespace Com.Dallanix.ADSS.Client.API.RA
{
    public class ScepRequest : Request
    {
        /// <summary>
        /// Values for SetRequestMethod; any value other than GET is sent as POST.
        /// </summary>
        public static int GET = 1;

        public static int POST = 2;

        /// <summary>
        /// SCEP messageType values from RFC 8894 (PKCSReq 19, GetCert 21), written into the signed
        /// attributes as decimal text.
        /// </summary>
        private static int MESSAGE_TYPE_PKCSREQ = 19;
        private static int MESSAGE_TYPE_GETCERT = 21;

        /// <summary>
        /// Operation names for the one-argument constructor; Send matches them without case, and
        /// only on the GET path.
        /// </summary>
        public static String OPERATION_TYPE_GETCACERT = "GetCACert";
        public static String OPERATION_TYPE_GETCACAPS = "GetCACaps";

        private String m_strIssuerName;
        private String m_strSerialNumber;
        /// <summary>
        /// Copied into the senderNonce attribute exactly as given; this class does not generate a
        /// nonce.
        /// </summary>
        private byte[] m_byteSenderNonce;
        /// <summary>
        /// Stays 0 for the operation-only constructor, which makes ToSCEP return null.
        /// </summary>
        private int m_iMessageType;
        private String m_strOperationType;
        private int m_iRequestMethod = POST;
        private String m_strSubjectDN;
        private String m_strChallengePassword;
        private String m_strTransactionID;
        private PublicKey m_objPublicKey;
        private AsymmetricKeyParameter m_objPrivateKey;
        private X509Certificate m_objEncryptionCert;
        /// <summary>
        /// The OID of SHA-256, used as the signer's digest, which matches the SHA-256 default
        /// signature algorithm below.
        /// </summary>
        private String m_strDigestAlgorithmOID = "2.16.840.1.101.3.4.2.1";
        private String m_strSignatureAlgorithm = "SHA256WithRSAEncryption";
        /// <summary>
        /// The Content-Type header of the last OK reply, which ParseResponse passes on to
        /// ScepResponse.
        /// </summary>
        private String m_strResContentType;

        /// <summary>
        /// An operation-only request with no keys or message type, so Send can only deliver it by
        /// GET.
        /// </summary>
        public ScepRequest(String a_strOperationType)
            : base(null)
        {
            m_strOperationType = a_strOperationType;
        }


        /// <summary>
        /// A PKCSReq request: the keys sign a PKCS#10 for the subject DN, and the encryption
        /// certificate is the recipient of the envelope.
        /// </summary>
        public ScepRequest(PublicKey a_objPublicKey,
            AsymmetricKeyParameter a_objPrivateKey,
            X509Certificate a_objEncryptionCert,
            String a_strSubjectDN, String a_strTransactionID,
            byte[] a_byteSenderNonce)
                : base(null)
        {
             m_objPublicKey = a_objPublicKey;
            m_objPrivateKey = a_objPrivateKey;
            m_objEncryptionCert = a_objEncryptionCert;

            m_strSubjectDN = a_strSubjectDN;
            m_strTransactionID = a_strTransactionID;
            m_byteSenderNonce = a_byteSenderNonce;
            m_iMessageType = MESSAGE_TYPE_PKCSREQ;
        }


        /// <summary>
        /// A GetCert request for an existing certificate named by issuer DN and serial. It has no
        /// subject DN, so the signer certificate is named after the transaction ID.
        /// </summary>
        public ScepRequest(PublicKey a_objPublicKey,
            AsymmetricKeyParameter a_objPrivateKey,
            X509Certificate a_objEncryptionCert,
            String a_strIssuerName, String a_strSerialNumber,
            String a_strTransactionID, byte[] a_byteSenderNonce)
                : base(null)
        {
            m_objPublicKey = a_objPublicKey;
            m_objPrivateKey = a_objPrivateKey;
            m_objEncryptionCert = a_objEncryptionCert;

            m_strIssuerName = a_strIssuerName;
            m_strSerialNumber = a_strSerialNumber;
            m_strTransactionID = a_strTransactionID;
            m_byteSenderNonce = a_byteSenderNonce;
            m_iMessageType = MESSAGE_TYPE_GETCERT;
        }


        /// <summary>
        /// Takes a digest OID string, not an algorithm name.
        /// </summary>
        public void SetDigestAlgorithmOID(String a_strDigestAlgorithmOID)
        {
            m_strDigestAlgorithmOID = a_strDigestAlgorithmOID;
        }


        /// <summary>
        /// A BouncyCastle signature algorithm name, used for both the PKCS#10 and the signer
        /// certificate.
        /// </summary>
        public void SetSignatureAlgorithm(String a_strSignatureAlgorithm)
        {
            m_strSignatureAlgorithm = a_strSignatureAlgorithm;
        }


        /// <summary>
        /// When set, it is added to the PKCS#10 as a challengePassword attribute; it applies to
        /// PKCSReq only.
        /// </summary>
        public void SetChallengePassword(String a_strChallengePassword)
        {
            m_strChallengePassword = a_strChallengePassword;
        }


        public void SetRequestMethod(int a_iRequestMethod)
        {
            m_iRequestMethod = a_iRequestMethod;
        }

        public override Response Send(String a_strUrl)
        {
            // The message is built before any transport setup, so key or encoding failures throw
            // before a connection is attempted.
            byte[] byteSCEP = ToSCEP();

            HTTPTransporter httpTransporter = new HTTPTransporter(a_strUrl);

            // The numeric constant is mapped to the transporter's own verb strings.
            httpTransporter.SetRequestMethod(m_iRequestMethod == GET ? HTTPTransporter.GET : HTTPTransporter.POST);

            HTTPMessage httpRequest = new HTTPMessage();

            if (m_iRequestMethod == GET)
            {
                // Message requests go in the query string; the encoded pkiMessage is
                // percent-escaped so reserved characters keep their meaning.
                if (byteSCEP != null)
                {
                    // The GET branches still set a Content-Type header, plus a body holding that
                    // same content-type text.
                    httpRequest.SetHeader("Content-Type", ScepResponse.RES_CONTENT_TYPE_PKCSRES);
                    httpRequest.SetBody(Encoding.ASCII.GetBytes(ScepResponse.RES_CONTENT_TYPE_PKCSRES));
                    String strMessage = Uri.EscapeDataString(Util.Util.Encode(byteSCEP));
                    String strGetUri = "adss/ra/scep?operation=PKIOperation&message=" + strMessage;
                    httpTransporter.setGetUriString(strGetUri);
                }

                else if (m_strOperationType != null && m_strOperationType
                        .Equals(OPERATION_TYPE_GETCACERT,System.StringComparison.InvariantCultureIgnoreCase))
                {
                    httpRequest.SetHeader("Content-Type", ScepResponse.RES_CONTENT_TYPE_CACERT);
                    httpRequest.SetBody(Encoding.ASCII.GetBytes(ScepResponse.RES_CONTENT_TYPE_CACERT));
                    // The CA name in the query is fixed to default-ca.
                    String strGetUri = "adss/ra/scep?operation=GetCACert&message=default-ca";

                    httpTransporter.setGetUriString(strGetUri);
                }

                else if (m_strOperationType != null && m_strOperationType
                    .Equals(OPERATION_TYPE_GETCACAPS,System.StringComparison.InvariantCultureIgnoreCase))
                {
                    httpRequest.SetHeader("Content-Type", ScepResponse.RES_CONTENT_TYPE_CACAPS);
                    httpRequest.SetBody(Encoding.ASCII.GetBytes(ScepResponse.RES_CONTENT_TYPE_CACAPS));
                    String strGetUri = "adss/ra/scep?operation=GetCACaps&message=default-ca";

                    httpTransporter.setGetUriString(strGetUri);
                }

                else
                {
                    // A GET with neither a message nor a known operation name cannot be formed.
                    throw new SystemException("Missing request attribute");
                }
            }
            else
            {
                if (byteSCEP != null)
                {
                    httpRequest.SetHeader("Content-Type", ScepResponse.RES_CONTENT_TYPE_PKCSRES);
                    // The length in bytes as decimal text, so a 1520-byte message gives "1520".
                    httpRequest.SetHeader("Content-Length", "" + byteSCEP.Length);
                    httpRequest.SetBody(byteSCEP);
                }
                else
                {
                    // POST carries only pkiMessages, so operation-only requests throw here.
                    throw new SystemException("Missing request attribute");
                }
            }

            if (m_strProxyHost != null)
            {
                httpTransporter.SetProxy(m_iAuthType, m_strProxyHost, m_iPorxyPort, m_strProxyUser, m_strProxyPass, m_bDigestAuth);
            }

            if (m_objSslKey != null)
            {
                httpTransporter.SetSslClientCredentials(m_objSslKey);
            }

            // A value of -1 means no retry count was set, and the transporter is left as it is.
            if (m_iRequestRetries != -1)
            {
                httpTransporter.setConnectionRetries(m_iRequestRetries);
            }

            // The timeout is always applied, unlike the optional settings above.
            httpTransporter.SetTimeout(m_iTimeout);

            int iHttpResponseCode = httpTransporter.Send(httpRequest);

            if (iHttpResponseCode == HTTPTransporter.OK)
            {
                // The content type is captured before ParseResponse runs, because ParseResponse
                // passes it to ScepResponse.
                Dictionary<string, string> headerTable = httpTransporter.GetResponseHeaders();
                if (headerTable != null)
                {
                    m_strResContentType = headerTable["Content-Type"];
                }

                return ParseResponse(httpTransporter.GetResponse());
            }

            // A non-OK code still produces a ScepResponse through the same overload; code 404, for
            // example, gives "SCEP request failed, error code : 404".
            return ParseResponse("SCEP request failed, error code : " + iHttpResponseCode);
        }


        /// <summary>
        /// Builds the pkiMessage (RFC 8894) for PKCSReq or GetCert; null for the operation-type
        /// requests, so POST then throws and GET sends the CA query.
        /// </summary>
        private byte[] ToSCEP()
        {

            byte[] byteJSONRequest = null;

            if (m_iMessageType == MESSAGE_TYPE_PKCSREQ)
            {
                Asn1Set attributes = null;
                if (m_strChallengePassword != null)
                {
                    // Wrapped as a set holding one PKCS#9 challengePassword attribute, whose value
                    // is a PrintableString.
                    attributes = new DerSet(new AttributePkcs(PkcsObjectIdentifiers.Pkcs9AtChallengePassword,
                        new DerSet(new DerPrintableString(m_strChallengePassword))));
                }
                // The CSR is signed with the request's private key and algorithm, and its DER
                // encoding becomes the envelope content.
                byteJSONRequest = ToPkiMessage(new Pkcs10CertificationRequest(m_strSignatureAlgorithm,
                    new X509Name(m_strSubjectDN), BcPublicKey(), attributes, m_objPrivateKey).GetEncoded());
            }

            else if (m_iMessageType == MESSAGE_TYPE_GETCERT)
            {
                // BigInteger parses the serial as decimal, so "4660" is accepted while a hex form
                // such as "1234ABCD" throws.
                byteJSONRequest = ToPkiMessage(new Org.BouncyCastle.Asn1.Cms.IssuerAndSerialNumber(new X509Name(m_strIssuerName),
                    new BigInteger(m_strSerialNumber)).GetEncoded());
            }
            else
            {
                byteJSONRequest = null;
            }

            return byteJSONRequest;
        }

        /// <summary>
        /// Envelopes the message data for the CA (m_objEncryptionCert) and signs it with the
        /// request key under a self-signed certificate, carrying the SCEP attributes.
        /// </summary>
        private byte[] ToPkiMessage(byte[] a_byteMessageData)
        {
            // Only the CA certificate's key is a recipient, and the content is encrypted with
            // AES-128-CBC.
            CmsEnvelopedDataGenerator envelopedGenerator = new CmsEnvelopedDataGenerator();
            envelopedGenerator.AddKeyTransRecipient(new X509CertificateParser().ReadCertificate(m_objEncryptionCert.GetRawCertData()));
            byte[] byteEnveloped = envelopedGenerator.Generate(new CmsProcessableByteArray(a_byteMessageData), CmsEnvelopedGenerator.Aes128Cbc).GetEncoded();

            // The + is applied before ??, so a null subject DN gives "CN=" plus the transaction
            // ID, for example "CN=tx42".
            X509Name signerName = new X509Name(m_strSubjectDN ?? "CN=" + m_strTransactionID);
            X509V3CertificateGenerator certificateGenerator = new X509V3CertificateGenerator();
            // The tick count of the current UTC time is used as the serial, so calls at different
            // moments get different serials.
            certificateGenerator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            certificateGenerator.SetIssuerDN(signerName);
            certificateGenerator.SetSubjectDN(signerName);
            // The certificate is valid from ten minutes before now until one day after.
            certificateGenerator.SetNotBefore(DateTime.UtcNow.AddMinutes(-10));
            certificateGenerator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certificateGenerator.SetPublicKey(BcPublicKey());
            Org.BouncyCastle.X509.X509Certificate signerCert = certificateGenerator.Generate(new Asn1SignatureFactory(m_strSignatureAlgorithm, m_objPrivateKey));

            Asn1EncodableVector scepAttributes = new Asn1EncodableVector();
            // The signed attributes are the SCEP transactionID, messageType and senderNonce, with
            // the nonce stored as an octet string.
            scepAttributes.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier("2.16.840.1.113733.1.9.7"), new DerSet(new DerPrintableString(m_strTransactionID))));
            scepAttributes.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier("2.16.840.1.113733.1.9.2"), new DerSet(new DerPrintableString(m_iMessageType.ToString()))));
            scepAttributes.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier("2.16.840.1.113733.1.9.5"), new DerSet(new DerOctetString(m_byteSenderNonce))));
            CmsSignedDataGenerator signedGenerator = new CmsSignedDataGenerator();
            signedGenerator.AddSigner(m_objPrivateKey, signerCert, m_strDigestAlgorithmOID, new Org.BouncyCastle.Asn1.Cms.AttributeTable(scepAttributes), null);
            // The signer certificate is placed in the SignedData so a receiver can check the
            // signature without looking elsewhere.
            signedGenerator.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { signerCert })));
            // Passing true places the enveloped bytes inside the SignedData.
            return signedGenerator.Generate(CmsSignedGenerator.Data, new CmsProcessableByteArray(byteEnveloped), true).GetEncoded();
        }

        /// <summary>
        /// Rebuilds the .NET PublicKey as a SubjectPublicKeyInfo from its OID, encoded parameters
        /// and key bytes, so BouncyCastle can use it.
        /// </summary>
        private AsymmetricKeyParameter BcPublicKey()
        {
            return PublicKeyFactory.CreateKey(new SubjectPublicKeyInfo(
                new AlgorithmIdentifier(new DerObjectIdentifier(m_objPublicKey.Oid.Value), Asn1Object.FromByteArray(m_objPublicKey.EncodedParameters.RawData)),
                m_objPublicKey.EncodedKeyValue.RawData));
        }

        protected override Response ParseResponse(Object a_objHttpMessage)
        {
            // Passes the response-signing certificates, the request's private key and the captured
            // content type to ScepResponse.
            ScepResponse scepResponse = new ScepResponse(
                m_objResponseSigningCertificates, m_objPrivateKey, m_strResContentType);
            scepResponse.Parse(a_objHttpMessage);

            return scepResponse;
        }


        protected override Response ParseResponse(String a_strErrorMessage, Exception ex)
        {
            return new ScepResponse(a_strErrorMessage, ex);
        }
        /// <summary>
        /// Returns an Error document instead of the request, because SCEP messages are not XML.
        /// </summary>
        public override XmlDocument ToXML()
        {
            return Util.Util.CreateDocument(Encoding.ASCII.GetBytes(
                    "<Error>This function only works for XML based protocols. SCEP doesn't support XML format</Error>"));
        }
    }
}
