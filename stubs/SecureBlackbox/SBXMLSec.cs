// Stands in for the vendor's SBXMLSec.TElXMLReference: one ds:Reference of a signature.
using SBXMLCore;

namespace SBXMLSec
{
	public class TElXMLReference
	{
		// "" the whole document (enveloped); "#id" an element of the signer's document (detached when the signature is
		// saved apart from it) or of URINode
		public string URI { get; set; }
		// data carried inside the signature as ds:Object with id URI (enveloping)
		public TElXMLDOMNode URINode { get; set; }
	}
}
