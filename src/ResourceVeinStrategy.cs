/*
 * Builds resource veins from the map's "Resource veins" tile layer and pays resources out when
 * matches clear cells beside them. OnInit refills the board's ResourceVeinsData list, gives each
 * vein an area and an id, and applies saved capacities. OnMatch lowers capacity and queues popup,
 * particle and depletion steps on a private ZActionWorker. Update runs those queued steps and
 * shakes the veins' cells. _veins stays null until OnInit, so OnInit must run before OnMatch or
 * Update.
 */
using UnityEngine;
using System.Collections.Generic;
using X_UniTMX;

public class ResourceVeinStrategy : IBoardStrategy
{
	MatchBoard _board;

	/// <summary>
	/// Once OnInit runs, this is the same list as MatchBoardData.ResourceVeinsData, which
	/// SaveLoadStrategy writes out.
	/// </summary>
	List<ResourceVein> _veins;

	ZActionWorker _actionWorker;

	public ResourceVeinStrategy ()
	{
		_veins = null;
		_actionWorker = new ZActionWorker ();
	}

	public void OnUnInit()
	{

	}

	public void OnInit (MatchBoard board)
	{
		_board = board;
		_veins = _board.MatchBoardData.ResourceVeinsData;
		_veins.Clear ();
		Dictionary<int, ResourceVein> veinsById = new Dictionary<int, ResourceVein>();

		foreach (TileLayer layer in board.MapData.Layers) {
			if (layer.NameWithoutIndex == "Resource veins") {
				for (int i = 0; i < layer.Tiles.Width; ++i) {
					for (int j = 0; j < layer.Tiles.Height; ++j) {
						Tile tile = layer.Tiles [i, j];
						if (tile != null && tile.HasProperty ("veintype")) {						
							ResourceVein vein = new ResourceVein();
							string veinType = tile.GetPropertyAsString ("veintype");
							// Only rt_gold sets a type; any other value leaves Type at its
							// default.
							if(veinType == "rt_gold")
							{
								vein.Type = ResourceType.Gold;
							}

							vein.Pos = new BoardPos(i, j);
							Cell c = board.GetCell(i, j);

							// A mirrored cell marks the vein's right edge, so the anchor moves
							// left by width minus one; with a width of 3, a flipped tile at x = 5
							// gives anchor 3, covering columns 3 to 5.
							bool isFliped = c.CellGameObject.transform.localScale.x < 0;
							if(isFliped)
							{
								vein.Pos.x -= (MatchConsts.ResourceVeinSize.x - 1);
							}

							for(int x = 0; x < MatchConsts.ResourceVeinSize.x; x ++)
							{
								for(int y = 0; y < MatchConsts.ResourceVeinSize.y; y ++)
								{
									Cell veinCell = board.GetCell(vein.Pos.x + x, vein.Pos.y + y);
									vein.Cells.Add(veinCell);
								}
							}




							vein.Capacity =  MatchConsts.ResourceVeinCapacity;

							// The area comes from the centre cell; if that is -1, the first vein
							// cell with an area other than -1 is used instead.
							Cell centerCell = board.GetCell(vein.CenterPos().x, vein.CenterPos().y);

							if(centerCell)
							{
								int areaIndex = centerCell.AreaIndex;
								if(areaIndex == -1)
								{
									//hack for Jungla veins
									foreach(Cell temp in vein.Cells)
									{
										if(temp != null && temp.AreaIndex != -1)
										{
											areaIndex = temp.AreaIndex;
											break;
										}
									}
								}
								// Vein cells are shown only in area 0 or -2, and each cell with a
								// game object takes the vein's area index.
								bool vis = areaIndex == 0 || areaIndex == -2;

								foreach(Cell temp in vein.Cells)
								{
									if(temp == null)
									{
										continue;
									}
									temp.Visible = vis;
										if(temp.CellGameObject != null)
										{
											temp.CellGameObject.SetActive(vis);

											temp.AreaIndex = areaIndex;

										}
								}


								vein.AreaIndex = areaIndex;
								_board.MatchBoardData.AreaData[areaIndex].BadgeStatistic.ResourceVeinsTotal++;

							}

							// Ids follow scan order from 0 (layer, column, row); saved capacities
							// are matched back by these ids, so the layout must not change between
							// save and restore.
							vein.Id = _veins.Count;

							_veins.Add (vein);
							veinsById.Add (vein.Id, vein);

						}
					}
				}
			}
		}

		_board.MatchBoardData.BadgeStatistic.ResourceVeinsTotal = _veins.Count;
		// On a resumed level, saved entries overwrite capacities by id, and veins saved as empty
		// switch straight to the depleted texture without events or score.
		if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved ()) {
			foreach (var it in Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.OpenedResourceVeins) {
				ResourceVein vein = veinsById [it.Id];
				vein.Capacity = it.Capacity;
				if (vein.IsEmpty ()) {
					SwapVeinFixedTexture (vein);
				}
			}
		}
	}

	/// <summary>
	/// Linear search comparing board positions; returns null for a null cell or when no vein
	/// matches.
	/// </summary>
	private ResourceVein GetResourceVeinByCell(Cell cellToTest)
	{
		if (cellToTest) {
			foreach (ResourceVein vein in _veins) {
				foreach (Cell c in vein.Cells) {
					if (c != null && c.BoardPos == cellToTest.BoardPos) {
						return vein;
					}
				}
			}
		}
		return null;
	}

	public void OnMatch (MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		// Each cleared cell beside a non-empty vein is worth 3, or 4 with the player's Extractor.
		// It also gives 2 score points and a particle flying to the cell right of the vein centre.
		for (int i = 0; i < _veins.Count; i ++) {
			ResourceVein vein = _veins [i];
			if(!vein.IsEmpty())
			{
				int countToAdd = 0;
				foreach (Cell cell in aDellCell) {
					if(IsCellConnectedToVein(vein, cell) && !vein.IsEmpty())
					{
						countToAdd += 3;
						if(Singleton<GameManager>.Instance.Player.Extractor)
						{
							countToAdd++;
						}

						GameObject goEffect = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Match3/Board/VeinFlyingParticle", _board.EffectsContainer, true, false);
						goEffect.transform.position = cell.transform.position;

						Cell veinCell = _board.GetCell(vein.CenterPos() + new BoardPos(1, 0));
						if(veinCell)
						{
							LeanTween.move(goEffect, veinCell.transform.position, 0.4f).setDestroyOnComplete(true);
						}
						board.AddScorePoints(cell, 2, true);
					}
				}

				// The total is capped at remaining capacity: with capacity 5 and two adjacent
				// cells under Extractor, 8 becomes 5 and the vein empties. Capacity drops now,
				// while the popup waits 0.4 s and depletion 1.0 s. vein and countToAdd are
				// declared in the loop, so each closure keeps its own values.
				if(countToAdd != 0)
				{
					if(countToAdd > vein.Capacity)
						countToAdd = vein.Capacity;

					_actionWorker.AddParalelAction(new ExecuteAction(()=>
					                                                 {
						ShowPopup(countToAdd,vein);
					},0.4f));
					vein.Capacity -= countToAdd;

					if(vein.IsEmpty())
					{
						_actionWorker.AddParalelAction(new ExecuteAction(()=>
						                                                 {
							PlayDestroyParticle(vein);
						},1.0f));
						_actionWorker.AddParalelAction(new ExecuteAction(()=>
						                                                 {
							DestroyVein(vein);
						},1.0f));
					}

				}
			}
		}
	}

	/// <summary>
	/// Counts the depletion in board and area badge stats, reports the centre's screen position
	/// (shifted right by half a cell) and id, adds 50 points, and refreshes the area after 2 s.
	/// </summary>
	private void DestroyVein(ResourceVein vein)
	{
		_board.MatchBoardData.BadgeStatistic.ResourceVeinsDepleted++;
		_board.MatchBoardData.AreaData[vein.AreaIndex].BadgeStatistic.ResourceVeinsDepleted++;

		SwapVeinFixedTexture (vein);

	

			Cell middleVeinCell = _board.GetCell (vein.CenterPos ());

			Vector3 pos = _board.ConvertPositionFromLocalToScreenSpace(middleVeinCell.transform.position);
			EventData data = new EventData("OnResourceVeinDepleted");
			data.Data["x"] = pos.x + MatchConsts.HALF_CELL_SIZE.x;
			data.Data["y"] = pos.y;
			data.Data["id"] = vein.Id;
			Singleton<GameManager>.Instance.EventManager.CallOnResourceVeinDepleted(data);

		_board.AddScorePoints(middleVeinCell, 50);
			_board.UpdateBoardStatistic(false);
		
			_actionWorker.AddParalelAction(new ExecuteAction(()=>
			                                                 {
				_board.SetMustRefresh(middleVeinCell.AreaIndex, RefreshType.RT_Normal);

			},2.0f));


	}
	
	/// <summary>
	/// Copies the normal object's scale onto the depleted one so a mirrored vein stays mirrored.
	/// </summary>
	private void SwapVeinFixedTexture(ResourceVein vein)
	{
		foreach (Cell c in vein.Cells) {
			if(c == null)
			{
				continue;
			}
			if(c.CellGameObject != null)
			{
				c.CellGameObject.SetActive(false);
			}

			if(c.FixedCellGameObject != null)
			{
				c.FixedCellGameObject.SetActive (true);
				c.FixedCellGameObject.transform.localScale = c.CellGameObject.transform.localScale;
			}
		}
	}

	void PlayDestroyParticle(ResourceVein vein)
	{
		MusicManager.playSound ("resource_vein_deplete");

		GameObject oParticle = MatchAnimFabrik.InstantiateBoardEffect ("VeinDepleted", _board.EffectsContainer);
		Cell middleCell = _board.GetCell(vein.CenterPos());
		oParticle.transform.position = middleCell.transform.position;
		GameObject.Destroy (oParticle, 1.5f);
	}

	/// <summary>
	/// Starts a 0.3 s shake with strength count/3 (3 gives 1, 4 about 1.33) and posts
	/// BVT_ReceiveResource, the value type ResourcesStrategy.OnSetValue adds to collected
	/// resources.
	/// </summary>
	private void ShowPopup(int countToAdd, ResourceVein vein)
	{
		int amount = countToAdd;
		
		Cell middleCell = _board.GetCell(vein.CenterPos());
		MusicManager.playSound("resource_vein_match");
		Vector3 pos = _board.ConvertPositionFromLocalToScreenSpace(middleCell.transform.position);
		EventData data = new EventData("OnResourceVeinGiveResource");
		data.Data["type"] = (int)vein.Type;
		data.Data["amount"] = amount;
		data.Data["x"] = pos.x;
		data.Data["y"] = pos.y;
		Singleton<GameManager>.Instance.EventManager.CallOnResourceVeinGiveResource(data);
		
		vein.ShakeStrength = countToAdd / 3f;
		vein.ShakeTime = 0.3f;
		_board.SetBoardValue(BoardValueType.BVT_ReceiveResource, (int)vein.Type, amount, BoardPos.Zero);
	}

	/// <summary>
	/// True when the cell is orthogonally next to a vein cell lacking CA_RV_Accessible; diagonal
	/// neighbours do not count.
	/// </summary>
	private bool IsCellConnectedToVein(ResourceVein vein, Cell cell)
	{
		foreach (Cell c in vein.Cells) {
			if(c != null && !c.TileAttributes.ContainsAttr(CellAttribute.CA_RV_Accessible))
			{
				BoardPos offset = c.BoardPos - cell.BoardPos;
				if((Mathf.Abs(offset.x) == 1 && Mathf.Abs(offset.y) == 0)
				   || (Mathf.Abs(offset.y) == 1 && Mathf.Abs(offset.x) == 0))
				{
					return true;
				}
			}
		}
		return false;
	}

	public void Update (MatchBoard board, float dt)
	{
		foreach (ResourceVein vein in _veins) {
			if(vein.ShakeTime > 0)
			{
				Vector3 offset = new Vector3();
				// Jitter is up to ShakeStrength/100 per axis, e.g. ±0.01 for strength 1, rerolled
				// each frame.
				offset.x = Random.Range(-vein.ShakeStrength, vein.ShakeStrength) / 100f;
				offset.y = Random.Range(-vein.ShakeStrength, vein.ShakeStrength) / 100f;

				vein.ShakeTime -= dt;
				// On expiry the offset becomes zero, so this last pass sets cells back to local
				// origin, because localPosition is overwritten rather than offset.
				if(vein.ShakeTime < 0)
				{
					vein.ShakeTime = 0;
					vein.ShakeStrength = 0;
					offset = Vector3.zero;
				}
				foreach (Cell c in vein.Cells) {
					if(c != null && c.CellGameObject != null)
					{
						c.CellGameObject.transform.localPosition = offset;
					}
				}
			}
		}

		_actionWorker.UpdateActions (dt);
	}

	public void OnSetValue (MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		// Empties the vein at boardPos at once, without the delays OnMatch uses.
		if (type == BoardValueType.BVT_DepleteVeinByCheat) {
			Cell cell = board.GetCell(boardPos);
			ResourceVein vein = GetResourceVeinByCell(cell);
			if(!vein.IsEmpty())
			{
				vein.Capacity = 0;
				PlayDestroyParticle(vein);
				DestroyVein(vein);
			}
		}
	}

	public void OnLevelComplete (MatchBoard board)
	{

	}
}
