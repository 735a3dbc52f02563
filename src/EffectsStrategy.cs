/*
 * Makes level tiles shine and plays glow-chip explosion effects. OnInit groups every cell of type
 * TT_LevelTile by area index. Shining starts only when the start-level animation finishes or
 * BVT_ShineLevelTiles arrives. Update then makes all remaining tiles of the active area shine
 * together each time the timer passes the delay. Taken tiles are dropped from their list and the
 * delay is recalculated.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectsStrategy : IBoardStrategy {
	/// <summary>
	/// Maps an area index to the level-tile cells still on the board in that area.
	/// </summary>
	private Dictionary<int, List<Cell>> _levelTiles = new Dictionary<int, List<Cell>>();
	

	private bool _shineEnabled = false;
	private bool _shineUnlocked = false;
	private float _shineTimer = 0.0f;
	private float _shineDelay;
	private MatchBoard _board;
	
	public EffectsStrategy()
	{
		
	}

	public void OnUnInit()
	{
		EventManager.OnStartLevelAnimationFinishedEvent -= OnStartLevelAnimationFinishedEvent;
	}
	
	public void OnInit(MatchBoard board)
	{
		EventManager.OnStartLevelAnimationFinishedEvent += OnStartLevelAnimationFinishedEvent;
		
		_board = board;

		_shineEnabled = true;
		
		for (int stepY = 0; stepY < board.BoardSize.y; stepY++)
		{
			for (int stepX = 0; stepX < board.BoardSize.x; stepX++)
			{
				Cell cell = board.GetCell(stepX, stepY);
			
				if (cell && cell.AreaIndex >= 0 && cell.TileType == TileType.TT_LevelTile)
				{
					cell.InitShineDelay(board.MatchBoardData.AreaData[cell.AreaIndex]);
					
					if (!_levelTiles.ContainsKey(cell.AreaIndex))
					{
						_levelTiles.Add(cell.AreaIndex, new List<Cell>());
					}
					
					_levelTiles[cell.AreaIndex].Add(cell);
				}
			}
		}
    }
	
	private void OnStartLevelAnimationFinishedEvent(EventData e)
	{
		if (_shineEnabled)
		{
			ShineLevelTiles();
		}
	}

	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		
	}
	
	public void Update(MatchBoard board, float dt)
	{
		if (_shineEnabled && _shineUnlocked)
		{
			// Uses Time.deltaTime rather than the dt passed in.
			_shineTimer += Time.deltaTime;
			
			int currentArea = board.MatchBoardData.ActiveArea;
			
			// Areas without recorded level tiles never shine.
			if (_shineTimer >= _shineDelay && _levelTiles.ContainsKey(currentArea))
			{
				foreach (Cell cell in _levelTiles[currentArea])
				{
					cell.Shine();
				}
				_shineTimer = 0.0f;
			}
		}
	}

	void CalculateShineDelay()
	{
		int currentArea = _board.MatchBoardData.ActiveArea;

		if (_levelTiles.ContainsKey(currentArea))
		{
			// The delay is two seconds per remaining tile, at least 4 s: 5 tiles give 10 s, while
			// 1 tile gives 4 s.
			_shineDelay = Mathf.Max(4.0f,
				                    _levelTiles[currentArea].Count * 2.0f);
		}
	}

	void ShineLevelTiles()
	{
		_shineUnlocked = true;	

		CalculateShineDelay();

		// Setting the timer to the full delay makes the very next Update shine at once.
		_shineTimer = _shineDelay;
	}
	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_ShineLevelTiles)
		{
			ShineLevelTiles();
		}
		
		if (type == BoardValueType.BVT_TileGet)
		{
		    if (_shineEnabled)
		    {
		        Cell cell = board.GetCell(boardPos);

                if (cell.AreaIndex >= 0 && _levelTiles.ContainsKey(cell.AreaIndex))
                {
                    // Removing the taken tile shortens the delay for that area on the next
                    // calculation.
                    _levelTiles[cell.AreaIndex].Remove(cell);
                }

                CalculateShineDelay();
		    }
		}
		
		if (type == BoardValueType.BVT_GlowChipExplosion)
		{
			// id 4 plays the "Bomb" effect with a stronger wave and shake, and id 3 plays the
			// "CrossBomb" effect with weaker ones. Other ids do nothing.
			if (id == 4)
			{
				Cell pushedCell = board.GetCell(boardPos);
				
				MusicManager.playSound("bomb");
				
				GameObject explosion = MatchAnimFabrik.InstantiateBoardEffect("Bomb", pushedCell.gameObject);
				GameObject.Destroy(explosion, 1.0f);
				
				Vector3 spawnedPos = pushedCell.transform.position;
				spawnedPos = board.ConvertPositionFromLocalToScreenSpace(spawnedPos);
				WaveExploPostProcessing.Get(Camera.main).StartIt(spawnedPos, 0.03f);
				
				board.BoardShaker.ShakeBoard(0.03f, 0.3f);
			}
			else if (id == 3)
			{
				Cell pushedCell = board.GetCell(boardPos);
				
				MusicManager.playSound("bomb");
				
				GameObject explosion = MatchAnimFabrik.InstantiateBoardEffect("CrossBomb", pushedCell.gameObject);
				GameObject.Destroy(explosion, 1.0f);
				
				Vector3 spawnedPos = pushedCell.transform.position;
				spawnedPos = board.ConvertPositionFromLocalToScreenSpace(spawnedPos);
				WaveExploPostProcessing.Get(Camera.main).StartIt(spawnedPos, 0.015f);
				
				board.BoardShaker.ShakeBoard(0.02f, 0.2f);
			}
		}
		
		if (type == BoardValueType.BVT_SaveLevel)
		{			
		}
		else if (type == BoardValueType.BVT_RestoreLevel)
		{
		}
	}
	
	public void OnLevelComplete(MatchBoard board) {}
}
