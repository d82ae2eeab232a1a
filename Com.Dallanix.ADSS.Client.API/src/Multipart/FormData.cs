using System;
using System.Collections;

namespace Com.Dallanix.ADSS.Client.API.Multipart
{
	/// <summary>
	/// One part of a multipart/form-data message: its headers and its body.
	/// </summary>
	public class FormData
	{
		private byte[] m_arrData;
		private Hashtable m_htProperties;

		public FormData(Hashtable a_htProperties, byte[] a_arrData)
		{
			m_htProperties = a_htProperties;
			m_arrData = a_arrData;
		}

		public byte[] GetData()
		{
			return m_arrData;
		}

		/// <summary>
		/// The part headers, keyed by header name as sent.
		/// </summary>
		public Hashtable GetProperties()
		{
			return m_htProperties;
		}

		/// <summary>
		/// The Content-Type header of the part, or null when it has none.
		/// </summary>
		public new String GetType()
		{
			return (String)m_htProperties["Content-Type"];
		}
	}
}
