/*
 * Serializes a message's XML form, built by the subclass's ToXML, to a stream, a file or a string.
 * When no document is available, each output path emits a plain-text failure notice instead of
 * XML.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;

using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.Exceptions;

namespace Com.Dallanix.ADSS.Client.API
{
	public abstract class Message
	{	
		public abstract XmlDocument ToXML();
		
		public void WriteTo(Stream outStream)
		{
			XmlDocument xmlDoc = ToXML();
			// A null document is written as ASCII notice bytes rather than XML.
			if (xmlDoc != null)
				xmlDoc.Save(outStream);
			else
			{
				string sMessage = "Message not available, failed to parse XML";
                ASCIIEncoding encoding = new ASCIIEncoding();
                Util.Util.WriteToStream(encoding.GetBytes(sMessage), outStream);
			}
		}
		
		public void WriteTo(string filePath)
		{
			XmlDocument xmlDoc = ToXML();
			if (xmlDoc != null)
				xmlDoc.Save(filePath);
			else
			{
				string sMessage = "Message not available, failed to parse XML";
                ASCIIEncoding encoding = new ASCIIEncoding();
                Util.Util.WriteToFile(encoding.GetBytes(sMessage), filePath);
			}
		}

        public override string ToString()
        {
            // A null document from ToXML raises NullReferenceException at OuterXml, so it lands
            // here like any other exception.
            try
            {
                XmlDocument xmlDoc = ToXML();
                return xmlDoc.OuterXml;
            }
            catch (System.Exception ex)
            {
                return "Message not available, failed to parse XML [" + ex.Message + "]";
            }
        }
	}
}
