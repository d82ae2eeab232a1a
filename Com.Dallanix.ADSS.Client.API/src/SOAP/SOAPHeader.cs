namespace Com.Dallanix.ADSS.Client.API.SOAP
{
	using System.Xml;

	/// <summary>
	/// SOAP Header element contains additional information about the SOAP
	/// message. Value of header element is application specific.
	/// A service may required some specific type of header element in which 
	/// case the client application must specify that information.
	/// This class represents the SOAP Header element.
	/// </summary>
	/// <version>3.0</version>
	public class SOAPHeader
	{
		/// <summary>
		/// Header element of SOAP message.
		/// Used to include additional information
		/// </summary>
		private XmlElement m_objSoapHeaderElement;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="a_objElement">The Header element</param>
		public SOAPHeader(XmlElement a_objElement)
		{
			m_objSoapHeaderElement = a_objElement;
		}
		
		/// <summary>
		/// Returns Header element of SOAP message
		/// </summary>
		/// <returns>Header XmlElement</returns>
		public XmlElement GetHeaderElement()
		{
			return m_objSoapHeaderElement;
		}
	}
}
