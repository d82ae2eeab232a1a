using System;
using System.Collections;
using System.IO;

namespace Com.Dallanix.ADSS.Client.API.Multipart
{
	/// <summary>
	/// Writes a multipart/form-data message on an HttpConnection: the message headers first, then
	/// one part per SetParameter call, then Send closes the body and completes the exchange.
	/// </summary>
	public class HttpMultipartComposer : ClientHttpRequest
	{
		public HttpMultipartComposer(HttpConnection a_objConnection) : base(a_objConnection)
		{
		}

		/// <summary>
		/// Sets each table entry as a header of the HTTP message; must be called before any part.
		/// </summary>
		public void SetHeaders(Hashtable a_htHeaders)
		{
			foreach (DictionaryEntry objEntry in a_htHeaders)
			{
				SetHeader((String)objEntry.Key, (String)objEntry.Value);
			}
		}

		public void SetParameter(String a_strName, Hashtable a_htPartHeaders, byte[] a_arrData)
		{
			SetParameter(a_strName, a_htPartHeaders, new MemoryStream(a_arrData));
		}

		public void SetParameter(String a_strName, String a_strFileName, byte[] a_arrData, String a_strContentType)
		{
			SetParameter(a_strName, a_strFileName, new MemoryStream(a_arrData), a_strContentType);
		}

		public void SetParameter(String a_strName, byte[] a_arrData, String a_strContentType)
		{
			SetParameter(a_strName, new MemoryStream(a_arrData), a_strContentType);
		}

		public void SetParameter(String a_strName, String a_strFileName, byte[] a_arrData)
		{
			SetParameter(a_strName, a_strFileName, new MemoryStream(a_arrData));
		}
	}
}
