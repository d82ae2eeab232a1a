using System;
using System.IO;
using System.Net;

namespace Com.Dallanix.ADSS.Client.API.Multipart
{
	/// <summary>
	/// Adapts an HttpWebRequest and its reply to HttpConnection: headers and body go to the
	/// request, GetHeader and GetInputStream read the reply, which is fetched on first use.
	/// </summary>
	public class WebRequestHttpConnection : HttpConnection, IDisposable
	{
		private HttpWebRequest m_objRequest;
		private HttpWebResponse m_objResponse;

		public WebRequestHttpConnection(HttpWebRequest a_objRequest, HttpWebResponse a_objResponse)
		{
			m_objRequest = a_objRequest;
			m_objResponse = a_objResponse;
		}

		public void SetHeader(String a_strKey, String a_strValue)
		{
			// Content-Type must be set through the property; Headers.Add throws for it.
			if (a_strKey.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
			{
				m_objRequest.ContentType = a_strValue;
				return;
			}
			m_objRequest.Headers.Add(a_strKey, a_strValue);
		}

		private HttpWebResponse GetResponse()
		{
			if (m_objResponse == null)
			{
				m_objResponse = (HttpWebResponse)m_objRequest.GetResponse();
			}
			return m_objResponse;
		}

		public String GetHeader(String a_strKey)
		{
			return GetResponse().Headers.Get(a_strKey);
		}

		public Stream GetInputStream()
		{
			return GetResponse().GetResponseStream();
		}

		public Stream GetOutputStream()
		{
			return m_objRequest.GetRequestStream();
		}

		public void Dispose()
		{
			if (m_objResponse != null)
			{
				m_objResponse.Close();
			}
		}
	}
}
