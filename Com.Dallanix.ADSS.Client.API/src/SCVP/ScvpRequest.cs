/// <summary>
/// Represents an SCVP (Simple Certificate Validation Protocol) Request object
/// </summary>
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using X509Certificate = System.Security.Cryptography.X509Certificates.X509Certificate;
using Com.Dallanix.ADSS.Client.API.SCVP.ASN1;
using Com.Dallanix.ADSS.Client.API.Transporter;
using System.IO;
using System.Collections;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto;
using Com.Dallanix.ADSS.Client.API.Util;
using System.Text;
using System.Xml;

namespace Com.Dallanix.ADSS.Client.API.SCVP
{
    /// <summary>
    /// Collects the settings for an SCVP certificate validation request, encodes them, optionally
    /// signs them, posts them over HTTP and turns the reply into an ScvpResponse. The constructors
    /// and the Add/Set methods only record values in fields. Nothing is encoded until Send calls
    /// ScvpSend, which calls ToSCVP to copy every recorded value into an ScvpValidationRequest,
    /// take its encoding and wrap it either as CMS SignedData (when SetSigningCredentials has been
    /// called first) or as a plain ContentInfo. Transport and encoding errors do not escape Send;
    /// they come back as an error ScvpResponse built by ParseResponse.
    /// </summary>
    public class ScvpRequest : Request
    {
        /// <summary>
        /// Dotted OID strings a caller can pass to AddWantBack; ToSCVP forwards each want-back
        /// string unchanged, so any OID string is accepted here.
        /// </summary>
        public static readonly String BEST_CERT_PATH = "1.3.6.1.5.5.7.18.1";
        public static readonly String REVOCATION_INFO = "1.3.6.1.5.5.7.18.2";
        public static readonly String PUBLIC_KEY_INFO = "1.3.6.1.5.5.7.18.4";
        public static readonly String CERT = "1.3.6.1.5.5.7.18.10";
        public static readonly String ALL_CERT_PATHS = "1.3.6.1.5.5.7.18.12";
        public static readonly String EE_REVOCATION_INFO = "1.3.6.1.5.5.7.18.13";
        public static readonly String CA_REVOCATION_INFO = "1.3.6.1.5.5.7.18.14";

        /// <summary>
        /// Single-digit string codes, one per general-name kind, numbered 0 through 8 in the order
        /// of the GeneralName choices.
        /// </summary>
        public static readonly String GNAME_OTHER_NAME = "0";
        public static readonly String GNAME_RFC822_NAME = "1";
        public static readonly String GNAME_DNS_NAME = "2";
        public static readonly String GNAME_X400_ADDRESS = "3";
        public static readonly String GNAME_DIRECTORY_NAME = "4";
        public static readonly String GNAME_EDI_PARTY_NAME = "5";
        public static readonly String GNAME_URI = "6";
        public static readonly String GNAME_IP_ADDRESS = "7";
        public static readonly String GNAME_REGISTERED_ID = "8";

        /// <summary>
        /// Validation algorithm OIDs a caller can pass to SetBasicValidationAlgorithmOID or
        /// SetNameValidationAlgorithmOID.
        /// </summary>
        public static readonly String ID_SVP_BASIC_VAL_ALG = "1.3.6.1.5.5.7.19.3";
        public static readonly String ID_SVP_NAME_VAL_ALG = "1.3.6.1.5.5.7.19.2";
        public static readonly String ID_NVA_DN_COMP_ALG = "1.3.6.1.5.5.7.19.4";

        /// <summary>
        /// Content type OID used by ToSCVP both as the SignedData eContentType and as the
        /// ContentInfo type of the unsigned request.
        /// </summary>
        public static readonly String SCVP_REQUEST_OID = "1.2.840.113549.1.9.16.1.10";

        private byte[] m_byteArrNonce;

