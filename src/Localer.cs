using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Texts by key from Resources Data/Localization/en (&lt;t k="key"&gt;text&lt;/t&gt;); an unknown key
/// is returned as it is.
/// </summary>
public static class Localer
{
	private static Dictionary<string, string> _texts;

	public static string GetText(string key)
	{
		if (_texts == null)
		{
			_texts = new Dictionary<string, string>();
			XmlDocument document = new XmlDocument();
			document.LoadXml(Resources.Load<TextAsset>("Data/Localization/en").text);
			foreach (XmlNode node in document.GetElementsByTagName("t"))
				_texts[node.Attributes["k"].Value] = node.InnerText;
		}
		string text;
		return _texts.TryGetValue(key, out text) ? text : key;
	}
}
