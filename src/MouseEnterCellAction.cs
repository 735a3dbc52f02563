/*
 * Lifts a chip to local y 0.05 over 0.12 s and registers itself as the cell's hover action, so
 * leave, select and swap actions can complete it early.
 */
using UnityEngine;

class MouseEnterCellAction : ZAction
{
	public static float CHIP_MOUSE_OVER_ANIM_TIME = 0.12f;
	Cell _cell;

	public MouseEnterCellAction (Cell cell)
	{
		BoardArea = cell.AreaIndex;
		_cell = cell;
	}

	public override void Start ()
	{
		_cell.MouseOverAction = this;
		if (_cell != null && _cell.ChipGameObject != null) {
			LeanTween.moveLocalY (_cell.ChipGameObject, 0.05f, CHIP_MOUSE_OVER_ANIM_TIME)
				.setEase (LeanTweenType.easeInOutSine)
				.setOnComplete (delegate {
					SetComplete();
				});
		}
	}

	public override void End ()
	{
		// Clears the registration whether the tween finished or another action completed it.
		_cell.MouseOverAction = null;
	}
}
