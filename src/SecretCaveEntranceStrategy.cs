/*
 * Tracks secret cave entrances on a match board. OnInit builds one entry per map layer named
 * SecretCaveEntry, attaches the CT_SecretCaveEntrance cells whose AreaIndex matches that layer's
 * Index, hides those cells and drops entries left without cells. An entrance goes from Locked to
 * Unlocked through UnlockEntry or a restored save, and to Used when a cave level reports success.
 * Clicking an Unlocked entrance zooms the camera into its linked area and records its Id in
 * _activeCaveIndex, which BVT_CaveLevelFinished and saving read later. OnInit subscribes the event
 * handlers and fills _entrances, so it must run before any other call.
 */
using System.Collections.Generic;
using UnityEngine;
using X_UniTMX;

public class SecretCaveEntranceStrategy : IBoardStrategy
{
	#region Constants

	private const float CAVE_ALPHA_AT_START = 0.5f;

	#endregion

	private MatchBoard _board;
	private ZActionWorker _actionWorker;
	/// <summary>
	/// Entrances keyed by their map layer Index, which is also their Id; board cells find their
	/// entrance through Cell.AreaIndex, so those two numbers must agree.
	/// </summary>
	private DictSecretCaveEntranceData _entrances;
	/// <summary>
	/// Id (and key) of the entrance last entered; read when the cave level finishes, to mark it
	/// Used and return the camera, and written to saves.
	/// </summary>
	private int _activeCaveIndex;
	/// <summary>
	/// Read once at construction; it selects the x offset of cave effects in AddParticlesToCave.
	/// </summary>
	private bool _isFlipped;

	public SecretCaveEntranceStrategy()
	{
		_entrances = new DictSecretCaveEntranceData();
		_actionWorker = new ZActionWorker();
		_isFlipped = Singleton<GameManager>.Instance.Player.FlippedLevel;
	}

	/// <summary>
	/// Removes the handlers added in OnInit; without it the EventManager would keep calling into
	/// this instance after the board is torn down.
	/// </summary>
	public void OnUnInit ()
	{
		EventManager.OnTryUnlockCaveEvent -= OnTryUnlockCave;
		EventManager.OnChangeBoardUIEvent -= OnChangeBoardUI;
	}

