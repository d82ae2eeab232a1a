namespace Com.Dallanix.ADSS.Client.API.SOAP
{
	using System;

	/// <summary>
	/// This class represent all generic SOAP exceptions.
	/// </summary>
	/// <version>1.0</version>
	public class SOAPException : Exception
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message"></param>
		public SOAPException(String message)
			:base(message)
		{
		}
	}
}
