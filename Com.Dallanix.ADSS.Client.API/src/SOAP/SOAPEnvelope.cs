namespace Com.Dallanix.ADSS.Client.API.SOAP
{
	using System;
	using System.Collections;
	using System.Text;
    using System.IO;
    using System.Xml;
    using System.Security.Cryptography.Xml;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography;

    using Com.Dallanix.ADSS.Client.API.Signature;

	/// <summary>
	/// SOAP Envelope class represents a SOAP Envelope element and all the
	/// associated logic.
	/// This class can be used with any SOAP service.
	/// </summary>
	/// <version>2.0</version>
	public class SOAPEnvelope
	{
		/// <summary>SOAP version 1.1</summary>
		public static string        SOAP_VERSION_1_1 = "1.1";
        /// <summary>SOAP version 1.2</summary>
        public static string        SOAP_VERSION_1_2 = "1.2";
        
        /// <summary>
		/// Document signing is done in enveloped mode.
		/// The envelope forms part of the signed document/content.
		/// </summary>
		public static string        SIGNING_MODE_ENVELOPED = "ENVELOPED";
		/// <summary>
		/// Document signing is done in enveloping mode.
		/// The document/content forms part of the envelope.
		/// </summary>
		public static string        SIGNING_MODE_ENVELOPING = "ENVELOPING";
		/// <summary>
		/// Document signing is done in internal dedached mode.
		/// The envelope is detached from document/content and
		/// reside inside the SOAP message.
		/// </summary>
		public static string        SIGNING_MODE_DETACHED = "DETACHED_INTERNAL";

        /// <summary>SOAP version</summary>		
		private string              m_strSoapVersion;
		/// <summary>Size of message</summary>
		private int                 m_iMessageSize;
        /// <summary>The SOAP message body</summary>
		private SOAPBody            m_objSoapBody;
        /// <summary>The SOAP message header</summary>
		private SOAPHeader          m_objSoapHeader;
		/// <summary>fresh envelope?</summary>
		private bool				m_bFreshEnvelop;

		/// <summary>
		/// Constructor used to generate outgoing SOAP request message
		/// </summary>
		public SOAPEnvelope()
		{
			m_bFreshEnvelop = true;
		}

		/// <summary>
		/// Constructor used to parse the incoming SOAP message
		/// </summary>
		/// <param name="a_objIS">Input stream that contains the SOAP message</param>
		public SOAPEnvelope(Stream a_objIS)
		{
			// Whitespace-only nodes are dropped so that FirstChild and LastChild below land on the
			// Header and Body elements, not on text nodes.
			XmlTextReader tr = new XmlTextReader(a_objIS);

			// Setting whitespace handling to None to remove whitespace nodes
			// becuse they cause the Security Web Service Extensions (WSE)
			// to behave in unexpected manner. Actually, it was a bug 
			// in .NET framework which has not yet been fixed.
			tr.WhitespaceHandling = WhitespaceHandling.None;
			// With the resolver set to null on both the reader and the document, external DTDs and
			// entities in the response are never fetched.
			tr.XmlResolver = null;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(tr); //Load the message

			// The version is taken from whatever namespace is bound to the prefix "SOAP". If that
			// prefix is not bound, the version stays null and Publish falls back to 1.1.
			string strNamespace = doc.DocumentElement.GetNamespaceOfPrefix("SOAP");
			if(!string.IsNullOrEmpty(strNamespace)) 
			{
				if(strNamespace.Contains("http://www.w3.org/2003/05/soap-envelope"))
                {
                    m_strSoapVersion = SOAP_VERSION_1_2;
                }
				else 
				{
                    m_strSoapVersion = SOAP_VERSION_1_1;
				}
			}

			//Get SOAP header element
			XmlNode headerNode = doc.DocumentElement.FirstChild;
			m_objSoapHeader = new SOAPHeader((XmlElement) headerNode);
			//Get SOAP body element
			XmlNode bodyNode = doc.DocumentElement.LastChild;
			// The SOAPBody wraps the first child inside Body, such as the Fault or the payload
			// element, and not the Body element itself.
			m_objSoapBody = new SOAPBody((XmlElement)bodyNode.FirstChild);
		}

		/// <summary>
		/// set SOAP version.
		/// </summary>
		/// <param name="a_strSaopVersion"> version of the soap used for The message sending </param>
		public void SetSoapVersion(string a_strSaopVersion)
        {
            m_strSoapVersion = a_strSaopVersion;
        }

		/// <summary>
		/// Return the SOAP version of the message.
		/// </summary>
		/// <returns>SOAP version</returns>
		public string GetSoapVersion()
		{
			return m_strSoapVersion;
		}

		/// <summary>
		/// Returns the SOAP Header.
		/// </summary>
		/// <returns>SOAP header object</returns>
		public SOAPHeader GetHeader()
		{
			return m_objSoapHeader;
		}

		/// <summary>
		/// Returns the SOAP Body.
		/// </summary>
		/// <returns>SOAP body object</returns>
		public SOAPBody GetBody()
		{
			return m_objSoapBody;
		}

		/// <summary>
		/// Sets the SOAP Header.
		/// </summary>
		/// <param name="a_objHeader">SOAP header</param>
		public void SetHeader(SOAPHeader a_objHeader)
		{
			m_objSoapHeader = a_objHeader;
		}

		/// <summary>
		/// Sets the SOAP Body.
		/// </summary>
		/// <param name="a_objBody">SOAP body of the message</param>
		public void SetBody(SOAPBody a_objBody)
		{
			m_objSoapBody = a_objBody;
		}

		/// <summary>
		/// Sets size of the incoming SOAP message.
		/// </summary>
		/// <param name="a_iMessageSize">size in bytes</param>
		public void SetSOAPMessageSize(int a_iMessageSize)
		{
			m_iMessageSize = a_iMessageSize;
		}

		/// <summary>
		/// Returns the incoming SOAP message size.
		/// </summary>
		/// <returns>size in bytes</returns>
		public int GetSOAPMessageSize()
		{
			return m_iMessageSize;
		}

		/// <summary>
		/// Verify the signature in enveloped SOAP document.
		/// </summary>
		/// <returns>null</returns>
		public X509Certificate[] VerifyEnvelopedDocument()
		{
			// Verification works on a new document built from the body's payload element, so a
			// signature must lie within that element to be found. A failed check shows up as an
			// exception thrown out of Verify; the method returns null whether or not it succeeds.
			try
			{
				XmlElement objElement = m_objSoapBody.GetBodyElement();				
				XmlDocument xmlDoc = Util.Util.CreateDocument(objElement);

				//verify the xml signature
				XMLSigningManager xmlSigningManager = new XMLSigningManager(xmlDoc);
				xmlSigningManager.Verify();
			}
			catch(Exception verifyXmlEx)
			{
				throw verifyXmlEx;
			}

			return null;
		}

		/// <summary>
		/// Get signing certificate chain from KeyInfo.
		/// </summary>
		/// <param name="signedXml">Signed xml</param>
		/// <returns>Signing certificate chain</returns>
		private X509Certificate[] GetSigningCertificateChain(SignedXml signedXml)
		{
			X509Certificate[] certs = null;
			ArrayList bag = null;
			// Throws if the signature has no KeyInfo. Only the first X509Data that actually holds
			// certificates is used, and their order is kept as it appears in KeyInfo.
			IEnumerator keyEnum = signedXml.KeyInfo.GetEnumerator();

			while (keyEnum.MoveNext())
			{
				if (keyEnum.Current is KeyInfoX509Data)
				{
					KeyInfoX509Data x509Data = (KeyInfoX509Data) keyEnum.Current;
					if (x509Data.Certificates.Count != 0)
					{
						bag = x509Data.Certificates;
						break;
					}
				}
			}

			if (bag != null && bag.Count > 0)
			{
				certs = new X509Certificate[bag.Count];
				for (int i = 0; i < bag.Count; i++)
				{
					certs[i] = (X509Certificate) bag[i];
				}
			}

			return certs;
		}

		/// <summary>
		/// Publish the SOAP message onto the output stream.
		/// </summary>
		/// <param name="a_objOS">Stream to write SOAP message to</param>
		public void Publish(Stream a_objOS)
		{
            // Any value other than exactly "1.2", including null, is published as SOAP 1.1.
            if(m_strSoapVersion != null && m_strSoapVersion.Equals(SOAP_VERSION_1_2))
            {
                PublishSoapV1P2(a_objOS);
                return;
            }
            PublishSoapV1P1(a_objOS);
		}
        /// <summary>
        /// Publish the SOAP message onto the output stream for SOAP version 1.1.
        /// </summary>
        /// <param name="a_objOS">Stream to write SOAP message to</param>
        public void PublishSoapV1P1(Stream a_objOS)
        {
            StringBuilder sbSoapMessage = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = UTF8Encoding.UTF8;
            XmlWriter envelopeXmlWriter = XmlWriter.Create(sbSoapMessage,  settings);
            // The declaration is written as a processing instruction by hand. The StringBuilder
            // output is then encoded as UTF-8 below, so this declaration matches the bytes that
            // are sent.
            envelopeXmlWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");

            // Serialize envelope to memory stream for publishing
            envelopeXmlWriter.WriteStartElement("SOAP", "Envelope", 
                                       "http://schemas.xmlsoap.org/soap/envelope/");
            // The Header element is always emitted, empty when no header is set. The header's
            // attributes and child nodes, such as security headers, are copied into it whole.
            envelopeXmlWriter.WriteStartElement("SOAP", "Header", null);
            /*
             * check header is null or not, if not null include it else not
             */
            if (m_objSoapHeader != null)
            {
                XmlElement headerElement = m_objSoapHeader.GetHeaderElement();
                foreach (XmlAttribute headerAttribute in headerElement.Attributes)
                {
                    envelopeXmlWriter.WriteAttributeString(headerAttribute.Prefix, headerAttribute.LocalName, headerAttribute.NamespaceURI, headerAttribute.Value);
                }
                foreach (XmlNode headerChild in headerElement.ChildNodes)
                {
                    envelopeXmlWriter.WriteNode(headerChild.CreateNavigator(), false);
                }
            }
            envelopeXmlWriter.WriteEndElement();
            envelopeXmlWriter.WriteStartElement("SOAP", "Body", null);
            // The body must be set before publishing; a null body throws here.
            if (m_objSoapBody.ContainsFault())
            {
                SOAPFault fault = m_objSoapBody.GetFault();
                envelopeXmlWriter.WriteStartElement("SOAP", "Fault",
                                    "http://schemas.xmlsoap.org/soap/envelope/");
                envelopeXmlWriter.WriteStartElement("faultcode");
                envelopeXmlWriter.WriteString(fault.GetFaultCode());
                envelopeXmlWriter.WriteEndElement();
                envelopeXmlWriter.WriteStartElement("faultstring");
                envelopeXmlWriter.WriteString(fault.GetFaultString());
                envelopeXmlWriter.WriteEndElement();
                envelopeXmlWriter.WriteEndElement();
            }
            else
            {
                XmlElement bodyElement = m_objSoapBody.GetBodyElement();
                // The payload is copied as a whole subtree. The false argument means default
                // attributes from a schema or DTD are not added.
                envelopeXmlWriter.WriteNode(bodyElement.CreateNavigator(), false);
            }
            envelopeXmlWriter.WriteEndElement();
            envelopeXmlWriter.WriteEndElement();
            envelopeXmlWriter.WriteEndDocument();
            envelopeXmlWriter.Flush();
            envelopeXmlWriter.Close();

            // The whole message is built in memory and written in one call, so the stream receives
            // either all bytes or none from this method.
            byte[] byteArrSoapMessage = UTF8Encoding.UTF8.GetBytes(sbSoapMessage.ToString());
            a_objOS.Write(byteArrSoapMessage, 0, byteArrSoapMessage.Length);
            a_objOS.Flush();
            /* End of version 1.1
             */
        }
        /// <summary>
        /// Publish the SOAP message onto the output stream for SOAP version 1.2.
        /// </summary>
        /// <param name="a_objOS">Stream to write SOAP message to</param>
        public void PublishSoapV1P2(Stream a_objOS)
        {
           StringBuilder sbSoapMessage = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = UTF8Encoding.UTF8;
            XmlWriter envelopeXmlWriter = XmlWriter.Create(sbSoapMessage, settings);
            envelopeXmlWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");

            // Serialize envelope to memory stream for publishing
            envelopeXmlWriter.WriteStartElement("SOAP", "Envelope",
                                       "http://www.w3.org/2003/05/soap-envelope");
            envelopeXmlWriter.WriteStartElement("SOAP", "Header", null);
            /*
             * check header is null or not, if not null include it else not
             */
            if (m_objSoapHeader != null)
            {
                XmlElement headerElement = m_objSoapHeader.GetHeaderElement();
                foreach (XmlAttribute headerAttribute in headerElement.Attributes)
                {
                    envelopeXmlWriter.WriteAttributeString(headerAttribute.Prefix, headerAttribute.LocalName, headerAttribute.NamespaceURI, headerAttribute.Value);
                }
                foreach (XmlNode headerChild in headerElement.ChildNodes)
                {
                    envelopeXmlWriter.WriteNode(headerChild.CreateNavigator(), false);
                }
            }
            envelopeXmlWriter.WriteEndElement();
            envelopeXmlWriter.WriteStartElement("SOAP", "Body", null);
            if (m_objSoapBody.ContainsFault())
            {
                SOAPFault fault = m_objSoapBody.GetFault();
                envelopeXmlWriter.WriteStartElement("SOAP", "Fault",
                                    "http://www.w3.org/2003/05/soap-envelope");
                // Code and Reason have no namespace. The code is wrapped in Value, but the reason
                // is written as bare text with no Text child.
                envelopeXmlWriter.WriteStartElement("Code");
                
                envelopeXmlWriter.WriteStartElement("Value");
                envelopeXmlWriter.WriteString(fault.GetFaultCode());
                envelopeXmlWriter.WriteEndElement();

                envelopeXmlWriter.WriteEndElement();
                envelopeXmlWriter.WriteStartElement("Reason");
                envelopeXmlWriter.WriteString(fault.GetFaultString());
                envelopeXmlWriter.WriteEndElement();
                envelopeXmlWriter.WriteEndElement();
            }
            else
            {
                XmlElement bodyElement = m_objSoapBody.GetBodyElement();
                envelopeXmlWriter.WriteNode(bodyElement.CreateNavigator(), false);
            }
            envelopeXmlWriter.WriteEndElement();
            envelopeXmlWriter.WriteEndElement();
            envelopeXmlWriter.WriteEndDocument();
            envelopeXmlWriter.Flush();
            envelopeXmlWriter.Close();

            byte[] byteArrSoapMessage = UTF8Encoding.UTF8.GetBytes(sbSoapMessage.ToString());
            a_objOS.Write(byteArrSoapMessage, 0, byteArrSoapMessage.Length);
            a_objOS.Flush();
            /* End of version 1.2
             */
        }

    }
}
