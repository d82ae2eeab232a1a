using System;
using System.Collections;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using System.IO;

namespace Com.Dallanix.ADSS.Client.API.SCVP.ASN1
{
    /// <summary>
    /// This class represents the obect that is sent to the SCVP Responder from the SCVP client. 
    /// </summary>
    /// <remarks>
    /// For more information see https://tools.ietf.org/html/draft-ietf-pkix-scvp-28#section-3 and https://tools.ietf.org/html/rfc5055#section-6.4
    /// </remarks>
    public class ScvpValidationRequest
    {
        #region Private Fields

        /// <summary>
        /// Variable to hold list of certificates which are to be validated.
        /// </summary>
        private List<System.Security.Cryptography.X509Certificates.X509Certificate> m_objCertToValidate;
        /// <summary>
        /// Variable to. hold intermediate certificates.
        /// </summary>
        private List<System.Security.Cryptography.X509Certificates.X509Certificate> m_objIntermediateCerts;

        /// <summary>
        /// Variable to hold version of the SCVP.
        /// </summary>
        private int m_iVersion = 1;

        /// <summary>
        /// Variable to hold certificate checks.
        /// </summary>
        private List<string> m_listCertChecks;

        /// <summary>
        /// Variable to hold certificate check OID.
        /// </summary>
        private string m_strCertCheckOID;

        /// <summary>
        /// Variable to holds wantbacks OIDs.
        /// </summary>
        private List<string> m_listWantBacks;

        /// <summary>
        /// Variable to hold SCVP validation policies.
        /// </summary>
        private string m_strValidationPolicyRef;

        /// <summary>
        /// Variable to hold the nonce value that hhelps catching replay attacks.
        /// </summary>
        private byte[] m_byteNonce;

        /// <summary>
        /// Variable to hold complete SCVP request.
        /// </summary>
        private byte[] m_byteScvpRequest;

        /// <summary>
        /// Variable to hold validation time.
        /// </summary>
        private DateTime m_dtValidationTime = new DateTime(1900, 1, 1);

        /// <summary>
        /// Variable to hold RequestRef of SCVP client.
        /// </summary>
        private Hashtable m_htRequestorRef;

        /// <summary>
        /// Variable to hold RequestorName of SCVP client.
        /// </summary>
        private GeneralName m_gnRequestorName;

        /// <summary>
        /// Variable to hold ResponderName of SCVP client.
        /// </summary>
        private GeneralName m_gnResponderName;

        /// <summary>
        /// Variable to hold signature Algorithm Oid.
        /// </summary>
        private string m_strSignatureAlgorithm;

        /// <summary>
        /// Variable to hold hashed Algorithm Oid.
        /// </summary>
        private string m_strHashAlgorithm;

        /// <summary>
        /// Variable to hold requestor text.
        /// </summary>
        private string m_strRequestorText;

        /// <summary>
        /// Variable to tell if the request must contain response flags to get full request object in response.
        /// </summary>
        private bool m_boolIsResponseFlag;

        /// <summary>
        /// Variable to indicate if the response must contain a full copy of the request.
        /// </summary>
        private bool m_boolFullRequestInResponse;

        /// <summary>
        /// Variable to indicate if the response must reference the validation policy.
        /// </summary>
        private bool m_boolResponseValidationPolByRef = true;

        /// <summary>
        /// Variable to indicate if the response should be protected.
        /// </summary>
        private bool m_boolProtectResponse = true;

        /// <summary>
        /// Variable to indicate if the response should must be cached.
        /// </summary>
        private bool m_boolCachedResponse = true;

        /// <summary>
        /// Variable to hold Basic Validation Algorithm.
        /// </summary>
        private string m_strBasicValidationAlgorithmOid;

        /// <summary>
        /// Variable to hold Name Validation Algorithm.
        /// </summary>
        private string m_strNameValidationAlgorithmOid;

        /// <summary>
        /// Variable to hold list of General Names.
        /// </summary>
        private List<string> m_listGeneralNames;

        /// <summary>
        /// Variable to hold list of User Policies.
        /// </summary>
        private List<string> m_listUserPolicySet;

        /// <summary>
        /// Variable to indicates if policy mapping should be inhibited or not.
        /// </summary>
        private bool m_boolInhibitPolicyMapping;

        /// <summary>
        /// Variable to indicates if explicit policy should be inhibited or not.
        /// </summary>
        private bool m_boolRequireExplicitPolicy;

        /// <summary>
        /// Variable to indicates if any policies should be inhibited or not.
        /// </summary>
        private bool m_boolInhibitAnyPolicy;

        /// <summary>
        /// Variable to hold list of trusted anchors.
        /// </summary>
        private List<System.Security.Cryptography.X509Certificates.X509Certificate> m_listTrustAnchors;

        /// <summary>
        /// Variable to hold list of key usages.
        /// </summary>
        private List<string> m_listKeyUsages;

        /// <summary>
        /// Variable to hold list of extended key usages.
        /// </summary>
        private List<string> m_listExtendedKeyUsages;

        /// <summary>
        /// Variable to hold list of specified key usages.
        /// </summary>
        private List<string> m_listSpecifiedKeyUsages;
        #endregion

        /// <summary>
        /// Constructor to construct the object with provided values.
        /// </summary>
        /// <param name="a_objCertToValidate">list of certificates that must be validated.</param>
        public ScvpValidationRequest(List<System.Security.Cryptography.X509Certificates.X509Certificate> a_objCertToValidate)
        {
            // The caller's list is stored, not copied, so later changes to it change what
            // GetEncoded writes. A null list makes GetEncoded throw NullReferenceException.
            m_objCertToValidate = a_objCertToValidate;
            // Every other list and the requestor-ref table start empty, so the Add methods work on
            // a request built this way.
            m_objIntermediateCerts = new List<System.Security.Cryptography.X509Certificates.X509Certificate>();
            m_listWantBacks = new List<string>();
            m_htRequestorRef = new Hashtable();
            m_listCertChecks = new List<string>();
            m_listGeneralNames = new List<string>();
            m_listUserPolicySet = new List<string>();
            m_listTrustAnchors = new List<System.Security.Cryptography.X509Certificates.X509Certificate>();

            m_listKeyUsages = new List<string>();
            m_listExtendedKeyUsages = new List<string>();
            m_listSpecifiedKeyUsages = new List<string>();
        }

        /// <summary>
        /// Constructor to construct the object from an existing request.
        /// </summary>
        /// <param name="a_byteScvpRequest">existing request object encoded in byte array.</param>
        public ScvpValidationRequest(byte[] a_byteScvpRequest)
        {
            // Only the parts found in the bytes get a list or table; the rest stay null. Their
            // getters then return null and their Add methods throw NullReferenceException.
            m_byteScvpRequest = a_byteScvpRequest;
            // Parsing runs in the constructor, so malformed or incomplete bytes throw from here.
            ParseRequest(m_byteScvpRequest);
        }

        /// <summary>
        /// Method to set certificate checks.
        /// </summary>
        /// <param name="a_strCertCheck">OID of certification check.</param>
        public void AddCertChecks(string a_strCertCheck) { m_listCertChecks.Add(a_strCertCheck); }

        /// <summary>
        /// Method to get certificate checks.
        /// </summary>
        /// <returns></returns>
        public List<string> GetCertChecks() { return m_listCertChecks; }

        /// <summary>
        /// Method to set Specified Key Usage.
        /// </summary>
        /// <param name="a_strSKU">OID of specified key usage.</param>
        public void AddSpecifiedKeyUsage(string a_strSKU) { m_listSpecifiedKeyUsages.Add(a_strSKU); }

        /// <summary>
        /// Method to get Specified Key Usages.
        /// </summary>
        /// <returns>list of Specified keys usage OIDs.</returns>
        public List<string> GetSpecifiedKeyUsages() { return m_listSpecifiedKeyUsages; }

        /// <summary>
        /// Method to set Extended Key Usage.
        /// </summary>
        /// <param name="a_strEKU">OID of extended key usage.</param>
        public void AddExtendedKeyUsage(string a_strEKU) { m_listExtendedKeyUsages.Add(a_strEKU); }

        /// <summary>
        /// Method to get extended key usages.
        /// </summary>
        /// <returns>list of extended key usages OIDs.</returns>
        public List<string> GetExtendedKeyUsages() { return m_listExtendedKeyUsages; }

        /// <summary>
        /// Method to set a key usage.
        /// </summary>
        /// <param name="a_strKeyUsage">OID of key usage.</param>
        public void AddKeyUsage(string a_strKeyUsage) { m_listKeyUsages.Add(a_strKeyUsage); }

        /// <summary>
        /// Method to get key usages.
        /// </summary>
        /// <returns>list of key usages OIDs.</returns>
        public List<string> GetKeyUsages() { return m_listKeyUsages; }

        /// <summary>
        /// Method to set trust anchor.
        /// </summary>
        /// <param name="a_objTrustAnchorCert">Trust Anchor certificate.</param>
        public void AddTrustAnchor(System.Security.Cryptography.X509Certificates.X509Certificate a_objTrustAnchorCert) { m_listTrustAnchors.Add(a_objTrustAnchorCert); }

        /// <summary>
        /// Method to get trust anchors.
        /// </summary>
        /// <returns>lis of trusted anchors certitificate.</returns>
        public List<System.Security.Cryptography.X509Certificates.X509Certificate> GetTrustAnchors() { return m_listTrustAnchors; }

        /// <summary>
        /// Method to inhibit policy mapping.
        /// </summary>
        /// <param name="a_boolInhibitPolicyMapping">true to inhibit otherwise false.</param>
        public void SetInhibitPolicyMapping(bool a_boolInhibitPolicyMapping) { m_boolInhibitPolicyMapping = a_boolInhibitPolicyMapping; }

