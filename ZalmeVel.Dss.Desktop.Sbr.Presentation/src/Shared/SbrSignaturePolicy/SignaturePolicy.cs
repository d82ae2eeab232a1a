namespace ZalmeVel.Dss.Desktop.Sbr.Shared.SbrSignaturePolicy
{
    /// <summary>The signature policy a signature is made under (its XAdES SignaturePolicyIdentifier).</summary>
    public interface ISignaturePolicy
    {
        string Identifier { get; }
        string Description { get; }
    }

    /// <summary>Version 2.1 of the SBR assurance signature policy.</summary>
    public class SignaturePolicy2_1 : ISignaturePolicy
    {
        public string Identifier => "urn:sbr:assurance:signature-policy:2.1";
        public string Description => "SBR Assurance ondertekenbeleid 2.1";
    }
}