	public void OnInit(MatchBoard board)
	{
		EventManager.OnTryUnlockCaveEvent += OnTryUnlockCave;
		EventManager.OnChangeBoardUIEvent += OnChangeBoardUI;

		_activeCaveIndex = 0;
		_board = board;

//init caves
		foreach (TileLayer layer in board.MapData.Layers)
		{
			// Only layers named SecretCaveEntry define entrances; their properties give the area
			// the entrance leads to and the area in which it sits.
			if (layer.NameWithoutIndex == "SecretCaveEntry")
			{
				SecretCaveEntranceData entrance = new SecretCaveEntranceData();
				entrance.LinkedAreaIndex = layer.GetPropertyAsInt("LinkedAreaIndex");
				entrance.EntryAreaIndex = layer.GetPropertyAsInt("EntryAreaIndex");
				entrance.Id = layer.Index;
				entrance.State = SecretCaveEntranceData.SecretCaveEntranceDataState.Locked;
				entrance.Cells = new List<Cell>();

				_entrances[layer.Index] = entrance;
			}
		}

		// Every board cell is checked; entrance cells start hidden and are revealed later by
		// OnChangeBoardUI, by unlocking or by restore.
		for (int i = 0; i < _board.BoardSize.x; i++)
		{
			for (int j = 0; j < _board.BoardSize.y; j++)
			{
				Cell cell = board.GetCell(i, j);
				if (cell.CellType == CellType.CT_SecretCaveEntrance)
				{
					// Relies on the cell's AreaIndex being the Index of a SecretCaveEntry layer.
					_entrances[cell.AreaIndex].Cells.Add(cell);
					cell.CellGameObject.SetActive(false);
				}
			}
		}

		//removing not complete caves 
		List<int> cavesToRemove = new List<int>();
		// Keys are collected first so _entrances isn't changed while it is being enumerated;
		// removing empty entries also keeps Cells[0] valid for the particle and click code.
		foreach (KeyValuePair<int, SecretCaveEntranceData> entry in _entrances)
		{
			if (entry.Value.Cells.Count == 0)
			{
				cavesToRemove.Add(entry.Key);
			}
		}

		for (int i = 0; i < cavesToRemove.Count; i++)
		{
			_entrances.Remove(cavesToRemove[i]);
		}

		//initializing right effect textures and particles
		foreach (KeyValuePair<int, SecretCaveEntranceData> entry in _entrances)
		{
			// Entries built above all start Locked, so here they get a gray tint at half RGB with
			// full alpha; UnlockEntryReal and restore later turn it white.
			if (entry.Value.State == SecretCaveEntranceData.SecretCaveEntranceDataState.Unlocked)
				AddLockedParticlesToCave(entry.Value);
			else if (entry.Value.State == SecretCaveEntranceData.SecretCaveEntranceDataState.Used)
				AddUnlockedParticlesToCave(entry.Value);
			else
				foreach (Cell cell in entry.Value.Cells)
					cell.CellGameObject.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1);
		}
	}


	/// <summary>
	/// Applies the sorting fix to root and every Transform under it, so all renderers in an effect
	/// prefab land on the Obstacles_1 layer.
	/// </summary>
	private void SetCorrectLayersForParticles(Transform root, int parentSortingOrder)
	{
		SetLayerForParticle(root, parentSortingOrder);
		Transform[] children = root.GetComponentsInChildren<Transform>();

		foreach (Transform child in children)
		{
			SetLayerForParticle(child, parentSortingOrder);
		}
	}

	/// <summary>
	/// Any particle or sprite renderer on this transform moves to Obstacles_1 and has
	/// parentSortingOrder added to its own order, keeping the prefab's internal stacking; e.g. a
	/// renderer at order 2 with 7000 ends at 7002.
	/// </summary>
	private void SetLayerForParticle(Transform trans, int parentSortingOrder)
	{
		ParticleSystemRenderer rndrr = trans.GetComponent<ParticleSystemRenderer>();
		if (rndrr != null)
		{
			rndrr.sortingLayerName = "Obstacles_1";
			rndrr.sortingOrder = rndrr.sortingOrder + parentSortingOrder;
		}
		SpriteRenderer spRndr = trans.GetComponent<SpriteRenderer>();
		if (spRndr != null)
		{
			spRndr.sortingLayerName = "Obstacles_1";
			spRndr.sortingOrder = spRndr.sortingOrder + parentSortingOrder;
		}
	}

	private void AddLockedParticlesToCave(SecretCaveEntranceData cData)
	{
		AddParticlesToCave(cData, "CaveEffectLocked");
	}

	private void AddUnlockedParticlesToCave(SecretCaveEntranceData cData)
	{
		AddParticlesToCave(cData, "CaveEffectUnlocked");
	}

	/// <summary>
	/// Effects hang off the first cell only, under its first child whose name starts with Secret;
	/// if no such child exists, nothing is created.
	/// </summary>
	private void AddParticlesToCave(SecretCaveEntranceData cData, string particleName)
	{
		Cell cell = cData.Cells[0];

		GameObject obstacleGO = null;
		foreach (Transform child in cell.transform)
		{
			if (child.name.StartsWith("Secret"))
			{
				obstacleGO = child.gameObject;
				break;
			}
		}

		if (obstacleGO == null)
			return;

		int parentSortingOrder = 7000;

		GameObject particles = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Effects/"+particleName, obstacleGO);
		particles.name = particleName;

		// On flipped levels the effect is shifted -0.262 on local x; otherwise it sits at the
		// obstacle's origin.
		if (_isFlipped)
			particles.transform.localPosition = new Vector3(-.262f, 0, 0);
		else
			particles.transform.localPosition = Vector3.zero;
	
		SetCorrectLayersForParticles(particles.transform, parentSortingOrder);
	}

	/// <summary>
	/// Deactivates rather than destroys every child of the Secret object, earlier effects included,
	/// so a new effect can be added afterwards.
	/// </summary>
	private void RemoveAllParticlesFromCave(SecretCaveEntranceData cData)
	{
		Cell cell = cData.Cells[0];

		GameObject obstacleGO = null;
		foreach (Transform child in cell.transform)
		{
			if (child.name.StartsWith("Secret"))
			{
				obstacleGO = child.gameObject;
				break;
			}
		}

		if (obstacleGO == null)
			return;

		foreach (Transform child in obstacleGO.transform)
		{
			GameObject ps_go = child.gameObject;
			ps_go.SetActive(false);
		}
	}

	public void OnMatch (MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
	}

	public  void Update(MatchBoard board, float dt)
	{
		_actionWorker.UpdateActions(dt);
	}

	/// <summary>
	/// Dispatches on type: clicks enter a cave, the camera reaching the board tries to unlock an
	/// entrance, and save, restore and cave-finish keep entrance states in step.
	/// </summary>
	public  void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_OnMouseDown)
		{
			if (board.CellOnMouse != null && board.CellOnMouse.CellType == CellType.CT_SecretCaveEntrance)
			{
				// A cell holding a chip is ignored; only a bare entrance cell reacts, and only
				// when its entrance is Unlocked.
				if (!board.CellOnMouse.IsChip())
				{
					SecretCaveEntranceData data = _entrances[board.CellOnMouse.AreaIndex];
					if (data != null)
					{
						if (data.State == SecretCaveEntranceData.SecretCaveEntranceDataState.Unlocked)
						{
							MusicManager.playSound("portal_use");

                            // The camera tagged SuperMapCamera is switched off and the cave fade
                            // event fired as the zoom starts.
                            GameObject.FindGameObjectWithTag("SuperMapCamera").GetComponent<Camera>().enabled = false;
							EventData e = new EventData("OnStartFadeToCaveTransition");
							Singleton<GameManager>.Instance.EventManager.CallOnStartFadeToCaveTransition(e);

							// Zoom tweens orthographicSize from its current value to 0.5 over 1
							// second; on completion the saved size is put back before the camera
							// jumps to LinkedAreaIndex, so the cave opens at normal zoom, and the
							// entrance Id becomes the active cave.
							float savedCameraZoom = board.GetCamera().orthographicSize;
							LeanTween.value(board.EffectsContainer, board.GetCamera().orthographicSize, 0.5f, 1f).setOnUpdate((float val) =>
								{
									board.GetCamera().orthographicSize = val;
								}).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
									{
										//put here every data change
										board.MatchBoardData.BadgeStatistic.CaveState = ECaveState.Visited;
										board.GetCamera().orthographicSize = savedCameraZoom;

										board.MoveCameraToArea(data.LinkedAreaIndex, false, 1f);
										_activeCaveIndex = data.Id;
									});
							// These run at once, while the tween is still going: the camera
							// centres on the clicked cell and the linked area is unlocked.
							_board.MoveCameraToPos(board.CellOnMouse.BoardPos);

							_board.SetBoardValue(BoardValueType.BVT_UnlockPortalLockedArea, -1, data.LinkedAreaIndex, BoardPos.Zero);
						}
					}
				}
			}
		}
		else if (type == BoardValueType.BVT_CameraMovesToBoard)
		{
			// Only the first entrance whose EntryAreaIndex is the active area is tried, 1.05
			// seconds later; UnlockEntry itself ignores entrances that aren't Locked or a player
			// without a treasure_map.
			using (var enumerator = _entrances.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, SecretCaveEntranceData> entry = enumerator.Current;
					if (entry.Value.EntryAreaIndex == _board.MatchBoardData.ActiveArea)
					{
						LeanTween.delayedCall(1.05f, () =>
							{
								UnlockEntry(entry.Value);
							});
						break;
					}
				}
			}
		}
		else if (type == BoardValueType.BVT_SaveLevel)
		{
			MatchBoardSaveData save = Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData;
			save.ActiveCaveIndex = _activeCaveIndex;

			// Each state is stored under the entrance Id, which is also its key in _entrances, so
			// restore can look it up directly.
			foreach (KeyValuePair<int, SecretCaveEntranceData> entry in _entrances)
			{
				save.EntrancesStates.Add(entry.Value.Id, entry.Value.State);
			}
		}

		if (type == BoardValueType.BVT_RestoreLevel)
		{
			MatchBoardSaveData save = Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData;
			_activeCaveIndex = save.ActiveCaveIndex;
			// Restore expects OnInit to have rebuilt _entrances with the same Ids as the saved
			// level.
			foreach (KeyValuePair<int, SecretCaveEntranceData.SecretCaveEntranceDataState> entry in save.EntrancesStates)
			{
				int entryId = entry.Key;
				SecretCaveEntranceData data = _entrances[entryId];
				data.State = entry.Value;

				// caveCompleted is true when any child of the entrance's first cell is active; it
				// decides whether Locked entrance cells are shown.
				bool caveCompleted = false;
				if (data.Cells != null && data.Cells.Count > 0)
				{
					foreach (Transform child in data.Cells[0].transform)
					{
						if (child.gameObject.activeSelf)
							caveCompleted = true;
					}
				}
				else
				{
					Debug.LogError("Level " + Singleton<GameManager>.Instance.Player.CurrentLevelNumber + "thinks that he has CaveEntrance");
				}
				// Used: unlocked art without animation, old effects hidden, unlocked effect added,
				// cells shown at full colour. Unlocked: shown white at once with the locked
				// effect. Locked: gray, and visible only if caveCompleted.
				if (entry.Value == SecretCaveEntranceData.SecretCaveEntranceDataState.Used)
				{
					SwapUnlockedTexture(data, false);
					RemoveAllParticlesFromCave(data);
					AddUnlockedParticlesToCave(data);

					foreach (Cell cell in data.Cells)
					{
						cell.CellGameObject.SetActive(true);
						cell.CellGameObject.GetComponent<SpriteRenderer>().color = Color.white;
					}
				}
				else if (entry.Value == SecretCaveEntranceData.SecretCaveEntranceDataState.Unlocked)
				{
					UnlockEntryReal(data, true);
				} else
					foreach (Cell cell in data.Cells)
					{
						cell.CellGameObject.SetActive(caveCompleted);
						cell.CellGameObject.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1);
					}
			}
		}
		else if (type == BoardValueType.BVT_CaveLevelFinished)
		{
			// An id of 1 means the cave level was won; any other id leaves the state unchanged but
			// still runs the fade and camera return.
			bool caveFinished = (id == 1) ? true : false;
			if (caveFinished)
			{
				_entrances[_activeCaveIndex].State = SecretCaveEntranceData.SecretCaveEntranceDataState.Used;
			}

			EventData e = new EventData("OnStartFadeToCaveTransition");
			Singleton<GameManager>.Instance.EventManager.CallOnStartFadeToCaveTransition(e);
			// After one second the camera returns to the entry area; a won cave then crossfades to
			// the unlocked art and swaps its effect.
			LeanTween.delayedCall(1f, () =>
				{
					_board.MoveCameraToArea(_entrances[_activeCaveIndex].EntryAreaIndex, false, 1f);

                    if (caveFinished)
                    {
                        SwapUnlockedTexture(_entrances[_activeCaveIndex], true);
                        RemoveAllParticlesFromCave(_entrances[_activeCaveIndex]);
                        AddUnlockedParticlesToCave(_entrances[_activeCaveIndex]);
                    }
                });
		}
    }

    /// <summary>
    /// Same search as BVT_CameraMovesToBoard, but the unlock is tried immediately.
    /// </summary>
    private void OnTryUnlockCave(EventData e)
    {
        foreach (KeyValuePair<int, SecretCaveEntranceData> entry in _entrances)
        {
            if (entry.Value.EntryAreaIndex == _board.MatchBoardData.ActiveArea)
            {
                UnlockEntry(entry.Value);
                break;
            }
        }
    }

    /// <summary>
    /// Reveals the cells of the first entrance in the active area, read from the player's board
    /// data.
    /// </summary>
    private void OnChangeBoardUI(EventData e)
    {
        int activeArea = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea;
        foreach (KeyValuePair<int, SecretCaveEntranceData> entry in _entrances)
        {
            if (entry.Value.EntryAreaIndex == activeArea)
            {
                foreach (var cell in entry.Value.Cells)
                {
                    cell.CellGameObject.SetActive(true);
                }
                break;
            }
        }
    }

	/// <summary>
	/// For each entrance cell with a sprite, a clone showing the old sprite is laid over it at the
	/// same world position, scale and sorting, and the cell's sprite is rebuilt from the
	/// obstacles_sheet_1_fixed atlas texture using the old rect and pixelsPerUnit with a centred
	/// pivot; the atlas must hold the replacement art at that same rect. Animated, the clone fades
	/// out over HIDE_TWEEN_TIME and is then destroyed, a crossfade; otherwise it is destroyed at
	/// once.
	/// </summary>
	private void SwapUnlockedTexture(SecretCaveEntranceData entrance, bool animated)
	{
		string mapPath = "art/match3/board/obstacles_sheet_1_fixed";
		Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(mapPath);
		AtlasData data = Singleton<GameManager>.Instance.AtlasFramesCache.GetAtlas(mapPath);
		Texture2D tex = data.texture;
        
		foreach (Cell cell in entrance.Cells)
		{
			if (cell.CellGameObject != null)
			{
                SpriteRenderer rndrr = cell.CellGameObject.GetComponent<SpriteRenderer>();
                if (rndrr != null && rndrr.sprite != null)
                {
                    //creating a clone
                    GameObject cloneObj = new GameObject("cloneObj");
				
                    cloneObj.transform.position = rndrr.transform.position;
                    cloneObj.transform.localScale = rndrr.transform.localScale;
				
                    SpriteRenderer clone_sp = cloneObj.AddComponent<SpriteRenderer>();
                    clone_sp.sprite = rndrr.sprite;
                    clone_sp.sortingLayerName = rndrr.sortingLayerName;
                    clone_sp.sortingOrder = rndrr.sortingOrder;
                    //ending creation of a clone

                    rndrr.sprite = Sprite.Create(tex, rndrr.sprite.rect, new Vector2(.5f, .5f), rndrr.sprite.pixelsPerUnit);
				
                    if (animated)
                    {
                        LeanTween.alpha(cloneObj, 0, UIConsts.HIDE_TWEEN_TIME).setOnComplete(() =>
                            {
                                Object.Destroy(cloneObj);
                            });
                    }
                    else{
                        Object.Destroy(cloneObj);
                    }
                }
			}
		}
	}

	/// <summary>
	/// Proceeds only for a Locked entrance and a player owning at least one treasure_map. State
	/// becomes Unlocked immediately, so repeat calls during the one-second wait before
	/// UnlockEntryReal return early.
	/// </summary>
	public	void UnlockEntry(SecretCaveEntranceData data)
	{
		if (data.State != SecretCaveEntranceData.SecretCaveEntranceDataState.Locked)
			return;
		
		if (!Singleton<GameManager>.Instance.Player.ObstacleItems.ContainsKey(GameData.ItemType.treasure_map) || Singleton<GameManager>.Instance.Player.ObstacleItems[GameData.ItemType.treasure_map] <= 0)
			return;
			
		LeanTween.delayedCall(1.0f, () =>
			{
				UnlockEntryReal(data, false);
			});

		data.State = SecretCaveEntranceData.SecretCaveEntranceDataState.Unlocked;

		//play flying item animation
		PlayUseItemAnimation(data.Cells[0]);
	}

	private void PlayUseItemAnimation(Cell cell)
	{
		// The event carries the item name, the cell, the cell's screen-space position and the
		// board canvas.
		Vector3 pos = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);
		EventData e1 = new EventData("OnObstacleItemUsedEvent");
		e1.Data["itemName"] = "treasure_map";
		e1.Data["cell"] = cell;
		e1.Data["position"] = pos;
		e1.Data["canvas"] = _board.GetCanvas();
		Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemUsedEvent(e1);
	}

	/// <summary>
	/// force shows the cells white instantly, as on restore; otherwise a sound plays and each
	/// cell's colour tweens from its gray tint to white over 0.75 seconds. Both paths add the
	/// CaveEffectLocked effect.
	/// </summary>
	public	void UnlockEntryReal(SecretCaveEntranceData data, bool force)
	{
		if (force)
		{
			foreach (Cell cell in data.Cells)
			{
				cell.CellGameObject.SetActive(true);
				cell.CellGameObject.GetComponent<SpriteRenderer>().color = Color.white;
			}
		}
		else
		{
			MusicManager.playSound("cave_lit_up");

			foreach (Cell cell in data.Cells)
			{
                SpriteRenderer rndrr = cell.CellGameObject.GetComponent<SpriteRenderer>();
				cell.CellGameObject.SetActive(true);
				LeanTween.value(cell.CellGameObject, rndrr.color, Color.white, .75f).setOnUpdate((Color val) =>
					{
						rndrr.color = val;
					});
			}
		}

		AddLockedParticlesToCave(data);
	}

	public void OnLevelComplete(MatchBoard board)
	{
	}
}
