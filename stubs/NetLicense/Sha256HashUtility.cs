// Stand-in for the licensing library's hash helper (NetLicense.Logic.Classes.Sha256HashUtility).
using System;
using System.IO;
using System.Security.Cryptography;

namespace NetLicense.Logic.Classes
{
    public class Sha256HashUtility
    {
        /// <summary>SHA-256 of the stream as upper-case hex pairs joined by dashes ("AB-CD-...").</summary>
        public string CalculateHash(Stream stream)
        {
            using (var sha256 = SHA256.Create())
            {
                return BitConverter.ToString(sha256.ComputeHash(stream));
            }
        }
    }
}
