using System;
using System.Xml;

namespace RalleNia
{
    /// <summary>
    /// object representing a signature line (o:signatureline) found in the document
    /// </summary>
    class SignatureLineContent
    {
        public string OfficeID { get; set; }
        public string SignerEmail { get; set; }
        public string SignerName { get; set; }
        public string ProviderId { get; set; }
        public string SuggestedSignerRole { get; set; }
        public string SigLineImageID { get; set; }
        public string SigImageUri { get; set; }
        public XmlNode SignatureLineNode { get; set; }
    }
}