        private List<X509Certificate> m_lstCertToValidate;
        private List<String> m_lstWantBacks;
        private List<X509Certificate> m_lstIntermediateCerts;
        private String m_strValidationPolicyRef;
        /// <summary>
        /// 1 January 1900 is the "not set" marker: ToSCVP sends a validation time only when this
        /// field differs from that exact value, so a caller who sets 1900-01-01 gets no validation
        /// time in the request.
        /// </summary>
        private DateTime m_dtValidationTime = new DateTime(1900, 1, 1);
        /// <summary>
        /// Created on the first AddRequestorRef call; keys are reference OIDs and values their
        /// strings. Hashtable.Add throws ArgumentException if the same OID is added twice.
        /// </summary>
        private Hashtable m_htRequestorRef;
        /// <summary>
        /// Each of these two tables holds at most one pair, because SetRequestorName and
        /// SetResponderName replace the whole table on every call.
        /// </summary>
        private Hashtable m_htRequestorName;
        private Hashtable m_htResponderName;
        /// <summary>
        /// True once any of the four response-flag setters has run. ToSCVP then sends all four
        /// flags, so any flag left unset goes out at the default given here: full request false,
        /// by-reference true, protect true, cached true.
        /// </summary>
        private bool m_boolIsResponseFlag = false;
        private bool m_boolFullRequestInResponse = false;
        private bool m_boolResponseValidationPolByRef = true;
        private bool m_boolProtectResponse = true;
        private bool m_boolCachedResponse = true;
        private String m_strBasicValidationAlgorithmOid;
        private String m_strNameValidationAlgorithmOid;

        /// <summary>
        /// These lists are created in both constructors, so the Add methods that fill them can run
        /// right away without a null check.
        /// </summary>
        private List<string> m_listGeneralNames;
        private List<string> m_listUserPolicySet;
        private bool m_boolInhibitPolicyMapping;
        private bool m_boolRequireExplicitPolicy;
        private bool m_boolInhibitAnyPolicy;
        private List<X509Certificate> m_listTrustAnchors;
        private List<string> m_listKeyUsages;
        private List<string> m_listExtendedKeyUsages;
        private List<string> m_listSpecifiedKeyUsages;

        /// <summary>
        /// Empty or null strings here mean "leave it to ScvpValidationRequest": ToSCVP forwards
        /// each one only when it is non-empty.
        /// </summary>
        private String m_strSignatureAlgorithm = null;
        private String m_strHashAlgorithm = null;
        private string m_strRequestorText = null;

        /// <summary>
        /// The signing key, certificate and certificate store are filled together by
        /// SetSigningCredentials. A non-null key is what makes ToSCVP produce SignedData instead of
        /// a bare ContentInfo.
        /// </summary>
        private Org.BouncyCastle.X509.X509Certificate m_objSigningCert = null;
        private IX509Store m_objSigningCertStore = null;
        private AsymmetricKeyParameter m_objSigningKey = null;
        private List<string> m_listCertChecks;

        /// <summary>
        /// Appends a check string without validation; ToSCVP forwards the list in insertion order.
        /// </summary>
        public void AddCertChecks(string a_strCertCheck)
        {
            m_listCertChecks.Add(a_strCertCheck);
        }

