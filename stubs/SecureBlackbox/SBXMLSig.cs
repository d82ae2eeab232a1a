// Stands in for the vendor's SBXMLSig TElXMLSigner/TElXMLVerifier: XML signatures (RSA-SHA256, exclusive C14N,
// SHA-256 digests) made and checked by System.Security.Cryptography.Xml.SignedXml, including the two-step signature
// (hash of SignedInfo out, signature value in).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using SBDC;
using SBDCSec;
using SBUtils;
using SBXMLCore;
using SBXMLSec;

namespace SBXMLSig
{
	public class TElXMLSigner
	{
		private SignedXml signedXml;
		private byte[] hash;

		// the document that "" and "#id" references point into
		public TElXMLDOMDocument Document { get; set; }
		public List<TElXMLReference> References { get; } = new List<TElXMLReference>();
		// its public part goes into KeyInfo; the private key signs in Sign/GenerateSignature (not needed for the two-step signature)
		public RSA Key { get; set; }

		public void UpdateReferencesDigest()
		{
			signedXml = Document == null ? new SignedXml() : new SignedXml((XmlDocument)Document.Node);
			signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
			foreach (var r in References)
			{
				if (r.URINode != null)
					signedXml.AddObject(new DataObject(r.URI.TrimStart('#'), null, null, (XmlElement)((r.URINode.Node as XmlDocument)?.DocumentElement ?? r.URINode.Node)));
				var reference = new Reference(r.URI) { DigestMethod = SignedXml.XmlDsigSHA256Url };
				if (r.URI == "") reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
				signedXml.AddReference(reference);
			}
			signedXml.KeyInfo = new KeyInfo();
			if (Key != null) signedXml.KeyInfo.AddClause(new RSAKeyValue(Key));
			// computes the digests; the MAC value is replaced by GenerateSignature
			signedXml.ComputeSignature(new HMACSHA256(new byte[32]));
			signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
		}

		// Completes SignedInfo from the current digests and hashes it; the signature value is left empty.
		public void GenerateSignatureAsync()
		{
			if (signedXml == null) UpdateReferencesDigest();
			hash = SignedInfoHash(signedXml.SignedInfo.GetXml());
			signedXml.Signature.SignatureValue = new byte[0];
		}

		public void GenerateSignature()
		{
			GenerateSignatureAsync();
			if (Key == null) throw new XmlSecurityException("no key to sign with");
			signedXml.Signature.SignatureValue = Key.SignHash(hash, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		}

		public void Sign()
		{
			UpdateReferencesDigest();
			GenerateSignature();
		}

		public TElDCAsyncState InitiateAsyncSign(ref TElXMLDOMNode Node) { return InitiateAsyncSign(null, ref Node, null); }

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, ref TElXMLDOMNode Node) { return InitiateAsyncSign(Pars, ref Node, null); }

		public TElDCAsyncState InitiateAsyncSign(ref TElXMLDOMNode Node, byte[] AdditionalData) { return InitiateAsyncSign(null, ref Node, AdditionalData); }

		// Signs without a key: the signature goes to Node (see Save) with an empty value; the state carries the SHA-256
		// hash of its canonical SignedInfo to whoever holds the key.
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, ref TElXMLDOMNode Node, byte[] AdditionalData)
		{
			UpdateReferencesDigest();
			GenerateSignatureAsync();
			Save(ref Node);
			return new TElDCAsyncState { Hash = hash };
		}

