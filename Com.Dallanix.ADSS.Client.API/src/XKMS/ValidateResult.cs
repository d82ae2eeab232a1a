using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Com.Dallanix.ADSS.Client.API;
namespace Com.Dallanix.ADSS.Client.API.XKMS
{

	/// <summary>
	/// This class holds the output of ValidateRequest() API method.
	/// All necessary references are obtained from this class.</summary>
	public class ValidateResult : Response
	{
		// Internal variables of the ValidateResponse class.
		private string m_strId;
		private string m_strService;
		private string m_strResultMajor;
		private string m_strResultMinor;

		private byte[] m_byteArrCertificate = null;
		private String m_strKeyName = null;
		private byte[] m_byteArrKeyValueExponent = null;
		private byte[] m_byteArrKeyValueModulus = null;
		private byte[] m_byteArrSPKI = null;
		/// <summary>
		/// These lists are created up front, so their getters never return null even when the
		/// response has no matching elements.
		/// </summary>
		private System.Collections.ArrayList m_lstCertificateChain = new System.Collections.ArrayList();
		private System.Collections.ArrayList m_listByteArrX509CRL = new System.Collections.ArrayList();
		private System.Collections.ArrayList m_listByteArrOCSP = new System.Collections.ArrayList();
		private XmlDocument m_objDocument;

		// Data member for EIDQuality.
		private string m_strCertificateQuality;
		private string m_strCspAssurance;

		// Data Members for ValidationDetails.
		private System.Collections.ArrayList m_lstKeyUsage = new System.Collections.ArrayList();
		private Hashtable m_htUseKeyWith = new Hashtable();
		private System.Collections.ArrayList m_lstValidReason = new System.Collections.ArrayList();
		private System.Collections.ArrayList m_lstInvalidReason = new System.Collections.ArrayList();
		private System.Collections.ArrayList m_lstIndeterminateReason = new System.Collections.ArrayList();
		private string m_strValidationScheme;
		private string m_strValidationModel;
		private DateTime m_dtRevocationTime;
		private string m_strRevocationReason;
		/// <summary>
		/// This defaults to true so that a response without OCSPNoCache reports no-cache.
		/// </summary>
		private bool m_boolOcspNoCache = true;
		private DateTime m_dtValidationTime;

		// Data Members for Error Extension.
		private String m_strErrorReason;
		private String m_strErrorDetail;

		// Data Members for Responder Extension.
		private String m_strResponderName;
		private String m_strResponderURI;
		private String m_strResponderConfigurationVersion;
		private int m_intOcspCacheInterval;


		/// <summary>
		/// Data Member for OpaqueClientData.</summary>
		private String m_strOpaqueClientData;
		/// <summary>
		/// Passes the signing certificates to the base class. The fields stay at their defaults
		/// until Parse runs.
		/// </summary>
		protected internal ValidateResult(X509Certificate[] a_objSigningCertificates) : base(a_objSigningCertificates)
		{
		}

		/// <summary>
		/// Passes the error message and exception to the base class. Parse is not needed for this
		/// kind of result.
		/// </summary>
		protected internal ValidateResult(String a_strErrorMessage, Exception a_ex) : base(a_strErrorMessage, a_ex)
		{
		}

		/// <summary>
		/// Gets the id from the response.</summary>
		/// <returns> a unique id. </returns>
		public string GetId()
		{
			return m_strId;
		}

		/// <summary>
		/// Gets the service from the response. </summary>
		/// <returns> method service. </returns>
		public string GetService()
		{
			return m_strService;
		}

		/// <summary>
		/// Gets the result major from the response.</summary>
		/// <returns> result major. </returns>
		public string GetResultMajor()
		{
			return m_strResultMajor;
		}

		/// <summary>
		/// Gets the result minor from the response. </summary>
		/// <returns> result minor. </returns>
		public string GetResultMinor()
		{
			return m_strResultMinor;
		}

		/// <summary>
		/// Gets the Certificate. </summary>

		/// <returns> certificate. </returns>
		public byte[] GetCertificate()
		{
			// This returns the first chain entry, which is the first X509Certificate in document
			// order. When the chain is empty, it returns the stored field, which stays null unless
			// an earlier call filled it.
			if (m_lstCertificateChain.Count > 0 && m_lstCertificateChain[0] != null)
			{
				m_byteArrCertificate = (byte[]) m_lstCertificateChain[0];
			}
			return m_byteArrCertificate;
		}

