/*
 * Builds a remote signing request from documents and options collected through setters, serialises
 * it, sends it and turns the reply into a SigningResponse. Send picks the wire form: for non-HTTP
 * modes it sends XML from ToXML, which is either the XML protocol body or the DSS body from ToDSS.
 * In HTTP mode it sends one message from ToHTTP() or a multipart body from ToHTTP(composer). In
 * local-hash mode each builder replaces document bytes with to-be-signed data from
 * computeLocalHash, which records one local signer per document in m_signersList. ParseResponse
 * later passes that list on to the response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Math;

using Com.Dallanix.ADSS.Client.API;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Signature;
using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
  /// <summary>
  /// Every option is a mutable field that the setters fill and the builders read. Apart from the
  /// constructor checks, nothing is validated until a builder or Send runs. The document list
  /// always starts with one entry from the constructor. In HTTP mode, a second document or any
  /// signed authorisation moves Send onto the multipart path. Nothing is reset after Send, so
  /// sending the same instance again in a non-HTTP mode reuses the XML cached in m_objRequestDoc.
  /// </summary>
  public class SigningRequest : Request
  {
        // MIME Types
        public static string MIME_TYPE_PDF = HTTPMessageConstants.MIME_TYPE_PDF;
        /// <summary>
        /// MIME_TYPE_FILE and MIME_TYPE_CADES collapse to the same FILE type header on both HTTP
        /// paths, as MIME_TYPE_XML and MIME_TYPE_XADES collapse to XML. They still differ in which
        /// DSS signed properties are written and in which local signer computeLocalHash configures.
        /// </summary>
        public static string MIME_TYPE_FILE = HTTPMessageConstants.MIME_TYPE_FILE;
        public static string MIME_TYPE_CADES = HTTPMessageConstants.MIME_TYPE_CADES;
        public static string MIME_TYPE_MIME = HTTPMessageConstants.MIME_TYPE_MIME;
        public static string MIME_TYPE_XML = HTTPMessageConstants.MIME_TYPE_XML;
        public static string MIME_TYPE_XADES = HTTPMessageConstants.MIME_TYPE_XADES;
        /// <summary>
        /// MIME_TYPE_HASH tells ToDSS that each stored entry is already a digest, so the entry is
        /// wrapped in DocumentHash unchanged instead of being hashed locally or sent as Base64Data.
        /// The single-message HTTP path also sends this constant as the type whenever local hashing
        /// is on.
        /// </summary>
        public static string MIME_TYPE_HASH = HTTPMessageConstants.MIME_TYPE_HASH;
      
        // Signatue Forms
        public static string SIGNATURE_FORM_ES_T = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-T";
        /// <summary>
        /// SetSignatureForm stores any string without checking it against these values. The form
        /// travels as ns5:SignatureForm in DSS and as the SIGNATURE_FORM header on HTTP, and it is
        /// the last item ParseResponse appends in local-hash mode.
        /// </summary>
        public static string SIGNATURE_FORM_ES_C = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-C";
        public static string SIGNATURE_FORM_ES_X = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-X";
        public static string SIGNATURE_FORM_ES_X_Type1 = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-X-Type1";
        public static string SIGNATURE_FORM_ES_X_Type2 = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-X-Type2";
        public static string SIGNATURE_FORM_ES_X_L = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-X-L";
        public static string SIGNATURE_FORM_ES_X_L_Type1 = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-X-L-Type1";
        public static string SIGNATURE_FORM_ES_X_L_Type2 = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-X-L-Type2";
        public static string SIGNATURE_FORM_ES_A = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-A";
        public static string SIGNATURE_FORM_ES_A_Type1 = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-A-Type1";
        public static string SIGNATURE_FORM_ES_A_Type2 = "urn:oasis:names:tc:dss:1.0:profiles:AdES:forms:ES-A-Type2";
        
        // ETSI Signed Properties
        public static string SIGNED_PROPERTY_SIGNING_TIME = "urn:oasis:names:tc:dss:1.0:profiles:AdES:SigningTime";
        /// <summary>
        /// In ToDSS each enabled property becomes a Property whose Identifier text is one of these
        /// strings. Signing time and content time stamp carry no Value. Production place, signer
        /// role, data object format and commitment add a Value, written as nested XAdES XML for XML
        /// documents and as Base64 DER for FILE documents.
        /// </summary>
        public static string SIGNED_PROPERTY_COMMITMENT_TYPE_INDICATION = "urn:oasis:names:tc:dss:1.0:profiles:AdES:CommitmentTypeIndication";
        public static string SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE = "urn:oasis:names:tc:dss:1.0:profiles:AdES:SignatureProductionPlace";
        public static string SIGNED_PROPERTY_SIGNER_ROLE = "urn:oasis:names:tc:dss:1.0:profiles:AdES:SignerRole";
        public static string SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP = "urn:oasis:names:tc:dss:1.0:profiles:AdES:AllDataObjectsTimeStamp";
        public static string SIGNED_PROPERTY_DATA_OBJECT_FORMAT = "urn:oasis:names:tc:dss:1.0:profiles:AdES:DataObjectFormat";

        // ETSI Unsigned Properties
        public static string UNSIGNED_PROPERTY_COUNTER_SIGNATURE = "urn:oasis:names:tc:dss:1.0:profiles:dallanix:CounterSignature";
        
        // CMS & CAdES Properties
        public static string PROOF_OF_ORIGIN = "http://uri.etsi.org/01903/v1.2.2#ProofOfOrigin";
        public static string PROOF_OF_RECEIPT = "http://uri.etsi.org/01903/v1.2.2#ProofOfReceipt";
        public static string PROOF_OF_DELIVERY = "http://uri.etsi.org/01903/v1.2.2#ProofOfDelivery";
        public static string PROOF_OF_SENDER = "http://uri.etsi.org/01903/v1.2.2#ProofOfSender";
        public static string PROOF_OF_APPROVAL = "http://uri.etsi.org/01903/v1.2.2#ProofOfApproval";
        public static string PROOF_OF_CREATION = "http://uri.etsi.org/01903/v1.2.2#ProofOfCreation";
        
        // Commitment Type Identifiers
        public static string PROOF_OF_ORIGIN_OID = "1.2.840.113549.1.9.16.6.1";
        public static string PROOF_OF_RECEIPT_OID = "1.2.840.113549.1.9.16.6.2";
        public static string PROOF_OF_DELIVERY_OID = "1.2.840.113549.1.9.16.6.3";
        public static string PROOF_OF_SENDER_OID = "1.2.840.113549.1.9.16.6.4";
        public static string PROOF_OF_APPROVAL_OID = "1.2.840.113549.1.9.16.6.5";
        public static string PROOF_OF_CREATION_OID = "1.2.840.113549.1.9.16.6.6";
        
        // XML Signature Mode
        public static string SIGNATURE_MODE_ENVELOPING = "ENVELOPING";
        /// <summary>
        /// Mode values reach only the local signers that computeLocalHash builds. Neither ToDSS nor
        /// the HTTP builders write m_strSignatureMode.
        /// </summary>
        public static string SIGNATURE_MODE_ENVELOPED = "ENVELOPED";
        public static string SIGNATURE_MODE_DETACHED = "DETACHED";

        // XML Signature Type
        public static string XML_SIG_XADES = "XML_SIG_XADES";
        public static string XML_SIG_XADES_T = "XML_SIG_XADES_T";
        public static string XML_SIG_XADES_C = "XML_SIG_XADES_C";
        public static string XML_SIG_XADES_X_TYPE1 = "XML_SIG_XADES_X_TYPE1";
        public static string XML_SIG_XADES_X_L_TYPE1 = "XML_SIG_XADES_X_L_TYPE1";

        // File Signature Type
        public static string FILE_SIG_CADES = "FILE_SIG_CADES";
        public static string FILE_SIG_CADES_T = "FILE_SIG_CADES_T";
        public static string FILE_SIG_CADES_C = "FILE_SIG_CADES_C";
        public static string FILE_SIG_CADES_X = "FILE_SIG_CADES_X";
        public static string FILE_SIG_CADES_X_L = "FILE_SIG_CADES_X_L";
        public static string FILE_SIG_CADES_A = "FILE_SIG_CADES_A";

        // Class Members

        protected string                                    m_strProfileId;
        
        /// <summary>
        /// The alias and password go into OriginatorKeyInfo in the XML protocol, into KeySelector
        /// in DSS (only when the alias is non-null), and into the alias and password headers on
        /// HTTP.
        /// </summary>
        protected string                                    m_strCertAlias;
        protected string                                    m_strPKCS12Password;

        /// <summary>
        /// Each constructor rejects a null or blank value, so this holds a real string from
        /// construction on. Its value picks the branch in computeLocalHash, ToDSS, both ToHTTP
        /// overloads and IsDocumentSigned.
        /// </summary>
        protected string                                    m_strMimeType;
        
        /// <summary>
        /// Entries are byte arrays kept in insertion order. Index 0 is the only entry read by the
        /// XML protocol, the single-message ToHTTP and IsDocumentSigned. ToDSS and the multipart
        /// builder walk every entry.
        /// </summary>
        protected ArrayList                                 m_listDocToBeSigned = new ArrayList();

        protected string                                    m_strSignatureForm;

        protected string                                    m_strCity;
        protected string                                    m_strStreetAddress;
        protected string                                    m_strStateOrProvince;
        protected string                                    m_strPostalCode;
        protected string                                    m_strCountryName;
        protected string                                    m_strSignerRole;
        /// <summary>
        /// One value serves two encodings. XAdES places it as ns4:MimeType text, while the DSS FILE
        /// branch parses it as an object identifier in CreateCadesDcoumentFormat. For FILE
        /// documents it must therefore be a dotted OID string.
        /// </summary>
        protected string                                    m_strDcoumentFormat;
        protected string                                    m_strMimeTypeAttribute;

        /// <summary>
        /// In local-hash mode ToDSS and both HTTP builders skip the signing-time and content
        /// time-stamp flags. The counter-signature flag is dropped from multipart headers in that
        /// mode but is still sent by ToDSS and the single-message ToHTTP.
        /// </summary>
        private bool                                        m_bSigningTime;
        protected bool                                      m_bContentTimeStamp;
        private bool                                        m_bCounterSignature;
        protected string                                    m_strCommitmentTypeIdentifier;

        /// <summary>
        /// Rebuilt on each local-hash build with one signer per hashed document, in list order;
        /// ToDSS also replaces it with an empty list outside local-hash mode. ParseResponse appends
        /// the whole list to the response input. A signer is added only after its to-be-signed data
        /// is obtained, so a document that fails leaves the list one shorter.
        /// </summary>
        private ArrayList                                   m_signersList;

        /// <summary>
        /// When true, the builders send to-be-signed data instead of document bytes. The DSS body
        /// carries DocumentHash elements, HTTP bodies are typed as a hash, and the signed-property
        /// settings are left out of DSS and HTTP content.
        /// </summary>
        private bool                                        m_bLocalHash;
        private string                                      m_strLocalDigestAlgorithm;
        private string                                      m_strSignaturePaddingScheme;

        /// <summary>
        /// The certificate and chain are given to local signers. The certificate alone is also sent
        /// on both HTTP paths as the SIGNING_CERTIFICATE header, made by Base64-encoding
        /// GetRawCertData.
        /// </summary>
        private X509Certificate2                            m_objSignerCert;
        private X509Certificate2Collection                  m_objSignerCertChain;
        private string                                      m_strSignatureMode;
        private bool                                        m_bSignatureHash;
        /// <summary>
        /// The CRL and OCSP lists are handed only to the CMS signers in the FILE and CADES branches
        /// of computeLocalHash. No builder sends them.
        /// </summary>
        private List<byte[]>                                m_objCRLs;
        private List<byte[]>                                m_objOcspResponses;

        private string                                      m_strSignaturePolicyOID;
        private string                                      m_strSignaturePolicyURI;
        private string                                      m_strSignaturePolicyUserNotice;
        /// <summary>
        /// In getPolicyDocument, explicit policy bytes take priority over a download from
        /// m_strSignaturePolicyURI.
        /// </summary>
        private byte[]                                      m_byteArrPolicyDocument;

        /// <summary>
        /// Used by ToDSS, by local XML and XADES signers, and by the multipart path for XML and
        /// XADES documents only. The single-message ToHTTP never sends it.
        /// </summary>
        private string                                      m_strSigningElementName;
        private string                                      m_strXmlObjectID;

        protected string                                    m_strUserID;
        private string                                      m_strTransactionID;

        protected byte[]                                    m_byteArrSamlAssertion;
        protected string                                    m_strDataToBeDisplayed;
        protected string                                    m_strDocumentID;
        protected string                                    m_strDocumentName;

        /// <summary>
        /// When this is non-null and non-empty, ParseResponse appends it together with
        /// m_strVerificationProfile. Otherwise ParseResponse derives an address from m_objUri and
        /// appends no profile.
        /// </summary>
        private string                                      m_strVerificationServiceAddress;
        private string                                      m_strVerificationProfile;
        
        /// <summary>
        /// Parsed from the URL given to Send and read back by ParseResponse to build the default
        /// verification address. ParseResponse therefore depends on Send having set it first.
        /// </summary>
        private Uri                                         m_objUri;

        /// <summary>
        /// Authorisations are stored as strings decoded from UTF-8. Both XML builders write them as
        /// element text. The multipart builder encodes each string back to UTF-8 and sends it as
        /// its own part.
        /// </summary>
        protected ArrayList                                 m_listSignedAuthorisation = new ArrayList();

        // Class Constructors
        
        /// <summary>
        /// This constructor is used for generating ADSS Client API request for signing a document read from a file.
        /// This constructor is used for sign only single document.
        /// </summary>
        /// <param name="a_strOriginatorId">Client ID</param> 
        /// <param name="a_strFilePath">Document path</param>
        /// <param name="a_strMimeType">Document mime-type</param>
        public SigningRequest( string a_strOriginatorId,
                               string a_strFilePath,
                               string a_strMimeType ) : base ( a_strOriginatorId )
        {
            // The base constructor has already run with this ID, so these checks only decide
            // whether construction completes. A blank value such as three spaces trims to "" and
            // is rejected just like null.
            if ( a_strOriginatorId == null || a_strOriginatorId.Trim().Equals( "" ) )
            {
              throw new Exception( "client id is required" );
            }
            if ( a_strMimeType == null || a_strMimeType.Trim().Equals( "" ) )
            {
              throw new Exception( "document mimetype is required" );
            }
            // The checks run in a fixed order: client ID, then mime type, then path. With several
            // bad arguments, the first failure decides the message, and ReadFile is reached only
            // after all three checks pass.
            if ( a_strFilePath == null || a_strFilePath.Trim().Equals( "" ) )
            {
              throw new Exception( "document file path is required" );
            }

            m_strMimeType = a_strMimeType;
            // The file content is read here, at construction time, and becomes the first document.
            m_listDocToBeSigned.Add( Util.Util.ReadFile( a_strFilePath ) );
        }

        /// <summary>
        /// This constructor is used for generating ADSS Client API request for signing a document given as byte array.
        /// This constructor is used for sign only single document.
        /// </summary>
        /// <param name="a_strOriginatorId">Client ID</param>
        /// <param name="a_byteDocToBeSigned">Document bytes</param>
        /// <param name="a_strMimeType">Document mime-type</param>
        public SigningRequest( string a_strOriginatorId,
                               byte[] a_byteDocToBeSigned,
                               string a_strMimeType ) : base ( a_strOriginatorId )
        {
          if ( a_strOriginatorId == null || a_strOriginatorId.Trim().Equals( "" ) )
          {
              throw new Exception( "client id is required" );
          }
          if ( a_strMimeType == null || a_strMimeType.Trim().Equals( "" ) )
          {
              throw new Exception( "document mimetype is required" );
          }
          // An empty array is rejected along with null, so the list never starts with a
          // zero-length document. AddDocument has no such check.
          if ( a_byteDocToBeSigned == null || a_byteDocToBeSigned.Length <= 0 )
          {
              throw new Exception( "document data is required" );
          }

          m_strMimeType = a_strMimeType;
          // The caller's array is stored by reference, not copied. Changing its bytes before Send
          // changes what gets hashed or sent.
          m_listDocToBeSigned.Add( a_byteDocToBeSigned );
        }

        /// <summary>
        /// This constructor is used for generating ADSS Client API request for signing a document read from a stream.
        /// This constructor is used for sign only single document.
        /// </summary>
        /// <param name="a_strOriginatorId">Client ID</param>
        /// <param name="a_objIS">Document stream</param>
        /// <param name="a_strMimeType">Document mime-type</param>
        public SigningRequest( string a_strOriginatorId,
                               Stream a_objIS,
                               string a_strMimeType ) : base ( a_strOriginatorId )
        {
          if ( a_strOriginatorId == null || a_strOriginatorId.Trim().Equals( "" ) )
          {
              throw new Exception( "client id is required" );
          }
          if ( a_strMimeType == null || a_strMimeType.Trim().Equals( "" ) )
          {
              throw new Exception( "document mimetype is required" );
          }
          // Reading Length requires a stream that supports seeking. A stream that cannot report
          // its length throws NotSupportedException here instead of producing the "document stream
          // is required" message. A zero-length stream is rejected.
          if ( a_objIS == null || a_objIS.Length <= 0 )
          {
              throw new Exception( "document stream is required" );
          }

          m_strMimeType = a_strMimeType;
          // The stream is read during construction and its bytes become the first document. This
          // class does not dispose the stream, so the caller keeps ownership of it.
          m_listDocToBeSigned.Add( Util.Util.ReadStream( a_objIS ) );
        }

        // Class Public Methods

        /// <summary>
        /// This method is used for adding multiple documents in SigningRequest, in case of BatchSigning or MultiDocument Signing.
        /// </summary>
        /// <param name="a_strFilePath"> Document saving path.</param>
        public void AddDocument( string a_strFilePath )
        {
            // Unlike the constructors, neither overload validates its input; the path goes
            // straight to ReadFile. A second document moves HTTP-mode sending to multipart and
            // adds a second entry to the DSS InputDocuments.
            byte[] arr_document = Util.Util.ReadFile( a_strFilePath );
            m_listDocToBeSigned.Add( arr_document );
        }

        /// <summary>
        /// This method is used for adding multiple documents in SigningRequest, in case of BatchSigning or MultiDocument Signing.
        /// </summary>
        /// <param name="a_byteDocToBeSigned"> Document save bytes.</param>
        public void AddDocument( byte[] a_byteDocToBeSigned )
        {
            // A null entry is accepted here. Outside local-hash mode, Convert.ToBase64String
            // throws ArgumentNullException when ToDSS reaches that entry.
            m_listDocToBeSigned.Add( a_byteDocToBeSigned );
        }

        /// <summary>
        /// This method is used for adding certificateAlias in SigningRequest.
        /// </summary>
        /// <param name="a_strCertAlias">Alias of certifiacte</param>
        public void SetCertificateAlias(string a_strCertAlias)
        {
            // A null alias removes KeySelector from the DSS body. The XML protocol still writes an
            // Alias element, left empty because WriteString writes nothing for null.
            m_strCertAlias = a_strCertAlias;
        }
                
        /// <summary>
        /// This method is used to add Signed Authorization in SigningRequest. 
        /// This method is used to add path of signed authorization XML.
        /// </summary> 
        /// <param name="a_strFilePath">Signed Authorisation xml file path</param>
        public void AddSignedAuthorisation( string a_strFilePath )
        {
            byte[] arr_authorizatioinData = Util.Util.ReadFile( a_strFilePath );
            // Encoding.UTF8.GetString keeps a byte-order mark as the character U+FEFF. A file
            // saved with a BOM therefore yields a string that starts with that character, and it
            // is carried into the request text.
            m_listSignedAuthorisation.Add( Encoding.UTF8.GetString( arr_authorizatioinData ) );
        }

        /// <summary>
        /// This method is used to add Signed Authorization in SigningRequest. 
        /// This method is used to add bytes of signed authorization XML.
        /// </summary> 
        /// <param name="a_byteAuthorizatioinData">Signed Authorisation xml save bytes</param>
        public void AddSignedAuthorisation( byte[] a_byteAuthorizatioinData )
        {
            // A null array makes GetString throw ArgumentNullException at this call, before
            // anything is added to the list.
            m_listSignedAuthorisation.Add( Encoding.UTF8.GetString( a_byteAuthorizatioinData ) );
        }

        /// <summary>
        /// This method is used to add Signed Authorization in SigningRequest. 
        /// This method is used to add Signed Authorization XML Data.
        /// </summary> 
        /// <param name="a_docAuthorizatioinData">XML Document contanis Signed Authorisation</param>
        public void AddSignedAuthorisation( XmlDocument a_docAuthorizatioinData )
        {
            // Goes through Util.Util.XmlToByte and the byte overload, so the document is stored
            // the same way as for the other overloads: as a string decoded from UTF-8.
            AddSignedAuthorisation( Util.Util.XmlToByte( a_docAuthorizatioinData ) );
        }

        /// <summary>
        /// This method is used for adding city in SigningRequest. 
        /// </summary>
        /// <param name="a_strCity">City</param>
        public void SetCity( string a_strCity )
        {
            // City and street address appear only in the XAdES production place, in local XADES
            // signers and in HTTP headers. The CAdES production place built in ToDSS, and the
            // CADES local signer, carry only state, postal code and country.
            m_strCity = a_strCity;
        }

        /// <summary>
        /// This method is used for adding street address in SigningRequest. 
        /// </summary>
        /// <param name="a_strStreetAddress">Street address</param>
        public void SetStreetAddress( string a_strStreetAddress )
        {
            m_strStreetAddress = a_strStreetAddress;
        }

        /// <summary>
        /// This method is used for adding State Or Province in SigningRequest.
        /// </summary>
        /// <param name="a_strStateOrProvince">State Or Province</param>
        public void SetStateOrProvince( string a_strStateOrProvince )
        {
            m_strStateOrProvince = a_strStateOrProvince;
        }

        /// <summary>
        /// This method is used for adding Postal Code in SigningRequest. 
        /// </summary>
        /// <param name="a_strPostalCode">Postal Code</param>
        public void SetPostalCode( string a_strPostalCode )
        {
            m_strPostalCode = a_strPostalCode;
        }

        /// <summary>
        /// This method is used for adding Country Name in SigningRequest. 
        /// </summary>
        /// <param name="a_strCountryName">Country Name</param>
        public void SetCountryName( string a_strCountryName )
        {
            m_strCountryName = a_strCountryName;
        }

        /// <summary>
        /// This method is used for adding Signer Role in SigningRequest. 
        /// </summary>
        /// <param name="a_strSignerRole">Signer Role</param>
        public void SetSignerRole( string a_strSignerRole )
        {
            // Written as a single ns4:Role element for XML documents. For FILE documents it
            // becomes one GeneralString inside the DER structure built by CreateCadesSignerRole.
            m_strSignerRole = a_strSignerRole;
        }

        /// <summary>
        /// This method is used for adding Signature Policy Id in SigningRequest. 
        /// </summary>
        /// <param name="a_strSignaturePolicyOID">Identifier of Signature Policy</param>
        [Obsolete( "Deprecated. As of release 4.8.2, replaced by SetSignaturePolicyOID(String a_strSignaturePolicyOID)", false )]
        public void setSignaturePolicyOID( String a_strSignaturePolicyOID )
        {
            // Writes the same field as SetSignaturePolicyOID, so whichever of the two is called
            // last wins.
            m_strSignaturePolicyOID = a_strSignaturePolicyOID;
        }

        /// <summary>
        /// This method is used for adding Signature Policy Id in SigningRequest. 
        /// </summary>
        /// <param name="a_strSignaturePolicyOID">Identifier of Signature Policy</param>
        public void SetSignaturePolicyOID( String a_strSignaturePolicyOID )
        {
            // The policy OID, URI, user notice and document are read only by the CADES branch of
            // computeLocalHash. They have no effect outside local-hash signing of CADES documents.
            m_strSignaturePolicyOID = a_strSignaturePolicyOID;
        }

        /// <summary>
        /// This method is used for adding Signature Policy URI in SigningRequest.
        /// </summary>
        /// <param name="a_strSignaturePolicyURI">URI to download Signature Policy</param>
        [Obsolete( "Deprecated. As of release 4.8.2, replaced by SetSignaturePolicyURI(String a_strSignaturePolicyURI)", false )]
        public void setSignaturePolicyURI( String a_strSignaturePolicyURI )
        {
            m_strSignaturePolicyURI = a_strSignaturePolicyURI;
        }

        /// <summary>
        /// This method is used for adding Signature Policy URI in SigningRequest.
        /// </summary>
        /// <param name="a_strSignaturePolicyURI">URI to download Signature Policy</param>
        public void SetSignaturePolicyURI( String a_strSignaturePolicyURI )
        {
            // When no policy bytes were set, a non-empty URI makes getPolicyDocument download from
            // it during local CADES hashing, once for every document hashed.
            m_strSignaturePolicyURI = a_strSignaturePolicyURI;
        }

        /// <summary>
        /// This method is used to specify the User Notice associated with Signature Policy in SigningRequest. 
        /// </summary>
        /// <param name="a_strSignaturePolicyUserNotice">User Notice of Signature Policy</param>
        [Obsolete( "Deprecated. As of release 4.8.2, replaced by SetSignaturePolicyUserNotice(String a_strSignaturePolicyUserNotice)", false )]
        public void setSignaturePolicyUserNotice( String a_strSignaturePolicyUserNotice )
        {
            m_strSignaturePolicyUserNotice = a_strSignaturePolicyUserNotice;
        }

        /// <summary>
        /// This method is used to specify the User Notice associated with Signature Policy in SigningRequest. 
        /// </summary>
        /// <param name="a_strSignaturePolicyUserNotice">User Notice of Signature Policy</param>
        public void SetSignaturePolicyUserNotice( String a_strSignaturePolicyUserNotice )
        {
            m_strSignaturePolicyUserNotice = a_strSignaturePolicyUserNotice;
        }

        /// <summary>
        /// This method is used to add Policy Document in SigningRequest.
        /// </summary>
        /// <param name="a_byteArrPolicyDocument">Policy Document content bytes</param>
        [Obsolete( "Deprecated. As of release 4.8.2, replaced by SetPolicyDocument(byte[] a_byteArrPolicyDocument)", false )]
        public void setPolicyDocument( byte[] a_byteArrPolicyDocument )
        {
            m_byteArrPolicyDocument = a_byteArrPolicyDocument;
        }

        /// <summary>
        /// This method is used to add Policy Document in SigningRequest.
        /// </summary>
        /// <param name="a_byteArrPolicyDocument">Policy Document content bytes</param>
        public void SetPolicyDocument( byte[] a_byteArrPolicyDocument )
        {
            // A null or empty array counts as unset, so getPolicyDocument then falls back to the
            // URI.
            m_byteArrPolicyDocument = a_byteArrPolicyDocument;
        }

        /// <summary>
        /// XML request element name on which signing is required and element should contains ID_ atrribute with OBJECT ID.
        /// If XML request contains signing element name, signatue is placed in that element.
        /// If request contains signing element name as NULL, signature is placed in root element.
        /// </summary> 
        /// <param name="a_strSigningElementName">XML Request element name or NULL</param> 
        public void SetSigningElementName( string a_strSigningElementName )
        {
            // ToDSS writes SigningElementName only when the value is non-empty. The multipart
            // header and the local XML signers accept any non-null value, including an empty
            // string.
            m_strSigningElementName = a_strSigningElementName;
        }

        /// <summary>
        /// XMl request Document should contain the object_id attribute for signing.
        /// </summary>
        /// <param name="a_strXmlObjectID">objectId from XML document</param> 
        public void SetXmlObjectID( string a_strXmlObjectID )
        {
            // Outside local-hash mode this is sent as the XML_DOC_OBJECT_ID header on both HTTP
            // paths, and it is always given to local XML and XADES signers. Neither ToDSS nor the
            // XML protocol carries it.
            m_strXmlObjectID = a_strXmlObjectID;
        }

        /// <summary>
        /// This method is used to add UserID in SigningRequest.
        /// </summary>
        /// <param name="a_strUserID">UserID</param>
        public void SetUserID( string a_strUserID )
        {
            // The user ID, transaction ID, document ID, document name and display data reach the
            // server only as HTTP headers. Neither ToXML nor ToDSS writes them.
            m_strUserID = a_strUserID;
        }

        /// <summary>
        /// This method is used to add TransactionID in SigningRequest.
        /// </summary>
        /// <param name="a_strTransactionID">TransactionID</param>
        public void SetTransactionID( string a_strTransactionID )
        {
            m_strTransactionID = a_strTransactionID;
        }

        /// <summary>
        /// This method is used to add Saml Assertion bytes in the SigningRequest.
        /// </summary>
        /// <param name="a_byteArrSamlAssertion">Saml Assertion bytes</param>
        public void SetSamlAssertion( byte[] a_byteArrSamlAssertion )
        {
            // Both HTTP paths send this Base64-encoded as a header when it is non-empty, and local
            // XADES signers also receive it only then. Local FILE and CADES signers receive it
            // whenever it is non-null, as the ASCII bytes of its Base64 text.
            m_byteArrSamlAssertion = a_byteArrSamlAssertion;
        }

        /// <summary>
        /// This method is used to add Data To Be Displayed in SigningRequest.
        /// </summary>
        /// <param name="a_strDataToBeDisplayed">Data To Be Displayed</param>
        public void SetDataToBeDisplayed( string a_strDataToBeDisplayed )
        {
            m_strDataToBeDisplayed = a_strDataToBeDisplayed;
        }

        /// <summary>
        /// This method is used to add DocumentID in SigningRequest.
        /// </summary>
        /// <param name="a_strDocumentID">DocumentID</param>
        public void SetDocumentID( string a_strDocumentID )
        {
            // The single-message ToHTTP skips empty strings for document ID, document name and
            // display data. The multipart builder sends any non-null value, including an empty
            // one.
            m_strDocumentID = a_strDocumentID;
        }

        /// <summary>
        /// This method is used to add Document Name in SigningRequest.
        /// </summary>
        /// <param name="a_strDocumentName">Document Name</param>
        public void SetDocumentName( string a_strDocumentName )
        {
            m_strDocumentName = a_strDocumentName;
        }

        /// <summary>
        /// This method is used for adding Document format in SigningRequest.
        /// </summary> 
        /// <param name="a_strDocumentFormat">Document format</param>
        public void SetDocumentFormat( string a_strDocumentFormat )
        {
            // Enables the data object format property in ToDSS and the DATA_OBJECT_FORMAT header
            // outside local-hash mode. It is also passed to every local signer, whether or not it
            // is null.
            m_strDcoumentFormat = a_strDocumentFormat;
        }

        /// <summary>
        /// This method is used for adding Mime Type Attribute in SigningRequest.
        /// </summary> 
        /// <param name="a_strMimeTypeAttribute">Mime Type Attribute</param>
        public void SetMimeTypeAttribute( string a_strMimeTypeAttribute )
        {
            // Sent only as the SIGNED_PROPERTY_MIME_TYPE header outside local-hash mode, and given
            // to local XADES, FILE and CADES signers. Setting it alone does not open the DSS
            // Properties block.
            m_strMimeTypeAttribute = a_strMimeTypeAttribute;
        }

        /// <summary>
        /// This method is used to enable/disable local hash computation. By enabling this method SigningRequest shows that
        /// Document will be hashed locally.
        /// </summary> 
        /// <param name="a_bLocalHash">"true" if document data is to be hashed locally, otherwise "FALSE"</param>
        public void SetLocalHash( bool a_bLocalHash )
        {
            // Must be chosen before the first ToXML call, because a cached document is returned
            // unchanged. ParseResponse also checks it to decide whether signers and verification
            // details are appended.
            m_bLocalHash = a_bLocalHash;
        }

        /// <summary>
        /// This method is used to add Local Digest algorithm in SigningRequest which indicates the hash algorithm to be used during signing.
        /// </summary> 
        /// <param name="a_strDigestAlgo">Hash algorithm OID</param>
        public void SetLocalDigestAlgorithm( String a_strDigestAlgo )
        {
            // The digest algorithm and the padding scheme reach local signers only when they are
            // non-null. Leaving them unset keeps whatever default the signer object has.
            m_strLocalDigestAlgorithm = a_strDigestAlgo;
        }

        /// <summary>
        /// This method is used to add SignaturePaddingScheme in SigningRequest. 
        /// </summary> 
        /// <param name="a_strSignaturePaddingScheme">Padding scheme OID for signature</param>
        public void SetSignaturePaddingScheme( String a_strSignaturePaddingScheme )
        {
            m_strSignaturePaddingScheme = a_strSignaturePaddingScheme;
        }

        /// <summary>
        /// This method is used to add Signer Certificate in SigningRequest.
        /// </summary> 
        /// <param name="a_objSignerCert">Signer Certificate</param>
        public void SetSignerCertificate( X509Certificate2 a_objSignerCert )
        {
            // All certificate setters write this one field, so whichever setter ran last supplies
            // the certificate.
            m_objSignerCert = a_objSignerCert;
        }
        
        /// <summary>
        /// This method is used to add verificaiton service address in SigningRequest.
        /// When used to verify local hash mode signatures.
        /// </summary> 
        /// <param name="a_strVerificationServiceAddress">Verificaiton service address</param>
        public void setVerificationServiceAddress( String a_strVerificationServiceAddress )
        {
            // An empty string counts as unset, so ParseResponse then falls back to the address
            // derived from the send URL.
            m_strVerificationServiceAddress = a_strVerificationServiceAddress;
        }
        
        /// <summary>
        /// This method is used to add verificaiton profile ID that is to be used for verifying local hash mode signatures.
        /// </summary> 
        /// <param name="a_strVerificationProfile">Verificaiton profile ID</param>
        public void setVerificationProfile( String a_strVerificationProfile )
        {
            m_strVerificationProfile = a_strVerificationProfile;
        }

        /// <summary>
        /// This method is used to add signer certificate in SigningRequest.
        /// </summary> 
        /// <param name="a_strCertPath">Signer certificate path</param>
        [Obsolete( "Deprecated. As of release 4.8.2, replaced by SetSignerCertificate(String a_strCertPath)", false )]
        public void setSignerCertificate( String a_strCertPath )
        {
            // X509Certificate2 reads the file at call time and throws CryptographicException if
            // the file cannot be read as a certificate.
            m_objSignerCert = new X509Certificate2( a_strCertPath );
        }

        /// <summary>
        /// This method is used to add signer certificate in SigningRequest.
        /// </summary> 
        /// <param name="a_strCertPath">Signer certificate path</param>
        public void SetSignerCertificate( String a_strCertPath )
        {
            // Loads the certificate eagerly, like the obsolete overload, so a bad path fails here
            // rather than at send time.
            m_objSignerCert = new X509Certificate2( a_strCertPath );
        }

        /// <summary>
        /// This method is used to add signer certificate chain in SigningRequest.
        /// </summary> 
        /// <param name="a_objSignerCertChain">Signer certificate chain</param>
        public void SetSignerCertificateChain( X509Certificate2Collection a_objSignerCertChain )
        {
            // Given unchanged to every local signer. No builder sends the chain to the server.
            m_objSignerCertChain = a_objSignerCertChain;
        }

        /// <summary>
        /// This method is used to set signature mode in the client request.
        /// </summary> 
        /// <param name="a_strMode">signature mode</param>
        public void SetSignatureMode( String a_strMode )
        {
            m_strSignatureMode = a_strMode;
        }

        /// <summary>
        /// This method is used to set signature hash in the client request.
        /// </summary> 
        /// <param name="a_bHash">true to sign the hash value of the document</param>
        public void SetSignatureHash( bool a_bHash )
        {
            // Passed to every local signer through SetSignHash. It has no effect on DSS or HTTP
            // content outside local-hash mode.
            m_bSignatureHash = a_bHash;
        }

        /// <summary>
        /// This method is used to set OCSP responses as revocation information.
        /// </summary> 
        /// <param name="a_objOcspResponses">Revocation information as collection of bytes</param>
        public void SetRevocationInformationOCSP( List<byte[]> a_objOcspResponses )
        {
            // The list is stored by reference and handed to the FILE and CADES local signers; a
            // null list is passed on as null.
            m_objOcspResponses = a_objOcspResponses;
        }

        /// <summary>
        /// This method is used to set CRLs as revocation information.
        /// </summary> 
        /// <param name="a_objCRLs">Revocation information as collection of bytes</param>
        public void SetRevocationInformationCRL( List<byte[]> a_objCRLs )
        {
            m_objCRLs = a_objCRLs;
        }
        
        /// <summary>
        /// This method is used to set request for content time stamp.
        /// </summary> 
        /// <param name="a_bContentTimeStamp">true is required for include content time stamp.</param>
        public void RequestContentTimeStamp( bool a_bContentTimeStamp )
        {
            // Adds the AllDataObjectsTimeStamp property in ToDSS and a matching header on HTTP,
            // but only outside local-hash mode.
            m_bContentTimeStamp = a_bContentTimeStamp;
        }

        /// <summary>
        /// This method is used to set request signature for signing time.
        /// </summary> 
        /// <param name="a_bSigningTime">true if requested to include signing time.</param>
        public void RequestSigningTime( bool a_bSigningTime )
        {
            // Like the content time stamp, the signing-time request is written only outside
            // local-hash mode. In ToDSS it becomes a Property that has an Identifier and no Value.
            m_bSigningTime = a_bSigningTime;
        }

        /// <summary>
        /// This method is used to request a counter signature.
        /// </summary> 
        /// <param name="a_bCounterSignature">true if a counter signature is requested.</param>
        [Obsolete( "Deprecated. As of release 4.8.2, replaced by RequestCounterSignature(bool a_bCounterSignature)", false )]
        public void requestCounterSignature( bool a_bCounterSignature )
        {
            m_bCounterSignature = a_bCounterSignature;
        }

        /// <summary>
        /// This method is used to request a counter signature.
        /// </summary> 
        /// <param name="a_bCounterSignature">true if a counter signature is requested.</param>
        public void RequestCounterSignature( bool a_bCounterSignature )
        {
            // Delegates to the obsolete setter, which writes m_bCounterSignature, so both names
            // have the same effect.
            requestCounterSignature( a_bCounterSignature );
        }

        /// <summary>
        /// This method is used to set commitment type identifier.
        /// </summary> 
        /// <param name="a_strCommitmentTypeIdentifier">Commitment type identifier</param>
        public void SetCommitmentTypeIdentifier( string a_strCommitmentTypeIdentifier )
        {
            // Stored as given. Only the DSS FILE branch converts it, and
            // createCadesCommitmentTypeIdentifier returns null for anything other than the six
            // PROOF_OF_* URIs. The XAdES and HTTP paths send the raw string.
            m_strCommitmentTypeIdentifier = a_strCommitmentTypeIdentifier;
        }

        /// <summary>
        /// This method is used to add profileId in the client request.
        /// </summary>
        /// <param name="a_strProfileId">profileId</param>
        public void SetProfileId( string a_strProfileId )
        {
            // Written as the Profile attribute in both XML forms and as the PROFILE_ID header. The
            // multipart builder skips a null value, while the single-message path passes it to
            // SetHeader.
            m_strProfileId = a_strProfileId;
        }

        /// <summary>
        /// This method is used to add password for the certificate in the client request.
        /// </summary>
        /// <param name="a_strPKCS12Password">certificate password</param>
        public void SetCertificatePassword( string a_strPKCS12Password )
        {
            // In DSS, a null or empty password makes KeySelector use a plain xmldsig KeyName
            // without a password. The XML protocol always writes a Password element, which is
            // empty when the password is null.
            m_strPKCS12Password = a_strPKCS12Password;
        }

        /// <summary>
        /// Receives the list built by Send: the reply object followed by the request mode. In
        /// local-hash mode it extends that list. With a verification address set, the list becomes
        /// seven items (reply, mode, signers, address, profile, originator, form). Without one it
        /// becomes six, with the derived address in place of address and profile.
        /// </summary>
        protected override API.Response ParseResponse( object a_objDocument)
        {  
            ArrayList arrResponse = (ArrayList)a_objDocument;

            if ( m_bLocalHash )
            {
                // Appends the list from the most recent build. For it to be non-null, a builder
                // must have run in local-hash mode.
                arrResponse.Add(m_signersList);
                
                if ( m_strVerificationServiceAddress != null 
                     && !m_strVerificationServiceAddress.Equals( "" ) )
                {
                   arrResponse.Add( m_strVerificationServiceAddress ); 
                   arrResponse.Add( m_strVerificationProfile );
                   arrResponse.Add( m_strOriginatorId ); 
                   arrResponse.Add( m_strSignatureForm );
                }
                else
                {
                    // With no configured address, the verification URL reuses the scheme, host and
                    // port of the signing URL. Uri.Port supplies the scheme default when the URL
                    // has no port, so an https URL without a port yields :443 here.
                    arrResponse.Add( m_objUri.Scheme + "://"
                                      + m_objUri.Host + ":"
                                      + m_objUri.Port + "/adss/verification/dss" );
                    arrResponse.Add( m_strOriginatorId );
                    arrResponse.Add( m_strSignatureForm );
                }
            }

            // m_objResponseSigningCertificates comes from the base class and is passed on
            // unchanged. Parse then reads the list assembled above.
            SigningResponse objResponse = new SigningResponse( m_objResponseSigningCertificates );
            objResponse.Parse(arrResponse);
            return objResponse;
        }

        /// <summary>
        /// This method is used for adding signature form in SigningRequest.
        /// </summary> 
        /// <param name="a_strSignatureForm">Signature Form</param>
        public void SetSignatureForm( String a_strSignatureForm )
        {
            m_strSignatureForm = a_strSignatureForm;
        }

        /// <summary>
        /// Every failure caught in Send is routed here. Callers therefore receive a SigningResponse
        /// carrying the message and the exception instead of a thrown exception.
        /// </summary>
        protected override API.Response ParseResponse( string a_strErrorMessage, Exception ex )
        {
           return new SigningResponse( a_strErrorMessage, ex );
        }

        /// <summary>
        /// This method is used to send SigningRequest to the server.
        /// </summary>
        /// <param name="a_strURL">URL on which request to be sent</param>
        /// <returns></returns>
        public override API.Response Send( String a_strURL )
        {
            // Declared outside the try so that the finally block can dispose it. It is created
            // only on the multipart path.
            SigningHttpConnection objSigningHttpConnection = null;
            try
            {
                if ( a_strURL != null )
                {
                    // A malformed URL makes the Uri constructor throw UriFormatException, which
                    // the outer catch turns into an error response. The parsed Uri is kept for
                    // ParseResponse.
                    m_objUri = new Uri( a_strURL );
                    ArrayList arrMessages = new ArrayList();
                        
                    // Any mode other than HTTP sends XML. ToXML yields the XML protocol body in
                    // XML mode and the DSS body otherwise.
                    if ( m_iRequestMode != HTTP )
                    {
                        XmlDocument doc = this.ToXML();
                    
                        XmlDocument response = null;

                        try
                        {
                            // Errors from XmlSend become an error response here and nothing
                            // further runs, so ParseResponse(list) is reached only with a reply.
                            response = this.XmlSend( doc, a_strURL );
                        }
                        catch ( Exception ex )
                        {
                            return this.ParseResponse( ex.Message, ex );
                        }
                        
                        arrMessages.Add( response );
                    }
                    else
                    {
                        // Exactly one document and no signed authorisations fit a single HTTP
                        // message. ToHTTP() has a body for only the first document and has no
                        // place for authorisations.
                        if ( m_listDocToBeSigned != null
                             && m_listDocToBeSigned.Count == 1
                             && ( m_listSignedAuthorisation == null 
                                  || m_listSignedAuthorisation.Count <= 0 )  )
                        {
                            // HTTP Message
                            HTTPMessage objHTTPMessage = this.ToHTTP();

                            HTTPMessage response = null;
                            try
                            {
                                response = this.HttpSend( objHTTPMessage, a_strURL );
                            }
                            catch ( Exception ex )
                            {
                                    return this.ParseResponse( ex.Message, ex );
                            }
                        
                            arrMessages.Add( response );
                        }
                        else if ( ( m_listDocToBeSigned != null
                                    && m_listDocToBeSigned.Count > 1 ) 
                                  || ( m_listSignedAuthorisation != null
                                       && m_listSignedAuthorisation.Count > 0 ) )
                        {

                            // Create the HTTP connection
                            try
                            {
                                // An InvalidCastException from the cast below, or any failure in
                                // creating the request, is caught by this block and returned as an
                                // error response.
                                HttpWebRequest objHttpWebRequest = (HttpWebRequest)HttpWebRequest.Create(a_strURL);

                                HttpWebResponse objHttpWebResponse = null;

                                objHttpWebRequest.Method = "POST";
                                if ( m_objSslKey != null )
                                {
                                    objHttpWebRequest.ClientCertificates.Add( (X509Certificate)m_objSslKey );
                                }


                                // Create the HttpMultipartComposer object
                                objSigningHttpConnection = new SigningHttpConnection(objHttpWebRequest, objHttpWebResponse);
                                // The response is passed as null. The connection object is shared
                                // by the composer and the parser, and the finally block disposes
                                // it.
                                HttpMultipartComposer objHttpMultipartComposer = new HttpMultipartComposer( objSigningHttpConnection );
                                objHttpMultipartComposer = this.ToHTTP( objHttpMultipartComposer );
                                // Write the request
                                objHttpMultipartComposer.Send();
                                // Parse the response
                                HttpMultipartParser objHttpMultipartParser = new HttpMultipartParser( objSigningHttpConnection );
                                // The parser object itself is the reply item. ParseResponse runs
                                // inside the try, so the parser is consumed before the finally
                                // block disposes the connection.
                                arrMessages.Add( objHttpMultipartParser );
                            }
                            catch ( Exception ex )
                            {
                                return this.ParseResponse( ex.Message, ex );
                            }
                        }
                    }
                    
                    // The request mode always follows the reply as the second item. ParseResponse
                    // appends the local-hash items after it.
                    arrMessages.Add( m_iRequestMode );

                    // A return expression is evaluated before finally runs, so parsing finishes
                    // while the multipart connection is still open.
                    return this.ParseResponse( arrMessages );
                }
                else
                {
                    // A null URL raises this exception. The catch just below returns it as an
                    // error response instead of letting it propagate.
                    throw new Exception( "Server URL is required" );
                }   
            }
            catch ( Exception ex )
            {
                return this.ParseResponse( ex.Message, ex );
            }
            finally
            {
                // Disposal happens on success and on every error path, since each return in the
                // try still passes through finally.
                if ( objSigningHttpConnection != null )
                {
                    objSigningHttpConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// This method is used to convert ADSS Client API Request (SigningRequest) to XML RequestDoc.
        /// </summary> 
        /// <returns>XML of ADSS Client API Request (SigningRequest)</returns>
        public override XmlDocument ToXML()
        {
            try
            {
                // Returns the document cached by an earlier call in either mode. Settings changed
                // after the first build have no effect on what is sent.
                if ( m_objRequestDoc != null )
                {
                    return m_objRequestDoc;
                }

                // The dallanix XML protocol carries only the first document. Additional documents
                // added with AddDocument are ignored in this mode, and they are sent only through
                // the DSS format or the multipart transport.
                if ( m_iRequestMode == XML )
                {
                    // The text is built in a StringBuilder and re-parsed by LoadXml, so the result
                    // is an XmlDocument and not bytes. The declaration is written by hand as a
                    // processing instruction.
                    StringBuilder sw = new StringBuilder();
                    XmlWriterSettings settings = new XmlWriterSettings(); 
                    settings.Encoding = Encoding.UTF8;
                    XmlWriter signer = XmlWriter.Create( sw, settings );

                    signer.WriteProcessingInstruction( "xml", "version=\"1.0\" encoding=\"UTF-8\"" );
                    // The root binds prefix ns3 to the DSS core-schema namespace and declares the
                    // signing protocol namespace as the default. Unprefixed children such as
                    // OriginatorInfo and OriginatorKeyInfo therefore fall in that default
                    // namespace.
                    signer.WriteStartElement( "ns3", "SignRequest", "http://www.docs.oasis-open.org/dss/oasis-dss-1.0-core-schema-cd-02.xsd" );
                    signer.WriteAttributeString( "xmlns", "ns2", null, "http://www.w3.org/2000/09/xmldsig#" );
                    signer.WriteAttributeString( "xmlns", null, null, "http://www.dallanix.com/products/adss/protocol/signing/xml" );

                    signer.WriteAttributeString( "RequestID", m_strRequestId );
                    signer.WriteAttributeString( "Profile", m_strProfileId );

                    // Passing null as the namespace makes XmlWriter resolve ns3 from the
                    // declaration already written on the root.
                    signer.WriteStartElement("ns3", "OptionalInputs", null);
                  
                    signer.WriteStartElement( "OriginatorInfo" );
                    signer.WriteStartElement( "OriginatorID", null );
                    signer.WriteString( m_strOriginatorId );
                    signer.WriteEndElement();

                    // RespondAddress is written as an empty element and m_strRespondAddress is not
                    // used. WriteFullEndElement then closes OriginatorInfo with an explicit end
                    // tag.
                    signer.WriteStartElement("RespondAddress",null);
                    signer.WriteEndElement();
                    signer.WriteFullEndElement();
                    
                    // Alias and password are written even when null, which produces empty
                    // elements, because WriteString writes nothing for null.
                    signer.WriteStartElement( "OriginatorKeyInfo" );
                    signer.WriteStartElement( "Alias", null );
                    signer.WriteString( m_strCertAlias );
                    signer.WriteEndElement();
                    signer.WriteStartElement( "Password", null );
                    signer.WriteString( m_strPKCS12Password );
                    signer.WriteEndElement();
                    signer.WriteFullEndElement();

                    // Authorisations sit inside OptionalInputs. Here ns3 resolves to the
                    // core-schema namespace, whereas in ToDSS the same prefix maps to the
                    // extension namespace.
                    WriteSignedAuthorisations(signer);

                    signer.WriteEndElement();

                    signer.WriteStartElement( "ns3", "InputDocuments", null );

                    // Local-hash mode sends only the first document's to-be-signed data. The
                    // signer list is reset first so that it holds exactly that one signer.
                    if ( m_bLocalHash )
                    {
                        signer.WriteStartElement( "ns3", "DocumentHash", null );
                        signer.WriteStartElement("ns2", "DigestValue", null);
                        byte[] arr_doc = null;
                        m_signersList = new ArrayList();
                        arr_doc = computeLocalHash( (byte[])m_listDocToBeSigned[0] );
                        signer.WriteString( Convert.ToBase64String( arr_doc, 0, arr_doc.Length ) );
                        signer.WriteFullEndElement();
                        signer.WriteEndElement();
                    }
                    else
                    {
                        signer.WriteStartElement( "ns3", "Document", null );
                        signer.WriteStartElement( "ns3", "Base64Data", null );
                        // The MimeType attribute carries the caller's string unchanged, not the
                        // short names used on HTTP.
                        signer.WriteAttributeString( "MimeType", m_strMimeType );
                        byte[] arr_doc = null;
                        arr_doc = (byte[])m_listDocToBeSigned[0];
                        signer.WriteString( Convert.ToBase64String( arr_doc, 0, arr_doc.Length ) );
                        signer.WriteFullEndElement();
                        signer.WriteEndElement();
                        signer.WriteEndElement();
                    }
                    signer.WriteEndElement();


                    // WriteEndDocument closes every element still open, including the SignRequest
                    // root.
                    signer.WriteEndDocument();

                    signer.Flush();
                    signer.Close();
                    
                    m_objRequestDoc = new XmlDocument();
                    // Because the document is cached, a later Send in XML mode reuses it,
                    // including any local hash computed during this call.
                    m_objRequestDoc.LoadXml( sw.ToString() );

                    return m_objRequestDoc;
                }
                else
                {
                    return this.ToDSS();
                }
            }
            catch ( Exception ex )
            {
               throw ex;
            }
        }


        /// <summary>
        /// Builds a local signer for one document and returns the bytes to be signed remotely. XML
        /// and XADES documents use ASC_XmlSignature, while FILE and CADES documents use
        /// ASC_CmsSignature. Each call appends this document's signer to m_signersList; every
        /// caller starts a new list before hashing its documents, so it holds one signer per
        /// document in list order. Mime types are compared case-insensitively. Any
        /// other mime type returns null and records no signer, and the Base64 conversion in the
        /// callers then throws.
        /// </summary>
        private byte[] computeLocalHash( byte[] a_byteData )
        {
            byte[] arr_hash = null;

            // The XML branch applies the digest, padding, certificates, format, mode, element name
            // and object ID. It sets no location, signer role or SAML assertion; among the XML
            // branches, those go only to XADES signers.
            if ( m_strMimeType.Equals( MIME_TYPE_XML, StringComparison.InvariantCultureIgnoreCase ) )
            {
                ASC_XmlSignature objXmlSignature = new ASC_XmlSignature( a_byteData );
                objXmlSignature.SetSignHash( m_bSignatureHash );
                if ( m_strLocalDigestAlgorithm != null )
                {
                    objXmlSignature.SetDigestAlgorithm( m_strLocalDigestAlgorithm );
                }
                if ( m_strSignaturePaddingScheme != null )
                {
                    objXmlSignature.SetSignaturePaddingScheme( m_strSignaturePaddingScheme );
                }
                objXmlSignature.SetSignerCertificate( m_objSignerCert );
                objXmlSignature.SetSignerCertificateChain( m_objSignerCertChain );
                objXmlSignature.SetDocumentFormat(m_strDcoumentFormat);
                if ( m_strSignatureMode != null )
                {
                    objXmlSignature.SetSignatureMode( m_strSignatureMode );
                }
                if ( m_strSigningElementName != null )
                {
                    objXmlSignature.SetSigningElementName( m_strSigningElementName );
                }
                if ( m_strXmlObjectID != null )
                {
                    objXmlSignature.SetXmlObjectID( m_strXmlObjectID );
                }

                // Runs after every option has been applied to the signer. If it throws, the Add
                // below is skipped and no signer is recorded for this document.
                arr_hash = objXmlSignature.GetToBeSignedData();
                m_signersList.Add( objXmlSignature );
            }
            else if ( m_strMimeType.Equals( MIME_TYPE_XADES, StringComparison.InvariantCultureIgnoreCase ) )
            {
                // Beyond the XML options, XADES adds the mime type attribute, all five location
                // fields, the signer role, a non-empty SAML assertion as a Base64 string, and the
                // XADES signature type. Unlike the XML branch, it does not pass the document
                // format only when set; the format is always passed, null included.
                ASC_XmlSignature objXmlSignature = new ASC_XmlSignature( a_byteData );
                objXmlSignature.SetDocumentFormat( m_strDcoumentFormat );
                objXmlSignature.SetSignHash( m_bSignatureHash );
                objXmlSignature.SetMimeTypeAttribute( m_strMimeTypeAttribute );

                objXmlSignature.SetCity( m_strCity );
                objXmlSignature.SetStreetAddress( m_strStreetAddress );
                objXmlSignature.SetStateOrProvince( m_strStateOrProvince );
                objXmlSignature.SetCountryName( m_strCountryName );
                objXmlSignature.SetPostalCode( m_strPostalCode );
                objXmlSignature.SetSignerRole( m_strSignerRole );

                if ( m_strLocalDigestAlgorithm != null )
                {
                    objXmlSignature.SetDigestAlgorithm( m_strLocalDigestAlgorithm );
                }
                if ( m_strSignaturePaddingScheme != null )
                {
                    objXmlSignature.SetSignaturePaddingScheme( m_strSignaturePaddingScheme );
                }

                if ( m_byteArrSamlAssertion != null && m_byteArrSamlAssertion.Length > 0 )
                {
                    objXmlSignature.SetSamlAssertion( Util.Util.Encode( m_byteArrSamlAssertion ) );
                }

                objXmlSignature.SetSignatureType( MIME_TYPE_XADES );

                objXmlSignature.SetSignerCertificate( m_objSignerCert );
                objXmlSignature.SetSignerCertificateChain( m_objSignerCertChain );

                if ( m_strSignatureMode != null )
                {
                    objXmlSignature.SetSignatureMode( m_strSignatureMode );
                }
                if ( m_strSigningElementName != null )
                {
                    objXmlSignature.SetSigningElementName( m_strSigningElementName );
                }
                if ( m_strXmlObjectID != null )
                {
                    objXmlSignature.SetXmlObjectID( m_strXmlObjectID );
                }

                arr_hash = objXmlSignature.GetToBeSignedData();
                m_signersList.Add( objXmlSignature );
            }
            else if ( m_strMimeType.Equals(MIME_TYPE_FILE, StringComparison.InvariantCultureIgnoreCase ) )
            {
                // FILE documents use the CMS signer with revocation data, format, mime type
                // attribute and SAML, but no location, role, policy or commitment. The SAML
                // assertion is set whenever it is non-null, even when it is empty.
                ASC_CmsSignature objFileSignature = new ASC_CmsSignature(a_byteData);
                objFileSignature.SetSignHash( m_bSignatureHash );
                if ( m_strLocalDigestAlgorithm != null )
                {
                    objFileSignature.SetDigestAlgorithm( m_strLocalDigestAlgorithm );
                }
                if ( m_strSignaturePaddingScheme != null )
                {
                    objFileSignature.SetSignaturePaddingScheme( m_strSignaturePaddingScheme );
                }

                objFileSignature.SetSignerCertificate( m_objSignerCert );
                objFileSignature.SetSignerCertificateChain( m_objSignerCertChain );

                objFileSignature.SetDocumentFormat( m_strDcoumentFormat );
                objFileSignature.SetMimeTypeAttribute( m_strMimeTypeAttribute );

                if ( m_byteArrSamlAssertion != null )
                {
                    objFileSignature.SetSamlAscertion( Encoding.ASCII.GetBytes( Util.Util.Encode( m_byteArrSamlAssertion ) ) );
                }

                if ( m_strSignatureMode != null )
                {
                    objFileSignature.SetSignatureMode( m_strSignatureMode );
                }

                objFileSignature.SetRevocationInformationCRL( m_objCRLs );
                objFileSignature.SetRevocationInformationOCSP( m_objOcspResponses );

                arr_hash = objFileSignature.GetToBeSignedData();
                m_signersList.Add( objFileSignature );
            }
            else if ( m_strMimeType.Equals( MIME_TYPE_CADES, StringComparison.InvariantCultureIgnoreCase ) )
            {
                // CADES adds the commitment, state, country, postal code, signer role and the full
                // signature policy to the FILE options. City and street address are not passed in
                // this branch.
                ASC_CmsSignature objFileSignature = new ASC_CmsSignature( a_byteData );
                objFileSignature.SetSignHash( m_bSignatureHash );
                if ( m_strLocalDigestAlgorithm != null )
                {
                    objFileSignature.SetDigestAlgorithm( m_strLocalDigestAlgorithm );
                }
                if ( m_strSignaturePaddingScheme != null )
                {
                    objFileSignature.SetSignaturePaddingScheme( m_strSignaturePaddingScheme );
                }

                objFileSignature.SetMimeTypeAttribute( m_strMimeTypeAttribute );

                objFileSignature.SetDocumentFormat( m_strDcoumentFormat );
                objFileSignature.SetSignatureType( MIME_TYPE_CADES );
                objFileSignature.SetDocumentFormat( m_strDcoumentFormat );


                objFileSignature.SetCommitmentType( m_strCommitmentTypeIdentifier );
                objFileSignature.SetStateOrProvince( m_strStateOrProvince );
                objFileSignature.SetCountryName( m_strCountryName );
                objFileSignature.SetPostalCode( m_strPostalCode );
                objFileSignature.SetSignerRole( m_strSignerRole );

                objFileSignature.SetSignaturePolicyOID( m_strSignaturePolicyOID );
                objFileSignature.SetSignaturePolicyURI( m_strSignaturePolicyURI );
                objFileSignature.SetSignaturePolicyUserNotice( m_strSignaturePolicyUserNotice );
                // getPolicyDocument may download the policy here. With N documents in a DSS or
                // multipart local-hash build, the download runs N times.
                objFileSignature.SetPolicyDocument( this.getPolicyDocument() );


                if ( m_byteArrSamlAssertion != null )
                {
                    objFileSignature.SetSamlAscertion( Encoding.ASCII.GetBytes( Util.Util.Encode( m_byteArrSamlAssertion ) ) );
                }
               

                objFileSignature.SetSignerCertificate( m_objSignerCert );
                objFileSignature.SetSignerCertificateChain( m_objSignerCertChain );
                if ( m_strSignatureMode != null )
                {
                    objFileSignature.SetSignatureMode( m_strSignatureMode );
                }

                objFileSignature.SetRevocationInformationCRL( m_objCRLs );
                objFileSignature.SetRevocationInformationOCSP( m_objOcspResponses );

                arr_hash = objFileSignature.GetToBeSignedData();
                m_signersList.Add( objFileSignature );
            }

            return arr_hash;
        }

        /// <summary>
        /// Builds the DSS form that ToXML returns for every request mode other than XML. Unlike the
        /// XML protocol, it carries every document, the signed properties and the signature form.
        /// The result is stored in m_objRequestDoc for reuse.
        /// </summary>
        private XmlDocument ToDSS()
        {
            StringBuilder sw = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings(); 
            settings.Encoding = Encoding.UTF8;
            XmlWriter signer = XmlWriter.Create(sw, settings); 

            signer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
            // The default namespace is the DSS core schema. ns2 is xmldsig, ns3 is the extension
            // namespace for key and authorisation elements, ns4 is XAdES 1.3.2 and ns5 is the AdES
            // profile schema.
            signer.WriteStartElement("SignRequest", "urn:oasis:names:tc:dss:1.0:core:schema");
            signer.WriteAttributeString( "xmlns", "ns2", null, "http://www.w3.org/2000/09/xmldsig#" );
            signer.WriteAttributeString( "xmlns", "ns3", null, "http://www.dallanix.com/products/adss/protocol/dss/extensions" );
            signer.WriteAttributeString("xmlns", "ns4", null, "http://uri.etsi.org/01903/v1.3.2#");
            signer.WriteAttributeString("xmlns", "ns5", null, "urn:oasis:names:tc:dss:1.0:profiles:AdES:schema#");

            signer.WriteAttributeString( "RequestID", m_strRequestId );
            signer.WriteAttributeString( "Profile", m_strProfileId );

            signer.WriteStartElement( "OptionalInputs", null );
            // ClaimedIdentity carries the originator ID as its Name. It is written on every build,
            // unlike the optional elements that follow.
            signer.WriteStartElement( "ClaimedIdentity" );
            signer.WriteStartElement( "Name", null );
            signer.WriteString( m_strOriginatorId );
            signer.WriteEndElement();
            signer.WriteFullEndElement();
            // A KeySelector is written only when an alias is set. With a non-empty password the
            // alias and password go into the dallanix extension under Other. Without a password, a
            // plain xmldsig KeyInfo is used.
            if ( m_strCertAlias != null )
            {
                signer.WriteStartElement( "KeySelector" );
                if ( m_strPKCS12Password != null && !m_strPKCS12Password.Equals( "" ) )
                {
                    signer.WriteStartElement( "Other", null );
                    signer.WriteStartElement( "ns3", "KeyInfo", null );
                    signer.WriteStartElement( "ns3", "KeyName", null );
                    signer.WriteString( m_strCertAlias  );
                    signer.WriteEndElement();
                    signer.WriteStartElement( "ns3", "KeyPassword", null );
                    signer.WriteString( m_strPKCS12Password );
                    signer.WriteEndElement();
                    signer.WriteEndElement();
                    signer.WriteEndElement();
                }
                else
                {
                    signer.WriteStartElement( "ns2", "KeyInfo", null );
                    signer.WriteStartElement( "ns2", "KeyName", null );
                    signer.WriteString(  m_strCertAlias );
                    signer.WriteEndElement();
                    signer.WriteEndElement();

                }
                signer.WriteFullEndElement();
            }
            WriteSignedAuthorisations(signer);
            // IsNullOrEmpty skips an empty form as well as a null one. The HTTP paths send any
            // non-null form.
            if ( !String.IsNullOrEmpty( m_strSignatureForm ) )
            {
                signer.WriteStartElement( "ns5", "SignatureForm", null );
                signer.WriteString( m_strSignatureForm );
                signer.WriteEndElement();
            }
            if ( !String.IsNullOrEmpty( m_strSigningElementName ) )
            {
                signer.WriteStartElement( "ns5", "SigningElementName", null );
                signer.WriteString( m_strSigningElementName );
                signer.WriteEndElement();
            }
            // The outer test includes the counter-signature flag, which the inner test lacks, so
            // Properties can open with only UnsignedProperties inside. In local-hash mode with
            // only a signer role set, the result is an empty Properties element.
            if ( m_bSigningTime
                   || m_bContentTimeStamp
                   || m_bCounterSignature
                   || m_strCity != null
                   || m_strStreetAddress != null
                   || m_strStateOrProvince != null
                   || m_strPostalCode != null
                   || m_strCountryName != null
                   || m_strSignerRole != null
                   || m_strDcoumentFormat != null
                   || m_strCommitmentTypeIdentifier != null   )
            {
                  signer.WriteStartElement( "Properties" );
                  // Local-hash mode skips every signed property. Only the counter-signature
                  // request can still appear under Properties.
                  if ( !m_bLocalHash )
                  {
                  if ( m_bSigningTime
                        || m_bContentTimeStamp
                        || m_strCity != null
                        || m_strStreetAddress != null
                        || m_strStateOrProvince != null
                        || m_strPostalCode != null
                        || m_strCountryName != null
                        || m_strSignerRole != null
                        || m_strDcoumentFormat != null
                        || m_strCommitmentTypeIdentifier != null
                        )
                  {
                      signer.WriteStartElement( "SignedProperties" );
                      if ( m_bSigningTime )
                      {
                          signer.WriteStartElement( "Property" );
                          signer.WriteStartElement( "Identifier" );
                          signer.WriteString( SIGNED_PROPERTY_SIGNING_TIME );
                          signer.WriteEndElement();
                          signer.WriteEndElement(); 
                      }
                      if ( m_bContentTimeStamp )
                      {
                          signer.WriteStartElement( "Property" );
                          signer.WriteStartElement( "Identifier" );
                          signer.WriteString( SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP );
                          signer.WriteEndElement();
                          signer.WriteEndElement();
                      }
                    
                      // Only the XML type, compared without case, gets these XAdES values. XADES,
                      // PDF and any other type get just signing time and content time stamp, even
                      // when location, role, format or commitment are set.
                      if ( m_strMimeType.Equals( MIME_TYPE_XML, StringComparison.InvariantCultureIgnoreCase ) )
                      {
                          if ( m_strCity != null
                                || m_strStreetAddress != null
                                || m_strStateOrProvince != null
                                || m_strPostalCode != null
                                || m_strCountryName != null  )
                          {
                              this.WriteXadesSignatureProductionPlace(signer);
                          }
                          if ( m_strSignerRole != null )
                          {
                              this.WriteXadesSignerRole(signer);
                          }
                          if ( m_strDcoumentFormat != null )
                          {
                              this.WriteXadesDcoumentFormat(signer);
                          }
                          if ( m_strCommitmentTypeIdentifier != null )
                          {
                              this.WriteXadesCommitmentTypeIdentifier(signer);
                          }
                      }
                      else if ( m_strMimeType.Equals( MIME_TYPE_FILE, StringComparison.InvariantCultureIgnoreCase ) )
                      {
                          // The FILE test leaves out city and street because the CAdES production
                          // place holds only country, state and postal code. With only a city set,
                          // no production place is written.
                          if ( m_strStateOrProvince != null
                                || m_strPostalCode != null
                                || m_strCountryName != null )
                          {
                              signer.WriteStartElement( "Property" );
                              signer.WriteStartElement( "Identifier" );
                              signer.WriteString( SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE );
                              signer.WriteEndElement();

                              signer.WriteStartElement( "Value" );
                              signer.WriteStartElement( "ns5", "RequestedSignatureProductionPlace", null );
                              signer.WriteStartElement( "ns5", "BinaryValue", null );

                              // The DER bytes are Base64-encoded into BinaryValue, whereas the XML
                              // branch writes nested XAdES elements in the same position.
                              byte[] arr_sigProdPlace = CreateCadesSignatureProductionPlace( m_strStateOrProvince, m_strPostalCode, m_strCountryName );
                              signer.WriteString( Util.Util.Encode( arr_sigProdPlace ) );

                              signer.WriteEndElement();
                              signer.WriteEndElement();
                              signer.WriteEndElement();

                              signer.WriteEndElement();
                          }
                          if ( m_strSignerRole != null )
                          {
                              signer.WriteStartElement( "Property" );
                              signer.WriteStartElement( "Identifier" );
                              signer.WriteString( SIGNED_PROPERTY_SIGNER_ROLE );
                              signer.WriteEndElement();

                              signer.WriteStartElement( "Value" );
                              signer.WriteStartElement( "ns5", "RequestedSignerRole", null );
                              signer.WriteStartElement( "ns5", "BinaryValue", null );

                              byte[] arr_sigProdPlace = CreateCadesSignerRole( m_strSignerRole );
                              signer.WriteString( Util.Util.Encode( arr_sigProdPlace ) );

                              signer.WriteEndElement();
                              signer.WriteEndElement();
                              signer.WriteEndElement();

                              signer.WriteEndElement();
                          }
                          if ( m_strDcoumentFormat != null )
                          {
                              signer.WriteStartElement( "Property" );
                              signer.WriteStartElement( "Identifier" );
                              signer.WriteString( SIGNED_PROPERTY_DATA_OBJECT_FORMAT );
                              signer.WriteEndElement();

                              signer.WriteStartElement( "Value" );
                              signer.WriteStartElement( "ns5", "RequestedDocsFormat", null );
                              signer.WriteStartElement( "ns5", "BinaryValue", null );

                              // CreateCadesDcoumentFormat parses the format as an OID. A
                              // MIME-style value such as text/plain makes the DerObjectIdentifier
                              // constructor throw here, which aborts the build.
                              byte[] arr_sigProdPlace = CreateCadesDcoumentFormat( m_strDcoumentFormat );
                              signer.WriteString( Util.Util.Encode( arr_sigProdPlace ) );

                              signer.WriteEndElement();
                              signer.WriteEndElement();
                              signer.WriteEndElement();

                              signer.WriteEndElement();
                          }
                          if ( m_strCommitmentTypeIdentifier != null )
                          {
                              signer.WriteStartElement( "Property" );
                              signer.WriteStartElement( "Identifier" );
                              signer.WriteString( SIGNED_PROPERTY_COMMITMENT_TYPE_INDICATION );
                              signer.WriteEndElement();

                              signer.WriteStartElement( "Value" );
                              signer.WriteStartElement( "ns5", "RequestedCommitment", null );
                              signer.WriteStartElement( "ns5", "BinaryValue", null );

                              // Calls the obsolete lowercase helper directly. That helper yields
                              // null for any string that is not one of the six PROOF_OF_* URIs.
                              byte[] arr_sigProdPlace = createCadesCommitmentTypeIdentifier( m_strCommitmentTypeIdentifier );
                              signer.WriteString( Util.Util.Encode( arr_sigProdPlace ) );

                              signer.WriteEndElement();
                              signer.WriteEndElement();
                              signer.WriteEndElement();

                              signer.WriteEndElement();
                          }
                      }
                      signer.WriteEndElement(); // SignedProperties
                  }
                  }
                  if ( m_bCounterSignature )
                  {
                      // The counter-signature request sits under UnsignedProperties as an
                      // Identifier with no Value. It is written in local-hash mode too.
                      signer.WriteStartElement( "UnsignedProperties" );
                      signer.WriteStartElement( "Property" );
                      signer.WriteStartElement( "Identifier" );
                      signer.WriteString( UNSIGNED_PROPERTY_COUNTER_SIGNATURE );
                      signer.WriteEndElement();
                      signer.WriteEndElement();
                      signer.WriteEndElement(); 
                  }
                  signer.WriteEndElement(); // Properties
            }
            signer.WriteEndElement();


            signer.WriteStartElement( "InputDocuments", null );
            // The signer list is reset on every DSS build, local hash or not. It ends with one
            // signer per document in local-hash mode and stays empty otherwise.
            m_signersList = new ArrayList();

            // Every document is written in list order. Local hashing is checked first, then the
            // mime type, so MIME_TYPE_HASH entries are hashed again if local hashing is on.
            for ( int i = 0; i < m_listDocToBeSigned.Count; i++ )
            {
                if ( m_bLocalHash )
                {
                    signer.WriteStartElement( "DocumentHash", null );
                    signer.WriteStartElement( "ns2", "DigestValue", null );
                    byte[] arr_doc = null;
                    arr_doc = computeLocalHash( (byte[])m_listDocToBeSigned[i] );
                    signer.WriteString( Convert.ToBase64String( arr_doc, 0, arr_doc.Length ) );
                    signer.WriteEndElement();
                    signer.WriteEndElement();
                }
                else if ( m_strMimeType.Equals( MIME_TYPE_HASH, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    // With MIME_TYPE_HASH, the stored bytes are treated as a finished digest and
                    // sent unchanged, without calling computeLocalHash.
                    signer.WriteStartElement( "DocumentHash", null );
                    signer.WriteStartElement( "ns2", "DigestValue", null );
                    byte[] arr_doc = ( byte[] )m_listDocToBeSigned[i] ;
                    signer.WriteString( Convert.ToBase64String( arr_doc, 0, arr_doc.Length ) );
                    signer.WriteEndElement();
                    signer.WriteEndElement();
                }
                else
                {
                    signer.WriteStartElement("Document", null);
                    byte[] arr_doc = null;
                    // XML and XADES documents go as Base64XML without a MimeType attribute. Every
                    // other type goes as Base64Data tagged with the caller's mime type.
                    if ( m_strMimeType.Equals( MIME_TYPE_XML, StringComparison.InvariantCultureIgnoreCase ) 
                         || m_strMimeType.Equals( MIME_TYPE_XADES, StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        signer.WriteStartElement("Base64XML", null);
                        arr_doc = (byte[])m_listDocToBeSigned[i];
                    }
                    else
                    {
                        signer.WriteStartElement("Base64Data", null);
                        signer.WriteAttributeString("MimeType", m_strMimeType);
                        arr_doc = (byte[])m_listDocToBeSigned[i];
                    }
                    signer.WriteString(Convert.ToBase64String(arr_doc, 0, arr_doc.Length));
                    signer.WriteFullEndElement();
                    signer.WriteEndElement();
                }
            }
            signer.WriteEndElement();

            signer.WriteEndDocument();
            signer.Flush();
            signer.Close();

            // Storing the result makes later ToXML calls return this document without rebuilding
            // it or rehashing.
            m_objRequestDoc = new XmlDocument();
            m_objRequestDoc.LoadXml(sw.ToString());

            return m_objRequestDoc;
        }

        /// <summary>
        /// Builds the single-part message that Send uses when there is exactly one document and no
        /// authorisation. Only the first document is read.
        /// </summary>
        protected internal override HTTPMessage ToHTTP()
        {
            HTTPMessage objMsg = new HTTPMessage();

            // These six headers are set on every call, null values included, whereas the multipart
            // builder skips null values.
            objMsg.SetHeader( HTTPMessageConstants.ORIGINATOR_ID, m_strOriginatorId );
            objMsg.SetHeader( HTTPMessageConstants.RESPOND_ADDRESS, m_strRespondAddress );
            objMsg.SetHeader( HTTPMessageConstants.CERTIFICATE_ALIAS, m_strCertAlias );
            objMsg.SetHeader( HTTPMessageConstants.PFX_PASSWORD, m_strPKCS12Password );
            objMsg.SetHeader( HTTPMessageConstants.PROFILE_ID, m_strProfileId );
            objMsg.SetHeader( HTTPMessageConstants.REQUEST_ID, m_strRequestId );

            // Signature form and counter signature are sent here even in local-hash mode. The
            // multipart builder drops both in that mode.
            if ( m_strSignatureForm != null )
            {
                objMsg.SetHeader( HTTPMessageConstants.SIGNATURE_FORM, m_strSignatureForm );
            }
            if ( m_bCounterSignature )
            {
                objMsg.SetHeader( HTTPMessageConstants.UNSIGNED_PROPERTY_COUNTER_SIGNATURE, UNSIGNED_PROPERTY_COUNTER_SIGNATURE );
            }

            if ( m_strUserID != null )
            {
                objMsg.SetHeader( HTTPMessageConstants.USER_ID, m_strUserID );
            }
            if ( m_strTransactionID != null )
            {
                objMsg.SetHeader( HTTPMessageConstants.TRANSACTION_ID, m_strTransactionID );
            }

            // An empty string is skipped like null for these three headers.
            if ( m_strDocumentID != null && !m_strDocumentID.Equals( "" ) )
            {
                objMsg.SetHeader( HTTPMessageConstants.DOCUMENT_ID, m_strDocumentID );
            }
            if ( m_strDocumentName != null && !m_strDocumentName.Equals( "" ) )
            {
                objMsg.SetHeader( HTTPMessageConstants.DOCUMENT_NAME, m_strDocumentName );
            }
            if ( m_strDataToBeDisplayed != null && !m_strDataToBeDisplayed.Equals( "" ) )
            {
                objMsg.SetHeader( HTTPMessageConstants.DATA_TO_BE_DISPLAYED, m_strDataToBeDisplayed );
            }

            if ( m_objSignerCert != null )
            {
                objMsg.SetHeader( HTTPMessageConstants.SIGNING_CERTIFICATE, Util.Util.Encode(m_objSignerCert.GetRawCertData() ) );
            }

            if ( m_byteArrSamlAssertion != null && m_byteArrSamlAssertion.Length > 0 )
            {
                objMsg.SetHeader( HTTPMessageConstants.SAML_ASSERTION, Util.Util.Encode( m_byteArrSamlAssertion ) );
            }

            // Signed-property headers are sent only when the server hashes the document itself. In
            // local-hash mode they are all omitted.
            if ( !m_bLocalHash )
            {
                if ( m_bSigningTime )
                {
                    objMsg.SetHeader( HTTPMessageConstants.SIGNED_PROPERTY_SIGNING_TIME,
                                        SIGNED_PROPERTY_SIGNING_TIME );
                }
                if ( m_bContentTimeStamp )
                {
                    objMsg.SetHeader( HTTPMessageConstants.SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP,
                                        SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP );
                }
                if ( m_strCity != null )
                {
                    objMsg.SetHeader( HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_CITY,
                                        m_strCity );
                }
                if ( m_strStreetAddress != null )
                {
                    objMsg.SetHeader( HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_STREET_ADDRESS,
                                        m_strStreetAddress );
                }
                if ( m_strCountryName != null )
                {
                    objMsg.SetHeader( HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_COUNTRY,
                                        m_strCountryName );
                }
                if ( m_strPostalCode != null )
                {
                    objMsg.SetHeader( HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_POSTAL_CODE,
                                        m_strPostalCode );
                }
                if ( m_strStateOrProvince != null )
                {
                    objMsg.SetHeader( HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_STATE_OR_PROVINCE,
                                        m_strStateOrProvince );
                }
                if ( m_strSignerRole != null )
                {
                    objMsg.SetHeader( HTTPMessageConstants.SIGNED_PROPERTY_SIGNER_ROLE,
                                        m_strSignerRole );
                }
                if ( m_strDcoumentFormat != null )
                {
                    objMsg.SetHeader( HTTPMessageConstants.SIGNED_PROPERTY_DATA_OBJECT_FORMAT,
                                        m_strDcoumentFormat );
                }
                if ( m_strMimeTypeAttribute != null )
                {
                    objMsg.SetHeader( HTTPMessageConstants.SIGNED_PROPERTY_MIME_TYPE,
                                        m_strMimeTypeAttribute );
                }
                if ( m_strCommitmentTypeIdentifier != null )
                {
                    objMsg.SetHeader( HTTPMessageConstants.SIGNED_PROPERTY_COMMITMENT_TYPE_INDICATION,
                                        m_strCommitmentTypeIdentifier );
                }
                if ( m_strXmlObjectID != null )
                {
                    objMsg.SetHeader( HTTPMessageConstants.XML_DOC_OBJECT_ID,
                                            m_strXmlObjectID );
                }
            }
            
            // Local hashing sends MIME_TYPE_HASH as the type and the first document's to-be-signed
            // data as the body. A fresh signer list is started before the hash is computed.
            if ( m_bLocalHash )
            {
                objMsg.SetHeader( HTTPMessageConstants.MIME_TYPE, MIME_TYPE_HASH );
                m_signersList = new ArrayList();
                objMsg.SetBody( computeLocalHash( (byte[])m_listDocToBeSigned[0] ) );
            }
            else
            {
                // These comparisons are exact and case-sensitive, unlike those in computeLocalHash
                // and ToDSS. A type that differs only in case falls to the last branch and is sent
                // as given. With MIME_TYPE_CADES the header reads FILE.
                if ( m_strMimeType.Equals( MIME_TYPE_PDF ) )
                {
                    objMsg.SetHeader( HTTPMessageConstants.MIME_TYPE, "PDF" );
                }
                else if ( m_strMimeType.Equals( MIME_TYPE_MIME ) )
                {
                    objMsg.SetHeader( HTTPMessageConstants.MIME_TYPE, "MIME" );
                }
                else if ( m_strMimeType.Equals( MIME_TYPE_FILE ) || m_strMimeType.Equals( MIME_TYPE_CADES ) )
                {
                    objMsg.SetHeader( HTTPMessageConstants.MIME_TYPE, "FILE" );
                }
                else if ( m_strMimeType.Equals( MIME_TYPE_XML ) || m_strMimeType.Equals( MIME_TYPE_XADES ) )
                {
                    objMsg.SetHeader( HTTPMessageConstants.MIME_TYPE, "XML" );
                }
                else
                {
                    objMsg.SetHeader( HTTPMessageConstants.MIME_TYPE, m_strMimeType );
                }
                objMsg.SetBody((byte[])m_listDocToBeSigned[0]);
            }

            return objMsg;
       }

        /// <summary>
        /// Fills the composer with request-wide headers, then one part per document and one per
        /// authorisation. Hashtable.Add throws ArgumentException on a repeated key, so each header
        /// key may be added only once.
        /// </summary>
        protected internal virtual HttpMultipartComposer ToHTTP( HttpMultipartComposer a_objHttpMultipartComposer )
        {
            Hashtable headers = new Hashtable();
            
            // In local-hash mode the type header is the literal HASH, and each document part below
            // is typed HASH as well.
            if ( m_bLocalHash )
            {
                headers.Add( HTTPMessageConstants.MIME_TYPE, "HASH" );
            }
            else if ( m_strMimeType.Equals( MIME_TYPE_PDF ) )
            {
                headers.Add( HTTPMessageConstants.MIME_TYPE, "PDF" );
            }
            else if ( m_strMimeType.Equals( MIME_TYPE_MIME ) )
            {
                headers.Add( HTTPMessageConstants.MIME_TYPE, "MIME" );
            }
            else if ( m_strMimeType.Equals( MIME_TYPE_FILE ) || m_strMimeType.Equals( MIME_TYPE_CADES ) )
            {
                headers.Add( HTTPMessageConstants.MIME_TYPE, "FILE" );
            }
            else if ( m_strMimeType.Equals( MIME_TYPE_XML ) || m_strMimeType.Equals( MIME_TYPE_XADES ) )
            {
                headers.Add( HTTPMessageConstants.MIME_TYPE, "XML" );
            }
            else
            {
                headers.Add( HTTPMessageConstants.MIME_TYPE, m_strMimeType );
            }

            // Each header is added only when it is non-null. An empty string is still sent.
            if ( m_strOriginatorId != null )
            {
                headers.Add( HTTPMessageConstants.ORIGINATOR_ID, m_strOriginatorId );
            }
            if ( m_strRespondAddress != null )
            {
                headers.Add( HTTPMessageConstants.RESPOND_ADDRESS, m_strRespondAddress );
            }
            if ( m_strCertAlias != null )
            {
                headers.Add( HTTPMessageConstants.CERTIFICATE_ALIAS, m_strCertAlias );
            }
            if ( m_strPKCS12Password != null )
            {
                headers.Add( HTTPMessageConstants.PFX_PASSWORD, m_strPKCS12Password );
            }
            if ( m_strProfileId != null )
            {
                headers.Add( HTTPMessageConstants.PROFILE_ID, m_strProfileId );
            }
            if ( m_strRequestId != null )
            {
                headers.Add( HTTPMessageConstants.REQUEST_ID, m_strRequestId );
            }
            if ( m_strUserID != null )
            {
                headers.Add( HTTPMessageConstants.USER_ID, m_strUserID );
            }
            if ( m_strDataToBeDisplayed != null )
            {
                headers.Add( HTTPMessageConstants.DATA_TO_BE_DISPLAYED, m_strDataToBeDisplayed );
            }
            if ( m_strDocumentID != null )
            {
                headers.Add( HTTPMessageConstants.DOCUMENT_ID, m_strDocumentID );
            }
            if ( m_strDocumentName != null )
            {
                headers.Add( HTTPMessageConstants.DOCUMENT_NAME, m_strDocumentName );
            }
            if ( m_strTransactionID != null )
            {
                headers.Add( HTTPMessageConstants.TRANSACTION_ID, m_strTransactionID );
            }
            if ( m_objSignerCert != null )
            {
                headers.Add( HTTPMessageConstants.SIGNING_CERTIFICATE, Util.Util.Encode( m_objSignerCert.GetRawCertData() ) );
            }
            if ( m_byteArrSamlAssertion != null && m_byteArrSamlAssertion.Length > 0 )
            {
                headers.Add( HTTPMessageConstants.SAML_ASSERTION, Util.Util.Encode( m_byteArrSamlAssertion ) );
            }
            
            // Outside local-hash mode the signature form, the counter signature and every signed
            // property are added. In local-hash mode none of them is sent.
            if ( !m_bLocalHash )
            {
                if ( m_strSignatureForm != null )
                {
                    headers.Add( HTTPMessageConstants.SIGNATURE_FORM, m_strSignatureForm );
                }
                if ( m_bCounterSignature )
                {
                    headers.Add( HTTPMessageConstants.UNSIGNED_PROPERTY_COUNTER_SIGNATURE, UNSIGNED_PROPERTY_COUNTER_SIGNATURE );
                }
                if ( m_bSigningTime )
                {
                    headers.Add( HTTPMessageConstants.SIGNED_PROPERTY_SIGNING_TIME, SIGNED_PROPERTY_SIGNING_TIME );
                }
                if ( m_bContentTimeStamp )
                {
                    headers.Add( HTTPMessageConstants.SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP, SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP );
                }
                if ( m_strCity != null )
                {
                    headers.Add( HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_CITY, m_strCity );
                }
                if ( m_strStreetAddress != null )
                {
                    headers.Add( HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_STREET_ADDRESS, m_strStreetAddress );
                }
                if ( m_strCountryName != null )
                {
                    headers.Add( HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_COUNTRY, m_strCountryName );
                }
                if ( m_strPostalCode != null )
                {
                    headers.Add( HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_POSTAL_CODE, m_strPostalCode );
                }
                if ( m_strStateOrProvince != null )
                {
                    headers.Add( HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_STATE_OR_PROVINCE, m_strStateOrProvince );
                }
                if ( m_strSignerRole != null )
                {
                    headers.Add( HTTPMessageConstants.SIGNED_PROPERTY_SIGNER_ROLE, m_strSignerRole );
                }
                if ( m_strDcoumentFormat != null )
                {
                    headers.Add( HTTPMessageConstants.SIGNED_PROPERTY_DATA_OBJECT_FORMAT, m_strDcoumentFormat );
                }
                if ( m_strMimeTypeAttribute != null )
                {
                    headers.Add( HTTPMessageConstants.SIGNED_PROPERTY_MIME_TYPE, m_strMimeTypeAttribute );
                }
                if ( m_strCommitmentTypeIdentifier != null )
                {
                    headers.Add( HTTPMessageConstants.SIGNED_PROPERTY_COMMITMENT_TYPE_INDICATION, m_strCommitmentTypeIdentifier );
                }
                if ( m_strXmlObjectID != null )
                {
                    headers.Add( HTTPMessageConstants.XML_DOC_OBJECT_ID, m_strXmlObjectID );
                }


                // For XML and XADES, city and street are assigned again through the indexer, which
                // overwrites the entries added above; calling Add again would throw. The only new
                // key here is the signing element name.
                if ( m_strMimeType.Equals( MIME_TYPE_XML, StringComparison.InvariantCultureIgnoreCase )
                     || m_strMimeType.Equals( MIME_TYPE_XADES, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    if ( m_strCity != null )
                    {
                        headers[HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_CITY] = m_strCity;
                    }
                    if ( m_strStreetAddress != null )
                    {
                        headers[HTTPMessageConstants.SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE_STREET_ADDRESS] = m_strStreetAddress;
                    }
                    if ( m_strSigningElementName != null )
                    {
                        headers.Add( HTTPMessageConstants.SIGNING_ELEMENT_NAME, m_strSigningElementName );
                    }
                }
            }

            a_objHttpMultipartComposer.SetHeaders( headers );

            if ( m_listDocToBeSigned != null && m_listDocToBeSigned.Count > 0 )
            {
                // Reset before the loop so that the signer list covers only this send.
                // computeLocalHash appends one signer per document.
                if ( m_bLocalHash )
                {
                    m_signersList = new ArrayList();
                }

                for ( int i = 0; i < m_listDocToBeSigned.Count; i++ )
                {
                    // Part names and Content-IDs count from 1, so two documents give Part-1 with
                    // Document-1 and Part-2 with Document-2.
                    string strDocID = "Document-" + ( i + 1 );

                    byte[] arr_document = null;
                    // Each part is typed with the caller's full mime type, not the short name used
                    // in the request header, unless local hashing replaces it with HASH.
                    string strMimeType = m_strMimeType;

                    arr_document = (byte[])m_listDocToBeSigned[i];

                    if ( m_bLocalHash )
                    {
                        strMimeType = "HASH";
                        arr_document = computeLocalHash( arr_document );
                    }

                    Hashtable docHeaders = new Hashtable();
                    docHeaders.Add( "Content-ID", strDocID );
                    docHeaders.Add( "Content-Type", strMimeType );
                    a_objHttpMultipartComposer.SetParameter("Part-" + (i+1),docHeaders, arr_document);
                }
            }

            if ( m_listSignedAuthorisation != null && m_listSignedAuthorisation.Count > 0 )
            {
                for ( int i = 0; i < m_listSignedAuthorisation.Count; i++ )
                {
                    // Authorisations are encoded to UTF-8 again and numbered from 1 on their own.
                    // With two documents, the first authorisation is still Authorisation-1.
                    byte[] arr_document = Encoding.UTF8.GetBytes( (string)m_listSignedAuthorisation[i] );
                        
                    Hashtable docHeaders = new Hashtable();
                    docHeaders.Add( "Content-ID", "Authorisation-" + (i + 1) );
                    docHeaders.Add( "Content-Type", "SignedAuthorisations" );
                    a_objHttpMultipartComposer.SetParameter( "Authorisation-" + ( i + 1 ), docHeaders, arr_document );
                }
            }


            return a_objHttpMultipartComposer;
        }

        /// <summary>
        /// Writes nothing when there are no authorisations. WriteString escapes markup, so each
        /// authorisation XML travels as text inside Authorisation and not as child elements. ns3
        /// resolves to whichever namespace the calling builder declared.
        /// </summary>
        private void WriteSignedAuthorisations( XmlWriter  certificationRequest)
        {
            if ( m_listSignedAuthorisation != null && m_listSignedAuthorisation.Count != 0 )
            {
                certificationRequest.WriteStartElement( "ns3" , "SignedAuthorisations", null );
                foreach ( string str_signedAuth in m_listSignedAuthorisation )
                {
                    certificationRequest.WriteStartElement("ns3", "Authorisation", null);
                    certificationRequest.WriteString( str_signedAuth );
                    certificationRequest.WriteEndElement();
                }
                certificationRequest.WriteFullEndElement();
            }
        }
      
        /// <summary>
        /// Writes a Property whose Value holds an ns4:SignatureProductionPlace with one child per
        /// non-null field, always in the order City, StreetAddress, StateOrProvince, PostalCode,
        /// CountryName. ToDSS calls it only when at least one of the five fields is set.
        /// </summary>
        private void WriteXadesSignatureProductionPlace( XmlWriter  a_xadesSignatureProductionPlace )
        {
               a_xadesSignatureProductionPlace.WriteStartElement( "Property", null );
               a_xadesSignatureProductionPlace.WriteStartElement( "Identifier", null);
               a_xadesSignatureProductionPlace.WriteString( SIGNED_PROPERTY_SIGNATURE_PRODUCTION_PLACE );
               a_xadesSignatureProductionPlace.WriteEndElement();

               a_xadesSignatureProductionPlace.WriteStartElement( "Value", null );
               a_xadesSignatureProductionPlace.WriteStartElement("ns5", "RequestedSignatureProductionPlace", null);
               a_xadesSignatureProductionPlace.WriteStartElement("ns4", "SignatureProductionPlace", null);

               if ( m_strCity != null ) 
               {
                   a_xadesSignatureProductionPlace.WriteStartElement("ns4", "City", null);
                   a_xadesSignatureProductionPlace.WriteString( m_strCity );
                   a_xadesSignatureProductionPlace.WriteEndElement();
               }
               if ( m_strStreetAddress != null ) 
               {
                   a_xadesSignatureProductionPlace.WriteStartElement("ns4", "StreetAddress", null);
                   a_xadesSignatureProductionPlace.WriteString( m_strStreetAddress );
                   a_xadesSignatureProductionPlace.WriteEndElement();
               }
               if ( m_strStateOrProvince != null ) 
               {
                   a_xadesSignatureProductionPlace.WriteStartElement("ns4", "StateOrProvince", null);
                   a_xadesSignatureProductionPlace.WriteString( m_strStateOrProvince );
                   a_xadesSignatureProductionPlace.WriteEndElement();
               }
               if ( m_strPostalCode != null ) 
               {
                   a_xadesSignatureProductionPlace.WriteStartElement("ns4", "PostalCode", null);
                   a_xadesSignatureProductionPlace.WriteString( m_strPostalCode );
                   a_xadesSignatureProductionPlace.WriteEndElement();
               }
               if ( m_strCountryName != null ) 
               {
                   a_xadesSignatureProductionPlace.WriteStartElement("ns4", "CountryName", null);
                   a_xadesSignatureProductionPlace.WriteString( m_strCountryName );
                   a_xadesSignatureProductionPlace.WriteEndElement();
               }
               
               // The three closes end SignatureProductionPlace, RequestedSignatureProductionPlace
               // and Value; the last one ends Property. This count must match the opens above.
               a_xadesSignatureProductionPlace.WriteEndElement();
               a_xadesSignatureProductionPlace.WriteEndElement();
               a_xadesSignatureProductionPlace.WriteEndElement();

               a_xadesSignatureProductionPlace.WriteEndElement();
        }
     
        
        /// <summary>
        /// Nests the single role inside SignerRole, ClaimedRoles and ClaimedRole under a Property.
        /// After Identifier closes, seven elements are open, and the seven end calls below must
        /// match them.
        /// </summary>
        private void WriteXadesSignerRole( XmlWriter  a_xadesSignerRole )
        {
               a_xadesSignerRole.WriteStartElement( "Property", null );
               a_xadesSignerRole.WriteStartElement( "Identifier", null);
               a_xadesSignerRole.WriteString( SIGNED_PROPERTY_SIGNER_ROLE );
               a_xadesSignerRole.WriteEndElement();

               a_xadesSignerRole.WriteStartElement( "Value", null );
               a_xadesSignerRole.WriteStartElement("ns5", "RequestedSignerRole", null);
               a_xadesSignerRole.WriteStartElement("ns4", "SignerRole", null);
               a_xadesSignerRole.WriteStartElement("ns4", "ClaimedRoles", null);
               a_xadesSignerRole.WriteStartElement("ns4", "ClaimedRole", null);
               a_xadesSignerRole.WriteStartElement("ns4", "Role", null);
               a_xadesSignerRole.WriteString( m_strSignerRole );
               a_xadesSignerRole.WriteEndElement();
               a_xadesSignerRole.WriteEndElement();
               a_xadesSignerRole.WriteEndElement();
               a_xadesSignerRole.WriteEndElement();
               a_xadesSignerRole.WriteEndElement();
               a_xadesSignerRole.WriteEndElement();

               a_xadesSignerRole.WriteEndElement();
        }
        
        
        /// <summary>
        /// The format string becomes the text of ns4:MimeType inside DataObjectFormat. Six elements
        /// stay open after Identifier closes, matching the six end calls.
        /// </summary>
        private void WriteXadesDcoumentFormat( XmlWriter  a_xadesDcoumentFormat )
        {
               a_xadesDcoumentFormat.WriteStartElement( "Property", null );
               a_xadesDcoumentFormat.WriteStartElement( "Identifier", null);
               a_xadesDcoumentFormat.WriteString( SIGNED_PROPERTY_DATA_OBJECT_FORMAT );
               a_xadesDcoumentFormat.WriteEndElement();

               a_xadesDcoumentFormat.WriteStartElement( "Value", null );
               a_xadesDcoumentFormat.WriteStartElement("ns5", "RequestedDocsFormat", null);
               a_xadesDcoumentFormat.WriteStartElement("ns5", "DocFormat", null);
               a_xadesDcoumentFormat.WriteStartElement("ns4", "DataObjectFormat", null);
               a_xadesDcoumentFormat.WriteStartElement("ns4", "MimeType", null);
               a_xadesDcoumentFormat.WriteString( m_strDcoumentFormat );
               a_xadesDcoumentFormat.WriteEndElement();
               a_xadesDcoumentFormat.WriteEndElement();
               a_xadesDcoumentFormat.WriteEndElement();
               a_xadesDcoumentFormat.WriteEndElement();
               a_xadesDcoumentFormat.WriteEndElement();

               a_xadesDcoumentFormat.WriteEndElement();
        }
        
        /// <summary>
        /// The commitment string is written verbatim as ns4:Identifier, without the OID mapping
        /// used for FILE documents. Six elements stay open after Identifier closes, matching the
        /// six end calls.
        /// </summary>
        private void WriteXadesCommitmentTypeIdentifier( XmlWriter  a_xadesCommitmentTypeIdentifier )
        {
               a_xadesCommitmentTypeIdentifier.WriteStartElement( "Property", null );
               a_xadesCommitmentTypeIdentifier.WriteStartElement( "Identifier", null );
               a_xadesCommitmentTypeIdentifier.WriteString( SIGNED_PROPERTY_COMMITMENT_TYPE_INDICATION );
               a_xadesCommitmentTypeIdentifier.WriteEndElement();

               a_xadesCommitmentTypeIdentifier.WriteStartElement( "Value", null );
               a_xadesCommitmentTypeIdentifier.WriteStartElement( "ns5", "RequestedCommitment", null );
               a_xadesCommitmentTypeIdentifier.WriteStartElement( "ns4", "CommitmentTypeIndication", null );
               a_xadesCommitmentTypeIdentifier.WriteStartElement( "ns4", "CommitmentTypeId", null );
               a_xadesCommitmentTypeIdentifier.WriteStartElement( "ns4", "Identifier", null );
               a_xadesCommitmentTypeIdentifier.WriteString( m_strCommitmentTypeIdentifier );
               a_xadesCommitmentTypeIdentifier.WriteEndElement();
               a_xadesCommitmentTypeIdentifier.WriteEndElement();
               a_xadesCommitmentTypeIdentifier.WriteEndElement();
               a_xadesCommitmentTypeIdentifier.WriteEndElement();
               a_xadesCommitmentTypeIdentifier.WriteEndElement();

               a_xadesCommitmentTypeIdentifier.WriteEndElement();
        }
        
        
        /// <summary>
        /// DER-encodes SEQUENCE { OBJECT IDENTIFIER } from the format string. DerObjectIdentifier
        /// throws when the string is not a dotted OID.
        /// </summary>
        private static byte[] CreateCadesDcoumentFormat( string a_strDocumentFormat )
        {
            Asn1EncodableVector vector = new Asn1EncodableVector();
            DerObjectIdentifier doc = new DerObjectIdentifier( a_strDocumentFormat );
            vector.Add( new Asn1Encodable[] {doc} );
            
            DerSequence cadesDocsFormat = new DerSequence(vector);
            return cadesDocsFormat.GetDerEncoded();
        }


        /// <summary>
        /// Builds SEQUENCE { [0] IMPLICIT SEQUENCE { SEQUENCE { OID, SET { GeneralString } } } }:
        /// one claimed attribute whose type is the fixed identifier below and whose only value is
        /// the role string.
        /// </summary>
        protected static byte[] CreateCadesSignerRole( string a_strSignerRole )
        {
            Asn1EncodableVector vect = new Asn1EncodableVector();
            DerGeneralString role = new DerGeneralString( a_strSignerRole );
            vect.Add( new Asn1Encodable[] {role } );
            
            DerSet asn1AttrRoles = new DerSet(vect);
            DerObjectIdentifier derObjOid =
                new DerObjectIdentifier("1.2.3");
            
            Asn1EncodableVector vector1 = new Asn1EncodableVector();
            vector1.Add(new Asn1Encodable[] {derObjOid});
            vector1.Add(new Asn1Encodable[] {asn1AttrRoles});
            DerSequence attribute = new DerSequence( vector1 );

            Asn1EncodableVector claimedAttributes = new Asn1EncodableVector();
            claimedAttributes.Add( new Asn1Encodable[] {attribute} );
            DerSequence claimedAttributesSeq = new DerSequence( claimedAttributes );
            
            // SignerLoc
            Asn1EncodableVector signedProperty = new Asn1EncodableVector();
            signedProperty.Add( new Asn1Encodable[] {new DerTaggedObject(false, 0, claimedAttributesSeq)} );
            DerSequence cadesSignerRole = new DerSequence(signedProperty);
            return cadesSignerRole.GetDerEncoded();
        }

        /// <summary>
        /// Compares the argument with the six URI constants using exact, case-sensitive Equals, so
        /// at most one can match, and the result is SEQUENCE { OID }. Any other string returns
        /// null. A null argument throws NullReferenceException on the first Equals.
        /// </summary>
        [Obsolete( "Deprecated. As of release 4.8.2, replaced by CreateCadesCommitmentTypeIdentifier(string a_strCommitmentTypeIdentifier)", false )]
        protected static byte[] createCadesCommitmentTypeIdentifier( string a_strCommitmentTypeIdentifier )
        {
          Asn1EncodableVector vect = new Asn1EncodableVector();
          String oid = null;

          if ( a_strCommitmentTypeIdentifier.Equals( SigningRequest.PROOF_OF_APPROVAL ) )
          {
              oid = SigningRequest.PROOF_OF_APPROVAL_OID;
          }
          if ( a_strCommitmentTypeIdentifier.Equals( SigningRequest.PROOF_OF_CREATION ) )
          {
              oid = SigningRequest.PROOF_OF_CREATION_OID;
          }
          if ( a_strCommitmentTypeIdentifier.Equals( SigningRequest.PROOF_OF_DELIVERY ) )
          {
              oid = SigningRequest.PROOF_OF_DELIVERY_OID;
          }
          if ( a_strCommitmentTypeIdentifier.Equals( SigningRequest.PROOF_OF_ORIGIN ) )
          {
              oid = SigningRequest.PROOF_OF_ORIGIN_OID;
          }
          if ( a_strCommitmentTypeIdentifier.Equals( SigningRequest.PROOF_OF_RECEIPT ) )
          {
              oid = SigningRequest.PROOF_OF_RECEIPT_OID;
          }
          if ( a_strCommitmentTypeIdentifier.Equals( SigningRequest.PROOF_OF_SENDER ) )
          {
              oid = SigningRequest.PROOF_OF_SENDER_OID;
          }

          if ( oid != null )
          {
              DerObjectIdentifier commitment = new DerObjectIdentifier( oid );
              vect.Add( new Asn1Encodable[] { commitment } );
              
              DerSequence  cadesCommitmentTypeIndication = new DerSequence(vect);
              return cadesCommitmentTypeIndication.GetDerEncoded();
          }
          
          return null;
        }

        /// <summary>
        /// Wrapper under the current name with identical behaviour, including the null result for
        /// unknown identifiers.
        /// </summary>
        protected static byte[] CreateCadesCommitmentTypeIdentifier( string a_strCommitmentTypeIdentifier )
        {
            return createCadesCommitmentTypeIdentifier( a_strCommitmentTypeIdentifier );
        }
        
        
        /// <summary>
        /// Builds a SEQUENCE of up to three explicitly tagged items in a fixed order: [0] country,
        /// [1] state or province, and [2] a SEQUENCE holding the postal code. Each null argument
        /// leaves its tag out. With all three null, the DER is the two bytes 30 00, an empty
        /// SEQUENCE.
        /// </summary>
        public static byte[] CreateCadesSignatureProductionPlace( string a_strStateOrProvince, string a_strPostalCode, string a_strCountryName )
        {
            Asn1EncodableVector vector_1;
            DerSequence asn1SignatureProductionPlaceSeq;
            
            
            Asn1EncodableVector signedProperty = new Asn1EncodableVector();
            
            if ( a_strCountryName != null )
            {
                DerPrintableString country = new DerPrintableString(a_strCountryName);
                signedProperty.Add( new Asn1Encodable[] { new DerTaggedObject( true, 0, country ) } );
            }
            if ( a_strStateOrProvince != null )
            {
                DerPrintableString stateOrProvince = new DerPrintableString(a_strStateOrProvince);
                signedProperty.Add( new Asn1Encodable[] { new DerTaggedObject( true, 1, stateOrProvince ) } );
            }

            if ( a_strPostalCode != null )
            {
                vector_1 = new Asn1EncodableVector();
                DerPrintableString postalCode = new DerPrintableString(a_strPostalCode);
                vector_1.Add( new Asn1Encodable[] { postalCode } );
                
                asn1SignatureProductionPlaceSeq = new DerSequence(vector_1);
                signedProperty.Add( new Asn1Encodable[] { new DerTaggedObject(true, 2, asn1SignatureProductionPlaceSeq) } );
            }
            
            // SignerLoc
            DerSequence cadesSignerLoc = new DerSequence( signedProperty );
            return cadesSignerLoc.GetDerEncoded();
        }
        
        /// <summary>
        /// Looks only at the first document, and only for the XML, XADES, FILE and CADES types
        /// compared without case. Every other type, PDF included, reports false without inspecting
        /// the bytes.
        /// </summary>
        public virtual Boolean IsDocumentSigned()
        {
            Boolean bSigned = false;

            if ( m_listDocToBeSigned != null && m_listDocToBeSigned.Count > 0 )
            {
                byte[] arr_document = (byte[])m_listDocToBeSigned[0];

                if ( m_strMimeType.Equals( MIME_TYPE_XML, StringComparison.InvariantCultureIgnoreCase )
                        || m_strMimeType.Equals( MIME_TYPE_XADES, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    bSigned = IsXmlSigned(arr_document);
                }
                else if ( m_strMimeType.Equals( MIME_TYPE_FILE, StringComparison.InvariantCultureIgnoreCase )
                            || m_strMimeType.Equals( MIME_TYPE_CADES, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    bSigned = IsFileSigned(arr_document);
                }
            }
            return bSigned;
        }

        private Boolean IsXmlSigned(byte[] arr_document)
        {
            Boolean bSigned = false;

            XmlDocument doc = new XmlDocument();
            // With XmlResolver set to null, Load does not fetch external DTDs or entities.
            // Malformed XML makes Load throw XmlException, which is not caught here, unlike in
            // IsFileSigned.
            doc.XmlResolver = null;
            using ( MemoryStream ms = new MemoryStream( arr_document ) )
            {
                doc.Load(ms);
            }

            if (doc != null)
            {
                // Any xmldsig Signature element anywhere in the tree counts, whether it is
                // top-level or nested.
                XmlNodeList oNodeList = doc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#");
                if (oNodeList != null && oNodeList.Count > 0)
                {
                    bSigned = true;
                }
            }
            return bSigned;
        }

        private Boolean IsFileSigned(byte[] arr_document)
        {
            Boolean bSigned = false;

            try
            {
                // Any bytes that parse as CMS SignedData count as signed, because only a non-null
                // signer store is checked, not the number of signers. A parse error or any other
                // exception yields false.
                CmsSignedData cmsSignedData = new CmsSignedData(arr_document);
                if (cmsSignedData.GetSignerInfos() != null)
                {
                    bSigned = true;
                }
            }
            catch (Exception)
            {
                bSigned = false;
            }

            return bSigned;
        }

        private byte[] getPolicyDocument()
        {
            if ( m_byteArrPolicyDocument != null && m_byteArrPolicyDocument.Length > 0 )
            {
                return m_byteArrPolicyDocument;
            }

            // A null download result falls through to the final null, so the CADES signer then
            // gets no policy document.
            if ( m_strSignaturePolicyURI != null && !m_strSignaturePolicyURI.Equals( "" ) )
            {
                byte[] arr_policyDoc = Util.Util.DownloadFile( m_strSignaturePolicyURI );
                if ( arr_policyDoc != null )
                {
                    return arr_policyDoc;
                }
            }

            return null;
        }
  }
}
