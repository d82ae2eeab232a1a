/*
 * Turns a server reply to an archiving request into readable fields, from either an XML document
 * or an already parsed HTTP multipart message. Parse receives a two-item list whose second item
 * picks the mode and whose first item is the payload. The XML path walks the information, status
 * and data nodes, while the HTTP path reads headers and typed form parts. Both paths file meta
 * items per data reference, then decode from those items any evidence-record time-stamp tokens,
 * embedded DSS verification responses and notary signature XML, which the getters expose.
 * Exceptions on the XML path are caught and passed to SetError.
 */
using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.Verification;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Tsp;
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace Com.Dallanix.ADSS.Client.API.LTAN
{
	/// <summary>
	/// Archiving Response.
	/// Description:-
	/// An ArchivingResponse object to parse the ArchivingResponse sent by ADSS. It contains the following information about the request
	/// version
	/// profile
	/// coreServiceType which must be 'archive' - In case of retrieve user a response of listids
	/// requestorID
	/// serviceid
	/// nonce
	/// requestTime
	/// reference
	/// Also in this message the returned result will be only reference in the case of archive.
	/// And in the case of retrieve we find data and referece but profile, requestorID, serviceid, nonce, and requestTime are not found.
	/// </summary>
	public class ArchivingResponse : Response
	{
		/// <summary>
		/// List of returned references in case of retrieve.
		/// </summary>
		private ArrayList m_arrListIds = new ArrayList();
		/// <summary>
		/// Maps each data reference to a Hashtable of that element's meta items (name to string
		/// value). When no reference is known, the key "default_reference" is used instead.
		/// </summary>
		private Hashtable m_htDataElement = new Hashtable();
		private XmlDocument m_docArchivingResponse = null;
		private String m_strVersion = null;
		private String m_strPolicyIdentifier = null;
		private String m_strCoreServiceType = null;
		private String m_strOriginatorId = null;
		private String m_strServiceId = null;
		private String m_biSerial = null;
		private String m_strNonce = null;
		private String m_strRequestTime = null;
		/// <summary>
		/// Returned data held as text, which GetData and GetDataAsString decode as Base64 on every
		/// call.
		/// </summary>
		private String m_strDataString = null;
		private String m_strReference = null;
		private String m_strTransactionIdentifier = null;
		private String m_strDataOpaque = null;
		private VerificationResponse m_objVerificationResponseNotarySiganture = null;
		private VerificationResponse m_objVerificationResponseDataSignatureWhenArchive = null;
		private VerificationResponse m_objVerificationResponseDataSignature = null;
		/// <summary>
		/// Tokens from the last evidence record that had children; a later record with children
		/// replaces the whole array.
		/// </summary>
		private TimeStampToken[] m_arrTimeStampToken = null;
		private XmlDocument m_docErsInputXML = null;
		private XmlDocument m_docXAdESXlNotarySignature = null;

		public static String GRANTED = "granted";
		public static String REJECTED = "rejected";
		/// <summary>
		/// These names serve as keys in the meta item tables and, prefixed with "LTANS/", as the
		/// part types matched in HTTP responses.
		/// </summary>
		public static String VERIFICATION_RESPONSE_NOTARY_SIGNATURE = "verificationResponseNotarySignature";
		public static String VERIFICATION_RESPONSE_DATA_SIGNATURE_WHEN_ARCHIVE = "verificationResponseDataSignatureWhenArchive";
		public static String VERIFICATION_RESPONSE_DATA_SIGNATURE = "verificationResponseDataSignature";
		public static String XML_SIGNATURE = "notarySignatureXML";
		/// <summary>
		/// The key ParseTimeStampToken looks up (it repeats the literal "EvidenceRecord") and the
		/// key under which ParseHTTP stores the ERS part.
		/// </summary>
		public static String VERIFICATION_RESPONSE_EVIDENCE_RECORD = "EvidenceRecord";

		/// <summary>
		/// Starts as XML and is overwritten by Parse from the second item of its input list.
		/// </summary>
		protected int m_iRequestMode = ArchivingRequest.XML;

		/// <summary>
		/// Constructs a new ArchivingResponse object from the passed signing certificates.
		/// </summary>
		/// <param name="a_objSigningCertificates">The signing certificate(s)</param>
		protected internal ArchivingResponse(X509Certificate[] a_objSigningCertificates)
			: base(a_objSigningCertificates)
		{

		}

		/// <summary>
		/// Constructs a new ArchivingResponse object from the passed error message and error exception.
		/// </summary>
		/// <param name="a_strErrorMessage">The error message</param>
		/// <param name="a_ex">The error exception </param>
		protected internal ArchivingResponse(String a_strErrorMessage, Exception a_ex)
			: base(a_strErrorMessage, a_ex)
		{

		}

		/// <summary>
		/// Returns the response document.
		/// </summary>
		/// <returns></returns>
		public override XmlDocument ToXML()
		{
			// Null for responses that came over the HTTP multipart path, since only the XML branch
			// of Parse sets this document.
			return m_docArchivingResponse;
		}

		/// <summary>
		/// Expects an ArrayList whose item 1 is a boxed int mode and whose item 0 is the payload:
		/// an XmlDocument for ArchivingRequest.XML, or an HttpMultipartParser for
		/// ArchivingRequest.HTTP. Any other mode leaves every field unset.
		/// </summary>
		public override void Parse(Object a_objDocument)
		{
			ArrayList arrList = ((ArrayList)a_objDocument);
			m_iRequestMode = (int)arrList[1];
			if (m_iRequestMode == ArchivingRequest.XML)
			{
				m_docArchivingResponse = (XmlDocument)arrList[0];
				ParseXML(m_docArchivingResponse);
			}
			else if (m_iRequestMode == ArchivingRequest.HTTP)
			{
				ParseHTTP(arrList[0]);
			}
		}

		/// <summary>
		/// Fills the fields from response headers, including the inherited request id, status and
		/// error message. Unlike ParseXML, it has no catch, so decoding errors reach the caller of
		/// Parse.
		/// </summary>
		private void ParseHTTP(Object a_objHttpMultipartResponse)
		{
			HttpMultipartParser mp = (HttpMultipartParser)a_objHttpMultipartResponse;
			m_strRequestId = mp.GetHeader(HttpMessageConstants.REQUEST_ID);
			m_strPolicyIdentifier = mp.GetHeader(HttpMessageConstants.LTANS_PROFILE);
			m_strReference = mp.GetHeader(HttpMessageConstants.DATA_REFERENCE);
			m_strOriginatorId = mp.GetHeader(HttpMessageConstants.ORIGINATOR_ID);
			m_strResponseStatus = mp.GetHeader(HttpMessageConstants.STATUS);
			m_strErrorMessage = mp.GetHeader(HttpMessageConstants.ERROR_MESSAGE);
			m_strVersion = mp.GetHeader(HttpMessageConstants.VERSION);
			m_strCoreServiceType = mp.GetHeader(HttpMessageConstants.REQUEST_TYPE);
			m_strServiceId = mp.GetHeader(HttpMessageConstants.SERVICE_ID);
			m_strNonce = mp.GetHeader(HttpMessageConstants.NONCE);
			m_strRequestTime = mp.GetHeader(HttpMessageConstants.REQUEST_TIME);
			m_biSerial = mp.GetHeader(HttpMessageConstants.SERIAL);
			// DATA_REFERENCES carries several ids joined by '~', which are appended to the list of
			// ids.
			if (mp.GetHeader(HttpMessageConstants.DATA_REFERENCES) != null)
			{
				ParseDataReferences(mp.GetHeader(HttpMessageConstants.DATA_REFERENCES));
			}

			// Collects every recognised part of this single-element message; Hashtable.Add throws
			// on a repeated key, so two parts of the same type cannot both be stored.
			Hashtable ht_MetaItems = new Hashtable();
			Hashtable ht_formData = mp.GetAllFormData();
			String str_dataElementName;
			FormData dataElementData;
			Hashtable ht_DataElementProperties;
			String str_DataElementProp;
			foreach (string str in ht_formData.Keys)
			{
				str_dataElementName = str;
				dataElementData = (FormData)ht_formData[(Object)str_dataElementName];
				// Part types are compared ignoring case, so "LTANS/DATA" matches just as
				// "ltans/data" does.
				if (dataElementData.GetType().Equals(HttpMessageConstants.HTTP_LTANS_DATA, StringComparison.OrdinalIgnoreCase))
				{
					// its in a string
					m_strDataString = Util.Util.Encode(dataElementData.GetData());
				}
				else if (dataElementData.GetType().Equals(HttpMessageConstants.HTTP_LTANS_ERS, StringComparison.OrdinalIgnoreCase))
				{
					ht_MetaItems.Add(VERIFICATION_RESPONSE_EVIDENCE_RECORD, Util.Util.Encode(dataElementData.GetData()));
				}
				else if (dataElementData.GetType().Equals("LTANS/" + XML_SIGNATURE, StringComparison.OrdinalIgnoreCase))
				{
					ht_MetaItems.Add(XML_SIGNATURE, Util.Util.Encode(dataElementData.GetData()));
				}
				else if (dataElementData.GetType().Equals("LTANS/" + VERIFICATION_RESPONSE_NOTARY_SIGNATURE, StringComparison.OrdinalIgnoreCase))
				{
					ht_MetaItems.Add(VERIFICATION_RESPONSE_NOTARY_SIGNATURE, Util.Util.Encode(dataElementData.GetData()));
				}
				else if (dataElementData.GetType().Equals("LTANS/" + VERIFICATION_RESPONSE_DATA_SIGNATURE, StringComparison.OrdinalIgnoreCase))
				{
					ht_MetaItems.Add(VERIFICATION_RESPONSE_DATA_SIGNATURE, Util.Util.Encode(dataElementData.GetData()));
				}
				else if (dataElementData.GetType().Equals("LTANS/" + VERIFICATION_RESPONSE_DATA_SIGNATURE_WHEN_ARCHIVE, StringComparison.OrdinalIgnoreCase))
				{
					ht_MetaItems.Add(VERIFICATION_RESPONSE_DATA_SIGNATURE_WHEN_ARCHIVE, Util.Util.Encode(dataElementData.GetData()));
				}
				else if (dataElementData.GetType().Equals(HttpMessageConstants.HTTP_LTANS_METADATA, StringComparison.OrdinalIgnoreCase))
				{
					// Properties of a meta-data part are copied flat into the same table as the
					// parts. A property whose name equals an existing key, such as
					// "EvidenceRecord", makes Add throw.
					ht_DataElementProperties = dataElementData.GetProperties();
					if (ht_DataElementProperties != null && ht_DataElementProperties.Count > 0)
					{
						foreach (String strHashKey in ht_DataElementProperties.Keys)
						{
							str_DataElementProp = (String)ht_DataElementProperties[strHashKey];
							ht_MetaItems.Add(strHashKey, str_DataElementProp);
						}
					}
				}
			}
			// With a DATA_REFERENCE header, the items are filed under that reference and the
			// reference joins the id list. Without one, they go under "default_reference", which
			// GetMetaItems(string) falls back to.
			if (m_strReference != null)
			{
				m_htDataElement.Add(m_strReference, ht_MetaItems);
				m_arrListIds.Add(m_strReference);
			}
			else
			{
				m_htDataElement.Add("default_reference", ht_MetaItems);
			}
			// Tokens are decoded for every service type except listids (compared ignoring case); a
			// missing REQUEST_TYPE header skips them too.
			if (m_strCoreServiceType != null && !m_strCoreServiceType.Equals(ArchivingRequest.SERVICE_TYPE_LISTIDS, StringComparison.OrdinalIgnoreCase))
			{
				ParseTimeStampToken(ht_MetaItems);
			}
			// Each of the three verification responses present is decoded into its own field;
			// absent ones leave their field null.
			if (ht_MetaItems != null && ht_MetaItems.Count > 0)
			{
				String strVerificationResponse = (String)ht_MetaItems[VERIFICATION_RESPONSE_NOTARY_SIGNATURE];
				if (strVerificationResponse != null)
				{
					ParseVerificationResponse(ht_MetaItems, VERIFICATION_RESPONSE_NOTARY_SIGNATURE);
				}
				strVerificationResponse = (String)ht_MetaItems[VERIFICATION_RESPONSE_DATA_SIGNATURE_WHEN_ARCHIVE];
				if (strVerificationResponse != null)
				{
					ParseVerificationResponse(ht_MetaItems, VERIFICATION_RESPONSE_DATA_SIGNATURE_WHEN_ARCHIVE);
				}
				strVerificationResponse = (String)ht_MetaItems[VERIFICATION_RESPONSE_DATA_SIGNATURE];
				if (strVerificationResponse != null)
				{
					ParseVerificationResponse(ht_MetaItems, VERIFICATION_RESPONSE_DATA_SIGNATURE);
				}

				if (ht_MetaItems[XML_SIGNATURE] != null)
				{
					ParseErsInputXML(ht_MetaItems);
				}
			}
		}

		/// <summary>
		/// Splits on '~' and keeps empty pieces. For example, "a~~b" adds "a", "" and "b", and an
		/// empty header adds a single empty string.
		/// </summary>
		private void ParseDataReferences(string a_strDataReferences)
		{
			String dataRefs = a_strDataReferences;
			String[] ids;

			char[] charArray = new char[1];
			charArray[0] = '~';

			ids = dataRefs.Split(charArray);

			if (ids != null && ids.Length > 0)
			{
				for (int iIndex = 0; iIndex < ids.Length; iIndex++)
				{
					m_arrListIds.Add(ids[iIndex]);
				}
			}
		}

		/// <summary>
		/// Stores the document first, so ToXML returns it even when parsing later fails.
		/// </summary>
		private void ParseXML(XmlDocument a_objDocument)
		{
			try
			{
				m_docArchivingResponse = a_objDocument;
				XmlNode rootNode = m_docArchivingResponse.DocumentElement;

				// th the status
				string strStatus = rootNode.FirstChild.FirstChild.FirstChild.FirstChild.InnerText;
				// On rejection, the status and error message are taken from the body node, and the
				// throw carries both into SetError.
				if (strStatus.ToLower().Equals("rejected"))
				{
					// get error message
					GetRejectedResponse(rootNode.FirstChild.FirstChild);
					throw new Exception("Status : " + m_strResponseStatus + " Error Message : " + m_strErrorMessage);
				}

				// This is the same body node reached above; its children are now matched by local
				// name, so namespace prefixes do not matter.
				XmlNode respNode = rootNode.ChildNodes.Item(0);
				XmlNode responseBody = respNode.ChildNodes.Item(0);
				// Children are handled in document order. The information block must come before
				// data, because ParseDataFromResponse reads the service type it sets.
				XmlNodeList resultsNodeList = responseBody.ChildNodes;
				foreach (XmlNode objNode in resultsNodeList)
				{
					switch (objNode.LocalName)
					{
						case "information":
							ParseInformationFromResponse(objNode);
							break;
						case "status":
							ParseStatusFromResponse(objNode);
							// A status block inside the body can also report rejection, which is
							// routed to SetError the same way.
							if (m_strResponseStatus != null
								&& m_strResponseStatus.ToLower().Equals("rejected"))
							{
								throw new Exception("Status : " + m_strResponseStatus + " Error Message : " + m_strErrorMessage);
							}
							break;
						case "data":
							ParseDataFromResponse(objNode);
							break;
					}
				}

			}
			catch (Exception ex)
			{
				// Every exception from the steps above, including both explicit rejections, is
				// caught here and recorded with this prefix.
				SetError("Failed to parse LTANS response : " + ex.Message, ex);
			}
		}

		/// <summary>
		/// Takes the rejection text from a nested status element and the message from
		/// errorInformation; other children are ignored.
		/// </summary>
		private void GetRejectedResponse(XmlNode xmlNode)
		{
			XmlNodeList resultsNodeList = xmlNode.ChildNodes;
			foreach (XmlNode objNode in resultsNodeList)
			{
				switch (objNode.LocalName)
				{
					case "status":
						GetRejectedStatus(objNode);
						break;
					case "errorInformation":
						m_strErrorMessage = objNode.InnerText;
						break;
				}
			}
		}

		private void GetRejectedStatus(XmlNode xmlNode)
		{
			XmlNodeList resultsNodeList = xmlNode.ChildNodes;
			foreach (XmlNode objNode in resultsNodeList)
			{
				switch (objNode.LocalName)
				{
					case "rejection":
						m_strResponseStatus = objNode.InnerText;
						break;
				}
			}
		}

		public String GetVersion()
		{
			return m_strVersion;
		}

		public String GetPolicyId()
		{
			return m_strPolicyIdentifier;
		}

		public String GetRequesterId()
		{
			return m_strOriginatorId;
		}

		public String GetServiceId()
		{
			return m_strServiceId;
		}

		public String GetCoreServiceType()
		{
			return m_strCoreServiceType;
		}

		public String GetNonce()
		{
			return m_strNonce;
		}

		/// <summary>
		/// Converts the stored text on every call through Util.ConvertStringToDate.
		/// </summary>
		public DateTime GetRequestTime()
		{
			return Util.Util.ConvertStringToDate(m_strRequestTime);
		}

		public String GetDataOpaque()
		{
			return m_strDataOpaque;
		}

		/// <summary>
		/// When no data was parsed, the field is null and Convert.FromBase64String throws
		/// ArgumentNullException.
		/// </summary>
		public byte[] GetData()
		{
			return Convert.FromBase64String(m_strDataString);
		}

		/// <summary>
		/// The Base64-decoded bytes are read as UTF-8.
		/// </summary>
		public System.String GetDataAsString()
		{
			byte[] data = Convert.FromBase64String(m_strDataString);
			UTF8Encoding encoding = new UTF8Encoding();
			return encoding.GetString(data);
		}

		public String GetReference()
		{
			return m_strReference;
		}

		public String GetTransactionId()
		{
			return m_strTransactionIdentifier;
		}

		public String GetSerial()
		{
			return m_biSerial;
		}

		/// <summary>
		/// Gets the list of returned references in the case of retrieve of available documents into the timestamp repository
		/// </summary>
		/// <returns></returns>
		public ArrayList GetListIds()
		{
			// Returns the live list. It holds ids from listids XML data, from the DATA_REFERENCE
			// header and from the DATA_REFERENCES header.
			return m_arrListIds;
		}

		/// <summary>
		/// Used to get data element and it's meta-items in the case where only one data item is sent in request. 
		/// </summary>
		/// <returns></returns>
		public Hashtable GetMetaItems()
		{
			// Returns the whole map from reference (or "default_reference") to meta item table,
			// not one element's items.
			return m_htDataElement;
		}

		/// <summary>
		/// Parameterised method use to get metaitem for modified document in the case where 
		/// multiple data elements are sent during createevidence request or timestamp request.
		/// </summary>
		/// <param name="a_strReferenceId"></param>
		/// <returns></returns>
		public Hashtable GetMetaItems(String a_strReferenceId)
		{
			// Falls back to "default_reference" only when the map has exactly one entry. For
			// example, with the map {"default_reference": t}, asking for "abc" returns t; with two
			// references, an unknown id returns null.
			Hashtable ht_MetaItems = (Hashtable)m_htDataElement[a_strReferenceId];
			if (ht_MetaItems == null && m_htDataElement.Count == 1)
			{
				ht_MetaItems = (Hashtable)m_htDataElement["default_reference"];
			}
			return ht_MetaItems;
		}

		/// <summary>
		/// Gets the verification result of TimeStampToken of notaryTime
		/// </summary>
		/// <returns></returns>
		public VerificationResponse GetNotarySignatureStatus()
		{
			return m_objVerificationResponseNotarySiganture;
		}

		/// <summary>
		/// Gets the verification result of TimeStampToken of Data Signature when Archived TimeStampToken
		/// </summary>
		/// <returns></returns>		
		public VerificationResponse GetDataSignatureStatusWhenArchived()
		{
			return m_objVerificationResponseDataSignatureWhenArchive;
		}

		/// <summary>
		/// Gets the verification result of Signed Data TimeStampToken
		/// </summary>
		/// <returns></returns>		
		public VerificationResponse GetDataSignatureStatus()
		{
			return m_objVerificationResponseDataSignature;
		}

		/// <summary>
		/// Gets time stamp tokens.
		/// </summary>
		/// <returns></returns>
		public TimeStampToken[] GetTimestampTokens()
		{
			// Null until an evidence record with at least one token has been parsed.
			return m_arrTimeStampToken;
		}

		public XmlDocument GetErsInputXML()
		{
			return m_docErsInputXML;
		}

		/// <summary>
		/// Set to the same parsed document as GetErsInputXML whenever ParseErsInputXML runs its
		/// first branch.
		/// </summary>
		public XmlDocument GetNotarySignature()
		{
			return m_docXAdESXlNotarySignature;
		}

		/// <summary>
		/// Most values are read from the first child of each element. serviceType is read two
		/// levels down, while nonce and requestTime come from the element's own text. A missing
		/// child throws, and ParseXML catches it.
		/// </summary>
		private void ParseInformationFromResponse(XmlNode xmlResultsNode)
		{

			XmlNodeList resultsNodeList = xmlResultsNode.ChildNodes;
			foreach (XmlNode objNode in resultsNodeList)
			{
				switch (objNode.LocalName)
				{
					case "version":
						XmlNode node = objNode.FirstChild;
						m_strVersion = node.InnerText;
						break;
					case "servicePolicyInfo":
						XmlNode policyIdElement = objNode.FirstChild;
						m_strPolicyIdentifier = policyIdElement.InnerText;
						break;
					case "serviceType":
						XmlNode getTimeStampTokenNode = objNode.FirstChild;
						XmlNode notaryNode = getTimeStampTokenNode.FirstChild;
						m_strCoreServiceType = notaryNode.InnerText;
						break;
					case "requestorID":
						XmlNode copyModifiedDataNode = objNode.FirstChild;
						m_strOriginatorId = copyModifiedDataNode.InnerText;
						break;
					case "serviceID":
						XmlNode copyAllDataNode = objNode.FirstChild;
						m_strServiceId = copyAllDataNode.InnerText;
						break;
					case "nonce":
						m_strNonce = objNode.InnerText;
						break;
					case "requestTime":
						m_strRequestTime = objNode.InnerText;
						break;
				}
			}
		}

		/// <summary>
		/// Reads the nested status, the transaction identifier and any error text from a status
		/// block.
		/// </summary>
		private void ParseStatusFromResponse(XmlNode xmlResultsNode)
		{

			XmlNodeList resultsNodeList = xmlResultsNode.ChildNodes;
			foreach (XmlNode objNode in resultsNodeList)
			{
				switch (objNode.LocalName)
				{
					case "status":
						ParseStatusFromStatus(objNode);
						break;
					case "transactionIdentifier":
						m_strTransactionIdentifier = objNode.InnerText;
						break;
					case "errorInformation":
						m_strErrorMessage = objNode.InnerText;
						break;
				}
			}
		}

		/// <summary>
		/// Both rejection and granted store the element's text, so the status ends up holding
		/// whichever of the two came last.
		/// </summary>
		private void ParseStatusFromStatus(XmlNode xmlStatusNode)
		{

			XmlNodeList resultsNodeList = xmlStatusNode.ChildNodes;
			foreach (XmlNode objNode in resultsNodeList)
			{
				switch (objNode.LocalName)
				{
					case "rejection":
						m_strResponseStatus = objNode.InnerText;
						break;
					case "granted":
						m_strResponseStatus = objNode.InnerText;
						break;
				}
			}
		}

		/// <summary>
		/// Requires m_strCoreServiceType to be set already. If no information block preceded the
		/// data, ToLower on null throws, and ParseXML catches it.
		/// </summary>
		private void ParseDataFromResponse(XmlNode xmlResultsNode)
		{
			XmlNodeList resultsNodeList = xmlResultsNode.ChildNodes;
			if (m_strCoreServiceType.ToLower().Equals("listids"))
			{
				// For listids, the id list is replaced by a fresh list sized to the number of data
				// children, dropping earlier entries.
				m_arrListIds = new ArrayList(resultsNodeList.Count);
			}

			foreach (XmlNode objNode in resultsNodeList)
			{
				// Reset for each data child. An id read from dataReference keys the metaData that
				// follows it in the same child, so dataReference has to come first.
				String strId = null;

				XmlNodeList dataChildNodeList = objNode.ChildNodes;
				foreach (XmlNode dataNodeChild in dataChildNodeList)
				{
					switch (dataNodeChild.LocalName)
					{
						case "dataReference":
							{
								// For archive, the reference sits in the first child of
								// dataReference.
								if (m_strCoreServiceType.ToLower().Equals("archive"))
								{
									XmlNode refernceValueNode = dataNodeChild.FirstChild;
									m_strReference = refernceValueNode.InnerText;
								}
								else
								{
									XmlNode refernceValueNode = dataNodeChild.FirstChild;
									// For other service types, a first child named "reference"
									// contributes an id to the list.
									if (refernceValueNode.LocalName.Equals("reference"))
									{
										if (m_arrListIds != null)
										{
											strId = refernceValueNode.InnerText;
											m_arrListIds.Add(strId);
										}
										else
										{
											m_strReference = refernceValueNode.InnerText;
										}
									}
									else
									{
										// Any other first child wraps the data text one level
										// further down.
										XmlNode dataValueNode = refernceValueNode.FirstChild;
										m_strDataString = dataValueNode.InnerText;
									}
								}
							}
							break;
						case "metaData":
							{
								// In each meta item, the first child wraps the name and the last
								// child wraps the value. For example, an item whose first child
								// holds "k" and whose last child holds "x" adds k → x. A repeated
								// name makes Add throw.
								XmlNodeList metaDataChildNodeList = dataNodeChild.ChildNodes;
								Hashtable ht_MetaItems = new Hashtable(metaDataChildNodeList.Count);
								foreach (XmlNode metaDataNodeChild in metaDataChildNodeList)
								{
									XmlNode attributeNameNode = metaDataNodeChild.FirstChild;
									XmlNode attributeName = attributeNameNode.FirstChild;
									String strAttributeName = attributeName.InnerText;
									XmlNode attributeValueNode = metaDataNodeChild.LastChild;
									XmlNode attributeValue = attributeValueNode.FirstChild;
									String strAttributeValue = attributeValue.InnerText;
									ht_MetaItems.Add(strAttributeName, strAttributeValue);
								}

								// The key is chosen in this order: the id read in this child, then
								// the archive reference, then "default_reference". A key that is
								// already present makes Add throw.
								if (strId != null)
								{
									m_htDataElement.Add(strId, ht_MetaItems);
								}
								else if (m_strReference != null)
								{
									m_htDataElement.Add(m_strReference, ht_MetaItems);
								}
								else
								{
									m_htDataElement.Add("default_reference", ht_MetaItems);
								}

								if (ht_MetaItems != null && ht_MetaItems.Count > 0)
								{
									if (m_strCoreServiceType != null)
									{
										String tempValue = m_strCoreServiceType.ToUpper();
										if (!tempValue.Equals(ArchivingRequest.SERVICE_TYPE_LISTIDS))
										{   //getTimestamp, copyall, retrieve, archive, verify
											// Runs for every service type except listids; the
											// service type is upper-cased and compared exactly
											// with the constant.
											ParseTimeStampToken(ht_MetaItems);
										}
									}
									
									if (ht_MetaItems != null && ht_MetaItems.Count > 0)
									{
										if (ht_MetaItems[VERIFICATION_RESPONSE_NOTARY_SIGNATURE] != null)
										{
											String strVerificationResponse = (String)ht_MetaItems[VERIFICATION_RESPONSE_NOTARY_SIGNATURE];
											if (strVerificationResponse != null)
											{
												ParseVerificationResponse(ht_MetaItems, VERIFICATION_RESPONSE_NOTARY_SIGNATURE);
											}
										}
										if (ht_MetaItems[VERIFICATION_RESPONSE_DATA_SIGNATURE_WHEN_ARCHIVE] != null)
										{
											String strVerificationResponse = (String)ht_MetaItems[VERIFICATION_RESPONSE_DATA_SIGNATURE_WHEN_ARCHIVE];
											if (strVerificationResponse != null)
											{
												ParseVerificationResponse(ht_MetaItems, VERIFICATION_RESPONSE_DATA_SIGNATURE_WHEN_ARCHIVE);
											}
										}
										if (ht_MetaItems[VERIFICATION_RESPONSE_DATA_SIGNATURE] != null)
										{
											String strVerificationResponse = (String)ht_MetaItems[VERIFICATION_RESPONSE_DATA_SIGNATURE];
											if (strVerificationResponse != null)
											{
												ParseVerificationResponse(ht_MetaItems, VERIFICATION_RESPONSE_DATA_SIGNATURE);
											}
										}

										// Notary signature XML is decoded under the same listids
										// exclusion as the tokens.
										if (ht_MetaItems != null && m_strCoreServiceType != null)
										{
											String tempValue = m_strCoreServiceType.ToUpper();
											if (!tempValue.Equals(ArchivingRequest.SERVICE_TYPE_LISTIDS) && ht_MetaItems[XML_SIGNATURE] != null)
											{
												ParseErsInputXML(ht_MetaItems);
											}
										}
									}
								}
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Decodes the Base64 "EvidenceRecord" item into an XML document. It follows the first
		/// child four levels down from the root and treats each child of the node it reaches as one
		/// Base64 time-stamp token. Only the first branch at each level is read.
		/// </summary>
		private void ParseTimeStampToken(Hashtable m_htMetaItems)
		{
			if (m_htMetaItems["EvidenceRecord"] != null)
			{
				String strEvidenceRecord = (String)m_htMetaItems["EvidenceRecord"];
				byte[] buff = Util.Util.Decode(strEvidenceRecord);
				XmlDocument docERS = Util.Util.CreateDocument(buff);
				XmlElement rootElement = docERS.DocumentElement;
				XmlNodeList elementList = rootElement.ChildNodes;
				XmlNode pReducedEvidenceRecord = elementList.Item(0);
				XmlNodeList childElementList = pReducedEvidenceRecord.ChildNodes;
				XmlNode pArchiveTimeStampChain = childElementList.Item(0);
				childElementList = pArchiveTimeStampChain.ChildNodes;
				XmlNode pArchiveTimeStampSequence = childElementList.Item(0);
				childElementList = pArchiveTimeStampSequence.ChildNodes;

				XmlNode pArchiveTimeStamp = childElementList.Item(0);
				childElementList = pArchiveTimeStamp.ChildNodes;

				// The array is sized to the child count. With no children it is left as it was,
				// and the loop below does nothing.
				if (childElementList != null && childElementList.Count > 0)
				{
					m_arrTimeStampToken = new TimeStampToken[childElementList.Count];
				}
				for (int iIndex = 0; iIndex < childElementList.Count; iIndex++)
				{
					XmlNode objNode = childElementList.Item(iIndex);
					XmlElement element = (XmlElement)objNode;
					String TSTtokenbase64 = element.InnerText;
					buff = Util.Util.Decode(TSTtokenbase64);
					// The decoded bytes must begin with an ASN.1 sequence, or the cast to
					// Asn1Sequence throws before the CMS step.
					Asn1InputStream asn1InputStream = new Asn1InputStream(buff);
					Asn1Sequence objAsn1Sequence = (Asn1Sequence)asn1InputStream.ReadObject();
					asn1InputStream.Close();
					// The same bytes are parsed as CMS signed data and wrapped as a BouncyCastle
					// TimeStampToken, which rejects signed data that is not a time-stamp token.
					CmsSignedData objCmsSignedData = new CmsSignedData(buff);
					TimeStampToken objTimeStampToken = new TimeStampToken(objCmsSignedData);
					m_arrTimeStampToken[iIndex] = objTimeStampToken;

				}
			}
		}

		/// <summary>
		/// Decodes the stored text and loads it as a DSS verification response. The key then
		/// decides which of the three fields receives it; a key outside the three is parsed but not
		/// stored.
		/// </summary>
		private void ParseVerificationResponse(Hashtable ht_mataItems, string a_metaItemType)
		{
			String strverificationResponse = (String)ht_mataItems[a_metaItemType];
			if (strverificationResponse != null)
			{
				byte[] binDecoded = Util.Util.Decode(strverificationResponse);

				VerificationResponse objVerificationResponse = (VerificationResponse)VerificationResponse.LoadResponse(binDecoded, VerificationRequest.DSS);
				if (a_metaItemType.Equals(VERIFICATION_RESPONSE_NOTARY_SIGNATURE))
				{
					m_objVerificationResponseNotarySiganture = objVerificationResponse;
				}
				else if (a_metaItemType.Equals(VERIFICATION_RESPONSE_DATA_SIGNATURE_WHEN_ARCHIVE))
				{
					m_objVerificationResponseDataSignatureWhenArchive = objVerificationResponse;
				}
				else if (a_metaItemType.Equals(VERIFICATION_RESPONSE_DATA_SIGNATURE))
				{
					m_objVerificationResponseDataSignature = objVerificationResponse;
				}
			}
		}

		/// <summary>
		/// Decodes and parses the notary signature XML stored in the meta items. When
		/// GetElementsByTagName returns a list, one document fills both the notary signature and
		/// the ERS input fields.
		/// </summary>
		private void ParseErsInputXML(Hashtable ht_mataItems)
		{
			String strNotaryXML = (String)ht_mataItems[XML_SIGNATURE];
			byte[] binDecoded = Util.Util.Decode(strNotaryXML);
			XmlDocument xmlNotarySignatureXML = Util.Util.CreateDocument(binDecoded);
			XmlNodeList signatureElements = xmlNotarySignatureXML.GetElementsByTagName("Signature");
			if (signatureElements != null)
			{
				m_docXAdESXlNotarySignature = xmlNotarySignatureXML;
				m_docErsInputXML = xmlNotarySignatureXML;
			}
			else
			{
				m_docErsInputXML = xmlNotarySignatureXML;
			}
		}
	}
}
