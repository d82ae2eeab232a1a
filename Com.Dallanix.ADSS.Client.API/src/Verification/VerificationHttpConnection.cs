using System.Net;
using Com.Dallanix.ADSS.Client.API.Multipart;

namespace Com.Dallanix.ADSS.Client.API.Verification
{
	/// <summary>
	/// The HttpConnection over the HttpWebRequest of this service.
	/// </summary>
	public class VerificationHttpConnection : WebRequestHttpConnection
	{
		public VerificationHttpConnection(HttpWebRequest a_objRequest, HttpWebResponse a_objResponse) : base(a_objRequest, a_objResponse)
		{
		}
	}
}
