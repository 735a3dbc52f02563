/*
 * Introduces a new chip into a cell. Start sets the chip type, places the chip object at a
 * vertical offset and tweens it to the cell center over 0.3 s. Meanwhile it fades the child
 * sprites, and the chip's own sprite when startPiecesAppearing is set, from transparent to opaque.
 * The cell stays locked and FallCellAction.FallCount stays raised until End, which also queues a
 * squeeze and requests a refresh of the area.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewCellAction : ZAction
{
	bool _breaked;
	float _time;
	float _endTime;
	Cell _cell;
	MatchBoard _board;
	ChipType _newChipType;
	string _prevSortingLayer;
	float _cellOffset;
	bool _startPiecesAppearing;
	
	public NewCellAction (MatchBoard board, ChipType newChipType, Cell cell, float cellOffset, bool startPiecesAppearing = false)
	{
		BoardArea = cell.AreaIndex;
		_startPiecesAppearing = startPiecesAppearing;
		_board = board;
		_cell = cell;
		_newChipType = newChipType;
		_endTime = 0.3f;
		_breaked = false;
		_cellOffset = cellOffset;

		// A falling action still bound to the cell is broken at construction, so it stops driving
		// this cell's chip.
		if (cell.FallingAction != null) {
			cell.FallingAction.Break();
			cell.FallingAction = null;
		}
	}
	
	public override void Start ()
	{
		_time = 0;
		_cell.Locked = true;
		_cell.ChipType = _newChipType;
		// Rebuilds the chip object for the new type before its transform and sprites are touched
		// below.
		_cell.UpdateChipObject ();
		LeanTweenType easeType = LeanTweenType.linear;
		//set default values
		if (_cell.ChipGameObject != null && _startPiecesAppearing) {
			SpriteRenderer chipSrendr = _cell.ChipGameObject.GetComponent<SpriteRenderer>();
			if (chipSrendr != null) {
				Color clr = chipSrendr.color;
				clr.a = 0;
				chipSrendr.color = clr;
			}
		}
		//introduce
		_cell.ChipGameObject.transform.localPosition = new Vector3(0,_cellOffset,0);
		// The tween's callback is the normal completion path.
		LeanTween.moveLocal(_cell.ChipGameObject, Vector3.zero, _endTime).setOnComplete(
			() => { SetComplete(); }
		).setEase(easeType);
		
		//prepare objects to alpha animation
		List <SpriteRenderer> sprites = new List<SpriteRenderer>();
		SpriteRenderer ownSprite = _startPiecesAppearing ? _cell.ChipGameObject.GetComponent<SpriteRenderer>() : null;
		Color defClr = new Color(1,1,1,0);
		foreach (Transform child in _cell.ChipGameObject.transform) {
			SpriteRenderer spriteRendr = child.GetComponent<SpriteRenderer>();
			if (spriteRendr != null) {
				sprites.Add(spriteRendr);
				spriteRendr.color = defClr;
			}
		}
		
		//animate alpha of the whole chip and children
		LeanTween.value(_cell.ChipGameObject, 0, 1, _endTime).setOnUpdate( (float val) => {
			Color clr = new Color(1,1,1,val);
			for (int i = 0; i < sprites.Count; i++) {
				sprites[i].color = clr;
			}
			if (ownSprite != null) {
				Color ownClr = ownSprite.color;
				ownClr.a = val;
				ownSprite.color = ownClr;
			}
		});
		
		// The decrement is clamped, so the counter never goes below zero.
		if (_board.RemovedChipsCount > 0) {
			_board.RemovedChipsCount--;
		}

		++FallCellAction.FallCount;
	}
	
	public override void End ()
	{
		_cell.Locked = false;
		// The squeeze plays only when the chip was not broken.
		if (!_breaked) {
			_board.AddParalelAction(new SqueezeChipAction(_board, _cell));
		}
		_board.SetMustRefresh (BoardArea,RefreshType.RT_Normal);

		--FallCellAction.FallCount;
	}
	
	public override void Update (float dt)
	{
		_time += dt;
		// Fallback completion at twice the tween time (0.6 s), in case the tween callback has not
		// completed the action.
		if (_time > _endTime*2) {
			SetComplete();
		}
	}
	public override void Break ()
	{
		//if break occur while chip is still appearing, it's better not to finish animation
		//if animation is finished own break function will not be called, so all further actions,
		//like squeeze will be blocked
		SetComplete();
	}
}
