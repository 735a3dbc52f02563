namespace X_UniTMX
{
	/// <summary>
	/// The tiles of a layer by column and row; an empty place is null.
	/// </summary>
	public class TileGrid
	{
		public int Width;
		public int Height;

		private Tile[,] _tiles;

		public TileGrid(int width, int height)
		{
			Width = width;
			Height = height;
			_tiles = new Tile[width, height];
		}

		public Tile this[int x, int y]
		{
			get { return _tiles[x, y]; }
			set { _tiles[x, y] = value; }
		}
	}
}
