/*
 * Runs the gear minigame. It loads a GearsLevelData into pooled gear and pin objects under
 * GearsContainer, snaps dropped gears to free pins, and checks whether rotation from the start
 * gears reaches every goal gear. After a drag, Gear calls TrySetToPin; a successful snap schedules
 * CheckWinCondition once the tween ends. CheckWinCondition runs TestLevel and, on success, plays
 * the final sound and invokes OnWinMinigame. Editor methods add and remove gears and pins, switch
 * all gears between start and goal layouts, and write the board back to LevelData only when
 * TestLevel passes.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class GearsBoard : MinigameBase {
	/// <summary>
	/// Largest local distance from a dropped gear to a pin for it to snap.
	/// </summary>
	private const float DISTANCE_TO_PIN = 16f;
	/// <summary>
	/// Local units per second for the snap tween; a pin 40 units away takes 0.4 seconds.
	/// </summary>
	private const float SPEED_TO_PIN = 100f;
	/// <summary>
	/// Allowed range of centre distance minus radius sum for two gears to mesh: radii 50 and 30 at
	/// distance 72 give -8 and mesh, while distance 80 gives 0 and does not.
	/// </summary>
	private const float MIN_DISTANCE_DIFF = -12f;
	private const float MAX_DISTANCE_DIFF = -2f;
	
	public GearsLevelData[] GearsLevels;
	public GearsLevelData LevelData;
	
	public GameObject GearsContainer;
	public GameObject PinPrefab;
	public GameObject GearPrefab;

	private List<Gear> _gears = new List<Gear>();
	/// <summary>
	/// Inactive gears kept for reuse by AddGear.
	/// </summary>
	private List<Gear> _gearsPool = new List<Gear>();
	
	private List<Transform> _pinsPool = new List<Transform>();

	/// <summary>
	/// Snap targets; a gear's PinId is its index here, so the order must stay stable while gears
	/// are pinned.
	/// </summary>
	private List<Transform> _pins = new List<Transform>();
	/// <summary>
	/// Pins from CreateFreePin; they are pooled on reload but never used for snapping.
	/// </summary>
	private List<Transform> _pins2 = new List<Transform>();

	bool _isGoalMode = true;

	bool _initialized = false;

	public CanvasGroup Group;
	
	void Start()
	{
		Initialize();

		StartCoroutine("PlayBackSoundsLoop");
	}
	
	public Gear AddGear(bool isEditor = false)
	{
		var gear = (Gear)null; 

		if (_gearsPool.Count > 0)
		{
			var i = _gearsPool.Count-1;
			gear = _gearsPool[i];
			_gearsPool.RemoveAt(i);
			gear.gameObject.SetActive(true);
			// A pooled gear keeps its last spin angle, so the angle is reset.
			gear.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0f));
		}
		else
		{
			var gearObject = GameObject.Instantiate(GearPrefab, Vector3.zero, Quaternion.identity);
			gearObject.transform.SetParent (GearsContainer.transform, true);
			gearObject.name = "gear";
			gearObject.transform.localPosition = Vector3.zero;
			
			
			
			gear = gearObject.GetComponent<Gear>();
		}
		
		_gears.Add(gear);
		
		if (isEditor)
		{
			// Editor gears take the layout of the board's current mode.
			if (_isGoalMode)
			{
				gear.ToGoalMode();
			}
			else
			{
				gear.ToStartMode();
			}
			gear.UpdateRadius();
		}
		
		return gear;
	}
	
	public bool HasGears()
	{
		return _gears.Count > 0;
	}
	
	public void RemoveLastGear()
	{
		if (_gears.Count > 0)
		{
			var obj = _gears[_gears.Count-1].gameObject;
			_gears.RemoveAt(_gears.Count-1);
			// Destroyed at once instead of going back to the pool.
			DestroyImmediate(obj);
		}
	}
	
	public void ClearAll()
	{
		_gears.Clear();
		_gearsPool.Clear();
		_pinsPool.Clear();
		_pins.Clear();
		_pins2.Clear();
		// Clears the lists first so no entry points at the destroyed children.
		RemoveChilderInGameObject(GearsContainer);
	}
	
	private void Initialize()
	{
		_initialized = true;
	}

	public void SaveToData()
	{
		if (LevelData == null)
		{
			Debug.LogError("NO LEVEL DATA SELECTED !");
			return;
		}
		
		// Saving is refused unless the current layout solves the level.
		if (TestLevel())
		{
			LevelData.Gears.Clear();
			
			for (int i = 0; i < _gears.Count; i++)
			{
				var gear = _gears[i];
				var gd = new GearData();
				
				gd.StartPos = gear.StartPos;
				gd.FinalPos = gear.GoalPos;
				gd.GearType = gear.GetGearType();
				
				gd.IsGoal = gear.IsGoal();
				gd.IsStart = gear.IsStart();
				
				gd.Scale = gear.transform.localScale.x; 
				
				LevelData.Gears.Add(gd);
			}
			
			LevelData.ExtraPins.Clear();
			for (int i = 0; i < GearsContainer.transform.childCount; i++)
			{
				var go = GearsContainer.transform.GetChild(i).gameObject;
				// Extra pins are found by name, and only active ones are saved.
				if (go.name == "extra" && go.activeSelf)
				{
					LevelData.ExtraPins.Add(go.transform.localPosition);
				}
			}
		}
		else
			Debug.LogError("LEVEL CANT BE COMPLETED!!!");
	}
	
	public override void ReloadFromData(int level)
	{
		if (!_initialized)
		{
			Initialize();
		}
		
		LevelData = GearsLevels[level];
		if (LevelData == null)
			LevelData = GearsLevels[0];
		
		ReloadFromData();
		
		// Resetting completion before the check lets a level that is already solved on load still
		// finish.
		MinigameBase._completed = false;
        Group.blocksRaycasts = true;
        
		CheckWinCondition();
	}
	
	public void ReloadFromData(bool editor = false)
	{
		for (int i = 0; i < _pins2.Count; i++)
        {
        	var grabber = _pins2[i];
        	_pins2[i] = null;
        	PinToPool(grabber);
        }
        _pins2.Clear();
		
        for (int i = 0; i < _pins.Count; i++)
        {
        	var grabber = _pins[i];
        	_pins[i] = null;
        	PinToPool(grabber);
        }
        _pins.Clear();
        
		// Pins made for fixed gears are in neither list, so they are found by the name "pin".
		for (int i = 0; i < GearsContainer.transform.childCount; i++)
		{
			var child = GearsContainer.transform.GetChild(i);
			if (child.name == "pin" && child.gameObject.activeSelf)
				PinToPool(child);
		}
		
		for (int i = 0; i < _gears.Count; i++)
		{
			_gearsPool.Add(_gears[i]);
			_gears[i].gameObject.SetActive(false);
		}
		_gears.Clear();
		
		if (LevelData != null)
		{
			for (int i = 0; i < LevelData.ExtraPins.Count; i++)
			{
				var pin = CreatePin();
				pin.name = "extra";
				pin.transform.localPosition = LevelData.ExtraPins[i];
				_pins.Add(pin.transform);
			}
			
			// Resets to goal mode, since AddGear is called here without the editor flag.
			_isGoalMode = true;
			for (int i = 0; i < LevelData.Gears.Count; i++)
			{
				var gear = AddGear();
				gear.InitGear(LevelData.Gears[i], editor);
				
				// In play, each fixed gear gets a pin drawn under it; it is not added to _pins, so
				// nothing can snap to it.
				if (!editor)
				{
					if (gear.IsFixed())
					{
						var pinObject = CreatePin();
						pinObject.transform.localPosition = gear.transform.localPosition;
						pinObject.name = "pin";
					}
				}
			}
		}
		else
			Debug.LogError("SELECT LEVEL!");
	}
	
	private void PinToPool(Transform pin)
	{
		if (pin == null)
			return;
		
		_pinsPool.Add(pin);
		pin.gameObject.SetActive(false);
	}
	
	private void RemoveChilderInGameObject(GameObject obj)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in obj.transform)
            children.Add(child.gameObject);
        children.ForEach(child => GameObject.Destroy(child));
    }
	
	public GameObject CreateFreePin()
	{
		var pin = this.CreatePin();

		_pins2.Add(pin.transform);
		
		return pin;
	}
	
	public GameObject CreatePin()
	{
		GameObject pinObject = null;
		if (_pinsPool.Count > 0)
		{
			var i = _pinsPool.Count-1;
			pinObject = _pinsPool[i].gameObject;
			_pinsPool.RemoveAt(i);
			pinObject.SetActive(true);
		}
		else
		{
			pinObject = GameObject.Instantiate(PinPrefab, Vector3.zero, Quaternion.identity);
			pinObject.transform.SetParent (GearsContainer.transform, false);
		
			pinObject.transform.localPosition = Vector3.zero;
			pinObject.transform.localScale = Vector3.one;	
		}
		
		// First sibling, so pins draw beneath the gears.
		pinObject.transform.SetAsFirstSibling();
		
		pinObject.name = "extra";
		
		return pinObject;
	}
	
	public void CreateExtraPinAtPos(Vector3 pos)
	{
		var pin = this.CreatePin();
		
		pin.name = "extra";
		pin.transform.localPosition = pos;
		
		_pins.Add(pin.transform);
	}

	public bool IsGoalMode()
	{
		return _isGoalMode;
	}
	
	public void ToStartMode()
	{
		_isGoalMode = false;
		for (int i = 0; i < _gears.Count; i++)
		{
			_gears[i].ToStartMode();
		}
	}
	
	public void ToGoalMode()
	{
		_isGoalMode = true;
		for (int i = 0; i < _gears.Count; i++)
		{
			_gears[i].ToGoalMode();
		}
	}
	
	public bool TestLevel()
	{
		// Drops entries whose objects were destroyed.
		for (int i = _gears.Count-1; i >= 0; i--)
		{
			if (_gears[i] == null) _gears.RemoveAt(i);
		}
		for (int i = _pins.Count-1; i >= 0; i--)
		{
			if (_pins[i] == null) _pins.RemoveAt(i);
		}
		for (int i = _pins2.Count-1; i >= 0; i--)
		{
			if (_pins2[i] == null) _pins2.RemoveAt(i);
		}
		
		var workingGears = new List<Gear>();
		var freeGears = new List<Gear>();
		
		// Only pinned gears take part; non-start gears are stopped first so a stale spin cannot
		// count.
		for (int i = 0; i < _gears.Count; i++)
		{
			if (_gears[i].PinId >= 0)
			{
				if (!_gears[i].IsStart())
				{
					_gears[i].StopRotation();
					freeGears.Add(_gears[i]);
				}
				else
				{
					workingGears.Add(_gears[i]);
				}
			}
		}
		
		var prevLen = workingGears.Count;
		var updated = false;
		// Each pass tries only the gears in the window bottom..top of workingGears as drivers, and
		// stops once a pass adds nothing. With one start gear, the first pass tests index 0 alone;
		// if that adds two gears, the next window is indices 1 to 2.
		do
		{
			updated = false;
			
			if (freeGears.Count == 0)
				break;

			var top = workingGears.Count-1;
			var bottom = workingGears.Count - prevLen;
			
			for (int i = freeGears.Count-1; i >= 0; i--)
			{
				for (var j = top; j >= bottom; j--)
				{
					
					if (CanRotate(workingGears[j], freeGears[i]))
					{
						workingGears.Add(freeGears[i]);
						freeGears.RemoveAt(i);
						updated = true;

						break;
					}
				}
			}
			
			prevLen = workingGears.Count - prevLen;
		}
		while (updated);
		
		// Every goal gear must be spinning; goal gears carry PinId 777 from InitGear, so they are
		// included.
		for (int i = 0; i < _gears.Count; i++)
		{
			if (_gears[i].IsGoal())
				if (!_gears[i].IsRotation())
					return false;
		}
		
		return true;
	}
	
	private bool CanRotate(Gear aGear, Gear iGear)
	{
		var iRadius = iGear.GetRadius();
		var iPos = iGear.transform.localPosition;

		var aRadius = aGear.GetRadius();
		var aPos = aGear.transform.localPosition;

		var distance = Vector2.Distance(iPos, aPos);
		
		var radiusSum = iRadius + aRadius;
		
		float diff = distance - radiusSum;
		
		if (diff <= MAX_DISTANCE_DIFF && diff >= MIN_DISTANCE_DIFF)
		{
			// A driven gear spins opposite to its driver, so the check also starts the gears
			// turning on screen.
			iGear.RotateGear(-1 * aGear.GetRotation());
			return true;
		}
		else
		{
			return false;
		}
	}
	
	private void CheckWinCondition()
	{
		if (TestLevel())
		{
			PlayFinalAnimation();
		}
	}

	private void PlayFinalAnimation()
	{
		_completed = true;

		transform.parent.SendMessage("DisableUI");		
        Group.blocksRaycasts = false;			

		MusicManager.playSound("gears_final");
		// OnWinMinigame fires once the final sound has finished.
		Invoke("OnWinMinigame", MusicManager.GetSoundLength("gears_final"));
	}
	
	public void TrySetToPin(Gear gear)
    {
        // The first pin in list order within reach is chosen.
        for (int i = 0; i < _pins.Count; i++)
        {
            float distToPin = Vector2.Distance(gear.transform.localPosition, _pins[i].localPosition);
            if (distToPin <= DISTANCE_TO_PIN)
            {
            	for (int j = 0; j < _gears.Count; j++)
            	{
            		// If that pin is already taken, the gear stays where it was dropped, with no
            		// clamping.
            		if (_gears[j].PinId == i)
            		{
            			MusicManager.playSound("gears_grab");
            			return;
            		}
            	}
            	MusicManager.playSound("gears_pin");
            
                float speedTime = distToPin / SPEED_TO_PIN; 
                gear.Pin(i, _pins[i].transform.localPosition, speedTime);
                
                // The check waits for the tween plus a 0.05 second margin.
                Invoke("CheckWinCondition", speedTime + 0.05f);
                return;
            }
        }

        // With no pin in reach, the position is clamped to ±400 by ±300; a drop at (450, -320) is
        // tweened to (400, -300).
        var locPos = gear.transform.localPosition;
        bool toMove = false;
        if (locPos.x < - 400f)
        {
        	locPos.x = - 400f;
        	toMove = true;
        }
        else if (locPos.x > 400)
        {
        	locPos.x = 400;
        	toMove = true;
    	}
    	
    	if (locPos.y < -300)
        {
        	locPos.y = -300;
        	toMove = true;
        }
        else if (locPos.y > 300)
        {
        	locPos.y = 300;
        	toMove = true;
    	}
    	
    	if (toMove)
        	LeanTween.moveLocal(gear.gameObject, locPos, 0.15f);
        
        MusicManager.playSound("gears_grab");
    }

	public override void RestartMinigame()
	{
		ReloadFromData();
		
		MinigameBase._completed = false;
        Group.blocksRaycasts = true;
        
		CheckWinCondition();
	}
	 public override void SkipMinigame()
	 {
		_skipped = true;

		MinigameBase._completed = true;
		
		for (int i = 0; i < _gears.Count; i++)
		{
			// Each gear tweens to its goal over 0.4 seconds, and the check runs at 0.5 seconds,
			// after the moves end.
			_gears[i].MoveToFinalPos();
		}
		
		Invoke("CheckWinCondition", 0.5f);
	 }
	 
	 public IEnumerator PlayBackSoundsLoop()
	    {
	    	// Replays the background sound once per its length until OnClose stops the coroutine.
	    	var time = MusicManager.GetSoundLength("gears_back");
	    	while (true)
	    	{
	    		MusicManager.playSound("gears_back");
	    		
		        yield return new WaitForSeconds(time);
		    }
	    }
	 
	 
	 public override void OnClose()
    {
    	MusicManager.StopAllSounds();
    	// Stopping by name works because Start launched the coroutine by the same string.
    	StopCoroutine("PlayBackSoundsLoop");
    }
}
