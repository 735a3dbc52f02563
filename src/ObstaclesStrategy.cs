/*
 * Manages locked obstacles on a match-3 board. It builds one ObstacleUnlockingData per Obstacle or
 * Portal map layer, fills it from the Data/Obstacles XML, and places padlocks, particles, hover
 * popups and move buttons. OnInit must run before anything else, because it subscribes the
 * handlers, stores the board and fills MatchBoardData.ObstaclesData, which the rest of the code
 * indexes by obstacle id. Input arrives through OnSetValue (cell hover, eye button, unlock
 * requests) and through global events, while Update ticks a shared ZActionWorker that runs every
 * delayed step. An unlock runs CreateUnlockingSequence, waits for PlayUnlockObstacleAnimation's
 * duration, then calls UnlockObstacle and UnlockLockedArea, which opens the area behind the
 * obstacle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using TObject.Shared;

public class ObstaclesStrategy : IBoardStrategy
{
    /// <summary>
    /// True while the hover popup is shown; ClosePopup and the external hide event both clear it.
    /// </summary>
    bool _popupVisible;
    /// <summary>
    /// Obstacle cell under the pointer that passed the BVT_OnCellMouseEnter checks; Update shows
    /// the popup once the hover has lasted POPUP_SHOW_DELAY seconds.
    /// </summary>
    Cell _overCell;
    bool _moveButtonVisible;
    /// <summary>
    /// Hover time that Update accumulates toward POPUP_SHOW_DELAY.
    /// </summary>
    float _overTimer;
	/// <summary>
	/// Seconds since the last padlock blink; while _blinkPadlock is set, a blink fires every 5 s.
	/// </summary>
	float _lockedBlinkTimer;
	/// <summary>
	/// Cooldown in seconds during which the move button is not offered; Update clamps it to exactly
	/// 0, which the hover branch tests for equality.
	/// </summary>
	float _dontShowMoveButtonTimer;
	MatchBoard _board;
    /// <summary>
    /// Timeline shared by all delayed steps; it only advances when Update calls UpdateActions.
    /// </summary>
    ZActionWorker _actionWorker;
	GameObject _boardGameObject;
    /// <summary>
    /// Suppresses hover popups while an item is applied or a non-portal unlock runs;
    /// EnablePopupShowing clears it 2 s into UnlockObstacle for Item or Puzzle obstacles.
    /// </summary>
    bool _popupBlocked;
    /// <summary>
    /// Set once any obstacle starts blinking; Update then checks every 5 s which locks to pulse.
    /// </summary>
    bool _blinkPadlock;
    /// <summary>
    /// Texture of the opened-obstacle atlas, loaded in OnInit; SwapUnlockedTexture cuts new sprites
    /// from it using the old sprites' rects.
    /// </summary>
    Texture2D _openedObstaclesTexture;
    /// <summary>
    /// Read once at construction; SwapUnlockedTexture uses it to mirror the fading clone sprites.
    /// </summary>
    bool _isFlipped;

    /// <summary>
    /// Minigame form request held back while tutorial 55 is shown; the next
    /// OnPlayObstacleUnlockAnimEvent consumes it and resets it to null.
    /// </summary>
    EventData _tutor55_eventData = null;

	const float OBSTACLES_PARTICLES_ADDING_REMOVING_TIME = 0.5f;
	const float POPUP_SHOW_DELAY = 0.2f;

	/// <summary>
	/// Only resets state; all board-dependent setup waits for OnInit.
	/// </summary>
	public ObstaclesStrategy(GameObject boardObject) {
        _popupBlocked = false;
		_lockedBlinkTimer = 0;
		_overTimer = 0;
        _overCell = null;
        _moveButtonVisible = false;
		_boardGameObject = boardObject;
        _actionWorker = new ZActionWorker();
        _popupVisible = false;
        _blinkPadlock = false;
		_dontShowMoveButtonTimer = 0;
        _isFlipped = Singleton<GameManager>.Instance.Player.FlippedLevel;
    }

    /// <summary>
    /// Removes the same seven handlers that OnInit adds.
    /// </summary>
    public void OnUnInit() {
        EventManager.OnObstacleItemUsedEvent -= OnObstacleItemUsedEvent;
        EventManager.OnHideObstaclePopupEvent -= OnHideObstaclePopupEvent;
        EventManager.OnPlayObstacleUnlockAnimEvent -= OnPlayObstacleUnlockAnimEvent;
        EventManager.OnObstacleMoveButtonClickedEvent -= OnObstacleMoveButtonClickedEvent;
        EventManager.OnShowLevelTilesClearedNotify -= OnShowLevelTilesClearedNotify;
        EventManager.OnAreaClickedEvent -= OnAreaClicked;
        EventManager.OnCompletePuzzleEvent -= OnCompletePuzzle;
    }

    /// <summary>
    /// The subscriptions are on EventManager's static events, so they keep calling this instance
    /// until OnUnInit removes them.
    /// </summary>
    public void OnInit(MatchBoard board) {
        EventManager.OnCompletePuzzleEvent += OnCompletePuzzle;
        EventManager.OnObstacleItemUsedEvent += OnObstacleItemUsedEvent;
        EventManager.OnHideObstaclePopupEvent += OnHideObstaclePopupEvent;
        EventManager.OnPlayObstacleUnlockAnimEvent += OnPlayObstacleUnlockAnimEvent;
        EventManager.OnObstacleMoveButtonClickedEvent += OnObstacleMoveButtonClickedEvent;
        EventManager.OnShowLevelTilesClearedNotify += OnShowLevelTilesClearedNotify;
        EventManager.OnAreaClickedEvent += OnAreaClicked;
        _board = board;

		// Rebuilds the obstacle table from scratch, with one data object per layer named Obstacle
		// or Portal.
		_board.MatchBoardData.ObstaclesData.Clear();
		foreach ( X_UniTMX.TileLayer tileLayer in board.MapData.Layers ) {
			if ( tileLayer.NameWithoutIndex == "Obstacle" || tileLayer.NameWithoutIndex == "Portal" ) {
				// The tile loop overwrites Type and CellPosWithType for each tile that has
				// obstacletype, so the last such tile in column-by-column order wins.
				var obstacle = new ObstacleUnlockingData();
				var tiles = tileLayer.Tiles;
				for (int j = 0; j < tiles.Width; j++)
				{
					for (int k = 0; k < tiles.Height; k++)
					{
						var tile = tiles[j, k];
						if (tile != null && tile.HasProperty("obstacletype"))
						{
							obstacle.Type = tile.GetPropertyAsString("obstacletype");
							obstacle.CellPosWithType = new BoardPos(j, k);

							if (obstacle.Type == null) {
                                Debug.LogError("unlockData.Type = null " + tile.CurrentID);
							}
							// Only these five types launch a minigame; any other type keeps the
							// default Minigame value.
							if (obstacle.Type == "magicmirror") {
								obstacle.Minigame = EMinigameType.Difference;
							} else if (obstacle.Type == "holewithwater") {
								obstacle.Minigame = EMinigameType.Pipes;
							} else if (obstacle.Type == "painbrush") {
								obstacle.Minigame = EMinigameType.InvisiblePainting;
							} else if (obstacle.Type == "enchantedexit") {
								obstacle.Minigame = EMinigameType.Spellcasting;
							} else if (obstacle.Type == "pulldowngate") {
								obstacle.Minigame = EMinigameType.Gears;
							}
						}
					}
				}

				// A layer whose Type is still the empty string is not registered.
				if ( obstacle.Type != string.Empty ) {
					if (obstacle.Type != "portal") {
						// A portal's id is its gems area index plus 1000, so gemsareaindex 3 gives
						// id 1003, and later code recovers the area with id % 1000. Other
						// obstacles use the layer index.
						obstacle.Id = tileLayer.Index;
					} else {
						obstacle.Id = tileLayer.GetPropertyAsInt("gemsareaindex") + 1000;
					}
					// This layer value is only a default; the XML pass below overwrites Required
					// for every type it lists.
					obstacle.Required = tileLayer.GetPropertyAsString("unlockaction");

					board.MatchBoardData.ObstaclesData[ obstacle.Id ] = obstacle;
				}
			}
		}

		// Each Obstacle node applies its attributes to every registered obstacle of the same type,
		// so several layers can share one definition.
		TextAsset res = Resources.Load<TextAsset>("Data/Obstacles");
		NanoXMLDocument doc = new NanoXMLDocument(res.text);
		NanoXMLNode root = doc.RootNode;
		foreach ( NanoXMLNode mainNode in root.SubNodes ) {
			if(mainNode.Name.Equals("Obstacle")) {
				string obstacleType = mainNode.GetAttribute("type").Value;

				foreach ( KeyValuePair<int, ObstacleUnlockingData> entry in board.MatchBoardData.ObstaclesData ) {
					ObstacleUnlockingData ud = entry.Value;
					if(ud.Type == obstacleType) {
						ud.Required = mainNode.GetAttribute("required").Value;
						ud.Item = mainNode.GetAttribute("itemName").Value;
						ud.UnlockSound = mainNode.GetAttribute("unlockSound").Value;


						string particlesCodeData = mainNode.GetAttribute("particles").Value;
						// An empty or single-space attribute means the obstacle has no particles.
						if(particlesCodeData != string.Empty && particlesCodeData != " ") {
							// Entries are separated by '/' and each reads "name x y flag xf yf"
							// with spaces between. Flag "l" gives Locked true and Unlocked false,
							// "u" gives the reverse, and anything else sets both true. For
							// example, "fx 0.1 0.2 l 0 0" is a locked-only effect at local (0.1,
							// 0.2).
							string[] par1 = particlesCodeData.Split(new char[]{'/'});
							foreach( string par1i in par1) {
								ObstaclesParticlesData pcd;
								string[] par2 = par1i.Split(new char[]{' '});
								pcd.Name = par2[0];
								// The invariant culture keeps '.' as the decimal separator
								// whatever the device locale.
								pcd.X = float.Parse(par2[1], CultureInfo.InvariantCulture);
								pcd.Y = float.Parse(par2[2], CultureInfo.InvariantCulture);
								pcd.Xf = float.Parse(par2[4], CultureInfo.InvariantCulture);
								pcd.Yf = float.Parse(par2[5], CultureInfo.InvariantCulture);
								pcd.Locked = (par2[3] != "u");
								pcd.Unlocked = (par2[3] != "l");
								ud.ParticlesData.Add(pcd);
							}
						}
					}
				}
			}
		}    	

		// Preloading makes the atlas texture available right away for SwapUnlockedTexture.
		string atlasPath = "art/match3/board/obstacles_sheet_1_fixed";
		Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(atlasPath);
		AtlasData atlasData = Singleton<GameManager>.Instance.AtlasFramesCache.GetAtlas(atlasPath);
		_openedObstaclesTexture = atlasData.texture;

        // 1. collect obstacle cells to every unlocking struct
        for ( int j = 0; j < _board.BoardSize.x; j++ ) {
            for ( int k = 0; k < _board.BoardSize.y; k++ ) {
                Cell cell = board.GetCell(j, k);
                if (cell != null && cell.ContainsObstacleArt) {
                    // Every cell with obstacle art must carry an Obstacleid registered above; the
                    // dictionary indexer throws otherwise.
                    ObstacleUnlockingData obstacle = _board.MatchBoardData.ObstaclesData[cell.Obstacleid];
                    obstacle.Cells.Add(cell);

                    // collect spawn cells position
                    if (!cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_Accessible) && cell.AreaIndex >= 0) {
                        obstacle.ConnectedAreas.Add(cell.AreaIndex);
                        // Chooses the area the obstacle is unlocked from: the first area seen
                        // while the value is -1, then any smaller area index that is not the
                        // obstacle's own id, or any other area while the current choice equals the
                        // id. Example: id 2 with cells in areas 2, 5, 1 goes -1→2→5→1.
                        if ((cell.AreaIndex != obstacle.Id && (cell.AreaIndex < obstacle.UnlockedFromArea || obstacle.UnlockedFromArea == obstacle.Id)) || obstacle.UnlockedFromArea == -1) {
                            obstacle.UnlockedFromArea = cell.AreaIndex;
                        }
                    }
                }
            }
        }

        // 2. find center of obstacle object
        foreach ( KeyValuePair<int, ObstacleUnlockingData> entry in _board.MatchBoardData.ObstaclesData ) {
            ObstacleUnlockingData unlockData = entry.Value;

            // The box starts inverted (minimum = board size, maximum = 0) so the first cell sets
            // all four edges; x and y hold the minimums, z and w the maximums.
            Vector4 bbox = new Vector4(board.BoardSize.x, board.BoardSize.y, 0, 0);
            foreach ( Cell cell in unlockData.Cells ) {
				// Portals measure only their non-accessible cells; other types measure all their
				// cells.
				if ((unlockData.Type == "portal" && !cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_Accessible))
				    || unlockData.Type != "portal") {
					if ( cell.BoardPos.x < bbox.x ) bbox.x = cell.BoardPos.x;
					if ( cell.BoardPos.x > bbox.z ) bbox.z = cell.BoardPos.x;
					if ( cell.BoardPos.y < bbox.y ) bbox.y = cell.BoardPos.y;
					if ( cell.BoardPos.y > bbox.w ) bbox.w = cell.BoardPos.y;
				}
            }

            // For example, cells spanning x 3..6 and y 2..4 give a center of (4.5, 3).
            Vector2 center = new Vector2(bbox.x + (bbox.z - bbox.x) / 2, bbox.y + (bbox.w - bbox.y) / 2);

            // If the cell at the rounded-up center is mirrored (negative x scale), x is floored;
            // otherwise x is rounded up. y is truncated. A center of (4.5, 3) therefore becomes
            // (4, 3) or (5, 3).
            Cell centerCell = _board.GetCell(new BoardPos((int)Math.Ceiling(center.x), (int)Math.Ceiling(center.y)));
            if (centerCell && centerCell.CellGameObject) {
                if (centerCell.CellGameObject.transform.localScale.x < 0) {
                    unlockData.Center = new BoardPos(Mathf.FloorToInt(center.x), (int)center.y);
                } else {
                    unlockData.Center = new BoardPos(Mathf.CeilToInt(center.x), (int)center.y);
                }
            } else {
                unlockData.Center = new BoardPos(Mathf.CeilToInt(center.x), (int)center.y);
            }

            // Flipped follows the mirroring of the cell at the chosen center.
            Cell parentCell = _board.GetCell(unlockData.Center);
            if (parentCell.CellGameObject) {
                unlockData.Flipped = parentCell.CellGameObject.transform.localScale.x < 0;
            }

            // 3. create lock object
            if (unlockData.Required == "Item" || unlockData.Required == "Puzzle") {
                GameObject lockGameObject = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Match3/Board/ObstacleLock", _board.EffectsContainer);
                // The lock goes on the obstacle's side that faces the center of the area it is
                // unlocked from.
                BoardPos testPos = _board.MatchBoardData.AreaData[unlockData.UnlockedFromArea].Center;
                lockGameObject.transform.position = GetBestVisibleOBCellForLock(board, unlockData.Id, testPos);
                unlockData.LockedButton = lockGameObject;

                lockGameObject.SetActive(false);
            }
			// Particles flagged Locked are attached to the obstacle sprite now; unlocking later
			// removes the locked-only ones and adds the rest.
			AddLockedParticles(unlockData);
        }

        // 4. update obstacle graphics
        CheckUnlockedAreaForObstacles(0);

        // 5. if loadedGame, remove unlocked obstacles
        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved() == true) {
            foreach ( int obstacle in Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.OpenedObstacles ) {
                // Saved ids use the same numbering as ObstaclesData, so portal id 1003 opens area
                // 3.
                ObstacleUnlockingData unlockData = board.MatchBoardData.ObstaclesData[obstacle];
                // 5.1 swap obstacle art to transparent version
                SwapUnlockedTexture(unlockData, false);
                unlockData.Unlocked = true;
                GameObject.Destroy(unlockData.LockedButton);
                foreach ( Cell cell in unlockData.Cells ) {
                    cell.Visible = true;
                    cell.UpdateVisible(false);
                }
				RemoveUnNeadedLockedParticles(unlockData, true);
				AddUnlockedParticles(unlockData, true);
                UnlockLockedArea(obstacle, obstacle % 1000, false, true);

                EventData eData = new EventData("OnAreaUnlockedEvent");
                eData.Data["area"] = obstacle % 1000;
                eData.Data["force"] = true;
                Singleton<GameManager>.Instance.EventManager.CallOnAreaUnlockedEvent(eData);
            }
        }

        // 6. connect to active lock button
        foreach ( KeyValuePair<int, ObstacleUnlockingData> entry in _board.MatchBoardData.ObstaclesData ) {
            ObstacleUnlockingData unlockData = entry.Value;
            // A lock is shown if the area it is unlocked from is active in the player's board
            // data, or if the obstacle art under its center cell is active.
            if (unlockData.LockedButton != null) {

                int parentId = unlockData.UnlockedFromArea;
                if (Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData.ContainsKey(parentId) == true) {
                    if (Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData[parentId].Active == true) {
                        unlockData.LockedButton.SetActive(true);
                    }
                }

                var c = board.GetCell(unlockData.Center);
                // Only the first child whose name starts with "Obstacle" is checked; the loop
                // stops there either way.
                foreach(Transform obj in c.transform){
                    if(obj.name.StartsWith("Obstacle")){
                        if(obj.gameObject.activeSelf){
                            unlockData.LockedButton.SetActive(true);
						}
                        break;
                    }
                }

            }
        }

    }

	/// <summary>
	/// Moves every sprite and particle renderer in the effect onto the Obstacles_1 layer and raises
	/// each order by the obstacle sprite's order. The effect's own order values then act as offsets
	/// from the obstacle.
	/// </summary>
	void SetCorrectLayersForParticles(Transform root, int parentSortingOrder) {
		SetLayerForParticle(root, parentSortingOrder);
		Transform[] array = root.GetComponentsInChildren<Transform>();
		
		foreach (Transform trans in array)
		{
			SetLayerForParticle(trans, parentSortingOrder);
		}
		
	}

	/// <summary>
	/// Adds to the renderer's existing sortingOrder instead of replacing it.
	/// </summary>
	void SetLayerForParticle(Transform trans, int parentSortingOrder) {
		ParticleSystemRenderer renderer = trans.GetComponent<ParticleSystemRenderer>();
		if (renderer != null)
		{
			renderer.sortingLayerName = "Obstacles_1";
			renderer.sortingOrder = renderer.sortingOrder+parentSortingOrder;
		}
		SpriteRenderer rendererSP = trans.GetComponent<SpriteRenderer>();
		if (rendererSP != null)
		{
			rendererSP.sortingLayerName = "Obstacles_1";
			rendererSP.sortingOrder = rendererSP.sortingOrder+parentSortingOrder;
		}
	}

	/// <summary>
	/// The obstacle sprite is the first child of the center cell whose name starts with "Obstacle";
	/// without one, nothing is added.
	/// </summary>
	void AddLockedParticles (ObstacleUnlockingData obstacle) {
		List<ObstaclesParticlesData> particlesData = obstacle.ParticlesData;
		Cell parentCell = _board.GetCell(obstacle.Center);

		GameObject obstacleSprite = null;
		foreach ( Transform obj in parentCell.transform ) {
			if ( obj.name.StartsWith( "Obstacle" ) ) {
				obstacleSprite = obj.gameObject;
				break;
			}
		}
		
		if ( obstacleSprite == null ) {
			return;
		}

		int parentSortingOrder = obstacleSprite.GetComponent<SpriteRenderer>().sortingOrder;



		for(int i = 0; i<particlesData.Count; i++) {
			ObstaclesParticlesData particle = particlesData[i];

			if(particle.Locked) {
				// Each instance is named after its particle so RemoveUnNeadedLockedParticles can
				// find it by name.
				GameObject go = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Effects/" + particle.Name, obstacleSprite);
				go.name = particle.Name;
				go.transform.localPosition = new Vector3(particle.X, particle.Y, 0);
				SetCorrectLayersForParticles(go.transform, parentSortingOrder);
				go.transform.localScale = Vector3.one;

			}
		}	
	}



	/// <summary>
	/// Uses the same sprite lookup as AddLockedParticles but instantiates entries with Locked
	/// false, that is, flag "u". The force argument is not read.
	/// </summary>
	void AddUnlockedParticles(ObstacleUnlockingData obstacle, bool force) {
		List<ObstaclesParticlesData> particlesData = obstacle.ParticlesData;
		Cell parentCell = _board.GetCell(obstacle.Center);
		GameObject obstacleSprite = null;
		foreach ( Transform obj in parentCell.transform ) {
			if ( obj.name.StartsWith( "Obstacle" ) ) {
				obstacleSprite = obj.gameObject;
				break;
			}
			
		}

		if ( obstacleSprite == null ) {
			return;
		}

		int parentSortingOrder = obstacleSprite.GetComponent<SpriteRenderer>().sortingOrder;

		for(int i = 0; i<particlesData.Count; i++) {
			ObstaclesParticlesData particle = particlesData[i];
			if(particle.Locked == false) {
				GameObject go = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Effects/" + particle.Name, obstacleSprite);
				go.name = particle.Name;
				go.transform.localPosition = new Vector3(particle.X, particle.Y, 0);
				go.transform.localScale = Vector3.one;
				SetCorrectLayersForParticles(go.transform, parentSortingOrder);
			}
		}	
	}
	
	/// <summary>
	/// Destroys children of the obstacle sprite whose name matches a locked-only particle (flag
	/// "l"); effects flagged for both states stay. SetActive(false) hides each one at once, since
	/// Destroy completes at the end of the frame.
	/// </summary>
	void RemoveUnNeadedLockedParticles(ObstacleUnlockingData obstacle, bool force) {
		List<ObstaclesParticlesData> particlesData = obstacle.ParticlesData;
		Cell parentCell = _board.GetCell(obstacle.Center);
		GameObject obstacleSprite= null;
		foreach ( Transform obj in parentCell.transform ) {
			if ( obj.name.StartsWith( "Obstacle" ) ) {
				obstacleSprite = obj.gameObject;
				break;
			}
			
		}
		
		if ( obstacleSprite == null ) {
			return;
		}

		foreach(Transform child in obstacleSprite.transform){
			GameObject go = child.gameObject;
			for(int i = 0; i<particlesData.Count; i++) {
				if(particlesData[i].Locked == true) {
					if(particlesData[i].Unlocked == false) {
						if(go.name == particlesData[i].Name) {
							go.SetActive(false);
							GameObject.Destroy(go);
						}
					}
				}
			}

		}
		
	}

    /// <summary>
    /// Returns the screen position for the move button. An edge of the obstacle facing boardPos is
    /// used only when boardPos is more than 5 cells from the obstacle center on that axis. Example:
    /// center (10,10) and boardPos (2,12) give dx 8, so corner.x = 1, and dy 2, so corner.y stays
    /// 0.
    /// </summary>
    public Vector2 GetBestVisibleOBCell(MatchBoard board, int obstacleId, BoardPos boardPos) {
        BoardPos obPos = board.MatchBoardData.ObstaclesData[obstacleId].Center;
        BoardPos corner;
        corner.x = 0;
        corner.y = 0;

        if (Mathf.Abs(boardPos.x - obPos.x) > 5) {
            if (boardPos.x < obPos.x) {
                corner.x = 1;
            } else if (boardPos.x > obPos.x) {
                corner.x = -1;
            }
        }

        if (Mathf.Abs(boardPos.y - obPos.y) > 5) {
            // The y sign is inverted relative to x: a boardPos with a larger y gives -1.
            if (boardPos.y > obPos.y) {
                corner.y = -1;
            } else if (boardPos.y < obPos.y) {
                corner.y = 1;
            }
        }

        BoardPos newCellPos = GetCellToShowMoveButton(board.MatchBoardData.ObstaclesData[obstacleId], corner);
        Vector3 newPosition = board.GetCell(newCellPos.x, newCellPos.y).transform.position;
        // Pushes the widget away from the chosen cell by 0.62 in x and 0.31 in y per corner unit,
        // with y taking the opposite sign.
        newPosition.x += corner.x * 0.62f;
        newPosition.y -= corner.y * 0.31f;
        newPosition = board.ConvertPositionFromLocalToScreenSpace(newPosition);

        return newPosition;
    }

	/// <summary>
	/// Works like GetBestVisibleOBCell with a 3-cell threshold, but returns a world position,
	/// because the lock is placed as a scene object rather than a screen widget.
	/// </summary>
	public Vector2 GetBestVisibleOBCellForLock(MatchBoard board, int obstacleId, BoardPos boardPos) {
		BoardPos obPos = board.MatchBoardData.ObstaclesData[obstacleId].Center;
		BoardPos corner;
		corner.x = 0;
		corner.y = 0;
		
		if (Mathf.Abs(boardPos.x - obPos.x) > 3) {
			if (boardPos.x < obPos.x) {
				corner.x = 1;
			} else if (boardPos.x > obPos.x) {
				corner.x = -1;
			}
		}
		
		if (Mathf.Abs(boardPos.y - obPos.y) > 3) {
			if (boardPos.y > obPos.y) {
				corner.y = -1;
			} else if (boardPos.y < obPos.y) {
				corner.y = 1;
			}
		}
		
		BoardPos newCellPos = GetCellToShowMoveButton(board.MatchBoardData.ObstaclesData[obstacleId], corner);
		Vector3 newPosition = board.GetCell(newCellPos.x, newCellPos.y).transform.position;
		newPosition.x += corner.x * 0.62f;
		newPosition.y -= corner.y * 0.31f;
		
		return newPosition;
	}


    /// <summary>
    /// With no corner it returns the center. Otherwise it scores free cells (disabled by the
    /// obstacle, no chip, no blocker, in an area). An axis with corner 0 costs 10 per cell away
    /// from the center; a nonzero corner earns 100 per cell toward the reference side. Only a score
    /// above 0 replaces the center, and ties keep the earlier cell. Example: corner (1,0) and
    /// center x 10; a cell at x 8 on the center row scores 200, one row off scores 190.
    /// </summary>
    private BoardPos GetCellToShowMoveButton(ObstacleUnlockingData oData, BoardPos corner) {
        BoardPos retVal = oData.Center;
        if (corner.x == 0 && corner.y == 0) {
            return retVal;
        }

        int rvWeight = 0;
        for (int j = 0; j < oData.Cells.Count; j++) {
            Cell testCell = oData.Cells[j];
            if (!testCell.Enabled && testCell.BlockerGameObject == null && testCell.ChipType == ChipType.None && testCell.AreaIndex >= 0 && testCell.DisabledByObstacle == true) {
                int x = testCell.BoardPos.x;
                int y = testCell.BoardPos.y;

                int testedWeight = 0;
                if (corner.x == 0) {
                    testedWeight -= Mathf.Abs(x - oData.Center.x) * 10;
                } else if (corner.x < 0) {
                    testedWeight += (x - oData.Center.x) * 100;
                } else if (corner.x > 0) {
                    testedWeight -= (x - oData.Center.x) * 100;
                }

                if (corner.y == 0) {
                    testedWeight -= Mathf.Abs(y - oData.Center.y) * 10;
                } else if (corner.y < 0) {
                    testedWeight += (y - oData.Center.y) * 100;
                } else if (corner.y > 0) {
                    testedWeight -= (y - oData.Center.y) * 100;
                }

                if (testedWeight > rvWeight) {
                    rvWeight = testedWeight;
                    retVal.x = x;
                    retVal.y = y;
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Portals get no popup, and neither does any obstacle while a chest effect runs. The widget is
    /// anchored at the cell under the mouse, not at the obstacle center.
    /// </summary>
    private void ShowPopup(int obsctacleId) {
        ObstacleUnlockingData unlockData = _board.MatchBoardData.ObstaclesData[ obsctacleId ];
        if ( unlockData.Type != "portal" && !_board.MatchBoardData.IsChestWorks ) {
            Vector3 widgetPos = _board.ConvertPositionFromLocalToScreenSpace(_board.CellOnMouse.transform.position);
            EventData popupDisplayData = new EventData("OnShowObstaclePopupEvent");
            popupDisplayData.Data["x"] = widgetPos.x;
            popupDisplayData.Data["y"] = widgetPos.y;
            popupDisplayData.Data["obstacleId"] = obsctacleId;
            Singleton<GameManager>.Instance.EventManager.CallOnShowObstaclePopupEvent(popupDisplayData);
            _popupVisible = true;
        }
    }

    /// <summary>
    /// Also hides the move button if it is shown and forgets the hover cell, so Update stops
    /// counting toward a new popup.
    /// </summary>
    private void ClosePopup() {
        EventData popupHiddenData = new EventData("OnHideObstaclePopupEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnHideObstaclePopupEvent(popupHiddenData);
        _popupVisible = false;
        _overCell = null;
        if (_moveButtonVisible) {
            EventData moveButtonHideEvent = new EventData("OnHideObstacleMoveButtonEvent");
            Singleton<GameManager>.Instance.EventManager.CallOnHideObstacleMoveButtonEvent(moveButtonHideEvent);
            _moveButtonVisible = false;
        }
    }

    /// <summary>
    /// Only the BoardCleared notification starts padlock blinking, 3 s later.
    /// </summary>
    void OnShowLevelTilesClearedNotify(EventData e) {
        if ((ClearedTilesNotification.NotifyType)e.Data["Type"] == ClearedTilesNotification.NotifyType.BoardCleared) {
            _actionWorker.AddParalelAction(new ExecuteAction(() => {
                OnShowLevelTilesClearedNotifyDelayed();
            }, 3.0f));

        }
    }

    void OnShowLevelTilesClearedNotifyDelayed() {
        // Marks every obstacle touching the active area that is still locked, not unlocking, and
        // reported ready by CouldBeUnlocked.
        HashSet<int> obstacles = GetObstaclesInArea(_board.MatchBoardData.ActiveArea);
        foreach ( int obstacle in obstacles ) {
            var data = _board.MatchBoardData.ObstaclesData[obstacle];
            if (data.Unlocked == false && data.Unlocking == false && data.CouldBeUnlocked()) {
                data.BlinkingLock = true;
                _blinkPadlock = true;
            }
        }
    }

    /// <summary>
    /// Works in two steps. The first call for a minigame obstacle builds the form request; if
    /// tutorial 55 is due, the tutorial is shown and the request kept. The next call of this
    /// handler then sends the kept request and ignores its own event data.
    /// </summary>
    void OnPlayObstacleUnlockAnimEvent(EventData e) {

        if (_tutor55_eventData != null) {
            int obstacleId = (int)_tutor55_eventData.Data["obstacleId"];
            // Skipped minigames or a flipped level unlock the obstacle directly instead of opening
            // the minigame window.
            if (Singleton<GameManager>.Instance.Player.SkipMinigames == false && Singleton<GameManager>.Instance.Player.FlippedLevel == false) {
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(_tutor55_eventData);
            } else {
                CreateUnlockingSequence(obstacleId);
            }
            _tutor55_eventData = null;
        } else {

            int obstacleId = (int)e.Data["obstacleId"];
            ObstacleUnlockingData data = _board.MatchBoardData.ObstaclesData[obstacleId];

            if (data.Minigame != EMinigameType.None) {
                _tutor55_eventData = new EventData("OnOpenFormNeededEvent");
                _tutor55_eventData.Data["form"] = UIConsts.FORM_ID.MINIGAME_WINDOW;
                _tutor55_eventData.Data["scene"] = "match3";
                _tutor55_eventData.Data["type"] = data.Minigame;
                _tutor55_eventData.Data["obstacleId"] = obstacleId;

                if (Singleton<GameManager>.Instance.Player.IsTutorialShowed("55") == false && Singleton<GameManager>.Instance.Player.Tutorials && Singleton<GameManager>.Instance.Player.SkipMinigames == false) {
                    Singleton<GameManager>.Instance.ShowTutorial("55", false);
                } else {

                    if (Singleton<GameManager>.Instance.Player.SkipMinigames == false && Singleton<GameManager>.Instance.Player.FlippedLevel == false) {
                        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(_tutor55_eventData);
                    } else {
                        CreateUnlockingSequence(obstacleId);
                    }
                    _tutor55_eventData = null;
                }
            } else {
                // An obstacle without a minigame unlocks at once.
                CreateUnlockingSequence(obstacleId);
            }
        }
    }

    /// <summary>
    /// Starts the unlocking sequence for the obstacle id carried by the event.
    /// </summary>
    void OnCompletePuzzle(EventData e) {
        int id = (int)e.Data["obstacleId"];
        CreateUnlockingSequence(id);
    }

    void OnHideObstaclePopupEvent(EventData e) {
        _popupVisible = false;
    }

    /// <summary>
    /// Handles only events marked handled_by_obstacle. It blocks popups, removes the item from the
    /// player's inventory and moves the camera to the obstacle center.
    /// </summary>
    void OnObstacleItemUsedEvent(EventData e) {
        if (e.Data.ContainsKey("handled_by_obstacle")) {
            _popupBlocked = true;

            string itemName = (string)e.Data["itemName"];
            int obsctacleId = (int)e.Data["obstacleId"];

            GameData.ItemType it = GameData.GetInventoryItemFromString(itemName);
            Singleton<GameManager>.Instance.Player.RemoveObstacleItem(it);

            MoveBoardToObstacle(obsctacleId);
        }
    }

    void OnObstacleMoveButtonClickedEvent(EventData e) {

        // Ignored while a battle forbids leaving, or while a powerup, gems or chest effect is
        // running.
        if (_board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle && !_board.MatchBoardData.ActiveAreaData.BattleData.IsAllowExit()) {
            return;
        }

        if (_board.MatchBoardData.IsPowerupWorks || _board.MatchBoardData.IsGemsWorks || _board.MatchBoardData.IsChestWorks) {
            return;
        }

        int obsctacleId = (int)e.Data["obstacleId"];

        ObstacleUnlockingData unlockData = _board.MatchBoardData.ObstaclesData[ obsctacleId ];
        // Goes through the board's value system; the BVT_ObstacleEyeButtonPress branch of
        // OnSetValue handles this type.
        _board.SetBoardValue(BoardValueType.BVT_ObstacleEyeButtonPress, 0, 0, unlockData.Center);
        ClosePopup();
        // A one-second cooldown keeps the move button from reappearing right after the click.
        _dontShowMoveButtonTimer = 1f;
    }

    /// <summary>
    /// Moves the camera to the clicked area; the statistics update and level-tile shine run 1 s
    /// later, through the action worker.
    /// </summary>
    public void OnAreaClicked(EventData e) {
        Debug.LogError("TODO check this function");
        int area = (int)e.Data["area"];
        _board.MoveCameraToArea(area, true);
        _actionWorker.AddParalelAction(new ExecuteAction(() => {
            _board.UpdateBoardStatistic();
        }, 1.0f));
        _actionWorker.AddParalelAction(new ExecuteAction(() => {
            _board.SetBoardValue(BoardValueType.BVT_ShineLevelTiles);
        }, 1.0f));
        _board.SetBoardValue(BoardValueType.BVT_MovingToNewBoard);
        _lockedBlinkTimer = 0;
    }

    /// <summary>
    /// A linear scan that returns the ids whose ConnectedAreas list contains the area.
    /// </summary>
    private HashSet<int> GetObstaclesInArea(int areaIndex) {
        HashSet<int> obstacles = new HashSet<int>();

        foreach ( KeyValuePair<int, ObstacleUnlockingData> entry in _board.MatchBoardData.ObstaclesData ) {
            if (entry.Value.ConnectedAreas.Contains(areaIndex)) {
                obstacles.Add(entry.Key);
            }
        }

        return obstacles;
    }

    /// <summary>
    /// For each obstacle touching the area, activates the game objects of all its cells, but
    /// reveals (without animation) only the cells that belong to that area.
    /// </summary>
    private void CheckUnlockedAreaForObstacles(int areaIndex) {
        HashSet<int> obstacles = GetObstaclesInArea(areaIndex);

        foreach ( int ob in obstacles ) {
            // update obstacles sprites in that are
            for ( int j = 0; j < _board.BoardSize.y; j++ ) {
                for ( int k = 0; k < _board.BoardSize.x; k++ ) {
                    Cell cell = _board.GetCell(k, j);
                    if ( cell.Obstacleid == ob ) {
                        cell.CellGameObject.SetActive(true);
                        if ( cell.AreaIndex == areaIndex ) {
                            cell.Visible = true;
                            cell.UpdateVisible(false);
                        }
                    }
                }
            }

            if ( _board.MatchBoardData.ObstaclesData[ob].Type == "portal" ) {
                // Portal slots are shown after a 0.01 s delay through the action worker, so they
                // run on a later Update tick.
                _actionWorker.AddParalelAction(new ExecuteAction(() => {
                    _board.SetBoardValue(BoardValueType.BVT_ShowPortalSlots, ob, 0, BoardPos.Zero);
                }, 0.01f));
            }
        }

    }
    
    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) {
    }

    /// <summary>
    /// The action worker runs first, so delayed actions take effect before this frame's hover
    /// checks.
    /// </summary>
    public void Update( MatchBoard board, float dt ) {
        _actionWorker.UpdateActions(dt);

        bool _overUi = EventSystem.current.IsPointerOverGameObject();
        
        // popup is visible but mouse is not over it anymore
        if (_popupVisible && _overUi && !ObstaclePopUpUIController.IsOver) {
            _overTimer = 0;
            ClosePopup();
        }
        
        if ( board.BoardState == GameBoardState.GBS_Normal || board.BoardState == GameBoardState.GBS_LevelTilesCleared ) {
            // The hover popup only appears in the normal or tiles-cleared board state. The timer
            // resets after each attempt, even when no obstacle id is found.
            if ( _overCell && !_popupVisible && !_popupBlocked && !_overUi ) {
                // CHECK IF MOUSE IS HOVERING OVER OBSTACLE
                _overTimer += dt;
                if (_overTimer >= POPUP_SHOW_DELAY) {
                    int obstacleId = GetObstacleIdByCell(_overCell);
                    if (obstacleId >= 0) {
                        ShowPopup(obstacleId);
                    }
                    _overTimer = 0.0f;
                }
            }
        }

        if (_dontShowMoveButtonTimer > 0) {
            _dontShowMoveButtonTimer -= dt;
            // Clamped to exactly 0 because the move-button check in OnSetValue tests equality with
            // 0.
            if (_dontShowMoveButtonTimer < 0) {
                _dontShowMoveButtonTimer = 0;
            }
        }

        //-- blinking padlock --//
        if (_blinkPadlock) {
			_lockedBlinkTimer += dt;
            // Every 5 s, each blinking lock in the active area pulses.
            if (_lockedBlinkTimer >= 5.0f) {
                _lockedBlinkTimer = 0;
                HashSet<int> obstacles = GetObstaclesInArea(_board.MatchBoardData.ActiveArea);
                foreach ( int obstacle in obstacles ) {
                    var data = _board.MatchBoardData.ObstaclesData[obstacle];
                    if ( data.BlinkingLock ) {
                        BlinkObstacleLockButton(data);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Three pulses to half alpha and back, 0.25 s each way, starting at 0, 0.5 and 1.0 s, so one
    /// blink lasts 1.5 s.
    /// </summary>
    private void BlinkObstacleLockButton(ObstacleUnlockingData ob) {
        for(int i = 0; i < 3;i++)
        {
            GameObject lockObj = ob.LockedButton;
            LeanTween.alpha(lockObj,0.5f,0.25f).setOnComplete( () => {
                LeanTween.alpha(lockObj,1.0f,0.25f);
            }).setDelay(i/2.0f);
        }
    }


    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos) {
        if (type == BoardValueType.BVT_ObstacleEyeButtonPress) {
            int obstacleId = GetObstacleIdByCell(board.GetCell(boardPos.x, boardPos.y));
            if (obstacleId >= 0) {
                EventData eventData = new EventData("OnHideLevelTilesClearedNotify");
                Singleton<GameManager>.Instance.EventManager.CallOnHideLevelTilesClearedNotify(eventData);

                ObstacleUnlockingData obstacleData = board.MatchBoardData.ObstaclesData[obstacleId];

                if (obstacleData.Type != "portal") {
                    List<int> spawnAreas = new List<int>();
                    // Copying into a new list keeps obstacleData.ConnectedAreas intact.
                    spawnAreas.AddRange( obstacleData.ConnectedAreas );
                    // RemoveAll drops every occurrence of the active area, since ConnectedAreas
                    // gets one entry per cell.
                    spawnAreas.RemoveAll(a => a == board.MatchBoardData.ActiveArea);

                    if (spawnAreas.Count > 0) {
                        // The destination is the first remaining connected area, in cell scan
                        // order.
                        int spawnAreaId = spawnAreas[0];
                        _board.MoveCameraToArea(spawnAreaId, true);
                        _actionWorker.AddParalelAction(new ExecuteAction(() => {
                            _board.UpdateBoardStatistic();
                        }, 1.0f));
                        _actionWorker.AddParalelAction(new ExecuteAction(() => {
                            _board.SetBoardValue(BoardValueType.BVT_ShineLevelTiles);
                        }, 1.0f));
                        _board.SetBoardValue(BoardValueType.BVT_MovingToNewBoard);
                        _lockedBlinkTimer = 0;
                    }
                } else {
                    // Portals fly the player through instead of moving the camera.
                    board.SetBoardValue(BoardValueType.BVT_FlyUsingPortal, obstacleId, 0, BoardPos.Zero);
                }
            }
        } else if (type == BoardValueType.BVT_UnlockObstacle) {
            int obstacleId = id;

            // An id of -1 means: find the obstacle from the cell at boardPos.
            if (obstacleId == -1) {
                obstacleId = GetObstacleIdByCell(_board.GetCell(boardPos));
            }

            if (obstacleId >= 0) {
                CreateUnlockingSequence(obstacleId);
            }
		} else if (type == BoardValueType.BVT_UnlockPortalLockedArea) {
			// Here id is the obstacle and value is the area id; the unlock animates only when
			// boardPos is BoardPos.Zero. Locks of obstacles unlocked from that area then become
			// visible.
			UnlockLockedArea(id, (int)value, boardPos == BoardPos.Zero, true);
			foreach ( KeyValuePair<int, ObstacleUnlockingData> entry in _board.MatchBoardData.ObstaclesData ) {
				ObstacleUnlockingData unlockData = entry.Value;
				int parentId = unlockData.UnlockedFromArea;
				if (unlockData.LockedButton != null && parentId == (int)value) {
					unlockData.LockedButton.SetActive(true);
				}
				
			}
		} else if (type == BoardValueType.BVT_OnCellMouseEnter) {
            Cell c = board.GetCell(boardPos.x, boardPos.y);
			// A hover counts only on an active obstacle cell that is neither accessible nor marked
			// no-popup; any other cell closes the popup.
			if ( c != null && c.CellType == CellType.CT_Obstacle && _popupBlocked == false && c.CellGameObject != null && c.CellGameObject.activeSelf == true && !c.TileAttributes.ContainsAttr( CellAttribute.CA_OB_Accessible ) && !c.TileAttributes.ContainsAttr( CellAttribute.CA_NoPopup ) ) {
                int obstacleId = GetObstacleIdByCell(_board.GetCell(boardPos));
                if (obstacleId >= 0) {
                    ObstacleUnlockingData unlockData = _board.MatchBoardData.ObstaclesData[obstacleId];
                    if (unlockData.Unlocked == false) {
                        // A locked obstacle pops up only when the whole 3×3 block around the cell
                        // is obstacle, so edge cells do not trigger it.
                        if (IsNeighbourCellsObstacles(board, c)) {
                            _overCell = c;
                            _overTimer = 0;
                        }
                    } else {
						// An opened repair cell of any type except lians closes the popup instead
						// of offering the move button.
						if (c.TileAttributes.ContainsAttr(CellAttribute.CA_OB_OpenOnRepair) && unlockData.Type != "lians") {
							ClosePopup();
						} else {
							// The move button is shown once per hover, not during the cooldown and
							// never for portals, placed toward the active area's center.
							if (_moveButtonVisible == false && _dontShowMoveButtonTimer == 0 && unlockData.Type != "portal") {
								
								if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle && !Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.IsAllowExit()) {
									// хак для фикса NewRound
									return;
								}
								
								BoardPos testPos = _board.MatchBoardData.ActiveAreaData.Center;
								Vector2 pos = GetBestVisibleOBCell(board, c.Obstacleid, testPos);
								Vector3 widgetPos = pos;
								
								EventData popupDisplayData = new EventData("OnShowObstacleMoveButtonEvent");
								popupDisplayData.Data["x"] = widgetPos.x;
								popupDisplayData.Data["y"] = widgetPos.y;
								popupDisplayData.Data["obstacleId"] = unlockData.Id;
								Singleton<GameManager>.Instance.EventManager.CallOnShowObstacleMoveButtonEvent(popupDisplayData);
								
								_moveButtonVisible = true;
							}
						}
                    }
                }
            } else {
                ClosePopup();

            }
        }
    }

    /// <summary>
    /// Checks the 3×3 block including the cell itself; positions off the board return null and do
    /// not count against it.
    /// </summary>
    private bool IsNeighbourCellsObstacles( MatchBoard board, Cell testCell ) {
        bool retVal = true;
        BoardPos testPos = testCell.BoardPos;
        for (int k = -1; k <= 1; k++) {
            for (int j = -1; j <= 1; j++) {
                Cell testedCell = board.GetCell(testPos.x + k, testPos.y + j);
                if (testedCell != null && testedCell.CellType != CellType.CT_Obstacle ) {
                    retVal = false;
                }
            }
        }
        return retVal;
    }

    public void OnLevelComplete(MatchBoard board) {
    }


    /// <summary>
    /// Opens the obstacle's repair cells that have no borders and a positive tile type; blocker
    /// cells stay disabled as crates. Then every cell whose AreaIndex equals areaId is unlocked and
    /// shown.
    /// </summary>
    private void UnlockLockedArea(int obstacleId, int areaId, bool animated, bool dontUpdateMinimap) {
        if (_board.MatchBoardData.ObstaclesData.ContainsKey(obstacleId)) {
            ObstacleUnlockingData oData = _board.MatchBoardData.ObstaclesData[obstacleId];
            foreach ( Cell cell in oData.Cells ) {
                if ( cell.TileAttributes.ContainsAttr( CellAttribute.CA_OB_OpenOnRepair ) && cell.BorderGameObjects.Count == 0 && cell.TileType > 0 ) {
					cell.Locked = false;
					cell.Enabled = true;
					cell.Visible = true;
					// Cells in the active area are not passed to UpdateVisible here.
					if ( cell.AreaIndex != _board.MatchBoardData.ActiveArea ) {
						cell.UpdateVisible( animated );
					}
					if ( cell.IsBlocker() ) {
						cell.Enabled = false;
						cell.CellType = CellType.CT_Crate;
					}
				}
            }
        }

		// The % 1000 strips the portal offset before the area lookup.
		int areaIndexFixed = areaId % 1000;
		if ( _board.MatchBoardData.AreaData.ContainsKey( areaIndexFixed ) && _board.MatchBoardData.AreaData[areaIndexFixed].BoardType == BoardType.Cave  ) {
			animated = false; // HOTFIX for disappering tiles inside of cave
		}

        for (int j = 0; j < _board.BoardSize.y; j++) {
            for (int k = 0; k < _board.BoardSize.x; k++) {
                Cell cell = _board.GetCell(k, j);
                if (cell.AreaIndex == areaId) {
                    cell.Locked = false;
                    cell.Visible = true;
                    cell.UpdateVisible(animated);
                }
            }
        }
		
		// The active area is refreshed before the obstacles touching the new area are activated
		// and BVT_NewAreaUnlocked is broadcast.
		_board.SetMustRefresh( _board.MatchBoardData.ActiveArea, RefreshType.RT_Normal );

        CheckUnlockedAreaForObstacles(areaId);
        _board.SetBoardValue( BoardValueType.BVT_NewAreaUnlocked, areaId, 0, BoardPos.Zero );

        // Every caller here passes true; OnInit step 5 and CreateUnlockingSequence send their own
        // OnAreaUnlockedEvent.
        if (dontUpdateMinimap == false) {
            EventData eData = new EventData("OnAreaUnlockedEvent");
            eData.Data["area"] = areaId;
            eData.Data["setcurrent"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnAreaUnlockedEvent(eData);
        }
    }

    void EnablePopupShowing() {
        _popupBlocked = false;
    }

    /// <summary>
    /// The final state change after the animation wait. Item and Puzzle obstacles also queue a
    /// camera move at 0.5 s, a full refresh at 0.51 s, popup re-enabling at 2 s and an active-rect
    /// extension at 10 s.
    /// </summary>
    private void UnlockObstacle(int id) {
		_lockedBlinkTimer = 0;
        ObstacleUnlockingData unlockData = _board.MatchBoardData.ObstaclesData[ id ];

        if (unlockData.Required == "Item" || unlockData.Required == "Puzzle") {
            _actionWorker.AddParalelAction(new ExecuteAction(() => {
                EnablePopupShowing();
            }, 2.0f));
            _actionWorker.AddParalelAction(new ExecuteAction(() => {
                // Moves to area id, since a non-portal obstacle id is also the area that
                // CreateUnlockingSequence opens.
                _board.MoveCameraToArea(id, true);
            }, 0.5f));
            _actionWorker.AddParalelAction(new ExecuteAction(() => {
                _board.SetMustRefresh(-1, RefreshType.RT_Normal);
            }, 0.51f));
            _actionWorker.AddParalelAction(new ExecuteAction(() => {
                _board.ActiveRectExtender = 1; // active extend
                _board.RecalcActiveArea();
            }, 10.0f));
        }

        unlockData.Unlocked = true;
        unlockData.Unlocking = false;
        unlockData.BlinkingLock = false;

        EventData eventData = new EventData("OnObstacleWasUnlockedEvent");
        eventData.Data["obstacleId"] = id;
        Singleton<GameManager>.Instance.EventManager.CallOnObstacleWasUnlockedEvent(eventData);

        _dontShowMoveButtonTimer = 0.5f; // хак чтоб случайно не появлялась

        // Repair cells come back either with their blocker's tile type (crates also switch cell
        // type) or as a falling chip.
        foreach ( Cell cell in unlockData.Cells ) {
            if ( cell.TileAttributes.ContainsAttr( CellAttribute.CA_OB_OpenOnRepair ) && cell.BorderGameObjects.Count == 0 && cell.TileType > 0 ) {
                if ( cell.BlockerGameObject != null ) {
                    var blocker = cell.BlockerGameObject.GetComponent<Blocker>();
                    if ( blocker.BlockerType == TileType.TT_Crate ) {
                        cell.CellType = CellType.CT_Crate;
                    }
                    cell.TileType = cell.BlockerGameObject.GetComponent<Blocker>().BlockerType;
                } else {
                    _board.MatchCore.InitChipAsFalling( _board, cell );
                }
            }
        }

        // The animated swap fades the old art out over the new.
        SwapUnlockedTexture(unlockData, true);
    }

    /// <summary>
    /// swap obstacle sprite to version which is designed for unlocked art
    /// </summary>
    private void SwapUnlockedTexture(ObstacleUnlockingData obstacle, bool animated) {
        // A clone keeps the old sprite at the same position, scale and sorting, while the cell's
        // renderer gets a sprite cut from the opened atlas at the same rect with a centered pivot.
        // This relies on both atlases sharing one layout.
        foreach ( Cell cell in obstacle.Cells ) {
			if ( cell.CellGameObject != null ) {
				SpriteRenderer spriteRenderer = cell.CellGameObject.GetComponent<SpriteRenderer>();
				if ( spriteRenderer != null && spriteRenderer.sprite != null ) {
					//                  first obj - it is old part of obstacle sprite. just copy current sprite and fadeout.
					//                     second - it is clone of first sprite, exept it uses texture of unlocked obstacles.
					GameObject cloneObj = new GameObject("cloneObj");
					cloneObj.transform.position = spriteRenderer.transform.position;

					// On flipped levels the clone's x scale is mirrored relative to the original.
					if (_isFlipped == true) {
						Vector3 localScale = spriteRenderer.transform.localScale;
						localScale.x *= -1;
						cloneObj.transform.localScale = localScale;
					} else {
						cloneObj.transform.localScale = spriteRenderer.transform.localScale;
					}

					SpriteRenderer cloneSpriteRenderer = cloneObj.AddComponent<SpriteRenderer>();
					cloneSpriteRenderer.sprite = spriteRenderer.sprite;
					cloneSpriteRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
					cloneSpriteRenderer.sortingOrder = spriteRenderer.sortingOrder;
					spriteRenderer.sprite = Sprite.Create(_openedObstaclesTexture, spriteRenderer.sprite.rect, new Vector2(0.5f , 0.5f), spriteRenderer.sprite.pixelsPerUnit);
					
					// Without animation the clone is removed at once, so the change is instant.
					if (animated) {
						LeanTween.alpha (cloneObj, 0.0f, UIConsts.HIDE_TWEEN_TIME).setOnComplete(() => {
							GameObject.Destroy(cloneObj);
						});
					} else {
						GameObject.Destroy(cloneObj);
					}
				}
			}
        }
    }

    /// <summary>
    /// A linear search by board position across all obstacles; returns -1 for a null or unknown
    /// cell.
    /// </summary>
    private int GetObstacleIdByCell(Cell cellToTest) {
        if (cellToTest != null) {
            foreach ( KeyValuePair<int, ObstacleUnlockingData> entry in _board.MatchBoardData.ObstaclesData ) {
                ObstacleUnlockingData unlockData = entry.Value;
                foreach (Cell cell in unlockData.Cells) {
                    if (cell.BoardPos == cellToTest.BoardPos) {
                        return entry.Key;
                    }
                }
            }
        }

        return -1;
    }

    private void MoveBoardToObstacle(int id) {
        _board.MoveCameraToPos(_board.MatchBoardData.ObstaclesData[id].Center, true, Vector3.zero, 0.85f);
    }

    /// <summary>
    /// Marks the obstacle as unlocking and swaps its particles, then queues a wait for
    /// PlayUnlockObstacleAnimation's duration, UnlockObstacle and, for non-portals,
    /// UnlockLockedArea. The OnAreaUnlockedEvent at the end is sent right away, before the queued
    /// steps run.
    /// </summary>
    private void CreateUnlockingSequence(int id) {
        ObstacleUnlockingData unlockData = _board.MatchBoardData.ObstaclesData[ id ];
        unlockData.Unlocking = true;

		RemoveUnNeadedLockedParticles(unlockData, false);
		AddUnlockedParticles(unlockData, false);

        // PlayUnlockObstacleAnimation runs now; only its returned duration is waited on.
        ZAction sequence = _actionWorker.AddParalelAction(new WaitAction(PlayUnlockObstacleAnimation(id)))
            .AddAction(new ExecuteAction(() => {
            UnlockObstacle(id);
        }));

        if (unlockData.Type != "portal") {
            // For Item or Puzzle obstacles, UnlockObstacle re-enables popups 2 s in.
            _popupBlocked = true;

            sequence.AddAction(new ExecuteAction(() => {
                UnlockLockedArea(id, id, true, true);
            }));

			// Locks that open from this obstacle's area appear 1 s later.
			foreach ( KeyValuePair<int, ObstacleUnlockingData> entry in _board.MatchBoardData.ObstaclesData ) {
				ObstacleUnlockingData oData = entry.Value;
				int parentId = oData.UnlockedFromArea;
				if (oData.LockedButton != null && parentId == id) {
					LeanTween.delayedCall(oData.LockedButton.gameObject, 1.0f, () => {
						oData.LockedButton.SetActive(true);
					});
				}
				
			}
        }

        EventData eventData = new EventData("OnAreaUnlockedEvent");
        eventData.Data["area"] = id;
        eventData.Data["force"] = false;
        Singleton<GameManager>.Instance.EventManager.CallOnAreaUnlockedEvent(eventData);
    }

    /// <summary>
    /// An empty UnlockSound means no sound is played.
    /// </summary>
    private void PlayUnlockObstacleSound(int id) {
        ObstacleUnlockingData unlockData = _board.MatchBoardData.ObstaclesData[id];
        if (unlockData.UnlockSound != string.Empty) {
            MusicManager.playSound(unlockData.UnlockSound);
        }
    }

    /// <summary>
    /// Returns how many seconds CreateUnlockingSequence waits before UnlockObstacle: 0 for portals,
    /// otherwise 0.5. It also cancels the padlock's blink tweens, then fades it out and destroys
    /// it.
    /// </summary>
    private float PlayUnlockObstacleAnimation(int id) {
        ObstacleUnlockingData unlockData = _board.MatchBoardData.ObstaclesData[id];
        float delay2Back = 0f;
        float animDuration = 0.5f;

		if (unlockData.Type == "portal") {
			return 0;
		}

		_lockedBlinkTimer = 0;
		if (unlockData.LockedButton != null) {
			LeanTween.cancel (unlockData.LockedButton);
			LeanTween.alpha(unlockData.LockedButton, 0, 0.2f).setDestroyOnComplete(true);
		}
        
        string item = unlockData.Item;
        GameData.ItemType it = GameData.GetInventoryItemFromString(item);
        GameObject go = MatchAnimFabrik.InstantiateInventoryItem(it, _boardGameObject);
        go.GetComponent<SpriteRenderer>().sortingLayerName = Consts.SORTING_LAYER_TOPEFFECTS;
        go.transform.position = _board.GetBoardPos() / 100f;
            
        _actionWorker.AddParalelAction(new ExecuteAction(() => {
            LeanTween.alpha(go, 0, 0.3f);
        }, 0.2f));

        // The sound waits delay2Back seconds, which is 0 here.
        _actionWorker.AddParalelAction(new WaitAction(delay2Back)).AddAction(new ExecuteAction(() => {
            PlayUnlockObstacleSound(id);
        }, 0));

        GameObject.Destroy(go);
        return animDuration;
    }
    

}
