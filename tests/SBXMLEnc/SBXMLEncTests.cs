/*
 * Exercises XML encryption and signing through the async encryptor, signer and verifier over one
 * small order document, which each test loads fresh. The first test encrypts the card element with
 * an RSA key and decrypts it back to the exact original text. The second signs the whole document
 * as an enveloped signature and shows that editing an element breaks validation. The third splits
 * signing in two: the signer holds only the public key, and the signature value is computed
 * outside with the private key.
 */
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml;
using SBTypes;
using SBXMLCore;
using SBXMLEnc.Async;
using SBXMLSig.Async;
using Xunit;

namespace Security.Tests.XmlSecurity
{
	public class SBXMLEncTests
	{
		private const string Xml = "<order><item>book</item><card>4111</card></order>";

		private static XmlDocument Load()
		{
			// Keeping whitespace lets OuterXml be compared character for character with Xml after
			// decryption.
			var doc = new XmlDocument { PreserveWhitespace = true };
			doc.LoadXml(Xml);
			return doc;
		}

		private static async Task<bool> Verify(XmlDocument doc)
		{
			var verifier = new SBXMLSig.TElXMLVerifier();
			await verifier.LoadAsync(new TElXMLDOMElement(doc.DocumentElement));
			return await verifier.ValidateSignatureAsync();
		}

		[Fact]
		public async Task EncryptedElementDecryptsBackInPlace()
		{
			var key = RSA.Create(2048);
			var doc = Load();
			var encryptor = new SBXMLEnc.TElXMLEncryptor { Key = key };
			await encryptor.EncryptAsync(new TElXMLDOMElement(doc.DocumentElement["card"]));
			await encryptor.SaveAsync(new TElXMLDOMDocument(doc));
			// The card number must be gone from the serialized document once the encrypted form is
			// saved over it.
			Assert.DoesNotContain("4111", doc.OuterXml);

			var decryptor = new SBXMLEnc.TElXMLDecryptor { Key = key };
			await decryptor.LoadAsync(new TElXMLDOMDocument(doc));
			Assert.Equal(SBConstants.SBXMLDecryptionResult.Ok, await decryptor.DecryptAsync(new TElXMLDOMDocument(doc)));
			Assert.Equal(Xml, doc.OuterXml);
		}

		[Fact]
		public async Task EnvelopedSignatureValidatesUntilTheDocumentChanges()
		{
			var doc = Load();
			var signer = new SBXMLSig.TElXMLSigner { Document = new TElXMLDOMDocument(doc), Key = RSA.Create(2048) };
			// An empty URI references the whole containing document, so changing any element text
			// afterwards changes the digest.
			signer.References.Add(new SBXMLSec.TElXMLReference { URI = "" });
			await signer.SignAsync();
			await signer.SaveEnvelopedAsync(new TElXMLDOMElement(doc.DocumentElement));
			Assert.True(await Verify(doc));

			doc.DocumentElement["item"].InnerText = "car";
			Assert.False(await Verify(doc));
		}

		[Fact]
		public async Task TwoStepSignatureTakesTheValueFromOutside()
		{
			var key = RSA.Create(2048);
			var doc = Load();
			var publicKey = RSA.Create();
			// ExportParameters(false) copies only the public part, so the signer cannot produce
			// the signature value itself.
			publicKey.ImportParameters(key.ExportParameters(false));
			var signer = new SBXMLSig.TElXMLSigner { Document = new TElXMLDOMDocument(doc), Key = publicKey };
			signer.References.Add(new SBXMLSec.TElXMLReference { URI = "" });
			var node = new ByRefParam<TElXMLDOMNode> { m_Value = new TElXMLDOMElement(doc.DocumentElement) };
			var state = await signer.InitiateAsyncSignAsync(node);

			// The hash prepared by InitiateAsyncSignAsync is signed here with the private key and
			// handed back in the state for CompleteAsyncSignAsync to place in the document.
			state.SignatureValue = key.SignHash(state.Hash, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			await signer.CompleteAsyncSignAsync(new TElXMLDOMDocument(doc), state);
			Assert.True(await Verify(doc));
		}
	}
}
