/*
 * Pairs one signature's verification data (URI, XML, hash, preferred algorithm,
 * counter-signatures) with its signed content: part info, per-part hashes, signature line and
 * creation time.
 */
using System;
using System.Collections.Generic;

namespace RalleNia
{
    /// <summary>
    /// object representing document parts verification details
    /// </summary>
    class SignatureCompositionDetails
    {
        /* Verification Data */
        public string SetupID { get; set; }
        public Uri SignatureUri { get; set; }
        public string SignatureXml { get; set; }
        public string SignaturePartHash { get; set; }
        public string PreferredHashAlgo { get; set; }
        public List<string> CounterSignatures = new List<string>();

        /// <summary>
        /// Zero on a new object, since the list starts empty.
        /// </summary>
        public int CounterSignatureCount() { return CounterSignatures.Count; }

        /* Actual Data */
        public DocPartInfo SignatureDocPartInfo { get; set; }

        /// <summary>
        /// One entry per part, each with its own URI, hash and algorithm.
        /// </summary>
        public List<DocPartsVerificationDetails> lstPackageObject = new List<DocPartsVerificationDetails>();

        public SignatureLineContent SignaturLine { get; set; }

        public string SignatureCreationTime { get; set; }
        public string SignatureCreationFormat { get; set; }
    }
}
