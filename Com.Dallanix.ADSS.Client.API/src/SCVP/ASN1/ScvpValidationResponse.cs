/*
 * Models an SCVP validation response that can either be built from fields and encoded to DER, or
 * decoded from DER into the same fields. The first constructor, the setters and the Add methods
 * fill the state, and GetEncoded turns it into one SEQUENCE by calling the Create helpers, which
 * read those same fields. Encoding throws unless a server configuration id, a produced-at time and
 * a status code other than -1 are set. The byte constructor passes its input to ParseResponse,
 * which walks the top-level elements with a running index and hands the nested validation policy,
 * name lists and trust anchors to the Parse helpers. Two static methods, which use no instance
 * state, check the CMS signature over a response and the key usages of its signing certificate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509.Store;

namespace Com.Dallanix.ADSS.Client.API.SCVP.ASN1
{
    public class ScvpValidationResponse
    {
        /// <summary>
        /// Starts at 1 and is replaced only by ParseResponse from the encoded version element;
        /// GetEncoded writes the integer 1 and does not read this field.
        /// </summary>
        private int m_iVersion = 1;
        /// <summary>
        /// -1 marks "not set": GetEncoded throws "Server configuration id missing" while it still
        /// holds -1, and ParseResponse overwrites it from the second element of the sequence.
        /// </summary>
        private int m_iServerConfigurationID = -1;
        /// <summary>
        /// Holds the ENUMERATED responseStatus value; CreateResponseStatus treats -1 as absent,
        /// which in turn makes GetEncoded throw.
        /// </summary>
        private int m_iStatusCode;
        /// <summary>
        /// 1 January 1900 acts as the "not set" marker: GetEncoded compares against that exact
        /// value and throws when they are equal, so a caller must supply any other time. Parsed
        /// times are stored in local time.
        /// </summary>
        private DateTime m_dtProducedAt = new DateTime(1900, 1, 1);
        /// <summary>
        /// Becomes the optional responseStatusInfo UTF8String; any non-null value, even an empty
        /// string, is encoded.
        /// </summary>
        private string m_strErrorMessage;
        /// <summary>
        /// Dotted OID of the validation policy; when null or empty, CreateValidationPolicy returns
        /// null and the whole [0] policy element, with its algorithm, flags, usages and trust
        /// anchors, is left out of the encoding.
        /// </summary>
        private string m_strResponseValidationPolicy;
        /// <summary>
        /// When set, CreateRequestReference encodes it as the [0] request hash and ignores
        /// m_byteFullRequest, so setting both yields only the hash.
        /// </summary>
        private byte[] m_byteRequestHash;
        /// <summary>
        /// DER of the full request sequence; encoding reparses it with CreateFullRequest, so it
        /// must begin with one definite-length SEQUENCE.
        /// </summary>
        private byte[] m_byteFullRequest;
        /// <summary>
        /// Maps a GeneralName tag number written as a decimal string to the name text, e.g. "4" to
        /// a DN string. Hashtable keys are unique, so Add throws on a second name of the same type,
        /// and encoding order follows Hashtable enumeration, not insertion order.
        /// </summary>
        private Hashtable m_htRequestorRef;
        /// <summary>
        /// Same key and value format as m_htRequestorRef, encoded under tag [3] instead of [2].
        /// </summary>
        private Hashtable m_htRequestorNames;
        /// <summary>
        /// Encoded as an implicit [5] OCTET STRING whenever non-null, including a zero-length
        /// array.
        /// </summary>
        private byte[] m_byteResNonce;
        /// <summary>
        /// Stays null until SetReplyObjects is called or a [4] element is parsed; GetEncoded omits
        /// [4] only when this is null, so an empty list produces an empty [4] sequence.
        /// </summary>
        private List<CertReply> m_listReplyObjects;
        /// <summary>
        /// Raw input of the byte constructor, kept as given and not read again after parsing.
        /// </summary>
        private byte[] m_byteScvpResponse;
        //
        // Signature Validation Policy
        //
        private string m_strBasicValidationAlgorithmOid;
        /// <summary>
        /// Only null versus non-null matters for encoding: validationAlgorithmSeq picks the name
        /// validation algorithm when this is non-null and m_strBasicValidationAlgorithmOid is null,
        /// and writes the OID from Constants rather than this text.
        /// </summary>
        private string m_strNameValidationAlgorithmOid;
        /// <summary>
        /// Distinguished names as text, encoded as directoryName GeneralNames in the name
        /// validation parameters and filled back from them by ParseValidationPolicy through
        /// GetPrintableName.
        /// </summary>
        private List<string> m_listGeneralNames;

        /// <summary>
        /// Dotted certificate policy OIDs, encoded under [1] in list order when the list is not
        /// empty.
        /// </summary>
        private List<string> m_listUserPolicySet;
        /// <summary>
        /// These three flags are always encoded as explicit TRUE or FALSE booleans under [2], [3]
        /// and [4]; when parsing, an absent element leaves the flag at false.
        /// </summary>
        private bool m_boolInhibitPolicyMapping;
        private bool m_boolRequireExplicitPolicy;
        private bool m_boolInhibitAnyPolicy;

        /// <summary>
        /// Each entry is one KeyUsage given as comma-separated bit indices 0 to 8, e.g. "0,2";
        /// every entry becomes its own BIT STRING inside [6].
        /// </summary>
        private List<string> m_listKeyUsages;
        /// <summary>
        /// Dotted key purpose OIDs for [7]; the next list holds the same form for [8].
        /// </summary>
        private List<string> m_listExtendedKeyUsages;
        private List<string> m_listSpecifiedKeyUsages;

        /// <summary>
        /// Encoded as an implicit [8] UTF8String only when non-empty.
        /// </summary>
        private string m_strRequestorText;

        /// <summary>
        /// .NET certificates whose raw DER is written as implicit [0] choices inside [5] of the
        /// validation policy.
        /// </summary>
        private List<X509Certificate> m_listTrustAnchors;

        // hash algorithm required to calculate the request hash
        private string m_strHashAlgorithm;

        /// <summary>
        /// Prepares a response for encoding: stores the three values GetEncoded requires and
        /// creates empty collections so the Add methods work; reply objects, nonce, request
        /// reference and the policy strings stay null until set.
        /// </summary>
        public ScvpValidationResponse(int a_iServerConfigurationID, DateTime a_dtProducedAt, int a_iStatusCode)
        {
            m_iServerConfigurationID = a_iServerConfigurationID;
            m_dtProducedAt = a_dtProducedAt;
            m_iStatusCode = a_iStatusCode;

            m_htRequestorRef = new Hashtable();
            m_htRequestorNames = new Hashtable();
            m_listGeneralNames = new List<string>();

            m_listUserPolicySet = new List<string>();

            m_listKeyUsages = new List<string>();
            m_listExtendedKeyUsages = new List<string>();
            m_listSpecifiedKeyUsages = new List<string>();

            m_listTrustAnchors = new List<X509Certificate>();
        }

        public string GetHashAlgorithm()
        {
            return m_strHashAlgorithm;
        }

        /// <summary>
        /// Expects a dotted OID; null or empty makes CreateHashValue fall back to its default. It
        /// is read only when a request hash is encoded, and parsing never sets it.
        /// </summary>
        public void SetHashAlgorithm(string a_strHashAlgorithm)
        {
            m_strHashAlgorithm = a_strHashAlgorithm;
        }

        /// <summary>
        /// Adds one dotted OID, encoded inside [8] of the validation policy in insertion order.
        /// </summary>
        public void AddSpecifiedKeyUsage(string a_strSKU)
        {
            m_listSpecifiedKeyUsages.Add(a_strSKU);
        }

        /// <summary>
        /// Returns the internal list itself, so changes made through it affect later encoding;
        /// after the byte constructor it is null unless the parser created it.
        /// </summary>
        public List<string> GetSpecifiedKeyUsages()
        {
            return m_listSpecifiedKeyUsages;
        }

        /// <summary>
        /// Adds one dotted OID for [7]; text that is not an OID throws only later, when GetEncoded
        /// builds the identifier.
        /// </summary>
        public void AddExtendedKeyUsage(string a_strEKU)
        {
            m_listExtendedKeyUsages.Add(a_strEKU);
        }

        /// <summary>
        /// Returns the live list; null after the byte constructor when the policy held no tagged
        /// element at that position.
        /// </summary>
        public List<string> GetExtendedKeyUsages()
        {
            return m_listExtendedKeyUsages;
        }

        /// <summary>
        /// Expects comma-separated bit indices, e.g. "0,1"; getKuIntValueWithORing parses them
        /// during encoding, so a non-numeric entry throws only when GetEncoded runs.
        /// </summary>
        public void AddKeyUsage(string a_strKeyUsage)
        {
            m_listKeyUsages.Add(a_strKeyUsage);
        }

        /// <summary>
        /// Parsed entries come back in the same comma-separated index form that AddKeyUsage takes,
        /// so they can be encoded again.
        /// </summary>
        public List<string> GetKeyUsages()
        {
            return m_listKeyUsages;
        }

        /// <summary>
        /// The certificate's raw DER is reparsed in cert() at encoding time; trust anchors are
        /// written only when a validation policy OID is set.
        /// </summary>
        public void AddTrustAnchor(X509Certificate a_objTrustAnchorCert)
        {
            m_listTrustAnchors.Add(a_objTrustAnchorCert);
        }

        /// <summary>
        /// After the byte constructor this is null unless the policy carried a [5] trust anchors
        /// element.
        /// </summary>
        public List<X509Certificate> GetTrustAnchors()
        {
            return m_listTrustAnchors;
        }

        public void SetInhibitPolicyMapping(bool a_boolInhibitPolicyMapping)
        {
            m_boolInhibitPolicyMapping = a_boolInhibitPolicyMapping;
        }

        public bool IsInhibitPolicyMapping()
        {
            return m_boolInhibitPolicyMapping;
        }

        public void SetRequireExplicitPolicy(bool a_boolRequireExplicitPolicy)
        {
            m_boolRequireExplicitPolicy = a_boolRequireExplicitPolicy;
        }

        public bool IsRequireExplicitPolicy()
        {
            return m_boolRequireExplicitPolicy;
        }

        public void SetInhibitAnyPolicy(bool a_boolInhibitAnyPolicy)
        {
            m_boolInhibitAnyPolicy = a_boolInhibitAnyPolicy;
        }

        public bool IsInhibitAnyPolicy()
        {
            return m_boolInhibitAnyPolicy;
        }

        /// <summary>
        /// Entries must be dotted OIDs; DerObjectIdentifier rejects other text when the policy set
        /// is encoded.
        /// </summary>
        public void AddUserPolicySet(string a_strUserPolicySet)
        {
            m_listUserPolicySet.Add(a_strUserPolicySet);
        }

        public List<string> GetUserPolicySet()
        {
            return m_listUserPolicySet;
        }

        /// <summary>
        /// Expects DN text, e.g. "CN=Test,C=GB"; it is turned into a directoryName only when the
        /// name validation algorithm is selected.
        /// </summary>
        public void AddValidationName(string a_strValidationName)
        {
            m_listGeneralNames.Add(a_strValidationName);
        }

        public List<string> GetValidationNames()
        {
            return m_listGeneralNames;
        }
        public string GetBasicValidationAlgorithmOID()
        {
            return m_strBasicValidationAlgorithmOid;
        }

        /// <summary>
        /// Any non-null value makes validationAlgorithmSeq choose basic validation, whatever the
        /// name OID holds.
        /// </summary>
        public void SetBasicValidationAlgorithmOID(string a_strBasicValidationAlgorithmOid)
        {
            m_strBasicValidationAlgorithmOid = a_strBasicValidationAlgorithmOid;
        }

        public string GetNameValidationAlgorithmOID()
        {
            return m_strNameValidationAlgorithmOid;
        }

        /// <summary>
        /// The parameter has the same name as the field, so the assignment needs this. to reach the
        /// field.
        /// </summary>
        public void SetNameValidationAlgorithmOID(string m_strNameValidationAlgorithmOid)
        {
            this.m_strNameValidationAlgorithmOid = m_strNameValidationAlgorithmOid;
        }

        public string GetRequestorText()
        {
            return m_strRequestorText;
        }

        /// <summary>
        /// A null or empty text leaves [8] out of the encoding.
        /// </summary>
        public void SetRequestorText(string a_strRequestorText)
        {
            m_strRequestorText = a_strRequestorText;
        }

        /// <summary>
        ///	Parses the supplied ScvpValidationResponse encoded bytes.
        /// </summary>
        public ScvpValidationResponse(byte[] a_byteScvpResponse)
        {
            m_byteScvpResponse = a_byteScvpResponse;
            // Any malformed or unexpected mandatory element makes ParseResponse throw out of the
            // constructor. The collections the other constructor creates are created here only
            // when the matching element is found, so their getters can return null.
            ParseResponse(m_byteScvpResponse);
        }

        /// <summary>
        /// Returns the version of the validation response.
        /// </summary>
        public int GetVersion()
        {
            // Returns 1 unless a parsed response carried a different version.
            return m_iVersion;
        }

        /// <summary>
        /// Returns the id of the server configuration that was used to process the request and
        /// generate the associated response
        /// </summary>
        public int GetServerConfigurationID()
        {
            return m_iServerConfigurationID;
        }

        /// <summary>
        /// Returns the date and time at which the validation response was generated on the ADSS Server.
        /// </summary>
        public DateTime GetProducedAt()
        {
            // For a parsed response this is the producedAt time converted to local time; for a
            // built one it is the value the constructor received.
            return m_dtProducedAt;
        }

        /// <summary>
        /// Returns the status code of the validation response.
        /// </summary>
        public int GetStatusCode()
        {
            // -1 here means "absent" to CreateResponseStatus, which blocks encoding.
            return m_iStatusCode;
        }

        /// <summary>
        /// Set the message if the status code of response is error code.
        /// </summary>
        public void SetErrorMessage(string a_strErrorMessage)
        {
            // Encoded only together with a status code other than -1.
            m_strErrorMessage = a_strErrorMessage;
        }

        /// <summary>
        /// Returns the error message if the status code of validation response is an error code.
        /// </summary>
        public string GetErrorMessage()
        {
            // Null when a parsed status carried no responseStatusInfo text.
            return m_strErrorMessage;
        }

        /// <summary>
        /// set the response validation policy OID for which the response was generated.
        /// </summary>
        public void SetResponseValidationPolicy(string a_strResponseValidationPolicy)
        {
            // Must be a dotted OID for encoding; null or empty drops the whole policy element.
            m_strResponseValidationPolicy = a_strResponseValidationPolicy;
        }

        /// <summary>
        /// Returns the response validation policy OID for which the response was generated.
        /// </summary>
        public string GetResponseValidationPolicy()
        {
            // Filled from the policyRefID of a parsed [0] policy; null when the response carried
            // none.
            return m_strResponseValidationPolicy;
        }

        /// <summary>
        /// Set the hash of the request if the response was generated against the full request.
        /// </summary>
        public void SetRequestHash(byte[] a_byteRequestHash)
        {
            // Takes precedence over a full request when both are set.
            this.m_byteRequestHash = a_byteRequestHash;
        }

        /// <summary>
        ///	Returns the hash of the request if the response was genereated
        ///	against the full request.
        /// </summary>
        public byte[] GetRequestHash()
        {
            // After parsing, null unless the request reference used the hash alternative.
            return m_byteRequestHash;
        }

        /// <summary>
        /// Set the byte[] of the full request if the response was generated
        /// against the full request.
        /// </summary>
        public void SetFullRequest(byte[] a_byteFullRequest)
        {
            // Must hold the DER of the request SEQUENCE, since CreateFullRequest reparses it when
            // encoding.
            this.m_byteFullRequest = a_byteFullRequest;
        }

        /// <summary>
        ///	Returns the full request if the response was genereated
        ///	against the full request.
        /// </summary>
        public byte[] GetFullRequest()
        {
            // After parsing, holds the re-encoded DER of the inner request sequence, or null when
            // the hash alternative was used.
            return m_byteFullRequest;
        }

        /// <summary>
        /// Add Requestor Reference - GeneralName key and GeneralName Value pairs.
        /// @param a_strRefId
        /// @param a_strRefValue
        /// </summary>
        public void AddRequestorRef(string a_strRefId, string a_strRefValue)
        {
            // The key must be a decimal GeneralName tag number, e.g. "4"; a repeated key throws
            // ArgumentException from Hashtable.Add.
            m_htRequestorRef.Add(a_strRefId, a_strRefValue);
        }

        /// <summary>
        /// Returns the requestor reference if the response was generated against the full request.
        /// </summary>
        public Hashtable GetRequestorRef()
        {
            // After parsing this is null when no [2] element was present.
            return m_htRequestorRef; 
        }

        /// <summary>
        /// Add Requestor Name - GeneralName key and GeneralName Value pairs.
        /// @param a_strReqNameId
        /// @param a_strReqNameValue
        /// </summary>
        public void AddRequestorName(string a_strReqNameId, string a_strReqNameValue)
        {
            // Same key format as AddRequestorRef, and the same failure on a repeated key.
            m_htRequestorNames.Add(a_strReqNameId, a_strReqNameValue);
        }

        /// <summary>
        /// Returns the requestor name if the response was generated against the full request.
        /// </summary>
        public Hashtable GetRequestorNames()
        {
            // After parsing this is null when no [3] element was present.
            return m_htRequestorNames;
        }

        /// <summary>
        /// Set the responder nonce to avoid replay attack
        /// @param a_byteResNonce
        /// </summary>
        public void SetResNonce(byte[] a_byteResNonce)
        {
            // Stored as given and written under [5] by GetEncoded.
            this.m_byteResNonce = a_byteResNonce;
        }

        /// <summary>
        /// Returns the response nonce.
        /// </summary>
        public byte[] GetResNonce()
        {
            // Null when a parsed response had no [5] element.
            return m_byteResNonce;
        }

        /// <summary>
        /// Set Array obtaining the ReplyObjects
        /// @param a_listReplyObjects
        /// </summary>
        public void SetReplyObjects(List<CertReply> a_listReplyObjects)
        {
            // The list is stored by reference, so later changes to it show up in the encoding.
            m_listReplyObjects = a_listReplyObjects;
        }

        /// <summary>
        /// Returns the list of ReplyObjects that
        /// was generated against the path objects in the full request or path object reference need if full request is used.
        /// </summary>
        public List<CertReply> GetReplyObjects()
        {
            // Null until set or parsed from [4].
            return m_listReplyObjects;
        }

        /// <returns>SCVP Response as bytes encoded according to ASN1 DER Encoding rules</returns>
        public byte[] GetEncoded()
        {
            try
            {
                DerSequence mysequence = null;

                // Elements are added in the fixed order of ValidationResponse, because SEQUENCE
                // members are positional and ParseResponse reads them back in the same order.
                Asn1EncodableVector responseData = new Asn1EncodableVector();

                // Both Version and Server-Config-ID fields must be included and the value must be 1.  
                DerInteger version = null;
                version = new DerInteger(1);
                responseData.Add(version);

                DerInteger serverConfigurationId = null;
                // -1 means unset; a response built by the byte constructor carries the parsed
                // value instead.
                if(m_iServerConfigurationID != -1)
                {
                    serverConfigurationId = new DerInteger(1);
                    responseData.Add(serverConfigurationId);
                }
                else
                {
                    throw(new Exception("Server configuration id missing"));
                }
            

                DerGeneralizedTime dgt = null;
                // DateTime.Equals compares ticks only, so the 1900 marker is detected whatever its
                // Kind.
                if(!m_dtProducedAt.Equals(new DateTime(1900, 1,1)))
                {
                    // GeneralizedTime is written in UTC; ParseResponse converts back to local
                    // time, so a round trip keeps the same instant.
                    dgt = new DerGeneralizedTime(m_dtProducedAt.ToUniversalTime());
                    responseData.Add(dgt);
                }
                else
                {
                    throw(new Exception("ProducedAt missing"));
                }

                // Null exactly when m_iStatusCode is -1.
                DerSequence responseStatus = CreateResponseStatus();
                if(responseStatus != null)
                {
                    responseData.Add(responseStatus);
                }
                else
                {
                    throw(new Exception("Response Status missing"));
                }
                
                DerSequence responseValidationPolicy = CreateValidationPolicy();
                if(responseValidationPolicy != null)
                {
                    // false selects implicit tagging: context tag [0] replaces the SEQUENCE tag,
                    // which is why ParseResponse reads it back with Asn1Sequence.GetInstance(tag,
                    // false).
                    responseData.Add(new DerTaggedObject(false, 0, responseValidationPolicy));
                }
                // Carries either the request hash or the full request inside [1], or nothing when
                // neither is set.
                DerSequence requestReference = CreateRequestReference();
                if(requestReference != null)
                {
                    responseData.Add(new DerTaggedObject(false, 1, requestReference));
                }
                if(m_htRequestorRef != null && m_htRequestorRef.Count > 0)
                {
                    DerSequence requestorReference = null;
                    Asn1EncodableVector requestorReferenceVector = new Asn1EncodableVector();
                

                    // Each key is parsed as a tag number by CreateGeneralName, so a non-numeric
                    // key throws FormatException here and aborts encoding.
                    IEnumerator sKeys = m_htRequestorRef.Keys.GetEnumerator();
                    while (sKeys.MoveNext()) 
                    {
                        String sKey = ((string)sKeys.Current); 
                        string sValue =  (String) m_htRequestorRef[sKey];

                        requestorReferenceVector.Add(CreateGeneralName(sKey, sValue));						
                    }
                    requestorReference = new DerSequence(requestorReferenceVector);
                    responseData.Add(new DerTaggedObject(false, 2, requestorReference));
                }
                if(m_htRequestorNames != null && m_htRequestorNames.Count > 0)
                {
                    DerSequence requestorNames = null;
                    Asn1EncodableVector requestorNameVector = new Asn1EncodableVector();
                    
                    // Same conversion as for requestor references, placed under [3].
                    IEnumerator sKeys = m_htRequestorNames.Keys.GetEnumerator();
                    while (sKeys.MoveNext()) 
                    {
                        String sKey = (string)sKeys.Current; 
                        string sValue = (string) m_htRequestorNames[sKey];

                        requestorNameVector.Add(CreateGeneralName(sKey, sValue));						
                    }
                    requestorNames = new DerSequence(requestorNameVector);
                    responseData.Add(new DerTaggedObject(false, 3, requestorNames));
                }
                // An empty list still yields an empty [4] sequence; only null omits it.
                if(m_listReplyObjects != null)
                {
                    DerSequence replyObjectsSequence = null;
                    Asn1EncodableVector replyOjectsVector = new Asn1EncodableVector();

                    IEnumerator<CertReply> objects = m_listReplyObjects.GetEnumerator();
                    while (objects.MoveNext())
                    {
                        CertReply vResult = objects.Current;
                        replyOjectsVector.Add(vResult.ToAsn1Object());
                    }
                    replyObjectsSequence = new DerSequence(replyOjectsVector);
                    responseData.Add(new DerTaggedObject(false, 4, replyObjectsSequence));
                }
                if(m_byteResNonce != null)
                {
                    DerOctetString nonceOctateString;
                    nonceOctateString = new DerOctetString(m_byteResNonce);
                    responseData.Add(new DerTaggedObject(false, 5, nonceOctateString));
                }
                
                // Tags [6] and [7] are not written; the requestor text goes straight to [8].
                if(m_strRequestorText != null && m_strRequestorText.Length > 0)
                {
                    DerUtf8String r = new DerUtf8String(m_strRequestorText);
                    responseData.Add(new DerTaggedObject(false, 8, r));
                }

                mysequence = new DerSequence(responseData);

                // DerOutputStream writes the DER of the single outer sequence into the memory
                // stream, whose bytes become the result.
                MemoryStream memory = new MemoryStream();
                DerOutputStream dout = new DerOutputStream(memory);
                dout.WriteObject(mysequence);
            
                byte[] vEnc = memory.ToArray();
                dout.Close();
                memory.Close();

                return vEnc;
            }
            catch(Exception ex)
            {
                throw(ex);
            }
        }

        /// <summary>
        /// Parse the ValidationResponse bytes.
        /// ValidationResponse ::= SEQUENCE {
        /// version               INTEGER DEFAULT 1,
        /// serverConfigurationID INTEGER,
        /// producedAt            GeneralizedTime,
        /// responseStatus        ResponseStatus,
        /// responseValidationPolicy [0] IMPLICIT ValidationPolicy OPTIONAL,
        ///	requestRef		[1] IMPLICIT RequestReference OPTIONAL,
        ///	requestorRef		[2] IMPLICIT GeneralNames OPTIONAL, 
        ///	requestorName		[3] IMPLICIT GeneralNames OPTIONAL,
        ///	replyObjects		[4] IMPLICIT SEQUENCE OF ReplyObject OPTIONAL, 
        ///	resNonce		[5] IMPLICIT OCTET STRING OPTIONAL,
        /// respCerts                  [6] EXPLICIT SEQUENCE OF CMSSignedData OPTIONAL,
        ///	requestorText		[8] IMPLICIT UTF8String OPTIONAL }
        /// 
        /// </summary>
        private void ParseResponse(byte[] a_byteScvpResponse)
        {
            try
            {
                int iCount = 0;
                int iLength;

                // Only the first ASN.1 object is read; any bytes after it are not examined.
                Asn1InputStream input = new Asn1InputStream(a_byteScvpResponse);

                // The cast throws InvalidCastException when the input is not a SEQUENCE, and the
                // constructor passes that on.
                Asn1Sequence seqValidationResponse = (Asn1Sequence) input.ReadObject();
                iLength = seqValidationResponse.Count;

                // Mandatory elements are read by position with casts: version at 0,
                // serverConfigurationID at 1, producedAt at 2, responseStatus at 3; a missing or
                // differently typed element throws.
                DerInteger version = (DerInteger) seqValidationResponse[iCount++];	// version
                m_iVersion = version.Value.IntValue;

                DerInteger serverConfigurationId = (DerInteger) seqValidationResponse[iCount++];
                // serverConfigurationID
                m_iServerConfigurationID = serverConfigurationId.Value.IntValue;

                DerGeneralizedTime producedAt = (DerGeneralizedTime) seqValidationResponse[iCount++];
                // producedAt GeneralizedTime,

                m_dtProducedAt = producedAt.ToDateTime().ToLocalTime();

                DerSequence responseStatus = (DerSequence) seqValidationResponse[iCount++]; // responseStatus
                DerEnumerated iStatusCode = (DerEnumerated) responseStatus[0];
                // ResponseStatusCode ::= ENUMERATED
                m_iStatusCode = iStatusCode.Value.IntValue;

                // The second element, when present, is the responseStatusInfo text, stored as the
                // error message.
                if (responseStatus.Count > 1)
                {
                    // UTF8String
                    DerUtf8String outOfScopeComment = (DerUtf8String) responseStatus[1];

                    m_strErrorMessage = outOfScopeComment.ToString();
                }

                // responseValidationPolicy [0] IMPLICIT ValidationPolicy OPTIONAL,
                if(iCount < iLength)
                {
                    // The test is on the exact runtime type name, so other tagged-object classes
                    // do not match.
                    if(seqValidationResponse[iCount].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                    {
                        DerTaggedObject seqValidationPolicyTag = (DerTaggedObject) seqValidationResponse[iCount];

                        if(seqValidationPolicyTag.TagNo == 0)
                        {
                            // Implicit tagging: GetInstance(tag, false) reads the tagged content
                            // as the SEQUENCE whose tag it replaced.
                            DerSequence seqValidationPolicy = (DerSequence) Asn1Sequence.GetInstance(seqValidationPolicyTag, false);
                            ParseValidationPolicy(seqValidationPolicy);
                            iCount++;
                        }
                    }
                }
			

                //	requestRef [1] IMPLICIT RequestReference OPTIONAL,
                if(iCount < iLength)
                {
                    if(seqValidationResponse[iCount].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                    {
                        DerTaggedObject seqRequestReferenceTag = (DerTaggedObject) seqValidationResponse[iCount];

                        if(seqRequestReferenceTag.TagNo == 1)
                        {
                            DerSequence requestRef = (DerSequence) Asn1Sequence.GetInstance(seqRequestReferenceTag, false);
                            // RequestReference is a CHOICE, decided from its first element: tag
                            // [1] means the full request, and any other tag is treated as the
                            // request hash.
                            if(requestRef != null && ((Asn1Sequence) requestRef)[0].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                            {
                                DerTaggedObject dotTag = (DerTaggedObject) ((Asn1Sequence) requestRef).GetObjectAt(0);
                                if(dotTag.TagNo == 1)
                                {
                                    DerSequence fullRequest = (DerSequence) Asn1Sequence.GetInstance(dotTag, false);										
                                    // The full request is kept as the DER of the inner sequence,
                                    // the same form SetFullRequest expects and CreateFullRequest
                                    // reparses.
                                    m_byteFullRequest = fullRequest.GetEncoded();
                                }
                                else
                                {
                                    DerSequence seqHashAlgAndValue = (DerSequence) Asn1Sequence.GetInstance(dotTag, false);
                                    // The hash value is the second element of RequestHash; the
                                    // algorithm identifier at index 0 is not read, so
                                    // m_strHashAlgorithm stays unset after parsing.
                                    DerOctetString dosRequestHash = (DerOctetString) ((Asn1Sequence) seqHashAlgAndValue).GetObjectAt(1);
                                    m_byteRequestHash = dosRequestHash.GetOctets();
                                }
                            }
						
                            iCount++;
                        }
                    }
                }
			
                //	requestorRef [2] IMPLICIT GeneralNames OPTIONAL, 
                if(iCount < iLength)
                {
                    if(seqValidationResponse[iCount].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                    {
                        DerTaggedObject gnsTag = (DerTaggedObject) seqValidationResponse[iCount];
                        if(gnsTag.TagNo == 2)				
                        {	
                            // A fresh table replaces any earlier one before the names are added.
                            m_htRequestorRef = new Hashtable();
                            ParseGeneralNames(gnsTag, m_htRequestorRef);
                            iCount++;
                        }
                    }
                }

                //	requestorName [3] IMPLICIT GeneralNames OPTIONAL,
                if(iCount < iLength)
                {
                    if(seqValidationResponse[iCount].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                    {
                        DerTaggedObject gnsTag = (DerTaggedObject) seqValidationResponse[iCount];
                        if(gnsTag.TagNo == 3)
                        {		
                            m_htRequestorNames = new Hashtable();
                            ParseGeneralNames(gnsTag, m_htRequestorNames);
                            iCount++;
                        }
                    }
                }

                //	replyObjects [4] IMPLICIT SEQUENCE OF ReplyObject OPTIONAL, 
				
                if(iCount < iLength)
                {
                    if(seqValidationResponse[iCount].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                    {
                        DerTaggedObject replyObjectsTag = (DerTaggedObject) seqValidationResponse[iCount];	
                        if(replyObjectsTag.TagNo == 4)
                        {
                            DerSequence replyObjects = (DerSequence) Asn1Sequence.GetInstance(replyObjectsTag, false);
                            // Parsed replies are appended; in the byte constructor the list is
                            // still null here, so it is created first.
                            if(m_listReplyObjects == null)
                            {
                                m_listReplyObjects = new List<CertReply>();
                            }
                            for(int iInc = 0; iInc < replyObjects.Count; iInc++)
                            {
                                DerSequence replyObjSeq = (DerSequence) ((Asn1Sequence) replyObjects)[iInc];
                                CertReply replyObj = new CertReply(replyObjSeq);
                                m_listReplyObjects.Add(replyObj);
                            
                            }
                            iCount++;
                        }
                    }
                }

                //resNonce [5] IMPLICIT OCTET STRING OPTIONAL,
                if(iCount < iLength)
                {
                    if(seqValidationResponse[iCount].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                    {
                        DerTaggedObject resNonceTag = (DerTaggedObject) seqValidationResponse[iCount];
                    
                        if(resNonceTag.TagNo == 5)
                        {
                            // The implicit [5] content is read as the OCTET STRING whose tag it
                            // replaced.
                            DerOctetString resNonce = (DerOctetString) Asn1OctetString.GetInstance(resNonceTag, false);
                            m_byteResNonce = resNonce.GetOctets();
                            iCount++;
                        }
                    }
                }

                //requestorText [8] IMPLICIT UTF8String OPTIONAL }
                if(iCount < iLength)
                {
                    if(seqValidationResponse[iCount].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                    {
                        DerTaggedObject requestorText = (DerTaggedObject) seqValidationResponse[iCount];
                        if(requestorText.TagNo == 8)
                        {
                            // The implicit [8] content is read as a UTF8String and stored as plain
                            // text.
                            DerUtf8String reqText = DerUtf8String.GetInstance(requestorText , false);
                            m_strRequestorText = reqText.GetString();
                            iCount++;
                        }				
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is printed to the console before it is thrown on to the caller.
                Console.WriteLine(ex);
                throw (ex);
            }
        }
        
        /// <summary>
        /// parse the requestor references and requstor names
        /// GeneralNames ::= SEQUENCE SIZE (1..MAX) OF GeneralName
        /// </summary>
        private void ParseGeneralNames(DerTaggedObject a_seqGeneralNames, Hashtable a_htValues)
        {	
            try
            {
                // The implicit tag is read back as the GeneralNames SEQUENCE.
                DerSequence seqGeneralNames = (DerSequence) Asn1Sequence.GetInstance(a_seqGeneralNames, false);
                for(int iInc = 0; iInc < seqGeneralNames.Count; iInc++)
                {
                    // Each element is a GeneralName CHOICE whose context tag number gives the name
                    // type.
                    GeneralName gName = GeneralName.GetInstance(((Asn1Sequence) seqGeneralNames)[iInc]);
                    //				GeneralName ::= CHOICE {
                    //																directoryName     [4] EXPLICIT Name 
                    //																..., 
                    //																      }
                    //				
                    //				Name ::= CHOICE {RDNSequence}
                    //				
                    //				RDNSequence ::= SEQUENCE SIZE (1..MAX) OF RelativeDistinguishedName
                    string strGNType = Convert.ToString(gName.TagNo);
                    // Name.ToString gives the text form of the chosen name, e.g. the DN string for
                    // a directoryName; with the key "4" this is the same pair format
                    // AddRequestorRef accepts.
                    string strGNValue = gName.Name.ToString();

                    // Hashtable.Add throws ArgumentException when two names share a type, which
                    // aborts the whole parse.
                    a_htValues.Add(strGNType, strGNValue);
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        ///	Create the ResponseStatus Sequence to be added in the ValidationResponse()
        ///	ResponseStatus ::= SEQUENCE {responseStatus         ResponseStatusCode,
        ///   							responseStatusInfo     UTF8String OPTIONAL }
        /// </summary>
        private DerSequence CreateResponseStatus()
        {
            try
            {
                DerSequence vResponseStatus = null;
                // -1 yields null, which GetEncoded reports as "Response Status missing".
                if (m_iStatusCode != -1)
                {
                    Asn1EncodableVector responseStatus = new Asn1EncodableVector();
                    // ENUMERATED matches the ResponseStatusCode type; ParseResponse reads it back
                    // as DerEnumerated.
                    DerEnumerated iStatusCode = new DerEnumerated(m_iStatusCode);
                    responseStatus.Add(iStatusCode);

                    if(m_strErrorMessage != null)							
                    {
                        DerUtf8String dusRspStatusInfo = new DerUtf8String(m_strErrorMessage);
                        responseStatus.Add(dusRspStatusInfo);
                    }
                    vResponseStatus = new DerSequence(responseStatus);	
                }
                return vResponseStatus;
            }
            catch(Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        ///	Create the ResponseReference Sequence to be includes in the ValidationResponse()
        ///	//RequestReference ::= SEQUENCE {
        ///	//    requestHashObject      [0] RequestHash,
        ///	//    fullRequestInResponse  [1] IMPLICIT FullRequestInResponse }
        ///	//
        ///	//RequestHash ::= SEQUENCE {
        ///	// 	hashAlgorithm  AlgorithmIdentifier,
        ///	// 	hashValue      OCTET STRING }
        /// </summary>
        private DerSequence CreateRequestReference()
        {
            // The hash wins when both are set, so exactly one alternative of the CHOICE is
            // written.
            if(this.m_byteRequestHash != null)
            {
                DerSequence requestReference = null;
                Asn1EncodableVector requestReferenceVector = new Asn1EncodableVector();
                // Implicit [0] around the RequestHash sequence; the parser treats any tag other
                // than [1] as this form.
                requestReferenceVector.Add(new DerTaggedObject(false, 0, CreateHashValue()));	
                return requestReference = new DerSequence(requestReferenceVector);
            }
            else if(this.m_byteFullRequest != null)
            {
                DerSequence requestReference = null;
                Asn1EncodableVector requestReferenceVector = new Asn1EncodableVector();
                // Implicit [1] around the reparsed full request sequence.
                requestReferenceVector.Add(new DerTaggedObject(false, 1, CreateFullRequest()));	
                return requestReference = new DerSequence(requestReferenceVector);
            }
            // Null makes GetEncoded leave out the requestRef element.
            return null;
        }

        private DerSequence CreateHashValue()
        {
            Asn1EncodableVector hashValueVec = new Asn1EncodableVector();
            string strOID = "1.3.14.3.2.26";						
            // A non-empty m_strHashAlgorithm replaces the default and must be a dotted OID, since
            // it becomes the algorithm's object identifier; the identifier is built without
            // parameters.
            if(m_strHashAlgorithm != null && m_strHashAlgorithm.Length > 0)
            {
                strOID = m_strHashAlgorithm;
            }
            AlgorithmIdentifier aidHashAlgorithm = new AlgorithmIdentifier(strOID); // SHA-1 OID unless a hash algorithm is set

            hashValueVec.Add(aidHashAlgorithm);
                
            DerOctetString dosHashValue = new DerOctetString(m_byteRequestHash); // hashValue      OCTET STRING }
            hashValueVec.Add(dosHashValue);
            DerSequence hashValue = new DerSequence(hashValueVec); // or requestHash SEQUENCE
            return hashValue;
        }

        private DerSequence CreateFullRequest()
        {
            // Rebuilds the ASN.1 object from the stored bytes so it can be embedded; the cast
            // throws when the bytes do not start with a SEQUENCE, and only the first object is
            // used.
            Asn1InputStream input = new Asn1InputStream(new MemoryStream(m_byteFullRequest));
            DerSequence fullRequest = (DerSequence) input.ReadObject();
            input.Close();
            return fullRequest;
        }

        private GeneralName CreateGeneralName(string a_gnKey, string a_gnValue)
        {
            try
            {			
                // Int32.Parse turns the key into the GeneralName tag, throwing FormatException for
                // a non-numeric key; BouncyCastle's GeneralName(int, string) then converts the
                // text according to that tag, e.g. key "4" with "CN=Test,C=GB" gives a
                // directoryName.
                GeneralName reqName = new GeneralName(Int32.Parse(a_gnKey), a_gnValue);		
                return reqName;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Create Validation Policy sequence, setting OID and userpolicy set
        /// </summary>
        private DerSequence CreateValidationPolicy()
        {
            Asn1EncodableVector validationPolicyVector = null;
            DerSequence validationPolicy = null;

            // Without a policy OID no element is produced, whatever the other policy fields hold.
            if(string.IsNullOrEmpty(m_strResponseValidationPolicy))
            {
                return validationPolicy;
            }

            validationPolicyVector = new Asn1EncodableVector();

            // The order follows ValidationPolicy: policy reference, [0] algorithm, optional [1],
            // the booleans [2] to [4], then [5] to [8] when their lists are non-empty;
            // ParseValidationPolicy expects exactly this order.
            validationPolicyVector.Add(CreatePolRefSeq());
            // The algorithm element is always present, since validationAlgorithmSeq never returns
            // null.
            validationPolicyVector.Add(new DerTaggedObject(false, 0, validationAlgorithmSeq()));
            if (m_listUserPolicySet != null && m_listUserPolicySet.Count > 0)
            {
                validationPolicyVector.Add(new DerTaggedObject(false, 1, CreatePolicySetSeq()));
            }
            // The three booleans are written even when false, rather than relying on their DEFAULT
            // FALSE.
            if (m_boolInhibitPolicyMapping)
            {
                validationPolicyVector.Add(new DerTaggedObject(false, 2, DerBoolean.GetInstance(true)));
            }
            else
                validationPolicyVector.Add(new DerTaggedObject(false, 2, DerBoolean.GetInstance(false)));
			
            if (m_boolRequireExplicitPolicy)
            {
                validationPolicyVector.Add(new DerTaggedObject(false, 3, DerBoolean.GetInstance(true)));
            }
            else
            {
                validationPolicyVector.Add(new DerTaggedObject(false, 3, DerBoolean.GetInstance(false)));
            }
			
            if (m_boolInhibitAnyPolicy)
            {
                validationPolicyVector.Add(new DerTaggedObject(false, 4, DerBoolean.GetInstance(true)));
            }
            else
            {
                validationPolicyVector.Add(new DerTaggedObject(false, 4, DerBoolean.GetInstance(false)));
            }

            // Only a non-empty trust anchor list adds [5]; the key usage lists that follow use the
            // same test.
            if (m_listTrustAnchors != null && m_listTrustAnchors.Count > 0)
            {
                validationPolicyVector.Add(new DerTaggedObject(false, 5, CreateTrustAnchorsSeq()));
            }
			
            if (m_listKeyUsages != null && m_listKeyUsages.Count > 0)
            {
                validationPolicyVector.Add(new DerTaggedObject(false, 6, CreateKeyUsagesSequence()));
            }

            if (m_listExtendedKeyUsages != null && m_listExtendedKeyUsages.Count > 0)
            {
                validationPolicyVector.Add(new DerTaggedObject(false, 7, CreateExtendedKeyUsages()));
            }

            if (m_listSpecifiedKeyUsages != null && m_listSpecifiedKeyUsages.Count > 0)
            {
                validationPolicyVector.Add(new DerTaggedObject(false, 8, CreateSepcifiedKeyUsages()));
            }

            validationPolicy = new DerSequence(validationPolicyVector);
                
            return validationPolicy;
        }

        /// <summary>
        ///	set the OID of the policy in the sequence.
        /// </summary>
        private DerSequence CreatePolRefSeq()
        {
            Asn1EncodableVector validationPolRefVector = new Asn1EncodableVector();
            // DerObjectIdentifier throws for text that is not a dotted OID, which surfaces from
            // GetEncoded.
            DerObjectIdentifier doi = new DerObjectIdentifier(m_strResponseValidationPolicy);
            validationPolRefVector.Add(doi);
            // The OID is wrapped in a one-element SEQUENCE, which ParseValidationPolicy unwraps by
            // reading element 0 of element 0.
            DerSequence validationPolRef = new DerSequence(validationPolRefVector);
            return validationPolRef;
        }

        /// <summary>
        ///	Create Validation Algorithms
        ///	set the validation algorithm to sequence
        ///	one id sets that the basic validation algorithm
        ///	or name validation algorithm will be used.
        /// </summary>
        private DerSequence validationAlgorithmSeq()
        {
            // Basic validation is the default. Cases: both OIDs null gives basic, basic set gives
            // basic, and only the name OID set gives name validation.
            string strAlg = Constants.id_svp_basicValAlg;
            if(m_strBasicValidationAlgorithmOid != null)
            {
                strAlg = Constants.id_svp_basicValAlg;
            }
            else if(m_strNameValidationAlgorithmOid != null)
            {
                strAlg = Constants.id_svp_nameValAlg;
            }
            Asn1EncodableVector validationAlgVector = new Asn1EncodableVector();
            // Writes the OID from Constants, not the stored string.
            validationAlgVector.Add(new DerObjectIdentifier(strAlg));

            // Only the name validation algorithm carries a parameters element.
            if(Constants.id_svp_nameValAlg.Equals(strAlg))
            {
                validationAlgVector.Add(CreateNameValidationAlgParmsSeq());
            }

            DerSequence validationAlg = new DerSequence(validationAlgVector);

            return validationAlg;
        }

        private DerSequence CreateNameValidationAlgParmsSeq()
        {
            Asn1EncodableVector nameValidationAlgParmsVector = new Asn1EncodableVector();
            nameValidationAlgParmsVector.Add(new DerObjectIdentifier(Constants.id_nva_dnCompAlg)); // Distinguished Name comparison algorithm
            // Names are optional here, while ParseValidationPolicy throws when the name validation
            // parameters lack them.
            if(m_listGeneralNames != null && m_listGeneralNames.Count > 0)
            {
                nameValidationAlgParmsVector.Add(CreateGeneralNamesSeq());
            }
            DerSequence nameValidationAlgParms = new DerSequence(nameValidationAlgParmsVector);
            return nameValidationAlgParms;
        }

        private DerSequence CreateGeneralNamesSeq()
        {
            Asn1EncodableVector generalNamesVector = new Asn1EncodableVector();
            IEnumerator<string> enuGeneralNames = m_listGeneralNames.GetEnumerator();
            while (enuGeneralNames.MoveNext())
            {
                string name = enuGeneralNames.Current;
                // Each DN text becomes a directoryName; BouncyCastle parses it as an X.500 name,
                // so text that is not a DN throws here. Order follows the list.
                generalNamesVector.Add(new GeneralName(GeneralName.DirectoryName, name));
            }
            DerSequence generalNames = new DerSequence(generalNamesVector);
            return generalNames;
        }
		
        /// <summary>
        ///	Create the Policy set and adds to the sequence
        ///	the specified user policy OID
        ///	PolicySet ::= SEQUENCE SIZE (1..MAX) OF
        ///		CertPolicyId
        ///		CertPolicyId ::= OBJECT IDENTIFIER
        /// </summary>
        private DerSequence CreatePolicySetSeq()
        {
            Asn1EncodableVector policySetVector = new Asn1EncodableVector();
            foreach (string s in m_listUserPolicySet)
            {
                // List order is kept, and an entry that is not a dotted OID throws.
                DerObjectIdentifier doi = new DerObjectIdentifier(s);
                policySetVector.Add(doi);
            }
            DerSequence policySet = new DerSequence(policySetVector);
			
            return policySet;
        }

        private DerSequence CreateTrustAnchorsSeq()
        {
            Asn1EncodableVector trustAnchorsVector = new Asn1EncodableVector();
            foreach (X509Certificate objCert in m_listTrustAnchors)
            {
                // Each certificate is a TrustAnchorChoice in its Certificate form under implicit
                // [0]; parseTrustAnchors reads each element back the same way.
                DerTaggedObject dto = new DerTaggedObject(false, 0, cert(objCert));
                trustAnchorsVector.Add(dto);
            }
            DerSequence trustAnchors = new DerSequence(trustAnchorsVector);
            return trustAnchors;
        }

        private Asn1Sequence cert(X509Certificate a_x509Cert)
        {
            // GetRawCertData gives the certificate's DER, which is reparsed so it can be embedded
            // as an ASN.1 sequence.
            Asn1InputStream input = new Asn1InputStream(new MemoryStream(a_x509Cert.GetRawCertData()));
            Asn1Sequence certificate = (Asn1Sequence) input.ReadObject();
            input.Close();
            return certificate;
        }
        
        /// <summary>
        /// Creates KeyUsages Sequence and add the KeyUsages to the sequence
        /// </summary>
        private DerSequence CreateKeyUsagesSequence()
        {
            Asn1EncodableVector keyUsagesVector = new Asn1EncodableVector();
            if (m_listKeyUsages != null && m_listKeyUsages.Count > 0)
            {
                foreach (string s in m_listKeyUsages)
                {	
                    // Each list entry becomes one KeyUsage bit string; e.g. "0,2" gives 128 | 32 =
                    // 160, the digitalSignature and keyEncipherment bits.
                    int iValue = getKuIntValueWithORing(s);
                    keyUsagesVector.Add(new KeyUsage(iValue));
                }
            }
            DerSequence keyUsages = new DerSequence(keyUsagesVector);
            return keyUsages;
        }
        
        /// <summary>
        ///	Returns the Ku value for the ScvpKeyUsage Constants
        /// </summary>
        private int getKuIntValueWithORing(string a_strKuOID)
        {
            int iKeyUsage = 0;
            char[] delimitor = new char[] { ',' };
            // Splits on commas only; Int32.Parse accepts surrounding whitespace but throws
            // FormatException on an empty piece, as in "0,,2".
            string[] sKUs = a_strKuOID.Split(delimitor);
            iKeyUsage = getKuIntVal(Int32.Parse(sKUs[0]));

            if(sKUs.Length > 1)
            {
                for(int iInc = 1 ; iInc < sKUs.Length ; iInc++)
                {
                    // The bits are combined with OR; e.g. "0,1,8" gives 128 | 64 | 32768 = 32896.
                    iKeyUsage = iKeyUsage | getKuIntVal(Int32.Parse(sKUs[iInc]));
                }
            }
            return iKeyUsage;
        }
        
        private int getKuIntVal(int a_iOID)
        {
            // Index n from 0 to 7 maps to 1 << (7 - n), the first-byte bit positions
            // BouncyCastle's KeyUsage class uses; index 8, decipherOnly, maps to 32768 in the
            // second byte.
            if(a_iOID == 0)
            {
                return 128;
            }
            else if(a_iOID == 1)
            {
                return 64;
            }
            else if(a_iOID == 2)
            {
                return 32;
            }
            else if(a_iOID == 3)
            {
                return 16;
            }
            else if(a_iOID == 4)
            {
                return 8;
            }
            else if(a_iOID == 5)
            {
                return 4;
            }
            else if(a_iOID == 6)
            {
                return 2;
            }
            else if(a_iOID == 7)
            {
                return 1;
            }
            else if(a_iOID == 8)
            {
                return 32768;
            }
            // Any other index returns -1.
            return -1;
        }
        
        private DerSequence CreateExtendedKeyUsages()
        {
            //ExtendedKeyUsage ::= SEQUENCE SIZE (1..MAX) OF KeyPurposeId
            //KeyPurposeId ::= OBJECT IDENTIFIER
            Asn1EncodableVector keyPurposeIdsVector = new Asn1EncodableVector();
            if (m_listExtendedKeyUsages != null && m_listExtendedKeyUsages.Count > 0)
            {
                DerObjectIdentifier ekUsageElem = null;
                foreach (string element in m_listExtendedKeyUsages)
                {
                    ekUsageElem = new DerObjectIdentifier(element);
                    // GetInstance on an identifier hands it back unchanged; OIDs are written in
                    // list order.
                    keyPurposeIdsVector.Add(DerObjectIdentifier.GetInstance(ekUsageElem));
                }
            }
            DerSequence keyPurposeIds = new DerSequence(keyPurposeIdsVector);
            return keyPurposeIds;
        }
        
        private DerSequence CreateSepcifiedKeyUsages()
        {
            //ExtendedKeyUsage ::= SEQUENCE SIZE (1..MAX) OF KeyPurposeId
            //KeyPurposeId ::= OBJECT IDENTIFIER
            Asn1EncodableVector specifiedKeyUsegeIdsVector = new Asn1EncodableVector();
            // Same shape as CreateExtendedKeyUsages, with the result placed under [8] by
            // CreateValidationPolicy.
            if (m_listSpecifiedKeyUsages != null && m_listSpecifiedKeyUsages.Count > 0)
            {
                DerObjectIdentifier skUsageElem = null;
                foreach (string element in m_listSpecifiedKeyUsages)
                {
                    skUsageElem = new DerObjectIdentifier(element);
                    specifiedKeyUsegeIdsVector.Add(DerObjectIdentifier.GetInstance(skUsageElem));
                }
            }
            DerSequence specifiedKeyUsageIds = new DerSequence(specifiedKeyUsegeIdsVector);

            return specifiedKeyUsageIds;
        }

        /// <summary>
        /// Fills the policy fields from a ValidationPolicy sequence with the same positional walk
        /// as ParseResponse: an optional element is consumed only when it is a DerTaggedObject with
        /// the expected tag, in ascending tag order.
        /// </summary>
        private void ParseValidationPolicy(DerSequence a_validationPolicySequence)
        {
            try
            {
                int iCount = 0;
                int iLength = a_validationPolicySequence.Size;

                // ValidationPolicy ::= SEQUENCE {
                // policyRefID                 ValidationPolRef,
                // validationAlg           [0] ValidationAlg,
                // userPolicySet           [1] PolicySet OPTIONAL,
                // inhibitPolicyMapping    [2] BOOLEAN DEFAULT FALSE,
                // requireExplicitPolicy   [3] BOOLEAN DEFAULT FALSE,
                // inhibitAnyPolicy        [4] BOOLEAN DEFAULT FALSE,
                // trustAnchors            [5] SEQUENCE OF TrustAnchorChoice OPTIONAL }

                //	policyRefID ValidationPolRef,
                // ValidationPolRef ::= OBJECT IDENTIFIER
                DerSequence valPol = (DerSequence) a_validationPolicySequence[iCount];
                // iCount is still 0, so this reads the first element of the first element: the OID
                // inside the ValidationPolRef sequence written by CreatePolRefSeq.
                DerObjectIdentifier id = (DerObjectIdentifier) ((Asn1Sequence) valPol)[iCount];
                m_strResponseValidationPolicy = id.Id;
                iCount++;

                //	validationAlg [0] ValidationAlg
                string listvalidationAlg = null;
                if (iCount < iLength)
                {
                    if (a_validationPolicySequence[iCount] != null)
                    {
                        if((a_validationPolicySequence[iCount]).GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                        {
                            DerTaggedObject validationAlgTag = (DerTaggedObject) a_validationPolicySequence[iCount];
                            if(validationAlgTag.TagNo == 0)
                            {
                                // This is the ValidationAlg SEQUENCE: the algorithm OID at index 0
                                // and, for name validation, its parameters at index 1.
                                DerSequence algParams1 = (DerSequence) Asn1Sequence.GetInstance(validationAlgTag, false);

                                DerObjectIdentifier algoId = (DerObjectIdentifier) ((Asn1Sequence) algParams1)[0];
								
                                listvalidationAlg = algoId.Id;
                                // For the name algorithm the parameters must hold the DN
                                // comparison OID at index 0 and GeneralNames at index 1; the
                                // comparison OID is read but not kept.
                                if(listvalidationAlg != null && Constants.id_svp_nameValAlg.Equals(listvalidationAlg))
                                {
                                    m_strNameValidationAlgorithmOid = listvalidationAlg;
                                    DerSequence nameValidationSeq = (DerSequence) ((Asn1Sequence) algParams1)[1];
                                    DerObjectIdentifier distinguishedNameCompAlgOid = (DerObjectIdentifier) ((Asn1Sequence) nameValidationSeq)[0];
                                    if (((Asn1Sequence) nameValidationSeq).Count > 1 && ((Asn1Sequence) nameValidationSeq).GetObjectAt(1) != null)
                                    {
                                        // A new list replaces any names gathered before.
                                        m_listGeneralNames = new List<string>();
                                        DerSequence generalNamesSeq = (DerSequence) ((Asn1Sequence) nameValidationSeq).GetObjectAt(1);
                                        for (int i = 0; i < ((Asn1Sequence) generalNamesSeq).Size; i++)
                                        {
                                            GeneralName generalName = GeneralName.GetInstance(((Asn1Sequence) generalNamesSeq).GetObjectAt(i));

                                            // The GeneralName content is wrapped in a one-element
                                            // sequence and taken back out, so only names whose
                                            // content is a SEQUENCE, as a directoryName's Name is,
                                            // pass the cast; other types throw
                                            // InvalidCastException.
                                            DerSequence name1 = new DerSequence(generalName.Name.ToAsn1Object());
                                            DerSequence name = (DerSequence) ((Asn1Sequence) name1).GetObjectAt(0);

                                            X509Name x509Name = X509Name.GetInstance(Asn1Sequence.GetInstance(name));

                                            // GetPrintableName produces text such as
                                            // "CN=Test,C=GB", the same format AddValidationName
                                            // takes.
                                            m_listGeneralNames.Add(GetPrintableName(x509Name));
                                        }
                                    }
                                    else
                                    {
                                        throw (new Exception("Required element 'NameValidationAlgParms' does not contain 'GeneralNames'"));										
                                    }
                                }
                                else if(Constants.id_svp_basicValAlg.Equals(listvalidationAlg))
                                {
                                    m_strBasicValidationAlgorithmOid = listvalidationAlg; 
                                }
                                // Any [0] element is consumed, even one whose OID matches neither
                                // constant; then neither OID field is set.
                                iCount++;
                            }
                        }
                    }
                }

                // userPolicySet [1] PolicySet OPTIONAL,
                // PolicySet ::= SEQUENCE SIZE (1..MAX) OF
                // CertPolicyId // CertPolicyId ::= OBJECT IDENTIFIER

                if (iCount < iLength)
                {
                    if (a_validationPolicySequence[iCount] != null)
                    {
                        if((a_validationPolicySequence[iCount]).GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                        {
                            // The list is replaced whenever the next element is tagged, even when
                            // its tag is not [1], so GetUserPolicySet then returns an empty list
                            // rather than null.
                            m_listUserPolicySet = new List<string>();

                            DerTaggedObject policySetTag = (DerTaggedObject) a_validationPolicySequence[iCount];
                            if(policySetTag.TagNo == 1)
                            {
                                DerSequence userPolicySeq = (DerSequence) Asn1Sequence.GetInstance(policySetTag, false);
                                for (int i = 0; i < ((Asn1Sequence) userPolicySeq).Count; i++)
                                {
                                    DerObjectIdentifier up = (DerObjectIdentifier) ((Asn1Sequence) userPolicySeq).GetObjectAt(i);
                                    m_listUserPolicySet.Add(up.Id);
                                }
                                iCount++;
                            }
                        }
                    }
                }

                // inhibitPolicyMapping [2] BOOLEAN DEFAULT FALSE, //DefaultValue as False
                if (iCount < iLength)
                {				
                    if (a_validationPolicySequence[iCount] != null)
                    {
                        if((a_validationPolicySequence[iCount]).GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                        {
                            DerTaggedObject inhibitPolicyMappingTag = (DerTaggedObject) a_validationPolicySequence[iCount];												
                            if(inhibitPolicyMappingTag.TagNo == 2)
                            {
                                // Implicit [2] BOOLEAN; when the element is absent the field keeps
                                // its default of false, in line with DEFAULT FALSE.
                                DerBoolean inhibitPolicyMapping = DerBoolean.GetInstance(inhibitPolicyMappingTag, false);
                                this.SetInhibitPolicyMapping(inhibitPolicyMapping.IsTrue);
                                iCount++;
                            }
                        }
                    }
                }

                // requireExplicitPolicy [3] BOOLEAN DEFAULT FALSE, //DefaultValue as False
                if (iCount < iLength)
                {
                    if (a_validationPolicySequence[iCount] != null)
                    {
                        if((a_validationPolicySequence[iCount]).GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                        {
                            DerTaggedObject requireExplicitPolicyTag = (DerTaggedObject) a_validationPolicySequence[iCount];
                            if(requireExplicitPolicyTag.TagNo == 3)
                            {
                                // Implicit [3] BOOLEAN, read the same way as inhibitPolicyMapping.
                                DerBoolean requireExplicitPolicy = DerBoolean.GetInstance(requireExplicitPolicyTag,false);
                                this.SetRequireExplicitPolicy(requireExplicitPolicy.IsTrue);
                                iCount++;
                            }
                        }
                    }
                }

                // inhibitAnyPolicy [4] BOOLEAN DEFAULT FALSE, //DefaultValue as False	
                if (iCount < iLength)
                {
                    if (a_validationPolicySequence[iCount] != null)
                    {
                        if((a_validationPolicySequence[iCount]).GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                        {
                            DerTaggedObject inhibitAnyPolicyTag = (DerTaggedObject) a_validationPolicySequence[iCount];
                            if(inhibitAnyPolicyTag.TagNo == 4)
                            {
                                DerBoolean inhibitAnyPolicy = DerBoolean.GetInstance(inhibitAnyPolicyTag, false);
                                this.SetInhibitAnyPolicy(inhibitAnyPolicy.IsTrue);
                                iCount++;	
                            }
                        }
                    }
                }

                // trustAnchors [5] SEQUENCE OF TrustAnchorChoice OPTIONAL }

                if (iCount < iLength)
                {
                    if (a_validationPolicySequence[iCount] != null)
                    {
                        if((a_validationPolicySequence[iCount]).GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                        {
                            DerTaggedObject trustAnchorTag = (DerTaggedObject) a_validationPolicySequence[iCount];
                            if(trustAnchorTag.TagNo == 5)
                            {
                                // The [5] content is the SEQUENCE of TrustAnchorChoice elements,
                                // each decoded by parseTrustAnchors.
                                DerSequence certChains = (DerSequence) Asn1Sequence.GetInstance(trustAnchorTag, false);									
                                parseTrustAnchors(certChains);							
                                iCount++;
                            }
                        }
                    }
                }

                // keyUsage [6] KeyUsage
                //KeyUsage ::= BIT STRING {
                // 	digitalSignature 	(0),
                //		nonRepudiation  	(1),
                //		keyEncipherment 	(2),
                //		dataEncipherment 	(3),
                // 	keyAgreement		(4),
                // 	keyCertSign			(5),
                // 	cRLSign				(6),
                //		encipherOnly 		(7),
                // 	decipherOnly		(8) }
                if (iCount < iLength)
                {
                    if (a_validationPolicySequence[iCount] != null)
                    {
                        if((a_validationPolicySequence[iCount]).GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                        {
                            DerTaggedObject vKeyUsageTag = (DerTaggedObject) a_validationPolicySequence[iCount];
                            m_listKeyUsages = new List<string>(); // create this new keyusages vector so that default no value is added in this.
                            if(vKeyUsageTag.TagNo == 6)
                            {											
                                DerSequence keyUsageSeq = (DerSequence) Asn1Sequence.GetInstance(vKeyUsageTag, false);
                                for(int iInc=0;iInc<keyUsageSeq.Count;iInc++)
                                {
                                    DerBitString bs = (DerBitString) keyUsageSeq.GetObjectAt(iInc);
                                    // DerBitString.IntValue gives the usage bits as an integer,
                                    // which is written out in binary and mapped back to indices by
                                    // parseKuOIDs, giving the same "0,2" form that AddKeyUsage
                                    // takes.
                                    long lValue = bs.IntValue;
                                    string strBinary = Convert.ToString(lValue, 2);
                                    string strValues = parseKuOIDs(strBinary);
                                    m_listKeyUsages.Add(strValues);
                                }
                                iCount++;
                            }
                        }
                    }
                }

                // extendedKeyUsage [7] ExtdKeyUsages
                //ExtendedKeyUsage ::= SEQUENCE SIZE (1..MAX) OF KeyPurposeId
                //KeyPurposeId ::= OBJECT IDENTIFIER
                if (iCount < iLength)
                {
                    if (a_validationPolicySequence[iCount] != null)
                    {
                        if((a_validationPolicySequence[iCount]).GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                        {
                            DerTaggedObject vExtKeyUsageTag = (DerTaggedObject) a_validationPolicySequence[iCount];
                            // As with key usages, the list is reset as soon as a tagged element is
                            // present at this position.
                            m_listExtendedKeyUsages = new List<string>();
                            if(vExtKeyUsageTag.TagNo == 7)
                            {
                                DerSequence vExtKeyUsageSeq = (DerSequence) Asn1Sequence.GetInstance(vExtKeyUsageTag, false);
                                for(int iInc=0;iInc<vExtKeyUsageSeq.Count;iInc++)
                                {
                                    DerObjectIdentifier doi = (DerObjectIdentifier) vExtKeyUsageSeq.GetObjectAt(iInc);
                                    m_listExtendedKeyUsages.Add(doi.Id);
                                }
                                iCount++;
                            }
                        }
                    }
                }

                // specifiedKeyUsage [8] SpecifiedKeyUsages
                //ExtendedKeyUsage ::= SEQUENCE SIZE (1..MAX) OF KeyPurposeId
                //KeyPurposeId ::= OBJECT IDENTIFIER
                if (iCount < iLength)
                {
                    if (a_validationPolicySequence[iCount] != null)
                    {
                        if((a_validationPolicySequence[iCount]).GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
                        {
                            DerTaggedObject vSpecifiedKeyUsageTag = (DerTaggedObject) a_validationPolicySequence[iCount];
                            // Reset under the same condition as the two lists above.
                            m_listSpecifiedKeyUsages = new List<string>();
                            if(vSpecifiedKeyUsageTag.TagNo == 8)
                            {
                                DerSequence vSpecifiedKeyUsageSeq = (DerSequence) Asn1Sequence.GetInstance(vSpecifiedKeyUsageTag, false);
                                for(int iInc=0;iInc<vSpecifiedKeyUsageSeq.Size;iInc++)
                                {
                                    DerObjectIdentifier doi = (DerObjectIdentifier) vSpecifiedKeyUsageSeq.GetObjectAt(iInc);
                                    m_listSpecifiedKeyUsages.Add(doi.Id);
                                    iCount++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        ///	Parses the Key Usage OIDs from CKU OID
        /// </summary>
        private string parseKuOIDs(string a_strKuBinay)
        {
            // Reads the binary string left to right and adds index i for each '1' at position i;
            // e.g. "10100000" yields "0,2".
            string strKus = "";
            int iCounter = a_strKuBinay.Length;
            // Strings shorter than eight characters get leading zeros up to eight.
            if(a_strKuBinay.Length < 8)
            {
                StringBuilder sb = new StringBuilder(a_strKuBinay);
                if(sb.Length == 7)
                {
                    sb.Insert(0,"0");
                }
                else if(sb.Length == 6)
                {
                    sb.Insert(0,"00");
                }
                else if(sb.Length == 5)
                {
                    sb.Insert(0,"000");
                }
                else if(sb.Length == 4)
                {
                    sb.Insert(0,"0000");
                }
                else if(sb.Length == 3)
                {
                    sb.Insert(0,"00000");
                }
                else if(sb.Length == 2)
                {
                    sb.Insert(0,"000000");
                }
                else if(sb.Length == 1)
                {
                    sb.Insert(0,"0000000");
                }

                a_strKuBinay = sb.ToString();
            }
            // A 16-character string has bit 15 set, which getKuIntVal uses for index 8; "8" is
            // emitted first and only the last eight characters are scanned, e.g.
            // "1000000010000000" yields "8,0".
            if(a_strKuBinay.Length == 16)
            {
                iCounter = a_strKuBinay.Length/2;
                strKus = strKus + "8,";
                a_strKuBinay = a_strKuBinay.Substring(8, a_strKuBinay.Length - 8);
            }

            for(int iInc=0;iInc<iCounter;iInc++)
            {
                Char c = a_strKuBinay.ToCharArray()[iInc];
                if(iInc == 0 && c == '1')
                {
                    strKus = strKus + "0,";
                }
                else if(iInc == 1 && c == '1')
                {
                    strKus = strKus + "1,";
                }
                else if(iInc == 2 && c == '1')
                {
                    strKus = strKus + "2,";
                }
                else if(iInc == 3 && c == '1')
                {
                    strKus = strKus + "3,";
                }
                else if(iInc == 4 && c == '1')
                {
                    strKus = strKus + "4,";
                }
                else if(iInc == 5 && c == '1')
                {
                    strKus = strKus + "5,";
                }
                else if(iInc == 6 && c == '1')
                {
                    strKus = strKus + "6,";
                }
                else if(iInc == 7 && c == '1')
                {
                    strKus = strKus + "7,";
                }
                else if(iInc == 8 && c == '1')									
                {
                    strKus = strKus + "8,";
                }
            }
            // Drops the trailing comma; a string with no bits set yields an empty result.
            if(strKus.EndsWith(","))
            {
                strKus = strKus.Substring(0, strKus.Length-1);
            }
            return strKus;
        }

        private string GetPrintableName(X509Name a_objX509Name)
        {
            // The OID and value lists are parallel and follow the name's own RDN order.
            IList oids = a_objX509Name.GetOidList();
            IList values = a_objX509Name.GetValueList();
            
            string strDN = "";
            for (int i = 0; i < oids.Count; i++)
            {
                DerObjectIdentifier id = (DerObjectIdentifier)oids[i];
                string value = (string)values[i];
                // An OID without a symbol gets an empty label, giving a part such as "=value".
                strDN += getSymbolAgainstOID(id.Id) + "=" + value + ",";
            }
            // Removes the comma after the last attribute.
            string strLastCharDelimiter = strDN.Substring(strDN.Length - 1);
            if (",".Equals(strLastCharDelimiter))
            {
                strDN = strDN.Substring(0, strDN.Length - 1);
            }
            return strDN;
        }
		
        private string getSymbolAgainstOID(String a_strOID)
        {
            string strSymbol = "";
            // The first matching branch wins; an OID not listed returns the empty string.
            if (X509Name.C.Id.Equals(a_strOID))
            {
                strSymbol = "C";
            }
            else if (X509Name.CN.Id.Equals(a_strOID))
            {
                strSymbol = "CN";
            }
            else if (X509Name.E.Id.Equals(a_strOID))
            {
                strSymbol = "E";
            }
            else if (X509Name.EmailAddress.Id.Equals(a_strOID))
            {
                strSymbol = "EmailAddress";
            }
            else if (X509Name.L.Id.Equals(a_strOID))
            {
                strSymbol = "L";
            }
            else if (X509Name.O.Id.Equals(a_strOID))
            {
                strSymbol = "O";
            }
            else if (X509Name.OU.Id.Equals(a_strOID))
            {
                strSymbol = "OU";
            }
            else if (X509Name.ST.Id.Equals(a_strOID))
            {
                strSymbol = "ST";
            }
            else if (X509Name.Surname.Id.Equals(a_strOID))
            {
                strSymbol = "SURNAME ";
            }
            else if (X509Name.T.Id.Equals(a_strOID))
            {
                strSymbol = "T";
            }
            return strSymbol;
        }

        private void parseTrustAnchors(DerSequence obj_pkcRefsSequence)
        {
            // Replaces any earlier list, so only the parsed anchors remain.
            m_listTrustAnchors = new List<X509Certificate>();
            for (int i = 0; i < ((Asn1Sequence) obj_pkcRefsSequence).Size; i++)
            {
                DerTaggedObject dto = (DerTaggedObject) ((Asn1Sequence) obj_pkcRefsSequence).GetObjectAt(i);
                // Each element is an implicit [0] Certificate; its re-encoded DER is what the .NET
                // X509Certificate constructor takes.
                DerSequence trustAnchor = (DerSequence) Asn1Sequence.GetInstance(dto, false);
                //  TrustAnchorChoice ::= Certificate

                X509Certificate x509Cert = new X509Certificate(trustAnchor.GetEncoded());
                m_listTrustAnchors.Add(x509Cert);
            }
        }

        /// <summary>
        /// Checks the CMS signature over a signed response and returns the certificates that
        /// matched a verifying signer, converted to .NET certificates; it throws when the response
        /// has the one content type treated as unsigned or when no signature verifies.
        /// </summary>
        public static X509Certificate[] verifyResponseSignature(byte[] a_byteScvpResponse)
        {
            Org.BouncyCastle.X509.X509Certificate[] objSigningCertificate = null;

            try 
            {			
                Asn1InputStream iInput = new Asn1InputStream(a_byteScvpResponse);
                DerSequence dsApplicationSpecificData = (DerSequence) iInput.ReadObject();
                iInput.Close();

                // The first element of the outer ContentInfo sequence is its content type; one
                // fixed content type OID is rejected before CMS parsing.
                DerObjectIdentifier doi = (DerObjectIdentifier) ((Asn1Sequence) dsApplicationSpecificData).GetObjectAt(0);

                if (doi.Id.Equals("1.2.840.113549.1.9.16.1.11"))
                {
                    throw (new Exception("Response is unsigned, cannot verify signature"));					
                }

                CmsSignedData vCmsSigned = new CmsSignedData(a_byteScvpResponse);
                // "Collection" selects BouncyCastle's in-memory store of the certificates embedded
                // in the SignedData.
                IX509Store vIX509Store = vCmsSigned.GetCertificates("Collection");
                SignerInformationStore vSigners = vCmsSigned.GetSignerInfos();
                ICollection vICollection = vSigners.GetSigners();				
                IEnumerator vEnumerator = vICollection.GetEnumerator();

                int iCount = 0;
                while (vEnumerator.MoveNext())
                {
                    Org.BouncyCastle.X509.X509Certificate signedData = null;
                    SignerInformation signers = (SignerInformation) vEnumerator.Current;
                    // GetMatches returns the embedded certificates that fit the signer's
                    // identifier.
                    ICollection vCollection = vIX509Store.GetMatches(signers.SignerID);
					
                    IEnumerator vCollEnum = vCollection.GetEnumerator();
                    // Only the first matching certificate supplies the public key for
                    // verification.
                    vCollEnum.MoveNext();
                    signedData = (Org.BouncyCastle.X509.X509Certificate) vCollEnum.Current;
						
                    Console.WriteLine("Resp signing certificate: " + signedData.SubjectDN);

                    // verify returns true if any one of the signature verifies
                    if (signers.Verify(signedData.GetPublicKey()))
                    {
                        // iCount counts verified signers; the result array is rebuilt for each of
                        // them, so with several verifying signers the matches of the last one are
                        // returned.
                        iCount++;

                        IEnumerator vCollEnum1 = vCollection.GetEnumerator();

                        int iInner = 0;
                        objSigningCertificate = new Org.BouncyCastle.X509.X509Certificate[vCollection.Count];
                        while (vCollEnum1.MoveNext())
                        {
                            objSigningCertificate[iInner++] = (Org.BouncyCastle.X509.X509Certificate)vCollEnum1.Current;
                        }
                    }
                }
                // With no verified signer the method throws instead of returning.
                if (iCount == 0)
                {					
                    throw (new Exception("Unbale to verify signature"));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }

            X509Certificate[] objCertificates = null;
            if (objSigningCertificate != null && objSigningCertificate.Length > 0)
            {
                objCertificates = new X509Certificate[objSigningCertificate.Length];
                int i = 0;
                int iInc = 0;
                foreach (Org.BouncyCastle.X509.X509Certificate c in objSigningCertificate)
                {
                    // Each BouncyCastle certificate is rebuilt from its DER as a .NET certificate;
                    // i and iInc step together, so the order is kept.
                    X509Certificate certificate = new X509Certificate(objSigningCertificate[i++].GetEncoded());
                    objCertificates[iInc++] = certificate;					
                }
            }
            return objCertificates;
        }
		
        /// <summary>
        /// Returns false only when the certificate has a key usage extension with neither of its
        /// first two bits set, or an extended key usage extension listing neither of two fixed
        /// OIDs; a missing extension passes its check.
        /// </summary>
        public static bool IsScvpResponseAuthenticated(X509Certificate a_objX509Certificate)
        {
            //check that the certificate has the required key usages for it to be an authentication certificate.
            Org.BouncyCastle.X509.X509Certificate objX509Cert = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(a_objX509Certificate);
            // GetKeyUsage returns null when the extension is absent; indices 0 and 1 are
            // digitalSignature and nonRepudiation, and either one is enough.
            bool[] keyUsages = objX509Cert.GetKeyUsage();
            if (keyUsages != null && keyUsages.Length > 1)
            {
                if (!keyUsages[0] && !keyUsages[1])
                {
                    Console.WriteLine("Failed to authenticate SCVP response, required key usage OID does not exist in response signing certificate");
                    return false;
                }
            }

            //check that the certificate has the required extended key usages for it to be an authentication certificate.
            IList eKeyUsage = objX509Cert.GetExtendedKeyUsage();
            // GetExtendedKeyUsage gives the purpose OIDs as strings; containing either fixed OID
            // is enough.
            if (eKeyUsage != null && eKeyUsage.Count > 0)
            {
                if (!eKeyUsage.Contains("1.3.6.1.5.5.7.3.15") && !eKeyUsage.Contains("2.5.29.37.0"))
                {
                    Console.WriteLine("Failed to authenticate SCVP response, required extended key usage OID does not exist in response signing certificate");
                    return false;
                }
            }
            return true;
        }
    }
}
