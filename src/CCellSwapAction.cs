/*
 * Animates two chips trading places and, on a normal swap, commits the trade to the board when the
 * animation ends. Start locks both cells, ends any hover animation and raises the shared
 * FallCellAction.FallCount. Update moves each chip along an overshooting sine curve. End unlocks
 * the cells, lowers the count and flags the area for refresh. A back swap plays the curve forward
 * and then in reverse, leaving the chips where they were.
 */
using UnityEngine;

class CCellSwapAction : ZAction
{
	/// <summary>
	/// True for a swap that is shown and then undone; End then leaves the chips in their cells, and
	/// Update plays the motion twice.
	/// </summary>
	bool _back;
	Cell _cell1;
	Cell _cell2;
	MatchBoard _board;
	float _swapTime;
	float _time;
	float _endTime;
	/// <summary>
	/// Set after the forward pass of a back swap; Update then mirrors the eased value so the chips
	/// return.
	/// </summary>
	bool _swapingBack;
	bool _flippedLevel;
	
	public CCellSwapAction (MatchBoard board, Cell cell1, Cell cell2, bool back, bool checkAfterSwap = true)
	{
		BoardArea = cell1.AreaIndex;
		_cell1 = cell1;
		_cell2 = cell2;
		_board = board;
		_back = back;
		_endTime = 0.3f;
		_time = 0;
		_swapingBack = false;
		_flippedLevel = Singleton<GameManager>.Instance.Player.FlippedLevel;
		// Chips start from their cell centers, so the offsets written in Update are measured from
		// rest.
		_cell1.ChipGameObject.transform.localPosition = Vector3.zero;
		_cell2.ChipGameObject.transform.localPosition = Vector3.zero;
	}
	
	void FinishOverAction (Cell cell)
	{
		if (cell.MouseOverAction != null) {
			cell.MouseOverAction.SetComplete ();
			cell.MouseOverAction = null;
		}
		cell.ChipGameObject.transform.localPosition = Vector3.zero;
	}
	
	public override void Start ()
	{
		// Counted together with the falling actions; End decrements it, so Start and End must stay
		// paired.
		++FallCellAction.FallCount;
		
		FinishOverAction (_cell1);
		FinishOverAction (_cell2);
		_cell1.Locked = true;
		_cell2.Locked = true;
		
		float len = Vector2.Distance (_cell1.GetScreenPosition (), _cell2.GetScreenPosition ());
		float lenW = Vector2.Distance (_cell1.ChipGameObject.transform.localPosition*100, Vector2.zero);
		
		float angl = lenW/len;
		
		// Back swaps use a gentler curve: the peak is 1/sin 1.9 ≈ 1.06, against 1/sin 2.2 ≈ 1.24
		// for real swaps.
		float const1 = _back ? 1.9f : 2.2f;
		
		// Inverts the easing in Update. With c the curve constant and f the chip's offset (local
		// units ×100) as a fraction of the screen distance between the cells, asin(f·sin c)/c is
		// the progress whose eased value equals f.
		float time = Mathf.Asin (angl/(1/Mathf.Sin (const1)))/const1;
		
		_time = _endTime * time;
	}
	
	public override void End ()
	{
		--FallCellAction.FallCount;

		_cell1.Locked = false;
		_cell2.Locked = false;
		// Only real swaps change board state; a back swap just restores the visuals.
		if (!_back) {
			//if one of cells contains chip that must explode
			//after swap insert just swapped cell in explosion queue
			if (_cell1.IsGlowingChip()
		    	&& !_cell2.IsGlowingChip()) {
				_board.JustSwapedCells.Remove(_cell1);
				_board.JustSwapedCells.Add(_cell2);
			} else if (_cell2.IsGlowingChip()
		           		&& !_cell1.IsGlowingChip()) {
				_board.JustSwapedCells.Remove(_cell2);
				_board.JustSwapedCells.Add(_cell1);
			}

			// Must follow the JustSwapedCells update above, because those checks read each cell's
			// glowing state before the chips trade cells.
			_cell1.SwapChip (_cell2);
			_board.ResetCascadeCounter();
			if (_cell1.IsGem () || _cell2.IsGem ()) {
				_board.SetBoardValue(BoardValueType.BVT_CheckGems);
			}

			if (_cell1.IsGemBlockerKey() || _cell2.IsGemBlockerKey()) {
				_board.SetBoardValue(BoardValueType.BVT_CheckGemBlockerKey);
			}
		}
		// The refresh request and ClearSwappedCells are set for both kinds of swap.
		_board.SetMustRefresh(BoardArea, RefreshType.RT_Humman);
		_board.ClearSwappedCells = true;
	}
	
