/*
 * Builds a DSS DecryptRequest XML message for one document, taken from a file path, a stream, a
 * byte array or an XmlDocument. Each constructor checks its arguments in a fixed order, then keeps
 * the content either as parsed XML, when the MIME type is XML, or as raw bytes. The profile id,
 * certificate alias and password are set afterwards. ToXML turns the stored state into the request
 * document and caches it. The two ParseResponse overrides wrap either an error or a server reply
 * in a DecryptionResponse.
 */
using Com.Dallanix.ADSS.Client.API.Exceptions;
using Com.Dallanix.ADSS.Client.API.Util;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Com.Dallanix.ADSS.Client.API.Encryption
{
    public class DecryptionRequest : Request {
	    /// <summary>
	    /// Only MIME_TYPE_XML changes behaviour here. Any other type string, listed or not, is kept
	    /// as given and written as the MimeType attribute of Base64Data.
	    /// </summary>
	    public static String MIME_TYPE_PDF = "PDF";
	    public static String MIME_TYPE_FILE = "FILE";
	    public static String MIME_TYPE_MIME = "MIME";
	    public static String MIME_TYPE_XML = "XML";

	    /// <summary>
	    /// Exactly one of these two fields holds the document: bytes for non-XML types, a parsed
	    /// document for XML.
	    /// </summary>
	    private byte[] m_byteDocToBeDecrypted;
	    private XmlDocument m_xmlDocToBeDecrypted;
	    private String m_strProfileId;
	    private String m_strCertAlias;
	    private String m_strMimeType;
	    private String m_strPassword;

	    /// <summary>
	    /// Checks run in the order originator id, path, MIME type, and the first failure throws a
	    /// plain System.Exception. Values are trimmed before comparison, so a blank value counts as
	    /// missing. The base constructor has already received a_strOriginatorId when these checks
	    /// run.
	    /// </summary>
	    public DecryptionRequest(String a_strOriginatorId, String a_strFilePath, String a_strMimeType) : base(a_strOriginatorId) {
		    if (a_strOriginatorId == null || a_strOriginatorId.Trim().Equals("")){
			    throw new System.Exception("client id is required");
		    } else if (a_strFilePath == null || a_strFilePath.Trim().Equals("")){
			    throw new System.Exception("file path is required");
		    } else if (a_strMimeType == null || a_strMimeType.Trim().Equals("")){
			    throw new System.Exception("file type is required");
		    }
		    m_strMimeType = a_strMimeType;
		    // The comparison ignores case, so "xml" or "Xml" also makes the file be parsed into an
		    // XmlDocument here.
		    if (m_strMimeType.Equals(MIME_TYPE_XML, StringComparison.InvariantCultureIgnoreCase)) {
			    m_xmlDocToBeDecrypted = Util.Util.CreateDocument(Util.Util.ReadFile(a_strFilePath));
		    }else{
			    m_byteDocToBeDecrypted = Util.Util.ReadFile(a_strFilePath);
		    }
	    }

	    /// <summary>
	    /// Same checks and XML split as the path constructor, reading the whole stream through
	    /// Util.ReadStream.
	    /// </summary>
	    public DecryptionRequest(String a_strOriginatorId, Stream a_is, String a_strMimeType) : base (a_strOriginatorId){
		    if (a_strOriginatorId == null || a_strOriginatorId.Trim().Equals("")) {
			    throw new System.Exception("client id is required");
		    } else if (a_is == null) {
			    throw new System.Exception("file input stream is required");
		    } else if (a_strMimeType == null || a_strMimeType.Trim().Equals("")) {
			    throw new System.Exception("file type is required");
		    }
		    m_strMimeType = a_strMimeType;
		    if ( m_strMimeType.Equals(MIME_TYPE_XML, StringComparison.InvariantCultureIgnoreCase) ) {
			    m_xmlDocToBeDecrypted = Util.Util.CreateDocument(Util.Util.ReadStream(a_is));
		    } else {
			    m_byteDocToBeDecrypted = Util.Util.ReadStream(a_is);
		    }
	    }

	    /// <summary>
	    /// For non-XML types the array is stored by reference, so changing it before the first
	    /// ToXML call changes what is encoded.
	    /// </summary>
	    public DecryptionRequest(String a_strOriginatorId, byte[] a_bytes, String a_strMimeType) : base (a_strOriginatorId) {
		    if (a_strOriginatorId == null || a_strOriginatorId.Trim().Equals("")) {
			    throw new System.Exception("client id is required");
		    } else if (a_bytes == null) {
			    throw new System.Exception("file data bytes is required");
		    } else if (a_strMimeType == null || a_strMimeType.Trim().Equals("")) {
			    throw new System.Exception("file type is required");
		    }
		    m_strMimeType = a_strMimeType;
		    if ( m_strMimeType.Equals(MIME_TYPE_XML, StringComparison.InvariantCultureIgnoreCase) ) {
			    m_xmlDocToBeDecrypted = Util.Util.CreateDocument(a_bytes);
		    } else {
			    m_byteDocToBeDecrypted = a_bytes;
		    }
	    }

        /// <summary>
        /// Sets the type to XML directly, so ToXML always emits Base64XML for this instance.
        /// </summary>
        public DecryptionRequest(String a_strOriginatorId, XmlDocument a_objDocument): base(a_strOriginatorId) {
		    if (a_strOriginatorId == null || a_strOriginatorId.Trim().Equals("")) {
			    throw new System.Exception("client id is required");
		    } else if (a_objDocument == null) {
			    throw new System.Exception("xml document is required");
		    }
		    m_strMimeType = DecryptionRequest.MIME_TYPE_XML;
		    m_xmlDocToBeDecrypted = a_objDocument;
	    }

	    /// <summary>
	    /// The profile id becomes the Profile attribute. Once ToXML has cached the document,
	    /// changing it here no longer changes the returned XML.
	    /// </summary>
	    public void SetProfileId(String a_strProfileId) {
		    this.m_strProfileId = a_strProfileId;
	    }

	    /// <summary>
	    /// The alias is written as KeyInfo/KeyName inside EncryptionKey.
	    /// </summary>
	    public void SetCertificateAlias(String a_strCertAlias) {
		    this.m_strCertAlias = a_strCertAlias;
	    }

	    public void SetPassword(String a_strPassword) {
		    this.m_strPassword = a_strPassword;
	    }

	    /// <summary>
	    /// Error path: builds the response from a message and an exception instead of from a
	    /// document.
	    /// </summary>
	    protected override Response ParseResponse(String a_strErrorMessage, System.Exception ex) {
		    return new DecryptionResponse(a_strErrorMessage, ex);
	    }

	    /// <summary>
	    /// Hands the inherited m_objResponseSigningCertificates to the response before it parses
	    /// the server reply.
	    /// </summary>
	    protected override Response ParseResponse(object a_objDocument) {
            DecryptionResponse a_objResponse = new DecryptionResponse(this.m_objResponseSigningCertificates);
		    a_objResponse.Parse(a_objDocument);
		    return a_objResponse;
	    }

	    /// <summary>
	    /// Returns the cached m_objRequestDoc when present. Otherwise it writes DecryptRequest with
	    /// OptionalInputs (ClaimedIdentity/Name = originator, EncryptionKey/KeyInfo/KeyName =
	    /// alias) and InputDocuments/Document holding the Base64 content, then loads that text into
	    /// a new XmlDocument and caches it.
	    /// </summary>
	    public override XmlDocument ToXML() {
		    if ( m_objRequestDoc != null )  {
                return this.m_objRequestDoc;
            }
            StringBuilder a_strXmlSb = new StringBuilder();

		    XmlWriterSettings a_xmlWriterSettings = new XmlWriterSettings();
		    a_xmlWriterSettings.Encoding = Encoding.UTF8;
		    XmlWriter a_objxmlWriter = XmlWriter.Create(a_strXmlSb, a_xmlWriterSettings);
		    a_objxmlWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
		    // The DSS encryption namespace is bound to ns2 and xmldsig becomes the default
		    // namespace, so KeyInfo and KeyName below, written without a prefix, fall in the
		    // xmldsig namespace.
		    a_objxmlWriter.WriteStartElement("ns2", "DecryptRequest", "urn:oasis:names:tc:dss:1.0:profiles:encryption:schema#");
		    a_objxmlWriter.WriteAttributeString("xmlns", null, null, "http://www.w3.org/2000/09/xmldsig#");
		    a_objxmlWriter.WriteAttributeString("xmlns", "ns3", null, "http://www.w3.org/2001/04/xmlenc#");
		    a_objxmlWriter.WriteAttributeString("xmlns", "ns4", null, "urn:oasis:names:tc:dss:1.0:core:schema");
		    a_objxmlWriter.WriteAttributeString("Profile", m_strProfileId);
		    a_objxmlWriter.WriteAttributeString("RequestID", m_strRequestId);
		    a_objxmlWriter.WriteStartElement("ns4", "OptionalInputs", null);
		    a_objxmlWriter.WriteStartElement("ns4", "ClaimedIdentity", null);
		    a_objxmlWriter.WriteStartElement("ns4", "Name", null);
		    a_objxmlWriter.WriteString(m_strOriginatorId);
		    // Each End call closes the innermost open element: first Name, then ClaimedIdentity.
		    // OptionalInputs stays open for EncryptionKey.
		    a_objxmlWriter.WriteEndElement();
		    a_objxmlWriter.WriteFullEndElement();
		    a_objxmlWriter.WriteStartElement("ns2", "EncryptionKey", null);
		    // EncryptedKeyId is the fixed value "keyID" for every request.
		    a_objxmlWriter.WriteAttributeString("EncryptedKeyId", "keyID");
		    a_objxmlWriter.WriteStartElement("KeyInfo", null);
		    a_objxmlWriter.WriteStartElement("KeyName", null);
		    a_objxmlWriter.WriteString(m_strCertAlias);
		    a_objxmlWriter.WriteEndElement();
		    // Closes KeyInfo, EncryptionKey and then OptionalInputs, in that order.
		    a_objxmlWriter.WriteEndElement();
		    a_objxmlWriter.WriteFullEndElement();
		    a_objxmlWriter.WriteEndElement();
		    a_objxmlWriter.WriteStartElement("ns4", "InputDocuments", null);
		    a_objxmlWriter.WriteStartElement("ns4", "Document", null);
		    byte[] a_byteB64 = null;
		    // Bytes take precedence. A byte-backed document becomes Base64Data with a MimeType
		    // attribute; otherwise the XmlDocument is serialised by Util.XmlToByte and sent as
		    // Base64XML without one.
		    if (m_byteDocToBeDecrypted != null) {
			    a_objxmlWriter.WriteStartElement("ns4", "Base64Data", null);
			    a_objxmlWriter.WriteAttributeString("MimeType", m_strMimeType);
			    a_byteB64 = m_byteDocToBeDecrypted;
		    }else{
			    a_objxmlWriter.WriteStartElement("ns4", "Base64XML", null);
			    a_byteB64 = Util.Util.XmlToByte(m_xmlDocToBeDecrypted);
		    }
		    // The whole buffer is encoded; for example, 3 bytes give 4 Base64 characters.
		    a_objxmlWriter.WriteString((Convert.ToBase64String(a_byteB64, 0, a_byteB64.Length)));
		    // Closes Base64Data or Base64XML, then Document, InputDocuments and the DecryptRequest
		    // root.
		    a_objxmlWriter.WriteFullEndElement();
		    a_objxmlWriter.WriteEndElement();
		    a_objxmlWriter.WriteEndElement();
		    a_objxmlWriter.WriteEndElement();
		    a_objxmlWriter.WriteEndDocument();
		    a_objxmlWriter.Flush();
		    a_objxmlWriter.Close();

            // Parsing the written text again yields a DOM that later calls reuse through the early
            // return at the top.
            m_objRequestDoc = new XmlDocument();
            m_objRequestDoc.LoadXml(a_strXmlSb.ToString());

            return m_objRequestDoc;
	    }
    }
}
