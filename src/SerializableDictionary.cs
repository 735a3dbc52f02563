/*
 * Wraps a private Dictionary and forwards every dictionary member to it, adding XML reading and
 * writing on top. WriteXml writes each pair as an item element holding a key element and a value
 * element, and each key and value is written by its own XmlSerializer. ReadXml reads that same
 * layout back and adds the pairs with Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

/// <summary>
/// A dictionary both savers can write: XmlSerializer through IXmlSerializable (item/key/value),
/// BinaryFormatter through the plain Dictionary field, so the empty subclasses need no
/// serialization constructor of their own.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IXmlSerializable
{
	/// <summary>
	/// Holds every entry. Binary serialization writes this field directly because the class is
	/// marked Serializable.
	/// </summary>
	private Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

	public TValue this[TKey key]
	{
		get { return _dictionary[key]; }
		set { _dictionary[key] = value; }
	}

	public Dictionary<TKey, TValue>.KeyCollection Keys { get { return _dictionary.Keys; } }
	public Dictionary<TKey, TValue>.ValueCollection Values { get { return _dictionary.Values; } }
	public int Count { get { return _dictionary.Count; } }

	public void Add(TKey key, TValue value) { _dictionary.Add(key, value); }
	public bool ContainsKey(TKey key) { return _dictionary.ContainsKey(key); }
	public bool ContainsValue(TValue value) { return _dictionary.ContainsValue(value); }
	public bool Remove(TKey key) { return _dictionary.Remove(key); }
	public bool TryGetValue(TKey key, out TValue value) { return _dictionary.TryGetValue(key, out value); }
	public void Clear() { _dictionary.Clear(); }
	public Dictionary<TKey, TValue>.Enumerator GetEnumerator() { return _dictionary.GetEnumerator(); }

	ICollection<TKey> IDictionary<TKey, TValue>.Keys { get { return _dictionary.Keys; } }
	ICollection<TValue> IDictionary<TKey, TValue>.Values { get { return _dictionary.Values; } }
	/// <summary>
	/// Always writable, like the wrapped dictionary.
	/// </summary>
	bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly { get { return false; } }
	void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) { _dictionary.Add(item.Key, item.Value); }
	bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) { return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Contains(item); }
	void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int index) { ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).CopyTo(array, index); }
	bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) { return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Remove(item); }
	IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() { return _dictionary.GetEnumerator(); }
	IEnumerator IEnumerable.GetEnumerator() { return _dictionary.GetEnumerator(); }

	public XmlSchema GetSchema()
	{
		// No schema is given.
		return null;
	}

	public void ReadXml(XmlReader reader)
	{
		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

		// IsEmptyElement must be read before Read moves past the wrapper element. A self-closing
		// wrapper has no end tag, so returning here avoids reading one.
		bool wasEmpty = reader.IsEmptyElement;
		reader.Read();
		if (wasEmpty)
			return;

		// MoveToContent skips whitespace, so the loop stops at the wrapper's end tag. Each pass
		// consumes one whole item element.
		while (reader.MoveToContent() != XmlNodeType.EndElement)
		{
			reader.ReadStartElement("item");
			reader.ReadStartElement("key");
			// The inner serializer reads the element it would write for TKey, for example an int
			// element for an int key.
			TKey key = (TKey)keySerializer.Deserialize(reader);
			reader.ReadEndElement();
			reader.ReadStartElement("value");
			TValue value = (TValue)valueSerializer.Deserialize(reader);
			reader.ReadEndElement();
			reader.ReadEndElement();
			// Add throws on a duplicate key, so XML that repeats a key fails to load instead of
			// overwriting the entry.
			Add(key, value);
		}
		// Consumes the wrapper's end tag so the caller's reader carries on after this dictionary.
		reader.ReadEndElement();
	}

	public void WriteXml(XmlWriter writer)
	{
		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

		// The caller writes the wrapper element; only the item elements are written inside it.
		foreach (KeyValuePair<TKey, TValue> pair in _dictionary)
		{
			writer.WriteStartElement("item");
			writer.WriteStartElement("key");
			keySerializer.Serialize(writer, pair.Key);
			writer.WriteEndElement();
			writer.WriteStartElement("value");
			valueSerializer.Serialize(writer, pair.Value);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
	}
}
