using System;
using System.IO;
using System.Xml;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol
{
	/// <summary>
	/// Abstract class meant to provide the common definitions between the GoSign
	/// protocol request and response objects for working with the XML messages.
	/// </summary>
	public abstract class GoSignMessage
	{
		/// <summary>
		/// Converts this GoSignMessage to an XML document.
		/// </summary>
		/// <returns>The XML document</returns>
		public abstract XmlDocument ToXML();

		/// <summary>
		/// Parses an XML document in the form of a byte array to an actual XML document.
		/// </summary>
		/// <param name="a_byteArrContent">The byte array of the XML document in text form</param>
		public abstract void Parse(byte[] a_byteArrContent);

		/// <summary>
		/// Writes the GoSignMessage to an output stream
		/// </summary>
		/// <param name="a_objOutputStream">The stream to write to</param>
		/// <exception cref="Exception">Thrown if problems happen during the XML conversion or writing the XML</exception>
		public void WriteTo(Stream a_objOutputStream)
		{
			try
			{
				// The whole document is built before anything is written, so a failure in ToXML
				// leaves the stream untouched.
				XmlDocument doc = ToXML();
				doc.Save(a_objOutputStream);
			}
			catch (Exception e)
			{
				// "throw e" resets the stack trace to this method.
				throw e;
			}
		}

		/// <summary>
		/// Writes the GoSignMessage to a file in the file system.
		/// </summary>
		/// <param name="a_strFilePath">The absolute file path to write and xmlReq</param>
		/// <exception cref="Exception">Thrown if problems happen during the XML conversion or writing the XML</exception>
		public void WriteTo(string a_strFilePath)
		{
			try
			{
				Stream file = null;
				// FileMode.Create overwrites any existing file.
				file = new FileStream(a_strFilePath, FileMode.Create);
				WriteTo(file);
				// If writing fails, this Close is skipped and the file handle stays open until it
				// is finalized.
				file.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
		}
	}
}
