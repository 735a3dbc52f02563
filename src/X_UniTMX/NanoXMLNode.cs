using System.Collections.Generic;
using System.Xml;

namespace TObject.Shared
{
	/// <summary>
	/// An XML element: its name, child elements and attributes (GetAttribute gives null for a
	/// missing one).
	/// </summary>
	public class NanoXMLNode
	{
		public string Name;
		public List<NanoXMLNode> SubNodes = new List<NanoXMLNode>();

		private XmlElement _element;

		public NanoXMLNode(XmlElement element)
		{
			_element = element;
			Name = element.Name;
			foreach (XmlNode child in element.ChildNodes)
			{
				if (child is XmlElement)
				{
					SubNodes.Add(new NanoXMLNode((XmlElement)child));
				}
			}
		}

		public NanoXMLAttribute GetAttribute(string name)
		{
			return _element.HasAttribute(name) ? new NanoXMLAttribute(name, _element.GetAttribute(name)) : null;
		}
	}
}
