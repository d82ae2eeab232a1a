using System;


namespace RalleNia
{
    /// <summary>
    /// object representing verification details of an inidividual part
    /// </summary>
    class DocPartsVerificationDetails
    {
        public Uri partUri { get; set; }
        /// <summary>
        /// Both are plain strings, and nothing here checks PartHash against the algorithm HashAlgo
        /// names.
        /// </summary>
        public string PartHash { get; set; }
        public string HashAlgo { get; set; }
    }
}
