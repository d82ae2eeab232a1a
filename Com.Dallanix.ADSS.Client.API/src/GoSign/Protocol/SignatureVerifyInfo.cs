/*
 * Keeps the verification outcome of one signature as plain strings keyed by the id given to the
 * constructor. Validity dates and key usages are held as text and never parsed here, and any value
 * never set reads back as null.
 */
using System;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol
{
	/// <summary>
	/// The verification outcome of one signature returned in a GoSign response.
	/// </summary>
	public class SignatureVerifyInfo
	{
		/// <summary>
		/// Fixed at construction; there is no setter for the id.
		/// </summary>
		private String m_strId;
		private String m_strAssertionStatus;
		private String m_strKeyUsages;
		private String m_strValidFrom;
		private String m_strValidTo;
		private String m_strIssuerName;
		private String m_strFailureReason;

		public SignatureVerifyInfo(String a_strId)
		{
			m_strId = a_strId;
		}

		public String GetId() { return m_strId; }

		public void SetAssertionStatus(String a_strAssertionStatus) { m_strAssertionStatus = a_strAssertionStatus; }
		public String GetAssertionStatus() { return m_strAssertionStatus; }

		public void SetKeyUsages(String a_strKeyUsages) { m_strKeyUsages = a_strKeyUsages; }
		public String GetKeyUsages() { return m_strKeyUsages; }

		public void SetValidFrom(String a_strValidFrom) { m_strValidFrom = a_strValidFrom; }
		public String GetValidFrom() { return m_strValidFrom; }

		public void SetValidTo(String a_strValidTo) { m_strValidTo = a_strValidTo; }
		public String GetValidTo() { return m_strValidTo; }

		public void SetIssuerName(String a_strIssuerName) { m_strIssuerName = a_strIssuerName; }
		public String GetIssuerName() { return m_strIssuerName; }

		public void SetFailureReason(String a_strFailureReason) { m_strFailureReason = a_strFailureReason; }
		public String GetFailureReason() { return m_strFailureReason; }
	}
}