        /// <summary>
        /// Method to get inhibit policy mapping value.
        /// </summary>
        /// <returns>returns true if inhibited otherwise false.</returns>
        public bool IsInhibitPolicyMapping() { return m_boolInhibitPolicyMapping; }

        /// <summary>
        /// Method to inhibit explicit policy.
        /// </summary>
        /// <param name="a_boolRequireExplicitPolicy">true to inhibit otherwise false.</param>
        public void SetRequireExplicitPolicy(bool a_boolRequireExplicitPolicy) { m_boolRequireExplicitPolicy = a_boolRequireExplicitPolicy; }

        /// <summary>
        /// Method to get explicit policy value.
        /// </summary>
        /// <returns>returns true if inhibited otherwise false.</returns>
        public bool IsRequireExplicitPolicy() { return m_boolRequireExplicitPolicy; }

        /// <summary>
        /// Method to inhibit any policy.
        /// </summary>
        /// <param name="a_boolInhibitAnyPolicy">true to inhibit otherwise false.</param>
        public void SetInhibitAnyPolicy(bool a_boolInhibitAnyPolicy) { m_boolInhibitAnyPolicy = a_boolInhibitAnyPolicy; }

        /// <summary>
        /// Method to get any policy value.
        /// </summary>
        /// <returns>returns true if inhibited otherwise false.</returns>
        public bool IsInhibitAnyPolicy() { return m_boolInhibitAnyPolicy; }

        /// <summary>
        /// Method to set user policy set.
        /// </summary>
        /// <param name="a_strUserPolicySet">OID of user policy.</param>
        public void AddUserPolicySet(string a_strUserPolicySet) { m_listUserPolicySet.Add(a_strUserPolicySet); }

        /// <summary>
        /// Method to get user policy set.
        /// </summary>
        /// <returns>list of user policies.</returns>
        public List<string> GetUserPolicySet() { return m_listUserPolicySet; }

        /// <summary>
        /// Method to set validation to invoke the SCVP.
        /// </summary>
        /// <param name="a_strValidationName">Name of the caller.</param>
        public void AddValidationName(string a_strValidationName) { m_listGeneralNames.Add(a_strValidationName); }

        /// <summary>
        /// Method to get validaiton name.
        /// </summary>
        /// <returns>returns validation name.</returns>
        public List<string> GetValidationNames() { return m_listGeneralNames; }

        /// <summary>
        /// Method to get Basic Validation Algorithm OID.
        /// </summary>
        /// <returns>returns string of Basic Validation Algorithm OID.</returns>
        public string GetBasicValidationAlgorithmOID() { return m_strBasicValidationAlgorithmOid; }

        /// <summary>
        /// Method to set Basic Validation Algorithm OID.
        /// </summary>
        /// <param name="a_strBasicValidationAlgorithmOid">Basic Validation Algorithm OID.</param>
        public void SetBasicValidationAlgorithmOID(string a_strBasicValidationAlgorithmOid) { m_strBasicValidationAlgorithmOid = a_strBasicValidationAlgorithmOid; }

        /// <summary>
        /// Method to get Name Validation Algorithm OID.
        /// </summary>
        /// <returns>returns Name Validation Algorithm OID.</returns>
        public string GetNameValidationAlgorithmOID() { return m_strNameValidationAlgorithmOid; }

        /// <summary>
        /// Method to set Name Validation Algorithm OID.
        /// </summary>
        /// <param name="a_strNameValidationAlgorithmOid">Name Validation Algorithm OID.</param>
        public void SetNameValidationAlgorithmOID(string a_strNameValidationAlgorithmOid) { m_strNameValidationAlgorithmOid = a_strNameValidationAlgorithmOid; }

        /// <summary>
        /// Method to get SignatureAlgorithm Oid.
        /// </summary>
        /// <returns>returns signature algorithm OID.</returns>
        public string GetSignatureAlgorithm() { return m_strSignatureAlgorithm; }

        /// <summary>
        /// Method to set SignatureAlgorithm OID.
        /// </summary>
        /// <param name="a_strSignatureAlgorithm">signature algorithm Oid.</param>
        public void SetSignatureAlgorithm(string a_strSignatureAlgorithm) { m_strSignatureAlgorithm = a_strSignatureAlgorithm; }

        /// <summary>
        /// Method to get Hash Algorithm Oid.
        /// </summary>
        /// <returns>returns hash Algorithm Oid.</returns>
        public string GetHashAlgorithm() { return m_strHashAlgorithm; }

        /// <summary>
        /// Method to set Hash Algorithm OID.
        /// </summary>
        /// <param name="a_strHashAlgorithm">hash algorithm Oid.</param>
        public void SetHashAlgorithm(string a_strHashAlgorithm) { m_strHashAlgorithm = a_strHashAlgorithm; }

        /// <summary>
        /// Method to get requestor text.
        /// </summary>
        /// <returns>returns requestor text.</returns>
        public string GetRequestorText() { return m_strRequestorText; }

        /// <summary>
        /// Method to set requestor text.
        /// </summary>
        /// <param name="a_strRequestorText">text of requestor.</param>
        public void SetRequestorText(string a_strRequestorText) { m_strRequestorText = a_strRequestorText; }
        /// <summary>
        /// Method to get version number of SCVP.
        /// </summary>
        /// <returns>returns version number.</returns>
        public int GetVersion() { return m_iVersion; }

        /// <summary>
        /// Method to get certificate OID check.
        /// </summary>
        /// <returns>returns certificate OID.</returns>
        public string GetCertCheckOID() { return m_strCertCheckOID; }

        /// <summary>
        /// Method to set Nonce in the request.
        /// </summary>
        /// <param name="a_byteNonce">Nonce value.</param>
        public void SetNonce(byte[] a_byteNonce) { m_byteNonce = a_byteNonce; }

        /// <summary>
        /// Method to get Nonce
        /// </summary>
        /// <returns>returns Nonce value.</returns>
        public byte[] GetNonce() { return m_byteNonce; }

        /// <summary>
        /// Method to set validation time for the certificate.
        /// </summary>
        /// <param name="a_dtValidationTime">validation time of the certificate to validate.</param>
        public void SetValidationTime(DateTime a_dtValidationTime) { m_dtValidationTime = a_dtValidationTime; }

        /// <summary>
        /// Method to get validation time.
        /// </summary>
        /// <returns>return validation time.</returns>
        public DateTime GetValidationTime() { return m_dtValidationTime; }

        /// <summary>
        /// Method to set wanted back in SCVP. 
        /// </summary>
        /// <param name="a_strWantBack">OID of wanted back</param>
        public void AddWantBack(string a_strWantBack) { m_listWantBacks.Add(a_strWantBack); }

        /// <summary>
        /// Method to get wanted back / data which user/SCVP client needs to get and validate certificates.
        /// </summary>
        /// <returns>retruns wanted back in the form of list.</returns>
        public List<string> GetWantBacks() { return m_listWantBacks; }

        /// <summary>
        /// Method to set GenaralName of SCVP client so that SCVP client can be tracked.
        /// </summary>
        /// <param name="a_strRefId">GenaralName type.</param>
        /// <param name="a_strRefValue">GenaralName value.</param>
        public void AddRequestorRef(string a_strRefId, string a_strRefValue) { m_htRequestorRef.Add(a_strRefId, a_strRefValue); }

        /// <summary>
        /// Method to get GenaralName of SCVP client so that SCVP client can be tracked.
        /// </summary>
        /// <returns>returns hashtable with GenaralName type as key and GenaralName value as value.</returns>
        public Hashtable GetRequestorRef() { return m_htRequestorRef; }

        /// <summary>
        /// Method to set requestor name.
        /// </summary>
        /// <param name="a_strRequesterId">GenaralName type.</param>
        /// <param name="a_strRequesterValue">GenaralName value.</param>
        public void SetRequestorName(string a_strRequesterId, string a_strRequesterValue) { m_gnRequestorName = CreateGeneralName(a_strRequesterId, a_strRequesterValue); }

        /// <summary>
        /// Method to get requestor name.
        /// </summary>
        /// <returns>returns hashtable with GenaralName type as key and GenaralName value as value.</returns>
        public Hashtable GetRequestorName() { if (m_gnRequestorName != null) { string tagNumber = Convert.ToString(m_gnRequestorName.TagNo); string value = m_gnRequestorName.Name.ToString(); Hashtable requestorName = new Hashtable(); requestorName.Add(tagNumber, value); return requestorName; } return null; }

        /// <summary>
        /// Method to set validation policy that tells SCVP server how to validate certificate.
        /// </summary>
        /// <param name="a_strValidationPolicyRef">validation policy reference.</param>
        public void SetValidationPolicyRef(string a_strValidationPolicyRef) { m_strValidationPolicyRef = a_strValidationPolicyRef; }

        /// <summary>
        /// Method to get validation policy reference.
        /// </summary>
        /// <returns>validation policy reference.</returns>
        public string GetValidationPolicyRef() { return m_strValidationPolicyRef; }

        /// <summary>
        /// Method to add intermediate certificate which is part of certificate path.
        /// </summary>
        /// <param name="a_objIntermediateCert">certificate data.</param>
        public void AddIntermediateCertificate(System.Security.Cryptography.X509Certificates.X509Certificate a_objIntermediateCert) { m_objIntermediateCerts.Add(a_objIntermediateCert); }

        /// <summary>
        /// Method that returns certificate that needs to be validated.
        /// </summary>
        /// <returns>returns certificate.</returns>
        public List<System.Security.Cryptography.X509Certificates.X509Certificate> GetCertToValidate() { return m_objCertToValidate; }

