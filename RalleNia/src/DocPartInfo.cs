using System;
using System.IO;

namespace RalleNia
{
    /// <summary>
    /// object representing a part of the package (signature XML part) as it was read
    /// </summary>
    class DocPartInfo
    {
        public Uri partUri { get; set; }
        public Stream partStream { get; set; }
        public string originalXml { get; set; }
        public bool isImage { get; set; }
    }
}