		/// <summary>
		/// Gets the Certificate chain. </summary>

		/// <returns> Arraylist containing certificate trust chain. </returns>
		public System.Collections.ArrayList GetCertificateChain()
		{
			// The internal list is returned itself, not a copy, so caller changes affect this
			// result and GetCertificate.
			return m_lstCertificateChain;
		}

		/// <summary>
		/// Gets the X509 Crls byte Arrays </summary>

		/// <returns> Arraylist containing x509 crls. </returns>
		public System.Collections.ArrayList GetCRLs()
		{
			return m_listByteArrX509CRL;
		}

		/// <summary>
		/// Gets the Ocsp Responses byte Arrays </summary>

		/// <returns> Arraylist containing Ocsp Responses</returns>
		public System.Collections.ArrayList GetOcspResponses()
		{
			return m_listByteArrOCSP;
		}

		/// <summary>
		/// Gets the KeyName. </summary>
		/// <returns> key name. </returns>
		public String GetKeyName()
		{
			return m_strKeyName;
		}

		/// <summary>
		/// Gets the KeyValueExponent. </summary>
		/// <returns> key value exponent. </returns>
		public byte[] GetKeyValueExponent()
		{
			return m_byteArrKeyValueExponent;
		}

		/// <summary>
		/// Gets the KeyValueModulus. </summary>
		/// <returns> key value modulus. </returns>
		public byte[] GetKeyValueModulus()
		{
			return m_byteArrKeyValueModulus;
		}

		/// <summary>
		/// Gets the SPKI (Simple Public Key Infrostructure). </summary>
		/// <returns> SPKI (Simple Public Key Infrostructure). </returns>
		public byte[] GetSPKI()
		{
			return m_byteArrSPKI;
		}

		/// <summary>
		/// Gets the Arraylist of KeyUsage. </summary>
		/// <returns> Arraylist containing keyusages separetly. </returns>
		public System.Collections.ArrayList GetKeyUsage()
		{
			return m_lstKeyUsage;
		}

		/// <summary>
		/// Gets the UseKeyWith. </summary>
		/// <returns> UseKeyWith. </returns>
		public Hashtable GetUseKeyWith()
		{
			return m_htUseKeyWith;
		}

		/// <summary>
		/// Gets the key status valid reason. </summary>
		/// <returns> valid reasons list. </returns>
		public System.Collections.ArrayList GetValidReason()
		{
			return m_lstValidReason;
		}

		/// <summary>
		/// Gets the key status invalid reason. </summary>
		/// <returns> invalid reasons list. </returns>
		public System.Collections.ArrayList GetInvalidReason()
		{
			return m_lstInvalidReason;
		}

		/// <summary>
		/// Gets the key status indeterminate reason. </summary>
		/// <returns> indeterminiate reasons list. </returns>
		public System.Collections.ArrayList GetIndeterminateReason()
		{
			return m_lstIndeterminateReason;
		}

		/// <summary>
		/// Gets the certificate quality. </summary>
		/// <returns> certificate quality. </returns>
		public string GetCertificateQuality()
		{
			return m_strCertificateQuality;
		}

		/// <summary>
		/// Gets the crypto service provider assurance. </summary>
		/// <returns> crypto service provider assurance. </returns>
		public string GetCspAssurance()
		{
			return m_strCspAssurance;
		}

		/// <summary>
		/// Gets the validate scheme name. </summary>
		/// <returns> validate scheme. </returns>
		public string GetValidationScheme()
		{
			return m_strValidationScheme;
		}

		/// <summary>
		/// Gets the certificate revocation model. </summary>
		/// <returns> certificate revocation model. </returns>
		public string GetValidationModel()
		{
			return m_strValidationModel;
		}

		/// <summary>
		/// Gets the certificate revocation time. </summary>
		/// <returns> certificate revocation time. </returns>
		public DateTime GetRevocationTime()
		{
			// This returns DateTime.MinValue when the response carried no RevocationTimeInstant.
			return m_dtRevocationTime;
		}

		/// <summary>
		/// Gets the certificate revocation reason. </summary>
		/// <returns> certificate revocation reason. </returns>
		public string GetRevocationReason()
		{
			return m_strRevocationReason;
		}

