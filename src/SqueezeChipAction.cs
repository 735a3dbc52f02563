/*
 * Squashes a cell's chip for 0.2 s, widening and flattening it while its bottom stays in place.
 * The constructor registers the action as the cell's FallingAction so other actions can Break it.
 * End clears that registration and resets the chip unless the action was broken.
 */
using UnityEngine;

/// <summary>
/// Action of squeezing possibility (0)
/// </summary>
public class SqueezeChipAction : ZAction
{
	private float _time;
	private float _endTime;
	private float _pos;
	private float _prevOffset;
	
	private Cell _cell1;
	private MatchBoard _board;
	private bool _breaked;
	
	public SqueezeChipAction (MatchBoard board, Cell cell1)
	{
		_time = 0;
		_endTime = 0.2f;
		
		_cell1 = cell1;
		_board = board;
		_cell1.FallingAction = this;
		_breaked = false;
	}	
	
	public override void End ()
	{
		_cell1.FallingAction = null;
		if (_cell1.ChipGameObject != null && !_breaked)
		{
			_cell1.ChipGameObject.transform.localScale = Vector3.one;
			_cell1.ChipGameObject.transform.localPosition = Vector3.zero;
		}
		
		_board.SetMustRefresh (BoardArea, RefreshType.RT_Normal);
	}
	
	public override void Update (float dt)
	{
		// If the chip object is gone, the action breaks so End skips the transform reset.
		if (!_cell1.ChipGameObject)
		{
			Break ();
			return;
		}
		
		_time += dt;
		float norma1 = _time / _endTime;
		if (norma1 >= 1)
		{
			norma1 = 1;
			SetComplete ();
		}
		
		float _s = 2;
		// Eases time with sin(2t)/sin(2), going 0 to 1. The squash then falls from 1 to about 0.84
		// at eased 0.5 and returns to 1, with the width about 1.08 at that point.
		norma1 = 1/Mathf.Sin (_s)*Mathf.Sin (norma1*_s);
		float squash = .241453f*(Mathf.Cos (2*Mathf.PI*norma1) + Mathf.PI);
		squash = 1 - squash;
		squash /= 3;
		squash = 1 - squash;
		
		_cell1.ChipGameObject.transform.localScale = new Vector2(1 + (1 - squash)/2, squash);
		
		// Moves the chip down by half the height it lost, divided by 100, so its bottom edge stays
		// put.
		float cellOffset = MatchConsts.CELL_SIZE.y - MatchConsts.CELL_SIZE.y*_cell1.ChipGameObject.transform.localScale.y;
		cellOffset /= 2;
		Vector3 movePos = new Vector3(0, -cellOffset/100f, 0);
		_cell1.ChipGameObject.transform.localPosition = movePos;
	}
	
	/// <summary>
	/// Marks the break so End leaves the chip's transform alone.
	/// </summary>
	public override void Break ()
	{
		_breaked = true;
		SetComplete ();
	}
}