        /// <summary>
        /// Method tht returns intermediate certificate.
        /// </summary>
        /// <returns>returns list of intermediate certificates.</returns>
        public List<System.Security.Cryptography.X509Certificates.X509Certificate> GetIntermediateCerts() { return m_objIntermediateCerts; }

        /// <summary>
        /// Method to set responder name.
        /// </summary>
        /// <param name="a_strResponderId">Id of responder.</param>
        /// <param name="a_strtResponderValue">Value of responder.</param>
        public void SetResponderName(string a_strResponderId, string a_strtResponderValue) { m_gnResponderName = CreateGeneralName(a_strResponderId, a_strtResponderValue); }

        /// <summary>
        /// Method to get responder name.
        /// </summary>
        /// <returns>returns responder name.</returns>
        public Hashtable GetResponderName() { if (m_gnResponderName != null) { string tagNumber = Convert.ToString(m_gnResponderName.TagNo); string value = m_gnResponderName.Name.ToString(); Hashtable responderName = new Hashtable(); responderName.Add(tagNumber, value); return responderName; } return null; }

        /// <summary>
        /// Method to indicate if response should contain same request value or not.
        /// </summary>
        /// <param name="a_boolFullRequestInResponse">holds true or false value.</param>
        public void SetFullRequestInResponse(bool a_boolFullRequestInResponse) { m_boolIsResponseFlag = true; m_boolFullRequestInResponse = a_boolFullRequestInResponse; }

        /// <summary>
        /// Method to know if the response should contain request value.
        /// </summary>
        /// <returns>returns true if equal otherwise false.</returns>
        public bool IsFullRequestInResponse() { return m_boolFullRequestInResponse; }

        /// <summary>
        /// Method to indicate if response must contain validation policy by reference.
        /// </summary>
        /// <param name="a_boolResponseValidationPolByRef">holds true or false value.</param>
        public void SetResponseValidationPolByRef(bool a_boolResponseValidationPolByRef) { m_boolIsResponseFlag = true; m_boolResponseValidationPolByRef = a_boolResponseValidationPolByRef; }

        /// <summary>
        /// Method to know if the response should contain validation policy by refrence.
        /// </summary>
        /// <returns>returns true if equal otherwise false.</returns>
        public bool IsResponseValidationPolByRef() { m_boolIsResponseFlag = true; return m_boolResponseValidationPolByRef; }

        /// <summary>
        /// Method to indicate if response should be proctected or not.
        /// </summary>
        /// <param name="a_boolProtectResponse">holds true or false value.</param>
        public void SetProtectResponse(bool a_boolProtectResponse) { m_boolIsResponseFlag = true; m_boolProtectResponse = a_boolProtectResponse; }

        /// <summary>
        /// Method to know if the response should be proctected of not.
        /// </summary>
        /// <returns>returns true if equal otherwise false.</returns>
        public bool IsProtectResponse() { return m_boolProtectResponse; }

        /// <summary>
        /// Method to indicate if response should be cached or not.
        /// </summary>
        /// <param name="a_boolCachedResponse">holds true or false value.</param>
        public void SetCachedResponse(bool a_boolCachedResponse) { m_boolIsResponseFlag = true; m_boolCachedResponse = a_boolCachedResponse; }

        /// <summary>
        /// Method to know if the response is cached or not.
        /// </summary>
        /// <returns>returns orignal value set in the request.</returns>
        public bool IsCachedResponse() { return m_boolCachedResponse; }

