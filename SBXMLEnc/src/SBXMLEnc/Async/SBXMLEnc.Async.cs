/*
 * Exposes the XML decryptor's and encryptor's blocking Load, Decrypt, Encrypt and Save calls as
 * awaitable tasks by running each one on a thread-pool thread through Task.Run. No state is kept
 * here, and every call acts directly on the object passed in. Any order of calls that object needs
 * is kept by awaiting each task before starting the next.
 */
using System.Threading.Tasks;
using SBTypes; 
using SBConstants;
using SBUtils;

namespace SBXMLEnc.Async
{
	public static class TElXMLDecryptor_AsyncExtensions
	{
		public static Task<int> DecryptAsync(this SBXMLEnc.TElXMLDecryptor obj, SBXMLCore.TElXMLDOMDocument OwnerDocument)
		{
			// If Decrypt throws, the exception is stored in the returned task and rethrown on
			// await. Otherwise its int result passes through unchanged.
			return Task.Run(() => obj.Decrypt(OwnerDocument));
		}
		
		public static Task LoadAsync(this SBXMLEnc.TElXMLDecryptor obj, SBXMLCore.TElXMLDOMDocument Document)
		{
			return Task.Run(() => obj.Load(Document));
		}
		
		public static Task LoadAsync(this SBXMLEnc.TElXMLDecryptor obj, SBXMLCore.TElXMLDOMElement Element)
		{
			return Task.Run(() => obj.Load(Element));
		}
		
	}
	
	public static class TElXMLEncryptor_AsyncExtensions
	{
		public static Task EncryptAsync(this SBXMLEnc.TElXMLEncryptor obj, byte[] Data)
		{
			return Task.Run(() => obj.Encrypt(Data));
		}
		
		public static Task EncryptAsync(this SBXMLEnc.TElXMLEncryptor obj, SBXMLCore.TElXMLDOMNode Data)
		{
			return Task.Run(() => obj.Encrypt(Data));
		}
		
		public static Task EncryptAsync(this SBXMLEnc.TElXMLEncryptor obj, SBXMLCore.TElXMLDOMNodeList Data)
		{
			return Task.Run(() => obj.Encrypt(Data));
		}
		
		public static Task<SBXMLCore.TElXMLDOMElement> SaveAsync(this SBXMLEnc.TElXMLEncryptor obj, SBXMLCore.TElXMLDOMDocument Document)
		{
			return Task.Run(() => obj.Save(Document));
		}
		
		public static Task<SBXMLCore.TElXMLDOMDocument> SaveToDocumentAsync(this SBXMLEnc.TElXMLEncryptor obj)
		{
			return Task.Run(() => obj.SaveToDocument());
		}
		
	}

}
