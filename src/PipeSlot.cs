/*
 * One cell of the pipe puzzle grid. Setting SlotType destroys the held pipe object, spawns the
 * matching prefab and decides whether the cell is interactable. A click turns the pipe by -90
 * degrees over 0.2 seconds, then advances the pipe's connection matrix and asks the parent
 * PipesBoard to check for a win. Drags are gated by _dragging and _isRotating, and a finished drag
 * hands the slot to the board, which calls SwapSlotPipe to move the pipe object between slots.
 * CheckMatrix exposes the cached pipe matrix to the board's connection test.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[SelectionBase]
public class PipeSlot : MonoBehaviour
{
	private bool _removeOnLoad;
	public bool RemoveOnLoad
	{
		get
		{
			return _removeOnLoad;
		}

		set
		{
			_removeOnLoad = value;
			UpdateRemoveOnLoad();
		}
	}
	private PipeSlotType _slotType;
	public PipeSlotType SlotType
	{
		get
		{
			return _slotType;
		}

		set
		{
			_slotType = value;
			// Every assignment through this setter rebuilds the pipe, so code that must keep an
			// existing pipe object writes _slotType directly instead.
			UpdateSlot();
		}
	}

	[Header("Setup")]
	public Image SlotImage;

	[Header("Info")]
	public bool Interactable;
	public bool Dragable;

	[Header("Prefabs")]
	public GameObject StartPrefab;
	public GameObject EndPrefab;
	public GameObject LinePrefab;
	public GameObject CornerPrefab;
	public GameObject CrossPrefab;
	public GameObject TriplePrefab;

	[Header("Pos")]
	public Vector2 BoardPos;

	[HideInInspector]
	public GameObject Pipe;

	private bool _isRotating;

	private Pipe _pipeScript;

	void Awake()
	{
		// Writing the field rather than the property spawns no prefab here.
		_slotType = PipeSlotType.Empty;
		Dragable = false;
	}

	private void Start()
	{
	}

	private IEnumerator MoveToPosition(GameObject obj)
	{
		float elapsedTime = 0;
		RectTransform objTransform = obj.GetComponent<RectTransform>();
		Vector3 startingPos = objTransform.anchoredPosition3D;
		Vector2 pos = startingPos;
		// The duration grows with distance at 1000 anchored units per second, so a pipe 76 units
		// away takes 0.076 s. At zero offset the time is 0 and the loop never runs.
		float time = pos.magnitude / 1000;		
		while (elapsedTime < time)
		{
			elapsedTime += Time.deltaTime;
			// Clamping lets the final frame land exactly on zero instead of overshooting the lerp.
			if(elapsedTime > time)
			{
				elapsedTime = time;
			}
			objTransform.anchoredPosition3D = Vector3.Lerp(startingPos, Vector3.zero, (elapsedTime / time));
			yield return null;
		}
	}

	public void SwapSlotPipe(PipeSlot slot, bool animated)
	{		
		if(slot != this)
		{
			// Assigning the field keeps UpdateSlot from destroying the pipe being received.
			_slotType = slot.SlotType;
			this.Pipe = slot.Pipe;
			_pipeScript = this.Pipe.GetComponent<Pipe>();
			// Keeping world position makes the pipe start where it was dropped, and the anchored
			// position is then brought to zero below.
			slot.Pipe.transform.SetParent(this.transform, true);
			slot.Pipe = null;
			slot.ClearPipeScript();
			// The source slot's Pipe is already null here, so its UpdateSlot spawns nothing for
			// Empty and leaves the moved pipe alone.
			slot.SlotType = PipeSlotType.Empty;
		}

		// When slot is this, nothing is transferred and the pipe is only sent back to the slot's
		// centre.
		if(animated)
		{
			StartCoroutine(MoveToPosition(this.Pipe));
		}
		else
		{
			this.Pipe.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		}
	}

	private void UpdateRemoveOnLoad()
	{
		
	}

	private void UpdateSlot()
	{
		ClearPipeScript();
		Destroy(this.Pipe);
		GameObject prefab = null;
		switch (_slotType)
		{
			case PipeSlotType.Start:
				{
					prefab = StartPrefab;
					Interactable = true;
					break;
				}
			case PipeSlotType.End:
				{
					prefab = EndPrefab;
					Interactable = true;
					break;
				}
			case PipeSlotType.Line:
				{
					prefab = LinePrefab;
					Interactable = true;
					break;
				}
			case PipeSlotType.Corner:
				{
					prefab = CornerPrefab;
					Interactable = true;
					break;
				}
			case PipeSlotType.Cross:
				{
					prefab = CrossPrefab;
					Interactable = true;
					break;
				}
			case PipeSlotType.Triple:
				{
					prefab = TriplePrefab;
					Interactable = true;
					break;
				}
			case PipeSlotType.Locked:
				{
					Interactable = false;					
					break;
				}
			case PipeSlotType.Empty:
				{
					Interactable = true;
					break;
				}
		}

		// The slot background is shown only for interactable cells, so Locked cells hide it.
		SlotImage.enabled = Interactable;
		if(prefab != null)
		{
			this.Pipe = Instantiate(prefab, prefab.transform.position, Quaternion.identity);
			// Passing false keeps the prefab's local placement relative to this slot.
			this.Pipe.transform.SetParent(this.transform, false);
			_pipeScript = this.Pipe.GetComponent<Pipe>();
		}
	}

	private IEnumerator RotateAnimated(float angle)
	{
		_isRotating = true;
		Quaternion startRotation = Pipe.transform.rotation;
		Quaternion targetRotation = Quaternion.Euler(new Vector3(0, 0, angle));
		float elapsedTime = 0;		
		float time = 0.2f;
		while (elapsedTime < time)
		{
			elapsedTime += Time.deltaTime;
			Pipe.transform.rotation = Quaternion.Slerp(startRotation, targetRotation, (elapsedTime / time));
			yield return new WaitForEndOfFrame();
		}
		// Snapping to the exact target removes any drift left by the per-frame slerp.
		Pipe.transform.rotation = targetRotation;
		_isRotating = false;
		
		// The matrix advances once per 90-degree click, after the visual turn, so the win check
		// sees the new orientation.
		Pipe.GetComponent<Pipe>().RotateMatrix();
		if(Application.isPlaying)
		{
			PipesBoard board = this.GetComponentInParent<PipesBoard>();
			if(board)
			{
				board.CheckWinCondition();
			}
		}
	}

	public void OnPointerClick()
	{
		// _completed is static and shared, so a finished minigame blocks all slot input.
		if (MinigameBase._completed) return;
		if (Interactable 
		&& Pipe != null
		&& !_isRotating
		&& !_dragging)
		{
			MusicManager.playSound("pipes_rotate");
			StartCoroutine(RotateAnimated(Pipe.transform.eulerAngles.z - 90));
		}
	}

	private bool _dragging;

	public void OnBeginDrag()
	{
		if (MinigameBase._completed) return;

		if (_isRotating || _dragging) 
		{
			return;
		}
		
		// The comparison uses PipeSlotType's declared order, so only types declared at or after
		// Line can be dragged.
		if (SlotType >= PipeSlotType.Line
		&& Interactable
		&& Dragable)
		{
			_dragging = true;
			// Moving the slot last among its siblings draws the dragged pipe above the other
			// slots.
			this.transform.SetAsLastSibling();
		}
	}

	public void OnEndDrag()
	{
		if(_dragging)
		{
			_dragging = false;

			if (MinigameBase._completed) return;

			this.transform.parent.GetComponentInParent<PipesBoard>().OnSlotEndDrag(this);
		}
	}

	public void OnDrag()
	{
		if (MinigameBase._completed) return;

		if (_dragging)
		{
			// This relies on the hierarchy slot, container, board; the board supplies the camera
			// used to map the mouse.
			Transform pipesBoard = this.transform.parent.parent;
			PipesBoard boardData = pipesBoard.GetComponent<PipesBoard>();
			Camera cam = boardData.GetCamera();
			Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
			pos.z = -1f;
			this.Pipe.transform.position = pos;
		}
	}

	public void Randomize()
	{
		if(SlotType > PipeSlotType.End
		&& Pipe != null)
		{
			float[] rotations = new float[] { -90, -180, -270, 0 };
			float rotation = rotations[Random.Range(0, rotations.Length)];
			Pipe.transform.eulerAngles = new Vector3(0, 0, rotation);
			UpdateMatrix();
		}
	}

	public void UpdateMatrix()
	{
		// eulerAngles.z lies in 0 to 360, so angle lies in -360 to 0. For example, z of 270 gives
		// -90 and two RotateMatrix calls, while z of 0 gives -360 and five calls.
		float angle = Pipe.transform.eulerAngles.z-360;
		Pipe pipe = Pipe.GetComponent<Pipe>();
		if(pipe)
		{
			for (int i = 0; i <= Mathf.Abs(angle / 90); i++)
			{
				pipe.RotateMatrix();
			}
		}
	}

	public bool CheckMatrix(Vector2 pos)
	{
		// Callers pass Vector2.one plus or minus a unit direction, so indices stay in 0 to 2. The
		// 2 minus x flips the horizontal axis, so (2,1) reads Matrix[0,1]. A cleared script
		// reports no opening.
		return _pipeScript != null
		&& _pipeScript.Matrix[2 - (int)pos.x, (int)pos.y] == 1;
	}

	public void ClearPipeScript()
	{
		_pipeScript = null;
	}
}
