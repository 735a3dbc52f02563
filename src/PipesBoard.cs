/*
 * Builds, shuffles and judges one pipe puzzle level. ReloadFromData(level) rebuilds a Size.x by
 * Size.y grid of slots 76 units apart, marks pool slots, randomizes rotations and moves pipes
 * flagged RemoveOnLoad into random pool slots before a first win check. _slots keeps slots in
 * creation order, _slotsMap indexes them by [x][y], and _poolSlots lists the cells that accept
 * dropped pipes. CheckWinCondition runs after each rotation and drop; a win plays final
 * animations, sets the shared completed flag and reports after two seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class PipesBoard : MinigameBase
{
	static float SLOT_DRAGABLE_OPACITY = 0.3f;
	/// <summary>
	/// One cell measures 76 anchored units, and the same value sets the grid layout and the drop
	/// offset.
	/// </summary>
	static float PIPE_ITEM_SIZE = 2.0f * 38;

	public GameObject SlotsContainer;
	public GameObject SlotsBackContainer;
	public PipesLevelData[] PipesLevels;
	public PipesLevelData LevelData;	

	[Header("Setup")]
	public GameObject SlotPrefab;

	private List<PipeSlot> _slots;
	private List<List<PipeSlot>> _slotsMap;

	private List<PipeSlot> _poolSlots;
	
	private bool _initialized;

	private int _level;

	void Awake()
	{		
		Initialize();
	}

	Camera UICamera;
	void Start()
	{
		// The camera is looked up by name with Camera.main as fallback, and PipeSlot.OnDrag uses
		// it to map the mouse into world space.
		GameObject cameraObj = GameObject.Find("UICamera");
		if(cameraObj)
		{
			UICamera = cameraObj.GetComponent<Camera>();
		}
		else
		{
			UICamera = Camera.main;
		}
	}

	public Camera GetCamera()
	{
		return UICamera;
	}

	private void Initialize()
	{		
		// The guard makes repeated calls harmless so the lists are created only once.
		if (_initialized == true) return;		
		_slots = new List<PipeSlot>();		
		_poolSlots = new List<PipeSlot>();
		_initialized = true;
	}

	private void RemoveChilderInGameObject(GameObject obj)
	{
		List<GameObject> childrens = new List<GameObject>();
		foreach (Transform child in obj.transform)
		{
			childrens.Add(child.gameObject);
		}
		// Children are collected first so the transform is not altered while it is being
		// enumerated.
		childrens.ForEach((child) => Destroy(child));
	}

	// Reload Board data
	//#####################################################
	public override void ReloadFromData(int level)
	{
		_level = level;
		LevelData = PipesLevels[level];

		// This fallback handles a null entry in PipesLevels.
		if (LevelData == null)
		{
			_level = 0;
			LevelData = PipesLevels[0];			
		}

		ReloadFromData();
		RandomizeSlots();
		MovePooledPipesFromSlotsToPool();

		// Clearing the flag before checking lets an already solved layout win at once.
		MinigameBase._completed = false;
		CheckWinCondition();
	}

	public void ReloadFromData()
	{
		RemoveChilderInGameObject(SlotsContainer);
		RemoveChilderInGameObject(SlotsBackContainer);
		_slots.Clear();
		_poolSlots.Clear();

		if (LevelData != null)
		{
			_slotsMap = new List<List<PipeSlot>>();
			for (int i = 0; i < LevelData.Size.x; i++)
			{
				_slotsMap.Add(new List<PipeSlot>());
				for (int j = 0; j < LevelData.Size.y; j++)
				{
					GameObject slot = Instantiate(SlotPrefab, Vector3.zero, Quaternion.identity);
					PipeSlot pipeSlot = slot.GetComponent<PipeSlot>();
					slot.transform.SetParent(SlotsContainer.transform, false);
					slot.name = string.Format("Slot [{0},{1}]", i, j);
					pipeSlot.BoardPos = new Vector2(i, j);

					// Columns run right and rows run down, so slot [2,1] sits at (152, -76).
					slot.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(i * PIPE_ITEM_SIZE, - j * PIPE_ITEM_SIZE, 0);

					// The background image is moved under SlotsBackContainer with its world
					// position kept, so it stays in place apart from its slot.
					pipeSlot.SlotImage.transform.SetParent(SlotsBackContainer.transform, true);

					_slots.Add(pipeSlot);
					_slotsMap[i].Add(pipeSlot);
					// Every saved entry is scanned for each cell; if two entries share a position,
					// the later one is applied last.
					foreach (SlotData slotData in LevelData.Slots)
					{
						if (slotData.BoardPos == pipeSlot.BoardPos)
						{
							pipeSlot.RemoveOnLoad = slotData.RemoveOnLoad;
							pipeSlot.SlotType = slotData.SlotType;
							if(pipeSlot.Pipe != null)
							{
								pipeSlot.Pipe.transform.eulerAngles = new Vector3(0, 0, slotData.Rotation);
								if (Application.isPlaying)
								{
									if (pipeSlot.SlotType == PipeSlotType.Start
									|| pipeSlot.SlotType == PipeSlotType.End)
									{
										// Start and End get their matrices synced here, while
										// other types are synced when RandomizeSlots calls
										// Randomize.
										pipeSlot.UpdateMatrix();
									}
								}

								pipeSlot.SlotImage.CrossFadeAlpha(0, 0, true);
							}
						}
					}
				}
			}
		}

		// InitPoolSlots	
		InitPoolSlots();
	}

	//#####################################################
	private void InitPoolSlots()
	{
		foreach (PipeSlot slot in _slots)
		{
			// Because && binds tighter than ||, this means a Locked cell on the left or right edge
			// but not a corner, or any Empty cell. In a 5x5 grid, Locked (0,2) qualifies and (0,0)
			// does not.
			if (slot.SlotType == PipeSlotType.Locked
			&& ((slot.BoardPos.x == 0 || slot.BoardPos.x == LevelData.Size.x - 1)
			&& (slot.BoardPos.y > 0 && slot.BoardPos.y < LevelData.Size.y - 1))
			|| slot.SlotType == PipeSlotType.Empty)
			{
				_poolSlots.Add(slot);
				slot.SlotImage.enabled = true;
				slot.Dragable = true;
				slot.Interactable = true;				
				slot.SlotImage.CrossFadeAlpha(SLOT_DRAGABLE_OPACITY, 0, true);
			}
		}		
	}

	private void MovePooledPipesFromSlotsToPool()
	{
		// The working copy lets each pool slot receive at most one pipe.
		List<PipeSlot> poolSlots = new List<PipeSlot>(_poolSlots);
		foreach (PipeSlot slot in _slots)
		{
			if (slot.RemoveOnLoad)
			{
				PipeSlot poolSlot = poolSlots[Random.Range(0, poolSlots.Count)];
				slot.Dragable = true;
				slot.SlotImage.CrossFadeAlpha(SLOT_DRAGABLE_OPACITY, 0, true);
				poolSlot.SwapSlotPipe(slot, false);
				poolSlots.Remove(poolSlot);
				// The emptied source becomes a pool slot so a pipe can later be dropped back
				// there.
				_poolSlots.Add(slot);
			}
		}
	}

	public void SaveToData()
	{
		if (LevelData != null
		&& _slots != null
		&& _slots.Count > 0)
		{
			LevelData.Slots.Clear();
			foreach (PipeSlot slot in _slots)
			{
				SlotData data = new SlotData();
				data.BoardPos = slot.BoardPos;
				data.SlotType = slot.SlotType;
				data.RemoveOnLoad = slot.RemoveOnLoad;
				if(slot.Pipe != null)
				{
					// Slots without a pipe keep the default Rotation.
					data.Rotation = slot.Pipe.transform.eulerAngles.z;
				}                
				LevelData.Slots.Add(data);
			}
		}
	}

	private void RandomizeSlots()
	{
		foreach (PipeSlot slot in _slots)
		{
			slot.Randomize();
		}
	}

	private PipeSlot GetSlotByPosition(Vector2 boardPos)
	{
		if(boardPos.x >= 0 && boardPos.x < LevelData.Size.x
		&& boardPos.y >= 0 && boardPos.y < LevelData.Size.y)
		{
			return _slotsMap[(int)boardPos.x][(int)boardPos.y];
		}
		return null;
	}

	private bool CheckConnected(PipeSlot slotA, Vector2 direction)
	{
		// Empty and Locked cells have no openings, so they never block a win.
		if (slotA.SlotType == PipeSlotType.Empty
		|| slotA.SlotType == PipeSlotType.Locked)
			return true;

		PipeSlot slotB = GetSlotByPosition(slotA.BoardPos + direction);
		// In the 3x3 pipe matrix, A's edge toward B is one plus direction and B's facing edge is
		// one minus direction. For right (1,0), A checks (2,1) and B checks (0,1).
		Vector2 relSlotAPos = Vector2.one + direction;
		Vector2 relSlotBPos = Vector2.one - direction;

		bool aValue = slotA.CheckMatrix(relSlotAPos);
		if (aValue)
		{
			// IF SLOT A HAS VALUE AND SLOT B IS NULL => NO CONNECTED!
			if (slotB == null)
				return false;

			bool bValue = slotB.CheckMatrix(relSlotBPos);
			// aValue is true here, so this holds only if B has an opening facing A.
			return aValue == bValue;
		}

		// A closed edge needs nothing from its neighbour.
		return true;
	}

	public void CheckWinCondition()
	{
		bool win = true;
		foreach (PipeSlot slot in _slots)
		{
			bool connected = false;
			if (CheckConnected(slot, Vector2.down)
				&& CheckConnected(slot, Vector2.up)
				&& CheckConnected(slot, Vector2.left)
				&& CheckConnected(slot, Vector2.right))
			{
				connected = true;
			}
			if (connected == false)
			{
				win = false;
			}
		}
		if (win == true)
		{
			MusicManager.playSound("pipes_water");
			foreach (PipeSlot slot in _slots)
			{
				if(slot.Pipe != null)
				{
					slot.Pipe.GetComponent<Pipe>().PlayFinalAnimation();
				}
			}
			MinigameBase._completed = true;
			transform.parent.SendMessage("DisableUI");
			Invoke("OnWinMinigame", 2.0f);
		}
	}

	// Position
	//#####################################################
	public void OnSlotEndDrag(PipeSlot dragSlot)
	{
		// Candidate positions are shifted half a cell right and down, by 0.38 and -0.38, before
		// the distance is measured.
		Vector3 offsetPos = new Vector3(PIPE_ITEM_SIZE / 2 / 100, -PIPE_ITEM_SIZE / 2 / 100, 0);
		float minDistance = 99999f;
		PipeSlot minSlot = dragSlot;
		foreach (PipeSlot slot in _poolSlots)
		{			
			// Only empty pool slots or the dragged slot itself are candidates, and minSlot starts
			// at dragSlot, so a drop with no better target returns the pipe home.
			if (slot.Pipe == null || slot == dragSlot)
			{
				float distance = Vector3.Distance(dragSlot.Pipe.transform.position, slot.transform.position + offsetPos);
						
				if (distance < minDistance)
				{
					minDistance = distance;
					minSlot = slot;
				}
			}
		}

		minSlot.SwapSlotPipe(dragSlot, true);

		CheckWinCondition();
	}

	// Minigame info
	//#####################################################
	public override void RestartMinigame()
	{
		// A restart reloads the same level, which reshuffles rotations and pooled pipes.
		ReloadFromData(_level);
	}

	public override void SkipMinigame()
	{
		_skipped = true;
		MinigameBase._completed = true;
		// A skip reports the win at once with no final animation or delay.
		OnWinMinigame();
	}

	public override void OnClose()
	{
		MusicManager.StopAllSounds();
	}
}
