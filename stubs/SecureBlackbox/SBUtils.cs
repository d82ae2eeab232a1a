// Stands in for the vendor's SBUtils namespace: the error the signer and verifier stand-ins throw when called out of order.
using System;

namespace SBUtils
{
	public class XmlSecurityException : Exception
	{
		public XmlSecurityException(string message) : base(message) { }
	}
}
