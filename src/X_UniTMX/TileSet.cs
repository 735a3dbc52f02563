using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace X_UniTMX
{
	/// <summary>
	/// An embedded &lt;tileset&gt;. Tiles holds every tile of the set by global id, so a tile's
	/// neighbours in the set are found by id (the vein layer reads OriginalID + 6). The image, if
	/// any, is loaded from Resources by its path without extension; missing art gives blank sprites.
	/// </summary>
	public class TileSet
	{
		public int FirstGID;
		public Dictionary<int, Tile> Tiles = new Dictionary<int, Tile>();

		public TileSet(XmlElement node)
		{
			FirstGID = int.Parse(node.GetAttribute("firstgid"));
			int tileWidth = int.Parse(node.GetAttribute("tilewidth"));
			int tileHeight = int.Parse(node.GetAttribute("tileheight"));
			int count = int.Parse(node.GetAttribute("tilecount"));
			int columns = node.HasAttribute("columns") ? int.Parse(node.GetAttribute("columns")) : count;
			XmlElement image = node["image"];
			Texture2D texture = image == null ? null : Resources.Load<Texture2D>(Path.ChangeExtension(image.GetAttribute("source"), null));
			int textureHeight = texture == null ? tileHeight : texture.height;

			for (int i = 0; i < count; i++)
			{
				// Tiled counts rows from the top of the image, textures from the bottom.
				Rect rect = new Rect(i % columns * tileWidth, textureHeight - (i / columns + 1) * tileHeight, tileWidth, tileHeight);
				XmlNode tileNode = node.SelectSingleNode("tile[@id='" + i + "']");
				Tiles[FirstGID + i] = new Tile(this, FirstGID + i, Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f)), new PropertyCollection(tileNode));
			}
		}
	}
}
