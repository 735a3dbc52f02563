/*
 * Drives one draggable gear on a minigame board. A press on a movable gear starts a drag and
 * unpins it. A second press, or a release far enough from the press point, ends the drag and asks
 * the GearsBoard two levels up to snap it to a pin. While not dragging, Update spins the gear by
 * its signed rotation value, which the board sets through RotateGear when a neighbour drives it.
 * InitGear loads state from GearData, and in the editor ToStartMode and ToGoalMode swap the shown
 * position between StartPos and GoalPos.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Gear : MonoBehaviour {
	/// <summary>
	/// Screen-pixel distance between press and release; a release closer than this keeps the drag
	/// going, so a plain click makes the gear follow the pointer until the next press.
	/// </summary>
	private const float CLICK_CLICK_DISTANCE = 10f;
	/// <summary>
	/// Degrees per second at a rotation value of 1; the sign of the rotation value sets the
	/// direction.
	/// </summary>
	private const float ROTATION_SPEED = 180;
	/// <summary>
	/// Scale limits and step for the Make* methods; MakeSmaller from 0.12 gives 0.07, which is
	/// clamped to 0.1.
	/// </summary>
	private const float MIN_SCALE = 0.1f;
	private const float MAX_SCALE = 1f;
	private const float SCALE_STEP = 0.05f;
	
	/// <summary>
	/// Index into both MovableSprites and ImmovableSprites, so it must be valid for each list.
	/// </summary>
	private int _gearType;

	private bool _isGoal;
	private bool _isStart;
	
	public Image AImage;

	public float Scale = 1f;

	public Vector3 StartPos = Vector3.zero;
	public Vector3 GoalPos = Vector3.zero;

	/// <summary>
	/// -1 means unpinned, and the board's TestLevel only considers gears with PinId &gt;= 0;
	/// otherwise it is an index into the board's pin list, or 777 for fixed and editor gears.
	/// </summary>
	public int PinId = -1;

	/// <summary>
	/// Signed spin multiplier: 0 is stopped, 1 for a start gear, and a driven gear gets its
	/// driver's value negated.
	/// </summary>
	private float _rotation;
	
	public List<Sprite> MovableSprites;
	public List<Sprite> ImmovableSprites;

	/// <summary>
	/// Cached from Scale and rect width, so UpdateRadius must run after any scale change.
	/// </summary>
	private float _radius = 1f;

	private bool _dragging;

	/// <summary>
	/// Offset from the pointer's world position to the gear centre at grab time, so the gear does
	/// not jump onto the pointer.
	/// </summary>
	private Vector3 _dXdy = Vector3.zero;
	private Vector2 _downPos = Vector2.zero;

	protected EventTrigger _eventTrigger;
		
	public Collider2D Collider;

	private Camera UICamera;
	
	private void Start()
	{
		InitTriggers();

		var obj = GameObject.Find("UICamera");
		if (obj)
		{
			UICamera = obj.GetComponent<Camera>();
		}
		// Falls back to Camera.main when no object named UICamera exists or it has no Camera.
		if (!UICamera)
			UICamera = Camera.main;
	}

	public void InitTriggers()
	{
		_eventTrigger = gameObject.AddComponent<EventTrigger>();
		if (!_eventTrigger)
		{
			_eventTrigger = transform.GetComponent<EventTrigger>();
		}

		if (_eventTrigger.triggers == null)
		{
			_eventTrigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();
		}  
  		
		AddEventTrigger (OnDownSelector, EventTriggerType.PointerDown);
		AddEventTrigger (OnUpSelector, EventTriggerType.PointerUp);
	}

	private void OnDownSelector(BaseEventData beventData)
	{
		if (!this.enabled || IsFixed())
			return;
		
		// A press while already dragging drops the gear, which ends the click-to-follow mode left
		// open by OnUpSelector.
		if (_dragging)
		{
			_dragging = false;
			
			transform.parent.parent.GetComponent<GearsBoard>().TrySetToPin(this);
		}
		else
		{
			_dragging = true;
			
			MusicManager.playSound("gears_grab");
			
			// Moves the gear last among its siblings so it draws above the other gears.
			transform.SetAsLastSibling();
		
			// Clearing PinId frees the pin for other gears in the board's occupied-pin check.
			Unpin();
		
			_downPos = Input.mousePosition;

			_dXdy = transform.position - UICamera.ScreenToWorldPoint(Input.mousePosition);
		}
	}
	
	public void Unpin()
	{
		// Fixed gears keep their PinId and rotation.
		if (_isStart || _isGoal)
			return;
		
		_rotation = 0f;
		PinId = -1;
	}
	
	private void OnUpSelector(BaseEventData beventData)
	{
		if (_dragging)
		{
			var currpos = Input.mousePosition;
			var distToPos = Vector2.Distance(_downPos, currpos);
			// A release 4 pixels from the press keeps dragging; at 25 pixels the drag ends and the
			// gear is snapped.
			if (distToPos > CLICK_CLICK_DISTANCE)
			{
				_dragging = false;
			
				transform.parent.parent.GetComponent<GearsBoard>().TrySetToPin(this);
			}
		}
	}

	private void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();   
		trigger.AddListener((eventData) => action(eventData));

		EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType
		};
		_eventTrigger.triggers.Add(entry);
	}

	public void Pin(int pinId, Vector3 localPos, float atime)
	{
		this.PinId = pinId;
		
		// Cancels any running tween on this object so two moves do not fight.
		LeanTween.cancel(gameObject);
		
		LeanTween.moveLocal(gameObject, localPos, atime);
	}

	public void MoveToFinalPos()
	{
		Unpin();
		
		// Pins to index 0 and tweens to GoalPos over 0.4 seconds, only when the goal differs from
		// the start.
		if (GoalPos != StartPos)
			Pin(0, GoalPos, 0.4f);
	}

	public void InitGear(GearData gd, bool editor)
	{
		_dragging = false;
		
		PinId = -1;

		_isGoal = gd.IsGoal;
		_isStart = gd.IsStart;
        
		_gearType = gd.GearType;

		StartPos = gd.StartPos;
		GoalPos = gd.FinalPos;

		// 777 counts as pinned for TestLevel without matching any real pin index.
		if (editor || IsFixed())
			PinId = 777;
		
		if (IsFixed())
		{
			// Fixed gears sit at FinalPos with their collider off, so they cannot be grabbed.
			AImage.sprite = ImmovableSprites[_gearType];
			transform.localPosition = gd.FinalPos;
			Collider.enabled = false;
		}
		else
		{
			AImage.sprite = MovableSprites[_gearType];
			if (editor)
			{
				transform.localPosition = gd.FinalPos;
			}
			else
			{
				transform.localPosition = gd.StartPos;
			}
			Collider.enabled = true;
		}
		
		Scale = gd.Scale;
		
		transform.localScale = new Vector3(Scale, Scale, 1f);
		
		UpdateRadius();
		
		_rotation = 0f;
		// Only a start gear begins spinning; the others wait for the board to propagate rotation.
		if (_isStart)
		{
			RotateGear(1f);
		}
	}

	public void UpdateRadius()
	{
		// A rect width of 200 at Scale 0.5 gives a radius of 50.
		_radius = this.Scale * ((transform.GetComponent<RectTransform>().rect.width) / 2f);
	}

	public float GetRadius()
	{
		return _radius;
	}

	public void RotateGear(float rot)
	{
		_rotation = rot;
	}

	public void StopRotation()
	{
		_rotation = 0f;
	}

	public bool IsRotation()
	{
		return (_rotation != 0f);
	}

	public float GetRotation()
	{
		return _rotation;
	}

	private void Update()
	{
		// Dragging takes priority over spinning.
		if (_dragging)
		{
			Vector3 mousePos = UICamera.ScreenToWorldPoint(Input.mousePosition);
			transform.position = mousePos + _dXdy;
		}
		else if (_rotation != 0f)
		{
			var v = transform.localRotation.eulerAngles.z;
			// At rotation -1 and a frame time of 0.02 s, the angle drops by 3.6 degrees.
			var z = _rotation * ROTATION_SPEED * Time.deltaTime + v;
			
			transform.localRotation = Quaternion.Euler(new Vector3(0, 0, z));
		}
	}

	public void MakeSmaller()
	{
		Scale = Scale - SCALE_STEP;

		if (Scale < MIN_SCALE)
			Scale = MIN_SCALE;
		
		this.transform.localScale = new Vector3(Scale, Scale, 1f);
		UpdateRadius();
	}
	
	public void MakeSmallest()
	{
		Scale = MIN_SCALE;
		
		this.transform.localScale = new Vector3(Scale, Scale, 1f);
		UpdateRadius();
	}
	
	public void MakeBiggest()
	{
		Scale = MAX_SCALE;
		
		this.transform.localScale = new Vector3(Scale, Scale, 1f);
		
		// Reactive toggles the object off and on before the radius is recomputed.
		Reactive();
		UpdateRadius();
	}
	
	public void MakeBigger()
	{
		Scale = Scale + SCALE_STEP;
        if (Scale > MAX_SCALE)
        	Scale = MAX_SCALE;
        
        this.transform.localScale = new Vector3(Scale, Scale, 1f);
        UpdateRadius();
	}
	
	public bool IsFixed()
	{
		return _isGoal || _isStart;
	}
	
	public bool IsGoal()
	{
		return _isGoal;
	}
	
	public void SetGoal(bool isGoal)
	{
		this._isGoal = isGoal;
		// A gear changed to or from goal stops spinning.
		this._rotation = 0f;
	}

	public bool IsStart()
	{
		return _isStart;
	}

	public void SetStart(bool isStart)
	{
		this._isStart = isStart;
		
		if (_isStart) 
		{
			// Clearing the start flag leaves the current rotation as it is.
			this._rotation = 1f;
		}
	}

	public void SetGearType(int gearType)
	{
		this._gearType = gearType;
		if (IsFixed())
		{
			AImage.sprite = ImmovableSprites[_gearType];
		}
		else
		{
			AImage.sprite = MovableSprites[_gearType];
		}
		
		Reactive();
	}

	public int GetGearType()
	{
		return _gearType;
	}

	public void ToStartMode()
	{
		// The tint marks start mode; the current position is saved as the goal, and fixed gears
		// share one position for both.
		AImage.color = new Color(0.7f, 1f, 0.8f, 1f);
		this.GoalPos = this.transform.localPosition;
		if (IsFixed())
		{
			this.StartPos = this.GoalPos;	
		}
		this.transform.localPosition = this.StartPos;
		
		Reactive();
	}
	
	public void ToGoalMode()
	{
		AImage.color =  Color.white;
		// The current position is saved as the start before the gear moves to its goal.
		this.StartPos = this.transform.localPosition;
		
		this.transform.localPosition = this.GoalPos;
		
		Reactive();
	}
	
	private void Reactive()
	{
		// Deactivating and reactivating runs the object's disable and enable callbacks.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}

	private void OnDrawGizmos()
    {
        // Scene-view markers: red for goal gears, green for start gears.
        if (_isGoal)
        {
			Gizmos.color = new Color(1, 0.5f, 0.5f, 0.5f);
        	Gizmos.DrawSphere(transform.position, 0.1f);
        }
        else if (_isStart)
        {
        	Gizmos.color = new Color(0.5f, 1f, 0.5f, 0.5f);
        	Gizmos.DrawSphere(transform.position, 0.1f);
        }
    }
}
