using System.Threading.Tasks;
using SBTypes; 
using SBConstants;
using SBUtils;

namespace SBXMLEnc.Async
{
	/// <summary>
	/// Each wrapper runs the synchronous call on a thread-pool thread through Task.Run. An
	/// exception thrown by the call is stored in the returned task and is rethrown when the task is
	/// awaited. None of these wrappers accepts a cancellation token.
	/// </summary>
	public static class TElXMLDecryptor_AsyncExtensions
	{
		/// <summary>
		/// Nothing here serializes calls on obj. Starting a second operation before the first task
		/// finishes runs both on the same instance at once.
		/// </summary>
		public static Task<int> DecryptAsync(this SBXMLEnc.TElXMLDecryptor obj, SBXMLCore.TElXMLDOMDocument OwnerDocument)
		{
			var task = Task.Run(() => { 
				var result = obj.Decrypt(OwnerDocument); 
				return result; 
			} ); 
			return task; 
		}
		
		public static Task LoadAsync(this SBXMLEnc.TElXMLDecryptor obj, SBXMLCore.TElXMLDOMDocument Document)
		{
			var task = Task.Run(() => { 
				obj.Load(Document); 
				return; 
			} ); 
			return task; 
		}
		
		public static Task LoadAsync(this SBXMLEnc.TElXMLDecryptor obj, SBXMLCore.TElXMLDOMElement Element)
		{
			var task = Task.Run(() => { 
				obj.Load(Element); 
				return; 
			} ); 
			return task; 
		}
		
	}
	
	public static class TElXMLEncryptor_AsyncExtensions
	{
		public static Task EncryptAsync(this SBXMLEnc.TElXMLEncryptor obj, byte[] Data)
		{
			var task = Task.Run(() => { 
				obj.Encrypt(Data); 
				return; 
			} ); 
			return task; 
		}
		
		public static Task EncryptAsync(this SBXMLEnc.TElXMLEncryptor obj, SBXMLCore.TElXMLDOMNode Data)
		{
			var task = Task.Run(() => { 
				obj.Encrypt(Data); 
				return; 
			} ); 
			return task; 
		}
		
		public static Task EncryptAsync(this SBXMLEnc.TElXMLEncryptor obj, SBXMLCore.TElXMLDOMNodeList Data)
		{
			var task = Task.Run(() => { 
				obj.Encrypt(Data); 
				return; 
			} ); 
			return task; 
		}
		
		/// <summary>
		/// The task's result is the element returned by Save(Document).
		/// </summary>
		public static Task<SBXMLCore.TElXMLDOMElement> SaveAsync(this SBXMLEnc.TElXMLEncryptor obj, SBXMLCore.TElXMLDOMDocument Document)
		{
			var task = Task.Run(() => { 
				var result = obj.Save(Document); 
				return result; 
			} ); 
			return task; 
		}
		
		public static Task<SBXMLCore.TElXMLDOMDocument> SaveToDocumentAsync(this SBXMLEnc.TElXMLEncryptor obj)
		{
			var task = Task.Run(() => { 
				var result = obj.SaveToDocument(); 
				return result; 
			} ); 
			return task; 
		}
		
	}

}
