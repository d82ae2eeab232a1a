using System.Collections.Generic;
using Com.Dallanix.ADSS.Client.API.Multipart;
using System.Security.Cryptography.X509Certificates;
namespace Com.Dallanix.ADSS.Client.API.Transporter
{
	/// <summary>
	/// To send / receive request HTTP messages.
	/// </summary>
	/// <since>ADSS 4.2</since>
	public interface Transporter
	{
		/// <summary>
		/// Set proxy server for http
		/// </summary>
		/// <param name="a_strHost">proxy server host</param>
		/// <param name="a_iPort">proxy server port</param>
		/// <since>ADSS 6.5</since>
		void SetProxy(string a_strHost, int a_iPort);
		/// <summary>
		/// Sets the proxy.
		/// </summary>
		/// <param name="a_strHost">The host of Proxy defined.</param>
		/// <param name="a_iPort">The port of Proxy defined.</param>
		/// <param name="a_strUserName">The Username of Proxy defined.</param>
		/// <param name="a_strPassword">The Password of Proxy defined.</param>
		/// <param name="a_bIsDigest">if set to <c>true</c> Digest type authentication is used.</param>
		/// <exception cref="System.Exception"></exception>
		/// <since>EE 5.5</since>
		void SetProxy(string a_strHost, int a_iPort, string a_strUserName, string a_strPassword, bool a_bIsDigest);
		/// <summary>
		/// Sets the proxy with authentication type with permitted value output Multipart.IBasicCredentialModel.AuthType
		/// </summary>
		/// <param name="a_iAuthType">authentication type (NTLM, Basic, Digest)</param>
		/// <param name="a_strHost">proxy server</param>
		/// <param name="a_iPort">proxy port</param>
		/// <param name="a_strUserName">proxy username</param>
		/// <param name="a_strPassword">proxy password</param>
		/// <param name="a_bIsDigest">if it is digest authentication</param>
		/// <since>5.5</since>
		void SetProxy(int a_iAuthType, string a_strHost, int a_iPort, string a_strUserName, string a_strPassword, bool a_bIsDigest);
		/// <summary>
		/// Sets the client timeout.
		/// </summary>
		/// <param name="timeOut">The time out.</param>
		void SetTimeout(int timeOut);
		/// <summary>
		/// Set authentication certificate for one way of SSL
		/// <para>(need to set this only for server two way SSL)</para>
		/// </summary>
		/// <param name="sslX509Certificate2">X.509 certificate 2</param>
		/// <since>5.5</since>
		void SetSslClientCredentials(X509Certificate2 sslX509Certificate2);
		/// <summary>
		/// Set authentication certificate for one way of SSL
		/// <para>(need to set this only for server two way SSL)</para>
		/// </summary>
		/// <param name="sslPfxPath">path of pfx file</param>
		/// <param name="sslPfxPassword">password of pfx file</param>
		/// <since>5.5</since>
		void SetSslClientCredentials(string sslPfxPath, string sslPfxPassword);
		/// <summary>
		/// Gets the server URL.
		/// </summary>
		/// <returns>The server URL.</returns>
		string GetServerURL();
		/// <summary>
		/// Gets the timeout.
		/// </summary>
		/// <returns>The timeout.</returns>
		int GetTimeout();
		/// <summary>
		/// Gets the proxy host.
		/// </summary>
		/// <returns>The proxy host.</returns>
		string GetProxyHost();

		/// <summary>
		/// Gets the proxy port.
		/// </summary>
		/// <returns>The proxy port.</returns>
		int GetProxyPort();

		/// <summary>
		/// Gets the response body.
		/// </summary>
		/// <returns>The response body.</returns>
		byte[] GetResponseBody();

		/// <summary>
		/// Gets the request body.
		/// </summary>
		/// <returns>The request body.</returns>
		byte[] GetRequestBody();

		/// <summary>
		/// Gets the request headers.
		/// </summary>
		/// <returns>The request headers.</returns>
		Dictionary<string, string> GetRequestHeaders();

		/// <summary>
		/// Gets the response headers.
		/// </summary>
		/// <returns>The response headers.</returns>
		Dictionary<string, string> GetResponseHeaders();

		/// <summary>
		/// Gets the name of the proxy user.
		/// </summary>
		/// <returns>The proxy user name.</returns>
		string GetProxyUserName();

		/// <summary>
		/// Gets the proxy user password.
		/// </summary>
		/// <returns>The proxy user password.</returns>
		string GetProxyUserPassword();

		/// <summary>
		/// Return True if proxy uses Digest Authentication.
		/// </summary>
		/// <returns>The is digest authentication.</returns>
		bool IsDigestAuthentication();

		/// <summary>
		/// Gets the response.
		/// </summary>
		/// <returns>The response.</returns>
		HTTPMessage GetResponse();

		/// <summary>
		/// Gets the request.
		/// </summary>
		/// <returns>The request.</returns>
		HTTPMessage GetRequest();

	}
}
