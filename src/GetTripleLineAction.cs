/*
 * Starts up to three line actions on the board: one from the starting cell and one from each
 * neighbor on either side of it. The direction is (0,1), or (1,0) for vertical lines. Missing or
 * border neighbors are skipped, and only the line from the starting cell gets the true flag.
 */
using UnityEngine;

public class GetTripleLineAction : ZAction {

	MatchBoard _board;
	Cell _startingCell;
	ZActionWorker _worker;
	BlowLineType _lineType;

	public GetTripleLineAction (MatchBoard board, Cell startingCell, BlowLineType lineType) {
		BoardArea = startingCell.AreaIndex;
		_board = board;
		_startingCell = startingCell;
		_worker = new ZActionWorker();
		_lineType = lineType;
	}

	public override void Start () {
		_board.AddParalelAction(new GetLineAction (_board, _startingCell, _lineType, true));
		BoardPos startingCellPos = _startingCell.BoardPos;
		BoardPos direction = new BoardPos (0, 1);
		if (_lineType == BlowLineType.Vertical) {
			direction = new BoardPos (1, 0);
		}
		Cell cell1 = _board.GetCell(direction*-1 + startingCellPos);
		if (CouldStartLineFromCell(cell1)) {
			_board.AddParalelAction(new GetLineAction (_board, cell1, _lineType, false));
		}

		Cell cell2 = _board.GetCell(direction + startingCellPos);
		if (CouldStartLineFromCell(cell2)) {
			_board.AddParalelAction(new GetLineAction (_board, cell2, _lineType, false));
		}
	}

	bool CouldStartLineFromCell(Cell cell){
		return cell != null && !cell.IsBorder();
	}

	public override void End () {
	}

	/// <summary>
	/// Completes once the private worker has no actions; the line actions themselves are queued on
	/// the board, not on this worker.
	/// </summary>
	public override void Update (float dt) {
		_worker.UpdateActions (dt);
		if (_worker.GetAAction().Count == 0) {
			SetComplete();
		}
	}
}
