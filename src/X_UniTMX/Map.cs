using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace X_UniTMX
{
	/// <summary>
	/// An orthogonal Tiled map read from TMX text (embedded tilesets, CSV layer data). Unless
	/// dataOnly, it builds the board: MapObject holds one Cell per map place, at
	/// (x, -(y + 1)) cell sizes so that MatchBoard.GetCellOnPoint finds it, and every layer tile
	/// becomes a GameObject named after its layer, with a SpriteRenderer, under its cell, handed to
	/// Cell.OnAddTileToCell in layer order. The callback runs when the map is ready.
	/// </summary>
	public class Map
	{
		public int Width;
		public int Height;
		public List<Layer> Layers = new List<Layer>();
		public GameObject MapObject;
		public Material ShiningMaterial;
		private PropertyCollection _properties;
		private Cell[,] _cells;

		public Map(string mapName, string mapText, bool dataOnly, Action<Map> onMapLoaded)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(mapText);
			XmlElement root = doc.DocumentElement;
			Width = int.Parse(root.GetAttribute("width"));
			Height = int.Parse(root.GetAttribute("height"));
			_properties = new PropertyCollection(root);

			List<TileSet> tileSets = new List<TileSet>();
			foreach (XmlElement node in root.SelectNodes("tileset"))
			{
				tileSets.Add(new TileSet(node));
			}
			foreach (XmlElement node in root.SelectNodes("layer"))
			{
				Layers.Add(new TileLayer(this, node, tileSets));
			}

			if (!dataOnly)
			{
				BuildBoard(mapName);
			}
			onMapLoaded(this);
		}

		private void BuildBoard(string mapName)
		{
			MapObject = new GameObject(mapName);
			ShiningMaterial = Resources.Load<Material>("Materials/LevelTileShining");
			int levelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;

			_cells = new Cell[Width, Height];
			for (int y = 0; y < Height; y++)
			{
				for (int x = 0; x < Width; x++)
				{
					GameObject cellObject = new GameObject("Cell_" + x + "_" + y);
					cellObject.transform.SetParent(MapObject.transform, false);
					cellObject.transform.localPosition = new Vector3(x * MatchConsts.CELL_SIZE.x, -(y + 1) * MatchConsts.CELL_SIZE.y, 0) / 100f;
					_cells[x, y] = cellObject.AddComponent<Cell>();
					_cells[x, y].Initialize(new BoardPos(x, y));
				}
			}

			foreach (TileLayer layer in Layers)
			{
				for (int y = 0; y < Height; y++)
				{
					for (int x = 0; x < Width; x++)
					{
						Tile tile = layer.Tiles[x, y];
						if (tile == null)
						{
							continue;
						}
						tile.TileGameObject = new GameObject(layer.Name);
						tile.TileGameObject.transform.SetParent(_cells[x, y].transform, false);
						tile.TileGameObject.AddComponent<SpriteRenderer>().sprite = tile.TileSprite;
						if (layer.FlippedX[x, y])
						{
							tile.TileGameObject.transform.localScale = new Vector3(-1, 1, 1);
						}
						_cells[x, y].OnAddTileToCell(tile, layer, levelNumber);
					}
				}
			}
		}

		public Cell GetCell(int x, int y)
		{
			if (x < 0 || y < 0 || x >= Width || y >= Height)
			{
				return null;
			}
			return _cells[x, y];
		}

		public Cell GetCell(BoardPos pos)
		{
			return GetCell(pos.x, pos.y);
		}

		public Layer GetLayer(string name)
		{
			return Layers.Find(l => l.Name == name);
		}

		public bool HasProperty(string name)
		{
			return _properties.HasProperty(name);
		}

		public string GetPropertyAsString(string name)
		{
			return _properties.GetPropertyAsString(name);
		}

		public int GetPropertyAsInt(string name)
		{
			return _properties.GetPropertyAsInt(name);
		}
	}
}
