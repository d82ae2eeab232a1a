using System;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol
{
	/// <summary>
	/// One signature carried by a GoSign request: its type, id, the hash it covers (algorithm and
	/// value) and the signature value.
	/// </summary>
	public class Signature
	{
		private String m_strType;
		private String m_strId;
		private String m_strHashingAlgorithm;
		private byte[] m_byteArrHashValue;
		private byte[] m_byteArrSignatureValue;

		public void SetType(String a_strType) { m_strType = a_strType; }

		/// <summary>
		/// The signature type, not object.GetType.
		/// </summary>
		public new String GetType() { return m_strType; }

		public void SetId(String a_strId) { m_strId = a_strId; }
		public String GetId() { return m_strId; }

		/// <summary>
		/// Sets the hash the signature covers; a later call replaces the earlier one.
		/// </summary>
		public void AddHashInfo(String a_strHashingAlgorithm, byte[] a_byteArrHashValue)
		{
			m_strHashingAlgorithm = a_strHashingAlgorithm;
			m_byteArrHashValue = a_byteArrHashValue;
		}
		public String GetHashingAlgorithm() { return m_strHashingAlgorithm; }
		public byte[] GetHashValue() { return m_byteArrHashValue; }

		public void SetSignatureValue(byte[] a_byteArrSignatureValue) { m_byteArrSignatureValue = a_byteArrSignatureValue; }
		public byte[] GetSignatureValue() { return m_byteArrSignatureValue; }
	}
}
