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


namespace Com.Dallanix.ADSS.Client.API.RA
{
    public class ScepRequest : Request
    {
        public static int GET = 1;

        public static int POST = 2;

        /// <summary>
        /// These message type numbers decide which branch ToSCEP takes. The constructor chosen
        /// fixes the type, and the operation-type constructor sets neither value, so the field
        /// stays 0.
        /// </summary>
        private static int MESSAGE_TYPE_PKCSREQ = 19;
        private static int MESSAGE_TYPE_GETCERT = 21;

        public static String OPERATION_TYPE_GETCACERT = "GetCACert";
        public static String OPERATION_TYPE_GETCACAPS = "GetCACaps";

        private String m_strIssuerName;
        private String m_strSerialNumber;
        private byte[] m_byteSenderNonce;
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
        /// By default the digest OID and signature algorithm name describe SHA-256 with RSA. If one
        /// is changed with its setter, the other should be changed to match.
        /// </summary>
        private String m_strDigestAlgorithmOID = "2.16.840.1.101.3.4.2.1";
        private String m_strSignatureAlgorithm = "SHA256WithRSAEncryption";
        private String m_strResContentType;

        public ScepRequest(String a_strOperationType)
            : base(null)
        {
            m_strOperationType = a_strOperationType;
        }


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


        public void SetDigestAlgorithmOID(String a_strDigestAlgorithmOID)
        {
            m_strDigestAlgorithmOID = a_strDigestAlgorithmOID;
        }


        public void SetSignatureAlgorithm(String a_strSignatureAlgorithm)
        {
            m_strSignatureAlgorithm = a_strSignatureAlgorithm;
        }


        public void SetChallengePassword(String a_strChallengePassword)
        {
            m_strChallengePassword = a_strChallengePassword;
        }


        public void SetRequestMethod(int a_iRequestMethod)
        {
            m_iRequestMethod = a_iRequestMethod;
        }

        /// <summary>
        /// Building the body comes first, because a null result picks the request shape. With GET,
        /// null means a CA query chosen by operation type. With POST, null means the request cannot
        /// be sent and an exception is thrown.
        /// </summary>
        public override Response Send(String a_strUrl)
        {
            byte[] byteSCEP = ToSCEP();

            HTTPTransporter httpTransporter = new HTTPTransporter(a_strUrl);

            // The method is passed as the text of the numeric constant, for example "1" for GET or
            // "2" for POST, not as an HTTP verb name.
            httpTransporter.SetRequestMethod(m_iRequestMethod.ToString());

            HTTPMessage httpRequest = new HTTPMessage();

            if (m_iRequestMethod == GET)
            {
                if (byteSCEP != null)
                {
                    httpRequest.SetHeader("Content-Type", ScepResponse.RES_CONTENT_TYPE_PKCSRES);
                    httpRequest.SetBody(Encoding.ASCII.GetBytes(ScepResponse.RES_CONTENT_TYPE_PKCSRES));
                    // The encoded message is appended to the query string as it is, with no URL
                    // escaping. Characters such as '+', '/' or '=' in the encoded form reach the
                    // server unchanged.
                    String strMessage = Util.Util.Encode(byteSCEP);
                    String strGetUri = "adss/ra/scep?operation=PKIOperation&message=" + strMessage;
                    httpTransporter.setGetUriString(strGetUri);
                }

                else if (m_strOperationType != null && m_strOperationType
                        .Equals(OPERATION_TYPE_GETCACERT,System.StringComparison.InvariantCultureIgnoreCase))
                {
                    httpRequest.SetHeader("Content-Type", ScepResponse.RES_CONTENT_TYPE_CACERT);
                    httpRequest.SetBody(Encoding.ASCII.GetBytes(ScepResponse.RES_CONTENT_TYPE_CACERT));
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
                    throw new SystemException("Missing request attribute");
                }
            }
            else
            {
                if (byteSCEP != null)
                {
                    httpRequest.SetHeader("Content-Type", ScepResponse.RES_CONTENT_TYPE_PKCSRES);
                    httpRequest.SetHeader("Content-Length", "" + byteSCEP.Length);
                    httpRequest.SetBody(byteSCEP);
                }
                else
                {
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

            // -1 means no retry count was set, so the transporter keeps its default.
            if (m_iRequestRetries != -1)
            {
                httpTransporter.setConnectionRetries(m_iRequestRetries);
            }

            httpTransporter.SetTimeout(m_iTimeout);

            int iHttpResponseCode = httpTransporter.Send(httpRequest);

            if (iHttpResponseCode == HTTPTransporter.OK)
            {
                Dictionary<string, string> headerTable = httpTransporter.GetResponseHeaders();
                if (headerTable != null)
                {
                    // The header lookup is exact. If the reply has no Content-Type entry, the
                    // indexer throws KeyNotFoundException, and nothing here catches it.
                    m_strResContentType = headerTable["Content-Type"];
                }

                return ParseResponse(httpTransporter.GetResponse());
            }

            // A non-OK status is handed to the object overload as a plain string. The ScepResponse
            // parser therefore receives a message instead of a reply body.
            return ParseResponse("SCEP request failed, error code : " + iHttpResponseCode);
        }


        /// <summary>
        /// This returns null for every message type. As a result, POST requests always throw, and
        /// GET requests work only for the GetCACert and GetCACaps operations.
        /// </summary>
        private byte[] ToSCEP()
        {

            byte[] byteJSONRequest = null;

            if (m_iMessageType == MESSAGE_TYPE_PKCSREQ)
            {
                if (m_strChallengePassword != null)
                {
                }
            }

            else if (m_iMessageType == MESSAGE_TYPE_GETCERT)
            {
            }
            else
            {
                byteJSONRequest = null;
            }

            return byteJSONRequest;
        }

        /// <summary>
        /// The private key and the response content type are passed on, so the response can be
        /// decoded with the key that belongs to this request. The content type is null when the
        /// reply carried no headers.
        /// </summary>
        protected override Response ParseResponse(Object a_objHttpMessage)
        {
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
        /// SCEP messages are binary, so this returns a fixed error document instead of a serialised
        /// request.
        /// </summary>
        public override XmlDocument ToXML()
        {
            return Util.Util.CreateDocument(Encoding.ASCII.GetBytes(
                    "<Error>This function only works for XML based protocols. SCEP doesn't support XML format</Error>"));
        }
    }
}