        /// <summary>
        /// Method to create a sequence of request object.
        /// </summary>
        /// <returns>returns a sequence of request object.</returns>
        public byte[] GetEncoded()
        {
            try
            {
                DerSequence requestSequence = null;
                Asn1EncodableVector requestVector = new Asn1EncodableVector(new Asn1Encodable[] { });

                // The version is always written as 1; m_iVersion is filled only by ParseRequest.
                DerInteger derVersion = new DerInteger(1);
                requestVector.Add(derVersion);

                DerSequence derQuery = CreateQuery();
                if (derQuery != null)
                {
                    requestVector.Add(derQuery);
                }
                else
                {
                    throw new Exception("Query missing in request");
                }

                // Optional fields follow the query in ascending tag order 0, 1, 2, 3, 5, 6, 7,
                // because ParseRequest matches them by position. Tag 4 is not written by this
                // method.
                if (m_htRequestorRef != null && m_htRequestorRef.Count > 0)
                {
                    DerSequence derRequestorRefs = null;

                    Asn1EncodableVector derRequestorRefsVector = new Asn1EncodableVector(new Asn1Encodable[] { });

                    // Hashtable enumeration order is not defined, so the encoded order of
                    // requestor references need not match the order of AddRequestorRef calls.
                    IEnumerator keySetEnumerator = m_htRequestorRef.Keys.GetEnumerator();
                    while (keySetEnumerator.MoveNext())
                    {
                        string key = (string)keySetEnumerator.Current;
                        string value = (string)m_htRequestorRef[key];
                        derRequestorRefsVector.Add(CreateGeneralName(key, value));
                    }
                    derRequestorRefs = new DerSequence(derRequestorRefsVector);
                    requestVector.Add(new DerTaggedObject(false, 0, derRequestorRefs));
                }

                // An empty nonce array is still written as an empty OCTET STRING; only null leaves
                // the nonce out.
                if (m_byteNonce != null)
                {
                    DerOctetString derNonce = new DerOctetString(m_byteNonce);
                    requestVector.Add(new DerTaggedObject(false, 1, derNonce));
                }

                if (m_gnRequestorName != null)
                {
                    // GeneralName is a CHOICE, and BouncyCastle tags CHOICE values explicitly even
                    // when the explicit flag is false.
                    requestVector.Add(new DerTaggedObject(false, 2, m_gnRequestorName));
                }

                if (m_gnResponderName != null)
                {
                    requestVector.Add(new DerTaggedObject(false, 3, m_gnResponderName));
                }

                if (m_strSignatureAlgorithm != null)
                {
                    // OID strings must be in dotted-decimal form, or DerObjectIdentifier throws.
                    DerObjectIdentifier sigAlgOid = new DerObjectIdentifier(m_strSignatureAlgorithm);
                    AlgorithmIdentifier sigAlgIdntifier = AlgorithmIdentifier.GetInstance(sigAlgOid);
                    requestVector.Add(new DerTaggedObject(false, 5, sigAlgIdntifier));
                }

                if (m_strHashAlgorithm != null)
                {
                    DerObjectIdentifier hshAlgOid = new DerObjectIdentifier(m_strHashAlgorithm);
                    requestVector.Add(new DerTaggedObject(false, 6, hshAlgOid));
                }


                // Unlike the nonce, an empty requestor text is left out.
                if (m_strRequestorText != null && m_strRequestorText.Length > 0)
                {
                    DerUtf8String derReqText = new DerUtf8String(m_strRequestorText);
                    requestVector.Add(new DerTaggedObject(false, 7, derReqText));
                }

                requestSequence = new DerSequence(requestVector);

                MemoryStream out1 = new MemoryStream();
                DerOutputStream derOut1 = new DerOutputStream(out1);
                derOut1.WriteObject(requestSequence);
                byte[] requestObject = out1.ToArray();
                derOut1.Close();
                out1.Close();

                return requestObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Method to create query sequence.
        /// </summary>
        /// <returns>Sequence object of query.</returns>
        private DerSequence CreateQuery()
        {
            DerSequence derQuerySequence;
            try
            {
                DerSequence derQuery = null;
                Asn1EncodableVector queryVector = new Asn1EncodableVector(new Asn1Encodable[] { });

                // An empty list still produces an empty certificate sequence under [0], since no
                // minimum count is checked.
                IEnumerator<System.Security.Cryptography.X509Certificates.X509Certificate> certToValidate = m_objCertToValidate.GetEnumerator();
                Asn1EncodableVector certsVector = new Asn1EncodableVector(new Asn1Encodable[] { });
                while (certToValidate.MoveNext())
                {
                    System.Security.Cryptography.X509Certificates.X509Certificate x509Cert = certToValidate.Current;

                    Asn1InputStream cert = new Asn1InputStream(new MemoryStream(x509Cert.GetRawCertData()));
                    Asn1Sequence certSeq = (Asn1Sequence)cert.ReadObject();
                    cert.Close();

                    // Each certificate to validate is wrapped in implicit tag [0], and the whole
                    // list in another [0]. ParseQuery casts each entry to DerTaggedObject and
                    // reads it back as a SEQUENCE.
                    DerTaggedObject certDerSeq = new DerTaggedObject(false, 0, certSeq);
                    certsVector.Add(certDerSeq);
                }
                DerSequence certsDerSeq = new DerSequence(certsVector);
                Asn1Encodable certCollection = new DerTaggedObject(false, 0, certsDerSeq);
                queryVector.Add(certCollection);

                // At least one check is required. An empty list throws, and the message is also
                // written to the console.
                if (m_listCertChecks != null && m_listCertChecks.Count > 0)
                {
                    Asn1EncodableVector certChecksVector = new Asn1EncodableVector(new Asn1Encodable[] { });

                    foreach (string certCheck in m_listCertChecks)
                    {
                        DerObjectIdentifier certCheckOid = new DerObjectIdentifier(certCheck);
                        certChecksVector.Add(certCheckOid);
                    }

                    DerSequence certChecksDer = new DerSequence(certChecksVector);
                    queryVector.Add(certChecksDer);
                }
                else
                {
                    System.Console.WriteLine("Required element 'CertChecks' is missing");
                    throw new Exception("Required element 'CertChecks' is missing");
                }

                DerSequence wantBack = CreateWantBack();
                if (wantBack != null)
                {
                    queryVector.Add(new DerTaggedObject(false, 1, wantBack));
                }

                // A validation policy is required. CreateValidationPolicy returns null when no
                // policy reference is set, so an unset or empty reference throws here.
                DerSequence validationPolicyDerSeq = CreateValidationPolicy();
                if (validationPolicyDerSeq != null)
                {
                    queryVector.Add(validationPolicyDerSeq);
                }
                else
                {
                    throw new Exception("ValidationPolicy missing in Query");
                }

                DerSequence flagSequence = CreateResponseFlags();
                if (flagSequence != null)
                {
                    queryVector.Add(flagSequence);
                }

                // 1900-01-01 is the unset marker from the field initializer. The validation time
                // is omitted while the field holds that value, including when a caller sets that
                // exact date.
                if (!m_dtValidationTime.Equals(new DateTime(1900, 1, 1)))
                {
                    // A Local or Unspecified DateTime is treated as local and converted to UTC;
                    // ParseQuery converts it back with ToLocalTime.
                    DerGeneralizedTime validationTime = new DerGeneralizedTime(m_dtValidationTime.ToUniversalTime());
                    queryVector.Add(new DerTaggedObject(false, 3, validationTime));
                }

                DerSequence certBundleSeq = CreateCertBundle();
                if (certBundleSeq != null)
                {
                    queryVector.Add(new DerTaggedObject(false, 4, certBundleSeq));
                }

                derQuery = new DerSequence(queryVector);
                derQuerySequence = derQuery;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return derQuerySequence;
        }

        /// <summary>
        /// Method to create request want back object.
        /// </summary>
        /// <returns></returns>
        private DerSequence CreateWantBack()
        {
            DerSequence derWantBackSequence;
            try
            {
                DerSequence derWantBack = null;
                if (m_listWantBacks != null && m_listWantBacks.Count > 0)
                {
                    Asn1EncodableVector wantBackVector = new Asn1EncodableVector(new Asn1Encodable[] { });

                    IEnumerator<string> enumerator = m_listWantBacks.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        string wantBackString = enumerator.Current;
                        DerObjectIdentifier wantBackOid = new DerObjectIdentifier(wantBackString);
                        wantBackVector.Add(wantBackOid);
                    }
                    derWantBack = new DerSequence(wantBackVector);
                }
                derWantBackSequence = derWantBack;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return derWantBackSequence;
        }

        /// <summary>
        /// Method to create validation policy sequence.
        /// </summary>
        /// <returns>retruns validation policy sequence.</returns>
        private DerSequence CreateValidationPolicy()
        {
            Asn1EncodableVector valPolSeqVector = null;
            DerSequence policyDerSeq = null;
            // The whole ValidationPolicy depends on the reference. With none set, the algorithm,
            // user policies, booleans, trust anchors and key usages are all left out.
            if (!string.IsNullOrEmpty(m_strValidationPolicyRef))
            {
                valPolSeqVector = new Asn1EncodableVector(new Asn1Encodable[] { });
                // The policy reference is a SEQUENCE holding the single policy OID;
                // ParseValidationPolicy reads element 0 of element 0.
                valPolSeqVector.Add(CreatePolRefSeq());
                valPolSeqVector.Add(new DerTaggedObject(false, 0, validationAlgorithmSeq()));

                if (m_listUserPolicySet != null && m_listUserPolicySet.Count > 0)
                {
                    valPolSeqVector.Add(new DerTaggedObject(false, 1, CreatePolicySetSeq()));
                }

                // The three policy booleans are always written, false included, under tags 2, 3
                // and 4. ParseValidationPolicy reads them by position after the optional user
                // policy set.
                if (m_boolInhibitPolicyMapping)
                {
                    valPolSeqVector.Add(new DerTaggedObject(false, 2, DerBoolean.GetInstance(true)));
                }
                else
                {
                    valPolSeqVector.Add(new DerTaggedObject(false, 2, DerBoolean.GetInstance(false)));
                }

                if (m_boolRequireExplicitPolicy)
                {
                    valPolSeqVector.Add(new DerTaggedObject(false, 3, DerBoolean.GetInstance(true)));
                }
                else
                {
                    valPolSeqVector.Add(new DerTaggedObject(false, 3, DerBoolean.GetInstance(false)));
                }

                if (m_boolInhibitAnyPolicy)
                {
                    valPolSeqVector.Add(new DerTaggedObject(false, 4, DerBoolean.GetInstance(true)));
                }
                else
                {
                    valPolSeqVector.Add(new DerTaggedObject(false, 4, DerBoolean.GetInstance(false)));
                }

                if (m_listTrustAnchors != null && m_listTrustAnchors.Count > 0)
                {
                    valPolSeqVector.Add(new DerTaggedObject(false, 5, CreateTrustAnchorsSeq()));
                }
                if (m_listKeyUsages != null && m_listKeyUsages.Count > 0)
                {
                    valPolSeqVector.Add(new DerTaggedObject(false, 6, CreateKeyUsagesSequence()));
                }
                if (m_listExtendedKeyUsages != null && m_listExtendedKeyUsages.Count > 0)
                {
                    valPolSeqVector.Add(new DerTaggedObject(false, 7, CreateExtendedKeyUsages()));
                }
                if (m_listSpecifiedKeyUsages != null && m_listSpecifiedKeyUsages.Count > 0)
                {
                    valPolSeqVector.Add(new DerTaggedObject(false, 8, CreateSepcifiedKeyUsages()));
                }
                policyDerSeq = new DerSequence(valPolSeqVector);
            }
            return policyDerSeq;
        }

        /// <summary>
        /// Method to create policy policy reference.
        /// </summary>
        /// <returns>returns policy policy reference.</returns>
        private DerSequence CreatePolRefSeq()
        {
            Asn1EncodableVector polRefVector = new Asn1EncodableVector(new Asn1Encodable[] { });

            //Add PolicyOID into PolicyOIDs
            DerObjectIdentifier derPolOID = new DerObjectIdentifier(m_strValidationPolicyRef);
            //Create a new Sequence from PolicyOID and add into polRefVector
            polRefVector.Add(derPolOID);
            //Form a sequence fromt the vector containing values of polRefVector
            DerSequence polRefDerSeq = new DerSequence(polRefVector);

            return polRefDerSeq;
        }

        /// <summary>
        /// Method to create Validation Algorithm Sequence.
        /// </summary>
        /// <returns>retruns Validation Algorithm Sequence.</returns>
        private DerSequence validationAlgorithmSeq()
        {
            // Basic validation is the default. Name validation is chosen only when the basic OID
            // field is null and the name OID field is not. Only whether these fields are null
            // matters; the Constants values are what gets encoded.
            string validationAlgorithm = Constants.id_svp_basicValAlg;
            if (m_strBasicValidationAlgorithmOid != null)
            {
                validationAlgorithm = Constants.id_svp_basicValAlg;
            }
            else if (m_strNameValidationAlgorithmOid != null)
            {
                validationAlgorithm = Constants.id_svp_nameValAlg;
            }

            Asn1EncodableVector valAlgVctr = new Asn1EncodableVector(new Asn1Encodable[] { });
            valAlgVctr.Add(new DerObjectIdentifier(validationAlgorithm));

            // Name validation carries parameters: the dnCompAlg OID, followed by the validation
            // names when any were added. ParseValidationPolicy throws when those names are absent,
            // so name validation with no AddValidationName call yields bytes this class cannot
            // read back.
            if (Constants.id_svp_nameValAlg.Equals(validationAlgorithm))
            {
                valAlgVctr.Add(CreateNameValidationAlgParmsSeq());
            }

            DerSequence valAlgDerSeq = new DerSequence(valAlgVctr);
            return valAlgDerSeq;
        }

        /// <summary>
        /// Method to create Name Validation Algorithm Parameter Sequence.
        /// </summary>
        /// <returns>returns Name Validation Algorithm Parameter Sequence.</returns>
        private DerSequence CreateNameValidationAlgParmsSeq()
        {
            Asn1EncodableVector nameValidationAlgParmsVector = new Asn1EncodableVector(new Asn1Encodable[] { });
            nameValidationAlgParmsVector.Add(new DerObjectIdentifier(Constants.id_nva_dnCompAlg));

            if (m_listGeneralNames != null && m_listGeneralNames.Count > 0)
            {
                nameValidationAlgParmsVector.Add(CreateGeneralNamesSeq());
            }
            DerSequence nameValidationAlgParmsDerSquence = new DerSequence(nameValidationAlgParmsVector);

            return nameValidationAlgParmsDerSquence;
        }

        /// <summary>
        /// Method to create list of GeneralNames.
        /// </summary>
        /// <returns>returns list of GeneralNames in sequence format.</returns>
        private DerSequence CreateGeneralNamesSeq()
        {
            Asn1EncodableVector generalNamesVector = new Asn1EncodableVector(new Asn1Encodable[] { });
            foreach (string gnValidationName in m_listGeneralNames)
            {
                // Tag 4 is a directory name, so each string is parsed as a distinguished name such
                // as "CN=Test,C=US". ParseValidationPolicy rebuilds the string form with
                // GetPrintableName.
                generalNamesVector.Add(new GeneralName(4, gnValidationName));
            }
            DerSequence generalNameDerSeq = new DerSequence(generalNamesVector);

            return generalNameDerSeq;
        }

        /// <summary>
        /// Method to create user policiy sequence.
        /// </summary>
        /// <returns>returns user policiy sequence.</returns>
        private DerSequence CreatePolicySetSeq()
        {
            Asn1EncodableVector policySetSeqVctr = new Asn1EncodableVector(new Asn1Encodable[] { });

            foreach (string policyRef in m_listUserPolicySet)
            {
                DerObjectIdentifier policyObjectIdentifiers = new DerObjectIdentifier(policyRef);
                policySetSeqVctr.Add(policyObjectIdentifiers);
            }
            DerSequence policySet = new DerSequence(policySetSeqVctr);

            return policySet;
        }

        /// <summary>
        /// Method to create trusted anchor's sequence.
        /// </summary>
        /// <returns>returns trusted anchor's sequence.</returns>
        private DerSequence CreateTrustAnchorsSeq()
        {
            Asn1EncodableVector trustAnchor = new Asn1EncodableVector(new Asn1Encodable[] { });

            foreach (System.Security.Cryptography.X509Certificates.X509Certificate tac in m_listTrustAnchors)
            {
                // Each trust anchor sits under implicit [0], the layout parseTrustAnchors expects.
                DerTaggedObject taggedTrustAnchor = new DerTaggedObject(false, 0, cert(tac));
                trustAnchor.Add(taggedTrustAnchor);
            }
            DerSequence pkcRef = new DerSequence(trustAnchor);

            return pkcRef;
        }

        /// <summary>
        /// Method to create certificate in sequence format.
        /// </summary>
        /// <param name="a_x509Cert"></param>
        /// <returns></returns>
        private Asn1Sequence cert(System.Security.Cryptography.X509Certificates.X509Certificate a_x509Cert)
        {
            Asn1InputStream certInput = new Asn1InputStream(new MemoryStream(a_x509Cert.GetRawCertData()));
            Asn1Sequence certSeq = (Asn1Sequence)certInput.ReadObject();
            certInput.Close();
            return certSeq;
        }

        /// <summary>
        /// Method to create key usages sequence.
        /// </summary>
        /// <returns>returns key usages sequence.</returns>
        private DerSequence CreateKeyUsagesSequence()
        {
            Asn1EncodableVector kus = new Asn1EncodableVector(new Asn1Encodable[] { });

            if (m_listKeyUsages != null && m_listKeyUsages.Count > 0)
            {
                int tempKeyUsage;
                foreach (string keyUsage in m_listKeyUsages)
                {
                    // Each list entry becomes its own KeyUsage bit string, so two entries give two
                    // separate bit strings in the sequence rather than one combined value.
                    tempKeyUsage = getKuIntValueWithORing(keyUsage);
                    kus.Add(new KeyUsage(tempKeyUsage));
                }
            }
            DerSequence kuDerSeq = new DerSequence(kus);

            return kuDerSeq;
        }

        /// <summary>
        /// Method to verify value of oringed key usange OIDs.
        /// </summary>
        /// <param name="a_strKuOID">OID of oringed key usange.</param>
        /// <returns>returns Key usange.</returns>
        private int getKuIntValueWithORing(string a_strKuOID)
        {
            int keyUsage = 0;
            // The argument is a comma-separated list of key-usage bit indices 0 to 8, and the
            // result ORs the matching KeyUsage constants: "0,2" gives 128 | 32 = 160. int.Parse
            // throws FormatException on a non-numeric or empty part, so "0,,2" or a trailing comma
            // fails. Spaces around a number are accepted.
            char[] twoValues = new char[] { ',' };
            string[] splittedKuOIDs = a_strKuOID.Split(twoValues);

            keyUsage = getKuIntVal(int.Parse(splittedKuOIDs[0]));

            if (splittedKuOIDs.Length > 1)
            {
                for (int i = 1; i < splittedKuOIDs.Length; i++)
                {
                    keyUsage = keyUsage | getKuIntVal(int.Parse(splittedKuOIDs[i]));
                }
            }
            return keyUsage;
        }

        /// <summary>
        /// Method to verify integer value of key usage OID.
        /// </summary>
        /// <param name="a_iOID">integer value of key usage OID.</param>
        private int getKuIntVal(int a_iOID)
        {
            if (a_iOID == 0)
            {
                return KeyUsage.DigitalSignature;
            }
            if (a_iOID == 1)
            {
                return KeyUsage.NonRepudiation;
            }
            if (a_iOID == 2)
            {
                return KeyUsage.KeyEncipherment;
            }
            if (a_iOID == 3)
            {
                return KeyUsage.DataEncipherment;
            }
            if (a_iOID == 4)
            {
                return KeyUsage.KeyAgreement;
            }
            if (a_iOID == 5)
            {
                return KeyUsage.KeyCertSign;
            }
            if (a_iOID == 6)
            {
                return KeyUsage.CrlSign;
            }
            if (a_iOID == 7)
            {
                return KeyUsage.EncipherOnly;
            }
            if (a_iOID == 8)
            {
                return KeyUsage.DecipherOnly;
            }
            // An index outside 0 to 8 yields -1.
            return -1;
        }

        /// <summary>
        /// Method to create extended key usage sequence.
        /// </summary>
        /// <returns>returns extended key usage sequence.</returns>
        private DerSequence CreateExtendedKeyUsages()
        {
            Asn1EncodableVector extendedKeyUsages = new Asn1EncodableVector(new Asn1Encodable[] { });

            if (m_listExtendedKeyUsages != null && m_listExtendedKeyUsages.Count > 0)
            {
                DerObjectIdentifier derEKU = null;
                foreach (string extKeyUsage in m_listExtendedKeyUsages)
                {
                    derEKU = new DerObjectIdentifier(extKeyUsage);
                    extendedKeyUsages.Add(DerObjectIdentifier.GetInstance(derEKU));
                }
            }
            DerSequence extKeyUsagesDerSeq = new DerSequence(extendedKeyUsages);

            return extKeyUsagesDerSeq;
        }

        /// <summary>
        /// Method to create specified key usages sequence.
        /// </summary>
        /// <returns>returns specified key usage sequence.</returns>
        private DerSequence CreateSepcifiedKeyUsages()
        {
            Asn1EncodableVector sku = new Asn1EncodableVector(new Asn1Encodable[] { });

            if (m_listSpecifiedKeyUsages != null && m_listSpecifiedKeyUsages.Count > 0)
            {
                DerObjectIdentifier derSpecifiedKU = null;
                foreach (string specKeyUsage in m_listSpecifiedKeyUsages)
                {
                    derSpecifiedKU = new DerObjectIdentifier(specKeyUsage);
                    sku.Add(DerObjectIdentifier.GetInstance(derSpecifiedKU));
                }
            }
            DerSequence skuDerSeq = new DerSequence(sku);
            return skuDerSeq;
        }

        /// <summary>
        /// Method to create response flags object in sequence format.
        /// </summary>
        /// <returns>returns response flage object in sequence format.</returns>
        private DerSequence CreateResponseFlags()
        {
            DerSequence responseFlagDerSeq;
            try
            {
                // The flags sequence is written only once m_boolIsResponseFlag is set, which
                // happens in the response Set methods and in IsResponseValidationPolByRef. When
                // written, all four flags appear, with the defaults false, true, true, true for
                // any not set.
                if (m_boolIsResponseFlag)
                {
                    DerSequence responseFlagSeq = null;
                    Asn1EncodableVector responseFlagVector = new Asn1EncodableVector(new Asn1Encodable[] { });

                    // Implicit tags 0 to 3 in this fixed order, since ParseQuery reads the four
                    // flags by index.
                    responseFlagVector.Add(new DerTaggedObject(false, 0, DerBoolean.GetInstance(m_boolFullRequestInResponse)));
                    responseFlagVector.Add(new DerTaggedObject(false, 1, DerBoolean.GetInstance(m_boolResponseValidationPolByRef)));
                    responseFlagVector.Add(new DerTaggedObject(false, 2, DerBoolean.GetInstance(m_boolProtectResponse)));
                    responseFlagVector.Add(new DerTaggedObject(false, 3, DerBoolean.GetInstance(m_boolCachedResponse)));

                    responseFlagSeq = new DerSequence(responseFlagVector);

                    responseFlagDerSeq = responseFlagSeq;
                }
                else
                {
                    responseFlagDerSeq = null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return responseFlagDerSeq;
        }

        /// <summary>
        /// Method to create a cetificate bundle.
        /// </summary>
        /// <returns>returns a cetificate bundle in sequence format.</returns>
        private DerSequence CreateCertBundle()
        {
            DerSequence derCertBundleSequence;
            try
            {
                DerSequence derCertBundle = null;
                if (m_objIntermediateCerts != null && m_objIntermediateCerts.Count > 0)
                {
                    Asn1EncodableVector certBundleVector = new Asn1EncodableVector(new Asn1Encodable[] { });

                    IEnumerator<System.Security.Cryptography.X509Certificates.X509Certificate> intermediateCerts = m_objIntermediateCerts.GetEnumerator();
                    while (intermediateCerts.MoveNext())
                    {
                        System.Security.Cryptography.X509Certificates.X509Certificate x509Cert = intermediateCerts.Current;
                        Asn1InputStream cert = new Asn1InputStream(new MemoryStream(x509Cert.GetRawCertData()));
                        Asn1Sequence certSeq = (Asn1Sequence)cert.ReadObject();
                        cert.Close();

                        // Bundle certificates are added untagged, unlike certificates to validate
                        // and trust anchors. ParseQuery reads each entry directly as a
                        // DerSequence.
                        certBundleVector.Add(certSeq);
                    }
                    derCertBundle = new DerSequence(certBundleVector);
                }
                derCertBundleSequence = derCertBundle;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return derCertBundleSequence;
        }

        /// <summary>
        /// Method to create GeneralName object.
        /// </summary>
        /// <param name="a_gnKey">Id of the GeneralName.</param>
        /// <param name="a_gnValue">Value of the GeneralName.</param>
        /// <returns>returns a GeneralName object.</returns>
        private GeneralName CreateGeneralName(string a_gnKey, string a_gnValue)
        {
            try
            {
                // a_gnKey must be a decimal GeneralName tag number. Examples are "1" for an RFC
                // 822 name, "2" for a DNS name, "4" for a directory name parsed from a string such
                // as "CN=Test,C=US", or "6" for a URI. int.Parse throws FormatException for a
                // non-numeric key, and a tag BouncyCastle cannot build from a string makes the
                // GeneralName constructor throw.
                GeneralName genName = new GeneralName(int.Parse(a_gnKey), a_gnValue);
                return genName;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Method to parse request object.
        /// </summary>
        /// <param name="a_byteScvpRequest">byte[] of request object.</param>
        private void ParseRequest(byte[] a_byteScvpRequest)
        {
            try
            {
                int seqIndex = 0;
                int seqSize = 0;
                Asn1InputStream objDecoder = new Asn1InputStream(a_byteScvpRequest);
                // The input must start with a DER SEQUENCE, and any other type throws
                // InvalidCastException. Bytes after the first object are not read.
                DerSequence requestSequence = (DerSequence)objDecoder.ReadObject();
                seqSize = requestSequence.Count;

                DerInteger derVersion = (DerInteger)requestSequence[seqIndex];
                m_iVersion = derVersion.Value.IntValue;

                seqIndex++;
                DerSequence derQuery = (DerSequence)requestSequence[seqIndex];
                ParseQuery(derQuery);
                seqIndex++;

                // Optional request fields are matched by position. Each block takes the current
                // element only if it is a DerTaggedObject with the expected tag; otherwise it
                // leaves the index unchanged for the next block. The tags must therefore arrive in
                // ascending order 0, 1, 2, 3, 5, 6, 7, as GetEncoded writes them, and a field out
                // of that order is passed over without error. The type check compares the exact
                // type name, so any other tagged-object type is treated as absent.
                if (seqIndex < seqSize && requestSequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject derRequestorRefs = (DerTaggedObject)requestSequence[seqIndex];
                    if (derRequestorRefs.TagNo == 0)
                    {
                        ParseGeneralNames(derRequestorRefs);
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && requestSequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject requestNonce = (DerTaggedObject)requestSequence[seqIndex];
                    if (requestNonce.TagNo == 1)
                    {
                        ParseRequestNonce(requestNonce);
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && requestSequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject requestorName = (DerTaggedObject)requestSequence[seqIndex];
                    if (requestorName.TagNo == 2)
                    {
                        ParseRequestorName(requestorName);
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && requestSequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject responderName = (DerTaggedObject)requestSequence[seqIndex];
                    if (responderName.TagNo == 3)
                    {
                        ParseResponderName(responderName);
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && requestSequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject sigAlgDataObject = (DerTaggedObject)requestSequence[seqIndex];
                    if (sigAlgDataObject.TagNo == 5)
                    {
                        // Tags [5] and [6] are implicit, so the contents are read with explicit
                        // set to false to match GetEncoded.
                        AlgorithmIdentifier sigAlgIdntifier = AlgorithmIdentifier.GetInstance((Asn1TaggedObject)sigAlgDataObject, false);
                        m_strSignatureAlgorithm = sigAlgIdntifier.ObjectID.Id;
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && requestSequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject hshAlgDataObject = (DerTaggedObject)requestSequence[seqIndex];
                    if (hshAlgDataObject.TagNo == 6)
                    {
                        DerObjectIdentifier hshAlgOid = DerObjectIdentifier.GetInstance((Asn1TaggedObject)hshAlgDataObject, false);
                        m_strHashAlgorithm = hshAlgOid.Id;
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && requestSequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject reqTextDataObject = (DerTaggedObject)requestSequence[seqIndex];
                    if (reqTextDataObject.TagNo == 7)
                    {
                        DerUtf8String derUtf8String = DerUtf8String.GetInstance((Asn1TaggedObject)reqTextDataObject, false);
                        m_strRequestorText = derUtf8String.GetString();
                        seqIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Method to parse requestor name from sequence format.
        /// </summary>
        /// <param name="a_objRequestorName">Tagged sequence of requestor name.</param>
        private void ParseRequestorName(DerTaggedObject a_objRequestorName)
        {
            try
            {
                DerSequence requestorNameSeq = (DerSequence)Asn1Sequence.GetInstance(a_objRequestorName, false);
                m_gnRequestorName = GeneralName.GetInstance(requestorNameSeq[0]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Method to parse responder name from sequence format.
        /// </summary>
        /// <param name="a_objResponderName">Tagged sequence of responder name.</param>
        private void ParseResponderName(DerTaggedObject a_objResponderName)
        {
            try
            {
                DerSequence responderNameSeq = (DerSequence)Asn1Sequence.GetInstance(a_objResponderName, false);
                m_gnResponderName = GeneralName.GetInstance(responderNameSeq[0]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Method to parse general names from a tagged sequence.
        /// </summary>
        /// <param name="a_seqGeneralNames">tagged sequence objecty of general names.</param>
        private void ParseGeneralNames(DerTaggedObject a_seqGeneralNames)
        {
            try
            {
                DerSequence generalNamesSeq = (DerSequence)Asn1Sequence.GetInstance(a_seqGeneralNames, false);
                if (m_htRequestorRef == null)
                {
                    m_htRequestorRef = new Hashtable();
                }
                for (int snval = 0; snval < generalNamesSeq.Count; snval++)
                {
                    GeneralName geneName = GeneralName.GetInstance(generalNamesSeq[snval]);
                    string tagNumber = Convert.ToString(geneName.TagNo);
                    string value = geneName.Name.ToString();
                    // Hashtable.Add throws ArgumentException on a repeated key. A decoded request
                    // with two references of the same GeneralName type therefore fails to parse;
                    // AddRequestorRef keeps the same one-per-type rule.
                    m_htRequestorRef.Add(tagNumber, value);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Method to parse query of the response object.
        /// </summary>
        /// <param name="a_seqQuery">sequence object of query.</param>
        private void ParseQuery(DerSequence a_seqQuery)
        {
            int querySeqIndex = 0;
            int querySeqSize = a_seqQuery.Count;
            try
            {
                // The certificate references must be the first query element and must be tagged;
                // anything else throws.
                if (querySeqIndex < querySeqSize && a_seqQuery[querySeqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject objCertRefs = (DerTaggedObject)a_seqQuery[querySeqIndex];

                    // The tag is implicit, so the tagged content is reread as the SEQUENCE that
                    // CreateQuery wrapped.
                    DerSequence derCertRefs = (DerSequence)Asn1Sequence.GetInstance(objCertRefs, false);

                    if (m_objCertToValidate == null)
                    {
                        m_objCertToValidate = new List<System.Security.Cryptography.X509Certificates.X509Certificate>();
                    }

                    for (int s = 0; s < derCertRefs.Count; s++)
                    {
                        DerTaggedObject taggedRef = (DerTaggedObject)derCertRefs[s];

                        DerSequence pkcRef = (DerSequence)Asn1Sequence.GetInstance(taggedRef, false);

                        // The inner SEQUENCE is the certificate itself, so its DER bytes are what
                        // the X509Certificate constructor takes.
                        System.Security.Cryptography.X509Certificates.X509Certificate targetCert = new System.Security.Cryptography.X509Certificates.X509Certificate(pkcRef.GetEncoded());

                        m_objCertToValidate.Add(targetCert);
                    }
                    querySeqIndex++;
                }
                else
                {
                    throw new Exception("CertReferences missing in response");
                }

                // CertChecks is the first plain SEQUENCE and is required; a tagged or missing
                // element throws.
                if (querySeqIndex < querySeqSize && querySeqIndex < querySeqSize && a_seqQuery[querySeqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerSequence"))
                {
                    DerSequence derCertChecks = (DerSequence)a_seqQuery[querySeqIndex];
                    if (derCertChecks != null && derCertChecks.Count > 0)
                    {
                        if (m_listCertChecks == null)
                        {
                            m_listCertChecks = new List<string>();
                        }

                        for (int cCS = 0; cCS < derCertChecks.Count; cCS++)
                        {
                            DerObjectIdentifier certCheckOid = (DerObjectIdentifier)derCertChecks[cCS];
                            m_listCertChecks.Add(certCheckOid.Id);
                            // Each iteration overwrites the field, so after the loop it holds the
                            // last OID listed.
                            m_strCertCheckOID = certCheckOid.Id;
                        }
                        querySeqIndex++;
                    }
                }
                else
                {
                    throw new Exception("CertChecks missing in response");
                }

                // Tag [1] is the only tagged element accepted between CertChecks and the
                // validation policy; any other tag leaves the index in place.
                if (querySeqIndex < querySeqSize && a_seqQuery[querySeqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject objWantBack = (DerTaggedObject)a_seqQuery[querySeqIndex];
                    if (objWantBack.TagNo == 1)
                    {
                        DerSequence derWantBacks = (DerSequence)Asn1Sequence.GetInstance(objWantBack, false);

                        if (m_listWantBacks == null)
                        {
                            m_listWantBacks = new List<string>();
                        }

                        for (int wB = 0; wB < derWantBacks.Count; wB++)
                        {
                            DerObjectIdentifier wantBackOid = (DerObjectIdentifier)derWantBacks[wB];
                            m_listWantBacks.Add(wantBackOid.Id);
                        }
                        querySeqIndex++;
                    }
                }

                // The validation policy is required and is the next plain SEQUENCE after the
                // optional want-backs.
                if (querySeqIndex < querySeqSize && a_seqQuery[querySeqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerSequence"))
                {
                    DerSequence objValPolIdentifier = (DerSequence)a_seqQuery[querySeqIndex];
                    DerSequence valPolicyIdentifier = (DerSequence)objValPolIdentifier[0];
                    ParseValidationPolicy(objValPolIdentifier);
                    querySeqIndex++;
                }
                else
                {
                    throw new Exception("ValidationPolicy missing in response");
                }

                if (querySeqIndex < querySeqSize && a_seqQuery[querySeqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerSequence"))
                {
                    // The response flags are a plain SEQUENCE, told apart from the validation
                    // policy only by coming right after it. All four flags are read by index 0 to
                    // 3, which matches CreateResponseFlags writing every flag; a sequence with
                    // fewer elements throws.
                    DerSequence objResponseFlag = (DerSequence)a_seqQuery[querySeqIndex];

                    DerTaggedObject taggedFrir = (DerTaggedObject)objResponseFlag[0];
                    m_boolFullRequestInResponse = DerBoolean.GetInstance(taggedFrir, false).IsTrue;

                    DerTaggedObject taggedRvpbr = (DerTaggedObject)objResponseFlag[1];
                    m_boolResponseValidationPolByRef = DerBoolean.GetInstance(taggedRvpbr, false).IsTrue;

                    DerTaggedObject taggedPr = (DerTaggedObject)objResponseFlag[2];
                    m_boolProtectResponse = DerBoolean.GetInstance(taggedPr, false).IsTrue;

                    DerTaggedObject taggedCr = (DerTaggedObject)objResponseFlag[3];
                    m_boolCachedResponse = DerBoolean.GetInstance(taggedCr, false).IsTrue;
                    querySeqIndex++;
                }

                if (querySeqIndex < querySeqSize && a_seqQuery[querySeqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject validationTimeObject = (DerTaggedObject)a_seqQuery[querySeqIndex];
                    if (validationTimeObject.TagNo == 3)
                    {
                        DerGeneralizedTime derValidationTime = DerGeneralizedTime.GetInstance(validationTimeObject, false);
                        // Undoes the ToUniversalTime in CreateQuery, so GetValidationTime returns
                        // local time after parsing.
                        m_dtValidationTime = derValidationTime.ToDateTime().ToLocalTime();
                        querySeqIndex++;
                    }
                }

                // Tag [4] carries the intermediate certificate bundle, so a [3] validation time,
                // if present, must come before it.
                if (querySeqIndex < querySeqSize && a_seqQuery[querySeqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject objCertBundle = (DerTaggedObject)a_seqQuery[querySeqIndex];
                    if (objCertBundle.TagNo == 4)
                    {
                        DerSequence derIntermediateCerts = (DerSequence)Asn1Sequence.GetInstance(objCertBundle, false);

                        if (m_objIntermediateCerts == null)
                        {
                            m_objIntermediateCerts = new List<System.Security.Cryptography.X509Certificates.X509Certificate>();
                        }

                        for (int iC = 0; iC < derIntermediateCerts.Count; iC++)
                        {
                            DerSequence intCert = (DerSequence)derIntermediateCerts[iC];
                            System.Security.Cryptography.X509Certificates.X509Certificate intermediateCert = new System.Security.Cryptography.X509Certificates.X509Certificate(intCert.GetEncoded());

                            m_objIntermediateCerts.Add(intermediateCert);
                        }
                        querySeqIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Method to parse request nonce from request object.
        /// </summary>
        /// <param name="a_objRequestNonce">tagged object of request Nonce.</param>
        private void ParseRequestNonce(DerTaggedObject a_objRequestNonce)
        {
            try
            {
                // The nonce is implicitly tagged, so the OCTET STRING is read with explicit set to
                // false.
                DerOctetString requestNounce = (DerOctetString)Asn1OctetString.GetInstance(a_objRequestNonce, false);
                m_byteNonce = requestNounce.GetOctets();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Method to parse validation policy sequence from request object.
        /// </summary>
        /// <param name="a_validationPolicySequence"></param>
        private void ParseValidationPolicy(DerSequence a_validationPolicySequence)
        {
            try
            {
                int seqIndex = 0;
                int seqSize = a_validationPolicySequence.Size;

                DerSequence validationPolRef = (DerSequence)a_validationPolicySequence.GetObjectAt(seqIndex);
                DerObjectIdentifier validationPolRefOid = (DerObjectIdentifier)validationPolRef.GetObjectAt(seqIndex);
                m_strValidationPolicyRef = validationPolRefOid.Id;
                seqIndex++;

                String val = null;
                // Only the basic and name validation OIDs are recorded. Another OID leaves both
                // fields null but still consumes the element.
                if (seqIndex < seqSize && a_validationPolicySequence.GetObjectAt(seqIndex) != null && a_validationPolicySequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject validationAlg = (DerTaggedObject)a_validationPolicySequence.GetObjectAt(seqIndex);
                    if (validationAlg.TagNo == 0)
                    {
                        DerSequence vAlgSeq = (DerSequence)Asn1Sequence.GetInstance(validationAlg, false);
                        DerObjectIdentifier valAlgIdentifier = (DerObjectIdentifier)vAlgSeq.GetObjectAt(0);
                        val = valAlgIdentifier.Id;
                        if (val != null && Constants.id_svp_nameValAlg.Equals(val))
                        {
                            m_strNameValidationAlgorithmOid = val;

                            DerSequence valAlgParameters = (DerSequence)vAlgSeq.GetObjectAt(1);
                            DerObjectIdentifier valAlg = (DerObjectIdentifier)valAlgParameters.GetObjectAt(0);

                            if (valAlgParameters.Count > 1 && valAlgParameters.GetObjectAt(1) != null)
                            {
                                m_listGeneralNames = new List<string>();
                                DerSequence generalNames = (DerSequence)valAlgParameters.GetObjectAt(1);
                                for (int i = 0; i < generalNames.Size; i++)
                                {
                                    GeneralName generalName = GeneralName.GetInstance(generalNames.GetObjectAt(i));
                                    // The directory name's SEQUENCE is pulled out and rebuilt into
                                    // an X509Name, so that GetPrintableName can list its
                                    // attributes as "CN=...,O=...".
                                    DerSequence nameWrapper = new DerSequence(generalName.Name.ToAsn1Object());
                                    DerSequence directoryNameSeq = (DerSequence)nameWrapper.GetObjectAt(0);
                                    X509Name tempName = X509Name.GetInstance(Asn1Sequence.GetInstance(directoryNameSeq));
                                    m_listGeneralNames.Add(GetPrintableName(tempName));
                                }
                            }
                            else
                            {
                                throw new Exception("Required element 'NameValidationAlgParms' does not contain 'GeneralNames'");
                            }
                        }
                        else if (val != null && Constants.id_svp_basicValAlg.Equals(val))
                        {
                            m_strBasicValidationAlgorithmOid = val;
                        }
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && a_validationPolicySequence.GetObjectAt(seqIndex) != null && a_validationPolicySequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    m_listUserPolicySet = new List<string>();
                    DerTaggedObject userPolicySet = (DerTaggedObject)a_validationPolicySequence.GetObjectAt(seqIndex);
                    if (userPolicySet.TagNo == 1)
                    {
                        DerSequence userPolicies = (DerSequence)Asn1Sequence.GetInstance(userPolicySet, false);
                        for (int i = 0; i < userPolicies.Count; i++)
                        {
                            DerObjectIdentifier userPolicyIdentifier = (DerObjectIdentifier)userPolicies.GetObjectAt(i);
                            m_listUserPolicySet.Add(userPolicyIdentifier.Id);
                        }
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && a_validationPolicySequence.GetObjectAt(seqIndex) != null && a_validationPolicySequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject inhibitPolicyMappingSequence = (DerTaggedObject)a_validationPolicySequence.GetObjectAt(seqIndex);
                    if (inhibitPolicyMappingSequence.TagNo == 2)
                    {
                        DerBoolean ipm = DerBoolean.GetInstance(inhibitPolicyMappingSequence, false);
                        SetInhibitPolicyMapping(ipm.IsTrue);
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && a_validationPolicySequence.GetObjectAt(seqIndex) != null && a_validationPolicySequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject requireExpPolicySequence = (DerTaggedObject)a_validationPolicySequence.GetObjectAt(seqIndex);
                    if (requireExpPolicySequence.TagNo == 3)
                    {
                        DerBoolean rep = DerBoolean.GetInstance(requireExpPolicySequence, false);
                        SetRequireExplicitPolicy(rep.IsTrue);
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && a_validationPolicySequence.GetObjectAt(seqIndex) != null && a_validationPolicySequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject inhibitAnyPolicySequence = (DerTaggedObject)a_validationPolicySequence.GetObjectAt(seqIndex);
                    if (inhibitAnyPolicySequence.TagNo == 4)
                    {
                        DerBoolean iap = DerBoolean.GetInstance(inhibitAnyPolicySequence, false);
                        SetInhibitAnyPolicy(iap.IsTrue);
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && a_validationPolicySequence.GetObjectAt(seqIndex) != null && a_validationPolicySequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject trustAnchorSeq = (DerTaggedObject)a_validationPolicySequence.GetObjectAt(seqIndex);
                    if (trustAnchorSeq.TagNo == 5)
                    {
                        DerSequence pkcSeq = (DerSequence)Asn1Sequence.GetInstance(trustAnchorSeq, false);
                        parseTrustAnchors(pkcSeq);
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && a_validationPolicySequence.GetObjectAt(seqIndex) != null && a_validationPolicySequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject kuSeq = (DerTaggedObject)a_validationPolicySequence.GetObjectAt(seqIndex);
                    m_listKeyUsages = new List<string>();
                    if (kuSeq.TagNo == 6)
                    {
                        DerSequence keyUsageArr = (DerSequence)Asn1Sequence.GetInstance(kuSeq, false);

                        for (int i = 0; i < keyUsageArr.Count; i++)
                        {
                            DerBitString keyUsageBitArr = (DerBitString)keyUsageArr.GetObjectAt(i);
                            // IntValue gives back the int the KeyUsage was built from. So the
                            // binary string uses the same bit values as the KeyUsage constants,
                            // from DigitalSignature at 128 down to EncipherOnly at 1, with
                            // DecipherOnly at 32768.
                            long normInt = keyUsageBitArr.IntValue;
                            string binaryval = Convert.ToString(normInt, 2);
                            string kuOIDs = parseKuOIDs(binaryval);
                            m_listKeyUsages.Add(kuOIDs);
                        }

                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && a_validationPolicySequence.GetObjectAt(seqIndex) != null && a_validationPolicySequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject ekuSeq = (DerTaggedObject)a_validationPolicySequence.GetObjectAt(seqIndex);
                    m_listExtendedKeyUsages = new List<string>();
                    if (ekuSeq.TagNo == 7)
                    {
                        DerSequence extKeyUsageArr = (DerSequence)Asn1Sequence.GetInstance(ekuSeq, false);

                        for (int i = 0; i < extKeyUsageArr.Size; i++)
                        {
                            DerObjectIdentifier extKeyUsageOID = (DerObjectIdentifier)extKeyUsageArr.GetObjectAt(i);
                            m_listExtendedKeyUsages.Add(extKeyUsageOID.Id);
                        }
                        seqIndex++;
                    }
                }

                if (seqIndex < seqSize && a_validationPolicySequence.GetObjectAt(seqIndex) != null && a_validationPolicySequence[seqIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                {
                    DerTaggedObject skuSeq = (DerTaggedObject)a_validationPolicySequence.GetObjectAt(seqIndex);
                    m_listSpecifiedKeyUsages = new List<string>();
                    if (skuSeq.TagNo == 8)
                    {
                        DerSequence skuArr = (DerSequence)Asn1Sequence.GetInstance(skuSeq, false);

                        for (int i = 0; i < skuArr.Size; i++)
                        {
                            DerObjectIdentifier speKeyUsageOID = (DerObjectIdentifier)skuArr.GetObjectAt(i);
                            m_listSpecifiedKeyUsages.Add(speKeyUsageOID.Id);
                            seqIndex++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Method that parses key usage OIDs.
        /// </summary>
        /// <param name="a_strKuBinay">OIDs with Or-ring.</param>
        /// <returns>returns parsed OIDs.</returns>
        private string parseKuOIDs(string a_strKuBinay)
        {
            // Turns the binary digits of a key-usage bit string back into the comma-separated bit
            // indices that AddKeyUsage takes. The digits are left-padded to eight, so digit n from
            // the left is bit n of the first byte. For example, KeyEncipherment is 32, which
            // prints as "100000", pads to "00100000" and yields "2". The value 160
            // (DigitalSignature | KeyEncipherment) gives "10100000" and "0,2". A value of 0 pads
            // to "00000000" and yields an empty string.
            string kuOIDs = "";
            int bitCount = a_strKuBinay.Length;
            if (a_strKuBinay.Length < 8)
            {
                System.Text.StringBuilder paddedBits = new System.Text.StringBuilder(a_strKuBinay);
                if (paddedBits.Length == 7)
                {
                    paddedBits.Insert(0, "0");
                    bitCount = 8;
                }
                else if (paddedBits.Length == 6)
                {
                    paddedBits.Insert(0, "00");
                    bitCount = 8;
                }
                else if (paddedBits.Length == 5)
                {
                    paddedBits.Insert(0, "000");
                    bitCount = 8;
                }
                else if (paddedBits.Length == 4)
                {
                    paddedBits.Insert(0, "0000");
                    bitCount = 8;
                }
                else if (paddedBits.Length == 3)
                {
                    paddedBits.Insert(0, "00000");
                    bitCount = 8;
                }
                else if (paddedBits.Length == 2)
                {
                    paddedBits.Insert(0, "000000");
                    bitCount = 8;
                }
                else if (paddedBits.Length == 1)
                {
                    paddedBits.Insert(0, "0000000");
                    bitCount = 8;
                }

                a_strKuBinay = paddedBits.ToString();
            }

            // Sixteen digits arise when DecipherOnly (32768) is set. Index 8 is emitted first and
            // only the low eight digits are scanned. So 32896 (DecipherOnly | DigitalSignature)
            // gives "8,0", with 8 ahead of 0.
            if (a_strKuBinay.Length == 16)
            {
                bitCount = a_strKuBinay.Length / 2;
                kuOIDs = kuOIDs + "8,";
                a_strKuBinay = a_strKuBinay.Substring(8);
            }

            for (int count = 0; count < bitCount; count++)
            {
                char currentBinaryChar = a_strKuBinay.ToCharArray()[count];

                if (count == 0 && currentBinaryChar == '1')
                {
                    kuOIDs = kuOIDs + "0,";
                }
                else if (count == 1 && currentBinaryChar == '1')
                {
                    kuOIDs = kuOIDs + "1,";
                }
                else if (count == 2 && currentBinaryChar == '1')
                {
                    kuOIDs = kuOIDs + "2,";
                }
                else if (count == 3 && currentBinaryChar == '1')
                {
                    kuOIDs = kuOIDs + "3,";
                }
                else if (count == 4 && currentBinaryChar == '1')
                {
                    kuOIDs = kuOIDs + "4,";
                }
                else if (count == 5 && currentBinaryChar == '1')
                {
                    kuOIDs = kuOIDs + "5,";
                }
                else if (count == 6 && currentBinaryChar == '1')
                {
                    kuOIDs = kuOIDs + "6,";
                }
                else if (count == 7 && currentBinaryChar == '1')
                {
                    kuOIDs = kuOIDs + "7,";
                }
                else if (count == 8 && currentBinaryChar == '1')
                {
                    kuOIDs = kuOIDs + "8,";
                }
            }
            // Drops the trailing comma left by the loop, so the result matches the AddKeyUsage
            // input format.
            if (kuOIDs.EndsWith(","))
            {
                kuOIDs = kuOIDs.Substring(0, kuOIDs.Length - 1);
            }
            return kuOIDs;
        }

        /// <summary>
        /// Method to get printable name of X509 certificate.
        /// </summary>
        /// <param name="a_objX509Name">object of X509Name.</param>
        /// <returns>returns printable name.</returns>
        private string GetPrintableName(X509Name a_objX509Name)
        {
            // GetOidList and GetValueList are parallel lists, one entry per attribute, in encoded order.
            IList oids = a_objX509Name.GetOidList();
            IList values = a_objX509Name.GetValueList();
            string pName = "";
            for (int i = 0; i < oids.Count; i++)
            {
                DerObjectIdentifier oid = (DerObjectIdentifier)oids[i];
                string tempVal = (string)values[i];

                pName += getSymbolAgainstOID(oid.Id) + "=" + tempVal + ",";
            }
            string lastChar = pName.Substring(pName.Length - 1);
            if (",".Equals(lastChar))
            {
                pName = pName.Substring(0, pName.Length - 1);
            }

            return pName;
        }

        /// <summary>
        /// Method to get symbol of the OID.
        /// </summary>
        /// <param name="a_strOID">OID.</param>
        /// <returns>returns symbol.</returns>
        private string getSymbolAgainstOID(string a_strOID)
        {
            // Attribute types not listed here map to an empty symbol, which gives "=value" in the
            // printable name.
            string oid = "";
            if (X509Name.C.Id.Equals(a_strOID))
            {
                oid = "C";
            }
            else if (X509Name.CN.Id.Equals(a_strOID))
            {
                oid = "CN";
            }
            else if (X509Name.E.Id.Equals(a_strOID))
            {
                oid = "E";
            }
            else if (X509Name.EmailAddress.Id.Equals(a_strOID))
            {
                oid = "EmailAddress";
            }
            else if (X509Name.L.Id.Equals(a_strOID))
            {
                oid = "L";
            }
            else if (X509Name.O.Id.Equals(a_strOID))
            {
                oid = "O";
            }
            else if (X509Name.OU.Id.Equals(a_strOID))
            {
                oid = "OU";
            }
            else if (X509Name.ST.Id.Equals(a_strOID))
            {
                oid = "ST";
            }
            else if (X509Name.Surname.Id.Equals(a_strOID))
            {
                oid = "SURNAME ";
            }
            else if (X509Name.T.Id.Equals(a_strOID))
            {
                oid = "T";
            }
            return oid;
        }

        /// <summary>
        /// Method to parse trust anchors.
        /// </summary>
        /// <param name="obj_pkcRefsSequence">sequence object of trusted anchors.</param>
        private void parseTrustAnchors(DerSequence obj_pkcRefsSequence)
        {
            // Replaces any previous list with the anchors from this sequence.
            m_listTrustAnchors = new List<System.Security.Cryptography.X509Certificates.X509Certificate>();

            for (int a = 0; a < obj_pkcRefsSequence.Size; a++)
            {
                DerTaggedObject taggedPKCRef = (DerTaggedObject)obj_pkcRefsSequence.GetObjectAt(a);

                DerSequence pkcRef = (DerSequence)Asn1Sequence.GetInstance(taggedPKCRef, false);

                System.Security.Cryptography.X509Certificates.X509Certificate targetCert = new System.Security.Cryptography.X509Certificates.X509Certificate(pkcRef.GetEncoded());

                m_listTrustAnchors.Add(targetCert);
            }
        }
    }
}
