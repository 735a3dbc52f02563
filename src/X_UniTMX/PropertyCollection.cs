using System.Collections.Generic;
using System.Xml;

namespace X_UniTMX
{
	/// <summary>
	/// The &lt;properties&gt; of a map, layer or tile (none for a null node). Asking for a missing property throws.
	/// </summary>
	public class PropertyCollection : List<Property>
	{
		public PropertyCollection(XmlNode owner)
		{
			if (owner == null)
			{
				return;
			}
			foreach (XmlElement p in owner.SelectNodes("properties/property"))
			{
				Add(new Property(p.GetAttribute("name"), p.HasAttribute("value") ? p.GetAttribute("value") : p.InnerText));
			}
		}

		public bool HasProperty(string name)
		{
			return Exists(p => p.Name == name);
		}

		public string GetPropertyAsString(string name)
		{
			return Find(p => p.Name == name).RawValue;
		}

		public int GetPropertyAsInt(string name)
		{
			return int.Parse(GetPropertyAsString(name));
		}
	}
}
