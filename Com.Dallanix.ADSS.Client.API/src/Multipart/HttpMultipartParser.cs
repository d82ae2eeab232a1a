using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Com.Dallanix.ADSS.Client.API.Multipart
{
	/// <summary>
	/// Reads a multipart/form-data message from an HttpConnection. The boundary comes from the
	/// Content-Type header and the whole body is read and split into parts in the constructor,
	/// so the connection may be closed afterwards; message headers are still read from it.
	/// </summary>
	public class HttpMultipartParser
	{
		private HttpConnection m_objConnection;
		private Hashtable m_htFormData = new Hashtable();
		private List<FormData> m_lstFormData = new List<FormData>();

		public HttpMultipartParser(HttpConnection a_objConnection)
		{
			m_objConnection = a_objConnection;
			String strContentType = a_objConnection.GetHeader("Content-Type");
			int iIndex = strContentType == null ? -1 : strContentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (iIndex < 0)
			{
				throw new Exception("Response is not multipart: " + strContentType);
			}
			String strBoundary = strContentType.Substring(iIndex + 9).Split(';')[0].Trim().Trim('"');

			MemoryStream objBody = new MemoryStream();
			// closing the reply once it is read gives its connection back for the next request
			using (Stream objInput = a_objConnection.GetInputStream())
			{
				objInput.CopyTo(objBody);
			}
			Parse(objBody.ToArray(), Encoding.ASCII.GetBytes("--" + strBoundary));
		}

		private void Parse(byte[] a_arrBody, byte[] a_arrDelimiter)
		{
			int iPos = IndexOf(a_arrBody, a_arrDelimiter, 0);
			while (iPos >= 0)
			{
				iPos += a_arrDelimiter.Length;
				// "--" after the delimiter closes the message
				if (iPos + 1 < a_arrBody.Length && a_arrBody[iPos] == '-' && a_arrBody[iPos + 1] == '-')
				{
					break;
				}
				int iNext = IndexOf(a_arrBody, a_arrDelimiter, iPos);
				if (iNext < 0)
				{
					break;
				}
				int iHeaderEnd = IndexOf(a_arrBody, Encoding.ASCII.GetBytes("\r\n\r\n"), iPos);
				String strHeaders = Encoding.UTF8.GetString(a_arrBody, iPos, iHeaderEnd - iPos);
				int iDataStart = iHeaderEnd + 4;
				// the CRLF before the next delimiter belongs to the delimiter
				int iDataLength = Math.Max(0, iNext - 2 - iDataStart);
				byte[] arrData = new byte[iDataLength];
				Array.Copy(a_arrBody, iDataStart, arrData, 0, iDataLength);

				Hashtable htProperties = new Hashtable();
				String strName = null;
				foreach (String strLine in strHeaders.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
				{
					int iColon = strLine.IndexOf(':');
					if (iColon < 0)
					{
						continue;
					}
					String strKey = strLine.Substring(0, iColon).Trim();
					String strValue = strLine.Substring(iColon + 1).Trim();
					htProperties[strKey] = strValue;
					int iName = strValue.IndexOf("name=\"");
					if (strKey.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase) && iName >= 0)
					{
						strName = strValue.Substring(iName + 6, strValue.IndexOf('"', iName + 6) - iName - 6);
					}
				}

				FormData objFormData = new FormData(htProperties, arrData);
				m_lstFormData.Add(objFormData);
				m_htFormData[strName ?? m_lstFormData.Count.ToString()] = objFormData;
				iPos = iNext;
			}
		}

		private static int IndexOf(byte[] a_arrData, byte[] a_arrPattern, int a_iStart)
		{
			for (int i = a_iStart; i <= a_arrData.Length - a_arrPattern.Length; i++)
			{
				int j = 0;
				while (j < a_arrPattern.Length && a_arrData[i + j] == a_arrPattern[j])
				{
					j++;
				}
				if (j == a_arrPattern.Length)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// A header of the message, or null when it has none.
		/// </summary>
		public String GetHeader(String a_strName)
		{
			return m_objConnection.GetHeader(a_strName);
		}

		/// <summary>
		/// The body of the part with this name, or null when there is none.
		/// </summary>
		public byte[] GetData(String a_strPartName)
		{
			FormData objFormData = (FormData)m_htFormData[a_strPartName];
			return objFormData == null ? null : objFormData.GetData();
		}

		/// <summary>
		/// The parts keyed by name.
		/// </summary>
		public Hashtable GetAllFormData()
		{
			return m_htFormData;
		}

		/// <summary>
		/// The parts in the order they came.
		/// </summary>
		public List<FormData> GetAllFormDataList()
		{
			return m_lstFormData;
		}
	}
}
