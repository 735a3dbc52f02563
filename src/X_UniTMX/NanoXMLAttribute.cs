/*
 * Pairs an XML attribute's name with its text value; NanoXMLNode.GetAttribute builds these.
 */
namespace TObject.Shared
{
	public class NanoXMLAttribute
	{
		public string Name;
		public string Value;

		public NanoXMLAttribute(string name, string value)
		{
			Name = name;
			Value = value;
		}
	}
}
