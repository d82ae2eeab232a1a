using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
	/// <summary>
	/// <h3><b>Overview</b></h3>
	/// <p>It prepares the PDF document to get it signed. For PDF signing, no signature data are passed in the request.
	/// In the this API all the attributes may be passed as attribute list.
	/// The response of PDF signing will complete PDF document (signed PDF document)
	/// <para>
	/// The EmptySignatureFieldRequest class creates XML field for signing operation. This class gets the path of the file from the
	/// user and then converts that file into byte array. The resulting byte stream and other parameter like 
	/// <tt><b>m_strOrigniatorID</b></tt> and <tt><b>m_strProfileID</b></tt> is used by another class.
	/// EmptySignatureFieldRequest extends abstract class Request which is super class for other signing request classes like HashSignRequest and DataSignRequest
	/// </para>
	/// <p>
	/// There are 8 parameters available which can be overridden as the application
	/// desires if SAM profile id is available then there is no need to pass
	/// the following parameters. If the SAM profile is not available then we must pass SigningProfileID parameter
	/// also with alias and the certificates password. <br>
	/// </p>
	/// </summary>
	/// <remarks>
	/// <list type="WORLD">
	/// <listheader>
	/// <term>Method</term>
	/// <description>Description</description>
	/// </listheader>
	/// <item>
	/// <term>
	/// COMPANY_LOGO
	/// </term>
	/// <description>	compnay's logo that may optionally be displayed in the 
	///		 signature field in the PDF at sign time. </description>
	/// </item>
	/// <item>
	/// <term>
	/// CONTACT_INFO
	/// </term>
	/// <description>		the contact person info that may optionally be displayed in the 
	///		 signature field in the PDF at sign time.</description>
	/// </item>
	/// <item>
	/// <term>
	/// HAND_SIGNATURE
	/// </term>
	/// <description>	the hand-written signature that may optionally be displayed in the 
	/// signature field in the PDF at sign time.</description>
	/// </item>
	/// <item>
	/// <term>
	/// SIGNING_AREA
	/// </term>
	/// <description>		the general area in the document where document is to be
	/// signed, such as top_left, top_right, buttom_center etc. Also, according to the document configration present in ADSS, a different
	/// set of valid values can be passed on.</description>
	/// </item>
	/// <item>
	/// <term>
	/// SIGNING_FIELD
	/// </term>
	/// <description>	the field name where the document is to be signed.</description>
	/// </item>
	/// <item>
	/// <term>
	/// SIGNING_LOCATION
	/// </term>
	/// <description>	the signing location that may optionally be displayed in the 
	///		 signature field in the PDF at sign time</description>
	/// </item>
	/// <item>
	/// <term>
	/// SIGNING_PAGE
	/// </term>
	/// <description>		the page number of the signing field.</description>
	/// </item>
	/// <item>
	/// <term>
	/// SIGNING_REASON
	/// </term>
	/// <description>	the reason for signing that may optionally be displayed in the 
	///		 signature field in the PDF at sign time</description>
	/// </item>
	/// </list>
	/// </remarks>
	/// <seealso cref="DataSignRequest"/>
	/// <seealso cref="HashSignRequest"/>
	/// <seealso cref="Request"/>
	public class EmptySignatureFieldRequest : Request
	{
		/// <summary>
		/// Parameter to override COMPANY_LOGO attribute from SAM profile. Company's logo may optionally be displayed in the 
		///		signature field in the PDF at sign time.
		/// </summary>
		public static String COMPANY_LOGO = HTTPMessageConstants.COMPANY_LOGO;

		/// <summary>
		/// Parameter to override CONTACT_INFO attribute from SAM profile. The contact person info may optionally be displayed in the 
		///		signature field in the PDF at sign time.
		/// </summary>
		public static String CONTACT_INFO = HTTPMessageConstants.CONTACT_INFO;

		/// <summary>
		/// Parameter to override HAND_SIGNATURE attribute from SAM profile. The hand-written signature may optionally be displayed in the 
		///		signature field in the PDF at sign time.
		/// </summary>
		public static String HAND_SIGNATURE = HTTPMessageConstants.HAND_SIGNATURE;

		/// <summary>
		/// Parameter to override SIGNING_AREA attribute from SAM profile. SIGNING_AREA tag contains general area in the document where document is to be
		/// signed, such as top_left, top_right, buttom_center etc. Also, according to the document configration present in ADSS, a different
		/// set of valid values can be passed on.
		/// </summary>
		public static String SIGNING_AREA = HTTPMessageConstants.SIGNING_AREA;

		/// <summary>
		/// Parameter to override SIGNING_FIELD attribute from SAM profile. SIGNING_FIELD tag contains the field name where the document is to be signed.
		/// </summary>
		public static String SIGNING_FIELD = HTTPMessageConstants.SIGNING_FIELD;

		/// <summary>
		/// Parameter to override SIGNING_LOCATION attribute from SAM profile. The signing location may optionally be displayed in the 
		///		signature field in the PDF at sign time.
		/// </summary>
		public static String SIGNING_LOCATION = HTTPMessageConstants.SIGNING_LOCATION;

		/// <summary>
		/// Parameter to override SIGNING_PAGE attribute from SAM profile. SIGNING_PAGE tag contains the page number of the signing field.
		/// </summary>
		public static String SIGNING_PAGE = HTTPMessageConstants.SIGNING_PAGE;

		/// <summary>
		/// Parameter to override SIGNING_REASON attribute from SAM profile. The reason for signing may optionally be displayed in the 
		///		signature field in the PDF at sign time.
		/// </summary>
		public static String SIGNING_REASON = HTTPMessageConstants.SIGNING_REASON;

		private string m_strProfileId;
		private string m_strSigningProfileId;
		private string m_strCertAlias;
		private string m_strPKCS12Password;
		private byte[] m_byteDocToBeSigned;
		Hashtable m_htAttributesTBOverridden;
		ArrayList m_lstSignaturePosition;
		ArrayList m_lstSignatureAppearanceId;
		ArrayList m_lstSignatureFieldsName;

		/// <summary>
		/// A constructor which accepts input file path and generate this request based on the content of the file.
		///
		/// <para>
		/// This constructor accepts the intitial parameter and calls pasrent constructor to set the parameter of the 
		/// originated ID.
		/// </para>
		/// <p>The file content specified at <tt>a_strFilePath</tt> shall be a PDF.</p>
		/// </summary>
		/// <param name="a_strOriginatorId">originator ID of this request i.e. the name that will be printed in the log file</param>
		/// <param name="a_strFilePath">file whose content will be signed. The file content shall be a PDF.</param>
		/// <seealso cref="SetProfileId(string)"/>
		/// <seealso cref="SetSigningInfo(string, string)"/>
		/// <seealso cref="SetSigningCertificatePassword(string)"/>
		public EmptySignatureFieldRequest(String a_strOriginatorId, String a_strFilePath)
			: base(a_strOriginatorId)
		{
			//Set the data to be signed
			m_byteDocToBeSigned = Util.Util.ReadFile(a_strFilePath);
			// The override table is created in both constructors, so OverrideProfileAttribute can
			// be called before any send.
			m_htAttributesTBOverridden = new Hashtable();
		}
		/// <summary>
		/// A constructor which accepts bytes of the document to be signed.
		///
		/// <para>This constructor accepts the intitial parameter and calls pasrent constructor to set the parameter of the 
		/// originated ID.
		/// </para>
		/// <p>The content specified at <tt>a_byteDocTBSigned</tt> shall be a PDF.</p>
		/// </summary>
		/// <param name="a_strOriginatorId">originator ID of this request i.e. the name that will be printed in the log file</param>
		/// <param name="a_byteDocTBSigned">PDF document in the raw bytes format whose content will be signed. It shall be converted into byte stream using <tt>Com.Dallanix.ADSS.Client.API.Util.Util.ReadFile(string)</tt> method.
		/// </param>
		/// <seealso cref="SetProfileId(string)"/>
		/// <seealso cref="SetSigningInfo(string, string)"/>
		/// <seealso cref="SetSigningCertificatePassword(string)"/>
		public EmptySignatureFieldRequest(String a_strOriginatorId, byte[] a_byteDocTBSigned)
			: base(a_strOriginatorId)
		{
			// The caller's array is stored without copying, so changes to it before sending change
			// what is sent.
			m_byteDocToBeSigned = a_byteDocTBSigned;
			m_htAttributesTBOverridden = new Hashtable();
		}
		/// <summary>
		/// A set method to assign profile identifier of the request to be processed.
		/// <para> This method eventually set the profile after the SAM profile defined at server side as identified by the value set
		/// in <i>ProfileID</i> attribute of this request. </para>
		/// </summary>
		/// <param name="a_strProfileId">name or id of the request profile as configured in ADSS Server - SAM (Signing Agent Module)</param>
		/// <seealso cref="SetSigningInfo(string, string)"/>
		/// <seealso cref="SetSigningCertificatePassword(string)"/>
		public void SetProfileId(String a_strProfileId)
		{
			m_strProfileId = a_strProfileId;
		}

		/// <summary>
		/// A set method to assign signing profile identifier and key alias
		/// <para> This method eventually set the signing information to search appropriate certificate from the ADSS Desktop-HSM and also sets the
		/// certificate key alias, to identify specific certificate.
		/// </para>
		/// <p>
		/// The certificate password is set with <tt>SetSigningCertificatePassword(string)</tt>; it is the certificate password and not a PIN.
		/// </p>
		/// </summary>
		/// <param name="a_strSigningProfileId">signing profile name or Id as configured in ADSS HSM</param>
		/// <param name="a_strCertAlias">certificate key alias</param>
		/// <seealso cref="SetProfileId(string)"/>
		/// <seealso cref="SetSigningCertificatePassword(string)"/>
		public void SetSigningInfo(String a_strSigningProfileId, String a_strCertAlias)
		{
			m_strSigningProfileId = a_strSigningProfileId;
			m_strCertAlias = a_strCertAlias;
		}

		/// <summary>
		/// A set method to assign the certificate's password.
		/// <para> This method eventually set the certificate password to unlock the private key stored against this certificate. 
		/// Certificate alias is typically set in the <tt><b>SetSigningInfo(string, string)</b></tt> method </para>
		/// </summary>
		/// <param name="a_strPKCS12Password">certificate password</param>
		/// <seealso cref="SetProfileId(string)"/>
		/// <seealso cref="SetSigningInfo(string, string)"/>
		public void SetSigningCertificatePassword(String a_strPKCS12Password)
		{
			m_strPKCS12Password = a_strPKCS12Password;
		}

		/// <summary>
		/// An  implementation of this abstract method declared in the super class.
		/// <para>
		/// This method creates an instance of EmptySignatureFieldResponse and parses the given response document into it.
		/// This method  will be used after the response coming from the signing server.
		/// </para>
		/// </summary>
		/// <param name="a_objDocument">description of the response to this XML request</param>
		/// <returns>an instance of <tt>EmptySignatureFieldResponse</tt>.</returns>
		protected override API.Response ParseResponse(Object a_objDocument)
		{
			// The response is given the signing certificates held by the base request, so it can
			// use them while parsing.
			EmptySignatureFieldResponse emptySigFieldResponse = new EmptySignatureFieldResponse(m_objResponseSigningCertificates);
			emptySigFieldResponse.Parse(a_objDocument);

			return emptySigFieldResponse;
		}

		protected override API.Response ParseResponse(String a_strErrorMessage, Exception ex)
		{
			// This builds a response that carries the error message and exception instead of a
			// parsed server reply.
			return new EmptySignatureFieldResponse(a_strErrorMessage,ex);
		}

		/// <summary>
		/// An implementation of this abstract method declared in the super class.
		///
		/// <para>This method generates the XML document avaliable in the xml object. SAM accepts the request in the XML document format.
		/// The following is an example xml request:
		/// <code>
		/// &lt;?xml version="1.0" encoding="UTF-8" standalone="yes"?&gt;
		///<ns3:EmptySigFieldRequest ProfileID="RSA-SHA1/RIPEMD160"
		///xmlns="http://www.w3.org/2000/09/xmldsig#"
		///xmlns:ns2="http://www.docs.oasis-open.org/dss/oasis-dss-1.0-core-schema-cd-02.xsd"
		///xmlns:ns3="http://www.dallanix.com/products/adss/protocol/signing/xml">
		///	     &lt;ns3:Document&gt;C28v0i2ZFLp4j11adsbDo3+/RzP5Fw...&lt;/ns3:Document&gt;
		///	     &lt;ns3:OriginatorInfo&gt;&lt;ns3:OriginatorID&gt;SSPP_OriginatorID&lt;/ns3:OriginatorID&gt;
		/// &lt;/ns3:OriginatorInfo&gt;
		///	&lt;ns3:SigningInfo ProfileID="PDF_Signing_1">
		///    &lt;ns3:OriginatorKeyInfo&gt;&lt;ns3:Alias&gt;signing-key&lt;/ns3:Alias&gt;
		///    &lt;/ns3:OriginatorKeyInfo&gt;
		///    &lt;/ns3:SigningInfo&gt;
		///&lt;/ns3:EmptySigFieldRequest&gt;
		/// </code>
		/// </para>
		/// </summary>
		/// <returns> XML document based on this request</returns>
		public override XmlDocument ToXML()
		{
			// The built document is cached on first call, so changes made through the setters or
			// OverrideProfileAttribute after the first ToXML call do not appear in later calls.
			if (m_objRequestDoc != null)
			{
				return m_objRequestDoc;
			}

			// Only XML mode builds a request here; any other mode throws below, so this request
			// cannot be sent over DSS.
			if (m_iRequestMode == Request.XML)
			{
				StringBuilder dssReqBuffer = new StringBuilder();
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = Encoding.UTF8;
				XmlWriter SignDssRequest = XmlWriter.Create(dssReqBuffer, settings);

				// The XML declaration is written by hand as a processing instruction, which gives
				// the request text its declaration line.
				SignDssRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
				SignDssRequest.WriteStartElement("ns3", "EmptySigFieldRequest", "http://www.dallanix.com/products/adss/protocol/signing/xml");

				SignDssRequest.WriteAttributeString("xmlns", null, null, "http://www.w3.org/2000/09/xmldsig#");
				SignDssRequest.WriteAttributeString("xmlns", "ns2", null, "http://www.docs.oasis-open.org/dss/oasis-dss-1.0-core-schema-cd-02.xsd");

				// The request-level ProfileID comes from SetProfileId. When it was not set, the
				// writer omits the attribute or writes it with no value, depending on how it
				// treats null.
				SignDssRequest.WriteAttributeString("ProfileID", m_strProfileId);

				//write document bytes
				SignDssRequest.WriteStartElement("ns3", "Document", null);
				// The whole PDF is embedded as Base64, which grows it by a third: a 300-byte
				// document becomes 400 characters. A null document throws here.
				SignDssRequest.WriteString(Convert.ToBase64String(m_byteDocToBeSigned, 0, m_byteDocToBeSigned.Length));
				SignDssRequest.WriteFullEndElement();

				//write originator info
				SignDssRequest.WriteStartElement("ns3", "OriginatorInfo", null);
				SignDssRequest.WriteStartElement("ns3", "OriginatorID", null);
				SignDssRequest.WriteString(m_strOriginatorId);
				SignDssRequest.WriteEndElement();
				// The full end tag closes OriginatorInfo after OriginatorID has been closed.
				SignDssRequest.WriteFullEndElement();

				//write SigningInfo
				SignDssRequest.WriteStartElement("ns3", "SigningInfo", null);
				// The ProfileID attribute must be written before any child element of SigningInfo,
				// so it comes before the profile attributes and key info.
				SignDssRequest.WriteAttributeString("ProfileID", null, m_strSigningProfileId);
				// ProfileAttributes is always written, even when nothing was overridden; it then
				// stays empty.
				SetOverriddenProfileAttributes(SignDssRequest);
				
				SignDssRequest.WriteStartElement("ns3", "OriginatorKeyInfo", null);
				SignDssRequest.WriteStartElement("ns3", "Alias", null);
				SignDssRequest.WriteString(m_strCertAlias);
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteFullEndElement();
				//End the request
				SignDssRequest.WriteEndElement();
				SignDssRequest.WriteEndDocument();
				SignDssRequest.Flush();
				SignDssRequest.Close();

				// The text is parsed back into an XmlDocument so that callers and the cache get a
				// DOM instead of a string.
				m_objRequestDoc = new XmlDocument();
				m_objRequestDoc.LoadXml(dssReqBuffer.ToString());

				return m_objRequestDoc;
			}
			else
			{
				// Any mode other than XML ends here with an exception and no request is built.
				String excMessage = "Empty Signature Field creation is not supported over DSS";
				throw new Exception(excMessage);
			}
		}

		/// <summary>
		/// An implementation of this method declared in in the super class.
		/// <para> This method build the body of HTTP Request Message and returns an instance of HTTPMessage to the caller.
		/// The caller in the current super class (Request) is the <tt>SendHttpRequest</tt> method. This method accepts HTTP request object and sends the raw data on the network.
		/// </para>
		/// <p>
		/// This method converts this request into format of HTTP Message. There will be multiple components of the HTTP Message e.g. headers and body. 
		/// The <tt>Headears</tt> contain request ID, profile ID, orignator ID, signing profileID, certificate alias, certificate password and the overridden profile attributes, which are identified with the 
		/// predefined constants of the HTTPMessage. The body of HTTP Request will contain the document to be signed.
		/// </p>
		/// </summary>
		/// <seealso cref="Request.SendHttpRequest"/>
		/// <returns>Http request message descriptinon</returns>
		protected internal override HTTPMessage ToHTTP()
		{
			// The HTTP form carries identities and overrides in headers and the raw PDF bytes as
			// the body. It does not use Base64 for the body.
			HTTPMessage httpMsg = new HTTPMessage();

			httpMsg.SetHeader(HTTPMessageConstants.PROFILE_ID, m_strProfileId);
			httpMsg.SetHeader(HTTPMessageConstants.REQUEST_ID, m_strRequestId);
			httpMsg.SetHeader(HTTPMessageConstants.ORIGINATOR_ID, m_strOriginatorId);
			
			// The body holds the document bytes as given, unlike the XML form, which encodes them.
			httpMsg.SetBody(m_byteDocToBeSigned);

			// The alias, password and signing profile headers are sent only when a signing profile
			// id is set and not empty. Otherwise the server relies on the SAM profile alone.
			if ((m_strSigningProfileId != null) && !m_strSigningProfileId.Equals(""))
			{
				httpMsg.SetHeader(HTTPMessageConstants.CERTIFICATE_ALIAS, m_strCertAlias);
				httpMsg.SetHeader(HTTPMessageConstants.PFX_PASSWORD, m_strPKCS12Password);
				httpMsg.SetHeader(HTTPMessageConstants.SIGNING_PROFILE_ID, m_strSigningProfileId);
			}

			if ((m_htAttributesTBOverridden != null) && (m_htAttributesTBOverridden.Count > 0))
			{
				// Header order follows Hashtable key order, which is not the order in which the
				// overrides were added.
				ICollection coll = m_htAttributesTBOverridden.Keys;
				String attr;
				byte[] value;
				foreach (string s in coll)
				{
					attr = s;
					// Logo and hand signature are kept as bytes, so they go out as Base64 text.
					// Every other attribute goes out through ToString.
					if (attr.Equals(HTTPMessageConstants.COMPANY_LOGO)
						  || attr.Equals(HTTPMessageConstants.HAND_SIGNATURE))
					{
						// This cast assumes the byte[] overload or the file-reading branch stored
						// the value. A string stored under either key fails here.
						value = (byte[])m_htAttributesTBOverridden[attr];
						httpMsg.SetHeader(attr, Convert.ToBase64String(value));
					}
					else
					{
						httpMsg.SetHeader(attr, m_htAttributesTBOverridden[attr].ToString());
					}
				}
			}
			return httpMsg;
		}

		/// <summary>
		/// A method to override profile attribute e.g. hand signature, contact ingo etc as configured in the SAM profile. 
		/// </summary>
		/// <param name="a_strAttributeId">the id/name of the attribute which is set in the overridden Hashtable</param>
		/// <param name="a_strAttributeValue">the value of the attribute</param>
		public void OverrideProfileAttribute(String a_strAttributeId, String a_strAttributeValue)
		{
			// For hand signature and company logo, the string is a file path and the file's bytes
			// are stored. Every other attribute is stored as the text itself.
			if (a_strAttributeId.Equals(EmptySignatureFieldRequest.HAND_SIGNATURE)
				   || a_strAttributeId.Equals(EmptySignatureFieldRequest.COMPANY_LOGO))
			{
				byte[] value = Util.Util.ReadFile(a_strAttributeValue);
				// Hashtable.Add throws ArgumentException when the same attribute is overridden
				// twice. Each attribute can be set only once per request.
				m_htAttributesTBOverridden.Add(a_strAttributeId, value);
			}
			else
			{
				m_htAttributesTBOverridden.Add(a_strAttributeId, a_strAttributeValue);
			}
		}

		public void OverrideProfileAttribute(String a_strAttributeId, byte[] a_byteAttributeValue)
		{
			// Stores the bytes unchanged and without checking the key. This overload suits logo
			// and hand signature, which are later Base64-encoded.
			m_htAttributesTBOverridden.Add(a_strAttributeId, a_byteAttributeValue);
		}
		
		private void SetVisibleSignatureConfiguration(XmlWriter SignDssRequest, String a_strSignatureFieldName,
			GeneralVisibleSignaturePositionVO generalVisibleSignaturePositionVO, String a_strSignatureAppearanceId)
		{
		  // This writes one VisibleSignatureConfiguration element. The policy always comes first,
		  // followed only by the optional parts that were supplied.
		  SignDssRequest.WriteStartElement("ns3", "VisibleSignatureConfiguration", null);
		  
		  SignDssRequest.WriteStartElement("ns3", "VisibleSignaturePolicy", null);
		  SignDssRequest.WriteString("GeneralPolicy");
		  SignDssRequest.WriteEndElement();

		  // The field name is written only when it is non-empty, so a null or empty name leaves
		  // the server's choice in place.
		  if (!string.IsNullOrEmpty(a_strSignatureFieldName))
		  {
			  SignDssRequest.WriteStartElement("ns3", "FieldName", null);
			  SignDssRequest.WriteString(a_strSignatureFieldName);
			  SignDssRequest.WriteEndElement();
		  }

		  // The position is sent only as a whole block: page, x, y, width and height, in this
		  // order, typed by xsi:type.
		  if (generalVisibleSignaturePositionVO != null)
		  {
				SignDssRequest.WriteStartElement("ns3", "VisibleSignaturePosition", null);
				// The xsi namespace is declared on this element so that the xsi:type attribute
				// written next can resolve its prefix.
				SignDssRequest.WriteAttributeString("xmlns","xsi",null, "http://www.w3.org/2001/XMLSchema-instance");
				SignDssRequest.WriteAttributeString("xsi","type",null, "ns3:GeneralVisibleSignaturePositionType");
				
				SignDssRequest.WriteStartElement("ns3", "PageNumber", null);
			  	// The position values are written exactly as the value object returns them, with
			  	// no numeric checks here.
			  	SignDssRequest.WriteString(generalVisibleSignaturePositionVO.GetPageNo());
			 	SignDssRequest.WriteEndElement();
			  
			 	SignDssRequest.WriteStartElement("ns3", "x", null);
			  	SignDssRequest.WriteString(generalVisibleSignaturePositionVO.GetX());
			 	SignDssRequest.WriteEndElement();
	
			    SignDssRequest.WriteStartElement("ns3", "y", null);
			  	SignDssRequest.WriteString(generalVisibleSignaturePositionVO.GetY());
			 	SignDssRequest.WriteEndElement();
			  
			  	SignDssRequest.WriteStartElement("ns3", "Width", null);
			  	SignDssRequest.WriteString(generalVisibleSignaturePositionVO.GetWidth());
			 	SignDssRequest.WriteEndElement();
			  
			  	SignDssRequest.WriteStartElement("ns3", "Height", null);
			  	SignDssRequest.WriteString(generalVisibleSignaturePositionVO.GetHeight());
			 	SignDssRequest.WriteEndElement();
			  
				SignDssRequest.WriteEndElement();
		  }

			// An appearance id is written whenever it is not null, even when it is empty, unlike
			// the field name above.
			if (a_strSignatureAppearanceId != null)
			{
			  SignDssRequest.WriteStartElement("ns3", "other", null);
			  
			  SignDssRequest.WriteStartElement("ns4", "SignatureAppearanceId", null);
			  SignDssRequest.WriteString(a_strSignatureAppearanceId);
			  SignDssRequest.WriteEndElement();
		  
			  SignDssRequest.WriteEndElement();
		  }

		  SignDssRequest.WriteEndElement();
		}

		private void SetOverriddenProfileAttributes(XmlWriter hashingRequest)
		{
			String strAttrId;
			Object value;

			// Element order likewise follows Hashtable enumeration, not the order of insertion.
			ICollection coll = m_htAttributesTBOverridden.Keys;

			hashingRequest.WriteStartElement("ns3", "ProfileAttributes", null);

			foreach (string k in coll)
			{
				strAttrId = k;
				value = m_htAttributesTBOverridden[k];
				// Null values and empty strings are left out entirely, so no empty
				// ProfileAttribute element is sent for them.
				if ((value != null) && !value.Equals(""))
				{
					if (strAttrId.Equals(EmptySignatureFieldRequest.HAND_SIGNATURE)
						  || strAttrId.Equals(EmptySignatureFieldRequest.COMPANY_LOGO))
					{
						hashingRequest.WriteStartElement("ns3", "ProfileAttribute", null);
						hashingRequest.WriteStartElement("ns3", "AttributeID", null);
						hashingRequest.WriteString(strAttrId);
						hashingRequest.WriteEndElement();
						hashingRequest.WriteStartElement("ns3", "AttributeValue", null);
						hashingRequest.WriteStartElement("ns3", "StringValue", null);
						// Logo and hand signature are written as Base64 text inside StringValue.
						// For example, 3 image bytes become 4 characters.
						hashingRequest.WriteString(Convert.ToBase64String((byte[])value));
						hashingRequest.WriteEndElement();
						hashingRequest.WriteEndElement();
						hashingRequest.WriteEndElement();
					}
					else
					{
						hashingRequest.WriteStartElement("ns3", "ProfileAttribute", null);
						hashingRequest.WriteStartElement("ns3", "AttributeID", null);
						hashingRequest.WriteString(strAttrId);
						hashingRequest.WriteEndElement();
						hashingRequest.WriteStartElement("ns3", "AttributeValue", null);
						hashingRequest.WriteStartElement("ns3", "StringValue", null);
						// Non-binary values are cast to string. A byte array stored under any
						// other key would fail this cast.
						hashingRequest.WriteString((String)value);
						hashingRequest.WriteEndElement();
						hashingRequest.WriteEndElement();
						hashingRequest.WriteEndElement();
					}
				}
			}
			// WriteFullEndElement keeps an explicit closing tag even when no attribute was written
			// inside.
			hashingRequest.WriteFullEndElement();
		}
	}
}
