using System;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol
{
	/// <summary>
	/// How a GoSign request wants the document signed: field, page, area, certificate alias,
	/// reason, location, contact info and password. Unset values are null, or 0 for the numbers.
	/// </summary>
	public class SigningParameters
	{
		private String m_strFieldName;
		private int m_iPageNo;
		private int m_iSigningArea;
		private String m_strCertificateAlias;
		private String m_strReason;
		private String m_strLocation;
		private String m_strContactInfo;
		private String m_strPassword;

		public void SetFieldName(String a_strFieldName) { m_strFieldName = a_strFieldName; }
		public String GetFieldName() { return m_strFieldName; }

		public void SetPageNo(int a_iPageNo) { m_iPageNo = a_iPageNo; }
		public int GetPageNo() { return m_iPageNo; }

		/// <summary>
		/// One of the area codes of Constants (TOP_LEFT ... BOTTOM_RIGHT).
		/// </summary>
		public void SetSigningArea(int a_iSigningArea) { m_iSigningArea = a_iSigningArea; }
		public int GetSigningArea() { return m_iSigningArea; }

		public void SetCertificateAlias(String a_strCertificateAlias) { m_strCertificateAlias = a_strCertificateAlias; }
		public String GetCertificateAlias() { return m_strCertificateAlias; }

		public void SetReason(String a_strReason) { m_strReason = a_strReason; }
		public String GetReason() { return m_strReason; }

		public void SetLocation(String a_strLocation) { m_strLocation = a_strLocation; }
		public String GetLocation() { return m_strLocation; }

		public void SetContactInfo(String a_strContactInfo) { m_strContactInfo = a_strContactInfo; }
		public String GetContactInfo() { return m_strContactInfo; }

		public void SetPassword(String a_strPassword) { m_strPassword = a_strPassword; }
		public String GetPassword() { return m_strPassword; }
	}
}
