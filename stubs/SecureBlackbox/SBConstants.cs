// Stands in for the vendor's SBConstants namespace: the result codes TElXMLDecryptor.Decrypt returns.
namespace SBConstants
{
	public static class SBXMLDecryptionResult
	{
		public const int Ok = 0;
		public const int NoEncryptedData = 1;
		public const int NoKey = 2;
		public const int DecryptionFailed = 3;
	}
}
