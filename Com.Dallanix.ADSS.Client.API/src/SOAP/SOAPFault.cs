namespace Com.Dallanix.ADSS.Client.API.SOAP
{
	/// <summary>
	/// SOAPFault class represents a SOAP Fault element returned by
	/// the service.
	/// </summary>
	public class SOAPFault
	{
		/// <summary>Fault code</summary>
		private string              m_strCode;
		/// <summary>Fault message</summary>
		private string				m_strString;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="a_strCode">Fault code</param>
		/// <param name="a_strMsg">Fault message</param>
		public SOAPFault(string a_strCode,
			string a_strMsg)
		{
			m_strCode = a_strCode;
			m_strString = a_strMsg;
		}

		/// <summary>
		/// Get fault code.
		/// </summary>
		/// <returns>fault code</returns>
		public string GetFaultCode()
		{
			return m_strCode;
		}

		/// <summary>
		/// Get fault message.
		/// </summary>
		/// <returns>fault message</returns>
		public string GetFaultString()
		{
			return m_strString;
		}
	}
}
