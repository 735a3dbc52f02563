/*
 * Returns a hovered chip to local y 0 over the same 0.12 s as the lift. It first completes any
 * hover action still running on the cell, then takes that action's place as the cell's hover
 * action.
 */
using UnityEngine;

class MouseLeaveCellAction : ZAction
{
	Cell _cell;

	public MouseLeaveCellAction (Cell cell)
	{
		BoardArea = cell.AreaIndex;
		_cell = cell;
	}

	public override void Start ()
	{
		if (_cell.MouseOverAction != null) {
			_cell.MouseOverAction.SetComplete ();
			_cell.MouseOverAction = null;
		}
		_cell.MouseOverAction = this;
		if (_cell != null && _cell.ChipGameObject != null) {
			LeanTween.moveLocalY (_cell.ChipGameObject, 0f, MouseEnterCellAction.CHIP_MOUSE_OVER_ANIM_TIME)
				.setEase (LeanTweenType.easeInOutSine)
				.setOnComplete (delegate {
					SetComplete();
				});
		}
	}
	public override void End ()
	{
		_cell.MouseOverAction = null;
	}
}
