using System;

namespace RalleNia
{
    /// <summary>
    /// relationship of a relationship part; sorts by Id ordinally, as the OPC relationship transform orders them
    /// </summary>
    class SortXmlNodes : IComparable<SortXmlNodes>
    {
        public string _xmlNodeID;
        public string _xmlNodeTarget;
        public string _xmlNodeType;
        public string _xmlNodeStr;

        public int CompareTo(SortXmlNodes other)
        {
            return string.CompareOrdinal(_xmlNodeID, other._xmlNodeID);
        }
    }
}
