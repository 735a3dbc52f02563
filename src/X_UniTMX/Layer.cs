using System.Xml;

namespace X_UniTMX
{
	/// <summary>
	/// A map layer. A name like "New-3" gives NameWithoutIndex "New" and Index 3; a name without a
	/// numeric suffix has Index 0.
	/// </summary>
	public class Layer
	{
		public string Name;
		public string NameWithoutIndex;
		public int Index;
		public int Width;
		public int Height;
		public Map BaseMap;
		public PropertyCollection Properties;

		public Layer(Map map, XmlElement node)
		{
			BaseMap = map;
			Name = node.GetAttribute("name");
			Width = int.Parse(node.GetAttribute("width"));
			Height = int.Parse(node.GetAttribute("height"));
			Properties = new PropertyCollection(node);

			int dash = Name.LastIndexOf('-');
			NameWithoutIndex = dash > 0 && int.TryParse(Name.Substring(dash + 1), out Index) ? Name.Substring(0, dash) : Name;
		}

		public bool HasProperty(string name)
		{
			return Properties.HasProperty(name);
		}

		public string GetPropertyAsString(string name)
		{
			return Properties.GetPropertyAsString(name);
		}

		public int GetPropertyAsInt(string name)
		{
			return Properties.GetPropertyAsInt(name);
		}
	}
}
