/*
 * Builds a request that asks a remote signing server to sign a Word or Excel document, either by
 * sending whole documents or, when local hashing is on, by preparing each document's signature
 * locally and sending only hash bytes. The setters fill fields that are read when the request is
 * built: ToDSS builds the XML form, ToHTTP builds a single HTTP message, and the ToHTTP overload
 * builds a multipart message. Send picks among these by request mode and by how many documents and
 * signed authorisations there are. In local-hash mode each prepared signing session is collected
 * in m_listSigners. Send then passes that list, the request mode and a verification address to
 * ParseResponse along with the server reply. All settings must therefore be in place before Send
 * is called.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Xml;
using System.Net;
using Com.Dallanix.ADSS.Client.API;
using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Multipart;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using System.Net.Cache;

namespace Com.Dallanix.ADSS.Client.API.Signing
{	
	/// <summary>
	/// Extends SigningRequest with signature-line, hand-signature, local-hash and verification
	/// settings. Fields such as m_listDocToBeSigned, m_strMimeType, m_strProfileId and
	/// m_strCountryName are inherited and read here.
	/// </summary>
	public class OfficeSigningRequest : SigningRequest
	{
		/// <summary>
		/// Digest names understood by GetOfficeHashAlgo, matched ignoring case; any other name
		/// makes the local signing session use SHA-256.
		/// </summary>
		public static string SHA1 = "SHA1";
		public static string SHA256 = "SHA256";
		public static string SHA384 = "SHA384";
		public static string SHA512 = "SHA512";
		/// <summary>
		/// The only MIME types GetOfficeDocumentFormat accepts, so local hashing works only for
		/// these two; non-local requests send m_strMimeType unchecked.
		/// </summary>
		public static string MIME_TYPE_WORD = HTTPMessageConstants.MIME_TYPE_WORD;
		public static string MIME_TYPE_EXCEL = HTTPMessageConstants.MIME_TYPE_EXCEL;

		/// <summary>
		/// Signature form strings; the form actually sent is whatever m_strSignatureForm holds, and
		/// it is sent only when local hashing is off.
		/// </summary>
		public static string OFFICE_SIG_XADES = "OFFICE_SIG_XADES";
		public static string OFFICE_SIG_XADES_T = "OFFICE_SIG_XADES_T";
		public static string OFFICE_SIG_XADES_C = "OFFICE_SIG_XADES_C";
		public static string OFFICE_SIG_XADES_X_TYPE1 = "OFFICE_SIG_XADES_X_TYPE1";
		public static string OFFICE_SIG_XADES_X_L_TYPE1 = "OFFICE_SIG_XADES_X_L_TYPE1";

		/// <summary>
		/// Passed to the local signing session's Start, and when set, its raw DER bytes are encoded
		/// into the signing certificate header of both HTTP forms.
		/// </summary>
		private System.Security.Cryptography.X509Certificates.X509Certificate2 m_objSignerCert;
		private System.Security.Cryptography.X509Certificates.X509Certificate2Collection m_objSignerCertChain;

		/// <summary>
		/// Names the signature line. In local mode it is resolved against each document through
		/// OfficeUtil.GetSetupId; otherwise it is sent as the XML FieldName or the signing field
		/// header.
		/// </summary>
		private String m_strSetupId;
		private String m_strSignatureText;
		/// <summary>
		/// Image bytes for the visible signature: given to the signing session in local mode,
		/// otherwise sent base64-encoded in XML or a header.
		/// </summary>
		private byte[] m_byteHandSignature;
		private String m_strSignatureComments;
		/// <summary>
		/// When non-empty, Send passes this address and m_strVerificationProfile on; when null or
		/// empty, Send builds an address from the signing URL instead.
		/// </summary>
		private String m_strVerificationServiceAddress;
		private String m_strVerificationProfile;

		/// <summary>
		/// Switches the whole request: true keeps documents on the client and sends only prepared
		/// hash bytes, false sends the documents for the server to sign.
		/// </summary>
		private bool m_bLocalHash;
		/// <summary>
		/// Chooses what the hash helpers return: true wraps the session's hash in a DER DigestInfo,
		/// false returns the session's SignedInfo element.
		/// </summary>
		private bool m_bComputeFinalHash;

		private String m_strDigestAlgorithm = SHA256; //default is SHA-256
		/// <summary>
		/// One signing session per locally hashed document, appended in document order, so index 0
		/// belongs to the first document; Send hands the list to the response parser.
		/// </summary>
		private ArrayList m_listSigners;

		/// <summary>
		/// The three constructors differ only in how the document is supplied (file path, stream or
		/// bytes); each passes it and the MIME type to the base class unchanged.
		/// </summary>
		public OfficeSigningRequest(String a_strOriginatorId, String a_strFilePath, String a_strMimeType) : 
			base(a_strOriginatorId, a_strFilePath, a_strMimeType)
		{
		
		}

		public OfficeSigningRequest(String a_strOriginatorId, Stream a_objInputStream, String a_strMimeType) : 
			base(a_strOriginatorId, a_objInputStream, a_strMimeType)
		{
		
		}

		public OfficeSigningRequest(String a_strOriginatorId, byte[] a_byteDocToBeSigned, String a_strMimeType) :
			base(a_strOriginatorId, a_byteDocToBeSigned, a_strMimeType)
		{
		
		}

		public void SetSignerCertificate(System.Security.Cryptography.X509Certificates.X509Certificate2 a_objSignerCert)
		{
			this.m_objSignerCert = a_objSignerCert;
		}

		/// <summary>
        /// Set signer certificate
        /// </summary>
		/// <param name="a_strCertPath">Path of signer certificate</param>
		public void SetSignerCertificate(string a_strCertPath)
        {
            // The certificate file is read here, so a missing or unreadable file throws at this
            // call rather than at Send.
            this.m_objSignerCert = new System.Security.Cryptography.X509Certificates.X509Certificate2(a_strCertPath);
        }
		
		public void SetSignerCertificateChain(System.Security.Cryptography.X509Certificates.X509Certificate2Collection a_objSignerCertChain)
		{
			this.m_objSignerCertChain = a_objSignerCertChain;
		}

		public void SetVerificationServiceAddress(String a_strVerificationServiceAddress)
		{
			this.m_strVerificationServiceAddress = a_strVerificationServiceAddress;
		}

		public void SetVerificationProfile(String a_strVerificationProfile)
		{
			this.m_strVerificationProfile = a_strVerificationProfile;
		}

		/// <summary>
		/// Must be set before Send, because ToDSS, both ToHTTP forms and Send all branch on it.
		/// </summary>
		public void SetLocalHash(bool a_bLocalHash)
		{
			this.m_bLocalHash = a_bLocalHash;
		}

		/// <summary>
		/// Sets the DigestInfo-or-SignedInfo choice, not a hash value: true makes the helpers
		/// return a DigestInfo, false returns the SignedInfo element.
		/// </summary>
		public void SetSignatureHash(bool a_bSignHash)
		{
			this.m_bComputeFinalHash = a_bSignHash;
		}

		public void SetSignatureText(String a_strSigText)
		{
			this.m_strSignatureText = a_strSigText;
		}

		public void SetHandSignature(byte[] a_byteHandSignature)
		{
			this.m_byteHandSignature = a_byteHandSignature;
		}

		public void SetSignatureComments(String a_strSigComments)
		{
			this.m_strSignatureComments = a_strSigComments;
		}

		public void SetSetupId(String a_strSetupId)
		{
			this.m_strSetupId = a_strSetupId;
		}

		/// <summary>
		/// Matching is case-insensitive in GetOfficeHashAlgo, and a null name later throws there,
		/// because Equals is called on it.
		/// </summary>
		public void SetLocalDigestAlgorithm(String a_strDigestAlgorithm)
		{
			this.m_strDigestAlgorithm = a_strDigestAlgorithm;
		}

		/// <summary>
		/// Single-document form used by ToHTTP. It resets m_listSigners, prepares a session over
		/// the first document only and returns the bytes to send as the body, or null when local
		/// hashing is off.
		/// </summary>
		private byte[] ComputeOfficeDocumentHashIfRequired()
		{
			byte[] arrDocToBeHashed = null;
			if (m_bLocalHash)
			{
				m_listSigners = new System.Collections.ArrayList();
				// The setup id must be set and must resolve inside the document; otherwise the
				// exception stops the request before anything is sent, and Send turns it into an
				// error response.
				if (String.IsNullOrEmpty(m_strSetupId))
				{
					throw new Exception("Setup id is required");
				}

				string strActualSetupId = OfficeUtil.GetSetupId(m_strSetupId, (byte[])m_listDocToBeSigned[0]);
				if (String.IsNullOrEmpty(strActualSetupId))
				{
					throw new Exception("Setup id does not exist in document");
				}

				RalleNia.OfficeSigningSession objSigner = new RalleNia.OfficeSigningSession((byte[])m_listDocToBeSigned[0]);
				bool bTemp = false;

				// Signature line settings must be accepted before the image is set and before
				// Start. A false return throws with the session's error description.
				if (objSigner.SetSigLineSettings(strActualSetupId, m_strSignatureText, m_strSignatureComments, bTemp, m_strCountryName))
				{
					if (m_byteHandSignature != null)
					{
						objSigner.SetSigningImage(m_byteHandSignature);
					}

					bool isStarted = false;
					byte[] hash = null;
					// Start takes the document format from the MIME type, which throws for
					// anything but Word or Excel, plus the mapped digest and the signer
					// certificate. It returns the prepared hash through the out parameter.
					isStarted = objSigner.Start(GetOfficeDocumentFormat(m_strMimeType), GetOfficeHashAlgo(m_strDigestAlgorithm), m_objSignerCert, out hash);
					if (isStarted)
					{
						//Compute Signature Hash
						if (m_bComputeFinalHash)
						{
							// Builds the DER DigestInfo SEQUENCE of AlgorithmIdentifier (digest
							// OID with NULL parameters) and an OCTET STRING holding the hash. For
							// SHA-256, a 32-byte hash encodes to 51 bytes: a 19-byte prefix
							// followed by the hash.
							DigestInfo objDigestInfo = new DigestInfo(new AlgorithmIdentifier(new DerObjectIdentifier(Util.Util.GetDigestAlgorithmOID(m_strDigestAlgorithm)), DerNull.Instance), hash);
							arrDocToBeHashed = objDigestInfo.GetEncoded();
						}
						else
						{
							// Without the final-hash flag, the session's SignedInfo element is
							// returned in place of a digest.
							arrDocToBeHashed = objSigner.GetSignedInfoElement();
						}
					}
					else
					{
						throw new Exception(objSigner.ErrorDescription.ToString());
					}
					// The session is kept, because only it holds the prepared document state
					// needed once the server replies.
					m_listSigners.Add(objSigner);
				}
				else
				{
					throw new Exception(objSigner.ErrorDescription.ToString());
				}
				

			}
			return arrDocToBeHashed;
		}

		/// <summary>
		/// Per-document form used by ToDSS and the multipart ToHTTP. It runs the same steps on the
		/// given bytes but appends to m_listSigners without creating the list, so both callers
		/// create the list before their loops.
		/// </summary>
		private byte[] ComputeOfficeDocumentHashIfRequired(byte[] a_arrDocToBeHashed)
		{
			byte[] arrDocToBeHashed = null;			
			if (m_bLocalHash)
			{
				if (String.IsNullOrEmpty(m_strSetupId))
				{
					throw new Exception("Setup id is required");
				}

				string strActualSetupId = OfficeUtil.GetSetupId(m_strSetupId, a_arrDocToBeHashed);
				if (String.IsNullOrEmpty(strActualSetupId))
				{
					throw new Exception("Setup id does not exist in document");
				}

				RalleNia.OfficeSigningSession objSigner = new RalleNia.OfficeSigningSession(a_arrDocToBeHashed);

				bool bTemp = false;

				if (objSigner.SetSigLineSettings(strActualSetupId, m_strSignatureText, m_strSignatureComments, bTemp, m_strCountryName))
				{
					if (m_byteHandSignature != null)
					{
						objSigner.SetSigningImage(m_byteHandSignature);
					}

					bool isStarted = false;
					byte[] hash = null;
					isStarted = objSigner.Start(GetOfficeDocumentFormat(m_strMimeType), GetOfficeHashAlgo(m_strDigestAlgorithm), m_objSignerCert, out hash);
					if (isStarted)
					{
						//Compute Signature Hash
						if (m_bComputeFinalHash)
						{
							DigestInfo objDigestInfo = new DigestInfo(new AlgorithmIdentifier(new DerObjectIdentifier(Util.Util.GetDigestAlgorithmOID(m_strDigestAlgorithm)), DerNull.Instance), hash);
							arrDocToBeHashed = objDigestInfo.GetEncoded();
						}
						else
						{
							arrDocToBeHashed = objSigner.GetSignedInfoElement();
						}
					}
					else
					{
						throw new Exception(objSigner.ErrorDescription.ToString());
					}
				}
				else
				{
					throw new Exception(objSigner.ErrorDescription.ToString());
				}
				// Appends the session only when a result was produced, keeping its position
				// aligned with the document just processed.
				if (objSigner != null && arrDocToBeHashed != null)
				{
					m_listSigners.Add(objSigner);
				}
			}
			return arrDocToBeHashed;
		}

		/// <summary>
		/// This method converts the request to ADSS-DSS request
		/// </summary>
		private XmlDocument ToDSS()
		{
			// Writes an OASIS DSS SignRequest into a string buffer, then reparses it into
			// m_objRequestDoc. Elements are opened and closed strictly in order, so each
			// WriteEndElement below closes the most recent open element.
			StringBuilder sb = new StringBuilder();
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.Encoding = UTF8Encoding.UTF8;
			XmlWriter xmlWriter = XmlWriter.Create(sb, xmlWriterSettings);

			// The declaration is written by hand so it states UTF-8. A writer over a StringBuilder
			// takes its encoding from the underlying string writer, not from the Encoding setting.
			string xml_version = "version=\"1.0\" encoding=\"UTF-8\"";
			xmlWriter.WriteProcessingInstruction("xml", xml_version);

			// Prefixes ns2 to ns6 are declared once on the root, so every nested element written
			// with those prefixes resolves to the right namespace.
			xmlWriter.WriteStartElement("SignRequest", "urn:oasis:names:tc:dss:1.0:core:schema");
			xmlWriter.WriteAttributeString("xmlns", "ns2", null, "http://www.w3.org/2000/09/xmldsig#");
			xmlWriter.WriteAttributeString("xmlns", "ns3", null, "urn:oasis:names:tc:dssx:1.0:profiles:VisibleSignatures:schema#");
			xmlWriter.WriteAttributeString("xmlns", "ns4", null, "http://www.dallanix.com/products/adss/protocol/dss/extensions");
			xmlWriter.WriteAttributeString("xmlns", "ns5", null, "urn:oasis:names:tc:dss:1.0:profiles:AdES:schema#");
			xmlWriter.WriteAttributeString("xmlns", "ns6", null, "http://uri.etsi.org/01903/v1.3.2#");
			// Profile is always written, even when null or empty; RequestId is written only when
			// non-empty.
			xmlWriter.WriteAttributeString("Profile", m_strProfileId);
			if (!string.IsNullOrEmpty(m_strRequestId))
			{
				xmlWriter.WriteAttributeString("RequestId", m_strRequestId);
			}

			// OptionalInputs holds identity, visible signature settings, key selector, signature
			// form and properties, and is closed just before InputDocuments.
			xmlWriter.WriteStartElement("OptionalInputs", null);

			//Save Originator ID
			xmlWriter.WriteStartElement("ClaimedIdentity", null);
			xmlWriter.WriteStartElement("Name");
			xmlWriter.WriteString(m_strOriginatorId);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteFullEndElement();

			// Visible signature settings are sent only when the server signs the whole document;
			// in local mode the session already received the signature line and image.
			if (!m_bLocalHash)
			{
				//Save the Setting to be used in visible signtaure
				xmlWriter.WriteStartElement("ns3", "VisibleSignatureConfiguration", null);

				//Save the signature field name (Signature Line Id)
				xmlWriter.WriteStartElement("ns3", "FieldName", null);
				xmlWriter.WriteString(m_strSetupId);
				xmlWriter.WriteEndElement();
				
				//Add Hand Signature
				if (m_byteHandSignature != null)
				{
					string strHandSignature = Convert.ToBase64String(m_byteHandSignature);

					xmlWriter.WriteStartElement("ns3", "VisibleSignatureItemsConfiguration", null);
					xmlWriter.WriteStartElement("ns3", "VisibleSignatureItem", null);
					xmlWriter.WriteStartElement("ns3", "ItemName", null);
					xmlWriter.WriteString("SignerImage");
					xmlWriter.WriteEndElement();
					xmlWriter.WriteStartElement("ns3", "ItemValue", null);

					// The xsi:type marks ItemValue as an image item, so its Base64Data child
					// carries the hand signature bytes.
					xmlWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					xmlWriter.WriteAttributeString("xsi", "type", null, "ns3:ItemValueImageType");

					xmlWriter.WriteStartElement("Base64Data", null);
					xmlWriter.WriteString(strHandSignature);
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
				}

				xmlWriter.WriteEndElement();
			}

			//Save Key Selector
			xmlWriter.WriteStartElement("KeySelector", null);
			
			// With a PKCS#12 password, alias and password go into the extension KeyInfo under
			// Other. Without a password, a plain XML-DSig KeyName is written. With no alias,
			// KeySelector stays empty.
			if (m_strCertAlias != null)
			{
				if (!String.IsNullOrEmpty(this.m_strPKCS12Password))
				{
					xmlWriter.WriteStartElement("Other", null);
					xmlWriter.WriteStartElement("ns4", "KeyInfo", null);
					xmlWriter.WriteStartElement("ns4", "KeyName", null);
					xmlWriter.WriteString(this.m_strCertAlias);
					xmlWriter.WriteEndElement();

					xmlWriter.WriteStartElement("ns4", "KeyPassword", null);
					xmlWriter.WriteString(m_strPKCS12Password);
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
				}
				else
				{
					xmlWriter.WriteStartElement("ns2", "KeyInfo", null);
					xmlWriter.WriteStartElement("ns2", "KeyName", null);
					xmlWriter.WriteString(m_strCertAlias);
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
				}
			}
			xmlWriter.WriteFullEndElement();

			//Save Signature Form (CAdES, XAdES, PAdES)
			if (!m_bLocalHash && (!String.IsNullOrEmpty(m_strSignatureForm)))
			{
				xmlWriter.WriteStartElement("ns5", "SignatureForm", null);
				xmlWriter.WriteString(m_strSignatureForm);
				xmlWriter.WriteEndElement();
			}

			// The outer test checks for null, while the inner tests check for empty. An empty
			// signer role or commitment string therefore opens Properties and SignedProperties but
			// adds no Property for it.
			if (this.m_bContentTimeStamp || this.m_strSignerRole != null || this.m_strCommitmentTypeIdentifier != null)
			{
				xmlWriter.WriteStartElement("Properties");

				if (this.m_bContentTimeStamp || this.m_strSignerRole != null || this.m_strCommitmentTypeIdentifier != null)
				{
					xmlWriter.WriteStartElement("SignedProperties");

					if(this.m_bContentTimeStamp)
					{
						xmlWriter.WriteStartElement("Property");
						xmlWriter.WriteStartElement("Identifier");
						xmlWriter.WriteString(SIGNED_PROPERTY_All_DATA_OBJECT_TIMESTAMP);
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();
					}

					if (!string.IsNullOrEmpty(this.m_strSignerRole))
					{	
						xmlWriter.WriteStartElement("Property");
						xmlWriter.WriteStartElement("Identifier");
						xmlWriter.WriteString(SIGNED_PROPERTY_SIGNER_ROLE);
						xmlWriter.WriteEndElement();
						xmlWriter.WriteStartElement("Value");
                        xmlWriter.WriteStartElement("ns5", "RequestedSignerRole", null);
						xmlWriter.WriteStartElement("ns5", "BinaryValue", null);
						// The role is turned into binary by CreateCadesSignerRole and then encoded
						// to text by Util.Encode before being written.
						byte[] arrCadesSignerRole = CreateCadesSignerRole(m_strSignerRole);
                        xmlWriter.WriteString(Com.Dallanix.ADSS.Client.API.Util.Util.Encode(arrCadesSignerRole));
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();
					}

					if (!string.IsNullOrEmpty(this.m_strCommitmentTypeIdentifier))
					{
                        xmlWriter.WriteStartElement("Property");
                        xmlWriter.WriteStartElement("Identifier");
                        xmlWriter.WriteString(SIGNED_PROPERTY_COMMITMENT_TYPE_INDICATION);
                        xmlWriter.WriteEndElement();

                        xmlWriter.WriteStartElement("Value");
                        xmlWriter.WriteStartElement("ns5", "RequestedCommitment", null);
                        xmlWriter.WriteStartElement("ns5", "BinaryValue", null);
                        byte[] arrCadesCommitmentTypeIdentifier = createCadesCommitmentTypeIdentifier(m_strCommitmentTypeIdentifier);
                        xmlWriter.WriteString(Com.Dallanix.ADSS.Client.API.Util.Util.Encode(arrCadesCommitmentTypeIdentifier));
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();
					}
										
					xmlWriter.WriteEndElement();
				}

				xmlWriter.WriteEndElement();
			}

			xmlWriter.WriteEndElement();

			// Recreated in local mode so that the per-document helper appends sessions starting
			// from an empty list, in document order.
			if (m_bLocalHash)
			{ 
				m_listSigners = new System.Collections.ArrayList();
			}
			//Save Input Document
			xmlWriter.WriteStartElement("InputDocuments", null);
			for (int i = 0; i < m_listDocToBeSigned.Count; i++)
			{
				if (m_bLocalHash)
				{
					// Each document gets its own session and DigestValue. With two documents, this
					// writes two DocumentHash elements and leaves two sessions in m_listSigners,
					// the first for document 0.
					byte[] arrDocHash =ComputeOfficeDocumentHashIfRequired((byte[])m_listDocToBeSigned[i]);
                    xmlWriter.WriteStartElement("DocumentHash", null);
                    xmlWriter.WriteStartElement("ns2", "DigestValue", null);
					// The value is the helper's output base64-encoded, which is either DigestInfo
					// bytes or the SignedInfo element rather than a bare digest.
					xmlWriter.WriteString(Convert.ToBase64String(arrDocHash, 0, arrDocHash.Length));
					xmlWriter.WriteFullEndElement();    
					xmlWriter.WriteEndElement();
				}
				else
				{
					// Non-local mode embeds each whole document with the request's single MIME
					// type as an attribute.
					xmlWriter.WriteStartElement("Document", null);
					xmlWriter.WriteStartElement("Base64Data", null);
					xmlWriter.WriteAttributeString("MimeType", m_strMimeType);

					byte[] doc = (byte[])m_listDocToBeSigned[i];
					xmlWriter.WriteString(Convert.ToBase64String(doc, 0, doc.Length));
					xmlWriter.WriteFullEndElement();

					xmlWriter.WriteEndElement();
				}
			}
			
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndDocument();

			xmlWriter.Flush();
			xmlWriter.Close();

			//Save the request document which is a valid XML
			m_objRequestDoc = new System.Xml.XmlDocument();
			m_objRequestDoc.LoadXml(sb.ToString());

			return m_objRequestDoc;
		}

		/// <summary>
		/// This method converts the request data to HTTP request
		/// </summary>
		/// <returns>Message (HTTP) encoded HTTPMessage object</returns>
		protected internal override HTTPMessage ToHTTP()
		{
			// Sets every header without null checks here, unlike the multipart form, so handling
			// of null values rests with HTTPMessage.SetHeader.
			HTTPMessage message = new HTTPMessage();

			//Save Originator ID
			message.SetHeader(HTTPMessageConstants.ORIGINATOR_ID, this.m_strOriginatorId);

			message.SetHeader(HTTPMessageConstants.RESPOND_ADDRESS, this.m_strRespondAddress);

			message.SetHeader(HTTPMessageConstants.CERTIFICATE_ALIAS, this.m_strCertAlias);
			message.SetHeader(HTTPMessageConstants.PFX_PASSWORD, this.m_strPKCS12Password);

			message.SetHeader(HTTPMessageConstants.PROFILE_ID, this.m_strProfileId);
			message.SetHeader(HTTPMessageConstants.REQUEST_ID, this.m_strRequestId);
			message.SetHeader(HTTPMessageConstants.USER_ID, this.m_strUserID);
			message.SetHeader(HTTPMessageConstants.DOCUMENT_ID, this.m_strDocumentID);
			message.SetHeader(HTTPMessageConstants.DOCUMENT_NAME, this.m_strDocumentName);
			message.SetHeader(HTTPMessageConstants.DATA_TO_BE_DISPLAYED, this.m_strDataToBeDisplayed);

			if (m_objSignerCert != null)
			{
				message.SetHeader(HTTPMessageConstants.SIGNING_CERTIFICATE, Com.Dallanix.ADSS.Client.API.Util.Util.Encode(m_objSignerCert.GetRawCertData()));
			}
			
			
			if (m_byteArrSamlAssertion != null && m_byteArrSamlAssertion.Length > 0)
			{
                message.SetHeader(HTTPMessageConstants.SAML_ASSERTION, Com.Dallanix.ADSS.Client.API.Util.Util.Encode(m_byteArrSamlAssertion));
			}

			// The signature form header goes out only in non-local mode and only when the form is
			// not null.
			if (!m_bLocalHash)
			{
                if(m_strSignatureForm != null)
			        message.SetHeader(HTTPMessageConstants.SIGNATURE_FORM, this.m_strSignatureForm);
			}
			if (m_bLocalHash)
            {
                // Local mode prepares only the first document and sends the helper's bytes as the
                // body with MIME type HASH; Send uses this path only when there is exactly one
                // document.
                byte[] arrHash = ComputeOfficeDocumentHashIfRequired();
                message.SetHeader(HTTPMessageConstants.MIME_TYPE, "HASH");
                message.SetBody(arrHash);
			}
			else			
			{
                //Save the Setting to be used in visible signature
                message.SetHeader(HTTPMessageConstants.SIGNING_FIELD, this.m_strSetupId);
				
				if (m_byteHandSignature != null)
				{
					string strHandSignature = Convert.ToBase64String(m_byteHandSignature);
					strHandSignature = strHandSignature.Replace("\r\n", "@");
					message.SetHeader(HTTPMessageConstants.HAND_SIGNATURE, strHandSignature);
				}

				message.SetHeader(HTTPMessageConstants.MIME_TYPE, m_strMimeType);
				// Only the first document becomes the body; several documents go through the
				// multipart form instead.
				message.SetBody((byte[])m_listDocToBeSigned[0]);
			}
			
			return message;
		}

		protected internal override HttpMultipartComposer ToHTTP(HttpMultipartComposer a_objHttpMultipartComposer)
		{
			// Request-level headers are added only when not null, and most only when also
			// non-empty. A Hashtable would throw on a duplicate key, but each key is added at most
			// once here.
			Hashtable headers = new Hashtable();

			if (m_bLocalHash)
            {
                // In local mode the request-level MIME type is HASH, and each document part's own
                // Content-Type below says the same.
                headers.Add(HTTPMessageConstants.MIME_TYPE, "HASH");
			}
			else
			{
				headers.Add(HTTPMessageConstants.MIME_TYPE, m_strMimeType);
			}

			if (m_byteArrSamlAssertion != null && m_byteArrSamlAssertion.Length > 0)
			{
                headers.Add(HTTPMessageConstants.SAML_ASSERTION, Com.Dallanix.ADSS.Client.API.Util.Util.Encode(m_byteArrSamlAssertion));
			}
			
			if (m_strOriginatorId != null && !m_strOriginatorId.Equals(""))
			{
				headers.Add(HTTPMessageConstants.ORIGINATOR_ID, this.m_strOriginatorId);
			}
			if (m_strRespondAddress != null && !m_strRespondAddress.Equals(""))
			{
				headers.Add(HTTPMessageConstants.RESPOND_ADDRESS, this.m_strRespondAddress);
			}

			if (m_strCertAlias != null && !m_strCertAlias.Equals(""))
			{
				headers.Add(HTTPMessageConstants.CERTIFICATE_ALIAS, this.m_strCertAlias);
			}
			if (m_strPKCS12Password != null && !m_strPKCS12Password.Equals(""))
			{
				headers.Add(HTTPMessageConstants.PFX_PASSWORD, this.m_strPKCS12Password);
			}

			if (m_strProfileId != null && !m_strProfileId.Equals(""))
			{
				headers.Add(HTTPMessageConstants.PROFILE_ID, this.m_strProfileId);
			}
			if (m_strRequestId != null && !m_strRequestId.Equals(""))
			{
				headers.Add(HTTPMessageConstants.REQUEST_ID, this.m_strRequestId);
			}

			// These four are checked only for null, so empty strings are still sent as headers.
			if (m_strUserID != null)
			{
				headers.Add(HTTPMessageConstants.USER_ID, this.m_strUserID);
			}
			if (m_strDocumentID != null)
			{
				headers.Add(HTTPMessageConstants.DOCUMENT_ID, this.m_strDocumentID);
			}
			if (m_strDocumentName != null)
			{
				headers.Add(HTTPMessageConstants.DOCUMENT_NAME, this.m_strDocumentName);
			}
			if (m_strDataToBeDisplayed != null)
			{
				headers.Add(HTTPMessageConstants.DATA_TO_BE_DISPLAYED, this.m_strDataToBeDisplayed);
			}

			if (m_objSignerCert != null)
			{
				headers.Add(HTTPMessageConstants.SIGNING_CERTIFICATE, Com.Dallanix.ADSS.Client.API.Util.Util.Encode(m_objSignerCert.GetRawCertData()));
			}
			
			if (!m_bLocalHash)
			{
				if (m_strSignatureForm != null)
					headers.Add(HTTPMessageConstants.SIGNATURE_FORM, this.m_strSignatureForm);

				if (!string.IsNullOrEmpty(this.m_strSetupId))
				{
					headers.Add(HTTPMessageConstants.SIGNING_FIELD, this.m_strSetupId);
				}

				if (m_byteHandSignature != null)
				{
					string strHandSignature = Convert.ToBase64String(m_byteHandSignature);
					strHandSignature = strHandSignature.Replace("\r\n", "@");
					headers.Add(HTTPMessageConstants.HAND_SIGNATURE, strHandSignature);
				}
			}
			

			a_objHttpMultipartComposer.SetHeaders(headers);

			if (m_listDocToBeSigned != null && m_listDocToBeSigned.Count > 0)
			{
				if (m_bLocalHash)
				{
					// Recreated before the loop so the per-document helper appends one session per
					// document in order.
					m_listSigners = new ArrayList();
				}
				for (int i = 0; i < m_listDocToBeSigned.Count; i++)
				{
					// Numbering starts at 1. Three documents give parts Part-1 to Part-3, with
					// Content-IDs Document-1 to Document-3.
					string content_id = "Document-" + (i + 1);
					byte[] document = (byte[])m_listDocToBeSigned[i];
					string doc_mime_type = m_strMimeType;
					if (m_bLocalHash)
					{
						 doc_mime_type = "HASH";
						 // In local mode the part body is the helper's output for this document
						 // instead of the document bytes.
						 document = ComputeOfficeDocumentHashIfRequired(document);
					}
					Hashtable docHeaders = new Hashtable();
					docHeaders.Add("Content-ID", content_id);
					docHeaders.Add("Content-Type", doc_mime_type);
					a_objHttpMultipartComposer.SetParameter("Part-" + (i + 1), docHeaders, document);
				}
			}

			if (m_listSignedAuthorisation != null && m_listSignedAuthorisation.Count > 0)
			{
				for (int i = 0; i < m_listSignedAuthorisation.Count; i++)
				{
					// Each signed authorisation is sent as UTF-8 text in its own part, numbered
					// from 1 independently of the document parts.
					byte[] attr = System.Text.Encoding.UTF8.GetBytes((string)m_listSignedAuthorisation[i]);
					Hashtable attrHeader = new Hashtable();
					attrHeader.Add("Content-ID", "Authorisation-" + (i + 1));
					attrHeader.Add("Content-Type", "SignedAuthorisations");
					a_objHttpMultipartComposer.SetParameter("Authorisation-" + (i + 1), attrHeader, attr);
				}
			}
			return a_objHttpMultipartComposer;
		}

		protected override API.Response ParseResponse(object a_objDocument)
		{
			// The local-hash path passes the list Send assembled, together with
			// m_objResponseSigningCertificates, to OfficeSigningResponse.Parse.
			OfficeSigningResponse response = new OfficeSigningResponse(m_objResponseSigningCertificates);
			response.Parse(a_objDocument);
			return response;
		}

		protected override API.Response ParseResponse(string a_strErrorMessage, Exception ex)
		{
            // Every failure in Send ends here, so callers receive errors as a response object
            // instead of an exception.
            return new OfficeSigningResponse(a_strErrorMessage, ex);
		}
        
		/// <summary>
		/// This method converts the request to XML
		/// </summary>
		/// <returns>XmlDocument</returns>
		public override System.Xml.XmlDocument ToXML()
		{
			// In XML mode this throws. Send calls ToXML for any local-hash request not in HTTP
			// mode, so that case returns an error response through Send's catch.
			if (m_iRequestMode == Request.XML)
			{	
				//not supported for now
				throw new Exception("Office signing request is not supported over XML");
			}
			else
			{
				//ADSS custom XML request
				return ToDSS();
			}
		}

		/// <summary>
		/// This method is used to send a DSS signing request an ADSS server object
		/// </summary>
		/// <param name="a_strURL">URL of ADSS server</param>
		/// <returns>SigningResponse(ADSS) ADSS Signing Response object</returns>
		public override API.Response Send(String a_strURL)
		{
            // Non-local requests go to base.Send. Local requests pick a transport, put the reply
            // first in a list, append the request mode, the sessions and verification details, and
            // give the list to ParseResponse.
            SigningHttpConnection httpConnection = null;
			
			try
			{
				if (m_bLocalHash)
				{				
					ArrayList list = new ArrayList();

					// Any mode other than HTTP takes the DSS XML path, which hashes every
					// document.
					if (this.m_iRequestMode != Request.HTTP)
					{
						XmlDocument request = ToXML();
						XmlDocument response = null;
						try
						{
							response = XmlSend(request, a_strURL);
						}
						catch (Exception ex)
						{
							return ParseResponse(ex.Message, ex);
						}
						list.Add(response);
					}
					else
					{
						// Exactly one document with no authorisations uses the single message;
						// more than one document or any authorisation uses multipart. With no
						// documents neither branch runs, so the list begins with the request mode
						// instead of a reply.
						if (m_listDocToBeSigned != null && m_listDocToBeSigned.Count == 1 && 
							(m_listSignedAuthorisation == null || m_listSignedAuthorisation.Count <= 0))
						{
							HTTPMessage request = ToHTTP();

							HTTPMessage response = null;
							try
							{
								response = HttpSend(request, a_strURL);
							}
							catch (Exception ex)
							{
								return ParseResponse(ex.Message, ex);
							}

							list.Add(response);
						}
						else if ((m_listDocToBeSigned != null && m_listDocToBeSigned.Count > 1) || 
							(m_listSignedAuthorisation != null && m_listSignedAuthorisation.Count > 0))
						{
							try
							{ 
								// A raw POST is opened for multipart, adding m_objSslKey as a
								// client certificate when set. The connection is kept in
								// httpConnection so the finally block can dispose it.
								HttpWebRequest connection = (HttpWebRequest)WebRequest.Create(a_strURL);
								HttpWebResponse webResponse = null;
								connection.Method = "POST";
								
								if (m_objSslKey != null)
								{
									connection.ClientCertificates.Add(m_objSslKey);
								}
								
								httpConnection = new SigningHttpConnection(connection, webResponse);

								HttpMultipartComposer request = new HttpMultipartComposer(httpConnection);
								request = ToHTTP(request);
								// The whole multipart request is sent before the parser is created
								// over the same connection.
								request.Send();
								
								HttpMultipartParser response = new HttpMultipartParser(httpConnection);
								list.Add(response);
							}
							catch (Exception ex)
							{
								return ParseResponse(ex.Message, ex);
							}
						}
					}

					// List layout: reply, request mode, sessions, then either verification
					// address, verification profile, originator id and signature form, or a built
					// address, originator id and signature form. The second layout has one item
					// fewer.
					list.Add(this.m_iRequestMode);
					list.Add(this.m_listSigners);
					// A malformed URL throws here and becomes an error response through the outer
					// catch.
					Uri uri = new Uri(a_strURL);
					if (m_strVerificationServiceAddress != null && !m_strVerificationServiceAddress.Equals(""))
					{
						list.Add(this.m_strVerificationServiceAddress);
						list.Add(this.m_strVerificationProfile);
						list.Add(this.m_strOriginatorId);
						list.Add(this.m_strSignatureForm);
					}
					else
					{
						// The built address keeps the signing URL's scheme, host and port, drops
						// its path, and appends a fixed verification path. Uri.Port supplies 443
						// when an https URL gives no port.
						list.Add(uri.Scheme+"://"+uri.Host+":"+uri.Port+"/adss/verification/dss");
						list.Add(this.m_strOriginatorId);
						list.Add(this.m_strSignatureForm);
					}
					

					return ParseResponse(list);
				}
				else
				{
					return base.Send(a_strURL);
				}
			}
			catch (Exception ex)
			{
				// This also catches setup-id, MIME-type and session failures raised while ToHTTP
				// or ToXML hash documents locally.
				return ParseResponse(ex.Message, ex);
			}
			finally
			{
				// The return expression ParseResponse(list) has already run when this finally
				// block executes, so the multipart parser can still use the connection during
				// parsing.
				if (httpConnection != null)
					httpConnection.Dispose();
			}
		}

		public override bool IsDocumentSigned()
		{
			// Only the first document is checked. It is opened as an Open Packaging Conventions
			// package, and bytes that are not a valid package make Package.Open throw out of this
			// method.
			bool bSigned = false;
			if (m_listDocToBeSigned != null && m_listDocToBeSigned.Count > 0)
			{
				System.IO.Packaging.Package zip = null;
				byte[] doc = (byte[])m_listDocToBeSigned[0];

				using (MemoryStream ms = new MemoryStream(doc))
				{
					zip = System.IO.Packaging.Package.Open(ms);
					try
					{
						//	Loop through all package parts, checking for a digital signature part.
						//	If such a part is found, the document is already signed.
						foreach (System.IO.Packaging.PackagePart part in zip.GetParts())
						{
							// A part whose content type contains the package XML-signature type
							// counts as an existing signature, and the loop stops at the first
							// match.
							if (part.ContentType.Contains("application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml"))
							{
								bSigned = true;
								break;
							}
						}
					}
					finally
					{
						// The package is closed even when the loop breaks early or reading a part
						// throws.
						zip.Close();
					}
				}
			}
			return bSigned;
		}

		RalleNia.OfficeSigningSession.AscHashingAlgo GetOfficeHashAlgo(string a_strHashAlgo)
		{
			// Comparison ignores case and culture: sha384 and SHA384 both map to the SHA-384
			// value, and any unmatched name returns the SHA-256 value.
			if (a_strHashAlgo.Equals(SHA1, StringComparison.InvariantCultureIgnoreCase))
			{
				return RalleNia.OfficeSigningSession.AscHashingAlgo.ASC_die_SHA1;
			}
			else if (a_strHashAlgo.Equals(SHA256, StringComparison.InvariantCultureIgnoreCase))
			{
				return RalleNia.OfficeSigningSession.AscHashingAlgo.ASC_die_SHA256;
			}
			else if (a_strHashAlgo.Equals(SHA384, StringComparison.InvariantCultureIgnoreCase))
			{
				return RalleNia.OfficeSigningSession.AscHashingAlgo.ASC_die_SHA384;
			}
			else if (a_strHashAlgo.Equals(SHA512, StringComparison.InvariantCultureIgnoreCase))
			{
				return RalleNia.OfficeSigningSession.AscHashingAlgo.ASC_die_SHA512;
			}
			else
			{
				return RalleNia.OfficeSigningSession.AscHashingAlgo.ASC_die_SHA256;
			}
		}

		RalleNia.OfficeSigningSession.DocumentFormat GetOfficeDocumentFormat(string a_strDocType)
		{
			// A null MIME type throws NullReferenceException, and any type other than Word or
			// Excel throws, which aborts local hashing before Start.
			if (a_strDocType.Equals(MIME_TYPE_WORD, StringComparison.InvariantCultureIgnoreCase))
			{
				return RalleNia.OfficeSigningSession.DocumentFormat.DOCUMENT_WORD;
			}
			else if (a_strDocType.Equals(MIME_TYPE_EXCEL, StringComparison.InvariantCultureIgnoreCase))
			{
				return RalleNia.OfficeSigningSession.DocumentFormat.DOCUMENT_EXCEL;
			}
			else
			{
				throw new Exception("Invalid MIME type is set");
			}
		}
    }
}