		/// <summary>
		/// Gets the certificate validation time. </summary>
		/// <returns> certificate validation time. </returns>
		public DateTime GetValidationTime()
		{
			// This returns DateTime.MinValue when the response carried no ValidationTime.
			return m_dtValidationTime;
		}

		/// <summary>
		/// Verify whether certificate verification is based on OCSP no cache. </summary>
		/// <returns> OCSP no cache. </returns>
		public bool IsOcspNoCache()
		{
			return m_boolOcspNoCache;
		}

		/// <summary>
		/// Gets the error reason if any is reported. </summary>
		/// <returns> error reason. </returns>
		public string GetErrorReason()
		{
			// This is filled only from an ErrorExtension inside a ValidateResultExtLSP, which is
			// read only on a successful ResultMajor.
			return m_strErrorReason;
		}

		/// <summary>
		/// Gets the error detail if any is reported. </summary>
		/// <returns> error detail. </returns>
		public string GetErrorDetail()
		{
			return m_strErrorDetail;
		}

		/// <summary>
		/// Gets the responder name. </summary>
		/// <returns> responder name. </returns>
		public string GetResponderName()
		{
			return m_strResponderName;
		}

		/// <summary>
		/// Gets the responder URI. </summary>
		/// <returns> responder URI. </returns>
		public string GetResponderURI()
		{
			return m_strResponderURI;
		}

		/// <summary>
		/// Gets the responder configuration version. </summary>
		/// <returns> responder configuration version. </returns>
		public string GetResponderConfigurationVersion()
		{
			return m_strResponderConfigurationVersion;
		}

		/// <summary>
		/// Gets the OCSP Cache interval. </summary>
		/// <returns> OCSP Cache interval. </returns>
		public int GetOcspCacheInterval()
		{
			// This returns 0 when no OCSPCacheingInterval element was present.
			return m_intOcspCacheInterval;
		}

		/// <summary>
		/// Gets the opaque client data if available in document. </summary>
		/// <returns> opaque client data. </returns>
		public string GetOpaqueClientData()
		{
			return m_strOpaqueClientData;
		}

		/// <summary>
		/// Parse the document and create ValidateResponse object.</summary>
		/// <param name="a_objDocument">
		///            - validate response XmlDocument. </param>
		public override void Parse(object a_objDocument)
		{
			try
			{
				// The document is stored before any attribute is read, so ToXML returns it even if
				// parsing throws later. A non-XmlDocument argument throws InvalidCastException
				// here.
				m_objDocument = (XmlDocument) a_objDocument;
				XmlNode objResponseElement = ((XmlDocument) a_objDocument).DocumentElement;
				XmlAttributeCollection objChildren = objResponseElement.Attributes;
				// A missing attribute leaves its field null rather than empty.
				if (objChildren.GetNamedItem("Id") != null)
				{
					m_strId = objChildren.GetNamedItem("Id").Value;
				}
				if (objChildren.GetNamedItem("ResultMajor") != null)
				{
					m_strResultMajor = objChildren.GetNamedItem("ResultMajor").Value;
				}
				if (objChildren.GetNamedItem("ResultMinor") != null)
				{
					m_strResultMinor = objChildren.GetNamedItem("ResultMinor").Value;
				}
				if (objChildren.GetNamedItem("Service") != null)
				{
					m_strService = objChildren.GetNamedItem("Service").Value;
				}

				// The test is a case-sensitive substring match, so any ResultMajor that contains
				// "Success" is treated as success. A missing ResultMajor attribute always takes
				// the error branch.
				if (m_strResultMajor != null && m_strResultMajor.Contains("Success"))
				{
					// Successful Response.
					m_strResponseStatus = "Success";

					//Parsing the ValidateResponse.
					GetValidateResultType(objResponseElement);
				}
				else
				{
					// Error Details.
					m_strErrorMessage = "Major Result: " + m_strResultMajor + " Minor Result: " + m_strResultMinor;
					m_strResponseStatus = "FAILED";
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Parse the ValidateResultType Elements. </summary>
		/// <param name="a_objXmlValidateResponseElement">
		///            - sing response element.</param>
		public void GetValidateResultType(XmlNode a_objXmlValidateResponseElement)
		{
			XmlNodeList objResultChilds = a_objXmlValidateResponseElement.ChildNodes;
			// Only direct children are examined, and they are matched by LocalName, so a namespace
			// prefix does not matter. Unknown elements are skipped without error.
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "KeyBinding":
						//One or more occurrence.
						GetKeyBindingResponse(objNode);
						break;
					case "ValidateResultExtLSP":
						//Zero or more occurrence.
						GetValidateResultExtensionLSP(objNode);
						break;
					case "OpaqueClientData":
						//Zero or more occurrence.
						m_strOpaqueClientData = objNode.InnerText;
						break;
				} //... switch
			}
		}

		/// <summary>
		/// Returns XmlDocument Object containing complete response. </summary>
		/// <returns> response document object </returns>
		public override XmlDocument ToXML()
		{
			return m_objDocument;
		}

		/// <summary>
		/// Parse the Elements of ValidateResult Extension LSP. </summary>
		/// <param name="xmlNode">
		///            - ValidateResult Extension LSP Element.</param>
		private void GetValidateResultExtensionLSP(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "eIDQuality":
						GetEidQualityElement(objNode);
						break;
					case "ValidationDetails":
						GetValidationDetailsElement(objNode);
						break;
					case "ErrorExtension":
						GetErrorExtensionElement(objNode);
						break;
					case "ResponderDetails":
						GetResponderDetailsElement(objNode);
						break;
				} //... switch
			}
		}

