/*
 * Keeps a 600x600 texture picture of a 200x200 match board, with one 3x3 pixel block per cell, and
 * lets the player click it to move the view between opened areas. Awake samples 3x3 colour blocks
 * from sprites, creates the texture, loads icon prefabs, subscribes to game events and adds
 * pointer triggers. Start then polls through TryInit until the player's board data is initialized,
 * clears the picture, and paints area 0, the active area and any areas queued by unlock events.
 * Every paint writes into the shared _pixels buffer and then uploads the whole buffer with
 * SetPixels and Apply. Icons live in _mIcons under string keys, so each is made once and event
 * handlers can later open, check-mark or remove it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class MiniMap : MonoBehaviour
{
	private const float SHOW_HIDE_TIME = 0.25f;
	/// <summary>
	/// Half of the 600-pixel texture side, subtracted from both x and y to get positions relative
	/// to the texture centre; cell x=100 gives 100*3-300 = 0.
	/// </summary>
	private const int MINI_MAP_WIDTH = 300;
	private const int MINI_MAP_HEIGHT = 200;
	/// <summary>
	/// Duration of both moves that SetCurrentArea starts; _inJump stays true for this long.
	/// </summary>
	private const float JUMP_TIME = 0.75f;

	private const int MiniMapPixelSize = 3; // 3x3 as cell in original board 
	/// <summary>
	/// Cells per board side; OnDownSelector also uses it to flip y and to bound clicks.
	/// </summary>
	private const int BOARD_SIZE = 200;
	private const int MiniMapTextureSizeX = MiniMapPixelSize*BOARD_SIZE; // 600
	private const int MiniMapTextureSizeY = MiniMapPixelSize*BOARD_SIZE; // 600
	/// <summary>
	/// Length of _pixels; every index written by the painting code must stay below this.
	/// </summary>
	private const int PIXELS_COUNT = MiniMapTextureSizeX*MiniMapTextureSizeY; // 360000

	private const float MIN_SCALE = 0.6f;
	private const float MAX_SCALE = 2.0f;
	private const float ITEMS_SCALE = 0.5f;
	/// <summary>
	/// Tween duration is the remaining scale distance times this, so growing from 0.6 to 2.0 takes
	/// 1.4*0.1 = 0.14 s.
	/// </summary>
	private const float SCALE_SPEED = 0.1f; //in sec/scale unit

	/// <summary>
	/// 3x3 colour blocks indexed [x,y], filled by FormColors from the bottom-left pixels of each
	/// sprite's texture.
	/// </summary>
	private Dictionary<CellType, Color[,]> _cellsPixelColors = new Dictionary<CellType, Color[,]>();
	private Dictionary<TileType, Color[,]> _tilesPixelColors = new Dictionary<TileType, Color[,]>();
	/// <summary>
	/// Indexed by (int)CellType, so it needs an entry for every value from CT_Empty to
	/// CT_Embelishment.
	/// </summary>
	public List<Sprite> CellsSprites;
	/// <summary>
	/// Indexed by (int)TileType, so it needs entries up to TT_Normal_Red.
	/// </summary>
	public List<Sprite> TilesSprites;
	public Sprite IceSprite;
	public Sprite ChainSprite;
	/// <summary>
	/// Used by AddAreaToTexture in place of the tile colour when a cell has ice (first) or a chain.
	/// </summary>
	private Color[,] _iceColors;
	private Color[,] _chainColors;

	public GameObject MiniMapGoldChestPrefab;
	public GameObject MiniMapSilverChestPrefab;
	/// <summary>
	/// Rebuilt in Awake and keyed by the Type string of ObstacleUnlockingData; a type missing here
	/// throws when its area is painted.
	/// </summary>
	public Dictionary<string, GameObject> MiniMapObstaclesPrefabs;
	public Dictionary<ResourceType, GameObject> MiniMapVeinsPrefabs;

	public GameObject BoardCompletedPrefab;
	public GameObject MiniMapGreenCheck;

	public Image AImage;
	public GameObject Obj;

	EventTrigger _eventTrigger;
	/// <summary>
	/// Icon transforms under keys "chest&lt;id&gt;", "obstacle&lt;id&gt;", "vein&lt;id&gt;" or
	/// "completed_&lt;index&gt;"; AttachIcon refuses a key that is already present.
	/// </summary>
	Dictionary<string, Transform> _mIcons;
	Texture2D _mapTexture;
	/// <summary>
	/// CPU copy of the whole texture in SetPixels order: index x + row*600, with row 0 at the
	/// bottom.
	/// </summary>
	private Color[] _pixels = new Color[PIXELS_COUNT];
	public Transform MapNode;
	public GameObject ScreenRect;

	private Rect _cellsRect;
	/// <summary>
	/// Gates all pointer handlers; cleared by BoardUIResponderHide.
	/// </summary>
	private bool _minimapShowing = true;
	private Vector2 _mapNodeSize;
	private Vector2 _mapNodeScale;
	private bool _isAlreadyJumping;
	/// <summary>
	/// True while the jump cursor is applied; clicks are ignored unless the pointer has entered and
	/// set it.
	/// </summary>
	private bool _bIsJumpCursor;
	/// <summary>
	/// Player cursor settings saved by SetJumpCursor and restored by ReleaseJumpCursor.
	/// </summary>
	private bool _bCustomCursor;
	private string _customCursorName;
	private Camera _UICamera;
	/// <summary>
	/// Area the view is centred on; clicks on it do not start a jump.
	/// </summary>
	private int _currentArea;
	/// <summary>
	/// True from the start of a SetCurrentArea move until the ScreenRect tween completes; it blocks
	/// clicks.
	/// </summary>
	private bool _inJump;
	/// <summary>
	/// Areas unlocked with "force" before init; InitPart2 paints them and then empties the list.
	/// </summary>
	private List<int> _areasToOpen = new List<int>();
	/// <summary>
	/// Used as a set of painted areas: only the keys are read.
	/// </summary>
	private Dictionary<int, bool> _openedAreas;

	private Vector3 _visiblePosition;
	private Vector3 _notVisiblePosition;

	private RectTransform _rectTransform;

	private MatchBoard _board;
	/// <summary>
	/// Set at the end of InitMiniMap; before that, forced unlocks are queued instead of painted.
	/// </summary>
	private bool _inited;

	void Awake()
	{
		// Runs first so the colour tables exist before any event can trigger painting.
		FormColors();

		_rectTransform = Obj.GetComponent<RectTransform>();

		_bIsJumpCursor = false;
		_bCustomCursor = false;
		_isAlreadyJumping = false;
		_customCursorName = string.Empty;
		
		_mIcons = new Dictionary<string, Transform>();
		_minimapShowing = true;
		// Each subscription is undone in OnDestroy; the tile-changed and update-cell events share
		// one handler.
		EventManager.OnAreaUnlockedEvent += OnAreaUnlocked;
		EventManager.OnChangeBoardUIEvent += OnChangeBoardUIEvent;
		EventManager.OnMinimapTileChangedEvent += OnMinimapTileChanged;
		EventManager.OnMinimapUpdateCellNeededEvent += OnMinimapTileChanged;
		EventManager.OnChestKeyUsedEvent += OnChestKeyUsed;
		EventManager.OnObstacleWasUnlockedEvent += OnObstacleWasUnlocked;
		EventManager.OnResourceVeinDepleted += OnResourceVeinDepleted;
		EventManager.OnShowLevelTilesClearedNotify += OnShowLevelTilesClearedNotify;
		// Same size as _pixels and without mipmaps, so SetPixels(_pixels) covers the whole
		// texture.
		_mapTexture = new Texture2D(MiniMapTextureSizeX, MiniMapTextureSizeY, TextureFormat.ARGB32, false);
		// The image shows a sprite built on _mapTexture itself, so every Apply on the texture is
		// visible without making a new sprite.
		AImage.overrideSprite = Sprite.Create(_mapTexture, new Rect(0, 0, MiniMapTextureSizeX, MiniMapTextureSizeY), new Vector2(0.5f, 0.5f));
		InitTriggers();
		// The map starts small and grows only while the pointer is over it.
		Obj.transform.localScale = new Vector3(MIN_SCALE, MIN_SCALE, 1f);
		
		// Camera passed to ScreenPointToLocalPointInRectangle when a click is turned into a map
		// position.
		_UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
		
		_openedAreas = new Dictionary<int, bool>();


		// Dictionary.Add throws on a duplicate key, so each obstacle type string may appear only
		// once.
		MiniMapObstaclesPrefabs = new Dictionary<string, GameObject>();
		MiniMapObstaclesPrefabs.Add("holewithwater",   Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_holewithwater") as GameObject);
		MiniMapObstaclesPrefabs.Add("magicmirror",     Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_magicmirror") as GameObject);
		MiniMapObstaclesPrefabs.Add("door",            Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_door") as GameObject);
		MiniMapObstaclesPrefabs.Add("vines",           Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_vines") as GameObject);
		MiniMapObstaclesPrefabs.Add("gatewaydark",     Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_gatewaydark") as GameObject);
		MiniMapObstaclesPrefabs.Add("woodenplanks",    Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_woodenplanks") as GameObject);
		MiniMapObstaclesPrefabs.Add("grid",            Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_grid") as GameObject);
		MiniMapObstaclesPrefabs.Add("painbrush",       Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_painbrush") as GameObject);
		MiniMapObstaclesPrefabs.Add("gateway",         Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_gateway") as GameObject);
		MiniMapObstaclesPrefabs.Add("enchantedexit",   Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_enchantedexit") as GameObject);
		MiniMapObstaclesPrefabs.Add("pulldowngate",    Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_pulldowngate") as GameObject);
		MiniMapObstaclesPrefabs.Add("debris",          Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_debris") as GameObject);
		MiniMapObstaclesPrefabs.Add("pitfall",         Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_pitfall") as GameObject);
		MiniMapObstaclesPrefabs.Add("wall",            Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_wall") as GameObject);
		MiniMapObstaclesPrefabs.Add("battleentrance",  Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_battleentrance") as GameObject);
		MiniMapObstaclesPrefabs.Add("portal",          Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapObstacles/MMObstacle_portal") as GameObject);

		MiniMapVeinsPrefabs = new Dictionary<ResourceType, GameObject>();
		// rt and last both start at Gold, so the loop runs once and loads only the Gold vein
		// prefab.
		for(ResourceType rt=ResourceType.Gold, last=ResourceType.Gold; rt<=last; ++rt)
		{
			MiniMapVeinsPrefabs.Add(rt, Resources.Load("Prefabs/UI/match_3_main_menu/MiniMapVeins/MMVein_"+rt.ToString()) as GameObject);
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// Read in Start, after Awake, so it captures the panel's laid-out position; the hidden
		// position differs only in x.
		_visiblePosition = _rectTransform.anchoredPosition3D;
		_notVisiblePosition = _visiblePosition;
		_notVisiblePosition.x = -185.0f;

		TryInit();
	}


	/// <summary>
	/// Checks every 0.1 s through Invoke until the player's board data exists and is initialized,
	/// then runs the two init steps in order.
	/// </summary>
	private void TryInit()
	{
		if(Singleton<GameManager>.Instance.Player.MatchBoardData != null && Singleton<GameManager>.Instance.Player.MatchBoardData.Initialized)
		{
			InitMiniMap();
			 
			// As board loads levels lazily, we need to take level indices separately //
			InitPart2();
		}
		else
		{
			Invoke("TryInit", 0.1f);
		}
	}

	/// <summary>
	/// Clears the picture to transparent so areas that are not opened show nothing.
	/// </summary>
	private void InitMiniMap()
	{
		AImage.SetNativeSize();

		float minX = 9999;
		float maxX = 0;
		float minY = 9999;
		float maxY = 0;

		// Bounds are taken over the centres of Normal and Battle areas only, starting from 9999
		// and 0, and scaled into texture pixels.
		foreach(KeyValuePair<int, FieldAreaData> pair in Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData)
		{
			if(pair.Value.BoardType != BoardType.Normal && pair.Value.BoardType != BoardType.Battle)
			{
				continue;
			}

			if(pair.Value.Center.x < minX)
			{
				minX = pair.Value.Center.x;
			}
			if(pair.Value.Center.x > maxX)
			{
				maxX = pair.Value.Center.x;
			}
			if(pair.Value.Center.y < minY)
			{
				minY = pair.Value.Center.y;
			}
			if(pair.Value.Center.y > maxY)
			{
				maxY = pair.Value.Center.y;
			}
		}

		minX *= MiniMapPixelSize;
		maxX *= MiniMapPixelSize;
		minY *= MiniMapPixelSize;
		maxY *= MiniMapPixelSize;

		for(int i=0; i<_pixels.Length; ++i)
		{
			_pixels[i] = Color.clear;
		}
		_mapTexture.SetPixels(_pixels);
		_mapTexture.Apply();

		// From here on, OnAreaUnlocked paints forced areas at once instead of queueing them.
		_inited = true;
	}

	/// <summary>
	/// Fetches the board from the object tagged MatchManager; painting reads _board, which is why
	/// unlocks before this point are queued.
	/// </summary>
	private void InitPart2()
	{
		GameObject matchManager = GameObject.FindGameObjectWithTag("MatchManager");
		_board = matchManager.GetComponent<MatchManager>().GetBoard();

		// Init prepared areas //
		if(!_areasToOpen.Contains(0))
		{
			_areasToOpen.Add(0);
		}

		int activeArea = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea;
		if(!_areasToOpen.Contains(activeArea))
		{
			_areasToOpen.Add(activeArea);
		}
		for(int i=0; i<_areasToOpen.Count; ++i)
		{
			AddAreaToTexture(_areasToOpen[i]);
		}
		_areasToOpen.Clear();

		// Locate on current area
		ScreenRect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// Places the view at once, without a tween, and without checking the board type.
		SetCurrentAreaForce(activeArea);
	}

	void OnDestroy()
	{
		// A texture made with new is not released with the component, so it is destroyed here.
		Destroy(_mapTexture);

		EventManager.OnAreaUnlockedEvent -= OnAreaUnlocked;
		EventManager.OnChangeBoardUIEvent -= OnChangeBoardUIEvent;
		EventManager.OnMinimapTileChangedEvent -= OnMinimapTileChanged;
		EventManager.OnMinimapUpdateCellNeededEvent -= OnMinimapTileChanged;
		EventManager.OnChestKeyUsedEvent -= OnChestKeyUsed;
		EventManager.OnObstacleWasUnlockedEvent -= OnObstacleWasUnlocked;
		EventManager.OnResourceVeinDepleted -= OnResourceVeinDepleted;
		EventManager.OnShowLevelTilesClearedNotify -= OnShowLevelTilesClearedNotify;
	}

	/// <summary>
	/// "area" must be in the data; unknown or Cave areas are ignored. When a "setcurrent" key is
	/// present the view only moves there (its value is never read). Otherwise "force" must hold a
	/// bool: forced areas are painted now, or queued before init, and the rest are painted over
	/// several frames.
	/// </summary>
	void OnAreaUnlocked(EventData e)
	{
		int area = (int)e.Data["area"];

		if(!Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData.ContainsKey(area))
		{
			return;
		}

		FieldAreaData areaData = Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData[area];
		if(areaData.BoardType == BoardType.Cave)
		{
			return;
		}

		if(e.Data.ContainsKey("setcurrent"))
		{
			SetCurrentArea(area);
		}
		else
		{
			bool force = (bool)e.Data["force"];
			if(force)
			{
				if(_inited)
				{
					AddAreaToTexture(area);
				}
				else
				{
					_areasToOpen.Add(area);
				}
			}
			else
			{
				StartCoroutine(AddAreaToTextureCoroutine(area));
			}
		}
	}
	/// <summary>
	/// Moves the view only when the active area differs; SetCurrentArea still ignores areas that
	/// are not Normal.
	/// </summary>
	void OnChangeBoardUIEvent(EventData e)
	{
		int activeArea = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea;
		if(_currentArea != activeArea)
		{
			SetCurrentArea(activeArea);
		}
	}
	/// <summary>
	/// Repaints the one cell named by "x" and "y". Nothing happens while the board or its map data
	/// is missing, or when GetCell returns null.
	/// </summary>
	void OnMinimapTileChanged(EventData e)
	{
		int boardX = (int)e.Data["x"];
		int boardY = (int)e.Data["y"];

		Cell cell = null;
		if(_board != null && _board.MapData != null)
		{
			cell = _board.MapData.GetCell(boardX, boardY);
		}

		if(cell != null)
		{
			// AreaData must contain the cell's AreaIndex, or the lookup throws.
			if(Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData[cell.AreaIndex].BoardType == BoardType.Cave)
			{
				return;
			}
			
			CellType ct = cell.CellType;
			int startXPos = boardX * MiniMapPixelSize;
			// Board row y maps to texture row 599 - 3*y, and the block is painted downwards from
			// there (startYPos - j). Example: y=10 gives startYPos 569, so rows 569, 568 and 567
			// are written. With y=0 the top row is 599, the texture's last, so every row from 0
			// to 199 stays inside the 360000-entry buffer.
			int startYPos = MiniMapTextureSizeY - 1 - boardY * MiniMapPixelSize; // Just account reversed y axis.

			// Cells whose Obstacleid is 1000 or more are painted as normal cells.
			if(cell.Obstacleid >= 1000)
			{
				ct = CellType.CT_Normal;
			}
			
			// For these types the block is left as it is and no borders are drawn, unlike
			// AddAreaToTexture.
			if(ct == CellType.CT_Empty || ct == CellType.CT_Obstacle || ct == CellType.CT_SecretCaveEntrance || ct == CellType.CT_TreasureChest || ct == CellType.CT_Embelishment)
			{
			}
			else
			{
				// Ice and chain are not checked here, so the block comes only from the tile or the
				// cell type.
				Color[,] pixels = _cellsPixelColors[ct];
				if(ct == CellType.CT_Normal)
				{
					TileType tp = cell.TileType;
					if(tp != TileType.TT_None)
					{
						pixels = _tilesPixelColors[tp];
					}
				}
				
				for(int i=0; i<MiniMapPixelSize; ++i)
				{
					int dcolX = startXPos + i;
					for(int j=0; j<MiniMapPixelSize; ++j)
					{
						_pixels[dcolX + (startYPos - j)*MiniMapTextureSizeX] = pixels[i, j];
					}
				}
			}
			
			// The full 360000-pixel buffer is uploaded even though only nine pixels changed.
			_mapTexture.SetPixels(_pixels);
			_mapTexture.Apply();
		}
	}
	
	
	/// <summary>
	/// Adds a new EventTrigger to this object and falls back to an existing one if AddComponent
	/// gives nothing, then adds enter, exit and down entries.
	/// </summary>
	public void InitTriggers()
	{
		_eventTrigger = gameObject.AddComponent<EventTrigger>();

		 
		if(!_eventTrigger)
		{
			_eventTrigger = transform.GetComponent<EventTrigger>();
		}

		if (_eventTrigger.triggers == null)
		{
			_eventTrigger.triggers = new List<EventTrigger.Entry>();
		}

		AddEventTrigger(delegate(BaseEventData eventData) { OnEnterSelector(eventData); }, EventTriggerType.PointerEnter);
		AddEventTrigger(delegate(BaseEventData eventData) { OnExitSelector(eventData); }, EventTriggerType.PointerExit);
		AddEventTrigger(delegate(BaseEventData eventData) { OnDownSelector(eventData); }, EventTriggerType.PointerDown);
	}
	
	/// <summary>
	/// Wraps one callback in a TriggerEvent entry for the given event type and appends it to the
	/// trigger list.
	/// </summary>
	private void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
		
		trigger.AddListener((eventData) => action(eventData));
		
		EventTrigger.Entry entry = new EventTrigger.Entry {callback = trigger, eventID = triggerType};

		_eventTrigger.triggers.Add(entry);
	}

	
	/// <summary>
	/// Cancels any running scale tween and grows toward MAX_SCALE from the current scale; at 1.3
	/// the time is 0.7*0.1 = 0.07 s.
	/// </summary>
	private void OnEnterSelector(BaseEventData beventData)
	{
		if (!enabled || !_minimapShowing)
			return;

		LeanTween.cancel(Obj);
		LeanTween.scale(Obj,new Vector3(MAX_SCALE,MAX_SCALE,1.0f), (MAX_SCALE-Obj.transform.localScale.x) * SCALE_SPEED);
		SetJumpCursor();
	}

	/// <summary>
	/// Shrinks back toward MIN_SCALE and restores the player's cursor; this is skipped while the
	/// map is hidden.
	/// </summary>
	private void OnExitSelector(BaseEventData beventData)
	{
		if (!enabled || !_minimapShowing)
			return;
				
		LeanTween.cancel(Obj);
		LeanTween.scale(Obj,new Vector3(MIN_SCALE,MIN_SCALE,1.0f), (Obj.transform.localScale.x-MIN_SCALE) * SCALE_SPEED);
		ReleaseJumpCursor();
	}

	/// <summary>
	/// Clicks count only after the pointer has entered (jump cursor set), while the map is shown,
	/// and when no jump is running.
	/// </summary>
	private void OnDownSelector(BaseEventData beventData)
	{
		if (!enabled || !_minimapShowing || _isAlreadyJumping || !_bIsJumpCursor || _inJump)
			return;
		
		Vector3 mpos = Input.mousePosition;
		Vector2 localPos;
		
		RectTransform body = AImage.rectTransform;
		// The local point is measured from the image pivot; clicks outside the rectangle return
		// here.
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(body, mpos, _UICamera, out localPos))
			return;
		
		int posx = (int) localPos.x;
		int posy = (int) localPos.y;
		
		// Both branches add half the width, moving the origin to the left edge: on a 600-wide
		// image, local x -150 becomes 150.
		if (posx < 0)
			posx = posx + ((int)body.rect.width / 2);
		else
			posx = posx + (int) body.rect.width / 2;
		
		if (posy > 0)
			posy = posy + ((int)body.rect.height / 2);
		else
			posy = posy + (int) body.rect.height / 2;

		// Integer division gives the cell: 150/3 = column 50. For y, local 150 gives 450, then
		// 150, then 200-150 = row 50, because board y grows downward.
		posx = posx/MiniMapPixelSize;
		posy = posy/MiniMapPixelSize;
		
		posy = BOARD_SIZE - posy;

		int area = -1;
		// The bounds are strict, so row 0, column 0 and anything past 199 skip the rectangle
		// search.
		if (posx>0 && posy>0 && posx<BOARD_SIZE && posy<BOARD_SIZE)
		{
			// Takes the first opened area whose bound rect contains the cell. A hit on the current
			// area gives -2, which also skips the nearest-centre search. A hit on an area that is
			// not Normal gives -1, which falls through to that search.
			foreach(KeyValuePair<int, FieldAreaData> item in Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData)
			{
				if(IsOpenedArea(item.Key))
				{
					if(posx <= item.Value.BoundRectRB.x && posx >= item.Value.BoundRectTL.x && posy <= item.Value.BoundRectRB.y && posy >= item.Value.BoundRectTL.y)
					{
							if(_currentArea == item.Key)
							{
								area = -2;
							}
							else
							{
								area = item.Value.Index;
								if(item.Value.BoardType != BoardType.Normal)
								{
									area = -1;
								}
							}
						break;
					}
				}
			}
		}
		
		// Picks the opened area with the smallest squared distance from its centre to the clicked
		// cell; if no area is opened, the result stays -1.
		if(area == -1)
		{
			float dist = 99999f;
			foreach(KeyValuePair<int, FieldAreaData> item in Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData)
			{
				if(IsOpenedArea(item.Key))
				{
					float dd = (item.Value.Center.x - posx) * (item.Value.Center.x - posx) + (item.Value.Center.y - posy) * (item.Value.Center.y - posy);
					if(dd < dist)
					{
						area = item.Value.Index;
						dist = dd;
					}
				}
			}
		}

		// When the nearest area is already current, no jump happens.
		if(_currentArea == area)
		{
			area = -1;
		}
		
		if (area >= 0)
		{
			// No switch happens from a battle that does not allow exit, or while a powerup, gem or
			// chest flag is set.
			if(_board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle && !_board.MatchBoardData.ActiveAreaData.BattleData.IsAllowExit())
			{
				// We can't exit from battle //
			}
			else
			{
				if(_board.MatchBoardData.IsPowerupWorks || _board.MatchBoardData.IsGemsWorks || _board.MatchBoardData.IsChestWorks)
				{
					// Its rude to switch area while some action is in progress
				}
				else
				{
					// The view moves first, then "OnAreaClickedEvent" is broadcast with the chosen
					// area.
					SetCurrentArea(area);
					
					EventData data = new EventData("OnAreaClickedEvent");
					data.Data["area"] = area;
					Singleton<GameManager>.Instance.EventManager.CallOnAreaClickedEvent(data);
				}
			}
		}
	}

	/// <summary>
	/// Paints an area at once and adds its icons; Cave areas are skipped and not marked opened. The
	/// loops cover the bound rect plus a one-cell margin: TL.x=10 and RB.x=20 give columns 9 to 21.
	/// </summary>
	private void AddAreaToTexture(int id)
	{
		FieldAreaData area = Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData[id];

		if(area.BoardType == BoardType.Cave)
		{
			return;
		}
		
		if(!_openedAreas.ContainsKey(id))
		{
			_openedAreas.Add(id, true);
		}

		for(int x = area.BoundRectTL.x - 1; x < area.BoundRectRB.x + 2; ++x)
		{
			int startXPos = x * MiniMapPixelSize;
			for(int y = area.BoundRectTL.y - 1; y < area.BoundRectRB.y + 2; ++y)
			{
				Cell cell = _board.MapData.GetCell(x, y);
				if(cell != null)
				{
					CellType ct = cell.CellType;
					int startYPos = MiniMapTextureSizeY - 1 - y * MiniMapPixelSize; // Just account reversed y axis.

					if(cell.Obstacleid >= 1000)
					{
						ct = CellType.CT_Normal;
					}
                
                    // Cells of these types get border strokes toward walkable neighbours instead
                    // of a filled block.
                    if(ct == CellType.CT_Empty || ct == CellType.CT_Obstacle || ct == CellType.CT_SecretCaveEntrance || ct == CellType.CT_TreasureChest || ct == CellType.CT_Embelishment)
					{
						DrawBorders(cell, startXPos, startYPos);
					}
					else
					{
						Color[,] pixels = _cellsPixelColors[ct];
						
						// Block choice: ice first, then chain, then the tile colour for normal
						// cells, and otherwise the cell type colour.
						if(cell.Ice > 0)
						{
							pixels = _iceColors;
						}
						else
						if(cell.Chain > 0)
						{
							pixels = _chainColors;
						}
						else
						if(ct == CellType.CT_Normal)
						{
							TileType tp = cell.TileType;
							if(tp != TileType.TT_None)
							{
								pixels = _tilesPixelColors[tp];
							}
						}
						
						for(int i=0; i<MiniMapPixelSize; ++i)
						{
							int dcolX = startXPos + i;
							for(int j=0; j<MiniMapPixelSize; ++j)
							{
								_pixels[dcolX + (startYPos - j)*MiniMapTextureSizeX] = pixels[i, j];
							}
						}
					}
				}
			}
		}
		// Uploaded once, after every cell of the area has been written.
		_mapTexture.SetPixels(_pixels);
		_mapTexture.Apply();

        // Add additional map markers like treasure chests and obstacles.
		foreach(TreasureChest item in Singleton<GameManager>.Instance.Player.MatchBoardData.TreasureChestsData)
		{
            if(item.AreaIndex == id)
            {
                int mx = item.Pos.x;
                int my = item.Pos.y;

                string key = "chest" + item.Id.ToString();

                Transform result = null;
                if(item.Type == TreasureChestType.TCT_ItemGold)
                {
                    result = AttachIcon(key, MiniMapGoldChestPrefab, new Vector2(mx, my),0f,0f);
                }
                else
                {
                    result = AttachIcon(key, MiniMapSilverChestPrefab, new Vector2(mx, my),0f,0f);
                }
                if(result != null)
				{
					MiniMapItem item2 = result.GetComponent<MiniMapItem>();
					// New icons are set straight to the chest's saved open or closed state.
					if(item.IsOpened)
					{
						item2.OpenForce();
					}
					else
					{
						item2.CloseForce();
					}
				}
            }
		}
		
		// Gives an icon to each obstacle connected to this area; the break stops at the first
		// match in ConnectedAreas.
		foreach(KeyValuePair<int, ObstacleUnlockingData> item in Singleton<GameManager>.Instance.Player.MatchBoardData.ObstaclesData)
		{
			ObstacleUnlockingData ou = item.Value;
			foreach(int connectedArea in ou.ConnectedAreas)
			{
				if(connectedArea == id)
				{
					int mx = ou.Center.x;
					int my = ou.Center.y;
			
					string key = "obstacle" + ou.Id.ToString();
					Transform result = AttachIcon(key, MiniMapObstaclesPrefabs[ou.Type], new Vector2(mx, my),0f,0f);
					if(result != null)
					{
						MiniMapItem item2 = result.GetComponent<MiniMapItem>();
						
						if(item2 != null)
						{
							// Flipped obstacles are mirrored by negating the icon's x scale.
							if(ou.Flipped)
							{
								Vector3 ls = item2.transform.localScale;
								ls.x *= -1;
								item2.transform.localScale = ls;
							}
							
							if(ou.Unlocked)
							{
								item2.OpenForce();
							}
							else
							{
								item2.CloseForce();
							}
						}
					}
					break;
				}
			}
		}

		// Adds the completion mark when the area's badges report all cleared.
		if (area.BoardType != BoardType.Cave && area.BadgeStatistic.AllCleared)
        {
			AttachCompletedMark("completed_" + area.Index.ToString(), new Vector2(area.Center.x, area.Center.y));
        }
	}
	
	/// <summary>
	/// Offsets the mark by MiniMapPixelSize*2/3, which integer arithmetic makes 6/3 = 2 pixels
	/// right, and 2.2 down. SetAsLastSibling draws it above the other icons under MapNode.
	/// </summary>
	private void AttachCompletedMark(string id, Vector2 boardPos)
	{
		Transform result = AttachIcon(id, BoardCompletedPrefab, boardPos, MiniMapPixelSize*2/3, -2.2f); 
		if(result != null)
		{
			result.transform.SetAsLastSibling();
		}
	}
	
	/// <summary>
	/// Same painting as AddAreaToTexture, but it yields after every 100 non-null cells so large
	/// areas are spread over frames. The texture is uploaded only at the end. This path has no Cave
	/// check, no ice or chain blocks and no completion mark.
	/// </summary>
	private IEnumerator AddAreaToTextureCoroutine(int id)
	{
		if(!_openedAreas.ContainsKey(id))
		{
			_openedAreas.Add(id, true);
		}

		FieldAreaData area = Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData[id];

		int count = 0;
		for(int x = area.BoundRectTL.x - 1; x < area.BoundRectRB.x + 2; ++x)
		{
			int startXPos = x * MiniMapPixelSize;
			for(int y = area.BoundRectTL.y - 1; y < area.BoundRectRB.y + 2; ++y)
			{
				Cell cell = _board.MapData.GetCell(x, y);
				if(cell != null)
				{
					CellType ct = cell.CellType;
					int startYPos = MiniMapTextureSizeY - 1 - y * MiniMapPixelSize; // Just account reversed y axis.
			       
                    if(cell.Obstacleid >= 1000)
                    {
                        ct = CellType.CT_Normal;
                    }			       
                    
                    if(ct == CellType.CT_Empty || ct == CellType.CT_Obstacle || ct == CellType.CT_SecretCaveEntrance || ct == CellType.CT_TreasureChest || ct == CellType.CT_Embelishment)
					{
						DrawBorders(cell, startXPos, startYPos);
					}
					else
					{
						Color[,] pixels = _cellsPixelColors[ct];
						if(ct == CellType.CT_Normal)
						{
							TileType tp = cell.TileType;
							if(tp != TileType.TT_None)
							{
								pixels = _tilesPixelColors[tp];
							}
						}
						for(int i=0; i<MiniMapPixelSize; ++i)
						{
							int dcolX = startXPos + i;
							for(int j=0; j<MiniMapPixelSize; ++j)
							{
								_pixels[dcolX + (startYPos - j)*MiniMapTextureSizeX] = pixels[i, j];
							}
						}
					}
					count++;
					if(count == 100)
					{
						count = 0;
						yield return null;
					}
				}
			}
		}
		_mapTexture.SetPixels(_pixels);
		_mapTexture.Apply();
		
        // Add additional map markers like treasure chests and obstacles.
		foreach(TreasureChest item in Singleton<GameManager>.Instance.Player.MatchBoardData.TreasureChestsData)
		{
            if(item.AreaIndex == id)
            {
                int mx = item.Pos.x;
                int my = item.Pos.y;

                string key = "chest" + item.Id.ToString();

                MiniMapItem item2 = null;
                if(item.Type == TreasureChestType.TCT_ItemGold)
                {
                    Transform result = AttachIcon(key, MiniMapGoldChestPrefab, new Vector2(mx, my),0f,0f);
                    if(result != null)
                    {
                        item2 = result.GetComponent<MiniMapItem>();
                    }
                }
                else
                {
                    Transform result = AttachIcon(key, MiniMapSilverChestPrefab, new Vector2(mx, my),0f,0f);
                    if(result != null)
                    {
                        item2 = result.GetComponent<MiniMapItem>();
                    }
                }
                
                if(item2 != null)
			    {
				    if(item.IsOpened)
				    {
					    item2.OpenForce();
				    }
				    else
				    {
					    item2.CloseForce();
				    }
                }
            }
		}
		
		foreach(KeyValuePair<int, ObstacleUnlockingData> item in Singleton<GameManager>.Instance.Player.MatchBoardData.ObstaclesData)
		{
			ObstacleUnlockingData ou = item.Value;
			foreach(int connectedArea in ou.ConnectedAreas)
			{
				if(connectedArea == id)
				{
					int mx = ou.Center.x;
					int my = ou.Center.y;
			
					string key = "obstacle" + ou.Id.ToString();
					// Obstacles with an id under 1000 that are already unlocked get no icon on
					// this path.
					if(ou.Id >= 1000 || !ou.Unlocked)
					{
						Transform result = AttachIcon(key, MiniMapObstaclesPrefabs[ou.Type], new Vector2(mx, my),0f,0f);
						if(result != null)
						{
							MiniMapItem item2 = result.GetComponent<MiniMapItem>();
							if(ou.Flipped)
							{
								Vector3 ls = item2.transform.localScale;
								ls.x *= -1;
								item2.transform.localScale = ls;
							}
							
							if(ou.Unlocked)
							{
								item2.OpenForce();
							}
							else
							{
								item2.CloseForce();
							}
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Draws black strokes two pixels wide on the sides of a non-walkable cell that face a walkable
	/// neighbour. It also draws 2x2 corner dots where only a diagonal neighbour is walkable.
	/// Neighbours are judged by their raw CellType, without the Obstacleid remap.
	/// </summary>
	private void DrawBorders(Cell cell, int startXPos, int startYPos)
	{
		Color borderColor = Color.black;

		BoardPos bp = cell.BoardPos;
		Cell leftNeighbor = _board.MapData.GetCell(bp.x - 1, bp.y);
		Cell rightNeighbor = _board.MapData.GetCell(bp.x + 1, bp.y);
		Cell bottomNeighbor = _board.MapData.GetCell(bp.x, bp.y + 1);
		Cell topNeighbor = _board.MapData.GetCell(bp.x, bp.y - 1);

		bool leftActive = false;
		bool rightActive = false;
		bool bottomActive = false;
		bool topActive = false;

		if(leftNeighbor != null && leftNeighbor.CellType != CellType.CT_Empty && leftNeighbor.CellType != CellType.CT_Obstacle && leftNeighbor.CellType != CellType.CT_SecretCaveEntrance && leftNeighbor.CellType != CellType.CT_TreasureChest && leftNeighbor.CellType != CellType.CT_Embelishment)
		{
			leftActive = true;

			int startX2Pos = startXPos;

			for(int i = 0; i < 2; ++i)
			{
				// i is 0 and then 1, so the running sum visits offsets 0 and 1: columns startXPos
				// and startXPos+1.
				startX2Pos += i;

				for(int j = 0; j < MiniMapPixelSize; ++j)
				{
					_pixels[startX2Pos + (startYPos - j)*MiniMapTextureSizeX] = borderColor;
				}
			}
		}
		if(rightNeighbor != null && rightNeighbor.CellType != CellType.CT_Empty && rightNeighbor.CellType != CellType.CT_Obstacle && rightNeighbor.CellType != CellType.CT_SecretCaveEntrance && rightNeighbor.CellType != CellType.CT_TreasureChest && rightNeighbor.CellType != CellType.CT_Embelishment)
		{
			rightActive = true;

			// The right stroke covers columns startXPos+2 and startXPos+1.
			int startX2Pos = startXPos + MiniMapPixelSize - 1;

			for(int i = 0; i < 2; ++i)
			{
				startX2Pos -= i;

				for(int j = 0; j < MiniMapPixelSize; ++j)
				{
					_pixels[startX2Pos + (startYPos - j)*MiniMapTextureSizeX] = borderColor;
				}
			}
		}
		// Board y+1 is drawn lower in the texture, so the bottom stroke covers rows startYPos-2
		// and startYPos-1.
		if(bottomNeighbor != null && bottomNeighbor.CellType != CellType.CT_Empty && bottomNeighbor.CellType != CellType.CT_Obstacle && bottomNeighbor.CellType != CellType.CT_SecretCaveEntrance && bottomNeighbor.CellType != CellType.CT_TreasureChest && bottomNeighbor.CellType != CellType.CT_Embelishment)
		{
			bottomActive = true;

			int startY2Pos = startYPos - MiniMapPixelSize + 1;

			for(int i = 0; i < 2; ++i)
			{
				startY2Pos += i;

				int startPos = startY2Pos * MiniMapTextureSizeX;
				for(int j = 0; j < MiniMapPixelSize; ++j)
				{
					_pixels[startXPos + j + startPos] = borderColor;
				}
			}
		}
		if(topNeighbor != null && topNeighbor.CellType != CellType.CT_Empty && topNeighbor.CellType != CellType.CT_Obstacle && topNeighbor.CellType != CellType.CT_SecretCaveEntrance && topNeighbor.CellType != CellType.CT_TreasureChest && topNeighbor.CellType != CellType.CT_Embelishment)
		{
			topActive = true;

			// The top stroke covers rows startYPos and startYPos-1.
			int startY2Pos = startYPos;

			for(int i = 0; i < 2; ++i)
			{
				startY2Pos -= i;

				int startPos = startY2Pos * MiniMapTextureSizeX;
				for(int j = 0; j < MiniMapPixelSize; ++j)
				{
					_pixels[startXPos + j + startPos] = borderColor;
				}
			}
		}

		// A corner dot is drawn only when neither adjacent side stroke was drawn, because a side
		// stroke already covers that corner.
		if(!leftActive)
		{
			if(!bottomActive)
			{
				Cell leftBottomNeighbor = _board.MapData.GetCell(bp.x - 1, bp.y + 1);
				if(leftBottomNeighbor != null && leftBottomNeighbor.CellType != CellType.CT_Empty && leftBottomNeighbor.CellType != CellType.CT_Obstacle && leftBottomNeighbor.CellType != CellType.CT_SecretCaveEntrance && leftBottomNeighbor.CellType != CellType.CT_TreasureChest && leftBottomNeighbor.CellType != CellType.CT_Embelishment)
				{
					// The lower-left dot covers columns startXPos..+1 and rows startYPos-2..-1.
					int startX2Pos = startXPos;
					for(int i = 0; i < 2; ++i)
					{
						startX2Pos += i;

						int startY2Pos = startYPos - MiniMapPixelSize + 1;
						for(int j = 0; j < 2; ++j)
						{
							_pixels[startX2Pos + (startY2Pos + j) * MiniMapTextureSizeX] = borderColor;
						}
					}
				}
			}

			if(!topActive)
			{
				Cell leftTopNeighbor = _board.MapData.GetCell(bp.x - 1, bp.y - 1);
				if(leftTopNeighbor != null && leftTopNeighbor.CellType != CellType.CT_Empty && leftTopNeighbor.CellType != CellType.CT_Obstacle && leftTopNeighbor.CellType != CellType.CT_SecretCaveEntrance && leftTopNeighbor.CellType != CellType.CT_TreasureChest && leftTopNeighbor.CellType != CellType.CT_Embelishment)
				{
					int startX2Pos = startXPos;
					for(int i = 0; i < 2; ++i)
					{
						startX2Pos += i;

						// The upper-left dot covers rows startYPos-1 and startYPos.
						int startY2Pos = startYPos - 1;
						for(int j = 0; j < 2; ++j)
						{
							_pixels[startX2Pos + (startY2Pos + j) * MiniMapTextureSizeX] = borderColor;
						}
					}
				}
			}
		}

		if(!rightActive)
		{
			if(!bottomActive)
			{
				Cell rightBottomNeighbor = _board.MapData.GetCell(bp.x + 1, bp.y + 1);
				if(rightBottomNeighbor != null && rightBottomNeighbor.CellType != CellType.CT_Empty && rightBottomNeighbor.CellType != CellType.CT_Obstacle && rightBottomNeighbor.CellType != CellType.CT_SecretCaveEntrance && rightBottomNeighbor.CellType != CellType.CT_TreasureChest && rightBottomNeighbor.CellType != CellType.CT_Embelishment)
				{
					// Right-hand dots cover columns startXPos+1 and startXPos+2.
					int startX2Pos = startXPos + MiniMapPixelSize - 2;
					for(int i = 0; i < 2; ++i)
					{
						startX2Pos += i;

						int startY2Pos = startYPos - MiniMapPixelSize + 1;
						for(int j = 0; j < 2; ++j)
						{
							_pixels[startX2Pos + (startY2Pos + j) * MiniMapTextureSizeX] = borderColor;
						}
					}
				}
			}

			if(!topActive)
			{
				Cell rightTopNeighbor = _board.MapData.GetCell(bp.x + 1, bp.y - 1);
				if(rightTopNeighbor != null && rightTopNeighbor.CellType != CellType.CT_Empty && rightTopNeighbor.CellType != CellType.CT_Obstacle && rightTopNeighbor.CellType != CellType.CT_SecretCaveEntrance && rightTopNeighbor.CellType != CellType.CT_TreasureChest && rightTopNeighbor.CellType != CellType.CT_Embelishment)
				{
					int startX2Pos = startXPos + MiniMapPixelSize - 2;
					for(int i = 0; i < 2; ++i)
					{
						startX2Pos += i;

						int startY2Pos = startYPos - 1;
						for(int j = 0; j < 2; ++j)
						{
							_pixels[startX2Pos + (startY2Pos + j) * MiniMapTextureSizeX] = borderColor;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates an icon under MapNode only when the key is new, and returns null otherwise. Cell
	/// (100,100) lands at (0,0), the map centre: x = bx*3-300 and y = (200-by)*3-300. z is -0.1,
	/// and dx and dy are added after the mapping.
	/// </summary>
	private Transform AttachIcon(string id, GameObject prefab, Vector2 boardPos, float dx, float dy)
	{
		if(!_mIcons.ContainsKey(id))
		{
			Transform tr = GameObject.Instantiate(prefab).transform;
			tr.SetParent(MapNode, false);
			Vector3 pos = new Vector3(boardPos.x*MiniMapPixelSize-MINI_MAP_WIDTH, (BOARD_SIZE - boardPos.y)*MiniMapPixelSize-MINI_MAP_WIDTH, - 0.1f);
			pos.x += dx;
			pos.y += dy;
			tr.localPosition = pos;
			
			_mIcons[id] = tr;
			
			tr.localScale = new Vector3(ITEMS_SCALE, ITEMS_SCALE ,1.0f);
			
			
			
			return tr;
		}
		return null;
	}
	
	/// <summary>
	/// Plays Open on the icon. A check mark takes precedence: a green check is added as a child and
	/// the icon is kept. Otherwise the icon is destroyed only if remove is set; with both flags
	/// false it is just opened.
	/// </summary>
	private void DetachIcon(string id, bool placeCheckMark, bool remove)
	{
		if(_mIcons.ContainsKey(id))
		{
			Transform icon = _mIcons[id];
			MiniMapItem minimapIcon = icon.GetComponent<MiniMapItem>();
			minimapIcon.Open();
			if(placeCheckMark)
			{
				Transform tr = GameObject.Instantiate(MiniMapGreenCheck).transform;
				tr.SetParent(icon);
				tr.localPosition = Vector3.zero;
				tr.localScale = Vector3.one;
			}
			else
			if(remove)
			{
				_mIcons.Remove(id);
				GameObject.Destroy(icon.gameObject, 0);
			}
		}
	}
	
	
	/// <summary>
	/// Unparenting removes each icon from MapNode at once, since Destroy only takes effect at the
	/// end of the frame.
	/// </summary>
	private void ClearIcons()
	{
		foreach(KeyValuePair<string, Transform> icon in _mIcons)
		{
			icon.Value.SetParent(null);
			GameObject.Destroy(icon.Value.gameObject);
		}
		_mIcons.Clear();
	}
	
	/// <summary>
	/// The guard stops repeated enters from overwriting the saved cursor with the jump cursor's own
	/// values.
	/// </summary>
	private void SetJumpCursor()
	{
		if(!_bIsJumpCursor)
        {
            _bIsJumpCursor = true;

            _bCustomCursor = Singleton<GameManager>.Instance.Player.CustomCursor;
            _customCursorName = Singleton<GameManager>.Instance.Player.CustomCursorName;
            Singleton<GameManager>.Instance.Player.CustomCursorName = "custom_cursor_2";
            Singleton<GameManager>.Instance.Player.CustomCursor = true;
            Singleton<GameManager>.Instance.Settings.SetCustomCursor(true);
		}
	}
	
	/// <summary>
	/// Restores the name and flag saved by SetJumpCursor and applies the flag to the settings.
	/// </summary>
	private void ReleaseJumpCursor()
	{
		if(_bIsJumpCursor)
        {
            _bIsJumpCursor = false;

            Singleton<GameManager>.Instance.Player.CustomCursorName = _customCursorName;
            Singleton<GameManager>.Instance.Player.CustomCursor = _bCustomCursor;
            Singleton<GameManager>.Instance.Settings.SetCustomCursor(_bCustomCursor);
        }
	}

	/// <summary>
	/// Moves ScreenRect to the area centre and the map image by the negated offset, with no tween.
	/// Centre (120,80) gives (360-300+1, 360-300-1) = (61,59), and the image goes to (-61,-59).
	/// </summary>
	void SetCurrentAreaForce(int id)
	{
		_currentArea = id;
		
		FieldAreaData area = Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData[id];
		int posx = area.Center.x;
		int posy = area.Center.y;
	
		Vector3 pos = new Vector3(posx*MiniMapPixelSize-MINI_MAP_WIDTH + 1, (BOARD_SIZE - posy)*MiniMapPixelSize - MINI_MAP_WIDTH - 1, 0);
		ScreenRect.transform.localPosition = pos;
		AImage.transform.localPosition = new Vector3(-pos.x, -pos.y, 0);
	}
	
	/// <summary>
	/// Areas that are not Normal are ignored and leave _currentArea unchanged. The view tweens like
	/// SetCurrentAreaForce, but without the ±1 offsets, and _inJump is cleared in the ScreenRect
	/// tween's completion.
	/// </summary>
	private void SetCurrentArea(int id)
	{
		FieldAreaData area = Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData[id];
		if(area.BoardType != BoardType.Normal)
		{
			return;
		}
		
		_currentArea = id;
		
		_inJump = true;
		
		int posx = area.Center.x;
		int posy = area.Center.y;

		Vector3 pos = new Vector3(posx*MiniMapPixelSize-MINI_MAP_WIDTH, (BOARD_SIZE - posy)*MiniMapPixelSize - MINI_MAP_WIDTH, 0);
		
		LeanTween.cancel(ScreenRect);
		
		float moveTime = JUMP_TIME;

		LeanTween.moveLocal(ScreenRect, pos, moveTime).setOnComplete(() =>
         	{
				_inJump = false;
			});
		pos.x = pos.x * -1;
		pos.y = pos.y * -1;
		LeanTween.moveLocal(AImage.gameObject, pos, moveTime);
	}

	private bool IsOpenedArea(int id)
	{
		return _openedAreas.ContainsKey(id);
	}
	
	/// <summary>
	/// Turns off pointer handling and snaps straight to the smallest scale.
	/// </summary>
	public void BoardUIResponderHide()
	{
		_minimapShowing = false;
		Obj.transform.localScale = new Vector3(MIN_SCALE,MIN_SCALE,1.0f);
	}
	
	public void BoardUIResponderShow()
	{
		_minimapShowing = true;
	}

	/// <summary>
	/// Activates the panel and slides it to _visiblePosition over SHOW_HIDE_TIME; pointer handling
	/// is enabled only when the slide completes.
	/// </summary>
	private void ShowMinimap()
	{
		gameObject.SetActive(true);
		LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _visiblePosition, SHOW_HIDE_TIME).setOnUpdate((Vector3 pos) =>
			{
				_rectTransform.anchoredPosition3D = pos;
			}).setOnComplete(() =>
			{
				_minimapShowing = true;
			});
	}

	/// <summary>
	/// Opens the chest icon and keeps it on the map.
	/// </summary>
	void OnChestKeyUsed(EventData e)
	{
		int chestId = (int)e.Data["chestId"];
		string key = "chest" + chestId.ToString();
		DetachIcon(key, false, false);
	}

	/// <summary>
	/// Obstacles with an id of 1000 or more keep their icon, which is opened; other ids have their
	/// icon opened and then destroyed.
	/// </summary>
	void OnObstacleWasUnlocked(EventData e)
	{
		int obstacleId = (int)e.Data["obstacleId"];
		string key = "obstacle" + obstacleId.ToString();
		if(obstacleId >= 1000)
		{
			if(_mIcons.ContainsKey(key))
			{
				Transform icon = _mIcons[key];
				MiniMapItem minimapIcon = icon.GetComponent<MiniMapItem>();
				minimapIcon.Open();
			}
		}
		else
		{
			DetachIcon(key, false, true);
		}
	}

	/// <summary>
	/// Removes the icon under the vein key, if one is present.
	/// </summary>
	void OnResourceVeinDepleted(EventData e)
	{
		int id = (int)e.Data["id"];
		string key = "vein" + id.ToString();
		DetachIcon(key, false, true);
	}

	/// <summary>
	/// Needs a "mark_minimap" key. It uses the same "completed_" key as AddAreaToTexture, so
	/// AttachIcon never makes a second mark.
	/// </summary>
	void OnShowLevelTilesClearedNotify(EventData e)
	{
		if(e.Data.ContainsKey("mark_minimap") && _board.MatchBoardData.ActiveAreaData.BoardType != BoardType.Cave && _board.MatchBoardData.ActiveAreaData.BadgeStatistic.AllCleared)
		{
			AttachCompletedMark("completed_" + _board.MatchBoardData.ActiveAreaData.Index.ToString(), new Vector2(_board.MatchBoardData.ActiveAreaData.Center.x, _board.MatchBoardData.ActiveAreaData.Center.y));
		}
	}



	/// <summary>
	/// Reads pixels (0..2, 0..2) of each sprite's whole texture, not of the sprite's rect, so the
	/// textures must be readable. The enum loops expect contiguous values that match the list
	/// indices. Painting writes [i,j] to row startYPos - j, so a sprite's row 0 lands in the
	/// block's top row.
	/// </summary>
	private void FormColors()
	{
		for(CellType ct = CellType.CT_Empty, last=CellType.CT_Embelishment; ct<=last; ++ct)
		{
			Texture2D tr = CellsSprites[(int)ct].texture;
			
			Color[,] colors = new Color[MiniMapPixelSize,MiniMapPixelSize];
			for(int j=0; j<MiniMapPixelSize; ++j)
			{
				for(int i=0; i<MiniMapPixelSize; ++i)
				{
					colors[i,j] = tr.GetPixel(i, j);
				}
			}
			
			_cellsPixelColors.Add(ct, colors);
		}
		
		for(TileType tt=TileType.TT_Normal_1, last=TileType.TT_Normal_Red; tt<=last; ++tt)
		{
			Texture2D tr = TilesSprites[(int)tt].texture;
			
			Color[,] colors = new Color[MiniMapPixelSize,MiniMapPixelSize];
			for(int j=0; j<MiniMapPixelSize; ++j)
			{
				for(int i=0; i<MiniMapPixelSize; ++i)
				{
					colors[i,j] = tr.GetPixel(i, j);
				}
			}
			
			_tilesPixelColors.Add(tt, colors);
		}
		
		
		_iceColors = new Color[MiniMapPixelSize,MiniMapPixelSize];
		Texture2D tr2 = IceSprite.texture;
		for(int j=0; j<MiniMapPixelSize; ++j)
		{
			for(int i=0; i<MiniMapPixelSize; ++i)
			{
				_iceColors[i,j] = tr2.GetPixel(i, j);
			}
		}
		
		_chainColors = new Color[MiniMapPixelSize,MiniMapPixelSize];
		Texture2D tr3 = ChainSprite.texture;
		for(int j=0; j<MiniMapPixelSize; ++j)
		{
			for(int i=0; i<MiniMapPixelSize; ++i)
			{
				_chainColors[i,j] = tr3.GetPixel(i, j);
			}
		}
	}
}
