using System.Xml;

namespace TObject.Shared
{
	/// <summary>
	/// A small XML document: just the root element as a NanoXMLNode.
	/// </summary>
	public class NanoXMLDocument
	{
		public NanoXMLNode RootNode;

		public NanoXMLDocument(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			RootNode = new NanoXMLNode(doc.DocumentElement);
		}
	}
}
