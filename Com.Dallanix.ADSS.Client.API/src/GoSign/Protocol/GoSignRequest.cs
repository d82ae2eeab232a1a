/*
 * Holds the parameters of a GoSign request and converts them to and from an XML message. Callers
 * fill the object through the constructor, setters and Add methods; ToXML then builds a document
 * whose root carries the request id, type and optional workflow id, followed by optional sections
 * for user info, document info, blank fields, signing parameters, certificates, signatures, key
 * info and requested response items, each written only when it has content. Parse reads the same
 * layout from bytes back into the fields, appending to the shared lists through the same Add
 * methods, so the getters serve both built and received requests. The document bytes given to
 * SetDocument are held alongside but are never part of the XML.
 */
using System;
using System.Xml;
using System.Collections;
using System.Security.Cryptography.X509Certificates;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol
{
    /// <summary>
    /// This class contains all parameters for GoSignRequest.
    /// </summary>
	public class GoSignRequest : GoSignMessage
	{
		/// <summary>
		/// Written as the root element's ID attribute by ToXML and read back from it by Parse.
		/// </summary>
		private String m_strRequestId;
		/// <summary>
		/// Carried in the root's type attribute; the REQUEST_TYPE_ constants below give the string
		/// values for it.
		/// </summary>
		private String m_strRequestType;
		/// <summary>
		/// Written as a root attribute only when non-null, so a request built without a workflow id
		/// has no such attribute.
		/// </summary>
		private String m_strWorkFlowId;
		/// <summary>
		/// The document id and type together make up the DOCUMENT_INFO section; a non-empty value
		/// in either one is enough for ToXML to emit that section.
		/// </summary>
		private String m_strDocumentId;
		private String m_strDocumentType;
		
		/// <summary>
		/// The logged-in user id and name make up the USER_INFO section; they are set only through
		/// the setters at the end of the class or by Parse.
		/// </summary>
		private String m_strLoggedInUserId;
		private String m_strLoggedInUserName;

		/// <summary>
		/// When null, ToXML writes no SIGNING_PARAMETERS section; Parse creates a new instance only
		/// when that section is present.
		/// </summary>
		private SigningParameters m_objSigningParameters;
		/// <summary>
		/// When null, ToXML writes no KEY_INFO section; Parse replaces it as a whole rather than
		/// merging into an existing one.
		/// </summary>
		private KeyInfo m_objKeyInfo;
		/// <summary>
		/// Raw document bytes that ToXML and Parse never touch; they are only stored and returned
		/// through SetDocument and GetDocument.
		/// </summary>
		private byte[] m_byteArrDocument;

		/// <summary>
		/// The four lists are created with the object and never replaced. They are untyped, but
		/// they are filled only through the typed Add methods, including during Parse, so the casts
		/// in the getters and in ToXML match the stored types.
		/// </summary>
		private ArrayList m_lstBlankFields = new ArrayList();
		private ArrayList m_lstCertificates = new ArrayList();
		private ArrayList m_lstResponseItems = new ArrayList();
		private ArrayList m_lstSignatures = new ArrayList();
		
		/// <summary>
		/// String values for the request type passed to the two-argument constructor and written to
		/// the root's type attribute.
		/// </summary>
		public static readonly String REQUEST_TYPE_DOCUMENT_DOWNLOAD = "download";
		public static readonly String REQUEST_TYPE_DOCUMENT_UPLOAD = "upload";
		public static readonly String REQUEST_TYPE_HASHING = "hashing";
		public static readonly String REQUEST_TYPE_SIGNING = "signing";
		public static readonly String REQUEST_TYPE_ASSEMBLY = "assembly";
		public static readonly String REQUEST_TYPE_VERIFICATION = "verify";
		public static readonly String REQUEST_TYPE_REVOCATION = "revocation";
		public static readonly String REQUEST_TYPE_KEY_GENERATION = "keygen";
		public static readonly String REQUEST_TYPE_SIGNATURE_CONVERSION = "convert";
		public static readonly String REQUEST_TYPE_DOCUMENT_UPDATE = "update";
		public static readonly String REQUEST_TYPE_SIGNATURE_APPEARANCE = "appearance";
		public static readonly String REQUEST_TYPE_CONTACTS = "contacts";
		public static readonly String REQUEST_TYPE_ROAMING = "roaming";
		public static readonly String REQUEST_TYPE_WRAPPING_XML = "wrappingXML";
		public static readonly String REQUEST_TYPE_ENCRYPTION = "encryption";
		public static readonly String REQUEST_TYPE_WORKFLOW = "workflow";
		public static readonly String REQUEST_TYPE_DOCUMENT_MODIFY = "modify";
		public static readonly String REQUEST_TYPE_OTP_AUTHENTICATION = "otp";
		public static readonly String REQUEST_TYPE_TIMESTAMP = "timestamp";

		/// <summary>
		/// Leaves every string field null until setters or Parse fill them, for example when a
		/// received message is going to be parsed into this object.
		/// </summary>
		public GoSignRequest()
		{
		}
		
	
		/// <summary>
		/// A null workflow id is allowed and makes ToXML omit the workflow attribute.
		/// </summary>
		public GoSignRequest(String a_strRequestType, String a_strWorkFlowId)
		{
			this.m_strRequestType = a_strRequestType;
			this.m_strWorkFlowId = a_strWorkFlowId;
		}


		public void SetRequestId(String a_strRequestId)
		{
			this.m_strRequestId = a_strRequestId;
		}

		/// <summary>
		/// Sets id and type together; the one-argument overload below changes only the type and
		/// keeps any id set earlier.
		/// </summary>
		public void AddDocumentInfo(String a_strDocumentId, String a_strDocumentType)
		{
			this.m_strDocumentId = a_strDocumentId;
			this.m_strDocumentType = a_strDocumentType;
		}

		public void AddDocumentInfo(String a_strDocumentType)
		{
			this.m_strDocumentType = a_strDocumentType;
		}

		/// <summary>
		/// Entries are written to XML in the order they are added; this order is separate from each
		/// field's own order attribute.
		/// </summary>
		public void AddBlankField(BlankField a_objBlankField)
		{
			m_lstBlankFields.Add(a_objBlankField);
		}

		public void SetSigningParameters(SigningParameters a_objSigningParameters)
		{
			this.m_objSigningParameters = a_objSigningParameters;
		}

		/// <summary>
		/// Each certificate is later written from its raw certificate data, so only the certificate
		/// itself, never a private key, reaches the XML.
		/// </summary>
		public void AddX509Certificate(X509Certificate a_cert)
		{
			m_lstCertificates.Add(a_cert);
		}

		public void SetKeyInfo(KeyInfo a_objKeyInfo)
		{
			this.m_objKeyInfo = a_objKeyInfo;
		}

		/// <summary>
		/// Each item becomes one RESPONSE_ITEM element inside RESPOND_WITH, in the order added.
		/// </summary>
		public void AddResponseItem(String a_strResponseItem)
		{
			m_lstResponseItems.Add(a_strResponseItem);
		}

		public void AddSignature(Signature a_objSignature)
		{
			m_lstSignatures.Add(a_objSignature);
		}

		public String GetDocumentId()
		{
			return m_strDocumentId;
		}

		public String GetDocumentType()
		{
			return m_strDocumentType;
		}

		public String GetRequestId()
		{
			return m_strRequestId;
		}

		public String GetWorkFlowId()
		{
			return m_strWorkFlowId;
		}

		public String GetRequestType()
		{
			return m_strRequestType;
		}

		/// <summary>
		/// Returns a new array copied from the list, or null rather than an empty array when
		/// nothing was added, so callers must check for null; the other list getters below follow
		/// the same rule.
		/// </summary>
		public BlankField[] GetBlankFields()
		{
			if(m_lstBlankFields.Count > 0)
			{
				BlankField[] arrBlankFields = new BlankField[m_lstBlankFields.Count];
				for(int i=0; i < m_lstBlankFields.Count; i++)
				{
					arrBlankFields[i] = (BlankField)m_lstBlankFields[i];
				}
				return arrBlankFields;
			}
			return null;
		}

		public SigningParameters GetSigningParameters()
		{
			return m_objSigningParameters;
		}

		/// <summary>
		/// Same copy-or-null rule as GetBlankFields: zero certificates gives null, not a
		/// zero-length array.
		/// </summary>
		public X509Certificate[] GetCertificates()
		{
			X509Certificate[] arrX509Certs=null;
			if(m_lstCertificates.Count > 0)
			{
				arrX509Certs = new X509Certificate[m_lstCertificates.Count];
				for(int i = 0; i < m_lstCertificates.Count; i++)
				{
					arrX509Certs[i] = (X509Certificate)m_lstCertificates[i];
				}
			}
			return arrX509Certs;
		}

		public String[] GetResponseItems()
		{
			String[] arrStrResponseItems = null;
			if(m_lstResponseItems.Count > 0)
			{
				arrStrResponseItems = new String[m_lstResponseItems.Count];
				for(int i = 0; i < m_lstResponseItems.Count; i++)
				{
					arrStrResponseItems[i] = (String)m_lstResponseItems[i];
				}
			}
			return arrStrResponseItems;
		}

		public KeyInfo GetKeyInfo()
		{
			return m_objKeyInfo;
		}

		public Signature[] GetSignatures()
		{
			Signature[] arrSignature = null;
			if(m_lstSignatures.Count > 0)
			{
				arrSignature = new Signature[m_lstSignatures.Count];
				for(int i = 0; i < m_lstSignatures.Count; i++)
				{
					arrSignature[i] = (Signature)m_lstSignatures[i];
				}
			}
			return arrSignature;
		}

		/// <summary>
		/// Constructs the XML message.
		/// </summary>
		/// <returns>XML message</returns>
		public override XmlDocument ToXML()
		{
			try 
			{
				// The root element is appended before the sections so that every section created
				// afterwards hangs off the document's single root.
				XmlDocument xmlDoc = Util.Util.GetDocument();
				XmlElement elemRoot = xmlDoc.CreateElement(Constants.Constants.GOSIGN_REQUEST);
				elemRoot.SetAttribute(Constants.Constants.ID, m_strRequestId);
				elemRoot.SetAttribute(Constants.Constants.TYPE_ATTR, m_strRequestType);
				// Only null is tested here, so an empty workflow id is still written as an empty
				// attribute.
				if(m_strWorkFlowId!=null)
				{
					elemRoot.SetAttribute(Constants.Constants.WORK_FLOW_ATTR, m_strWorkFlowId);
				}
				xmlDoc.AppendChild(elemRoot);

				// The section appears when either value is non-empty, and inside it only the
				// non-empty values get elements; for example, id "u1" with an empty name yields
				// USER_INFO holding just LOGGED_IN_USER_ID.
				if((m_strLoggedInUserId != null && !m_strLoggedInUserId.Equals(""))  || 
					(m_strLoggedInUserName != null && !m_strLoggedInUserName.Equals("")))
				{
					XmlElement elemUserInfo = Util.Util.CreateElement(xmlDoc, Constants.Constants.USER_INFO, null, null, null);
					
					if(m_strLoggedInUserId != null && !m_strLoggedInUserId.Equals(""))
					{
						elemUserInfo.AppendChild(Util.Util.CreateElement(xmlDoc, Constants.Constants.LOGGED_IN_USER_ID, null, null, m_strLoggedInUserId));
					}
					if(m_strLoggedInUserName != null && !m_strLoggedInUserName.Equals(""))
					{
						elemUserInfo.AppendChild(Util.Util.CreateElement(xmlDoc, Constants.Constants.LOGGED_IN_USER_NAME, null, null, m_strLoggedInUserName));
					}
					elemRoot.AppendChild(elemUserInfo);
				}

				// Same rule as the user section: the wrapper appears if either value is non-empty,
				// and each child only for its own non-empty value.
				if((m_strDocumentId != null && !m_strDocumentId.Equals(""))  || 
					(m_strDocumentType != null && !m_strDocumentType.Equals("")))
				{
					XmlElement elemDocInfo = Util.Util.CreateElement(xmlDoc, Constants.Constants.DOCUMENT_INFO, null, null, null);
					
					if(m_strDocumentId != null && !m_strDocumentId.Equals(""))
					{
						elemDocInfo.AppendChild(Util.Util.CreateElement(xmlDoc, Constants.Constants.DOCUMENT_ID, null, null, m_strDocumentId));
					}
					if(m_strDocumentType != null && !m_strDocumentType.Equals(""))
					{
						elemDocInfo.AppendChild(Util.Util.CreateElement(xmlDoc, Constants.Constants.DOCUMENT_TYPE, null, null, m_strDocumentType));
					}
					elemRoot.AppendChild(elemDocInfo);
				}

				// The null test never fails, since the list is created with the object; only the
				// count decides whether BLANK_FIELDS is written.
				if(m_lstBlankFields != null && m_lstBlankFields.Count > 0)
				{
					XmlElement elemBlankFields = Util.Util.CreateElement(xmlDoc, 
						Constants.Constants.BLANK_FIELDS, null, null, null);
					
					for(int i=0; i < m_lstBlankFields.Count; i++)
					{
						BlankField objField = (BlankField) m_lstBlankFields[i];
						XmlElement elemField = Util.Util.CreateElement(xmlDoc, 
							Constants.Constants.FIELD, null, null);
						
						// Convert.ToString of a bool yields "True" or "False"; Parse reads it back
						// with Convert.ToBoolean, which accepts either case.
						elemField.SetAttribute(Constants.Constants.CREATE_ATTR, Convert.ToString(objField.IsCreated()));
						elemField.SetAttribute(Constants.Constants.ORDER_ATTR, Convert.ToString(objField.GetOrder()));
						
						if(objField.GetName() != null && !objField.GetName().Equals(""))
						{
							elemField.AppendChild(Util.Util.CreateElement(xmlDoc, 
								Constants.Constants.NAME, null, null, objField.GetName()));
	
						}
						// A page number of 0 counts as unset and is left out; on parsing, the
						// field then keeps whatever page BlankField holds by default.
						if(objField.GetPageNo() != 0)
						{
							elemField.AppendChild(Util.Util.CreateElement(xmlDoc,
								Constants.Constants.PAGE, null, null, Convert.ToString(objField.GetPageNo())));
						}
						
						if(objField.GetSignedBy() != null && objField.GetSignedBy().Count > 0)
						{
							XmlElement elemToBeSignedBy = Util.Util.CreateElement(xmlDoc, 
								Constants.Constants.TO_BE_SIGNED_BY, null, null, null);
							
							for(int j=0; j < objField.GetSignedBy().Count; j++)
							{
								// Each signer entry is either a Group, written as a GROUP with
								// only its name, or else cast to Contact, so any other object type
								// in the list makes the cast below throw InvalidCastException.
								if(objField.GetSignedBy()[j] is Group)
								{
									Group objGroup = (Group)objField.GetSignedBy()[j];
									XmlElement elemGroup = Util.Util.CreateElement(xmlDoc, 
										Constants.Constants.GROUP, null, null, null);

									elemGroup.AppendChild(Util.Util.CreateElement(xmlDoc, 
										Constants.Constants.NAME, null, null, objGroup.GetName())); 

									elemToBeSignedBy.AppendChild(elemGroup);	
								}
								else
								{
									XmlElement elemContact = Util.Util.CreateElement(xmlDoc, 
										Constants.Constants.CONTACT, null, null, null);

									Contact objContact = (Contact)objField.GetSignedBy()[j];
									// The created flag is written through string concatenation;
									// Parse accepts any letter case of "true" for it and treats
									// everything else as not created.
									elemContact.SetAttribute(Constants.Constants.CREATE_ATTR,
										"" + objContact.GetCreated());


									elemContact.AppendChild(Util.Util.CreateElement(xmlDoc, 
										Constants.Constants.NAME, null, null, objContact.GetName())); 


									elemContact.AppendChild(Util.Util.CreateElement(xmlDoc, 
										Constants.Constants.EMAIL_ADDRESS, null, null, objContact.GetEmailAddress())); 

									elemToBeSignedBy.AppendChild(elemContact);
								}
							}
							elemField.AppendChild(elemToBeSignedBy);
						}

						// The position element is always written, even when every coordinate is
						// zero, unlike the optional name, page and signer children.
						XmlElement elemPosition = Util.Util.CreateElement(xmlDoc, 
							Constants.Constants.POSITION, null, null);
						
						// The en-US number format forces a decimal point whatever the thread's
						// culture, so a width of 12.5 is written as "12.5" and never "12,5"; Parse
						// reads with the same format, so the two stay consistent.
						elemPosition.SetAttribute(Constants.Constants.Y, Convert.ToString(objField.GetY(),
							System.Globalization.CultureInfo.GetCultureInfo("en-US").NumberFormat));
						elemPosition.SetAttribute(Constants.Constants.X, Convert.ToString(objField.GetX(),
							System.Globalization.CultureInfo.GetCultureInfo("en-US").NumberFormat));
						elemPosition.SetAttribute(Constants.Constants.WIDTH, Convert.ToString(objField.GetWidth(),
							System.Globalization.CultureInfo.GetCultureInfo("en-US").NumberFormat));
						elemPosition.SetAttribute(Constants.Constants.HEIGHT, Convert.ToString(objField.GetHeight(),
							System.Globalization.CultureInfo.GetCultureInfo("en-US").NumberFormat));
						elemField.AppendChild(elemPosition);

						elemBlankFields.AppendChild(elemField);
					}
					elemRoot.AppendChild(elemBlankFields);
				}

				// Inside this section, empty strings and zero page or area numbers are left out,
				// so each child appears only when it holds a real value; Parse uses the same
				// empty-means-absent rule.
				if(m_objSigningParameters != null)
				{
					XmlElement elemSigningParam = Util.Util.CreateElement(xmlDoc, 
						Constants.Constants.SIGNING_PARAMETERS, null, null, null);
					
					if(m_objSigningParameters.GetFieldName() != null 
						&& !m_objSigningParameters.GetFieldName().Equals(""))
					{
						elemSigningParam.AppendChild(Util.Util.CreateElement(xmlDoc, Constants.Constants.NAME, 
							null, null, m_objSigningParameters.GetFieldName()));

					}
					if(m_objSigningParameters.GetPageNo() != 0)
					{
						elemSigningParam.AppendChild(Util.Util.CreateElement(xmlDoc, Constants.Constants.PAGE, 
							null, null, Convert.ToString(this.m_objSigningParameters.GetPageNo())));
					}
					if(m_objSigningParameters.GetSigningArea() != 0)
					{
						elemSigningParam.AppendChild(Util.Util.CreateElement(xmlDoc, Constants.Constants.AREA, 
							null, null, Convert.ToString(this.m_objSigningParameters.GetSigningArea())));
					}
					if(m_objSigningParameters.GetCertificateAlias() != null 
						&& !m_objSigningParameters.GetCertificateAlias().Equals(""))
					{
						elemSigningParam.AppendChild(Util.Util.CreateElement(xmlDoc, 
							Constants.Constants.CERTIFICATE_ALIAS, 
							null, null, m_objSigningParameters.GetCertificateAlias()));
					}
					if(m_objSigningParameters.GetReason() != null 
						&& !m_objSigningParameters.GetReason().Equals(""))
					{
						elemSigningParam.AppendChild(Util.Util.CreateElement(xmlDoc, 
							Constants.Constants.REASON, null, null,
							m_objSigningParameters.GetReason()));
					}
					if(m_objSigningParameters.GetLocation() != null 
						&& !m_objSigningParameters.GetLocation().Equals(""))
					{
						elemSigningParam.AppendChild(Util.Util.CreateElement(xmlDoc, 
							Constants.Constants.LOCATION, null, null,
							m_objSigningParameters.GetLocation()));
					}
					if(m_objSigningParameters.GetContactInfo() != null 
						&& !m_objSigningParameters.GetContactInfo().Equals(""))
					{
						elemSigningParam.AppendChild(Util.Util.CreateElement(xmlDoc,
							Constants.Constants.CONTACT_INFO, null, null,
							m_objSigningParameters.GetContactInfo()));
					}
					if(m_objSigningParameters.GetPassword() != null 
						&& !m_objSigningParameters.GetPassword().Equals(""))
					{
						elemSigningParam.AppendChild(Util.Util.CreateElement(xmlDoc,
							Constants.Constants.PASSWORD, null, null,
							m_objSigningParameters.GetPassword()));
					}                    
					elemRoot.AppendChild(elemSigningParam);
				}

				// The certificates go into an X509Data element, one X509CERTIFICATE child each,
				// holding the DER bytes from GetRawCertData passed through Util.Encode; Parse
				// reverses this with Util.Decode and Util.GetCertificate.
				if(m_lstCertificates != null && m_lstCertificates.Count > 0)
				{
					XmlElement elemKeyInfo = Util.Util.CreateElement(xmlDoc, 
						Constants.Constants.X509Data, null, null, null);
					for(int i = 0; i < m_lstCertificates.Count; i++)
					{
						X509Certificate objCert = (X509Certificate) m_lstCertificates[i];
						
						elemKeyInfo.AppendChild(Util.Util.CreateElement(xmlDoc,
							Constants.Constants.X509CERTIFICATE, null, null,                             
							Util.Util.Encode(objCert.GetRawCertData())));

					}
					elemRoot.AppendChild(elemKeyInfo);
				}

				// Every signature gets its type and id attributes; its hash block and signature
				// value are each optional.
				if(m_lstSignatures != null && m_lstSignatures.Count > 0)
				{
					XmlElement elemSigns = Util.Util.CreateElement(xmlDoc, 
						Constants.Constants.SIGNATURES, null, null, null);
					for(int i = 0; i < m_lstSignatures.Count; i++)
					{
						Signature objSignature = (Signature) m_lstSignatures[i];
						
						XmlElement elemSignature = Util.Util.CreateElement(xmlDoc, 
							Constants.Constants.SIGNATURE, null, null);
						// Here GetType is Signature's own string-returning member, since
						// SetAttribute needs a string value, and not the runtime type.
						elemSignature.SetAttribute(Constants.Constants.TYPE_ATTR, objSignature.GetType());
						elemSignature.SetAttribute(Constants.Constants.ID, objSignature.GetId());
						
						// HASH_INFO is written only when a hash value exists; inside it the
						// algorithm is optional, but the value element is always present.
						if(objSignature.GetHashValue() != null)
						{
							XmlElement elemHash = Util.Util.CreateElement(xmlDoc, 
								Constants.Constants.HASH_INFO, null, null, null);
							
							if(objSignature.GetHashingAlgorithm() != null)
							{
								elemHash.AppendChild(Util.Util.CreateElement(xmlDoc,
									Constants.Constants.ALGORITHM, null, null, 
									objSignature.GetHashingAlgorithm()));
							}

							elemHash.AppendChild(Util.Util.CreateElement(xmlDoc,
								Constants.Constants.VALUE, null, null, Util.Util.Encode(
								objSignature.GetHashValue())));
							
							elemSignature.AppendChild(elemHash);

						}
										
						// The signature value is encoded separately from the hash, so a signature
						// can carry a hash, a value, both, or neither.
						if(objSignature.GetSignatureValue() != null)
						{
							elemSignature.AppendChild(
								Util.Util.CreateElement(xmlDoc, 
								Constants.Constants.SIGNATURE_VALUE, null, null,
								Util.Util.Encode(objSignature.GetSignatureValue())));
						}                        
                        
						elemSigns.AppendChild(elemSignature);
					}
					elemRoot.AppendChild(elemSigns);
				}

				// Each of the four key parts is optional. The key bag, public key and PKCS10 data
				// are byte arrays encoded with Util.Encode, while the key name is written as plain
				// text only when non-empty.
				if(m_objKeyInfo != null)
				{
					XmlElement elemKeyInfo = Util.Util.CreateElement(xmlDoc, 
						Constants.Constants.KEY_INFO, null, null, null);
					
					if(m_objKeyInfo.GetKeyBag() != null)
					{
						elemKeyInfo.AppendChild(
						Util.Util.CreateElement(xmlDoc,
								Constants.Constants.KEY_BAG, null, null, 
								Util.Util.Encode(m_objKeyInfo.GetKeyBag()))); 
					}

					if(m_objKeyInfo.GetKeyName() != null && !m_objKeyInfo.GetKeyName().Equals(""))
					{
						elemKeyInfo.AppendChild(
							Util.Util.CreateElement(xmlDoc,
								Constants.Constants.KEY_NAME, null, null, 
								m_objKeyInfo.GetKeyName())); 
					}

					if(m_objKeyInfo.GetPublicKey() != null)
					{
						elemKeyInfo.AppendChild(
							Util.Util.CreateElement(xmlDoc,
								Constants.Constants.PUBLIC_KEY, null, null, 
								Util.Util.Encode(m_objKeyInfo.GetPublicKey()))); 
					}

					if(m_objKeyInfo.GetPKCS10() != null)
					{
						elemKeyInfo.AppendChild(
							Util.Util.CreateElement(xmlDoc,
								Constants.Constants.PKCS10, null, null, 
								Util.Util.Encode(m_objKeyInfo.GetPKCS10()))); 
					}
					elemRoot.AppendChild(elemKeyInfo);
				}

				// The items go under RESPOND_WITH in list order; empty strings are still written,
				// since only the list count is tested.
				if(m_lstResponseItems != null && m_lstResponseItems.Count > 0)
				{
					XmlElement elemRespItems = Util.Util.CreateElement(xmlDoc, 
						Constants.Constants.RESPOND_WITH, null, null, null);
				
					for(int i=0; i < m_lstResponseItems.Count; i++)
					{
						String strRespItem = (String) m_lstResponseItems[i];

						elemRespItems.AppendChild(Util.Util.CreateElement(xmlDoc,
							Constants.Constants.RESPONSE_ITEM, null, null, strRespItem));

					}
					elemRoot.AppendChild(elemRespItems);
				}

				return xmlDoc;
			}
			catch ( Exception e )
			{
				throw(e);
			}
		}

		/// <summary>
		/// Decodes the XML message.
		/// </summary>
		/// <param name="a_byteArrContent">XML message to be decoded.</param>
		public override void Parse(byte[] a_byteArrContent)
		{
			try
			{
				// Every section below is located with GetElementsByTagName, which searches the
				// whole document, so each section is found by its element name wherever it appears
				// and the first match is used.
				XmlDocument objMessageDoc = Util.Util.GetDocument(a_byteArrContent);
				XmlElement elemDoc = objMessageDoc.DocumentElement;
				
				// XmlElement.GetAttribute returns an empty string, never null, for an absent
				// attribute, so the check below always passes and a missing workflow attribute
				// leaves the workflow id empty rather than null.
				m_strRequestId = elemDoc.GetAttribute(Constants.Constants.ID);
				m_strRequestType = elemDoc.GetAttribute(Constants.Constants.TYPE_ATTR);
				if(elemDoc.GetAttribute(Constants.Constants.WORK_FLOW_ATTR) != null)
				{
					m_strWorkFlowId =
						elemDoc.GetAttribute(Constants.Constants.WORK_FLOW_ATTR);
				}
				
				if(objMessageDoc.GetElementsByTagName(Constants.Constants.USER_INFO).Count > 0)
				{
					XmlElement elemUserInfo = (XmlElement) 
						objMessageDoc.GetElementsByTagName(Constants.Constants.USER_INFO).Item(0);

					// Both user values are taken as GetTextValue returns them, with no
					// empty-string filtering on this side.
					m_strLoggedInUserId = 
						Util.Util.GetTextValue(elemUserInfo, Constants.Constants.LOGGED_IN_USER_ID);
					
					m_strLoggedInUserName = 
						Util.Util.GetTextValue(elemUserInfo, Constants.Constants.LOGGED_IN_USER_NAME);

				}
				
				if(objMessageDoc.GetElementsByTagName(Constants.Constants.DOCUMENT_INFO).Count > 0)
				{
					XmlElement elemDocumentInfo = (XmlElement) 
						objMessageDoc.GetElementsByTagName(Constants.Constants.DOCUMENT_INFO).Item(0);

					m_strDocumentId = 
						Util.Util.GetTextValue(elemDocumentInfo, Constants.Constants.DOCUMENT_ID);
					
					m_strDocumentType = 
						Util.Util.GetTextValue(elemDocumentInfo, Constants.Constants.DOCUMENT_TYPE);
				}

				if(objMessageDoc.GetElementsByTagName(Constants.Constants.BLANK_FIELDS).Count > 0)
				{
					XmlElement elemBlankFields = 
						(XmlElement) objMessageDoc.GetElementsByTagName(Constants.Constants.BLANK_FIELDS).Item(0);
					
					// Each FIELD element found inside BLANK_FIELDS becomes one new BlankField.
					XmlNodeList listField = elemBlankFields.GetElementsByTagName(Constants.Constants.FIELD);
					BlankField blankField = null;
					for(int i=0; i < listField.Count; i++)
					{
						blankField = new BlankField();
						XmlElement elemField = (XmlElement) listField.Item(i);

						// Convert.ToBoolean and int.Parse throw FormatException on an empty
						// string, so a field that lacks its create or order attribute makes Parse
						// fail, and the exception is rethrown to the caller.
						blankField.SetCreated(Convert.ToBoolean(elemField.GetAttribute(
							Constants.Constants.CREATE_ATTR)));

						blankField.SetOrder(int.Parse(elemField.GetAttribute(
							Constants.Constants.ORDER_ATTR)));

						blankField.SetName(Util.Util.GetTextValue(elemField,
							Constants.Constants.NAME));

						String strFieldPageNo = Util.Util.GetTextValue(elemField,
							Constants.Constants.PAGE);
						// The page is set only for non-empty text, keeping the same rule as ToXML,
						// which omits page 0.
						if(strFieldPageNo != null && !strFieldPageNo.Equals(""))
						{
							blankField.SetPageNo(int.Parse(strFieldPageNo));
						}

						// Position is optional here even though ToXML always writes it; when it is
						// present, each of the four attributes must parse as a float or
						// float.Parse throws.
						if(elemField.GetElementsByTagName(Constants.Constants.POSITION).Count > 0)
						{
							XmlElement elemPosition = (XmlElement) elemField.GetElementsByTagName(
							Constants.Constants.POSITION).Item(0);
						
							blankField.SetX(float.Parse(elemPosition.GetAttribute(
								Constants.Constants.X), System.Globalization.CultureInfo.GetCultureInfo(
								"en-US").NumberFormat));
						
							blankField.SetY(float.Parse(elemPosition.GetAttribute(
								Constants.Constants.Y), System.Globalization.CultureInfo.GetCultureInfo(
								"en-US").NumberFormat));
						
							blankField.SetWidth(float.Parse(elemPosition.GetAttribute(
								Constants.Constants.WIDTH), System.Globalization.CultureInfo.GetCultureInfo(
								"en-US").NumberFormat));
						
							blankField.SetHeight(float.Parse(elemPosition.GetAttribute(
								Constants.Constants.HEIGHT), System.Globalization.CultureInfo.GetCultureInfo(
								"en-US").NumberFormat));

						}
	
						if(elemField.GetElementsByTagName(Constants.Constants.TO_BE_SIGNED_BY).Count > 0)
						{
							XmlElement elemToBeSignedBy = (XmlElement) elemField.GetElementsByTagName(
							Constants.Constants.TO_BE_SIGNED_BY).Item(0);

							XmlNodeList listToBeSignedBy = elemToBeSignedBy.GetElementsByTagName(
							Constants.Constants.CONTACT);
							Contact auth = null;
						
							ArrayList lstToBeSignedBy = new ArrayList();
						
							// If any CONTACT elements exist they become the signer list and GROUP
							// elements are not read; otherwise only the first GROUP is taken. A
							// field whose signers mix groups and contacts therefore reads back as
							// contacts only.
							if(listToBeSignedBy != null && listToBeSignedBy.Count > 0)
							{
								for(int j=0; j < listToBeSignedBy.Count; j++)
								{
									XmlElement elemAuthorizedUser = (XmlElement) listToBeSignedBy.Item(j);
									auth = new Contact();
									String strCreated = elemAuthorizedUser.GetAttribute(
										Constants.Constants.CREATE_ATTR);

									// Created is set only when the attribute text is "true" in any
									// letter case; otherwise the Contact keeps its default.
									if(strCreated != null && strCreated.ToLower().Equals("true"))
									{
										auth.SetCreated(true);
									}
									auth.SetName(Util.Util.GetTextValue(elemAuthorizedUser, 
										Constants.Constants.NAME));
									auth.SetEmailAddress(Util.Util.GetTextValue(elemAuthorizedUser, 
										Constants.Constants.EMAIL_ADDRESS));

									lstToBeSignedBy.Add(auth);
								}
								blankField.SetSignedBy(lstToBeSignedBy); 
							}
							else
							{   
								XmlElement elemGroup= (XmlElement) elemToBeSignedBy.GetElementsByTagName(
									Constants.Constants.GROUP).Item(0);
								Group grp = new Group(); 

								grp.SetName(Util.Util.GetTextValue(elemGroup, 
									Constants.Constants.NAME));

								lstToBeSignedBy.Add(grp);
								blankField.SetSignedBy(lstToBeSignedBy);							
							}

						}
						// Parse adds to the existing list instead of clearing it, so parsing into
						// an object that already holds fields keeps the old entries ahead of the
						// new ones; certificates, signatures and response items behave the same
						// way.
						AddBlankField(blankField);
					}

				}

				if(objMessageDoc.GetElementsByTagName(
					Constants.Constants.SIGNING_PARAMETERS).Count > 0)
				{
					XmlElement elemSigningParams = (XmlElement) objMessageDoc.GetElementsByTagName(
						Constants.Constants.SIGNING_PARAMETERS).Item(0);
					
					// Only non-empty values are copied into the new object. Page and area go
					// through int.Parse, so non-numeric text in either one throws FormatException.
					SigningParameters objSigningParams = new SigningParameters();

					String strName = Util.Util.GetTextValue(elemSigningParams,
						Constants.Constants.NAME);
					
					if(strName != null && !strName.Equals(""))
					{
						objSigningParams.SetFieldName(strName);
					}
					
					String strPageNo = Util.Util.GetTextValue(elemSigningParams,
						Constants.Constants.PAGE);
					
					if(strPageNo != null && !strPageNo.Equals(""))
					{
						objSigningParams.SetPageNo(int.Parse(strPageNo));
					}

					String strSigningArea = Util.Util.GetTextValue(elemSigningParams,
						Constants.Constants.AREA);
					
					if(strSigningArea != null && !strSigningArea.Equals(""))
					{	
						objSigningParams.SetSigningArea(int.Parse(strSigningArea));
					}
					
					
					String strCertAlias = Util.Util.GetTextValue(elemSigningParams,
						Constants.Constants.CERTIFICATE_ALIAS);
					if(strCertAlias != null && !strCertAlias.Equals(""))
					{
						objSigningParams.SetCertificateAlias(strCertAlias);
					}

					String strReason = Util.Util.GetTextValue(elemSigningParams,
						Constants.Constants.REASON);
					if(strReason != null && !strReason.Equals(""))
					{
						objSigningParams.SetReason(strReason);
					}
					
					String strLocation = Util.Util.GetTextValue(elemSigningParams,
						Constants.Constants.LOCATION);
					if(strLocation != null && !strLocation.Equals(""))
					{
						objSigningParams.SetLocation(strLocation);
					}

					String strContactInfo = Util.Util.GetTextValue(elemSigningParams,
						Constants.Constants.CONTACT_INFO);
					if(strContactInfo != null && !strContactInfo.Equals(""))
					{
						objSigningParams.SetContactInfo(strContactInfo);
					}

					String strPassword = Util.Util.GetTextValue(elemSigningParams,
						Constants.Constants.PASSWORD);
					if(strPassword != null && !strPassword.Equals(""))
					{
						objSigningParams.SetPassword(strPassword);
					}
					
					SetSigningParameters(objSigningParams);
				}
	
				if(objMessageDoc.GetElementsByTagName(
					Constants.Constants.X509Data).Count > 0)
				{ 
					XmlElement keyInfoElem = 
						(XmlElement) objMessageDoc.GetElementsByTagName(
						Constants.Constants.X509Data).Item(0);
               
                    // Each X509CERTIFICATE text is decoded to bytes and turned into a certificate
                    // object before being added to the list.
                    XmlNodeList listX509Certificate = keyInfoElem.GetElementsByTagName(
						Constants.Constants.X509CERTIFICATE);
					for(int i=0; i < listX509Certificate.Count; i++)
					{
						XmlElement elemCert =(XmlElement) listX509Certificate.Item(i);

						//Create X509Certificate from Base64 String
						AddX509Certificate(Util.Util.GetCertificate(Util.Util.Decode(elemCert.InnerText)));
					}
				}

				if(objMessageDoc.GetElementsByTagName(
					Constants.Constants.SIGNATURES).Count > 0)
				{
					XmlElement elemSigns = (XmlElement) objMessageDoc.GetElementsByTagName(
						Constants.Constants.SIGNATURES).Item(0);

					XmlNodeList listSignatures = elemSigns.GetElementsByTagName(
						Constants.Constants.SIGNATURE);
					Signature signature = null;
					// A new Signature is built for each SIGNATURE element found under SIGNATURES,
					// taking its type and id from the attributes.
					for(int i=0; i < listSignatures.Count; i++)
                    {
                        XmlElement elemSignature = (XmlElement) listSignatures.Item(i);
                        signature = new Signature();
                        signature.SetType(elemSignature.GetAttribute(
                            Constants.Constants.TYPE_ATTR));
                        signature.SetId(elemSignature.GetAttribute(
                            Constants.Constants.ID));
                        
                        String strSignatureValue = Util.Util.GetTextValue(
							elemSignature, Constants.Constants.SIGNATURE_VALUE);
                        
                        // The signature value is decoded only for non-empty text, so an absent
                        // value leaves the Signature's default in place.
                        if(strSignatureValue != null && !strSignatureValue.Equals(""))
                        {
                            signature.SetSignatureValue(Util.Util.Decode(strSignatureValue));
                        }


						// When HASH_INFO exists, its algorithm and decoded value are passed
						// together to AddHashInfo.
						if(elemSignature.GetElementsByTagName(Constants.Constants.HASH_INFO).Count > 0)
						{
							XmlElement elemHashInfo = (XmlElement) elemSignature.GetElementsByTagName(
								Constants.Constants.HASH_INFO).Item(0);
							
							signature.AddHashInfo(Util.Util.GetTextValue(elemHashInfo,
								Constants.Constants.ALGORITHM),
								Util.Util.Decode(Util.Util.GetTextValue(elemHashInfo,
								Constants.Constants.VALUE)));
						}	
						
                        AddSignature(signature);
                    }
                }

				if(objMessageDoc.GetElementsByTagName(
					Constants.Constants.KEY_INFO).Count > 0)
				{
					XmlElement elemKeyInfo = (XmlElement) objMessageDoc.GetElementsByTagName(
						Constants.Constants.KEY_INFO).Item(0);
					
					KeyInfo objKeyInfo = new KeyInfo();						
					
					objKeyInfo.SetKeyName(Util.Util.GetTextValue(elemKeyInfo, 
						Constants.Constants.KEY_NAME));
					
					// The PKCS10 text goes to Util.Decode whatever GetTextValue returns, while the
					// key bag and public key below are set only when their text is non-null and
					// otherwise keep KeyInfo's defaults.
					objKeyInfo.SetPKCS10(Util.Util.Decode(Util.Util.GetTextValue(elemKeyInfo, 
						Constants.Constants.PKCS10)));

					if(Util.Util.GetTextValue(elemKeyInfo,
						Constants.Constants.KEY_BAG) != null)
					{
						objKeyInfo.SetKeyBag(Util.Util.Decode(Util.Util.GetTextValue(elemKeyInfo, 
						Constants.Constants.KEY_BAG)));
					}

					if(Util.Util.GetTextValue(elemKeyInfo,
						Constants.Constants.PUBLIC_KEY) != null)
					{
                        objKeyInfo.SetPublicKey(Util.Util.Decode(Util.Util.GetTextValue(elemKeyInfo,
							Constants.Constants.PUBLIC_KEY)));
					}
					// Replaces any earlier KeyInfo outright, unlike the lists, which keep
					// accumulating.
					m_objKeyInfo = objKeyInfo;

				}

				if(objMessageDoc.GetElementsByTagName(
					Constants.Constants.RESPOND_WITH).Count > 0)
				{
					XmlElement elemRespItems = (XmlElement) objMessageDoc.GetElementsByTagName(
						Constants.Constants.RESPOND_WITH).Item(0);
					
					XmlNodeList listRespItem = elemRespItems.GetElementsByTagName(
						Constants.Constants.RESPONSE_ITEM);
					for(int i=0; i < listRespItem.Count; i++)
					{
						// Each RESPONSE_ITEM contributes its InnerText, so an empty element adds
						// an empty string to the list.
						AddResponseItem(((XmlElement)listRespItem.Item(i)).InnerText);
					}
				}
			}
			catch ( Exception e )
			{
				throw(e);
			}
		}


		/// <summary>
		/// The bytes are kept by reference and returned unchanged by GetDocument; nothing in ToXML
		/// or Parse reads or writes them.
		/// </summary>
		public void SetDocument(byte[] a_byteArrDocument)
		{
			this.m_byteArrDocument = a_byteArrDocument;
		}

		public byte[] GetDocument()
		{
			return this.m_byteArrDocument;
		}

		/// <summary>
		/// An empty or null id leaves USER_INFO without this element; the section disappears only
		/// when the name is empty or null as well.
		/// </summary>
		public void SetLoggedInUserId(String a_strLoggedInUserId)
		{
			m_strLoggedInUserId = a_strLoggedInUserId;
		}

		public void SetLoggedInUserName(String a_strLoggedInUserName)
		{
			m_strLoggedInUserName = a_strLoggedInUserName;
		}

		public String GetLoggedInUserId()
		{
			return m_strLoggedInUserId;
		}

		public String GetLoggedInUserName()
		{
			return m_strLoggedInUserName;
		}
    }
}
