// Stands in for the vendor's SBDC.TElDCAsyncState and SBDCSec.TElDCParameters: the state of a two-step signature
// (hash of SignedInfo out to the remote signer, signature value back in) and the caller's parameters it carries.
using System.Collections.Generic;

namespace SBDC
{
	public class TElDCAsyncState
	{
		public string HashAlgorithm { get; internal set; }
		public byte[] Hash { get; internal set; }
		public SBDCSec.TElDCParameters Parameters { get; internal set; }
		public byte[] AdditionalData { get; internal set; }
		// set by the caller from the remote signer's answer before CompleteAsyncSign
		public byte[] SignatureValue { get; set; }
	}
}

namespace SBDCSec
{
	public class TElDCParameters : Dictionary<string, string> { }
}
