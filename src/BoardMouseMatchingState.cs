/*
 * Handles mouse input in normal matching mode. A press selects the cell under the pointer, or
 * swaps it with the cell already selected. Dragging the selected cell past MatchConsts.SwapDist
 * swaps it with its neighbour in the main drag direction. A double click detonates a glowing chip.
 * _mousepos keeps the press point and is zeroed after a drag swap and on release, so one drag
 * makes at most one swap.
 */
using UnityEngine;

public class BoardMouseMatchingState : BoardMouseStateBase
{
   Vector2 _mousepos;

   public BoardMouseMatchingState(MatchBoard board) : base(board)
   {
      _type = BoardMouseStateType.BMST_Matching;
   }

   public override void OnDestroy()
   {

   }

   public override void MouseDown(Vector2 pos, int button)
   {
      // In a battle, input is ignored once the battle has finished, or once the player has already
      // moved during their own turn. Any other board that still carries BattleData ignores input
      // entirely.
      if (_board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
      {
          if (_board.MatchBoardData.ActiveAreaData.BattleData.Finished)
          {
              return;
          }
          else
          {
              if (_board.IsPlayerMadeMoveInBattle() && _board.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer == BattlePlayer.Player)
              {
                  return;
              }
          }
      }
      else if (_board.MatchBoardData.ActiveAreaData.BattleData != null)
      {
          return;
      }

      _board.MousePressed = true;
      Cell currCell = _board.GetCellOnPoint(pos);
      // Pressing outside every cell passes that empty result to SetSelectCell, which drops the
      // selection.
      if (!currCell)
      {
         _board.SetSelectCell(currCell);
         return;
      }

      _board.SetBoardValue(BoardValueType.BVT_OnMouseDownOnCell, 0, 0, currCell.BoardPos);
      _mousepos = pos;
      Cell selectCell = _board.GetSelectCell();
      // When the swap succeeds, the selection is left as it is. Otherwise the pressed cell becomes
      // the new selection.
      if (selectCell && _board.SwapCell(currCell, selectCell))
      {
         return;
      }
      _board.SetSelectCell(currCell);
   }

   public override void MouseMove(Vector2 pos)
   {
      Cell selectCell = _board.GetSelectCell();
      // A zero pointer or press point counts as no drag in progress.
      if (selectCell != null && pos != Vector2.zero && _mousepos != Vector2.zero)
      {
         // Offset from the press point: x is current minus press, and y is press minus current.
         // Example with SwapDist 20: press (100,200) and pointer (130,195) give (30,5). 925 > 400,
         // so the offset becomes (1,0) and the target is the next column.
         pos.x -= (int)_mousepos.x;
         pos.y = (int)_mousepos.y - pos.y;

         if (Vector2.SqrMagnitude(pos) > MatchConsts.SwapDist * MatchConsts.SwapDist)
         {
            if (Mathf.Abs(pos.x) > Mathf.Abs(pos.y))
            {
               pos.x /= Mathf.Abs(pos.x);
               pos.y = 0.0f;
            }
            else
            {
               pos.y /= Mathf.Abs(pos.y);
               pos.x = 0.0f;
            }

            pos.x += selectCell.BoardPos.x;
            pos.y += selectCell.BoardPos.y;
            Cell otherCell = _board.GetCell((int)pos.x, (int)pos.y);
            if (!_board.SwapCell(otherCell, selectCell))
            {
            }
            // Clearing the press point stops later moves in the same drag from swapping again.
            _mousepos = Vector2.zero;
         }
      }
   }

   public override void MouseUp(Vector2 pos, int button)
   {
      _board.MousePressed = false;
      _mousepos = Vector2.zero;
   }

    public override void MouseDoubleClick(Vector2 pos)
    {
        Cell cell = _board.GetCellOnPoint(pos);

        if (cell != null)
        {
            if (cell.IsGlowingChip())
            {
                // Detonating costs a move. It is allowed while moves remain, and on Challenge and
                // Cave boards whatever the count.
                if (_board.MatchBoardData.MoveCount > 0 || _board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Challenge || _board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Cave)
                {
                    _board.UseMove();
                    _board.BlowSpecialChip(cell);
                }
            }
        }
    }
};
