// Stands in for the vendor's SBXMLEnc TElXMLEncryptor/TElXMLDecryptor: XML encryption (AES-256-CBC, key given or made,
// optionally wrapped for an RSA key) done by System.Security.Cryptography.Xml.EncryptedXml.
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using SBConstants;
using SBXMLCore;

namespace SBXMLEnc
{
	public class TElXMLEncryptor
	{
		private EncryptedData encryptedData;
		private List<XmlNode> source = new List<XmlNode>();

		// symmetric key; made at Encrypt when not set (read it back then)
		public byte[] KeyData { get; set; }
		// when set, the symmetric key is sent encrypted with this RSA (public) key inside the EncryptedData
		public RSA Key { get; set; }

		public void Encrypt(byte[] Data) { Encrypt(Data, null, new XmlNode[0]); }

		public void Encrypt(TElXMLDOMNode Data)
		{
			var node = Data.Node is XmlDocument doc ? doc.DocumentElement : Data.Node;
			Encrypt(Encoding.UTF8.GetBytes(node.OuterXml), node is XmlElement ? EncryptedXml.XmlEncElementUrl : EncryptedXml.XmlEncElementContentUrl, new[] { node });
		}

		public void Encrypt(TElXMLDOMNodeList Data)
		{
			Encrypt(Encoding.UTF8.GetBytes(string.Concat(Data.Nodes.Select(n => n.OuterXml))), EncryptedXml.XmlEncElementContentUrl, Data.Nodes);
		}

		private void Encrypt(byte[] data, string type, IEnumerable<XmlNode> nodes)
		{
			using (var aes = Aes.Create())
			{
				aes.KeySize = 256;
				if (KeyData == null) KeyData = aes.Key; else aes.Key = KeyData;
				encryptedData = new EncryptedData { Type = type, EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url) };
				encryptedData.CipherData.CipherValue = new EncryptedXml().EncryptData(data, aes);
			}
			if (Key != null)
			{
				var key = new EncryptedKey { EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncRSA15Url) };
				key.CipherData.CipherValue = EncryptedXml.EncryptKey(KeyData, Key, false);
				encryptedData.KeyInfo.AddClause(new KeyInfoEncryptedKey(key));
			}
			source = nodes.ToList();
		}

		// The EncryptedData element in Document; when the encrypted nodes belong to Document, it takes their place.
		public TElXMLDOMElement Save(TElXMLDOMDocument Document)
		{
			var doc = (XmlDocument)Document.Node;
			var element = (XmlElement)doc.ImportNode(encryptedData.GetXml(), true);
			if (source.Count > 0 && source[0].OwnerDocument == doc && source[0].ParentNode != null)
			{
				source[0].ParentNode.ReplaceChild(element, source[0]);
				foreach (var node in source.Skip(1)) node.ParentNode?.RemoveChild(node);
			}
			return new TElXMLDOMElement(element);
		}

		public TElXMLDOMDocument SaveToDocument()
		{
			var doc = new XmlDocument { PreserveWhitespace = true };
			doc.AppendChild(doc.ImportNode(encryptedData.GetXml(), true));
			return new TElXMLDOMDocument(doc);
		}
	}

	public class TElXMLDecryptor
	{
		private XmlElement element;

		// symmetric key, or the RSA private key when the EncryptedData carries the key RSA-encrypted
		public byte[] KeyData { get; set; }
		public RSA Key { get; set; }

		public void Load(TElXMLDOMDocument Document) { Load(((XmlDocument)Document.Node).DocumentElement); }

		public void Load(TElXMLDOMElement Element) { Load((XmlElement)Element.Node); }

		private void Load(XmlElement e)
		{
			element = e.LocalName == "EncryptedData" && e.NamespaceURI == EncryptedXml.XmlEncNamespaceUrl ? e
				: (XmlElement)e.GetElementsByTagName("EncryptedData", EncryptedXml.XmlEncNamespaceUrl).Item(0);
		}

		// Decrypts the loaded EncryptedData; XML content replaces the EncryptedData element when it lies in OwnerDocument.
		public int Decrypt(TElXMLDOMDocument OwnerDocument)
		{
			if (element == null) return SBXMLDecryptionResult.NoEncryptedData;
			var data = new EncryptedData();
			data.LoadXml(element);
			var key = KeyData;
			var wrapped = data.KeyInfo.OfType<KeyInfoEncryptedKey>().FirstOrDefault();
			byte[] decrypted;
			try
			{
				if (key == null && wrapped != null && Key != null)
					key = EncryptedXml.DecryptKey(wrapped.EncryptedKey.CipherData.CipherValue, Key, wrapped.EncryptedKey.EncryptionMethod.KeyAlgorithm == EncryptedXml.XmlEncRSAOAEPUrl);
				if (key == null) return SBXMLDecryptionResult.NoKey;
				using (var aes = Aes.Create())
				{
					aes.Key = key;
					decrypted = new EncryptedXml().DecryptData(data, aes);
				}
			}
			catch (CryptographicException)
			{
				return SBXMLDecryptionResult.DecryptionFailed;
			}
			if ((data.Type == EncryptedXml.XmlEncElementUrl || data.Type == EncryptedXml.XmlEncElementContentUrl) && element.OwnerDocument == OwnerDocument.Node)
				new EncryptedXml((XmlDocument)OwnerDocument.Node).ReplaceData(element, decrypted);
			return SBXMLDecryptionResult.Ok;
		}
	}
}
