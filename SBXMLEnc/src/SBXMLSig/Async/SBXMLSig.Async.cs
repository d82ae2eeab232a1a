/*
 * Wraps the XML signer's and verifier's blocking calls as tasks, each run on the thread pool
 * through Task.Run, with its result or exception carried by the returned task. The wrappers share
 * no state and add no locking, so calls on one signer or verifier should be awaited in the order
 * that object needs. The InitiateAsyncSignAsync overloads yield the TElDCAsyncState that
 * CompleteAsyncSignAsync accepts. Node arguments that are passed by reference travel inside
 * ByRefParam holders.
 */
using System.Threading.Tasks;
using SBTypes;
using SBConstants;
using SBUtils;

namespace SBXMLSig.Async
{
	public static class TElXMLSigner_AsyncExtensions
	{
		/// <summary>
		/// State has the TElDCAsyncState type that every InitiateAsyncSignAsync overload returns.
		/// </summary>
		public static Task CompleteAsyncSignAsync(this SBXMLSig.TElXMLSigner obj, SBXMLCore.TElXMLDOMDocument Document, SBDC.TElDCAsyncState State)
		{
			return Task.Run(() => obj.CompleteAsyncSign(Document, State));
		}
		
		public static Task GenerateSignatureAsync(this SBXMLSig.TElXMLSigner obj)
		{
			return Task.Run(() => obj.GenerateSignature());
		}
		
		public static Task GenerateSignatureAsyncAsync(this SBXMLSig.TElXMLSigner obj)
		{
			// Runs the signer's own GenerateSignatureAsync member on the pool, which is why the
			// suffix appears twice.
			return Task.Run(() => obj.GenerateSignatureAsync());
		}
		
		public static Task<SBDC.TElDCAsyncState> InitiateAsyncSignAsync(this SBXMLSig.TElXMLSigner obj, ByRefParam<SBXMLCore.TElXMLDOMNode> Node)
		{
			// A lambda cannot capture a ref parameter, so the node travels in a ByRefParam whose
			// m_Value field is passed by ref. Whatever InitiateAsyncSign assigns to it stays in
			// Node.m_Value and can be read once the task completes.
			return Task.Run(() => obj.InitiateAsyncSign(ref Node.m_Value));
		}
		
		public static Task<SBDC.TElDCAsyncState> InitiateAsyncSignAsync(
			this SBXMLSig.TElXMLSigner obj, 
			SBDCSec.TElDCParameters Pars, 
			ByRefParam<SBXMLCore.TElXMLDOMNode> Node)
		{
			return Task.Run(() => obj.InitiateAsyncSign(Pars, ref Node.m_Value));
		}
		
		public static Task<SBDC.TElDCAsyncState> InitiateAsyncSignAsync(
			this SBXMLSig.TElXMLSigner obj, 
			ByRefParam<SBXMLCore.TElXMLDOMNode> Node, 
			byte[] AdditionalData)
		{
			return Task.Run(() => obj.InitiateAsyncSign(ref Node.m_Value, AdditionalData));
		}
		
		public static Task<SBDC.TElDCAsyncState> InitiateAsyncSignAsync(
			this SBXMLSig.TElXMLSigner obj, 
			SBDCSec.TElDCParameters Pars, 
			ByRefParam<SBXMLCore.TElXMLDOMNode> Node, 
			byte[] AdditionalData)
		{
			return Task.Run(() => obj.InitiateAsyncSign(Pars, ref Node.m_Value, AdditionalData));
		}
		
		public static Task SaveAsync(this SBXMLSig.TElXMLSigner obj, ByRefParam<SBXMLCore.TElXMLDOMNode> Node)
		{
			// As in InitiateAsyncSignAsync, Save may replace the node through the ref, and the new
			// node is left in Node.m_Value after the await.
			return Task.Run(() => obj.Save(ref Node.m_Value));
		}
		
		public static Task<SBXMLCore.TElXMLDOMDocument> SaveDetachedAsync(this SBXMLSig.TElXMLSigner obj)
		{
			return Task.Run(() => obj.SaveDetached());
		}
		
		public static Task<SBXMLCore.TElXMLDOMElement> SaveEnvelopedAsync(this SBXMLSig.TElXMLSigner obj, SBXMLCore.TElXMLDOMElement ParentElement)
		{
			return Task.Run(() => obj.SaveEnveloped(ParentElement));
		}
		
		public static Task<SBXMLCore.TElXMLDOMElement> SaveEnvelopingAsync(this SBXMLSig.TElXMLSigner obj, SBXMLCore.TElXMLDOMNode EnvelopingNode)
		{
			return Task.Run(() => obj.SaveEnveloping(EnvelopingNode));
		}
		
		public static Task SignAsync(this SBXMLSig.TElXMLSigner obj)
		{
			return Task.Run(() => obj.Sign());
		}
		
		public static Task UpdateReferencesDigestAsync(this SBXMLSig.TElXMLSigner obj)
		{
			return Task.Run(() => obj.UpdateReferencesDigest());
		}
		
	}
	
	public static class TElXMLVerifier_AsyncExtensions
	{
		public static Task LoadAsync(this SBXMLSig.TElXMLVerifier obj, SBXMLCore.TElXMLDOMElement Element)
		{
			return Task.Run(() => obj.Load(Element));
		}
		
		public static Task RemoveSignatureAsync(this SBXMLSig.TElXMLVerifier obj)
		{
			return Task.Run(() => obj.RemoveSignature());
		}
		
		public static Task<bool> ValidateReferenceAsync(this SBXMLSig.TElXMLVerifier obj, SBXMLSec.TElXMLReference Reference)
		{
			// The task returns the bool from ValidateReference unchanged.
			return Task.Run(() => obj.ValidateReference(Reference));
		}
		
		public static Task<bool> ValidateReferencesAsync(this SBXMLSig.TElXMLVerifier obj)
		{
			return Task.Run(() => obj.ValidateReferences());
		}
		
		public static Task<bool> ValidateSignatureAsync(this SBXMLSig.TElXMLVerifier obj)
		{
			return Task.Run(() => obj.ValidateSignature());
		}
		
	}

}
