namespace Com.Dallanix.ADSS.Client.API.SOAP
{
	using System;
	using System.Xml;

	/// <summary>
	/// SOAP Body element contains the actual message data or a Fault element.
	/// This class represents the SOAP Body element.
	/// <p>Here is an example of a simple SOAP message with a 'getPriceRequest' element in body:</p>
	/// <pre><code>
	/// &lt;SOAP:Envelope xmlns:SOAP="http://schemas.xmlsoap.org/soap/envelope/" 
	/// xmlns:xsd="http://www.w3.org/1999/XMLSchema" 
	/// xmlns:xsi="http://www.w3.org/2000/10/XMLSchema-instance"&gt;
	/// &lt;SOAP:Body&gt;
	///   &lt;getPriceRequest&gt;
	///     &lt;request&gt;
	///         &lt;algo&gt;SHA256&lt;/algo&gt;
	///         &lt;paramID&gt;SHA256&lt;/paramID&gt;
	///         &lt;requestID&gt;1024&lt;/requestID&gt;
	///         &lt;req_ID&gt;REQ-34&lt;/req_ID&gt;
	///         &lt;timeStamp&gt;2007-11-05T00:37:54Z&lt;/timeStamp&gt;
	///         &lt;userName&gt;admin&lt;/userName&gt;
	///         &lt;userPassword&gt;admin&lt;/userPassword&gt;
	///         &lt;X509Data&gt;
	///         &lt;X509Certificate&gt;
	///           BASE64_ENCODED_CERTIFICATE
	///         &lt;/X509Certificate&gt;
	///         &lt;/X509Data&gt;
	///     &lt;/request&gt;
	///   &lt;/getPriceRequest&gt;
	/// &lt;/SOAP:Body&gt;
	/// &lt;/SOAP:Envelope&gt;
	/// </code></pre>
	/// </summary>
	/// <version>4.0</version>
	public class SOAPBody
	{
		/// <summary>
		/// Body element of SOAP message
		/// Holds the actual message data.
		/// </summary>
		private XmlElement							m_objSoapBodyElement;

		/// <summary>
		/// Fault element if returned in SOAP message
		/// </summary>
		private SOAPFault							m_objSoapFault;

		/// <summary>
		/// Contains Fault?
		/// </summary>
		private bool								m_bContainsFault;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="a_objElement">The Body element</param>
		public SOAPBody(XmlElement a_objElement)
		{
			m_objSoapBodyElement = a_objElement;
			// A SOAP:Code element anywhere under the element marks the 1.2 fault layout, so it is
			// routed to the 1.2 parser before the 1.1 checks run. The match is on the literal
			// prefix "SOAP", so a 1.2 fault written with another prefix falls through to the 1.1
			// path.
			if(m_objSoapBodyElement.GetElementsByTagName("SOAP:Code").Count > 0)
			{
				generateBodyElementVersion1p2();
				return;
			}
			//Examine the body, if body contains fault element? 
			if(m_objSoapBodyElement.Name.ToLower().Contains("fault"))
			{
				m_bContainsFault = true;
				string faultCode=null;
				string faultMessage=null;
				// A missing faultcode or faultstring leaves that value null in the SOAPFault
				// rather than throwing; only the first match is used.
				if(m_objSoapBodyElement.GetElementsByTagName("faultcode").Count > 0)
				{
					faultCode = m_objSoapBodyElement.GetElementsByTagName("faultcode").Item(0).InnerText;
				}
				if(m_objSoapBodyElement.GetElementsByTagName("faultstring").Count > 0)
				{
					faultMessage = m_objSoapBodyElement.GetElementsByTagName("faultstring").Item(0).InnerText;
				}
				m_objSoapFault = new SOAPFault(faultCode, 
					faultMessage);
			}
			else 
			{
				m_bContainsFault = false;
			}
		}
		/// <summary>
		/// Reads a SOAP 1.2 fault, taking the code from the first SOAP:Code and the message from
		/// the first SOAP:Reason. InnerText joins all descendant text, so a Code with Value and
		/// Subcode children yields their texts run together.
		/// </summary>
		private void generateBodyElementVersion1p2()
		{
			//Examine the body, if body contains fault element? 
			if(m_objSoapBodyElement.Name.ToLower().Contains("fault"))
			{
				m_bContainsFault = true;
				string faultCode=null;
				string faultMessage=null;
				if(m_objSoapBodyElement.GetElementsByTagName("SOAP:Code").Count > 0)
				{
					XmlNodeList nl = m_objSoapBodyElement.GetElementsByTagName("SOAP:Code");
					if( nl != null && nl.Count > 0)
					{
						faultCode = m_objSoapBodyElement.GetElementsByTagName("SOAP:Code").Item(0).InnerText;
					}
				}
				if(m_objSoapBodyElement.GetElementsByTagName("SOAP:Reason").Count > 0)
				{
					faultMessage = m_objSoapBodyElement.GetElementsByTagName("SOAP:Reason").Item(0).InnerText;
				}
				m_objSoapFault = new SOAPFault(faultCode, 
					faultMessage);
			}
			else 
			{
				m_bContainsFault = false;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_objFault"></param>
		public SOAPBody(SOAPFault a_objFault)
		{
			// This body has no element, so GetBodyElement returns null and publishing always takes
			// the fault branch.
			m_objSoapFault = a_objFault;
			m_bContainsFault = true;
		}

		/// <summary>
		/// Returns Body element of SOAP message
		/// Body holds the actual message data.
		/// </summary>
		/// <returns>Body XmlElement</returns>
		public XmlElement GetBodyElement()
		{
			return m_objSoapBodyElement;
		}

		/// <summary>
		/// Does the SOAP message contains a fault?
		/// </summary>
		/// <returns>true if the message contains a fault</returns>
		public bool ContainsFault()
		{
			return m_bContainsFault;
		}

		/// <summary>
		/// Get the <code>SOAPFault</code> returned from the service.
		/// </summary>
		/// <returns>SOAP fault if returned by the service</returns>
		public SOAPFault GetFault()
		{
			return m_objSoapFault;
		}
	}
}
