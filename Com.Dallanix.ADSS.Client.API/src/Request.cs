using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Security;
using System.Security.Cryptography.X509Certificates;

using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.SOAP;
using Com.Dallanix.ADSS.Client.API.Exceptions;

namespace Com.Dallanix.ADSS.Client.API
{
    /// <summary>
    /// Holds the connection, signing and SOAP settings shared by all requests; subclasses build the
    /// XML and parse the response.
    /// </summary>
    public abstract class Request : Message
	{
		/** SOAP Version 1.1 */
		public static string SOAP_VERSION_1_1 = "1.1";
		
		/** SOAP Version 1.2 */
		public static string SOAP_VERSION_1_2 = "1.2";

		public static string	SIGNING_MODE_ENVELOPED		= "ENVELOPED";
		public static string	SIGNING_MODE_ENVELOPING		= "ENVELOPING";
		public static string	SIGNING_MODE_DETACHED		= "DETACHED_INTERNAL";
		
		/** The used authentication type is proxy authentication type. */
		public static int PROXY_AUTHENTICATION = 0;
		/** The used authentication type is server authentication type. */
		public static int SERVER_AUTHENTICATION = 1;

		protected int		m_iAuthType = PROXY_AUTHENTICATION;	// authentication type
		protected int		m_iTimeout = 60;	// 60 sec timeout by default
		/// <summary>
		/// Passed unchanged to the transporter with the timeout in seconds.
		/// </summary>
		protected int		m_iRequestRetries = -1; // no retries by default

		protected string	m_strRequestId;
		protected string	m_strOriginatorId;
		protected string	m_strApplicationName;
		protected string	m_strRespondAddress;
		protected string	m_strSigningMode = SIGNING_MODE_ENVELOPED;
		protected string	m_strSoapVersion = SOAP_VERSION_1_1;

		protected X509Certificate2	m_objRequestSigningKey;
		protected X509Certificate2	m_objSslKey;
		protected string		m_strProxyHost;
		/// <summary>
		/// Read by every SetProxy overload and by XmlSend; the name must stay in step across all of
		/// them.
		/// </summary>
		protected int			m_iPorxyPort;
		protected string		m_strProxyUser;
		protected string		m_strProxyPass;
		protected bool			m_bDigestAuth;

		protected string 		m_strClientPfxPath;
		protected string 		m_strClientPfxPassword;

		protected bool				m_bVerifyResponse;
		protected X509Certificate[]	m_objResponseSigningCertificates;
		
		protected XmlDocument	m_objRequestDoc;

		/** Initialization of Request with Originator ID. 
		 * @param a_strOriginatorId Originator ID of client system.*/
		public Request(string a_strOriginatorId)
		{
			m_strOriginatorId = a_strOriginatorId;
		}

		/** Sets application's name.
		 * @param a_strApplicationName aplication name.*/
		public void SetApplicationName(string a_strApplicationName)
		{
			m_strApplicationName = a_strApplicationName;
		}
		
		/** Resets the request. To create and send a new request of the same 
		 * object instance, reset and set the relevant properties again. */
		public void Reset()
		{
			m_objRequestDoc = null;
		}

		/** Sets respond address if the requester wants to receive response on other address than referal URL.
		 * @param a_strRespondAddress Respond address of the request. */
		public void SetRespondAddress(string a_strRespondAddress)
		{
			m_strRespondAddress = a_strRespondAddress;
		}

		/** Sets the request identifier.
		 * @param a_strRequestID ID of the request. */
		public void SetRequestID(string a_strRequestID)
		{
			m_strRequestId = a_strRequestID;
		}

		/** Sets the certificate used for request signing.
		 * @param a_objRequestSigningKey Request signing certificate.
		 */
		public void SetSigningCredentials(X509Certificate2 a_objRequestSigningKey)
		{
			m_objRequestSigningKey = a_objRequestSigningKey;
		}

		/** Sets the credentials for request signing using certificate stored in a .pfx file.
		 * @param a_strPFXFilePath Path of key in .pfx file.
		 * @param a_strPassword Password of PFX file.
		 * @throws Exception Any exception encountered during establishing secure credentials.
		 */
		public virtual void SetSigningCredentials(string a_strPFXFilePath, string a_strPassword)
		{
			m_objRequestSigningKey = new X509Certificate2(a_strPFXFilePath, a_strPassword);
		}
		
		/** Sets client side private certificate for SSL connection.
		 * @param a_objSslKey Client side private certificate.
		 */
		public void SetSslClientCredentials(X509Certificate2 a_objSslKey)
		{
			m_objSslKey = a_objSslKey;
		}

