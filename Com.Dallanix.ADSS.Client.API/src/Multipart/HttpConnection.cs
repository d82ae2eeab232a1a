namespace Com.Dallanix.ADSS.Client.API.Multipart
{
	/// <summary>
	/// Http connection
	/// </summary>
	/// <since>ADSS 5.5</since>
	public interface HttpConnection
	{
		/// <summary>
		/// Set header for connection
		/// </summary>
		/// <param name="a_strKey">the header name</param>
		/// <param name="a_strValue">the header value</param>
		void SetHeader(string a_strKey, string a_strValue);
		/// <summary>
		/// Get header value for a key
		/// </summary>
		/// <param name="a_strKey">header key</param>
		/// <returns>header value</returns>
		string GetHeader(string a_strKey);
		/// <summary>
		/// Read in stream of a response of a request
		/// </summary>
		/// <returns>in stream</returns>
		System.IO.Stream GetInputStream();
		/// <summary>
		/// Get out stream of a request
		/// </summary>
		/// <returns>out stream of a request</returns>
		System.IO.Stream GetOutputStream();
	}
}
