using System.Threading.Tasks;
using SBTypes;
using SBConstants;
using SBUtils;

namespace SBXMLSig.Async
{
	/// <summary>
	/// These wrappers add no ordering of their own. Await each task before starting the next step
	/// on the same signer.
	/// </summary>
	public static class TElXMLSigner_AsyncExtensions
	{
		public static Task CompleteAsyncSignAsync(this SBXMLSig.TElXMLSigner obj, SBXMLCore.TElXMLDOMDocument Document, SBDC.TElDCAsyncState State)
		{
			var task = Task.Run(() => { 
				obj.CompleteAsyncSign(Document, State); 
				return; 
			} ); 
			return task; 
		}
		
		public static Task GenerateSignatureAsync(this SBXMLSig.TElXMLSigner obj)
		{
			var task = Task.Run(() => { 
				obj.GenerateSignature(); 
				return; 
			} ); 
			return task; 
		}
		
		/// <summary>
		/// This wraps the signer's own GenerateSignatureAsync method. The task completes once that
		/// call returns on the pool thread.
		/// </summary>
		public static Task GenerateSignatureAsyncAsync(this SBXMLSig.TElXMLSigner obj)
		{
			var task = Task.Run(() => { 
				obj.GenerateSignatureAsync(); 
				return; 
			} ); 
			return task; 
		}
		
		/// <summary>
		/// Node is passed by reference through m_Value, so the signer may replace it on the pool
		/// thread. Read Node.m_Value only after the task has completed, because reading it earlier
		/// can show the old node.
		/// </summary>
		public static Task<SBDC.TElDCAsyncState> InitiateAsyncSignAsync(this SBXMLSig.TElXMLSigner obj, ByRefParam<SBXMLCore.TElXMLDOMNode> Node)
		{
			var task = Task.Run(() => { 
				var result = obj.InitiateAsyncSign(ref Node.m_Value); 
				return result; 
			} ); 
			return task; 
		}
		
		/// <summary>
		/// Pars is forwarded unchanged. Node follows the same by-reference rule as the overload
		/// above.
		/// </summary>
		public static Task<SBDC.TElDCAsyncState> InitiateAsyncSignAsync(
			this SBXMLSig.TElXMLSigner obj, 
			SBDCSec.TElDCParameters Pars, 
			ByRefParam<SBXMLCore.TElXMLDOMNode> Node)
		{
			var task = Task.Run(() => {
				var result = obj.InitiateAsyncSign(Pars, ref Node.m_Value);
				return result;
			});

			return task;
		}
		
		/// <summary>
		/// AdditionalData is passed as the same array reference. Changing it before the task
		/// completes changes what the signer reads.
		/// </summary>
		public static Task<SBDC.TElDCAsyncState> InitiateAsyncSignAsync(
			this SBXMLSig.TElXMLSigner obj, 
			ByRefParam<SBXMLCore.TElXMLDOMNode> Node, 
			byte[] AdditionalData)
		{
			var task = Task.Run(() => {
				var result = obj.InitiateAsyncSign(ref Node.m_Value, AdditionalData);
				return result;
			});

			return task;
		}
		
		public static Task<SBDC.TElDCAsyncState> InitiateAsyncSignAsync(
			this SBXMLSig.TElXMLSigner obj, 
			SBDCSec.TElDCParameters Pars, 
			ByRefParam<SBXMLCore.TElXMLDOMNode> Node, 
			byte[] AdditionalData)
		{
			var task = Task.Run(() => {
				var result = obj.InitiateAsyncSign(Pars, ref Node.m_Value, AdditionalData);
				return result;
			});

			return task;
		}
		
		/// <summary>
		/// Save may replace Node.m_Value. The new value is visible to the caller only after this
		/// task has been awaited.
		/// </summary>
		public static Task SaveAsync(this SBXMLSig.TElXMLSigner obj, ByRefParam<SBXMLCore.TElXMLDOMNode> Node)
		{
			var task = Task.Run(() => { 
				obj.Save(ref Node.m_Value); 
				return; 
			} ); 
			return task; 
		}
		
		public static Task<SBXMLCore.TElXMLDOMDocument> SaveDetachedAsync(this SBXMLSig.TElXMLSigner obj)
		{
			var task = Task.Run(() => { 
				var result = obj.SaveDetached(); 
				return result; 
			} ); 
			return task; 
		}
		
		public static Task<SBXMLCore.TElXMLDOMElement> SaveEnvelopedAsync(this SBXMLSig.TElXMLSigner obj, SBXMLCore.TElXMLDOMElement ParentElement)
		{
			var task = Task.Run(() => { 
				var result = obj.SaveEnveloped(ParentElement); 
				return result; 
			} ); 
			return task; 
		}
		
		public static Task<SBXMLCore.TElXMLDOMElement> SaveEnvelopingAsync(this SBXMLSig.TElXMLSigner obj, SBXMLCore.TElXMLDOMNode EnvelopingNode)
		{
			var task = Task.Run(() => { 
				var result = obj.SaveEnveloping(EnvelopingNode); 
				return result; 
			} ); 
			return task; 
		}
		
		public static Task SignAsync(this SBXMLSig.TElXMLSigner obj)
		{
			var task = Task.Run(() => { 
				obj.Sign(); 
				return; 
			} ); 
			return task; 
		}
		
		public static Task UpdateReferencesDigestAsync(this SBXMLSig.TElXMLSigner obj)
		{
			var task = Task.Run(() => { 
				obj.UpdateReferencesDigest(); 
				return; 
			} ); 
			return task; 
		}
		
	}
	
	/// <summary>
	/// The validation results come back as the task's bool. A call that throws surfaces as a
	/// faulted task rather than as false.
	/// </summary>
	public static class TElXMLVerifier_AsyncExtensions
	{
		public static Task LoadAsync(this SBXMLSig.TElXMLVerifier obj, SBXMLCore.TElXMLDOMElement Element)
		{
			var task = Task.Run(() => { 
				obj.Load(Element); 
				return; 
			} ); 
			return task; 
		}
		
		public static Task RemoveSignatureAsync(this SBXMLSig.TElXMLVerifier obj)
		{
			var task = Task.Run(() => { 
				obj.RemoveSignature(); 
				return; 
			} ); 
			return task; 
		}
		
		public static Task<bool> ValidateReferenceAsync(this SBXMLSig.TElXMLVerifier obj, SBXMLSec.TElXMLReference Reference)
		{
			var task = Task.Run(() => { 
				var result = obj.ValidateReference(Reference); 
				return result; 
			} ); 
			return task; 
		}
		
		public static Task<bool> ValidateReferencesAsync(this SBXMLSig.TElXMLVerifier obj)
		{
			var task = Task.Run(() => { 
				var result = obj.ValidateReferences(); 
				return result; 
			} ); 
			return task; 
		}
		
		public static Task<bool> ValidateSignatureAsync(this SBXMLSig.TElXMLVerifier obj)
		{
			var task = Task.Run(() => { 
				var result = obj.ValidateSignature(); 
				return result; 
			} ); 
			return task; 
		}
		
	}

}
