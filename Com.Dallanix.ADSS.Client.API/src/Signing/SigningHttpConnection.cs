using System.Net;
using Com.Dallanix.ADSS.Client.API.Multipart;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
	/// <summary>
	/// The HttpConnection over the HttpWebRequest of this service.
	/// </summary>
	public class SigningHttpConnection : WebRequestHttpConnection
	{
		public SigningHttpConnection(HttpWebRequest a_objRequest, HttpWebResponse a_objResponse) : base(a_objRequest, a_objResponse)
		{
		}
	}
}
