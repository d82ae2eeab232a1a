using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol.Util
{
	/// <summary>
	/// XML, Base64 and certificate helpers of the GoSign messages; most hand on to API.Util.Util.
	/// </summary>
	public class Util
	{
		public static XmlDocument GetDocument()
		{
			return API.Util.Util.GetDocument();
		}

		/// <summary>
		/// Loads a message from its bytes.
		/// </summary>
		public static XmlDocument GetDocument(byte[] a_byteArrContent)
		{
			return API.Util.Util.CreateDocument(a_byteArrContent);
		}

		public static XmlElement CreateElement(XmlDocument a_doc, string a_strEleName, string a_strEleAttrName, string a_strAttrVal, string a_strEleText)
		{
			return API.Util.Util.CreateElement(a_doc, a_strEleName, a_strEleAttrName, a_strAttrVal, a_strEleText);
		}

		public static XmlElement CreateElement(XmlDocument a_doc, string a_strEleName, Hashtable a_htAttributes, string a_strEleText)
		{
			return API.Util.Util.CreateElement(a_doc, a_strEleName, a_htAttributes, a_strEleText);
		}

		public static string GetTextValue(XmlElement a_ele, string a_strTagName)
		{
			return API.Util.Util.GetTextValue(a_ele, a_strTagName);
		}

		public static String Encode(byte[] a_arrData)
		{
			return API.Util.Util.Encode(a_arrData);
		}

		public static byte[] Decode(String a_strData)
		{
			return API.Util.Util.Decode(a_strData);
		}

		/// <summary>
		/// Builds a certificate from its DER bytes.
		/// </summary>
		public static X509Certificate2 GetCertificate(byte[] a_byteArrCertificate)
		{
			return new X509Certificate2(a_byteArrCertificate);
		}
	}
}