		/** Sets the credentials for SSL connection using certificate stored in a .pfx file.
		 * @param a_strPFXFilePath Path of key in .pfx file.
		 * @param a_strPassword Password of PFX file.
		 * @throws Exception Any exception encountered during establishing secure credentials.
		 */
		public void SetSslClientCredentials(string a_strPFXFilePath, string a_strPassword)
		{
			m_strClientPfxPath = a_strPFXFilePath;
			m_strClientPfxPassword = a_strPassword;
			// The PFX is loaded into the user key store, not exportable and not persisted; the path
			// and password are kept beside the loaded certificate.
			m_objSslKey = new X509Certificate2(a_strPFXFilePath, a_strPassword, X509KeyStorageFlags.UserKeySet);
		}

		/** Sets proxy parameters.
		 * @param a_strHost Proxy host name.
		 * @param a_iPort Proxy port number.
		 */
		public void SetProxy(string a_strHost, int a_iPort)
		{
			m_strProxyHost = a_strHost;
			m_iPorxyPort = a_iPort;
		}
		
		/** Sets proxy parameters.
		 * @param a_strHost Proxy host name.
		 * @param a_iPort Proxy port number.
		 * @param a_strUserName Proxy username.
		 * @param a_strPassword Proxy password.
		 * @param a_bIsDigest Flag shows if digest authentication to be used or not.
		 */
		public void SetProxy(string a_strHost, int a_iPort, string a_strUserName, string a_strPassword, bool a_bIsDigest)
		{
			m_strProxyHost = a_strHost;
			m_iPorxyPort = a_iPort;
			m_strProxyUser = a_strUserName;
			m_strProxyPass = a_strPassword;
			m_bDigestAuth = a_bIsDigest;
		}

		/** Sets proxy parameters. Method is depricated, restored only for backward compatibility 
		 * @param a_iAuthType Authentication type [PROXY_AUTHENTICATION | SERVER_AUTHENTICATION].
		 * @param a_strProxyHost Proxy host name.
		 * @param a_iProxyPort Proxy port number.
		 * @param a_strProxyUser Proxy username.
		 * @param a_strProxyPassword Proxy password.
		 * @param a_bDigestAuth Flag shows if digest authentication to be used or not.
		 **/
		[Obsolete("Deprecated. As of release 4.8.2, replaced by SetProxy(int a_iAuthType, string a_strProxyHost, int a_iProxyPort, string a_strProxyUser, string a_strProxyPassword, bool a_bDigestAuth)")]
		public void setProxy(int a_iAuthType, string a_strProxyHost, int a_iProxyPort, string a_strProxyUser, 
			string a_strProxyPassword, bool a_bDigestAuth)
		{
			m_iAuthType = a_iAuthType;
			m_strProxyHost = a_strProxyHost;
			m_iPorxyPort = a_iProxyPort;
			m_strProxyUser = a_strProxyUser;
			m_strProxyPass = a_strProxyPassword;
			m_bDigestAuth = a_bDigestAuth;
		}

		/** Sets proxy parameters. 
		 * @param a_iAuthType Authentication type [PROXY_AUTHENTICATION | SERVER_AUTHENTICATION].
		 * @param a_strProxyHost Proxy host name.
		 * @param a_iProxyPort Proxy port number.
		 * @param a_strProxyUser Proxy username.
		 * @param a_strProxyPassword Proxy password.
		 * @param a_bDigestAuth Flag shows if digest authentication to be used or not.
		 **/
		public void SetProxy(int a_iAuthType, string a_strProxyHost, int a_iProxyPort, string a_strProxyUser, 
			string a_strProxyPassword, bool a_bDigestAuth)
		{
			// Delegates to the obsolete overload so both set the authentication type and proxy
			// fields in one place.
			this.setProxy(a_iAuthType, a_strProxyHost, a_iProxyPort, a_strProxyUser, a_strProxyPassword, a_bDigestAuth);
		}

		/** Sets time out of the request.
		 * @param timeout Time out value in seconds
		 */
		public void SetTimeout(int i_timeout)
		{
			m_iTimeout = i_timeout;
		}
		
		/** Sets request retries if the connection not reach the server or server can not process it.
		 * @param a_iRequestRetries Number of retries */
		public void SetRequestRetries(int a_iRequestRetries)
		{
			m_iRequestRetries = a_iRequestRetries;
		}
		
		/** Set signing mode of the request.
		 * @param a_iSigningMode Signing mode (ENVELOPED, ENVELOPING, DETACHED). If no signing mode
		 * is specified the default signing mode will used which is <code> ENVELOPED</code>.
		 */
		public void SetSigningMode(string a_strSigningMode)
		{
			m_strSigningMode = a_strSigningMode;
		}

