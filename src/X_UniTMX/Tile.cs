using UnityEngine;

namespace X_UniTMX
{
	/// <summary>
	/// A tile of a tileset, or one placed in a layer (a copy of its tileset tile with its own
	/// GameObject). OriginalID and CurrentID are the global tile id.
	/// </summary>
	public class Tile
	{
		public int OriginalID;
		public int CurrentID;
		public TileSet TileSet;
		public Sprite TileSprite;
		public GameObject TileGameObject;
		public PropertyCollection Properties;

		public Tile(TileSet tileSet, int id, Sprite sprite, PropertyCollection properties)
		{
			TileSet = tileSet;
			OriginalID = id;
			CurrentID = id;
			TileSprite = sprite;
			Properties = properties;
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
