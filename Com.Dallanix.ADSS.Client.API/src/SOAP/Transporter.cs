namespace Com.Dallanix.ADSS.Client.API.SOAP
{
	using System;
	using Com.Dallanix.ADSS.Client.API.Transporter;
	using System.IO;
    using System.Security.Cryptography.X509Certificates;

	/// <summary>
	/// Utility class that can be used to send SOAP requests to a
	/// remote service.
	/// </summary>
	/// <version>3.0</version>
	public class Transporter
	{
		/// <summary>
		/// Dispatches a SOAP request to the service and returns a SOAP
		/// response.
		/// </summary>
		/// <param name="a_objRequest">SOAP request object</param>
		/// <param name="a_strURL">URL of the service</param>
		/// <param name="a_strProxyHost">proxy host name or address</param>
		/// <param name="a_iProxyPort">proxy port number</param>
		/// <param name="a_strProxyUser">proxy user name</param>
		/// <param name="a_strProxyPassword">password for proxy user name</param>
		/// <param name="a_bDigestAuth">proxy authentication type</param>
		/// <param name="a_iTimeout">connection timeout of service</param>
		/// <param name="a_sslKey">SSL client authentication key</param>
		/// <returns>SOAP response object from the service</returns>
		public static SOAPEnvelope SendRequest(SOAPEnvelope a_objRequest, string a_strURL,
			string a_strProxyHost, int a_iProxyPort, string a_strProxyUser,
			string a_strProxyPassword, bool a_bDigestAuth, int a_iTimeout, X509Certificate2 a_sslKey)
		{
            // -1 means "not set", so the transporter keeps its default retry count.
            return SendRequest(a_objRequest, a_strURL, a_strProxyHost, a_iProxyPort, a_strProxyUser,
                               a_strProxyPassword, a_bDigestAuth, a_iTimeout, -1, a_sslKey);
		}

		/// <summary>
		/// Dispatches a SOAP request to the service and returns a SOAP
		/// response.
		/// </summary>
		/// <param name="a_objRequest">SOAP request object</param>
		/// <param name="a_strURL">URL of the service</param>
		/// <param name="a_strProxyHost">proxy host name or address</param>
		/// <param name="a_iProxyPort">proxy port number</param>
		/// <param name="a_strProxyUser">proxy user name</param>
		/// <param name="a_strProxyPassword">password for proxy user name</param>
		/// <param name="a_bDigestAuth">proxy authentication type</param>
		/// <param name="a_iTimeout">connection timeout of service</param>
		/// <param name="a_iConnectionRetries">Number of connection retries</param>
		/// <param name="a_sslKey">SSL client authentication key</param>
		/// <returns>SOAP response object from the service</returns>
		public static SOAPEnvelope SendRequest(SOAPEnvelope a_objRequest, string a_strURL,
            string a_strProxyHost, int a_iProxyPort, string a_strProxyUser,
            string a_strProxyPassword, bool a_bDigestAuth, int a_iTimeout,
            int a_iConnectionRetries, X509Certificate2 a_sslKey)
		{
			HTTPTransporter http = new HTTPTransporter(a_strURL);
			http.SetRequestMethod(HTTPTransporter.POST);
			http.SetContentType("text/xml");
			// Proxy credentials are passed only when a user name is given. A proxy host with a
			// null user uses an unauthenticated proxy.
			if(a_strProxyHost != null)
			{
				if(a_strProxyUser != null)
				{
					http.SetProxy(a_strProxyHost, a_iProxyPort, a_strProxyUser, 
						a_strProxyPassword, a_bDigestAuth);
				}
				else
				{
					http.SetProxy(a_strProxyHost, a_iProxyPort);
				}
			}
			if(a_sslKey != null)
			{
				http.SetSslClientCredentials(a_sslKey);
			}
			if (a_iConnectionRetries != -1)
			{
				http.setConnectionRetries(a_iConnectionRetries);
			}
			MemoryStream msRequest = new MemoryStream();
			a_objRequest.Publish(msRequest);

			// ReadStream is given the stream right after Publish wrote to it, so the request body
			// depends on how ReadStream treats the current position.
			byte[] rspBody = Util.Util.ReadStream(msRequest);
			msRequest.Close();
			// The timeout is in seconds; HTTPTransporter multiplies it by 1000.
			http.SetTimeout(a_iTimeout);

			int code = http.Send(rspBody);
			// Only HTTP 200 is parsed as a SOAP response. Any other code reaching here becomes a
			// generic exception. Error statuses usually make GetResponse throw inside Send before
			// this point, so a SOAP fault sent with status 500 arrives as a WebException, not as a
			// SOAPFault.
			if(code == HTTPTransporter.OK)
			{
				byte[] body = http.GetResponseBody();
				MemoryStream msResponse = new MemoryStream(body);

				SOAPEnvelope objResponse = new SOAPEnvelope(msResponse);
				msResponse.Flush();
				msResponse.Close();

				return objResponse;
			}
			else
			{
				throw new Exception("Received HTTP Error Code : " + code);
			}
		}
	}
}