		/** Set SOAP version. 
		 * @param a_strSoapVersion SOAP Version. Usage<code> Request.SOAP_VERSION_1_2 </code> to make SOAP to be 1.2.
		 * If no SOAP version is specified the default will be used which is <code>SOAP_VERSION_1_1</code> */
		public void SetSoapVersion(string a_strSoapVersion)
		{
			m_strSoapVersion = a_strSoapVersion;
		}
		
		/** Set request to Verify/Not Verify response signature. Use this function with extream care
		 * there is security risk when you do not verify the response signature. a_bVerifyResponse = true
		 * will result in response verification. If no value specified for a_bVerifyResponse response will
		 * not be verified.
		 * @param a_bVerifyResponse If <code> true </code>, response will be verified, other wise response
		 * verification will not happen.
		 */
		public void SetVerifyResponse(bool a_bVerifyResponse)
		{
			m_bVerifyResponse = a_bVerifyResponse;
		}
		
		/** Sends the request for processing. 
		 * @param url URL of the server to direct the request.
		 * @return Response the parsed response.*/
		public virtual Response Send(string url)
		{
			// ToXML runs outside the try block, so failures while building the request reach the
			// caller instead of becoming an error response.
			XmlDocument doc = this.ToXML();
			XmlDocument responseDocument = null;

			try
			{
				responseDocument = this.XmlSend(doc, url);
			}
			catch (System.Exception ex)
			{
				// Transport, signing, SOAP fault and extraction failures are all turned into a
				// response object carrying the exception message.
				return this.ParseResponse(ex.Message, ex);
			}

			return this.ParseResponse(responseDocument);
		}

		protected XmlDocument XmlSend(XmlDocument a_objRequestDocument, string a_strUrl)
		{
			// Signing happens before the document element is placed in the SOAP body, so the body
			// carries the signed element.
			Util.Util.SignDocument(a_objRequestDocument, m_objRequestSigningKey);

			SOAPEnvelope objSoapEnvelope = new SOAPEnvelope();
			objSoapEnvelope.SetSoapVersion(m_strSoapVersion);
			
			SOAPBody objSoapBody = new SOAPBody(a_objRequestDocument.DocumentElement);

			objSoapEnvelope.SetBody(objSoapBody);

			SOAPEnvelope responseObject = SOAP.Transporter.SendRequest(objSoapEnvelope, a_strUrl, m_strProxyHost,
				m_iPorxyPort, m_strProxyUser, m_strProxyPass, m_bDigestAuth, m_iTimeout, m_iRequestRetries, m_objSslKey);

			// GetBody is called here without a null check; the check below only guards building
			// the fault message.
			if (responseObject.GetBody().ContainsFault())
			{
				string sMessage = "Server responded with SOAP Fault";
                if (responseObject.GetBody() != null && responseObject.GetBody().GetFault() != null)
                {
					sMessage = "Server responded with SOAP Fault: " + responseObject.GetBody().GetFault().GetFaultCode()
						+ ": " + responseObject.GetBody().GetFault().GetFaultString();
				}

				// A SOAP fault is reported as ParsingException, which Send turns into an error
				// response.
				throw new ParsingException(sMessage);
			}
			try
			{
				// The response signature is checked only when enabled; otherwise
				// m_objResponseSigningCertificates keeps its earlier value.
				if (m_bVerifyResponse)
				{
					m_objResponseSigningCertificates = responseObject.VerifyEnvelopedDocument();
				}
				XmlElement soapPayLoad = responseObject.GetBody().GetBodyElement();
				// The body's payload element is copied into its own document for ParseResponse.
				return Util.Util.CreateDocument(soapPayLoad);
			}
			catch (System.Exception ex)
			{
				// Verification and extraction failures are wrapped with the inner exception kept.
				throw new System.Exception("Failed to extract response from SOAP Body: " + ex.Message, ex);
			}
		}

		[Obsolete("Deprecated. As of release 4.8.2, replaced by IsRequestModeValid(int a_iRequestMode)")]
		protected bool isRequestModeValid(int a_iRequestMode)
		{
			// Valid modes are 1 to 3 inclusive; 0 and 4 are rejected.
			if (a_iRequestMode >= 1 && a_iRequestMode <= 3)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Delegates to the obsolete method so the range check lives in one place.
		/// </summary>
		protected bool IsRequestModeValid(int a_iRequestMode)
		{
			return this.isRequestModeValid(a_iRequestMode);
		}
		
		/// <summary>
		/// Receives the extracted response document when the exchange succeeds.
		/// </summary>
		protected abstract Response ParseResponse(object _document);
		
		/// <summary>
		/// Receives the error message and exception when sending or extracting fails.
		/// </summary>
		protected abstract Response ParseResponse(string a_strErrorMessage, System.Exception ex);
	}
}