		/// <summary>
		/// Parse the Elements of Key Binding Response. </summary>
		/// <param name="xmlNode">
		///            - KeyBindingResponse Element </param>
		private void GetKeyBindingResponse(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "KeyInfo":
						GetKeyInfoElement(objNode);
						break;
					case "KeyUsage":
						// Key usages are appended in document order across all bindings, and
						// duplicates are kept.
						m_lstKeyUsage.Add(objNode.InnerText);
						break;
					case "Status":
						GetStatusElement(objNode);
						break;
				} //... switch
			}
		}

		/// <summary>
		/// Parse the Elements of eIDQuality. </summary>
		/// <param name="xmlNode">
		///            - eIDQuality Element. </param>
		private void GetEidQualityElement(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "CertificateQuality":
						m_strCertificateQuality = objNode.InnerText;
						break;
					case "CSPAssurance":
						m_strCspAssurance = objNode.InnerText;
						break;
				} //... switch
			}
		}

		/// <summary>
		/// Parse the elements of Validation Details. </summary>
		/// <param name="xmlNode">
		///            - Validation Details Element. </param>
		private void GetValidationDetailsElement(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "ValidateScheme":
						m_strValidationScheme = objNode.InnerText;
						break;
					case "ValidateModel":
						m_strValidationModel = objNode.InnerText;
						break;
					case "CertificateRevocationDetails":
						GetCertRevocationDetailElement(objNode);
						break;
					case "ValidationTime":
						if (objNode.InnerText != null)
						{
							// Conversion uses the current culture's date rules. When the element
							// is absent, the field stays DateTime.MinValue.
							m_dtValidationTime = Convert.ToDateTime(objNode.InnerText);
						}
						break;
					case "OCSPNoCache":
						if (objNode.InnerText != null)
						{
							// Only "true" or "false" are accepted, in any case. Absence keeps the
							// default of true set at the field.
							m_boolOcspNoCache = Convert.ToBoolean(objNode.InnerText);
						}
						break;
				} //... switch
			}
		}
		/// <summary>
		/// Parse the elements of Cert Revocation Details. </summary>
		/// <param name="xmlNode">
		///            - CertificateRevocationDetails Element. </param>
		private void GetCertRevocationDetailElement(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "RevocationTimeInstant":
						if (objNode.InnerText != null)
						{
							// When the element is absent, the field stays DateTime.MinValue, so
							// callers cannot tell "no revocation" from a parsed time by the value
							// alone.
							m_dtRevocationTime = Convert.ToDateTime(objNode.InnerText);
						}
						break;
					case "RevocationReason":
						m_strRevocationReason = objNode.InnerText;
						break;
				} //... switch
			}
		}

		/// <summary>
		/// Parse elements of Error Extension Element. </summary>
		/// <param name="xmlNode">
		///            - Error Extension Element. </param>
		private void GetErrorExtensionElement(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "Reason":
						m_strErrorReason = objNode.InnerText;
						break;
					case "Detail":
						m_strErrorDetail = objNode.InnerText;
						// The Detail text must be at least 12 characters long, and characters 7 to
						// 11 (zero-based) must form an integer. For example, a Detail whose
						// characters at those positions are "00042" gives an error code of 42.
						// Shorter text throws ArgumentOutOfRangeException, non-numeric text throws
						// FormatException, and either one leaves Parse.
						m_iErrorCode = Convert.ToInt32(m_strErrorDetail.Substring(7, 5));
						break;
				} //... switch
			}
		}

		/// <summary>
		/// Parse elements of Responder details. </summary>
		/// <param name="xmlNode">
		///            - Responder Details Element. </param>
		private void GetResponderDetailsElement(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "InstanceName":
						m_strResponderName = objNode.InnerText;
						break;
					case "InstanceURI":
						m_strResponderURI = objNode.InnerText;
						break;
					case "ConfigurationVersion":
						m_strResponderConfigurationVersion = objNode.InnerText;
						break;
					case "OCSPCacheingInterval":
						//Zero or one occurance.
						if (objNode.InnerText != null)
						{
							// The text must be an Int32. When the element is absent, the interval
							// stays 0.
							m_intOcspCacheInterval = Convert.ToInt32(objNode.InnerText);
						}
						break;
				} //... switch
			}
		}

		/// <summary>
		/// Parse element of KeyInfo. </summary>
		/// <param name="xmlNode">
		///            - KeyInfo Element. </param>
		private void GetKeyInfoElement(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "KeyName":
						m_strKeyName = objNode.InnerText;
						break;
					case "KeyValue":
						ParseKeyValueElement(objNode);
						break;
					case "SPKIData":
						ParseSPKIDataElement(objNode);
						break;
					case "X509Data":
						ParseX509DataElement(objNode);
						break;
				} //... switch
			}
		}
		/// <summary>
		/// Parse the elements of key value. </summary>
		/// <param name="xmlNode">
		///            - Key Value Element. </param>
		private void ParseKeyValueElement(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					// Only RSA key values are read, and any other key type under KeyValue is
					// ignored.
					case "RSAKeyValue":
						ParseRSAKeyValueElement(objNode);
						break;
				} //... switch
			}
		}

		/// <summary>
		/// Parse the elements of RSAKeyValue. </summary>
		/// <param name="xmlNode">
		///            - KeyInfo Element. </param>
		private void ParseRSAKeyValueElement(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "Modulus":
						// Base64 text is decoded to raw bytes. Invalid Base64 throws
						// FormatException, which propagates out of Parse.
						m_byteArrKeyValueModulus = Convert.FromBase64String(objNode.InnerText);
						break;
					case "Exponent":
						m_byteArrKeyValueExponent = Convert.FromBase64String(objNode.InnerText);
						break;
				} //... switch
			}
		}

		/// <summary>
		/// Parse SPKI elements. </summary>
		/// <param name="xmlNode">
		///            - Key Value Element. </param>
		private void ParseSPKIDataElement(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					// When several SPKISexp elements occur, the last one decoded is kept.
					case "SPKISexp":
						m_byteArrSPKI = Convert.FromBase64String(objNode.InnerText);
						break;
				} //... switch
			}
		}

		/// <summary>
		/// Parse the x509 data elements. </summary>
		/// <param name="xmlNode">
		///            - x509Data Element. </param>
		private void ParseX509DataElement(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "X509Certificate":
						// Certificates, CRLs and OCSP responses are appended in document order, so
						// chain order follows the XML.
						m_lstCertificateChain.Add(Convert.FromBase64String(objNode.InnerText));
						break;
					case "X509CRL":
						m_listByteArrX509CRL.Add(Convert.FromBase64String(objNode.InnerText));
						break;
					case "OCSP":
						m_listByteArrOCSP.Add(Convert.FromBase64String(objNode.InnerText));
						break;
				} //... switch
			}
		}

		/// <summary>
		/// Parse elements of valid, invalid & indeterminate status. </summary>
		/// <param name="xmlNode">
		///            - Status Element. </param>
		private void GetStatusElement(XmlNode xmlNode)
		{
			XmlNodeList objResultChilds = xmlNode.ChildNodes;
			foreach (XmlNode objNode in objResultChilds)
			{
				switch (objNode.LocalName)
				{
					case "ValidReason":
						m_lstValidReason.Add(objNode.InnerText);
						break;
					case "InvalidReason":
						m_lstInvalidReason.Add(objNode.InnerText);
						break;
					case "IndeterminateReason":
						m_lstIndeterminateReason.Add(objNode.InnerText);
						break;
				} //... switch
			}
		}
	}

}