	public override void Update (float dt)
	{
		_time += dt;
		float swapPercent = _time / _endTime;
		if (swapPercent >= 1) {
			swapPercent = 1;
			// Forward swaps finish after one pass. Back swaps finish only after the second,
			// reversed pass, so they last 2 × 0.3 s.
			if (_swapingBack || !_back) {
				SetComplete ();
			} else {
				//If swaps back after a while
				//this is just a hack
				_time = 0;
				swapPercent = 0;
				_swapingBack = true;
			}
		}
		
		float const1 = _back ? 1.9f : 2.2f;

		// Eased value sin(p·c)/sin c is 0 at p=0 and 1 at p=1, overshooting in between. With
		// c=2.2, p=0.5 gives sin 1.1/sin 2.2 ≈ 0.89/0.81 ≈ 1.10, so the chip passes its target and
		// settles back.
		swapPercent = 1 / Mathf.Sin (const1) * Mathf.Sin (swapPercent * const1);
		if (_swapingBack) {
			swapPercent = 1 - swapPercent;
		}
		if (_flippedLevel) {
			// The x weight is negated, so the horizontal offset comes out as (x2−x1)·p instead of
			// (x1−x2)·p. This mirrors the horizontal motion while y moves as usual.
			float thisPercent = -swapPercent;
			float xS = _cell1.GetScreenPosition ().x * thisPercent + _cell2.GetScreenPosition ().x * (1 - thisPercent);
			float yS = _cell1.GetScreenPosition ().y * swapPercent + _cell2.GetScreenPosition ().y * (1 - swapPercent);
			// Offset from the chip's own cell in screen units, divided by 100 for local units with
			// y negated. Each chip is pulled toward the other cell by the eased fraction.
			Vector3 lp = (new Vector2 (xS, yS) - _cell2.GetScreenPosition ())/100f;
			lp.y *= -1;
			_cell2.ChipGameObject.transform.localPosition = lp;
			
			xS = _cell2.GetScreenPosition ().x * thisPercent + _cell1.GetScreenPosition ().x * (1 - thisPercent);
			yS = _cell2.GetScreenPosition ().y * swapPercent + _cell1.GetScreenPosition ().y * (1 - swapPercent);
			lp = (new Vector2 (xS, yS) - _cell1.GetScreenPosition ())/100f;
			lp.y *= -1;
			_cell1.ChipGameObject.transform.localPosition = lp;
		} else {
			
			float xS = _cell1.GetScreenPosition ().x * swapPercent + _cell2.GetScreenPosition ().x * (1 - swapPercent);
			float yS = _cell1.GetScreenPosition ().y * swapPercent + _cell2.GetScreenPosition ().y * (1 - swapPercent);
			Vector3 lp = (new Vector2 (xS, yS) - _cell2.GetScreenPosition ())/100f;
			lp.y *= -1;
			_cell2.ChipGameObject.transform.localPosition = lp;
			
			xS = _cell2.GetScreenPosition ().x * swapPercent + _cell1.GetScreenPosition ().x * (1 - swapPercent);
			yS = _cell2.GetScreenPosition ().y * swapPercent + _cell1.GetScreenPosition ().y * (1 - swapPercent);
			lp = (new Vector2 (xS, yS) - _cell1.GetScreenPosition ())/100f;
			lp.y *= -1;
			_cell1.ChipGameObject.transform.localPosition = lp;
		}
	}
}
