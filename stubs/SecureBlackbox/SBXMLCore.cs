// Stands in for the vendor's SBXMLCore DOM types: thin wrappers around the System.Xml node, element, document and node list.
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SBXMLCore
{
	public class TElXMLDOMNode
	{
		public TElXMLDOMNode(XmlNode node) { Node = node; }

		public XmlNode Node { get; }
	}

	public class TElXMLDOMElement : TElXMLDOMNode
	{
		public TElXMLDOMElement(XmlElement element) : base(element) { }
	}

	public class TElXMLDOMDocument : TElXMLDOMNode
	{
		public TElXMLDOMDocument(XmlDocument document) : base(document) { }
	}

	public class TElXMLDOMNodeList
	{
		public TElXMLDOMNodeList(IEnumerable<XmlNode> nodes) { Nodes = nodes.ToList(); }

		internal List<XmlNode> Nodes { get; }
	}
}
