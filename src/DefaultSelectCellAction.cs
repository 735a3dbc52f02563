/*
 * Pulses a selected chip's scale between 0.9 and 1.1 until the action completes, then restores
 * scale 1.
 */
using UnityEngine;

public class DefaultSelectCellAction : ZAction {
	Cell _cell;
	float _time;
	public DefaultSelectCellAction (Cell cell)
	{
		BoardArea = cell.AreaIndex;
		_cell = cell;
		_time = 0;
	}

	public override void Start ()
	{
		// Ends a running hover animation before the pulse takes over the chip's transform.
		if (_cell.IsChip ()) {
			if (_cell.MouseOverAction != null) {
				_cell.MouseOverAction.SetComplete ();
				_cell.MouseOverAction = null;
			}
			_cell.ChipGameObject.transform.localScale = Vector3.one;
		}
	}

	public override void End ()
	{
		if (_cell.IsChip () && _cell.ChipGameObject != null) {
			_cell.ChipGameObject.transform.localScale = Vector3.one;
		}
		_cell = null;
	}

	public override void Update (float dt)
	{
		// Time runs at double speed, so one pulse of sin(t)/10+1 takes π ≈ 3.14 s.
		_time += dt*2;
		float scale = (Mathf.Sin (_time) /10f) + 1f;
		if (_cell.IsChip ()) {
			_cell.ChipGameObject.transform.localScale = new Vector3 (scale, scale, 1f);
		}
	}
}
