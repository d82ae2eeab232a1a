namespace Com.Dallanix.ADSS.Client.API.Transporter
{
	using System;
	using System.Net;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using System.Collections.Generic;
    using System.Collections;

    /// <summary>
	/// Class that provides the basic transport functionality needed to
	/// support the XML Web Services.
	/// </summary>
	/// <version>3.0</version>
	public class HTTPTransporter : Transporter
	{
		/// <summary>HTTP request method</summary>
		public static string        GET = "GET";
		/// <summary>HTTP request method</summary>
		public static string        POST = "POST";
		/// <summary>HTTP response code</summary>
		public static int           OK = 200;
		/// <summary>HTTP response code</summary>
		public static int           BAD_REQUEST = 400;
		/// <summary>HTTP response code</summary>
		public static int           UNAUTHORIZED = 401;
		/// <summary>HTTP response code</summary>
		public static int           FORBIDDEN = 403;
		/// <summary>HTTP response code</summary>
		public static int           NOT_FOUND = 404;
		/// <summary>HTTP response code</summary>
		public static int           REQUEST_TIMEOUT = 408;
		/// <summary>HTTP response code</summary>
		public static int           INTERNAL_SERVER_ERROR = 500;
		/// <summary>HTTP response code</summary>
		public static int           SERVICE_UNAVAILABLE = 503;
		/// <summary>Authentication type</summary>
        public static int           PROXY_AUTHENTICATION = 0;
        /// <summary>Authentication type</summary>
		public static int           SERVER_AUTHENTICATION = 1;

		/// <summary>
		/// Defaults: POST, text/xml and a 60-second timeout, used when no setter is called.
		/// </summary>
		private string				requestMethod = POST;
		private string				contentType = "text/xml";
		private int					timeOut = 60;
		/// <summary>
		/// proxyAuthType, digest and m_iConnectionRetries are stored and returned but never read by
		/// Send.
		/// </summary>
		private int					proxyAuthType = PROXY_AUTHENTICATION;
		private string				proxyHost = null;
		private int					proxyPort = 0;
        private string				proxyUserName = null;
        private string				proxyUserPassword = null;
        private bool				digest = false;
        private string              serverURL;
        private X509Certificate2    sslX509Certificate2;

        private string              m_strGetUriString;

		private int m_iConnectionRetries;
		/// <summary>
		/// this is the response body if any returned from the service.
		/// </summary>
		private byte[]				responseBody;
        /// <summary>
		/// this is the request body used for sending.
		/// </summary>
        private byte[] requestBody;

        /// <summary>
		/// request headers.
		/// </summary>
        private Dictionary<String, String> m_objRequestHeaders = new Dictionary<String, String>();

        /// <summary>
        /// adds a request header.
        /// </summary>
        /// <param name="a_strKey">header name</param>
        /// <param name="a_strValue">header value</param>
        public void setRequestHeader(String a_strKey, String a_strValue)
        {
            // Dictionary.Add throws on a duplicate key. Null keys or values are skipped silently.
            if(a_strKey != null && a_strValue != null)
                m_objRequestHeaders.Add(a_strKey, a_strValue);
        }

        /// <summary>
        /// The HTTP request message.
        /// </summary>
        private HTTPMessage m_objHttpRequestMessage;

        /// <summary>
        /// The HTTP response message.
        /// </summary>
        private HTTPMessage m_objHttpResponseMessage;

        /// <summary>
		/// response headers.
		/// </summary>
        private Dictionary<String, String> m_objResponseHeaders = new Dictionary<String, String>();

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="serverURL">server URL</param>
		public HTTPTransporter(string serverURL)
		{
			this.serverURL = serverURL;
		}

        /// <summary>
        /// setter for request headers.
        /// </summary>
        /// <param name="a_objHeaders">request headers</param>
        public void setRequestHeaders(Dictionary<String, String> a_objHeaders)
        {
            m_objRequestHeaders = a_objHeaders;
        }

        /// <summary>
        /// Set the GET URI string e.g. ?SigningTime=01-01-2012 11:23:33 to be used for Adss Sign Request created by GET
        /// method
        /// </summary>
        /// <param name="a_strGetUriString">URI string containing the attributes in name value pair format i.e. name=value</param>
        public void setGetUriString(String a_strGetUriString)
        {
            m_strGetUriString = a_strGetUriString;
        }

        /// <summary>
        /// Get Uri strin to be used by the Adss Sign request created by GET method
        /// </summary>
        /// <returns></returns>
        public String getGetUriString()
        {
            return m_strGetUriString;
        }

		/// <summary>
		/// Send the HTTP request.
		/// </summary>
		/// <param name="a_byteArrRequest">HTTP request body</param>
		/// <returns>HTTP response code</returns>
		public int Send(byte[] a_byteArrRequest)
		{
            // A message built this way has null headers, so only headers set through
            // setRequestHeader or setRequestHeaders are sent.
            return Send(new HTTPMessage(null, a_byteArrRequest));
		}

        /// <summary>
        /// Send the HTTP request.
        /// </summary>
        /// <param name="webMessage">HTTP request web message</param>
        /// <returns>HTTP response code</returns>
        public int Send(HTTPMessage webMessage)
        {
            bool isHttps = false;
            int responseCode = INTERNAL_SERVER_ERROR;

            HttpWebResponse objectWebResponse = null;

            try
            {
                m_objHttpRequestMessage = webMessage;
                /* get the HTTP request headers: those set through setRequestHeader or
                 * setRequestHeaders, and the message's own, which win for the same name
                 */
                Dictionary<String, String> objRequestHeaders = new Dictionary<String, String>();
                foreach (Dictionary<String, String> headers in new Dictionary<String, String>[] { m_objRequestHeaders, webMessage.GetHeaders() })
                {
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> entry in headers)
                        {
                            objRequestHeaders[entry.Key] = entry.Value;
                        }
                    }
                }
                /* get the HTTP request body
                 */
                requestBody = webMessage.GetBody();

                // Check whether parameters have been setup correctly
                if (requestBody == null)
                {
                    throw new Exception("Http Request body is not set.");
                }

                if (requestBody.Length <= 0)
                {
                    throw new Exception("Http Request body is not set.");
                }

                if (String.IsNullOrEmpty(contentType))
                {
                    throw new Exception("Http Request content type is not set.");
                }

                if (String.IsNullOrEmpty(serverURL))
                {
                    throw new Exception("Http/Https server url is not present.");
                }

                // The method is compared by reference with the GET and POST fields. A string with
                // the same text built at runtime is not equal here and is rejected.
                if ((requestMethod != GET) && (requestMethod != POST))
                {
                    throw new Exception("Http Request method is not supported.");
                }

                // HTTPS is detected from the URL prefix, case-insensitively. The client
                // certificate is attached only for HTTPS URLs.
                if (serverURL.ToLower().StartsWith("https"))
                {
                    isHttps = true;
                }
                // Create the web request; a GET goes to the server URL followed by the GET URI string.
                HttpWebRequest webRequest = (HttpWebRequest) WebRequest.Create(requestMethod == GET && m_strGetUriString != null ? serverURL + m_strGetUriString : serverURL);

                // Set request method
                webRequest.Method = requestMethod;
                webRequest.ContentType = contentType;
                // Disabling Expect: 100-continue sends the body straight away. Without it, the
                // client waits for a 100 Continue response that some servers or proxies never
                // send.
                webRequest.ServicePoint.Expect100Continue = false;

                /* set the HTTP request headers
                 */
                foreach (KeyValuePair<string, string> entry in objRequestHeaders)
                {                     
                    // These headers must be set through their properties, because
                    // HttpWebRequest.Headers.Add throws for restricted headers. A Content-Type
                    // header here overrides the one set with SetContentType.
                    if (entry.Key.Equals("Content-Type"))
                    {
                        webRequest.ContentType = entry.Value;
                    }
                    else if (entry.Key.Equals("Content-Length"))
                    {
                        // long.Parse throws on a value that is not a number. A Content-Length
                        // that does not match the body makes the write fail.
                        webRequest.ContentLength = long.Parse(entry.Value);
                    }
                    else if (entry.Key.Equals("User-Agent"))
                    {
                        webRequest.UserAgent = entry.Value;
                    }                       
                    else
                    {
                        /*if there is any other header add it to the request, we need one in 
                         * httpsoapv1.2 which is SOAPAction 
                         */
                        webRequest.Headers.Add(entry.Key, entry.Value);
                    }
                }

                /* Proxy setting if any
                 */
                if (!String.IsNullOrEmpty(proxyHost))
                {
                    WebProxy proxy = new WebProxy();
                    // The proxy is always reached over plain http, on port 0 unless a port was
                    // set. A host that includes a scheme makes this URI invalid.
                    string clientUrl = "http://" + proxyHost + ":" + proxyPort;
                    Uri newUri = new Uri(clientUrl);
                    proxy.Address = newUri;

                    if (!String.IsNullOrEmpty(proxyUserName))
                    {
                        proxy.Credentials = new NetworkCredential(proxyUserName, proxyUserPassword);
                    }
                    webRequest.Proxy = proxy;
                }

                // Example: the default of 60 gives 60000 ms. A value above int.MaxValue / 1000
                // overflows; a negative value other than -1 makes the setter throw.
                webRequest.Timeout = timeOut * 1000; // timeout is in millisec.
                /* if the request is https SSL enabled then add the client SSl Credentials created on established
                  * connection between client and server , these credentials will be used later to get all requests
                  * send to https enabled server
                 */
                if (isHttps && sslX509Certificate2 != null)
                {
                    webRequest.ClientCertificates.Add(sslX509Certificate2);
                }

                // Setup content
                /* construct the http/https request 
                 */
                // A GET carries no content body.
                if (requestMethod == POST)
                {
                    BinaryWriter objBw = new BinaryWriter(webRequest.GetRequestStream());
                    objBw.Write(webMessage.GetBody());
                    objBw.Close();
                }

                // Retrieve web response and check for success.
                /* get the https web response from the web server
                 */
                objectWebResponse = (HttpWebResponse) webRequest.GetResponse();
                // GetHashCode of an enum returns its underlying value, so this gives the numeric
                // status code, such as 200. Statuses of 400 and above usually throw from
                // GetResponse first and are rethrown by the catch.
                responseCode = objectWebResponse.StatusCode.GetHashCode();
                if (responseCode == OK)
                {
                    /* get the response headers from the http/https response sent by the server;
                     * each response gets its own dictionary, so the same transporter can send again
                     */
                    m_objResponseHeaders = new Dictionary<String, String>();
                    if (objectWebResponse.Headers != null)
                    {
                        ICollection headers = objectWebResponse.Headers.Keys;
                        foreach (String strKey in headers)
                        {
                            String strValue = objectWebResponse.Headers.Get(strKey);
                            m_objResponseHeaders.Add(strKey, strValue);
                        }
                    }
                    /* get the reponse body of the message
                     */
                    BinaryReader objBinaryReader = new BinaryReader(objectWebResponse.GetResponseStream());
                    if (objectWebResponse.ContentLength > 0)
                    {
                        // A body larger than the declared length is cut at that length. If the
                        // stream ends early, fewer bytes are returned without an error.
                        responseBody = objBinaryReader.ReadBytes(int.Parse(objectWebResponse.ContentLength.ToString()));
                    }
                    else
                    {
                        // With no Content-Length, for example a chunked response, the body is read
                        // to its end.
                        responseBody = Util.Util.ReadStreamBytes(objBinaryReader.BaseStream);
                    }
                    objBinaryReader.Close();
                    m_objHttpResponseMessage = new HTTPMessage(m_objResponseHeaders, responseBody);
                }
            }
            catch (Exception e)
            {
                // The message is written to the console before rethrowing. "throw e" resets the
                // stack trace to this line.
                Console.WriteLine(e.Message);
                
                // Rethrow the exception
                throw e;
            }
            finally
            {
                // Closing the response releases its connection, whatever its status and whether
                // or not its body was read.
                if (objectWebResponse != null)
                {
                    objectWebResponse.Close();
                }
            }
            /* return the http/https response code which can be 200 or 400 or 500 etc
             */
            return responseCode;
        }

        /// <summary>
        /// Gets the HTTP request.
        /// </summary>
        /// <returns>HTTP request message</returns>
        public HTTPMessage GetRequest()
        {
            return m_objHttpRequestMessage;
        }

        /// <summary>
        /// Gets the HTTP response.
        /// </summary>
        /// <returns>HTTP response message</returns>
        public HTTPMessage GetResponse()
        {
            return m_objHttpResponseMessage;
        }

		/// <summary>
		/// Pass proxy server, port if HTTP connection needs to be routed
		/// through some proxy.
		/// </summary>
		/// <param name="a_strHost">proxy host name or address</param>
		/// <param name="a_iPort">proxy port number</param>
		public void SetProxy(string a_strHost, int a_iPort)
		{
			proxyHost = a_strHost;
			proxyPort = a_iPort;
		}
		
		/// <summary>
		/// Setup proxy host, port, authentication type if required.
		/// </summary>
		/// <param name="a_strHost">proxy host name or address</param>
		/// <param name="a_iPort">proxy port number</param>
		/// <param name="a_strUserName">proxy user name</param>
		/// <param name="a_strPassword">password for proxy user name</param>
		/// <param name="a_bIsDigest">should digest authentication be used or not</param>
		public void SetProxy(string a_strHost, int a_iPort,
			string a_strUserName, string a_strPassword,
			bool a_bIsDigest)
		{
			proxyHost = a_strHost;
			proxyPort = a_iPort;
			proxyUserName = a_strUserName;
			proxyUserPassword = a_strPassword;
			digest = a_bIsDigest;
		}

		/// <summary>
		/// Setup proxy host, port, authentication type if required.
		/// </summary>
		/// <param name="a_iAuthType">authentication type, use constants defined in this class</param>
		/// <param name="a_strHost">proxy host name or address</param>
		/// <param name="a_iPort">proxy port number</param>
		/// <param name="a_strUserName">proxy user name</param>
		/// <param name="a_strPassword">password for proxy user name</param>
		/// <param name="a_bIsDigest">should digest authentication be used or not</param>
		public void SetProxy(int a_iAuthType, string a_strHost, int a_iPort,
			string a_strUserName, string a_strPassword,
			bool a_bIsDigest)
		{
            proxyAuthType = a_iAuthType;
            proxyHost = a_strHost;
            proxyPort = a_iPort;
            proxyUserName = a_strUserName;
            proxyUserPassword = a_strPassword;
            digest = a_bIsDigest;
		}

		/// <summary>
		/// Property to set the ContentType of the client request message.
		/// </summary>
		/// <param name="contentType">ContentType of the message</param>
        public void SetContentType(string contentType)
		{
			this.contentType = contentType;
		}

		/// <summary>
		/// Property to set the client HTTP request method.
		/// </summary>
		/// <param name="requestMethod">Request method to use to send the message</param>
		public void SetRequestMethod(string requestMethod)
		{
			this.requestMethod = requestMethod;
		}

        /// <summary>
        /// Property to set the HTTP connection timeout
        /// </summary>
        /// <param name="timeOut">Timeout value</param>
        public void SetTimeout(int timeOut)
        {
            this.timeOut = timeOut;
        }

        /// <summary>
        /// set the number of http connection retries.
        /// </summary>
        /// <param name="a_iConnectionRetries"></param>
		public void setConnectionRetries(int a_iConnectionRetries)
		{
			m_iConnectionRetries = a_iConnectionRetries;
		}

		/// <summary>
		/// Property to set the SSL client authentication credentials to
		/// be used for mutual SSL.
		/// </summary>
		/// <param name="sslPfxPath">path of the PFX file</param>
		/// <param name="sslPfxPassword">password for PFX file</param>
		public void SetSslClientCredentials(string sslPfxPath, string sslPfxPassword)
		{
            // The PFX file is loaded right away, so a wrong path or password throws here rather
            // than in Send.
            sslX509Certificate2 = new X509Certificate2(sslPfxPath, sslPfxPassword);
		}

		/// <summary>
		/// Property to set the SSL client authentication credentials to
		/// be used for mutual SSL.
		/// </summary>
        public void SetSslClientCredentials(X509Certificate2 sslX509Certificate2)
		{
			this.sslX509Certificate2 = sslX509Certificate2;
		}

		/// <summary>
		/// Getter for content type of message.
		/// </summary>
		/// <returns>the content type</returns>
		public string GetContentType()
		{
			return contentType;
		}

		/// <summary>
		/// Getter for request method.
		/// </summary>
		/// <returns>the request method</returns>
		public string GetRequestMethod()
		{
			return requestMethod;
		}

		/// <summary>
		/// Getter for URL of the service endpoint.
		/// </summary>
		/// <returns>the service url</returns>
		public string GetServerURL()
		{
			return serverURL;
		}

		/// <summary>
		/// Getter for connectiont timeout.
		/// </summary>
		/// <returns>the timeout value</returns>
		public int GetTimeout()
		{
			return timeOut;
		}

		/// <summary>
		/// Getter for proxy hostname.
		/// </summary>
		/// <returns>the proxy host</returns>
		public string GetProxyHost()
		{
			return proxyHost;
		}

		/// <summary>
		/// Getter for proxy port.
		/// </summary>
		/// <returns>the proxy port</returns>
		public int GetProxyPort()
		{
			return proxyPort;
		}

        /// <summary>
        /// getter for request headers.
        /// </summary>
        /// <returns>request headers</returns>
        public Dictionary<String, String> GetRequestHeaders()
        {
            return m_objRequestHeaders;
        }

        /// <summary>
        /// getter for response headers.
        /// </summary>
        /// <returns>response headers</returns>
        public Dictionary<String, String> GetResponseHeaders()
        {
            return m_objResponseHeaders;
        }

		/// <summary>
		/// Getter for proxy user name.
		/// </summary>
		/// <returns>the user name</returns>
		public string GetProxyUserName()
		{
			return proxyUserName;
		}

		/// <summary>
		/// Getter for proxy user password.
		/// </summary>
		/// <returns>the password</returns>
		public string GetProxyUserPassword()
		{
			return proxyUserPassword;
		}

		/// <summary>
		/// Getter for proxy authentication type.
		/// </summary>
		/// <returns>the authentication type</returns>
		public bool IsDigestAuthentication()
		{
			return digest;
		}

		/// <summary>
		/// Get the response body if any returned by the service.
		/// </summary>
		/// <returns>Response body</returns>
		public byte[] GetResponseBody()
		{
			return responseBody;
		}

        /// <summary>
		/// Get the request body.
		/// </summary>
		/// <returns>request body</returns>
		public byte[] GetRequestBody()
		{
			return requestBody;
		}
	}
}
