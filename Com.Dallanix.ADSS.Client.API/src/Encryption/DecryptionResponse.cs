using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.Encryption
{
	/// <summary>
	/// This object represents the response of decryption. This class extends from the Response class and, therefore, 
	/// inherits methods like IsValid() and GetErrorMessage().
	///</summary>
	///
	public class DecryptionResponse : Response
	{
		private String m_strProfileId;

		// The decrypted output is always kept in m_byteDocument; if it holds
		// an XML document, that document is also kept in m_xmlDocument.
		private byte[] m_byteDocument;
		private XmlDocument m_xmlDocument;

		private XmlDocument m_docDecryptionResponse;

		/// <summary>
		/// Constructor. Creates decryption response object.
		/// </summary>
		/// 
		/// <param name="a_objSigningCertificates">
		/// The certificate(s) used to encrypt the document.
		/// </param>
		protected internal DecryptionResponse(X509Certificate[] a_objSigningCertificates) : base(a_objSigningCertificates)
		{
		}

		/// <summary>
		/// Creates decryption response object with error message and reason.
		/// </summary>
		/// 
		/// <param name="a_strErrorMessage">is the error message from the response.</param>
		/// <param name="ex">is the exception.</param>
		protected internal DecryptionResponse(String a_strErrorMessage, Exception ex) : base(a_strErrorMessage, ex)
		{
		}

		/// <summary>
		/// Returns precessed profile id.
		/// </summary>
		/// 
		/// <returns>
		///  Returns the processed profile identifier.
		/// </returns>
		public String GetProfileId()
		{
			return m_strProfileId;
		}

		/// <summary>
		/// Returns the decrypted document as a byte array.
		/// </summary>
		/// 
		/// <returns>
		///  byte array document or null if the response holds no output document.
		/// </returns>
		public byte[] GetDocument()
		{
			return m_byteDocument;
		}

		/// <summary>
		/// If the decrypted document is an XML document then this method will return it as XML document.
		/// </summary>
		/// 
		/// <returns>
		///  Returns XML document or null if the decrypted document is not XML.
		/// </returns>
		public XmlDocument GetXmlDocument()
		{
			return m_xmlDocument;
		}

		/// <summary>
		/// This method parses decryption response XML document and creates decryption response object.
		/// </summary>
		public override void Parse(Object a_objDocument)
		{
			try
			{
				// Any exception in this block, including a failed cast from a non-XmlDocument
				// argument, is recorded through SetError. Fields already assigned keep their
				// values.
				m_docDecryptionResponse = (XmlDocument)a_objDocument;
				XmlNode xmlDecryptionResponseNode = m_docDecryptionResponse.DocumentElement;

				// Get the profile id from the response
				XmlAttributeCollection mapAttributes = xmlDecryptionResponseNode.Attributes;
				// A missing Profile attribute throws here. The catch below turns that into an
				// error on the response, and no later fields are read.
				m_strProfileId = mapAttributes["Profile"].Value;

				XmlNodeList lstSigningResponseChildNode = xmlDecryptionResponseNode.ChildNodes;
				foreach (XmlNode xmlResponseComp in lstSigningResponseChildNode)
				{
					// Children are matched by LocalName, so a namespace prefix does not matter.
					// Elements other than Result and OutputDocuments are ignored.
					switch (xmlResponseComp.LocalName)
					{
					case "Result": // Get result
						GetResultsFromResponse(xmlResponseComp);
						break;
					case "OutputDocuments":
						// Only the first output document, and only its first child, are read. An
						// empty OutputDocuments element leaves the byte document null.
						XmlNode xmlOutputDoc = xmlResponseComp.ChildNodes.Item(0);
						if (xmlOutputDoc != null)
						{
							XmlNode xmlBase64EncodedDoc = xmlOutputDoc.ChildNodes.Item(0);
							// Text that is not valid Base64 throws FormatException, which is
							// recorded through SetError rather than passed to the caller.
							m_byteDocument = Convert.FromBase64String(xmlBase64EncodedDoc.InnerText);

							// trying to create xml document from byte[]. 
							SetIfXmlDocument();
						}
						break;
					} // switch
				} // foreach
			} // try
			catch (Exception ex)
			{
				// Wrap it in our own exception and throw that. Don't want to expose
				// internal exceptions/implementation to our clients.
				SetError("Failed to parse decryption response : " + ex.Message, ex);
			}
		}

		/// <summary>
		/// Returns case where response of decryption is in the form of XmlDocument.
		/// </summary>
		///
		public override XmlDocument ToXML()
		{
			return m_docDecryptionResponse;
		}

		/// <summary>
		/// Saves decrypted document to a file.
		/// </summary>
		/// 
		/// <param name="a_strDestinationPath">
		/// The a_strDestinationPath is the full file path where decrypted document will be written. Any existing file will be overwritten.
		/// </param>
		/// 
		/// <exception cref="SigningException"></exception>
		public void PublishDocument(String a_strDestinationPath)
		{
			// The raw bytes are preferred, so the output is written exactly as it was decoded.
			if (m_byteDocument != null)
			{
				Util.Util.WriteToFile(m_byteDocument, a_strDestinationPath);
			}
			else
			{
				Util.Util.WriteToFile(m_xmlDocument, a_strDestinationPath);
			}
		}

		/// <summary>
		/// Stream the decrypted document on an (already open) output stream. It is the responsibility of the caller to then close the output
		/// stream afterwards.
		/// </summary>
		/// 
		/// <param name="a_objOutStream"> is the stream on which decrypted document will be written. </param>
		/// 
		/// <exception cref="SigningException"></exception>
		public void PublishDocument(System.IO.Stream a_objOutStream)
		{
			if (m_byteDocument != null)
			{
				Util.Util.WriteToStream(m_byteDocument, a_objOutStream);
			}
			else
			{
				Util.Util.WriteToStream(m_xmlDocument, a_objOutStream);
			}
		}

		/// <summary>
		/// This is a helper method.
		/// </summary>
		private void GetResultsFromResponse(XmlNode xmlResultsNode)
		{
			XmlNodeList nodeList = xmlResultsNode.ChildNodes;

			foreach (XmlNode xmlResultsChildNode in nodeList)
			{
				switch (xmlResultsChildNode.LocalName)
				{
				// set response status
				case "ResultMajor":
					m_strResponseStatus = xmlResultsChildNode.InnerText;
					// The status is reduced to "SUCCESS" or "FAILURE". Text containing "success"
					// in any case, or lower-case-matched "granted", counts as success. Anything
					// else, including empty text, counts as failure.
					if (m_strResponseStatus.ToUpper().Contains("SUCCESS") || m_strResponseStatus.ToLower().Contains("granted"))
					{
						m_strResponseStatus = "SUCCESS";
					}
					else
					{
						m_strResponseStatus = "FAILURE";
					}
					break;

				// set error message
				case "ResultMessage":
					m_strErrorMessage = xmlResultsChildNode.InnerText;
					break;
				}
			} // foreach
		} // GetResultsFromResponse


		/// <summary>
		/// This is a helper method.
		/// </summary>
		private void SetIfXmlDocument()
		{
			try
			{
				// A parse failure is swallowed on purpose. Non-XML output leaves m_xmlDocument
				// null without marking the response as failed.
				m_xmlDocument = Util.Util.CreateDocument(m_byteDocument);
			}
			catch (Exception)
			{
				// byte array it not containing xml document
			}
		}
	}
}