		// Writes State.SignatureValue into the signature of Document whose SignedInfo has the state's hash.
		public void CompleteAsyncSign(TElXMLDOMDocument Document, TElDCAsyncState State)
		{
			if (State.SignatureValue == null) throw new XmlSecurityException("the state holds no signature value");
			foreach (XmlElement signature in ((XmlDocument)Document.Node).GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl))
			{
				var info = signature["SignedInfo", SignedXml.XmlDsigNamespaceUrl];
				var value = signature["SignatureValue", SignedXml.XmlDsigNamespaceUrl];
				if (info != null && value != null && SignedInfoHash(info).SequenceEqual(State.Hash))
				{
					value.InnerText = Convert.ToBase64String(State.SignatureValue);
					return;
				}
			}
			throw new XmlSecurityException("no signature of this state in the document");
		}

		// Node null: a new document holding only the signature; else the signature is appended to Node. Node becomes the signature.
		public void Save(ref TElXMLDOMNode Node)
		{
			Node = Node == null ? new TElXMLDOMElement(((XmlDocument)SaveDetached().Node).DocumentElement) : Place(Node.Node);
		}

		public TElXMLDOMDocument SaveDetached()
		{
			var doc = new XmlDocument { PreserveWhitespace = true };
			Place(doc);
			return new TElXMLDOMDocument(doc);
		}

		// appends the signature to the signed element
		public TElXMLDOMElement SaveEnveloped(TElXMLDOMElement ParentElement) { return Place(ParentElement.Node); }

		// appends the signature (holding its ds:Object data) to EnvelopingNode, e.g. an empty document
		public TElXMLDOMElement SaveEnveloping(TElXMLDOMNode EnvelopingNode) { return Place(EnvelopingNode.Node); }

		private TElXMLDOMElement Place(XmlNode parent)
		{
			if (signedXml?.Signature.SignatureValue == null) throw new XmlSecurityException("nothing signed yet");
			var doc = parent as XmlDocument ?? parent.OwnerDocument;
			return new TElXMLDOMElement((XmlElement)parent.AppendChild(doc.ImportNode(signedXml.GetXml(), true)));
		}

		internal static byte[] SignedInfoHash(XmlElement signedInfo)
		{
			var doc = new XmlDocument { PreserveWhitespace = true };
			doc.AppendChild(doc.ImportNode(signedInfo, true));
			var c14n = new XmlDsigExcC14NTransform();
			c14n.LoadInput(doc);
			using (var sha = SHA256.Create()) return c14n.GetDigestedOutput(sha);
		}
	}

	public class TElXMLVerifier
	{
		private SignedXml signedXml;
		private XmlElement signature;

		// when set, the signature must verify with this RSA key; else with the key in its KeyInfo
		public RSA Key { get; set; }
		// the signed document of a detached signature; by default the signature's own document
		public TElXMLDOMDocument Document { get; set; }
		public List<TElXMLReference> References { get; } = new List<TElXMLReference>();

		// Element is the ds:Signature or holds it
		public void Load(TElXMLDOMElement Element)
		{
			var e = (XmlElement)Element.Node;
			signature = e.LocalName == "Signature" && e.NamespaceURI == SignedXml.XmlDsigNamespaceUrl ? e
				: (XmlElement)e.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Item(0) ?? throw new XmlSecurityException("no Signature element");
			signedXml = new SignedXml((XmlDocument)Document?.Node ?? signature.OwnerDocument);
			signedXml.LoadXml(signature);
			References.Clear();
			foreach (Reference r in signedXml.SignedInfo.References)
				References.Add(new TElXMLReference { URI = r.Uri });
		}

		// the signature value and every reference
		public bool ValidateSignature()
		{
			return Key != null ? signedXml.CheckSignature(Key) : signedXml.CheckSignature();
		}

		public bool ValidateReferences() { return References.All(ValidateReference); }

		// recomputes the reference's digest in a copy of the signed document without this signature
		public bool ValidateReference(TElXMLReference Reference)
		{
			var owner = (XmlDocument)Document?.Node ?? signature.OwnerDocument;
			var doc = (XmlDocument)owner.CloneNode(true);
			doc.PreserveWhitespace = owner.PreserveWhitespace;
			var signatures = owner.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlNode>().ToList();
			if (signatures.Contains(signature))
			{
				var copy = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[signatures.IndexOf(signature)];
				copy.ParentNode.RemoveChild(copy);
			}
			var check = new SignedXml(doc);
			foreach (DataObject o in signedXml.Signature.ObjectList) check.AddObject(o);
			var loaded = signedXml.SignedInfo.References.Cast<Reference>().First(r => r.Uri == Reference.URI);
			var reference = new Reference();
			reference.LoadXml(loaded.GetXml());
			check.AddReference(reference);
			check.ComputeSignature(new HMACSHA256(new byte[32]));
			return reference.DigestValue.SequenceEqual(loaded.DigestValue);
		}

		public void RemoveSignature()
		{
			signature.ParentNode.RemoveChild(signature);
		}
	}
}
