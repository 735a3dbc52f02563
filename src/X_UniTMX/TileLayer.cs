using System;
using System.Collections.Generic;
using System.Xml;

namespace X_UniTMX
{
	/// <summary>
	/// A &lt;layer&gt; whose &lt;data&gt; is CSV global tile ids (0 = no tile). The top bits of an id
	/// are Tiled's flip flags; FlippedX keeps the horizontal one.
	/// </summary>
	public class TileLayer : Layer
	{
		const uint FLIPPED_HORIZONTALLY = 0x80000000;

		public TileGrid Tiles;
		internal bool[,] FlippedX;

		public TileLayer(Map map, XmlElement node, List<TileSet> tileSets) : base(map, node)
		{
			Tiles = new TileGrid(Width, Height);
			FlippedX = new bool[Width, Height];
			string[] ids = node["data"].InnerText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < Width * Height; i++)
			{
				uint raw = uint.Parse(ids[i].Trim());
				int gid = (int)(raw & 0x1FFFFFFF);
				if (gid == 0)
				{
					continue;
				}
				TileSet tileSet = tileSets.FindLast(t => t.FirstGID <= gid);
				Tile tile = tileSet.Tiles[gid];
				Tiles[i % Width, i / Width] = new Tile(tileSet, gid, tile.TileSprite, tile.Properties);
				FlippedX[i % Width, i / Width] = (raw & FLIPPED_HORIZONTALLY) != 0;
			}
		}
	}
}
