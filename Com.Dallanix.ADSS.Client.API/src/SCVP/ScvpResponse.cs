using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.SCVP.ASN1;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Transporter = Com.Dallanix.ADSS.Client.API.Transporter;
using Util = Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.SCVP
{
    /// <summary>
    /// Class that represents SCVP response
    /// </summary>
    public class ScvpResponse : Response
    {
        public static readonly int OKAY = 0;
        public static readonly int SKIP_UNRECOGNIZED_ITEMS = 1;
        public static readonly int TOO_BUSY = 10;
        public static readonly int INVALID_REQUEST = 11;
        public static readonly int INTERNAL_ERROR = 12;
        public static readonly int BAD_STRUCTURE = 20;
        public static readonly int UNSUPPORTED_VERSION = 21;
        public static readonly int ABORT_UNRECOGNIZED_ITEMS = 22;
        public static readonly int UNRECOGNIZED_SIG_KEY = 23;
        public static readonly int BAD_SIGNATUREORMAC = 24;
        public static readonly int UNABLE_TO_DECODE = 25;
        public static readonly int NOT_AUTHORIZED = 26;
        public static readonly int UNSUPPORTED_CHECKS = 27;
        public static readonly int UNSUPPORTED_WANT_BACKS = 28;
        public static readonly int UNSUPPORTED_SIGNATUREORMAC = 29;
        public static readonly int INVALID_SIGNATUREORMAC = 30;
        public static readonly int PROTECTED_RESPONSE_UNSUPPORTED = 31;
        public static readonly int UNRECOGNIZED_RESPONDER_NAME = 32;
        public static readonly int RELAYING_LOOP = 40;
        public static readonly int UNRECOGNIZED_VAL_POL = 50;
        public static readonly int UNRECOGNIZED_VAL_ALG = 51;
        public static readonly int FULL_REQUEST_IN_RESPONSE_UNSUPPORTED = 52;
        public static readonly int FULL_POL_RESPONSE_UNSUPPORTED = 53;
        public static readonly int INHIBIT_POLICY_MAPPING_UNSUPPORTED = 54;
        public static readonly int REQUIRE_EXPLICIT_POLICY_UNSUPPORTED = 55;
        public static readonly int INHIBIT_ANY_POLICY_UNSUPPORTED = 56;
        public static readonly int VALIDATION_TIME_UNSUPPORTED = 57;
        public static readonly int UNRECOGNIZED_CRIT_QUERY_EXT = 63;
        public static readonly int UNRECOGNIZED_CRIT_REQUEST_EXT = 64;
        public static readonly string SCVP_RESPONSE_OID = "1.2.840.113549.1.9.16.1.11";

        private int m_iVersion = 1;
        private int m_iServerConfigurationID;  // mandatory
        private DateTime m_dtProducedAt = new DateTime(1900, 1, 1); // mandatory
        private int m_iStatusCode;  //mandatory
        private string m_strResponseValidationPolicy; // optional
        private byte[] m_byteRequestHash; // mandatory
        private byte[] m_byteFullRequest;
        private Hashtable m_htRequestorRef; // optional
        private Hashtable m_htRequestorNames; // optional
        private byte[] m_byteArrNonce = null;
        private List<CertReply> m_lstReplyObjects = null; //optional

        private string m_strBasicValidationAlgorithmOid = null;
        private string m_strNameValidationAlgorithmOid = null;
        private List<string> m_listGeneralNames = null;

        private List<string> m_listUserPolicySet = null;
        private bool m_boolInhibitPolicyMapping = false;
        private bool m_boolRequireExplicitPolicy = false;
        private bool m_boolInhibitAnyPolicy = false;
        private bool m_boolProtectedResponse = false;

        private List<string> m_listKeyUsages = null;
        private List<string> m_listExtendedKeyUsages = null;
        private List<string> m_listSpecifiedKeyUsages = null;

        private string m_strRequestorText = null;
        private List<X509Certificate> m_listTrustAnchors = null;

        protected internal ScvpResponse(X509Certificate[] a_objSigningCertificates)
            : base(a_objSigningCertificates)
        {
        }

        protected internal ScvpResponse(string a_strErrorMessage, Exception ex)
            : base(a_strErrorMessage, ex)
        {
        }

        /// <summary>
        /// The method is used to get the SCVP protocol version
        /// </summary>
        /// <returns>SCVP protocol version</returns>
        public int GetVersion()
        {
            return m_iVersion;
        }

        /// <summary>
        /// The method to get the SCVP server configuration ID
        /// </summary>
        /// <returns>The SCVP server configuration ID</returns>
        public int GetServerConfigurationId()
        {
            return m_iServerConfigurationID;
        }

        /// <summary>
        /// This method is used to get the time on the object when the SCVP response
        /// was produced.
        /// </summary>
        /// <returns>Returns the time when the SCVP response was produced</returns>
        public DateTime GetProducedAt()
        {
            return m_dtProducedAt;
        }


        /// <summary>
        /// The method returns the actual decision that SCVP server made
        /// </summary>
        /// <returns>The status code from SCVP response</returns>
        public int GetStatusCode()
        {
            return m_iStatusCode;
        }


        /// <summary>
        /// The method to get the response validation policy
        /// </summary>
        /// <returns>The response validation policy from SCVP response</returns>
        public string GetResponseValidationPolicy()
        {
            return m_strResponseValidationPolicy;
        }

        /// <summary>
        /// The method returns the request hash for the SCVP request
        /// </summary>
        /// <returns>The byte array contain request hash bytes</returns>
        public byte[] GetRequestHash()
        {
            return m_byteRequestHash;
        }

        /// <summary>
        /// The mehtod returns full request from SCVP request if it has been requested
        /// </summary>
        /// <returns>The byte array containing bytes of full request</returns>
        public byte[] GetFullRequest()
        {
            return m_byteFullRequest;
        }

        /// <summary>
        /// The method returns the the requestor reference from the client.
        /// </summary>
        /// <returns>The hash table containing the requestor reference</returns>
        public Hashtable GetRequestorRef()
        {
            return m_htRequestorRef;
        }

        /// <summary>
        /// The method returns requestor names
        /// </summary>
        /// <returns>The hashtable containing requestor names</returns>
        public Hashtable GetRequestorNames()
        {
            return m_htRequestorNames;
        }

        /// <summary>
        /// The method returns the nonce of the SCVP response
        /// </summary>
        /// <returns>The byte array containing the nonce value of the SCVP response</returns>
        public byte[] GetNonce()
        {
            return m_byteArrNonce;
        }

        /// <summary>
        /// The method returns a list of CertReply objects sent by the SCVP response
        /// </summary>
        /// <returns>List of CertReply objects</returns>
        public List<CertReply> GetReplyObjects()
        {
            return m_lstReplyObjects;
        }

        /// <summary>
        /// The method returns all the key useages
        /// </summary>
        /// <returns>The list of key useages</returns>
        public List<string> GetKeyUsages()
        {
            return m_listKeyUsages;
        }

        /// <summary>
        /// The method returns the extended key useages
        /// </summary>
        /// <returns>The list of extended key useages</returns>
        public List<string> GetExtendedKeyUsages()
        {
            return m_listExtendedKeyUsages;
        }

        /// <summary>
        /// The method returns the specfied key usages
        /// </summary>
        /// <returns>The list of specified key useages</returns>
        public List<string> GetSpecifiedKeyUsages()
        {
            return m_listSpecifiedKeyUsages;
        }

        /// <summary>
        /// The method returns all the trust anchors
        /// </summary>
        /// <returns>The list of trust anchors</returns>
        public List<X509Certificate> GetTrustAnchors()
        {
            return m_listTrustAnchors;
        }

        /// <summary>
        /// Return true if Inhibit Policy Mapping is enabled
        /// </summary>
        /// <returns>True if inhibit policy mapping is enabled</returns>
        public bool IsInhibitPolicyMapping()
        {
            return m_boolInhibitPolicyMapping;
        }

        /// <summary>
        /// Return true if Require explicit policy is enabled
        /// </summary>
        /// <returns>True if require exlicit policy is enabled</returns>
        public bool IsRequireExplicitPolicy()
        {
            return m_boolRequireExplicitPolicy;
        }

        /// <summary>
        /// Return true if ProtectedRespose is enabled
        /// </summary>
        /// <returns>True if protected response is enabled</returns>
        public bool IsProtectedResp()
        {
            return m_boolProtectedResponse;
        }

        /// <summary>
        /// Return true if Inhibit any policy is enabled
        /// </summary>
        /// <returns>True if inhibit any policy is enabled</returns>
        public bool IsInhibitAnyPolicy()
        {
            return m_boolInhibitAnyPolicy;
        }

        /// <summary>
        /// The method returns the list of user policy set
        /// </summary>
        /// <returns>The list of user policy set</returns>
        public List<string> GetUserPolicySet()
        {
            return m_listUserPolicySet;
        }

        /// <summary>
        /// The method returns the id-pkix-ocsp-valAlg-basic value.
        /// </summary>
        /// <returns>The id-pkix-ocsp-valAlg-basic value</returns>
        public string GetBasicValidationAlgorithmOID()
        {
            return m_strBasicValidationAlgorithmOid;
        }

        /// <summary>
        /// This method returns the name of the id-pkix-ocsp-valAlg-pkiXCompleted value
        /// </summary>
        /// <returns>The id-pkix-ocsp-valAlg-pkiXCompleted value</returns>
        public string GetNameValidationAlgorithmOID()
        {
            return m_strNameValidationAlgorithmOid;
        }

        /// <summary>
        /// The method returns the list of GeneralNames that apply at the top of the validation checks.
        /// </summary>
        /// <returns>A list of validation names</returns>
        public List<string> GetValidationNames()
        {
            return m_listGeneralNames;
        }

        /// <summary>
        /// The method to get the requestor text of this SCVP response
        /// </summary>
        /// <returns>The requestor text of this SCVP response</returns>
        public string GetRequestorText()
        {
            return m_strRequestorText;
        }


        /// <summary>
        /// The method is used to parse the SCVP response, and put the data from the response to
        /// this SCVP response object.
        /// </summary>
        /// <param name="a_objMessage">The response message from SCVP server</param>
        public override void Parse(Object a_objMessage)
        {
            try
            {
                byte[] encodedMessage = null;


                byte[] byteArrOut = ((Transporter.HTTPMessage)a_objMessage).GetBody();
                var aIn = new Asn1InputStream(byteArrOut);
                var seqResponse = (Asn1Sequence)aIn.ReadObject();
                aIn.Close();
                DerObjectIdentifier oid = (DerObjectIdentifier)seqResponse[0];
                ContentInfo conInfo;
                if (oid.Id.Equals(SCVP_RESPONSE_OID))
                {
                    m_boolProtectedResponse = false;
                    conInfo = ContentInfo.GetInstance(seqResponse);
                    encodedMessage = conInfo.Content.ToAsn1Object().GetEncoded(Asn1Encodable.Der);
                }
                else
                {
                    m_boolProtectedResponse = true;

                    // Extract the response bytes out of the signed data
                    byte[] octets;
                    ContentInfo ci = ContentInfo.GetInstance(seqResponse);
                    SignedData sd = SignedData.GetInstance((DerSequence)ci.Content);
                    var o = (DerOctetString)sd.EncapContentInfo.Content;
                    octets = o.GetOctets();
                    var inBytesBytes = new Asn1InputStream(octets);
                    var derSequence = (Asn1Sequence)inBytesBytes.ReadObject();
                    inBytesBytes.Close();
                    encodedMessage = derSequence.GetEncoded();

                    // Verify the signature on SCVP response and check if the signing certificate
                    // has got id-kp-scvpResponder key usage.
                    try
                    {
                        this.m_objSigningCertificates = ScvpValidationResponse.verifyResponseSignature(((Transporter.HTTPMessage)a_objMessage).GetBody());
                        if (!ScvpValidationResponse.IsScvpResponseAuthenticated(this.m_objSigningCertificates[0]))
                        {
                            this.m_strResponseStatus = "Failed";
                            this.m_strErrorMessage = "SCVP response authentication failure.";
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        this.m_strResponseStatus = "Failed";
                        this.m_strErrorMessage = "SCVP response authentication failure.";
                        return;
                    }
                }


                ScvpValidationResponse scvpResponse = new ScvpValidationResponse(encodedMessage);

                this.m_iVersion = scvpResponse.GetVersion();
                this.m_iServerConfigurationID = scvpResponse.GetServerConfigurationID();
                this.m_dtProducedAt = scvpResponse.GetProducedAt();
                this.m_iStatusCode = scvpResponse.GetStatusCode();
                this.m_strErrorMessage = scvpResponse.GetErrorMessage();
                this.m_strResponseValidationPolicy = scvpResponse.GetResponseValidationPolicy();
                this.m_byteRequestHash = scvpResponse.GetRequestHash();
                this.m_byteFullRequest = scvpResponse.GetFullRequest();
                this.m_htRequestorRef = scvpResponse.GetRequestorRef();
                this.m_htRequestorNames = scvpResponse.GetRequestorNames();
                this.m_byteArrNonce = scvpResponse.GetResNonce();

                if (scvpResponse.GetRequestorText() != null && !"".Equals(scvpResponse.GetRequestorText()))
                {
                    this.m_strRequestorText = scvpResponse.GetRequestorText();
                }

                if (scvpResponse.GetUserPolicySet() != null && scvpResponse.GetUserPolicySet().Count > 0)
                {
                    this.m_listUserPolicySet = new List<string>();
                    foreach (string itm in scvpResponse.GetUserPolicySet())
                    {
                        this.m_listUserPolicySet.Add(itm);
                    }
                }

                this.m_boolInhibitPolicyMapping = scvpResponse.IsInhibitPolicyMapping();
                this.m_boolRequireExplicitPolicy = scvpResponse.IsRequireExplicitPolicy();
                this.m_boolInhibitAnyPolicy = scvpResponse.IsInhibitAnyPolicy();

                if (scvpResponse.GetKeyUsages() != null && scvpResponse.GetKeyUsages().Count > 0)
                {
                    this.m_listKeyUsages = new List<string>();
                    foreach (string keyUsage in scvpResponse.GetKeyUsages())
                    {
                        this.m_listKeyUsages.Add(keyUsage);
                    }
                }


                if (scvpResponse.GetExtendedKeyUsages() != null && scvpResponse.GetExtendedKeyUsages().Count > 0)
                {
                    this.m_listExtendedKeyUsages = new List<string>();
                    foreach (string extKeyUsage in scvpResponse.GetExtendedKeyUsages())
                    {
                        this.m_listExtendedKeyUsages.Add(extKeyUsage);
                    }
                }


                if (scvpResponse.GetSpecifiedKeyUsages() != null && scvpResponse.GetSpecifiedKeyUsages().Count > 0)
                {
                    this.m_listSpecifiedKeyUsages = new List<string>();
                    foreach (string specKeyUsage in scvpResponse.GetSpecifiedKeyUsages())
                    {
                        this.m_listSpecifiedKeyUsages.Add(specKeyUsage);
                    }
                }



                if (scvpResponse.GetBasicValidationAlgorithmOID() != null &&
                   !"".Equals(scvpResponse.GetBasicValidationAlgorithmOID()))
                {
                    this.m_strBasicValidationAlgorithmOid = scvpResponse.GetBasicValidationAlgorithmOID();
                }

                if (scvpResponse.GetNameValidationAlgorithmOID() != null &&
                   !"".Equals(scvpResponse.GetNameValidationAlgorithmOID()))
                {
                    this.m_strNameValidationAlgorithmOid = scvpResponse.GetNameValidationAlgorithmOID();
                }

                if (scvpResponse.GetValidationNames() != null && scvpResponse.GetValidationNames().Count > 0)
                {
                    this.m_listGeneralNames = new List<string>();
                    foreach (string itm in scvpResponse.GetValidationNames())
                    {
                        this.m_listGeneralNames.Add(itm);
                    }
                }

                if (scvpResponse.GetTrustAnchors() != null && scvpResponse.GetTrustAnchors().Count > 0)
                {
                    this.m_listTrustAnchors = new List<X509Certificate>();
                    foreach (X509Certificate itm in scvpResponse.GetTrustAnchors())
                    {
                        this.m_listTrustAnchors.Add(itm);
                    }
                }

                if (this.m_iStatusCode == OKAY)
                {
                    this.m_strResponseStatus = "okay";
                }
                else if (this.m_iStatusCode == SKIP_UNRECOGNIZED_ITEMS)
                {
                    this.m_strResponseStatus = "skipUnrecognizedItems";
                }
                else if (this.m_iStatusCode == TOO_BUSY)
                {
                    this.m_strResponseStatus = "tooBusy";
                }
                else if (this.m_iStatusCode == INVALID_REQUEST)
                {
                    this.m_strResponseStatus = "invalidRequest";
                }
                else if (this.m_iStatusCode == INTERNAL_ERROR)
                {
                    this.m_strResponseStatus = "internalError";
                }
                else if (this.m_iStatusCode == BAD_STRUCTURE)
                {
                    this.m_strResponseStatus = "badStructure";
                }
                else if (this.m_iStatusCode == UNSUPPORTED_VERSION)
                {
                    this.m_strResponseStatus = "unsupportedVersion";
                }
                else if (this.m_iStatusCode == ABORT_UNRECOGNIZED_ITEMS)
                {
                    this.m_strResponseStatus = "abortUnrecognizedItems";
                }
                else if (this.m_iStatusCode == UNRECOGNIZED_SIG_KEY)
                {
                    this.m_strResponseStatus = "unrecognizedSigKey";
                }
                else if (this.m_iStatusCode == BAD_SIGNATUREORMAC)
                {
                    this.m_strResponseStatus = "badSignatureOrMAC";
                }
                else if (this.m_iStatusCode == UNABLE_TO_DECODE)
                {
                    this.m_strResponseStatus = "unableToDecode";
                }
                else if (this.m_iStatusCode == NOT_AUTHORIZED)
                {
                    this.m_strResponseStatus = "notAuthorized";
                }
                else if (this.m_iStatusCode == UNSUPPORTED_CHECKS)
                {
                    this.m_strResponseStatus = "unsupportedChecks";
                }
                else if (this.m_iStatusCode == UNSUPPORTED_WANT_BACKS)
                {
                    this.m_strResponseStatus = "unsupportedWantBacks";
                }
                else if (this.m_iStatusCode == UNSUPPORTED_SIGNATUREORMAC)
                {
                    this.m_strResponseStatus = "unsupportedSignatureOrMAC";
                }
                else if (this.m_iStatusCode == INVALID_SIGNATUREORMAC)
                {
                    this.m_strResponseStatus = "invalidSignatureOrMAC";
                }
                else if (this.m_iStatusCode == PROTECTED_RESPONSE_UNSUPPORTED)
                {
                    this.m_strResponseStatus = "protectedResponseUnsupported";
                }
                else if (this.m_iStatusCode == UNRECOGNIZED_RESPONDER_NAME)
                {
                    this.m_strResponseStatus = "unrecognizedResponderName";
                }
                else if (this.m_iStatusCode == RELAYING_LOOP)
                {
                    this.m_strResponseStatus = "relayingLoop";
                }
                else if (this.m_iStatusCode == UNRECOGNIZED_VAL_POL)
                {
                    this.m_strResponseStatus = "unrecognizedValPol";
                }
                else if (this.m_iStatusCode == UNRECOGNIZED_VAL_ALG)
                {
                    this.m_strResponseStatus = "unrecognizedValAlg";
                }
                else if (this.m_iStatusCode == FULL_REQUEST_IN_RESPONSE_UNSUPPORTED)
                {
                    this.m_strResponseStatus = "fullRequestInResponseUnsupported";
                }
                else if (this.m_iStatusCode == FULL_POL_RESPONSE_UNSUPPORTED)
                {
                    this.m_strResponseStatus = "fullPolResponseUnsupported";
                }
                else if (this.m_iStatusCode == INHIBIT_POLICY_MAPPING_UNSUPPORTED)
                {
                    this.m_strResponseStatus = "inhibitPolicyMappingUnsupported";
                }
                else if (this.m_iStatusCode == REQUIRE_EXPLICIT_POLICY_UNSUPPORTED)
                {
                    this.m_strResponseStatus = "requireExplicitPolicyUnsupported";
                }
                else if (this.m_iStatusCode == INHIBIT_ANY_POLICY_UNSUPPORTED)
                {
                    this.m_strResponseStatus = "inhibitAnyPolicyUnsupported";
                }
                else if (this.m_iStatusCode == VALIDATION_TIME_UNSUPPORTED)
                {
                    this.m_strResponseStatus = "validationTimeUnsupported";
                }
                else if (this.m_iStatusCode == UNRECOGNIZED_CRIT_QUERY_EXT)
                {
                    this.m_strResponseStatus = "unrecognizedCritQueryExt";
                }
                else if (this.m_iStatusCode == UNRECOGNIZED_CRIT_REQUEST_EXT)
                {
                    this.m_strResponseStatus = "unrecognizedCritRequestExt";
                }

                List<ASN1.CertReply> listReplies = scvpResponse.GetReplyObjects();
                if (listReplies != null && listReplies.Count > 0)
                {
                    var iter = listReplies.GetEnumerator();
                    this.m_lstReplyObjects = new List<CertReply>();
                    while (iter.MoveNext())
                    {
                        ASN1.CertReply replyDecoder = iter.Current;
                        CertReply certReply = new CertReply(replyDecoder);
                        this.m_lstReplyObjects.Add(certReply);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                this.SetError("Failed to parse SCVP Response : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// The method returns the XML document of the SCVP response
        /// </summary>
        /// <returns>An XML document holding an error message because SCVP doesn't have an XML format specification</returns>
        public override XmlDocument ToXML()
        {
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            return Util.Util.CreateDocument(asciiEncoding.GetBytes("<Error>This function only works for XML based protocols. SCVP doesn't support XML format</Error>"));
        }


    }
}
