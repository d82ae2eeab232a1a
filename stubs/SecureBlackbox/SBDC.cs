// Stands in for the vendor's SBDC.TElDCAsyncState and SBDCSec.TElDCParameters: the state of a two-step signature
// (hash of SignedInfo out to the remote signer, signature value back in) and the parameters the caller passes with it.
using System.Collections.Generic;

namespace SBDC
{
	public class TElDCAsyncState
	{
		public byte[] Hash { get; internal set; }
		// set by the caller from the remote signer's answer before CompleteAsyncSign
		public byte[] SignatureValue { get; set; }
	}
}

namespace SBDCSec
{
	public class TElDCParameters : Dictionary<string, string> { }
}
