/*
 * Builds a PDF signing request and sends it in one of three wire forms: a SignRequest XML, a
 * DSS-style XML request, or HTTP headers with a body or multipart parts. Setters store appearance
 * texts (UTF-8 bytes run through Util.Encode), images, positions, permissions and PAdES options in
 * fields that the builders read later. ToXML and both ToHTTP overloads first run createWatermark,
 * which may replace the documents in m_listDocToBeSigned. When local hashing is on,
 * ComputePdfHashIfRequired prepares each PDF with a PDFSigner and only digests are sent, with the
 * signers kept in m_listPdfSigners. Send takes that local-hash route itself and hands replies,
 * signers and PAdES settings to PdfSigningResponse; otherwise it defers to the base class.
 */
using System.Diagnostics.CodeAnalysis;
using System; 
using System.IO;
using System.Collections; 
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Signing.PDF;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Constants;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	/// <summary> A PDF specific implementation of SigningRequest.
	/// </summary>
	public class PdfSigningRequest:SigningRequest {
		/// <summary>
		/// When true, each PDF is prepared and hashed on the client and only digests are sent. Most
		/// appearance fields are then left out of every request form, because PDFSigner builds the
		/// appearance into the PDF instead.
		/// </summary>
		protected bool m_bLocalHash = false;
		/// <summary>
		/// Passed to PDFSigner.SetHashAlgorithm in the local-hash path, and added by Send to the
		/// response inputs for PAdES; SHA256 unless SetHashAlgorithm changes it.
		/// </summary>
		protected string m_strHashAlgorithm = "SHA256";
		/// <summary>
		/// Holds the value produced by SetSignedBy: the encoded text, or the raw argument if
		/// encoding threw. m_strContactInfo, m_strSigningLocation and m_strSigningReason follow the
		/// same rule.
		/// </summary>
		private string m_strSignedBy;
		private string m_strContactInfo;
		/// <summary>
		/// Raw image bytes; each builder converts them with Convert.ToBase64String at write time.
		/// </summary>
		private byte[] m_byteCompanyLogo;
		private String m_strSigningField;
		private byte[] m_byteHandSignature;
		/// <summary>
		/// Zero means unset: the builders send the area only when it is greater than zero.
		/// </summary>
		private int m_iSigningArea;
		private String m_strSigningLocation;
		private String m_strSigningReason;
		/// <summary>
		/// Zero also means unset here; a value above zero becomes the page attribute or header.
		/// </summary>
		private int m_iSigningPage;
		/// <summary>
		/// Handed to PDFSigner.SetContentSize in the local-hash path; 0 unless
		/// SetSignatureDictionarySize is called.
		/// </summary>
		private int m_iSigSize = 0;
		/// <summary>
		/// Expected to be one of the CERTIFIED_ constants or NO_RESTRICTIONS. PDFSigner applies it
		/// only when the PAdES type does not contain PAdES-LTV.
		/// </summary>
		private int m_iCertifyPermission;
		/// <summary>
		/// Folder handed to PDFSigner, and copied into PdfWatermark's static font directory at the
		/// moment SetWatermarkInfo is called.
		/// </summary>
		private String m_strFontRepository;
		/// <summary>
		/// Sent as the SIGNING_CERTIFICATE header (raw certificate bytes through Util.Encode) and
		/// given to PDFSigner for local hashing.
		/// </summary>
		private X509Certificate m_certSignerCertificate;
		/// <summary>
		/// Appearance PDF bytes; ComputePdfHashIfRequired wraps them in a PDFSignatureAppearance
		/// when they are not null.
		/// </summary>
		private byte[] m_byteSignatureAppearance = null;
		/// <summary>
		/// Rebuilt on every ComputePdfHashIfRequired call with one PDFSigner per document, in the
		/// same order as the digests it returns. Send passes the list on to the response parser.
		/// </summary>
		private	ArrayList m_listPdfSigners;
		/// <summary>
		/// Passed to PDFSigner only when not null.
		/// </summary>
		private String m_strPdfSignatureMode = null;
		// Pades signing
		
		private string m_strPadesSignatureType = null;
		// Pades signing
		// Verification Data
		private string m_strVerificationServiceAddress = null;
		/// <summary>
		/// The verification address and profile, and the two TSA fields, are read only by Send in
		/// the local-hash PAdES path. When the verification address is empty, Send derives default
		/// addresses from the signing URL, and these four values are not passed on.
		/// </summary>
		private string m_strVerificationProfile = null;
		// Verification Data
		// TSA Data
		private string m_strTimeStampServiceAddress = null;
		/// <summary>
		/// Sent only alongside a non-empty verification address; see Send.
		/// </summary>
		private string m_strTimeStampPolicyId = null;
		// TSA Data

		// MultiSignature Positions
		private ArrayList m_lstSignaturePosition;
		
		/// <summary>
		/// m_lstSignaturePosition, this list and m_lstSignatureFieldsName are read by the same
		/// index, so entry i of each describes position i. ToDSS and the HTTP builders index this
		/// list by position whenever it is non-empty.
		/// </summary>
		private ArrayList m_lstSignatureAppearanceId;
				
		/// <summary>
		/// Names the empty fields created in the local-hash path, and supplies the FieldName or
		/// SIGNING_FIELD value for each position, so it needs an entry for every position.
		/// </summary>
		private ArrayList m_lstSignatureFieldsName;
		
		//Permission Password
		private String m_strPermissionPassPhrase;

		// Allow Printing Resolution
		private String m_strAllowPrintingResolution = null;
		
		/// <summary>
		/// These six flags and m_strAllowPrintingResolution become document-level permissions on
		/// PDFSigner. This happens only in the local-hash path, and only when the PAdES type is not
		/// LTV.
		/// </summary>
		private bool m_bAllowModification = false;

		private bool m_bAllowCopyingAndExtraction = false;

		private bool m_bAllowDocumentAssembly = false;

		private bool m_bAllowTextAccess = false;

		private bool m_bAllowFormFilling = false;

		private bool m_bAllowCommenting = false;

		/// <summary>
		/// Stored by SetSigAppearanceId and returned by GetSigAppearanceId. The request builders
		/// read appearance IDs from m_lstSignatureAppearanceId instead.
		/// </summary>
		private String sigAppearanceId;
 
		/// <summary>
		/// When set, createWatermark stamps every document with its text or image before the
		/// request is built.
		/// </summary>
		private PdfWatermarkInfo m_objPdfWatermarkInfo;

		/// <summary>
		/// Together with m_strFormFieldValue, applied by createWatermark to every document, but
		/// only when no watermark info is set.
		/// </summary>
		private String m_strFormFieldName;
		private String m_strFormFieldValue;
		/// <summary>
		/// m_bDocumentLock and m_listOfFieldsToLock reach PDFSigner only when local hashing is on.
		/// </summary>
		private bool m_bDocumentLock = false;
		private ArrayList m_listOfFieldsToLock;

		#region constants
		//Pades Signature Type
		public static String PADES_BES = @"PAdES-BES";
		/// <summary>
		/// Values for SetPadesSignatureType. ComputePdfHashIfRequired tests the type with
		/// Contains("PAdES-LTV"), so PADES_LTV, or any type containing that text, skips the certify
		/// and document-level permissions.
		/// </summary>
		public static String PADES_T = @"PAdES-T";
		public static String PADES_LTV = @"PAdES-LTV";

		//Visible Signature Constants
		public static int TOP_LEFT = Constants.TOP_LEFT;
		/// <summary>
		/// Area codes for SetSigningArea, copied from the Constants class.
		/// </summary>
		public static int TOP_RIGHT = Constants.TOP_RIGHT;
		public static int CENTER = Constants.CENTER;
		public static int BOTTOM_LEFT = Constants.BOTTOM_LEFT;
		public static int BOTTOM_RIGHT = Constants.BOTTOM_RIGHT;

		//PDF Certification constants
		public static int NO_RESTRICTIONS = 0;
		/// <summary>
		/// GetCertifyPermission maps the parsed document's permission onto these values, with
		/// NO_RESTRICTIONS (0) as its fallback.
		/// </summary>
		public static int CERTIFIED_NO_CHANGES_ALLOWED = Constants.CERTIFIED_NO_CHANGES_ALLOWED;
		public static int CERTIFIED_FORM_FILLING = Constants.CERTIFIED_FORM_FILLING;
		public static int CERTIFIED_FORM_FILLING_AND_ANNOTATIONS = Constants.CERTIFIED_FORM_FILLING_AND_ANNOTATIONS;

		//Hash Algorithms
		public static String SHA1 = @"SHA1";
		/// <summary>
		/// Names accepted by SetHashAlgorithm; the field default is SHA256.
		/// </summary>
		public static String SHA256 = @"SHA256";
		public static String SHA384 = @"SHA384";
		public static String SHA512 = @"SHA512";
		

		#endregion

		/// <summary>
		/// Each constructor hands the document to the base class with the PDF MIME type, which
		/// SetMimeType can later replace.
		/// </summary>
		public PdfSigningRequest(String a_strOriginatorId, String a_strFilePath):base(a_strOriginatorId, a_strFilePath, MIME_TYPE_PDF) 
		{
		}
		public PdfSigningRequest(String a_strOriginatorId, Stream a_objIs):base(a_strOriginatorId, a_objIs, MIME_TYPE_PDF) 
		{
		}

		public PdfSigningRequest(String a_strOriginatorId, byte[] a_byteDocToBeSigned):base (a_strOriginatorId, a_byteDocToBeSigned, MIME_TYPE_PDF) 
		{
		}

		/// <summary>
		/// A value longer than one character makes the local-hash path ask PDFSigner for a
		/// PADES_SIG signature. Any non-empty value makes Send add the PAdES type, hash algorithm,
		/// and verification and TSA details to the response inputs.
		/// </summary>
		public void SetPadesSignatureType(String a_strPadesSignatureType)
		{
			this.m_strPadesSignatureType = a_strPadesSignatureType;
		}
		public void SetVerificationServiceAddress(string a_strVerificationServiceAddress)
		{
			this.m_strVerificationServiceAddress = a_strVerificationServiceAddress;
		}
		public void SetVerificationProfile(string a_strVerificationProfile)
		{
			this.m_strVerificationProfile = a_strVerificationProfile;
		}
		public void SetTimeStampServiceAddress(string a_strTimeStampServiceAddress)
		{
			this.m_strTimeStampServiceAddress = a_strTimeStampServiceAddress;
		}
		public void SetTimeStampPolicyId(string a_strTimeStampPolicyId)
		{
			this.m_strTimeStampPolicyId = a_strTimeStampPolicyId;
		}
		/// <summary>
		/// Replaces the MIME type used for the MimeType attribute and the MIME_TYPE header. The
		/// multipart path overwrites it with HASH when local hashing is on.
		/// </summary>
		public void SetMimeType(string a_strMimeType)
		{
			m_strMimeType = a_strMimeType;
		}

		public void SetWatermarkInfo(PdfWatermarkInfo a_objPdfWatermarkInfo)
		{
			this.m_objPdfWatermarkInfo = a_objPdfWatermarkInfo;
			// Copies the current font repository into PdfWatermark's static setting, so
			// SetFontRepository must be called first; a later SetFontRepository call does not
			// reach the watermark.
			Com.Dallanix.ADSS.Client.API.Signing.PDF.PdfWatermark.setFontDirectory(this.m_strFontRepository);
		}
		/// <summary> Sets the Form field and its value that need to be changes in the PDF.
		/// </summary>
		public void SetFormFieldValue(string a_strFormFieldName, string a_strFormFieldValue)
		{
			// Both name and value must be non-null for createWatermark to apply the change.
			this.m_strFormFieldName = a_strFormFieldName;
			this.m_strFormFieldValue = a_strFormFieldValue;
		}
		public void SetSigAppearanceId(string a_strSigAppID)
		{
			sigAppearanceId = a_strSigAppID;
		}

		public String GetSigAppearanceId()
		{
			return this.sigAppearanceId;
		}
		/// <summary>  Sets the contact information of the signer. It will be
		/// displayed with signature (if appearance's shown).
		/// </summary>
		/// <param name="a_strContactInfo">Contact information of the signer.
		/// </param>
		public void SetContactInfo(string a_strContactInfo) 
		{
			//Base 64 Encode A String
			try 
			{
				// Util.Encode runs over the UTF-8 bytes, and the raw text is stored if anything
				// throws. A null argument makes GetBytes throw ArgumentNullException, so the catch
				// stores null and the contact info is then left out of every request.
				m_strContactInfo = Util.Util.Encode(System.Text.Encoding.UTF8.GetBytes(a_strContactInfo));
			}
			catch(Exception) 
			{
				m_strContactInfo = a_strContactInfo;
			}
		}

		/// <summary>
		/// Positive values are sent as the SIGNING_AREA attribute or header, for example the
		/// TOP_RIGHT constant above.
		/// </summary>
		public void SetSigningArea(int a_iSigningArea) 
		{
			m_iSigningArea = a_iSigningArea;
		}

		/// <summary>
		/// Sent as FieldName in the DSS form and as the SIGNING_FIELD header. With several
		/// positions, that header is replaced by the comma-joined position names.
		/// </summary>
		public void SetSigningField(String a_strSigningField) 
		{
			m_strSigningField = a_strSigningField;
		}

		/// <summary>  Sets the signing location. This will only be displayed with
		/// the signature (if appearnace is shown).
		/// </summary>
		/// <param name="a_strSigningLocation">Location where signing is taking place.
		/// </param>
		public void SetSigningLocation(string a_strSigningLocation) 
		{
			try 
			{
				// Same encode-or-fallback rule as SetContactInfo: the stored value is the encoded
				// UTF-8 text, or the raw argument when encoding throws.
				m_strSigningLocation = Util.Util.Encode(System.Text.Encoding.UTF8.GetBytes(a_strSigningLocation));
			}
			catch(Exception) 
			{
				m_strSigningLocation = a_strSigningLocation;
			}
		}

		/// <summary> Sets the signing page no. Specifies on which page the signature should
		/// be appeared.
		/// </summary>
		/// <param name="a_iSigningPage">Page no where signature should be applied.
		/// </param>
		public void SetSigningPage(int a_iSigningPage) 
		{
			// Zero or a negative value leaves the page out. The multi-position HTTP builders
			// replace it with the comma-joined page numbers.
			m_iSigningPage = a_iSigningPage;
		}

		public void SetSignatureDictionarySize(int a_iSigSize)
		{
			m_iSigSize = a_iSigSize;
		}
		/// <summary> Sets the signing reason.
		/// </summary>
		/// <param name="a_strSigningReason">Reason of signing.
		/// </param>
		public void SetSigningReason(string a_strSigningReason) 
		{
			//Base 64 Encode A String
			try 
			{
				// Same encode-or-fallback rule as SetContactInfo; a null reason ends up stored as
				// null and is not sent.
				m_strSigningReason = Util.Util.Encode(System.Text.Encoding.UTF8.GetBytes(a_strSigningReason));
			}
			catch(Exception) 
			{
				m_strSigningReason = a_strSigningReason;
			}
		}

		/// <summary> Sets the company logo. 
		/// </summary>
		/// <param name="a_strCompanyLogo">Path of the company logo including complete path and file name.
		/// </param>
		public void SetCompanyLogo(string a_strCompanyLogo) 
		{
			// The file is read immediately, so changes to the file after this call do not affect
			// the request.
			m_byteCompanyLogo = Util.Util.ReadFile(a_strCompanyLogo);
		}

		/// <summary> Sets the company logo. 
		/// </summary>
		/// <param name="a_byteCompanyLogo">Bytes of the company logo.
		/// </param>
		public void SetCompanyLogo(byte[] a_byteCompanyLogo) 
		{
			m_byteCompanyLogo = a_byteCompanyLogo;
		}

		/// <summary> Sets the hand signature. Hand signature is optional. Company
		/// string and image both can be set. 
		/// </summary>
		/// <param name="a_strHandSignature">Path of the hand signature image file including complete path and file name. (Image should be .gif
		/// format).
		/// </param>
		public void SetHandSignature(string a_strHandSignature) 
		{
			// Read immediately, like the logo; the bytes are sent as Base64 or passed to PDFSigner
			// as a Base64 string.
			m_byteHandSignature = Util.Util.ReadFile(a_strHandSignature);
		}

		/// <summary> Sets the hand signature. Hand signature is optional Company
		/// string and image both can be set.
		/// </summary>
		/// <param name="a_byteHandSignature">The bytes of the hand signature image (Image should be .gif
		/// format).
		/// </param>
		public void SetHandSignature(byte[] a_byteHandSignature) 
		{
			this.m_byteHandSignature = a_byteHandSignature;
		}

		public void SetCertifyPermission(int a_iCertifyPermission) {
			this.m_iCertifyPermission = a_iCertifyPermission;
		}

		/// <summary> Sets Font Repository. Watermarking feature is control from this.
		/// </summary>
		/// <param name="a_strFontRepository">The folder which contains all the font files.
		/// </param>
		public void SetFontRepository(string a_strFontRepository) {
			m_strFontRepository = a_strFontRepository;
		}

		/// <summary>Sets who will be appearing as "signed by". This is the display text aginst "sigiend by"  in visible signature.
		/// Default is Subject.CN of certificate. 
		/// </summary>
		/// <param name="a_strSignedBy">The display text for "signed by" in visible signature.
		/// </param>
		public void SetSignedBy(string a_strSignedBy) 
		{
			//Base 64 Encode A String
			try 
			{
				// Encoded like the other display texts. The XML builders send it as the
				// Subject:CommonName item, and the HTTP builders as SIGNED_BY.
				m_strSignedBy = Util.Util.Encode(System.Text.Encoding.UTF8.GetBytes(a_strSignedBy));
			}
			catch(Exception) 
			{
				m_strSignedBy = a_strSignedBy;
			}

		}

		/// <summary>  Sets the local hash.
		/// </summary>
		/// <param name="a_bLocalHash">Whether to send hash or the actual document</param>
		public void SetLocalHash(bool a_bLocalHash)
		{
			// Call this before SetSignatureAppearance(string), which reads its file only when this
			// flag is already true.
			m_bLocalHash = a_bLocalHash;
		}

		/// <summary>  Sets the hash Algorithm.
		/// </summary>
		/// <param name="a_strHashAlgorithm">The hash algorithm used to compute the hash</param>
		public void SetHashAlgorithm(String a_strHashAlgorithm)
		{
			m_strHashAlgorithm = a_strHashAlgorithm;
		}

		/// <summary>  Sets the certificate of the signer.
		/// </summary>
		/// <param name="a_certSignerCertificate">The certificate.
		/// </param>
		public void SetSignerCertificate(X509Certificate a_certSignerCertificate)
		{
			this.m_certSignerCertificate = a_certSignerCertificate;
		}

		public void SetSignerCertificate(string a_strCertPath)
		{
			// A null or empty path leaves any certificate set earlier in place. Otherwise the file
			// is loaded into a new X509Certificate, which throws if the file cannot be read as a
			// certificate.
			if(a_strCertPath != null && !a_strCertPath.Equals(""))
			{
				this.m_certSignerCertificate = new X509Certificate(a_strCertPath);
			}
		}

		public void SetSignatureAppearance(byte[] a_byteSignatureAppearance) 
		{
			this.m_byteSignatureAppearance = a_byteSignatureAppearance;
		}

		public void SetSignatureAppearance(string a_strFilePath) 
		{
			// Reads the file only when local hashing is already on; otherwise the call has no
			// effect.
			if (m_bLocalHash) {
				this.m_byteSignatureAppearance = Util.Util.ReadFile(a_strFilePath);
			}
		}

		/// <summary>  Sets the PDF signature mode.
		/// </summary>
		/// <param name="a_strPdfSignatureMode"> : A string containing PDF mode.
		///  "Certification" - For first signature if no approval signatures are present.
		///  "Revision" - For preserving old signature and add a new one. 
		///  "Auto" - It finds out the mode automatically.
		/// </param>
		public void SetPdfSignatureMode(String a_strPdfSignatureMode)
		{
			m_strPdfSignatureMode = a_strPdfSignatureMode;
		}

		/// <summary>  Sets the permission passPhrase.
		/// </summary>
		/// <param name="a_strPermissionPassPhrase"> : The permission PassPhrase.
		/// </param>
		public void SetPermissionPassPhrase(String a_strPermissionPassPhrase)
		{
			// Passed together with the permission list to PDFSigner.SetPdfDocumentLevelPermission.
			this.m_strPermissionPassPhrase = a_strPermissionPassPhrase;
		}

		// Allow Printing Resolution
		/// <summary>  Sets the Printing Resolution.
		/// </summary>
		/// <param name="a_strAllowPrintingResolution"> high, degraded
		/// </param>
		public void SetAllowPrintingResolution(String a_strAllowPrintingResolution)
		{
			// Compared case-insensitively with "high" in ComputePdfHashIfRequired: "high" gives
			// PRINTING, and any other non-empty value gives DEGRADED_PRINTING.
			this.m_strAllowPrintingResolution = a_strAllowPrintingResolution;
		}

		/// <summary>  Sets the Allow Modification.
		/// </summary>
		/// <param name="a_bAllowModification">Set true to Enable and false to Disable
		/// </param>
		public void SetAllowModification(bool a_bAllowModification)
		{
			this.m_bAllowModification = a_bAllowModification;
		}

		/// <summary>  Sets the Allow Copying And Extraction.
		/// </summary>
		/// <param name="a_bAllowCopyingAndExtraction">Set true to Enable and false to Disable
		/// </param>
		public void SetAllowCopyingAndExtraction(bool a_bAllowCopyingAndExtraction)
		{
			this.m_bAllowCopyingAndExtraction = a_bAllowCopyingAndExtraction;
		}

		/// <summary>  Sets the Allow Document Assembly.
		/// </summary>
		/// <param name="a_bAllowDocumentAssembly">Set true to Enable and false to Disable
		/// </param>
		public void SetAllowDocumentAssembly(bool a_bAllowDocumentAssembly)
		{
			this.m_bAllowDocumentAssembly = a_bAllowDocumentAssembly;
		}

		/// <summary>  Sets the Allow Text Access.
		/// </summary>
		/// <param name="a_bAllowTextAccess">Set true to Enable and false to Disable
		/// </param>
		public void SetAllowTextAccess(bool a_bAllowTextAccess)
		{
			this.m_bAllowTextAccess = a_bAllowTextAccess;
		}

		/// <summary>  Sets the Allow Form Filling.
		/// </summary>
		/// <param name="a_bAllowFormFilling">Set true to Enable and false to Disable
		/// </param>
		public void SetAllowFormFilling(bool a_bAllowFormFilling)
		{
			this.m_bAllowFormFilling = a_bAllowFormFilling;
		}

		/// <summary>  Sets the Allow Commenting.
		/// </summary>
		/// <param name="a_bAllowCommenting">Set true to Enable and false to Disable
		/// </param>
		public void SetAllowCommenting(bool a_bAllowCommenting)
		{
			this.m_bAllowCommenting = a_bAllowCommenting;
		}

		public void SetDocumentLock(bool a_bDocumentLock)
		{
			this.m_bDocumentLock = a_bDocumentLock;
		}

		public void SetListOfFieldsToLock(ArrayList a_listOfFieldsToLock)
		{
			// Replaces the whole list, which discards any names added earlier with AddFieldToLock.
			this.m_listOfFieldsToLock = a_listOfFieldsToLock;
		}

		public void AddFieldToLock(String a_strFieldName)
		{
			// Creates the list on first use, so AddFieldToLock works without
			// SetListOfFieldsToLock; duplicate names are kept.
			if( m_listOfFieldsToLock == null)
			{
				m_listOfFieldsToLock = new ArrayList();
			}
			m_listOfFieldsToLock.Add(a_strFieldName);
		}

		/// <summary> Writes the overridden profile attributes to the request XML.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void SetOverriddenProfileAttributes(XmlWriter SignXmlRequest) 
		{
			// Used only by ToXML. The ProfileAttributes element is always written, and it stays
			// empty when local hashing is on.
			SignXmlRequest.WriteStartElement("ProfileAttributes");

			if (!this.m_bLocalHash) // send custom visible signature params only in case the hash isn't calculated locally
			{
				// Every attribute below has one shape: a ProfileAttribute holding an AttributeID
				// constant and an AttributeValue, which wraps a StringValue, or a Base64Value for
				// the two images. Each attribute is written only when its field is set.
				if (!string.IsNullOrEmpty(m_strContactInfo)) {
				// write concact info element
				SignXmlRequest.WriteStartElement("ProfileAttribute", null);
				SignXmlRequest.WriteStartElement("AttributeID", null);
				SignXmlRequest.WriteString(HTTPMessageConstants.CONTACT_INFO);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteStartElement("AttributeValue", null);
				SignXmlRequest.WriteStartElement("StringValue", null);
				SignXmlRequest.WriteString(m_strContactInfo);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
			}

			// Numbers are written as decimal strings; for example, area 3 becomes "3".
			if (m_iSigningArea > 0) 
			{
				SignXmlRequest.WriteStartElement("ProfileAttribute", null);
				SignXmlRequest.WriteStartElement("AttributeID", null);
				SignXmlRequest.WriteString(HTTPMessageConstants.SIGNING_AREA);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteStartElement("AttributeValue", null);
				SignXmlRequest.WriteStartElement("StringValue", null);
				SignXmlRequest.WriteString(Convert.ToString(m_iSigningArea));
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
			}

			if (!String.IsNullOrEmpty(m_strSigningField))
			{
				SignXmlRequest.WriteStartElement("ProfileAttribute", null);
				SignXmlRequest.WriteStartElement("AttributeID", null);
				SignXmlRequest.WriteString(HTTPMessageConstants.SIGNING_FIELD);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteStartElement("AttributeValue", null);
				SignXmlRequest.WriteStartElement("StringValue", null);
				SignXmlRequest.WriteString(m_strSigningField);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
			}
			if (!string.IsNullOrEmpty(m_strSigningLocation)) {
				SignXmlRequest.WriteStartElement("ProfileAttribute", null);
				SignXmlRequest.WriteStartElement("AttributeID", null);
				SignXmlRequest.WriteString(HTTPMessageConstants.SIGNING_LOCATION);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteStartElement("AttributeValue", null);
				SignXmlRequest.WriteStartElement("StringValue", null);
				SignXmlRequest.WriteString(m_strSigningLocation);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
			}

			if (m_iSigningPage > 0) {
				SignXmlRequest.WriteStartElement("ProfileAttribute", null);
				SignXmlRequest.WriteStartElement("AttributeID", null);
				SignXmlRequest.WriteString(HTTPMessageConstants.SIGNING_PAGE);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteStartElement("AttributeValue", null);
				SignXmlRequest.WriteStartElement("StringValue", null);
				SignXmlRequest.WriteString(Convert.ToString(m_iSigningPage));
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
			}

			if (!string.IsNullOrEmpty(m_strSigningReason)) {
				SignXmlRequest.WriteStartElement("ProfileAttribute", null);
				SignXmlRequest.WriteStartElement("AttributeID", null);
				SignXmlRequest.WriteString(HTTPMessageConstants.SIGNING_REASON);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteStartElement("AttributeValue", null);
				SignXmlRequest.WriteStartElement("StringValue", null);
				SignXmlRequest.WriteString(m_strSigningReason);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
			}
			  
			// Images go out as Base64 of the raw bytes; an empty array still produces an element
			// with empty text.
			if (m_byteCompanyLogo != null) {
				SignXmlRequest.WriteStartElement("ProfileAttribute", null);
				SignXmlRequest.WriteStartElement("AttributeID", null);
				SignXmlRequest.WriteString(HTTPMessageConstants.COMPANY_LOGO);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteStartElement("AttributeValue", null);
				SignXmlRequest.WriteStartElement("Base64Value", null);
				SignXmlRequest.WriteString(Convert.ToBase64String(m_byteCompanyLogo));
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
			}

			if (m_byteHandSignature != null) {
				SignXmlRequest.WriteStartElement("ProfileAttribute", null);
				SignXmlRequest.WriteStartElement("AttributeID", null);
				SignXmlRequest.WriteString(HTTPMessageConstants.HAND_SIGNATURE);
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteStartElement("AttributeValue", null);
				SignXmlRequest.WriteStartElement("Base64Value", null);
				SignXmlRequest.WriteString(Convert.ToBase64String(m_byteHandSignature));
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
				SignXmlRequest.WriteEndElement();
			}
			}
			// Closes ProfileAttributes in both modes.
			SignXmlRequest.WriteEndElement();
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")] 
		private void SetVisibleSignatureConfiguration(XmlWriter SignDssRequest) 
		{
			// Writes the single, position-free visible signature configuration used by ToDSS.
			// Nothing at all is written when local hashing is on, including the appearance-ID
			// block further down, which sits inside the same check.
			if(!this.m_bLocalHash)
			{
				// build visible signature configuration only if any signature appearance item is set
				if(!String.IsNullOrEmpty(m_strSigningField)  || 
					!string.IsNullOrEmpty(m_strContactInfo) || 
					!String.IsNullOrEmpty(m_strSigningLocation) || 
					!String.IsNullOrEmpty(m_strSigningReason) || 
					m_byteCompanyLogo != null || 
					m_byteHandSignature != null || 
					m_strSignedBy != null) 
				{
				// m_strSignedBy only has to be non-null to open this block, while its item below
				// needs a non-empty value. An empty value therefore yields a configuration with
				// just the policy and an empty items element.
				SignDssRequest.WriteStartElement("ns3","VisibleSignatureConfiguration",null);
				SignDssRequest.WriteStartElement("ns3","VisibleSignaturePolicy",null);
				SignDssRequest.WriteString("GeneralPolicy");
				SignDssRequest.WriteEndElement();
				if (!String.IsNullOrEmpty(m_strSigningField)) 
				{
					SignDssRequest.WriteStartElement("ns3","FieldName",null);
					SignDssRequest.WriteString(m_strSigningField);
					SignDssRequest.WriteEndElement();
				}
				// All items share one shape: an ItemName, then an ItemValue whose xsi:type selects
				// string or image. That ItemValue holds either a nested ItemValue for text or a
				// Base64Data element for images.
				SignDssRequest.WriteStartElement("ns3","VisibleSignatureItemsConfiguration",null);
				if (!string.IsNullOrEmpty(m_strContactInfo)) 
				{
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					SignDssRequest.WriteString("SignerContactInfo");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					// The xsi namespace is declared on each typed ItemValue rather than once on
					// the root element.
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueStringType");
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteString(m_strContactInfo);
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				if (!String.IsNullOrEmpty(m_strSigningLocation)) 
				{
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					SignDssRequest.WriteString("SignatureProductionPlace");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueStringType");
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteString(m_strSigningLocation);
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				if (!String.IsNullOrEmpty(m_strSigningReason)) 
				{
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					SignDssRequest.WriteString("SignatureReason");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueStringType");
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteString(m_strSigningReason);
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				if (!string.IsNullOrEmpty(m_strSignedBy)) {
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					// The signed-by text is sent under the item name Subject:CommonName.
					SignDssRequest.WriteString("Subject:CommonName");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueStringType");
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteString(m_strSignedBy);
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				if (m_byteCompanyLogo != null) 
				{
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					// The company logo travels as an image-typed item named CustomText, and the
					// hand signature below travels as SignerImage.
					SignDssRequest.WriteString("CustomText");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueImageType");
					SignDssRequest.WriteStartElement("Base64Data",null);
					SignDssRequest.WriteString(Convert.ToBase64String(m_byteCompanyLogo));
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				if (m_byteHandSignature != null)
				{
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					SignDssRequest.WriteString("SignerImage");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueImageType");
					SignDssRequest.WriteStartElement("Base64Data",null);
					SignDssRequest.WriteString(Convert.ToBase64String(m_byteHandSignature));
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				// Closes VisibleSignatureItemsConfiguration, then VisibleSignatureConfiguration.
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteEndElement();
			}

			// Writes a second VisibleSignatureConfiguration with an empty policy that carries only
			// the first appearance ID. It can follow the one above, because each block is checked
			// on its own.
			if (this.m_lstSignatureAppearanceId != null && this.m_lstSignatureAppearanceId.Count > 0)
			{
				SignDssRequest.WriteStartElement("ns3","VisibleSignatureConfiguration",null);
				SignDssRequest.WriteStartElement("ns3","VisibleSignaturePolicy",null);
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteStartElement("ns3","other",null);
				SignDssRequest.WriteStartElement("ns4","SignatureAppearanceId",null);
				SignDssRequest.WriteString((string)this.m_lstSignatureAppearanceId[0]);
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteEndElement();
			}
		}
		}

		/// <summary>
		/// Writes one VisibleSignatureConfiguration per position for ToDSS: the policy, an optional
		/// field name, the position box, the shared appearance items, and then the position's
		/// appearance ID.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")] 
		private void SetVisibleSignatureConfiguration(XmlWriter SignDssRequest, string a_strSignatureFieldName, GeneralVisibleSignaturePositionVO generalVisibleSignaturePositionVO, string a_strSignatureAppearanceId) {
			SignDssRequest.WriteStartElement("ns3","VisibleSignatureConfiguration",null);
			SignDssRequest.WriteStartElement("ns3","VisibleSignaturePolicy",null);
			SignDssRequest.WriteString("GeneralPolicy");
			SignDssRequest.WriteEndElement();
			// A null or empty field name leaves FieldName out.
			if (a_strSignatureFieldName != null && !"".Equals(a_strSignatureFieldName))
			{
				SignDssRequest.WriteStartElement("ns3","FieldName",null);
				SignDssRequest.WriteString(a_strSignatureFieldName);
				SignDssRequest.WriteEndElement();
			}
			// The position values are already strings in the VO and are written as they are, for
			// example page "2" and x "100".
			if(generalVisibleSignaturePositionVO != null)
			{
				SignDssRequest.WriteStartElement("ns3","VisibleSignaturePosition",null);
				SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
				SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:GeneralVisibleSignaturePositionType");
				SignDssRequest.WriteStartElement("ns3","PageNumber",null);
				SignDssRequest.WriteString(generalVisibleSignaturePositionVO.GetPageNo());
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteStartElement("ns3","x",null);
				SignDssRequest.WriteString(generalVisibleSignaturePositionVO.GetX());
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteStartElement("ns3","y",null);
				SignDssRequest.WriteString(generalVisibleSignaturePositionVO.GetY());
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteStartElement("ns3","Width",null);
				SignDssRequest.WriteString(generalVisibleSignaturePositionVO.GetWidth());
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteStartElement("ns3","Height",null);
				SignDssRequest.WriteString(generalVisibleSignaturePositionVO.GetHeight());
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteEndElement();
			}
			if (! this.m_bLocalHash) // do not send signature appearance features in case you have the appearance pdf file
			{
				// The same appearance items as in the position-free overload, repeated for every
				// position.
				SignDssRequest.WriteStartElement("ns3","VisibleSignatureItemsConfiguration",null);
				if (!string.IsNullOrEmpty(m_strContactInfo)) 
				{
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					SignDssRequest.WriteString("SignerContactInfo");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueStringType");
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteString(m_strContactInfo);
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				if (!String.IsNullOrEmpty(m_strSigningLocation)) 
				{
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					SignDssRequest.WriteString("SignatureProductionPlace");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueStringType");
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteString(m_strSigningLocation);
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				if (!String.IsNullOrEmpty(m_strSigningReason)) 
				{
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					SignDssRequest.WriteString("SignatureReason");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueStringType");
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteString(m_strSigningReason);
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				if (!string.IsNullOrEmpty(m_strSignedBy)) 
				{
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					SignDssRequest.WriteString("Subject:CommonName");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueStringType");
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteString(m_strSignedBy);
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				if (m_byteCompanyLogo != null) 
				{
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					SignDssRequest.WriteString("CustomText");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueImageType");
					SignDssRequest.WriteStartElement("Base64Data",null);
					SignDssRequest.WriteString(Convert.ToBase64String(m_byteCompanyLogo));
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				if (m_byteHandSignature != null)
				{
					SignDssRequest.WriteStartElement("ns3","VisibleSignatureItem",null);
					SignDssRequest.WriteStartElement("ns3","ItemName",null);
					SignDssRequest.WriteString("SignerImage");
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteStartElement("ns3","ItemValue",null);
					SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueImageType");
					SignDssRequest.WriteStartElement("Base64Data",null);
					SignDssRequest.WriteString(Convert.ToBase64String(m_byteHandSignature));
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
					SignDssRequest.WriteEndElement();
				}
				SignDssRequest.WriteEndElement();
			}
			// A null ID leaves the other element out; an empty string would still write it.
			if (a_strSignatureAppearanceId != null)
			{
				SignDssRequest.WriteStartElement("ns3","other",null);
				SignDssRequest.WriteStartElement("ns4","SignatureAppearanceId",null);
				SignDssRequest.WriteString(a_strSignatureAppearanceId);
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteEndElement();
			}
			// Closes VisibleSignatureConfiguration.
			SignDssRequest.WriteEndElement();
		}


		/// <summary>  This method does pre-calculations fro e.g. the computation of hash in case of local hashing
		/// </summary>
		private ArrayList ComputePdfHashIfRequired()
		{
			// Returns null when local hashing is off, so callers may read the result only in their
			// local-hash branch. Otherwise it returns one digest per document, index-aligned with
			// m_listPdfSigners.
			PDFSignatureAppearance pdfSignatureAppearance = null;
			ArrayList dataTobeSigned = null;
			if (m_bLocalHash) 
			{
				if(m_byteSignatureAppearance != null)
				{
					// One appearance object is shared by the signers of all documents.
					pdfSignatureAppearance = new PDFSignatureAppearance(m_byteSignatureAppearance);
				}

				PDFSigner pdfSigner = null;
				dataTobeSigned = new ArrayList();
				// Recreated on each call, so the signers always match the digests returned by this
				// call.
				m_listPdfSigners = new ArrayList();
				for (int i = 0; i < m_listDocToBeSigned.Count; i++) {
					// Add Empty Signature in case of multiple signature positions.
					if(m_lstSignaturePosition != null && m_lstSignaturePosition.Count > 0)
					{
						// When positions are set, each document is first rebuilt with empty
						// signature fields. The original is removed at index i and the output is
						// inserted at the same index, which keeps the list's order and count
						// unchanged.
						PDFEmptySignature pdfEmptySignature = new PDFEmptySignature((byte [])m_listDocToBeSigned[i]);
						m_listDocToBeSigned.RemoveAt(i);
						pdfEmptySignature.SetUsePdfCoordinates(true);

						// One empty field per position: entry j takes its box and page from
						// position j and its name from m_lstSignatureFieldsName[j], so that list
						// needs at least as many entries as there are positions.
						EmptySignatureFieldVO[] emptySignatureFieldVOArray = new EmptySignatureFieldVO[m_lstSignaturePosition.Count];
						for(int j = 0; j < m_lstSignaturePosition.Count; j++)
						{
							GeneralVisibleSignaturePositionVO vo = (GeneralVisibleSignaturePositionVO)m_lstSignaturePosition[j];
							EmptySignatureFieldVO emptySignatureFieldVO  = new EmptySignatureFieldVO();
							// float.Parse and int.Parse use the current culture and throw
							// FormatException on text that is not a number, which ends the request
							// build with an exception.
							emptySignatureFieldVO.SetX1((float.Parse(vo.GetX1())));
							emptySignatureFieldVO.SetY1((float.Parse(vo.GetY1())));
							emptySignatureFieldVO.SetX2((float.Parse(vo.GetX2())));
							emptySignatureFieldVO.SetY2((float.Parse(vo.GetY2())));
							emptySignatureFieldVO.SetPageNo((int.Parse(vo.GetPageNo())));
							emptySignatureFieldVO.SetName((string)m_lstSignatureFieldsName[j]);
							emptySignatureFieldVOArray[j] = emptySignatureFieldVO;
						}
						pdfEmptySignature.createEmptyFields(emptySignatureFieldVOArray);
						m_listDocToBeSigned.Insert(i, pdfEmptySignature.GetOutput());
					}
					
					// Each document gets its own PDFSigner over the possibly rebuilt bytes.
					pdfSigner = new PDFSigner((byte [])m_listDocToBeSigned[i]);
					// Check for XFA forms
					
					if(pdfSigner.GetParser().isPdfDocumentXfaForm())
					{
						// XFA forms are refused with NotSupportedException. ToXML rethrows it as a
						// plain Exception with the same message, and Send turns any exception into
						// an error response.
						throw new NotSupportedException("XFA form not supported");
					}
					
					//Set Signature Appearance
					pdfSigner.SetSignatureAppearance(pdfSignatureAppearance);
					pdfSigner.SetDocumentLock(m_bDocumentLock);
					// An empty lock list is not passed to the signer.
					if(m_listOfFieldsToLock != null && m_listOfFieldsToLock.Count > 0)
					{
						pdfSigner.SetListOfFieldsToLock(m_listOfFieldsToLock);
					}
					//Invisible Signature (Default)
					pdfSigner.SetSignatureFieldName(m_strSigningField);
					
					pdfSigner.SetSigningArea(m_iSigningArea);
					
					pdfSigner.SetSigningPage(m_iSigningPage);
					
					pdfSigner.SetContentSize(m_iSigSize);
					
					//Company Logo
					if(m_byteCompanyLogo != null)
					{
						// PDFSigner takes the images as Base64 strings, while the request builders
						// convert the bytes at write time.
						pdfSigner.SetCompanyLogo(Convert.ToBase64String(this.m_byteCompanyLogo));
					}

					pdfSigner.SetContactInfo(m_strContactInfo);
					
					pdfSigner.SetFontRepository(m_strFontRepository);
					
					//Hand Signature
					if(m_byteHandSignature != null)
					{
						pdfSigner.SetHandSignature(Convert.ToBase64String(this.m_byteHandSignature));
					}
					
					//Hash Algorithm
					pdfSigner.SetHashAlgorithm(m_strHashAlgorithm);
					
					// The display texts are passed in their stored encoded form, the same values
					// the server-side builders send.
					pdfSigner.SetSignedBy(this.m_strSignedBy);
					
					//Sets the signing location. It will be displayed in visible signature.
					pdfSigner.SetSigningLocation(m_strSigningLocation);
					
					//Sets the signing reason. It will be displayed in visible signature.
					pdfSigner.SetSigningReason(m_strSigningReason);
					
					
					pdfSigner.SetSignerCertificate(m_certSignerCertificate);
						
						// Certify and document-level permissions are applied unless the PAdES type
						// contains PAdES-LTV; a null type counts as not LTV.
						if(m_strPadesSignatureType == null || !m_strPadesSignatureType.Contains("PAdES-LTV"))
						{
							pdfSigner.SetCertifyPermission(m_iCertifyPermission);
							// The permission list is built only when a print resolution or at
							// least one allow flag is set. For example, resolution "High" with
							// modification and text access on gives PRINTING, MODIFY_CONTENTS and
							// SCREENREADERS, in that order.
							if((m_strAllowPrintingResolution != null && !m_strAllowPrintingResolution.Equals(""))
								|| m_bAllowModification || m_bAllowCommenting || m_bAllowCopyingAndExtraction 
								|| m_bAllowDocumentAssembly || m_bAllowFormFilling || m_bAllowTextAccess)
							{
								ArrayList doclevelPermissions = new ArrayList();
								if(m_strAllowPrintingResolution != null && !m_strAllowPrintingResolution.Equals(""))
								{
									// Case-insensitive: "high" or "HIGH" selects full printing,
									// and any other non-empty text, such as "degraded", selects
									// DEGRADED_PRINTING.
									if (m_strAllowPrintingResolution.Equals("high",StringComparison.InvariantCultureIgnoreCase))
									{
										doclevelPermissions.Add("PRINTING");
									}
									else
									{
										doclevelPermissions.Add("DEGRADED_PRINTING");
									}
								}
								if(m_bAllowModification)
								{
									doclevelPermissions.Add("MODIFY_CONTENTS");	
								}
								if(m_bAllowCommenting)
								{
									doclevelPermissions.Add("MODIFY_ANNOTATIONS");		
								}
								if(m_bAllowCopyingAndExtraction)
								{
									doclevelPermissions.Add("COPY");		
								}
								if(m_bAllowDocumentAssembly)
								{
									doclevelPermissions.Add("ASSEMBLY");		
								}
								if(m_bAllowFormFilling)
								{
									doclevelPermissions.Add("FILL_IN");		
								}
								if(m_bAllowTextAccess)
								{
									doclevelPermissions.Add("SCREENREADERS");		
								}
								// ArrayList.ToArray(typeof(String)) creates a String[], which the
								// cast accepts.
								String[] permisionArr = (String[])doclevelPermissions.ToArray(typeof(String));
								pdfSigner.SetPdfDocumentLevelPermission(m_strPermissionPassPhrase, permisionArr);
								}
						}
						//Set signing time
						pdfSigner.SetSigningTime(System.DateTime.UtcNow); 
						
						// When the mode is null, it is left to PDFSigner's default.
						if(m_strPdfSignatureMode != null)
						{
							pdfSigner.SetSignatureMode(m_strPdfSignatureMode);
						}
						
						// Any PAdES type longer than one character switches the signer to
						// PADES_SIG.
						if(m_strPadesSignatureType != null && m_strPadesSignatureType.Length > 1)
						{
							pdfSigner.SetSignatureType("PADES_SIG");	
						}
						
						// GetHash is called last, after every setting above and after the signing
						// time is set to UtcNow. The signer is stored at the same index as its
						// digest.
						dataTobeSigned.Add(pdfSigner.GetHash());
						m_listPdfSigners.Add(pdfSigner);
					} // for docs
			}

			return dataTobeSigned;
		}


		/// <summary>
		/// Builds the request XML. In XML mode the SignRequest is written here; in every other mode
		/// the work is delegated to ToDSS. createWatermark runs first in both cases, so digests and
		/// document bodies come from the watermarked or form-filled bytes.
		/// </summary>
		public override XmlDocument ToXML()
		{
			createWatermark();

			try
			{
				if(this.m_iRequestMode == Request.XML)
				{
					// Null unless local hashing is on; it is read below only in that branch.
					ArrayList dataTobeSigned = this.ComputePdfHashIfRequired();

					StringBuilder SignRequest = new StringBuilder();

					//Defines how the request text should be encoded
					XmlWriterSettings writerSettings = new XmlWriterSettings();
					writerSettings.Encoding = Encoding.UTF8;
					// Writes into a StringBuilder, which is parsed back into an XmlDocument at the
					// end.
					XmlWriter SignXmlRequest = XmlWriter.Create(SignRequest, writerSettings);
					// An explicit declaration naming UTF-8 is written as a processing instruction.
					SignXmlRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
					SignXmlRequest.WriteStartElement("ns3", "SignRequest","http://www.docs.oasis-open.org/dss/oasis-dss-1.0-core-schema-cd-02.xsd");
					SignXmlRequest.WriteAttributeString("xmlns", "ns2", null, "http://www.w3.org/2000/09/xmldsig#");
					SignXmlRequest.WriteAttributeString("xmlns", null, null, "http://www.dallanix.com/products/adss/protocol/signing/xml");
					// The request and profile IDs come from base class fields.
					SignXmlRequest.WriteAttributeString("RequestID", this.m_strRequestId);
					SignXmlRequest.WriteAttributeString("Profile", this.m_strProfileId);

					SignXmlRequest.WriteStartElement("ns3", "OptionalInputs", null);

					// Profile attributes come first inside OptionalInputs, followed by the
					// originator, key and authorisation details.
					this.SetOverriddenProfileAttributes(SignXmlRequest);

					SignXmlRequest.WriteStartElement("OriginatorInfo");
					SignXmlRequest.WriteStartElement("OriginatorID", null);
					SignXmlRequest.WriteString(this.m_strOriginatorId);
					SignXmlRequest.WriteEndElement();
					// RespondAddress is always written empty in this form. WriteFullEndElement on
					// the parent forces an explicit closing tag.
					SignXmlRequest.WriteStartElement("RespondAddress", null);
					SignXmlRequest.WriteEndElement();
					SignXmlRequest.WriteFullEndElement();

					SignXmlRequest.WriteStartElement("OriginatorKeyInfo");
					SignXmlRequest.WriteStartElement("Alias", null);
					// Alias and password are written even when null; XmlWriter writes no text for
					// a null string, which leaves the element empty.
					SignXmlRequest.WriteString(this.m_strCertAlias);
					SignXmlRequest.WriteEndElement();
					SignXmlRequest.WriteStartElement("Password", null);
					SignXmlRequest.WriteString(this.m_strPKCS12Password);
					SignXmlRequest.WriteEndElement();
					SignXmlRequest.WriteFullEndElement();

					
					WriteSignedAuthorisations(SignXmlRequest);
					
					SignXmlRequest.WriteEndElement(); // End of the optionalInputs element

					SignXmlRequest.WriteStartElement("ns3", "InputDocuments", null);

					// Local hashing sends one DocumentHash per prepared document. Otherwise each
					// whole document goes as Base64Data with the MIME type.
					if(this.m_bLocalHash)
					{
						for(int i=0;i<dataTobeSigned.Count;i++)
						{
							SignXmlRequest.WriteStartElement("ns3", "DocumentHash", null);
							SignXmlRequest.WriteStartElement("ns2", "DigestValue", null);
							byte [] digestValue = (byte []) dataTobeSigned[i];
							SignXmlRequest.WriteString(Convert.ToBase64String(digestValue, 0, digestValue.Length));
							SignXmlRequest.WriteFullEndElement();
							SignXmlRequest.WriteEndElement();
						}
					}
					else
					{
						for(int i=0;i<this.m_listDocToBeSigned.Count;i++)
						{
							SignXmlRequest.WriteStartElement("ns3", "Document", null);
							SignXmlRequest.WriteStartElement("ns3", "Base64Data", null);
							// MimeType is the request's MIME type, which is PDF unless SetMimeType
							// changed it.
							SignXmlRequest.WriteAttributeString("MimeType", this.m_strMimeType);
							byte [] docToBeSigned = ((byte [])m_listDocToBeSigned[i]);
							SignXmlRequest.WriteString(Convert.ToBase64String(docToBeSigned, 0, docToBeSigned.Length));
							SignXmlRequest.WriteFullEndElement();
							SignXmlRequest.WriteEndElement();
						}
					}
					// Closes InputDocuments, then SignRequest.
					SignXmlRequest.WriteEndElement();
					SignXmlRequest.WriteEndElement();
					SignXmlRequest.WriteEndDocument();
					SignXmlRequest.Flush();
					SignXmlRequest.Close();

					// The parsed document is also kept in m_objRequestDoc.
					this.m_objRequestDoc = new XmlDocument();
					this.m_objRequestDoc.LoadXml(SignRequest.ToString());
					return this.m_objRequestDoc;
				}
				else
				{
					// Every mode other than XML goes through the DSS form.
					return this.ToDSS();
				}
			}
			catch(NotSupportedException e)
			{
				// A NotSupportedException, such as the XFA refusal, keeps its message; any other
				// failure is wrapped with a generic message.
				throw new Exception(e.Message, e);
			}
			catch (Exception e) 
			{
				throw new Exception("Unable to create Signing request string", e);
			}
		}
		
		/// <summary>
		/// Writes the DSS-style SignRequest. OptionalInputs holds the claimed identity, key
		/// selector, authorisations, visible signature configuration, signature form and signed
		/// properties, followed by the digests or documents. It is reached only through ToXML,
		/// after createWatermark.
		/// </summary>
		private XmlDocument ToDSS()
		{
			// Null unless local hashing is on, as in ToXML.
			ArrayList dataTobeSigned = this.ComputePdfHashIfRequired();

			StringBuilder SignRequest = new StringBuilder();
			//Defines how the request text should be encoded
			XmlWriterSettings writerSettings = new XmlWriterSettings();
			writerSettings.Encoding = Encoding.UTF8;
			XmlWriter SignXmlRequest = XmlWriter.Create(SignRequest, writerSettings);
			SignXmlRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
			// The root uses the DSS core namespace as its default and declares the prefixes ns2 to
			// ns6 used by the elements below.
			SignXmlRequest.WriteStartElement("SignRequest", "urn:oasis:names:tc:dss:1.0:core:schema");
			SignXmlRequest.WriteAttributeString("xmlns", "ns2", null, "http://www.w3.org/2000/09/xmldsig#");
			SignXmlRequest.WriteAttributeString("xmlns", "ns3", null, "urn:oasis:names:tc:dssx:1.0:profiles:VisibleSignatures:schema#");
			SignXmlRequest.WriteAttributeString("xmlns", "ns4", null, "http://www.dallanix.com/products/adss/protocol/dss/extensions");
			SignXmlRequest.WriteAttributeString("xmlns", "ns5", null, "urn:oasis:names:tc:dss:1.0:profiles:AdES:schema#");
			SignXmlRequest.WriteAttributeString("xmlns", "ns6", null, "http://uri.etsi.org/01903/v1.3.2#");
			SignXmlRequest.WriteAttributeString("RequestID", this.m_strRequestId);
			SignXmlRequest.WriteAttributeString("Profile", this.m_strProfileId);
			SignXmlRequest.WriteStartElement("OptionalInputs", null);
			SignXmlRequest.WriteStartElement("ClaimedIdentity", null);
			SignXmlRequest.WriteStartElement("Name", null);
			SignXmlRequest.WriteString(this.m_strOriginatorId);
			SignXmlRequest.WriteEndElement();
			SignXmlRequest.WriteFullEndElement();
			SignXmlRequest.WriteStartElement("KeySelector", null);

			// With an alias and a non-empty password, both go in an ns4 KeyInfo under Other. With
			// an alias only, a plain ns2 KeyInfo carries the name. With no alias, KeySelector is
			// written empty.
			if (this.m_strCertAlias != null) {
				if (this.m_strPKCS12Password != null && !this.m_strPKCS12Password.Equals("")) 
				{
					SignXmlRequest.WriteStartElement("Other", null);
					SignXmlRequest.WriteStartElement("ns4", "KeyInfo", null);
					SignXmlRequest.WriteStartElement("ns4", "KeyName", null);
					SignXmlRequest.WriteString(this.m_strCertAlias);
					SignXmlRequest.WriteEndElement();
					SignXmlRequest.WriteStartElement("ns4", "KeyPassword", null);
					SignXmlRequest.WriteString(this.m_strPKCS12Password);
					SignXmlRequest.WriteEndElement();
					SignXmlRequest.WriteEndElement();
					SignXmlRequest.WriteEndElement();
				} 
				else 
				{
					SignXmlRequest.WriteStartElement("ns2", "KeyInfo", null);
					SignXmlRequest.WriteStartElement("ns2", "KeyName", null);
					SignXmlRequest.WriteString(this.m_strCertAlias);
					SignXmlRequest.WriteEndElement();
					SignXmlRequest.WriteEndElement();
				}
			}

			// WriteFullEndElement keeps KeySelector as a separate start and end tag even when it
			// has no content.
			SignXmlRequest.WriteFullEndElement();

			WriteSignedAuthorisations(SignXmlRequest);
			// Per-position configurations are written only when both positions and appearance IDs
			// exist. Entry i of the positions, field names and appearance IDs is read together, so
			// the name and ID lists must be at least as long as the positions list.
			if(this.m_lstSignaturePosition != null && this.m_lstSignaturePosition.Count > 0
				&& this.m_lstSignatureAppearanceId != null && this.m_lstSignatureAppearanceId.Count > 0)
			{
				for(int i = 0; i < this.m_lstSignaturePosition.Count; i++)
				{
					
					this.SetVisibleSignatureConfiguration(SignXmlRequest, (string)this.m_lstSignatureFieldsName[i], (GeneralVisibleSignaturePositionVO)this.m_lstSignaturePosition[i], (string)this.m_lstSignatureAppearanceId[i]);
				}    
			}
			else
			{
				// Falls back to the position-free configuration, which writes nothing under local
				// hashing.
				this.SetVisibleSignatureConfiguration(SignXmlRequest);
			}
           

			// SignatureForm carries the base class's form name under the ns5 prefix.
			if(!String.IsNullOrEmpty(this.m_strSignatureForm))
			{
				SignXmlRequest.WriteStartElement("ns5", "SignatureForm", null);
				SignXmlRequest.WriteString(this.m_strSignatureForm);
				SignXmlRequest.WriteEndElement();
			}

            // Properties and SignedProperties open together whenever a content timestamp, signer
            // role or commitment type is set, because the inner test repeats the outer one. A role
            // or commitment that is non-null but empty opens the wrappers without adding its
            // Property.
            if(this.m_bContentTimeStamp || this.m_strSignerRole != null || this.m_strCommitmentTypeIdentifier != null)
            {
                SignXmlRequest.WriteStartElement("Properties");
                

                if(this.m_bContentTimeStamp || this.m_strSignerRole != null || this.m_strCommitmentTypeIdentifier != null)
                {
                    SignXmlRequest.WriteStartElement("SignedProperties");
                }

                if(this.m_bContentTimeStamp)
                {
                    // The content timestamp property has an identifier and no value.
                    SignXmlRequest.WriteStartElement("Property");
                    SignXmlRequest.WriteStartElement("Identifier");
                    SignXmlRequest.WriteString(SigningRequest.SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP);
                    SignXmlRequest.WriteEndElement();
                    SignXmlRequest.WriteEndElement();

                }

                if(!String.IsNullOrEmpty(this.m_strSignerRole))
                {
                    SignXmlRequest.WriteStartElement("Property");
                    SignXmlRequest.WriteStartElement("Identifier");
                    SignXmlRequest.WriteString(SigningRequest.SIGNED_PROPERTY_SIGNER_ROLE);
                    SignXmlRequest.WriteEndElement();
                    SignXmlRequest.WriteStartElement("Value");
                    
                    SignXmlRequest.WriteStartElement("ns5", "RequestedSignerRole", null);
                    SignXmlRequest.WriteStartElement("ns5", "BinaryValue", null);

                    // CreateCadesSignerRole turns the role text into bytes, which Util.Encode then
                    // turns into element text.
                    byte[] signedRole = CreateCadesSignerRole(m_strSignerRole);
                    SignXmlRequest.WriteString(Com.Dallanix.ADSS.Client.API.Util.Util.Encode(signedRole));

                    SignXmlRequest.WriteEndElement();
                    SignXmlRequest.WriteEndElement();
                    SignXmlRequest.WriteEndElement();
                    SignXmlRequest.WriteEndElement();

                }

                if (!String.IsNullOrEmpty(this.m_strCommitmentTypeIdentifier))
                {
                    SignXmlRequest.WriteStartElement("Property");
                    SignXmlRequest.WriteStartElement("Identifier");
                    SignXmlRequest.WriteString(SigningRequest.SIGNED_PROPERTY_COMMITMENT_TYPE_INDICATION);
                    SignXmlRequest.WriteEndElement();
                    SignXmlRequest.WriteStartElement("Value");
                    
                    SignXmlRequest.WriteStartElement("ns5", "RequestedCommitment", null);
                    SignXmlRequest.WriteStartElement("ns5", "BinaryValue", null);

                    // The commitment type follows the same path as the role: bytes from
                    // createCadesCommitmentTypeIdentifier, then Util.Encode.
                    byte[] commitmentTypeIdentifier = createCadesCommitmentTypeIdentifier(m_strCommitmentTypeIdentifier);
                    SignXmlRequest.WriteString(Com.Dallanix.ADSS.Client.API.Util.Util.Encode(commitmentTypeIdentifier));

                    SignXmlRequest.WriteEndElement();
                    SignXmlRequest.WriteEndElement();
                    SignXmlRequest.WriteEndElement();
                    SignXmlRequest.WriteEndElement();
                }

                // Closes SignedProperties under the same test that opened it, then closes
                // Properties.
                if(this.m_bContentTimeStamp || this.m_strSignerRole != null || this.m_strCommitmentTypeIdentifier != null)
                {
                    SignXmlRequest.WriteEndElement();
                }

                SignXmlRequest.WriteEndElement();
            }

			// Closes OptionalInputs.
			SignXmlRequest.WriteEndElement();
			
			SignXmlRequest.WriteStartElement("InputDocuments", null);

			// Same input layout as in ToXML, but DocumentHash and Document are unprefixed and sit
			// in the DSS default namespace.
			if(this.m_bLocalHash)
			{
				for(int i=0;i<dataTobeSigned.Count;i++)
				{
					SignXmlRequest.WriteStartElement("DocumentHash", null);
					SignXmlRequest.WriteStartElement("ns2", "DigestValue", null);
					byte [] digestValue = (byte []) dataTobeSigned[i];
					SignXmlRequest.WriteString(Convert.ToBase64String(digestValue, 0, digestValue.Length));
					SignXmlRequest.WriteFullEndElement();
					SignXmlRequest.WriteEndElement();
				}
			}
			else
			{
				for(int i=0;i<this.m_listDocToBeSigned.Count;i++)
				{
					SignXmlRequest.WriteStartElement("Document", null);
					SignXmlRequest.WriteStartElement("Base64Data", null);
					SignXmlRequest.WriteAttributeString("MimeType", this.m_strMimeType);
					byte [] docToBeSigned = (byte [])this.m_listDocToBeSigned[i];
					// Write Document bytes
					SignXmlRequest.WriteString(Convert.ToBase64String(docToBeSigned));
					SignXmlRequest.WriteFullEndElement();
					SignXmlRequest.WriteEndElement();
				}
			}
			SignXmlRequest.WriteEndElement();
			SignXmlRequest.WriteEndElement();
			SignXmlRequest.WriteEndDocument();
            SignXmlRequest.Flush();
            SignXmlRequest.Close();

            m_objRequestDoc = new XmlDocument();
            m_objRequestDoc.LoadXml(SignRequest.ToString());
            return this.m_objRequestDoc;
        }
        
        /// <summary>   
        /// Sets the web request paramers and documents to be sent in the web request. 
        /// </summary>
        /// <returns> 
        /// </returns>
        protected internal override HTTPMessage ToHTTP()
        {
			// Builds a single-document HTTP message: request settings become headers, and the body
			// is the first digest in local-hash mode or the first document otherwise. Send uses
			// this form only when there is exactly one document and no authorisations.
			createWatermark();
			// Runs after createWatermark so the digest covers the watermarked bytes; it is null
			// when local hashing is off.
			ArrayList dataTobeSigned = this.ComputePdfHashIfRequired();

			HTTPMessage a_objHttpMessage = new HTTPMessage();

			// Core headers are set without null checks, unlike the multipart form.
			a_objHttpMessage.SetHeader(HTTPMessageConstants.ORIGINATOR_ID, this.m_strOriginatorId);
			a_objHttpMessage.SetHeader(HTTPMessageConstants.RESPOND_ADDRESS, this.m_strRespondAddress);
			a_objHttpMessage.SetHeader(HTTPMessageConstants.CERTIFICATE_ALIAS, this.m_strCertAlias);
			a_objHttpMessage.SetHeader(HTTPMessageConstants.PFX_PASSWORD, this.m_strPKCS12Password);
			a_objHttpMessage.SetHeader(HTTPMessageConstants.PROFILE_ID, this.m_strProfileId);
			a_objHttpMessage.SetHeader(HTTPMessageConstants.REQUEST_ID, this.m_strRequestId);
			// The optional headers that follow are set only when their values are non-empty.
			if(this.m_byteArrSamlAssertion != null && this.m_byteArrSamlAssertion.Length > 0)
			{
				a_objHttpMessage.SetHeader(HTTPMessageConstants.SAML_ASSERTION, Com.Dallanix.ADSS.Client.API.Util.Util.Encode(m_byteArrSamlAssertion));	
				}
			if(this.m_strUserID != null && !m_strUserID.Equals(""))
			{
				a_objHttpMessage.SetHeader(HTTPMessageConstants.USER_ID, this.m_strUserID);	
			}
			if(this.m_strDocumentID != null && !m_strDocumentID.Equals(""))
			{
				a_objHttpMessage.SetHeader(HTTPMessageConstants.DOCUMENT_ID, this.m_strDocumentID);	
			}

			if(this.m_strDocumentName != null && !m_strDocumentName.Equals(""))
			{
				a_objHttpMessage.SetHeader(HTTPMessageConstants.DOCUMENT_NAME, this.m_strDocumentName);	
			}

			if(this.m_strDataToBeDisplayed != null && !m_strDataToBeDisplayed.Equals(""))
			{
				a_objHttpMessage.SetHeader(HTTPMessageConstants.DATA_TO_BE_DISPLAYED, this.m_strDataToBeDisplayed);	
			}

			if(m_certSignerCertificate != null)
			{
				// The certificate is sent as its raw bytes encoded by Util.Encode.
				a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNING_CERTIFICATE, Com.Dallanix.ADSS.Client.API.Util.Util.Encode(m_certSignerCertificate.GetRawCertData()));	
			}

			if(this.m_lstSignatureAppearanceId != null && this.m_lstSignatureAppearanceId.Count > 0)
			{
				// Only the first appearance ID is sent here; with multiple positions it is
				// replaced below by the joined list.
				a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNATURE_APPEARANCE, (string)this.m_lstSignatureAppearanceId[0]);
			}

			if(!String.IsNullOrEmpty(this.m_strSignerRole))
			{
				a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNED_PROPERTY_SIGNER_ROLE, this.m_strSignerRole);
			}

			if(!String.IsNullOrEmpty(this.m_strCommitmentTypeIdentifier))
			{
				a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNED_PROPERTY_COMMITMENT_TYPE_INDICATION, this.m_strCommitmentTypeIdentifier);
			}
			
			if(this.m_bContentTimeStamp)
			{
				// The header value is the property identifier constant itself.
				a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP, SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP);
			}

			if(!String.IsNullOrEmpty(m_strSignatureForm))
			{
				a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNATURE_FORM, this.m_strSignatureForm);
			}

			if(!this.m_bLocalHash && m_iSigningArea > 0) // do not send signature appearance features in case you have the appearance pdf file
			{
				a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNING_AREA, Convert.ToString(this.m_iSigningArea));
			}

			if(!this.m_bLocalHash && !String.IsNullOrEmpty(m_strSigningField)) // do not send signature appearance features in case you have the appearance pdf file
			{
				a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNING_FIELD, this.m_strSigningField);
			}
			// The page is null when unset; with multiple positions it becomes the joined page
			// list.
			string strPage = null;
			if (this.m_iSigningPage > 0) 
			{
				strPage = Convert.ToString(this.m_iSigningPage);
			}

			//multiple visible signature
			if(!m_bLocalHash && this.m_lstSignaturePosition != null && this.m_lstSignaturePosition.Count > 0)
			{
				// Each position adds a comma-joined entry to every list. For example, positions on
				// pages 1 and 3 with x 50 and 300 give page "1,3" and x "50,300", and field names
				// A and B give "A,B".
				string sbPageNo = "";
				string sbX = "";
				string sbY = "";
				string sbWidth = "";
				string sbHeight = "";
				string sbSigApps = "";
				string sbSigFields = "";

				for(int i = 0; i < this.m_lstSignaturePosition.Count; i++)
				{
					
					GeneralVisibleSignaturePositionVO vo = (GeneralVisibleSignaturePositionVO)this.m_lstSignaturePosition[i];
					sbPageNo += ((i != 0) ? "," : "") + vo.GetPageNo();
					sbX += ((i != 0) ? "," : "") + vo.GetX();
					sbY += ((i != 0) ? "," : "") + vo.GetY();
					sbWidth += ((i != 0) ? "," : "") + vo.GetWidth();
					sbHeight += ((i != 0) ? "," : "") + vo.GetHeight();
					
					// Appearance IDs are joined only when the list is non-empty. They are indexed
					// by position, so when any are present there must be one per position.
					if(this.m_lstSignatureAppearanceId.Count > 0)
					{
						sbSigApps += ((i != 0) ? "," : "") + this.m_lstSignatureAppearanceId[i];
					}
						
					// Field names are indexed the same way and must exist for every position.
					sbSigFields += ((i != 0) ? "," : "") + this.m_lstSignatureFieldsName[i];	
					
				}    

				strPage = sbPageNo;

				a_objHttpMessage.SetHeader(HTTPMessageConstants.VISIBLE_SIGNATURE_X_COORDINATE, sbX);
				a_objHttpMessage.SetHeader(HTTPMessageConstants.VISIBLE_SIGNATURE_Y_COORDINATE, sbY);
				a_objHttpMessage.SetHeader(HTTPMessageConstants.VISIBLE_SIGNATURE_HEIGHT, sbHeight);
				a_objHttpMessage.SetHeader(HTTPMessageConstants.VISIBLE_SIGNATURE_WIDTH, sbWidth);
				
				// RemoveHeader reports whether SIGNING_FIELD was set above, which happens only
				// with a non-empty m_strSigningField. Only in that case is it replaced by the
				// joined names.
				if(a_objHttpMessage.RemoveHeader(HTTPMessageConstants.SIGNING_FIELD))
				{
					a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNING_FIELD, sbSigFields);
				}

				// Likewise, the single appearance header is replaced by the joined IDs only if it
				// had been set.
				if(a_objHttpMessage.RemoveHeader(HTTPMessageConstants.SIGNATURE_APPEARANCE))
				{
					if(this.m_lstSignatureAppearanceId.Count > 0)
					{
						a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNATURE_APPEARANCE, sbSigApps);
					}
				}
				
				// Sent with the constant as both the header name and its value.
				a_objHttpMessage.SetHeader(HTTPMessageConstants.GENERAL_POLICY, HTTPMessageConstants.GENERAL_POLICY);
			}

			if (! this.m_bLocalHash ) // do not send signature appearance features in case you have the appearance pdf file
			{
				// The page header is set even when strPage is null, as long as local hashing is
				// off.
				a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNING_PAGE, strPage);
			}

			// Display texts and images are added last, again only when local hashing is off.
			this.SetPdfSignaturAppearanceAttributes(a_objHttpMessage);

			if(this.m_bLocalHash)
			{
				// With local hashing, the MIME type header becomes HASH and the body is the first
				// digest.
				a_objHttpMessage.SetHeader(HTTPMessageConstants.MIME_TYPE, "HASH");
				a_objHttpMessage.SetBody((byte [])dataTobeSigned[0]);
			}
			else
			{
				a_objHttpMessage.SetHeader(HTTPMessageConstants.MIME_TYPE, this.m_strMimeType);
				a_objHttpMessage.SetBody((byte [])this.m_listDocToBeSigned[0]);
			}
			return a_objHttpMessage;
		}
		
		/// <summary>
		/// Adds signed-by, reason, location, contact info and the two Base64 images as headers when
		/// they are set. The Hashtable overload below writes the same values for the multipart
		/// form.
		/// </summary>
		private void SetPdfSignaturAppearanceAttributes(HTTPMessage a_objHttpMessage)
		{
			if (! this.m_bLocalHash) // do not send signature appearance features in case you have the appearance pdf file
			{
				if(!String.IsNullOrEmpty(m_strSignedBy))
				{
					a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNED_BY, this.m_strSignedBy);
				}				
				
				if(!String.IsNullOrEmpty(m_strSigningReason)) 
				{
					a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNING_REASON, m_strSigningReason);
				}

				if(!String.IsNullOrEmpty(m_strSigningLocation))
				{
					a_objHttpMessage.SetHeader(HTTPMessageConstants.SIGNING_LOCATION, this.m_strSigningLocation);
				}
                
                if (!String.IsNullOrEmpty(this.m_strContactInfo))
                {
					a_objHttpMessage.SetHeader(HTTPMessageConstants.CONTACT_INFO, m_strContactInfo);
				}
         
				if(this.m_byteCompanyLogo != null) 
				{
					byte [] companyLogo = this.m_byteCompanyLogo;
					a_objHttpMessage.SetHeader(HTTPMessageConstants.COMPANY_LOGO, Convert.ToBase64String(companyLogo));
				}
        
                if(this.m_byteHandSignature != null) 
				{
					byte [] handSignature = this.m_byteHandSignature;
					a_objHttpMessage.SetHeader(HTTPMessageConstants.HAND_SIGNATURE, Convert.ToBase64String(handSignature));
				}
			}
		}

		/// <summary>   
        /// Sets the web request paramers and documents to be sent in the web request. 
        /// </summary>
        /// <returns> 
        /// </returns>
        protected internal override HttpMultipartComposer ToHTTP(HttpMultipartComposer a_objHttpMultipartComposer)
        {
			// Builds the multipart form that Send uses for several documents or for any signed
			// authorisations. Request settings go into one header table, each document or digest
			// becomes a Part, and each authorisation gets its own part.
			createWatermark();

			Hashtable a_objPropsHttpHeaders = new Hashtable();
			if(this.m_bLocalHash)
			{
				// Overwrites the request's MIME type field, so it stays HASH for later calls and
				// also becomes the Content-Type of every part below.
				this.m_strMimeType = "HASH";
			}
			// Unlike the single-message form, each header here is added only when its value is not
			// null. Hashtable.Add throws ArgumentException on a repeated key, so each key may be
			// added only once.
			if(this.m_strMimeType != null)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.MIME_TYPE, this.m_strMimeType);
			}
			if(this.m_strOriginatorId != null)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.ORIGINATOR_ID,this.m_strOriginatorId);
			}
			if(this.m_strRespondAddress != null)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.RESPOND_ADDRESS,this.m_strRespondAddress);
			}
			if(this.m_strCertAlias != null)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.CERTIFICATE_ALIAS,this.m_strCertAlias);
			}

			if(this.m_strPKCS12Password != null)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.PFX_PASSWORD,this.m_strPKCS12Password);
			}

			if(this.m_byteArrSamlAssertion != null && this.m_byteArrSamlAssertion.Length > 0)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.SAML_ASSERTION, Com.Dallanix.ADSS.Client.API.Util.Util.Encode(m_byteArrSamlAssertion));	
			}
			if(this.m_strProfileId != null)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.PROFILE_ID,this.m_strProfileId);
			}
			if(this.m_strRequestId != null)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.REQUEST_ID, this.m_strRequestId);
			}
			if(m_strUserID != null)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.USER_ID,this.m_strUserID);
			}
			if(this.m_strDataToBeDisplayed != null)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.DATA_TO_BE_DISPLAYED,this.m_strDataToBeDisplayed);
			}
			if(this.m_strDocumentID != null)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.DOCUMENT_ID,this.m_strDocumentID);
			}
			if(this.m_strDocumentName != null)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.DOCUMENT_NAME,this.m_strDocumentName);
			}

			if(this.m_certSignerCertificate != null) 
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNING_CERTIFICATE, Com.Dallanix.ADSS.Client.API.Util.Util.Encode(m_certSignerCertificate.GetRawCertData()));
			}
				
			if(this.m_lstSignatureAppearanceId != null && this.m_lstSignatureAppearanceId.Count > 0)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNATURE_APPEARANCE, (string)this.m_lstSignatureAppearanceId[0]);
			}

			if(!String.IsNullOrEmpty(this.m_strSignerRole))
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNED_PROPERTY_SIGNER_ROLE, this.m_strSignerRole);
			}

			if(!String.IsNullOrEmpty(this.m_strCommitmentTypeIdentifier))
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNED_PROPERTY_COMMITMENT_TYPE_INDICATION, this.m_strCommitmentTypeIdentifier);
			}
			
			if(this.m_bContentTimeStamp)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP, SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP);
			}

			if(!String.IsNullOrEmpty(m_strSignatureForm))
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNATURE_FORM, this.m_strSignatureForm);
			}
				
			// Appearance headers follow the same rules as in the single-message form.
			if(!this.m_bLocalHash && this.m_iSigningArea > 0)
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNING_AREA, Convert.ToString(this.m_iSigningArea));
			}
			if(!this.m_bLocalHash && !String.IsNullOrEmpty(this.m_strSigningField))
			{
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNING_FIELD, this.m_strSigningField);
			}
			string strPage = null;
			if (this.m_iSigningPage > 0) 
			{
				strPage = Convert.ToString(this.m_iSigningPage);
			}

			// Positions are joined exactly as in the single-message form; for example, widths 100
			// and 120 give "100,120".
			if(!m_bLocalHash && this.m_lstSignaturePosition != null && this.m_lstSignaturePosition.Count > 0)
			{
				string sbPageNo = "";
				string sbX = "";
				string sbY = "";
				string sbWidth = "";
				string sbHeight = "";
				string sbSigApps = "";
				string sbSigFields = "";

				for(int i = 0; i < this.m_lstSignaturePosition.Count; i++)
				{
					
					GeneralVisibleSignaturePositionVO vo = (GeneralVisibleSignaturePositionVO)this.m_lstSignaturePosition[i];
					sbPageNo += ((i != 0) ? "," : "") + vo.GetPageNo();
					sbX += ((i != 0) ? "," : "") + vo.GetX();
					sbY += ((i != 0) ? "," : "") + vo.GetY();
					sbWidth += ((i != 0) ? "," : "") + vo.GetWidth();
					sbHeight += ((i != 0) ? "," : "") + vo.GetHeight();
					
					if(this.m_lstSignatureAppearanceId.Count > 0)
					{
						sbSigApps += ((i != 0) ? "," : "") + this.m_lstSignatureAppearanceId[i];
					}
						
					sbSigFields += ((i != 0) ? "," : "") + this.m_lstSignatureFieldsName[i];	
					
				}    

				strPage = sbPageNo;

				a_objPropsHttpHeaders.Add(HTTPMessageConstants.VISIBLE_SIGNATURE_X_COORDINATE, sbX);
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.VISIBLE_SIGNATURE_Y_COORDINATE, sbY);
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.VISIBLE_SIGNATURE_HEIGHT, sbHeight);
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.VISIBLE_SIGNATURE_WIDTH, sbWidth);

				// Contains followed by Remove lets the joined names replace the single field name;
				// without the Remove, Add would throw on the existing key.
				if(a_objPropsHttpHeaders.Contains(HTTPMessageConstants.SIGNING_FIELD))
				{
					a_objPropsHttpHeaders.Remove(HTTPMessageConstants.SIGNING_FIELD);
					a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNING_FIELD, sbSigFields);
					
				}
				// The appearance header is replaced the same way, but only if it was present.
				if(a_objPropsHttpHeaders.Contains(HTTPMessageConstants.SIGNATURE_APPEARANCE))
				{
					a_objPropsHttpHeaders.Remove(HTTPMessageConstants.SIGNATURE_APPEARANCE);
					if(this.m_lstSignatureAppearanceId.Count > 0)
					{
						a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNATURE_APPEARANCE, sbSigApps);
					}		
				}

				a_objPropsHttpHeaders.Add(HTTPMessageConstants.GENERAL_POLICY, HTTPMessageConstants.GENERAL_POLICY);
			}

			if (! this.m_bLocalHash) // do not send signature appearance features in case you have the appearance pdf file
			{
				// strPage may be null here; Hashtable accepts a null value.
				a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNING_PAGE, strPage);
			}

			this.SetPdfSignaturAppearanceAttributes(a_objPropsHttpHeaders);
			
			
			// Headers are handed to the composer before any part is added.
			a_objHttpMultipartComposer.SetHeaders(a_objPropsHttpHeaders);
				
			
			ArrayList paraDataSend  = null;
			if (this.m_bLocalHash)
			{
				// Digests are computed only here, in the local-hash branch, after createWatermark
				// ran at the start.
				ArrayList dataTobeSigned = this.ComputePdfHashIfRequired();
				paraDataSend = dataTobeSigned;
			}
			else
			{
				paraDataSend = this.m_listDocToBeSigned;
			}
            
			if(paraDataSend != null && paraDataSend.Count > 0)
			{
				for(int i=0;i< paraDataSend.Count;i++)
				{
					// Parts are numbered from 1: the first document or digest is Part-1, with
					// Content-ID Document-1.
					string contentId = "Document-"+ (i +1).ToString();
                    
					byte [] data = (byte [])paraDataSend[i];

					// set Document headers
                    
					Hashtable propsDocHeaders = new Hashtable();
					propsDocHeaders.Add("Content-ID", contentId);
					// Content-Type is the request MIME type, which is HASH when local hashing
					// replaced it.
					propsDocHeaders.Add("Content-Type", m_strMimeType);
					a_objHttpMultipartComposer.SetParameter("Part-" + (i+1), propsDocHeaders, data);
				}
			}

			//set signed authorizations
			if(m_listSignedAuthorisation != null && m_listSignedAuthorisation.Count > 0)
			{
				for(int i = 0; i < m_listSignedAuthorisation.Count; i++)
				{
					 // Each authorisation string is sent as UTF-8 bytes in its own part, named
					 // Authorisation-1, Authorisation-2 and so on.
					 byte [] dataAuthorisation = Encoding.UTF8.GetBytes((string)m_listSignedAuthorisation[i]);
                    
					// set Authorisation headers
                    
					Hashtable propsAuthorisationHeaders = new Hashtable();
					propsAuthorisationHeaders.Add("Content-ID","Authorisation-"+ (i + 1).ToString());
					propsAuthorisationHeaders.Add("Content-Type", "SignedAuthorisations");
					a_objHttpMultipartComposer.SetParameter("Authorisation-" + (i + 1), propsAuthorisationHeaders, dataAuthorisation);
				}
			}
            return a_objHttpMultipartComposer;
        }

		/// <summary>
		/// Makes the same selection as the HTTPMessage overload; Add throws if any of these keys is
		/// already in the table.
		/// </summary>
		private void SetPdfSignaturAppearanceAttributes(Hashtable a_objPropsHttpHeaders)
		{
			// do not send signature appearance features in
			// case you have the appearance pdf file
			if(! this.m_bLocalHash) 
			{
				if(!String.IsNullOrEmpty(m_strSignedBy))
				{
					a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNED_BY, this.m_strSignedBy);
				}				
				if(!String.IsNullOrEmpty(m_strSigningReason)) 
				{
					a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNING_REASON, m_strSigningReason);
				}
				if(!String.IsNullOrEmpty(m_strSigningLocation)) 
				{
					a_objPropsHttpHeaders.Add(HTTPMessageConstants.SIGNING_LOCATION, m_strSigningLocation);
				}
				if(!String.IsNullOrEmpty(m_strContactInfo)) 
				{
					a_objPropsHttpHeaders.Add(HTTPMessageConstants.CONTACT_INFO, m_strContactInfo);
				}
				if(m_byteCompanyLogo != null) 
				{
					byte [] companyLogo = this.m_byteCompanyLogo;
					a_objPropsHttpHeaders.Add(HTTPMessageConstants.COMPANY_LOGO, Convert.ToBase64String(companyLogo));
				}
				if(m_byteHandSignature != null) 
				{
					byte [] handSignature = this.m_byteHandSignature;
					a_objPropsHttpHeaders.Add(HTTPMessageConstants.HAND_SIGNATURE, Convert.ToBase64String(handSignature));
				}
			}
		}

		/// <summary>
		/// Writes nothing when there are no authorisations; otherwise it writes one ns4
		/// Authorisation element per string inside SignedAuthorisations, in list order. Both XML
		/// forms call it.
		/// </summary>
		private void WriteSignedAuthorisations(XmlWriter SignXmlRequest)
		{
			// write Authorisations
			if(m_listSignedAuthorisation != null && m_listSignedAuthorisation.Count != 0)
			{
				SignXmlRequest.WriteStartElement("ns4", "SignedAuthorisations", null);
				
				// foreach casts each entry to String, so the list must hold only strings.
				foreach(String signedAuthorisation in m_listSignedAuthorisation)
				{
					// write Authorisation element
					SignXmlRequest.WriteStartElement("ns4", "Authorisation", null);
					SignXmlRequest.WriteString(signedAuthorisation);
					SignXmlRequest.WriteEndElement();
				}
				SignXmlRequest.WriteFullEndElement();
			}
		}

		/// <summary>
		/// The response receives the response signing certificates and the SSL key before parsing.
		/// In the local-hash path, Send passes its results list here.
		/// </summary>
		protected override API.Response ParseResponse(Object a_objDocument) 
		{
			PdfSigningResponse response = new PdfSigningResponse(this.m_objResponseSigningCertificates);
			response.SetSslKey(this.m_objSslKey);
			response.Parse(a_objDocument);
			return response;
		}

		/// <summary>
		/// Builds an error response from the message and the exception instead of parsing a reply.
		/// </summary>
		protected override API.Response ParseResponse(string a_strErrorMessage,Exception ex)
		{
			return new PdfSigningResponse(a_strErrorMessage , ex);
		}

		/// <summary>
		/// With local hashing off, sending is left to the base class. With it on, Send picks the
		/// transport: XML or DSS when the mode is not HTTP, a single HTTP message for exactly one
		/// document without authorisations, and the multipart form otherwise. It then adds the
		/// signers, mode and PAdES data to the result list for ParseResponse.
		/// </summary>
		public override API.Response Send(String a_strURL)
		{
			SigningHttpConnection a_objConn = null;
		
			try
			{
				if(this.m_bLocalHash)
				{
					// Entry order: the server reply (XmlDocument, HTTPMessage or
					// HttpMultipartParser), then m_listPdfSigners and the request mode, then, for
					// PAdES, the type, the hash algorithm, and the verification and TSA details.
					ArrayList httpPutResults = new ArrayList();

					if(this.m_iRequestMode != Request.HTTP)
					{
						// ToXML computes the digests and fills m_listPdfSigners as a side effect.
						XmlDocument pdfSigningRequest = ToXML();

						XmlDocument responseBody = null;
                    
						try
						{
							responseBody = XmlSend(pdfSigningRequest, a_strURL);
						}
						catch(Exception ex)
						{
							// Transport failures become error responses rather than exceptions.
							return(this.ParseResponse(ex.Message,ex));
						}

						httpPutResults.Add(responseBody);
					}
					else
					{
						// add one document
						if(this.m_listDocToBeSigned != null && m_listDocToBeSigned.Count == 1 && (m_listSignedAuthorisation == null || m_listSignedAuthorisation.Count <= 0))
						{
							HTTPMessage dssRequest = ToHTTP();
                
							HTTPMessage dssResponse = null;
                    
							try
							{
								dssResponse = HttpSend(dssRequest, a_strURL);
							}
							catch(Exception ex)
							{
								return(this.ParseResponse(ex.Message,ex));
							}

							httpPutResults.Add(dssResponse);
						}
						else
						{
							// multiple documents
							if(this.m_listDocToBeSigned != null && m_listDocToBeSigned.Count > 1 || (m_listSignedAuthorisation != null && m_listSignedAuthorisation.Count > 0))
							{
								try 
								{
									HttpWebRequest a_objWebReq = (HttpWebRequest)System.Net.WebRequest.Create(a_strURL);
									HttpWebResponse a_objWebResp = null;
									a_objWebReq.Method = "POST";

									// The client certificate for TLS is attached only when an SSL
									// key is set.
									if(this.m_objSslKey != null)
									{
										a_objWebReq.ClientCertificates.Add(this.m_objSslKey);
									}
									// a_objWebResp is still null here. The connection wraps the
									// request, and the finally block disposes it.
									a_objConn = new SigningHttpConnection(a_objWebReq, a_objWebResp);
									HttpMultipartComposer message = new HttpMultipartComposer(a_objConn);
							
									message = this.ToHTTP(message);
							
									// Posts the composed parts; the parser is then built on the
									// same connection to read the reply.
									message.Send();

									HttpMultipartParser parser = new HttpMultipartParser(a_objConn);

									httpPutResults.Add(parser);
								}
								catch(Exception ex)
								{
									return(this.ParseResponse(ex.Message,ex));
								}
							}
						}
					}
					httpPutResults.Add(m_listPdfSigners);
					httpPutResults.Add(m_iRequestMode);

					// Any non-empty PAdES type adds the PAdES inputs.
					if(this.m_strPadesSignatureType != null && this.m_strPadesSignatureType.Length > 0)
					{
						httpPutResults.Add(this.m_strPadesSignatureType);
						httpPutResults.Add(m_strHashAlgorithm);
						Uri uri = new Uri(a_strURL);
						// With a verification address set, five values follow: the verification
						// address, the verification profile, the TSA address, the TSA policy and
						// the originator ID.
						if(this.m_strVerificationServiceAddress != null && !this.m_strVerificationServiceAddress.Equals(""))
						{
							httpPutResults.Add(this.m_strVerificationServiceAddress);
							httpPutResults.Add(this.m_strVerificationProfile);
							httpPutResults.Add(this.m_strTimeStampServiceAddress);
							httpPutResults.Add(this.m_strTimeStampPolicyId);
							httpPutResults.Add(this.m_strOriginatorId);
						}
						else
						{
							// Otherwise three values follow: a verification address and a TSA
							// address built from the signing URL's scheme, host and port, then the
							// originator ID. Uri.Port returns the default port when the URL has
							// none, so the port is always written, for example 443 for an https
							// URL.
							httpPutResults.Add(uri.Scheme + "://" + uri.Host + ":"+ uri.Port + "/adss/verification/dss");
							httpPutResults.Add(uri.Scheme + "://" + uri.Host + ":"+ uri.Port +"/adss/tsa");
							httpPutResults.Add(this.m_strOriginatorId);
						}
					}
					return this.ParseResponse(httpPutResults);
				}
				else
				{
					return base.Send(a_strURL);
				}
			}
			catch(Exception ex)
			{
				// Any other exception, including one thrown while building the request, becomes an
				// error response.
				return this.ParseResponse(ex.Message,ex);
			}
			finally
			{
				// Only the multipart path creates a connection, so only that path needs disposal
				// here.
				if(a_objConn != null)
				{
					a_objConn.Dispose();
				}
			}
		}

		
		/// <summary>  Adds empty signature fields on required location.
		/// </summary>
		public void AddEmptySignatureFieldPosition(int a_iX1, int a_iY1, int a_iX2, int a_iY2, int a_iPageNo, String a_strFieldName)
		{
			// Rejects a null or empty name with ArgumentException, then stores the position with
			// no appearance ID, so the appearance list gains no entry.
			if(a_strFieldName == null || "" == a_strFieldName)
			{
				throw new ArgumentException("The field name is not specified.");
			}

			AddSignaturePosition(a_iX1,a_iY1,a_iX2,a_iY2,a_iPageNo,a_strFieldName, null);
		}

		/// <summary>  Adds signature field position on which visible signature would
		/// be placed. Position has multiple properties like where should
		/// signature field placed, page number and what signature appearanec
		/// should be used. Call this method multiple times while creating
		/// PDF_SIGNING request if there are multiple positions, where visisble
		/// signatures should be places.
		/// NOTE : - This signature place holder positions doesn't apply with local hashing property. 
		/// </summary>
		[Obsolete("As of release 4.8.2, replaced by AddSignaturePosition(int a_iX1, int a_iY1, int a_iX2, int a_iY2, int a_iPageNo, String a_strFieldName, String a_strSigApp)")]
		public void AddSignaturePosition(string a_strSignatureFieldName, int a_iPageNumber, int a_iHeight, int a_iWidth, int a_iXCoordinate, int a_iYCoordinate, string a_strSignatureAppearanceId) {
			// Unlike the newer overload, this one always appends an appearance ID, even a null
			// one, which keeps all three lists the same length. Height and width are stored as
			// given.
			if (this.m_lstSignaturePosition == null) 
			{
				this.m_lstSignaturePosition = new ArrayList();
			}

			if (this.m_lstSignatureAppearanceId == null) 
			{
				this.m_lstSignatureAppearanceId = new ArrayList();
			}

			if (this.m_lstSignatureFieldsName == null) 
			{
				this.m_lstSignatureFieldsName = new ArrayList();
			}

			GeneralVisibleSignaturePositionVO generalVisibleSignaturePositionVO = new GeneralVisibleSignaturePositionVO();
					
			generalVisibleSignaturePositionVO.SetPageNo(Convert.ToString(a_iPageNumber));
			generalVisibleSignaturePositionVO.SetHeight(Convert.ToString(a_iHeight));
			generalVisibleSignaturePositionVO.SetWidth(Convert.ToString(a_iWidth));
			generalVisibleSignaturePositionVO.SetX(Convert.ToString(a_iXCoordinate));
			generalVisibleSignaturePositionVO.SetY(Convert.ToString(a_iYCoordinate));
			this.m_lstSignaturePosition.Add(generalVisibleSignaturePositionVO);

			this.m_lstSignatureAppearanceId.Add(a_strSignatureAppearanceId);
			
			this.m_lstSignatureFieldsName.Add(a_strSignatureFieldName);
		}

		/// <summary>
		/// Stores a_iX1 and a_iY1 as X and Y, a_iX2 as the width and a_iY2 as the height. For
		/// example, (10, 20, 110, 70) is stored as X 10, Y 20, width 110 and height 70.
		/// </summary>
		public void AddSignaturePosition(int a_iX1, int a_iY1, int a_iX2, int a_iY2, int a_iPageNo, String a_strFieldName, String a_strSigApp)
		{
			if(this.m_lstSignaturePosition == null)
			{
				this.m_lstSignaturePosition = new ArrayList();			
			}
			if(this.m_lstSignatureAppearanceId == null)
			{
				this.m_lstSignatureAppearanceId = new ArrayList();
			}
			if(this.m_lstSignatureFieldsName == null)
			{
				this.m_lstSignatureFieldsName = new ArrayList();
			}
			GeneralVisibleSignaturePositionVO generalVisibleSignaturePositionVO = new GeneralVisibleSignaturePositionVO();
			
			generalVisibleSignaturePositionVO.SetPageNo(Convert.ToString(a_iPageNo));
			generalVisibleSignaturePositionVO.SetHeight(Convert.ToString(a_iY2));
			generalVisibleSignaturePositionVO.SetWidth(Convert.ToString(a_iX2));
			generalVisibleSignaturePositionVO.SetX(Convert.ToString(a_iX1));
			generalVisibleSignaturePositionVO.SetY(Convert.ToString(a_iY1));
			this.m_lstSignaturePosition.Add(generalVisibleSignaturePositionVO);
			// An appearance ID is appended only when non-empty, so in that case the appearance
			// list ends up with fewer entries than the position list.
			if(!String.IsNullOrEmpty(a_strSigApp))
			{
				this.m_lstSignatureAppearanceId.Add(a_strSigApp);
			}
			
			this.m_lstSignatureFieldsName.Add(a_strFieldName);
		}
		/// <summary>This method is used to set the signature appearance id in case of multiple signtaures</summary>
		/// <param name="signatureAppearanceId"></param>
		public void setSignatureAppearanceId(string signatureAppearanceId)
		{
			// Appends to the same list that AddSignaturePosition fills, so IDs are matched to
			// positions by the order in which they were added.
			if (m_lstSignatureAppearanceId == null)
			{
				m_lstSignatureAppearanceId = new ArrayList();
			}
			m_lstSignatureAppearanceId.Add( signatureAppearanceId );
		}

		/// <returns> whether the document is signed or not
		/// </returns>
		public override bool IsDocumentSigned()
		{
			// Only the first document is parsed, and it counts as signed when it has at least one
			// filled signature field. An empty or missing list gives false.
			bool isDocumentSignd = false;
			if ( m_listDocToBeSigned != null && m_listDocToBeSigned.Count > 0 )
			{
				byte[] data = (byte[]) m_listDocToBeSigned[0];
				PDFParser pdfParser = new PDFParser( data );

				FilledSignatureFieldVO[] allFilledSigFields = pdfParser.GetFilledSignatureFields();

				if ( allFilledSigFields != null && allFilledSigFields.Length > 0)
				{
					isDocumentSignd = true;
				}
			}
			return isDocumentSignd;
		}

		/// <summary>This method gets the certify permission set on a PDF document.</summary>
		/// <returns> the certify permission set on a PDF.
		/// </returns>
		public int GetCertifyPermission()
		{
			// Reads the certify permission of the first document. Any value other than the three
			// certified constants, and an empty list, give NO_RESTRICTIONS (0); a parsed value
			// equal to CERTIFIED_FORM_FILLING is returned unchanged.
			int iPermission = NO_RESTRICTIONS;
			if ( m_listDocToBeSigned != null && m_listDocToBeSigned.Count > 0 )
			{
				byte[] data = (byte[]) m_listDocToBeSigned[0];
				PDFParser pdfParser = new PDFParser( data );

				iPermission = pdfParser.GetCertifyPermission();

				if ( iPermission == CERTIFIED_NO_CHANGES_ALLOWED )
				{
					iPermission = CERTIFIED_NO_CHANGES_ALLOWED;
				}
				else if ( iPermission == CERTIFIED_FORM_FILLING )
				{
					iPermission = CERTIFIED_FORM_FILLING;
				}
				else if ( iPermission == CERTIFIED_FORM_FILLING_AND_ANNOTATIONS )
				{
					iPermission = CERTIFIED_FORM_FILLING_AND_ANNOTATIONS;
				}
				else
				{
					iPermission = NO_RESTRICTIONS;
				}
			}
			return iPermission;
		}

		/// <summary>This method creates watermark.
		/// </summary>
		private void createWatermark()
		{
			// Replaces m_listDocToBeSigned with processed copies. Watermark info takes precedence:
			// its text is stamped if present, otherwise its image. The form field value is applied
			// only when no watermark info is set, and with neither, the list is left untouched.
			ArrayList watermarkedDocToBeSigned = new ArrayList();
			if ( m_objPdfWatermarkInfo != null )
			{
				for(int i = 0; i < m_listDocToBeSigned.Count; i++)
				{
					byte[] _inputPdfDocument = (byte[]) m_listDocToBeSigned[i];
					if ( m_objPdfWatermarkInfo.GetWatermarkText() != null )
					{
						// Text watermark: rotation, colour, font, opacity, layer and position come
						// from the info object.
						PdfWatermark pdfWatermark = new PdfWatermark(_inputPdfDocument);
						pdfWatermark.SetTextRotation(m_objPdfWatermarkInfo.GetTextRotation());
						pdfWatermark.SetColor(m_objPdfWatermarkInfo.GetRed(), m_objPdfWatermarkInfo.GetGreen(),
							m_objPdfWatermarkInfo.GetBlue());
						pdfWatermark.SetFontName(m_objPdfWatermarkInfo.GetFontName());
						pdfWatermark.SetFontSize(m_objPdfWatermarkInfo.GetFontSize());
						pdfWatermark.SetOpacity(m_objPdfWatermarkInfo.GetOpacity());
						pdfWatermark.SetUnderOrOverContent(m_objPdfWatermarkInfo.GetUnderOrOverContent());
						pdfWatermark.SetWatermarkText(m_objPdfWatermarkInfo.GetWatermarkText());
						pdfWatermark.SetX(m_objPdfWatermarkInfo.GetX());
						pdfWatermark.SetY(m_objPdfWatermarkInfo.GetY());
						byte[] byNew = pdfWatermark.GetDocument();
						watermarkedDocToBeSigned.Add(byNew);
					}
					else if ( m_objPdfWatermarkInfo.GetWatermerkImage() != null )
					{
						// The image watermark also takes width and height, but no font or
						// rotation.
						PdfWatermark pdfWatermark = new PdfWatermark( _inputPdfDocument );
						pdfWatermark.SetWatermarkImage( m_objPdfWatermarkInfo.GetWatermerkImage() );
						pdfWatermark.SetOpacity( m_objPdfWatermarkInfo.GetOpacity() );
						pdfWatermark.SetUnderOrOverContent( m_objPdfWatermarkInfo.GetUnderOrOverContent() );
						pdfWatermark.SetX( m_objPdfWatermarkInfo.GetX() );
						pdfWatermark.SetY( m_objPdfWatermarkInfo.GetY() );
						pdfWatermark.SetWidth( m_objPdfWatermarkInfo.GetWidth() );
						pdfWatermark.SetHeight( m_objPdfWatermarkInfo.GetHeight() );
						byte [] byNew = pdfWatermark.GetDocument();
						watermarkedDocToBeSigned.Add(byNew);
					}
				}

				// The list is swapped only after every document has been processed, so an
				// exception leaves the original documents in place.
				m_listDocToBeSigned = watermarkedDocToBeSigned;
			}
			else if(m_strFormFieldName != null && m_strFormFieldValue != null)
			{
				for(int i = 0; i < m_listDocToBeSigned.Count; i++)
				{
					byte[] _inputPdfDocument = (byte[]) m_listDocToBeSigned[i];
					// Each document gets its own FormFieldSetter, and the same name and value are
					// set in every document.
					FormFieldSetter ffs = new FormFieldSetter( _inputPdfDocument );
					ffs.SetFieldName(m_strFormFieldName);
					ffs.SetFieldValue(m_strFormFieldValue);
					byte[] byNew = ffs.GetDocument();
					watermarkedDocToBeSigned.Add(byNew);
				}
				m_listDocToBeSigned = watermarkedDocToBeSigned;
			}
		}
	}
}