        /// <summary>
        /// Loads the certificate to validate from a file path. A null, empty or whitespace-only
        /// path or policy id throws a plain Exception before any file is read.
        /// </summary>
        public ScvpRequest(String a_strCertToValidatePath, String a_strValidationPolicyId) : base("ADSS-ClientSDK-SCVP-Client")
        {
            if (a_strCertToValidatePath == null || a_strCertToValidatePath.Trim().Equals(""))
            {
                throw new Exception("certificate path is required");
            }

            if (a_strValidationPolicyId == null || a_strValidationPolicyId.Trim().Equals(""))
            {
                throw new Exception("validation policy id is required");
            }

            this.m_lstCertToValidate = new List<X509Certificate>();
            // The X509Certificate(string) constructor reads the file, so a missing or unreadable
            // file throws here rather than at send time.
            this.m_lstCertToValidate.Add(new X509Certificate(a_strCertToValidatePath));
            this.m_strValidationPolicyRef = a_strValidationPolicyId;
            this.m_listTrustAnchors = new List<X509Certificate>();
            this.m_listKeyUsages = new List<string>();
            this.m_listExtendedKeyUsages = new List<string>();
            this.m_listSpecifiedKeyUsages = new List<string>();
            this.m_listUserPolicySet = new List<string>();
            this.m_listGeneralNames = new List<string>();
            this.m_listCertChecks = new List<string>();
        }
        /// <summary>
        /// Same as the path constructor but takes an already loaded certificate. A null certificate
        /// throws with the same "certificate path is required" message as the path form.
        /// </summary>
        public ScvpRequest(X509Certificate a_objCertToValidatet, String a_strValidationPolicyId)
            : base("ADSS-ClientSDK-SCVP-Client")
        {
            if (a_objCertToValidatet == null)
            {
                throw new Exception("certificate path is required");
            }

            if (a_strValidationPolicyId == null || a_strValidationPolicyId.Trim().Equals(""))
            {
                throw new Exception("validation policy id is required");
            }

            this.m_lstCertToValidate = new List<X509Certificate>();
            this.m_lstCertToValidate.Add(a_objCertToValidatet);
            this.m_strValidationPolicyRef = a_strValidationPolicyId;
            this.m_listTrustAnchors = new List<X509Certificate>();
            this.m_listKeyUsages = new List<string>();
            this.m_listExtendedKeyUsages = new List<string>();
            this.m_listSpecifiedKeyUsages = new List<string>();
            this.m_listUserPolicySet = new List<string>();
            this.m_listGeneralNames = new List<string>();
            this.m_listCertChecks = new List<string>();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strCertToValidatePath">Adds a certificate in the request</param>
        public void AddCertToValidate(String a_strCertToValidatePath)
        {
            // Adds one more certificate to the list that ScvpValidationRequest receives in its
            // constructor. The file is read immediately and the path is not checked for null or
            // empty first.
            this.m_lstCertToValidate.Add(new X509Certificate(a_strCertToValidatePath));
        }

        public void AddCertToValidate(X509Certificate a_certToValidatePath)
        {
            this.m_lstCertToValidate.Add(a_certToValidatePath);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_byteArrNonce">Set a nonce</param>
        public void SetNonce(byte[] a_byteArrNonce)
        {
            // Stored as given; ToSCVP includes the nonce whenever it is non-null, so an empty
            // array is still sent.
            this.m_byteArrNonce = a_byteArrNonce;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_dtValidationTime">Set a validation time that the requestor wants the chain to be checked</param>
        public void SetValidationTime(DateTime a_dtValidationTime)
        {
            // Passing 1900-01-01 exactly turns the validation time back off (see
            // m_dtValidationTime).
            this.m_dtValidationTime = a_dtValidationTime;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strWantBack">Add a wantback</param>
        public void AddWantBack(String a_strWantBack)
        {
            // The list is created lazily, so ToSCVP must treat a null list the same as an empty
            // one.
            if (this.m_lstWantBacks == null)
            {
                this.m_lstWantBacks = new List<String>();
            }
            this.m_lstWantBacks.Add(a_strWantBack);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strRefId">OID specifying the identifier fields e.g. 1.2.840.113549.1.9.2 for </param>
        /// <param name="a_strRefValue">String for the unique identification inside the specified identifier fields</param>
        public void AddRequestorRef(String a_strRefId, String a_strRefValue)
        {
            if (this.m_htRequestorRef == null)
            {
                this.m_htRequestorRef = new Hashtable();
            }
            // A second call with the same OID throws, because Hashtable.Add rejects duplicate
            // keys.
            this.m_htRequestorRef.Add(a_strRefId, a_strRefValue);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strRequesterId">RequestorName reference id</param>
        /// <param name="a_strRequesterValue">RequestorName reference value</param>
        public void SetRequestorName(String a_strRequesterId, String a_strRequesterValue){
            // Replaces any earlier name: only the pair from the last call is sent.
            this.m_htRequestorName = new Hashtable();
            this.m_htRequestorName.Add(a_strRequesterId, a_strRequesterValue);
        }

        /// <summary>
        /// Sets Intermediate certificates Store 
        /// </summary>
        /// <param name="a_strFilePath"></param>
        public void AddIntermediateCertificate(String a_strFilePath)
        {
            // The file is loaded before the list is touched, so a failed load leaves the list
            // unchanged.
            X509Certificate objIntermediateCert = new X509Certificate(a_strFilePath);
            if (this.m_lstIntermediateCerts == null)
            {
                this.m_lstIntermediateCerts = new List<X509Certificate>();
            }
            this.m_lstIntermediateCerts.Add(objIntermediateCert);
        }
        /// <summary>
        /// Sets Intermediate certificates Store 
        /// </summary>
        /// <param name="a_objIntermediateCert"></param>
        public void AddIntermediateCertificate(X509Certificate a_objIntermediateCert)
        {
            if (this.m_lstIntermediateCerts == null)
            {
                this.m_lstIntermediateCerts = new List<X509Certificate>();
            }
            this.m_lstIntermediateCerts.Add(a_objIntermediateCert);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strResponderId">responderName reference id</param>
        /// <param name="a_strtResponderValue">responderName reference value</param>
        public void SetResponderName(String a_strResponderId, String a_strtResponderValue)
        {
            // Replaces any earlier responder name, so only the last pair set is sent.
            this.m_htResponderName = new Hashtable();
            this.m_htResponderName.Add(a_strResponderId, a_strtResponderValue);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_boolFullRequestInResponse">set full request in response</param>
        public void SetFullRequestInResponse(bool a_boolFullRequestInResponse)
        {
            // Each response setter raises m_boolIsResponseFlag. Example: calling only
            // SetCachedResponse(false) makes ToSCVP send full=false, byRef=true, protect=true,
            // cached=false.
            this.m_boolIsResponseFlag = true;
            this.m_boolFullRequestInResponse = a_boolFullRequestInResponse;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_boolResponseValidationPolByRef">Response validation policy by reference</param>
        public void SetResponseValidationPolByRef(bool a_boolResponseValidationPolByRef)
        {
            this.m_boolIsResponseFlag = true;
            this.m_boolResponseValidationPolByRef = a_boolResponseValidationPolByRef;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_boolProtectResponse">Protect response from tempering attacks </param>
        public void SetProtectResponse(bool a_boolProtectResponse)
        {
            this.m_boolIsResponseFlag = true;
            this.m_boolProtectResponse = a_boolProtectResponse;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_boolCachedResponse">Request a cached response</param>
        public void SetCachedResponse(bool a_boolCachedResponse){
            this.m_boolIsResponseFlag = true;
            this.m_boolCachedResponse = a_boolCachedResponse;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strKeyUsage">List certifcate keyUsaages that may be acceptable</param>
        public void AddKeyUsage(string a_strKeyUsage)
        {
            this.m_listKeyUsages.Add(a_strKeyUsage);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strExtKeyUsage">List certifcate Extended keyUsaages that may be acceptable</param>
        public void AddExtendedKeyUsage(string a_strExtKeyUsage)
        {
            this.m_listExtendedKeyUsages.Add(a_strExtKeyUsage);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strSpecifiedKeyUsage">List certifcate Specified keyUsaages that may be acceptable</param>
        public void AddSpecifiedKeyUsage(string a_strSpecifiedKeyUsage)
        {
            this.m_listSpecifiedKeyUsages.Add(a_strSpecifiedKeyUsage);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strFilePathTrustAnchor">List certifcate certification authority that may be an acceptable trust anchor for the purpose of certificate chain construction and validation</param>
        public void AddTrustAnchor(string a_strFilePathTrustAnchor)
        {
            // Null and "" are skipped silently. A whitespace-only path passes this test and
            // reaches the file load.
            if ( (a_strFilePathTrustAnchor != null) && (!"".Equals(a_strFilePathTrustAnchor)) ) { 
                this.m_listTrustAnchors.Add(new X509Certificate(a_strFilePathTrustAnchor));
            }
        }

        /// <summary>
        /// These three policy flags default to false and, unlike the response flags, are always
        /// sent by ToSCVP.
        /// </summary>
        public void SetInhibitPolicyMapping(bool a_boolInhibitPolicyMapping)
        {
            this.m_boolInhibitPolicyMapping = a_boolInhibitPolicyMapping;
        }

        public void SetRequireExplicitPolicy(bool a_boolRequireExplicitPolicy){
            this.m_boolRequireExplicitPolicy = a_boolRequireExplicitPolicy;
        }

        public void SetInhibitAnyPolicy(bool a_boolInhibitAnyPolicy){
            this.m_boolInhibitAnyPolicy = a_boolInhibitAnyPolicy;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strUserPolicySet">Adds certificate polciy OID to be checked</param>
        public void AddUserPolicySet(string a_strUserPolicySet)
        {
            this.m_listUserPolicySet.Add(a_strUserPolicySet);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strBasicValidationAlgorithmOid">Sets baisc validation algorithm OID</param>
        public void SetBasicValidationAlgorithmOID(string a_strBasicValidationAlgorithmOid)
        {
            // Sent only when non-null and non-empty; the ID_SVP_* and ID_NVA_* constants are the
            // values this class offers for these two setters.
            this.m_strBasicValidationAlgorithmOid = a_strBasicValidationAlgorithmOid;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strNameValidationAlgorithmOid">Sets name validation algorithm OID</param>
        public void SetNameValidationAlgorithmOID(string a_strNameValidationAlgorithmOid)
        {
            this.m_strNameValidationAlgorithmOid = a_strNameValidationAlgorithmOid;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strValidationName">List certifcate subject that may be acceptable</param>
        public void AddValidationName(string a_strValidationName)
        {
            // Each name string goes to ScvpValidationRequest.AddValidationName as given, in
            // insertion order.
            this.m_listGeneralNames.Add(a_strValidationName);
        }



        /// <summary>
        /// Sent only when non-null and non-empty; otherwise ScvpValidationRequest keeps whatever it
        /// uses by default. The same holds for the hash algorithm.
        /// </summary>
        public void SetSignatureAlgorithm(String a_strSignatureAlgorithm)
        {
            this.m_strSignatureAlgorithm = a_strSignatureAlgorithm;
        }

        public void SetHashAlgorithm(String a_strHashAlgorithm)
        {
            this.m_strHashAlgorithm = a_strHashAlgorithm;
        }

        /// <summary>
        /// sets Request Signing Credentials Store from PFX file
        /// </summary>
        /// <param name="a_strPFXFilePath">Absolute path of the PFX file on Client's local File system</param>
        /// <param name="a_strPassword">Password to open the PFX File: this password will also be used to sign the certificate using the signing key inside the Store</param>
        public override void SetSigningCredentials(String a_strPFXFilePath, String a_strPassword)
        {
            // Stays null if the store has no aliases.
            String alias = null;

            // Load the signing key and certificate
            Pkcs12Store store = new Pkcs12Store(new FileStream(a_strPFXFilePath, FileMode.Open, FileAccess.Read), a_strPassword.ToCharArray());
            // Stops at the first alias that holds a private key. That alias supplies the key, the
            // chain and the signing certificate below.
            IEnumerator en = store.Aliases.GetEnumerator();
            while (en.MoveNext())
            {
                alias = (String)en.Current;
                if (store.IsKeyEntry(alias))
                    break;
            }

            // Takes the private key of the chosen alias. The password's ToCharArray call above
            // throws on a null password before the file is parsed.
            this.m_objSigningKey = store.GetKey(alias).Key;
            X509CertificateEntry[] chain = store.GetCertificateChain(alias);
            // Converts the PKCS#12 chain entries into BouncyCastle certificates, in the order the
            // store returns them, so they can seed a certificate collection store.
            Org.BouncyCastle.X509.X509Certificate[] certChain = new Org.BouncyCastle.X509.X509Certificate[chain.Length];

            for (int i = 0; i < chain.Length; i++)
            {
                certChain[i] = chain[i].Certificate;
            }

            // The end-entity certificate is kept on its own as well as in the chain, because
            // GetSignedData receives both.
            this.m_objSigningCert = store.GetCertificate(alias).Certificate;

            X509CollectionStoreParameters ps = new X509CollectionStoreParameters(certChain);
            // The "CERTIFICATE/COLLECTION" store wraps the chain array for GetSignedData.
            this.m_objSigningCertStore = X509StoreFactory.Create("CERTIFICATE/COLLECTION", ps);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_strRequestorText">Requestor Text</param>
        public void SetRequestorText(String a_strRequestorText)
        {
            this.m_strRequestorText = a_strRequestorText;
        }

        /// <summary>
        /// Overrides the base send so that SCVP requests go through the binary ScvpSend path.
        /// </summary>
        public override Response Send(string a_strUrl)
        {
            return this.ScvpSend(a_strUrl);
        }

        /// <summary>
        /// Failures are returned as a response rather than thrown. Encoding errors from ToSCVP,
        /// transport exceptions and non-OK status codes all reach the catch block below.
        /// </summary>
        protected Response ScvpSend(string a_strUrl)
        {
            try
            {
                byte[] scvpRequestContent;
                scvpRequestContent = this.ToSCVP();

                HTTPMessage reqMsg = new HTTPMessage();
                // The SCVP media type and an explicit length derived from the encoded body are set
                // before the body is attached.
                reqMsg.SetHeader("Content-Type", "application/scvp-cv-request");
                reqMsg.SetHeader("Content-Length", Convert.ToString(scvpRequestContent.Length));
                reqMsg.SetBody(scvpRequestContent);

                HTTPTransporter httpClient = new HTTPTransporter(a_strUrl);
                // The timeout, SSL client key and retry count are fields inherited from Request,
                // set there before Send.
                httpClient.SetTimeout(m_iTimeout);
                if (m_objSslKey != null)
                {
                    httpClient.SetSslClientCredentials(m_objSslKey);
                }
                // A retry count of -1 means "not configured", so the transporter keeps its own
                // setting.
                if (m_iRequestRetries != -1)
                {
                    httpClient.setConnectionRetries(m_iRequestRetries);
                }
                // Send returns the HTTP status code; the response body is read from the
                // transporter afterwards, only on success.
                int iReturnCode = httpClient.Send(reqMsg);

                if (iReturnCode == HTTPTransporter.OK)
                    return this.ParseResponse(httpClient.GetResponse());

                else
                {
                    // Thrown inside the try so that the catch below turns a non-OK status into an
                    // error ScvpResponse whose message carries the code.
                    throw new Exception("SCVP request failed, error code: " + iReturnCode);
                }
            }
            catch (Exception ex)
            {
                // The caller always gets an ScvpResponse; it must check that response for the
                // error message and exception instead of catching.
                return this.ParseResponse("SCVP request sending failed", ex);
            }
        }

        /// <summary>
        /// Builds the DER request in a fixed order: certificates, policy, want-backs, response
        /// flags, validation time, intermediates, requestor refs, nonce, names, algorithms, text,
        /// user policies, policy flags, trust anchors, key usages, validation algorithms, names and
        /// checks. The encoding is then wrapped as SignedData or ContentInfo.
        /// </summary>
        protected byte[] ToSCVP()
        {
            try
            {
                // Every certificate to validate is passed at construction; the policy reference
                // follows, and since both constructors require it, it is always set.
                ScvpValidationRequest objScvpValidationRequest = new ScvpValidationRequest(this.m_lstCertToValidate);

                objScvpValidationRequest.SetValidationPolicyRef(this.m_strValidationPolicyRef);

                // Want-backs are forwarded in insertion order; nothing is added when no want-back
                // was ever set.
                if (this.m_lstWantBacks != null && this.m_lstWantBacks.Count > 0)
                {
                    IEnumerator objWantBacksEnum = this.m_lstWantBacks.GetEnumerator();
                    while (objWantBacksEnum.MoveNext())
                    {
                        objScvpValidationRequest.AddWantBack((String)objWantBacksEnum.Current);
                    }
                }

                // Without any response-flag setter call, none of the four flags is sent and
                // ScvpValidationRequest uses its own defaults.
                if (this.m_boolIsResponseFlag)
                {
                    objScvpValidationRequest.SetFullRequestInResponse(this.m_boolFullRequestInResponse);
                    objScvpValidationRequest.SetResponseValidationPolByRef(this.m_boolResponseValidationPolByRef);
                    objScvpValidationRequest.SetProtectResponse(this.m_boolProtectResponse);
                    objScvpValidationRequest.SetCachedResponse(this.m_boolCachedResponse);
                }

                // Skips the sentinel date; any other DateTime, including DateTime.MinValue, is
                // sent.
                if (!this.m_dtValidationTime.Equals(new DateTime(1900, 1, 1)))
                {
                    objScvpValidationRequest.SetValidationTime(this.m_dtValidationTime);
                }

                // Intermediate certificates store
                if (this.m_lstIntermediateCerts != null && this.m_lstIntermediateCerts.Count > 0)
                {
                    IEnumerator objIter = this.m_lstIntermediateCerts.GetEnumerator();
                    while (objIter.MoveNext())
                    {
                        objScvpValidationRequest.AddIntermediateCertificate((X509Certificate)objIter.Current);
                    }
                }

                // Hashtable enumeration order is not tied to insertion order, so several requestor
                // refs can reach the request in any order.
                if (this.m_htRequestorRef != null && this.m_htRequestorRef.Count > 0)
                {
                    IEnumerator objRequestorRefEnum = this.m_htRequestorRef.Keys.GetEnumerator();
                    while (objRequestorRefEnum.MoveNext())
                    {

                        String strType = (String)objRequestorRefEnum.Current;
                        String strValue = (String)this.m_htRequestorRef[strType];
                        objScvpValidationRequest.AddRequestorRef(strType, strValue);
                    }
                }

                if (this.m_byteArrNonce != null)
                {
                    objScvpValidationRequest.SetNonce(this.m_byteArrNonce);
                }

                // The loop runs at most once, because SetRequestorName keeps a single pair; the
                // responder name below works the same way.
                if (this.m_htRequestorName != null && this.m_htRequestorName.Count > 0)
                {
                    IEnumerator objSVPRequestorNameEnum = this.m_htRequestorName.Keys.GetEnumerator();
                    while (objSVPRequestorNameEnum.MoveNext())
                    {

                        String strType = (String)objSVPRequestorNameEnum.Current;
                        String strValue = (String)this.m_htRequestorName[strType];
                        objScvpValidationRequest.SetRequestorName(strType, strValue);
                    }
                }

                if (this.m_htResponderName != null && this.m_htResponderName.Count > 0)
                {
                    IEnumerator objResponderNameEnum = this.m_htResponderName.Keys.GetEnumerator();
                    while (objResponderNameEnum.MoveNext())
                    {

                        String strType = (String)objResponderNameEnum.Current;
                        String strValue = (String)this.m_htResponderName[strType];
                        objScvpValidationRequest.SetResponderName(strType, strValue);
                    }
                }

                // The hash, signature and requestor-text values are forwarded only when non-empty,
                // so "" behaves the same as never calling the setter.
                if (this.m_strHashAlgorithm != null && !"".Equals(this.m_strHashAlgorithm))
                {
                    objScvpValidationRequest.SetHashAlgorithm(this.m_strHashAlgorithm);
                }

                if (this.m_strSignatureAlgorithm != null && !"".Equals(this.m_strSignatureAlgorithm))
                {
                    objScvpValidationRequest.SetSignatureAlgorithm(this.m_strSignatureAlgorithm);
                }

                if (this.m_strRequestorText != null && !"".Equals(this.m_strRequestorText))
                {
                    objScvpValidationRequest.SetRequestorText(this.m_strRequestorText);
                }

                // Each user policy OID is forwarded in insertion order.
                if (this.m_listUserPolicySet != null && !"".Equals(this.m_listUserPolicySet))
                {
                    foreach (String strUserPolicySet in this.m_listUserPolicySet)
                    {
                        objScvpValidationRequest.AddUserPolicySet(strUserPolicySet);
                    }
                }

                // The three policy flags are always passed explicitly, so an unset flag goes out
                // as false.
                if (this.m_boolInhibitPolicyMapping)
                {
                    objScvpValidationRequest.SetInhibitPolicyMapping(true);
                }
                else
                {
                    objScvpValidationRequest.SetInhibitPolicyMapping(false);
                }

                if (this.m_boolRequireExplicitPolicy)
                {
                    objScvpValidationRequest.SetRequireExplicitPolicy(true);
                }
                else
                {
                    objScvpValidationRequest.SetRequireExplicitPolicy(false);
                }

                if (this.m_boolInhibitAnyPolicy)
                {
                    objScvpValidationRequest.SetInhibitAnyPolicy(true);
                }
                else
                {
                    objScvpValidationRequest.SetInhibitAnyPolicy(false);
                }

                // Trust anchors, key usages, extended key usages and specified key usages are each
                // forwarded only when their list has entries, in insertion order.
                if (this.m_listTrustAnchors != null && this.m_listTrustAnchors.Count > 0)
                {
                    foreach (X509Certificate objTrustAnchor in this.m_listTrustAnchors)
                    {
                        objScvpValidationRequest.AddTrustAnchor(objTrustAnchor);
                    }
                }

                if (this.m_listKeyUsages != null && this.m_listKeyUsages.Count > 0)
                {
                    foreach (String strKeyUsage in this.m_listKeyUsages)
                    {
                        objScvpValidationRequest.AddKeyUsage(strKeyUsage);
                    }
                }

                if (this.m_listExtendedKeyUsages != null && this.m_listExtendedKeyUsages.Count > 0)
                {
                    foreach (String strExtKeyUsage in this.m_listExtendedKeyUsages)
                    {
                        objScvpValidationRequest.AddExtendedKeyUsage(strExtKeyUsage);
                    }
                }

                if (this.m_listSpecifiedKeyUsages != null && this.m_listSpecifiedKeyUsages.Count > 0)
                {
                    foreach (String strSpecifiedKeyUsage in this.m_listSpecifiedKeyUsages)
                    {
                        objScvpValidationRequest.AddSpecifiedKeyUsage(strSpecifiedKeyUsage);
                    }
                }

                if (this.m_strBasicValidationAlgorithmOid != null && !"".Equals(this.m_strBasicValidationAlgorithmOid))
                {
                    objScvpValidationRequest.SetBasicValidationAlgorithmOID(this.m_strBasicValidationAlgorithmOid);
                }


                if (this.m_strNameValidationAlgorithmOid != null && !"".Equals(this.m_strNameValidationAlgorithmOid))
                {
                    objScvpValidationRequest.SetNameValidationAlgorithmOID(this.m_strNameValidationAlgorithmOid);
                }

                // Validation names go through AddValidationName and then cert checks through
                // AddCertChecks, each in insertion order.
                if (this.m_listGeneralNames != null && this.m_listGeneralNames.Count > 0)
                {
                    foreach (String strValidationName in this.m_listGeneralNames)
                    {
                        objScvpValidationRequest.AddValidationName(strValidationName);
                    }
                }

                if (this.m_listCertChecks != null && this.m_listCertChecks.Count > 0)
                {
                    foreach (string strCertChecks in this.m_listCertChecks)
                    {
                        objScvpValidationRequest.AddCertChecks(strCertChecks);
                    }
                }

                // Encodes only the inner validation request; the CMS wrapping below adds the
                // SCVP_REQUEST_OID content type.
                byte[] scvpVQ = objScvpValidationRequest.GetEncoded();

                // sign the SCVP request
                byte[] signedData2Send = null;
                // Signing depends on the key alone. The certificate and store are set together
                // with it in SetSigningCredentials, so GetSignedData receives all three.
                if (this.m_objSigningKey != null)
                {
                    signedData2Send = Util.Util.GetSignedData(SCVP_REQUEST_OID, scvpVQ, this.m_objSigningKey, this.m_objSigningCert, this.m_objSigningCertStore);
                }
                else
                {
                    // Unsigned path: the encoding is wrapped in a ContentInfo tagged with the same
                    // SCVP content type.
                    signedData2Send = Util.Util.GetContentInfo(scvpVQ, SCVP_REQUEST_OID);
                }

                return signedData2Send;

            }
            catch (Exception ex)
            {
                // Any failure propagates to ScvpSend, whose catch turns it into an error response.
                throw ex;
            }
        }

        /// <summary>
        /// Builds the error form of ScvpResponse from a message and the caught exception; no HTTP
        /// data is read.
        /// </summary>
        protected override Response ParseResponse(String a_strErrorMessage, Exception ex)
        {
            return new ScvpResponse(a_strErrorMessage, ex);
        }

        /// <summary>
        /// The response is created with the response signing certificates held by the base class,
        /// then parses the raw HTTP message passed in by ScvpSend.
        /// </summary>
        protected override Response ParseResponse(Object a_objHttpMessage)
        {
            ScvpResponse objResponse = new ScvpResponse(this.m_objResponseSigningCertificates);
            objResponse.Parse(a_objHttpMessage);
            return objResponse;
        }

        /// <summary>
        /// SCVP is a binary protocol, so this returns an XML document holding an Error element
        /// instead of a rendering of the request.
        /// </summary>
        public override System.Xml.XmlDocument ToXML()
        {
            ASCIIEncoding asciiEncode = new ASCIIEncoding();
            return Util.Util.CreateDocument(asciiEncode.GetBytes("<Error>This function only works for XML based protocols. SCVP doesn't support XML format</Error>"));
        }
    }
}
