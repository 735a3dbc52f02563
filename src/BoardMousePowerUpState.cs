/*
 * Handles mouse input while a power-up is armed. Moving the pointer highlights the target cell and
 * the cells the power-up would hit. A press records the placement and attaches the power-up
 * cursor. A release either confirms the power-up or only records where it was placed. Confirming
 * creates the power-up action through PowerUpsBase.Create and, for most types, spends one from the
 * player's counter. It then swaps _board.MouseState back to a new matching state. _highlighters
 * and _prevHighlightedCell grow together and are emptied together by ClearHighlightedCells.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardMousePowerUpState : BoardMouseStateBase
{
   /// <summary>
   /// Last cell under the pointer; HighlightCells recomputes only when this changes.
   /// </summary>
   Cell                             _prevMouseOverCell = null;
   Cell                             _highlightedCell = null;
   /// <summary>
   /// Cells currently marked and trembling, paired with the highlighter objects in _highlighters.
   /// </summary>
   List<Cell>                       _prevHighlightedCell = new List<Cell>();
   List<GameObject>                 _highlighters = new List<GameObject>();

   /// <summary>
   /// BoardPos.Zero stands for nothing placed in both placement fields.
   /// </summary>
   BoardPos                         _powerupPlacedPos = BoardPos.Zero;
   BoardPos                         _prevPowerupPlacedPos = BoardPos.Zero;
   Vector2                          _mouseOffset = Vector2.zero;

   public BoardMousePowerUpState(MatchBoard board) : base(board)
   {
   _type = BoardMouseStateType.BMST_PowerUp;
   }

   public override void OnDestroy()
   {
      ClearHighlightedCells();
   }

   public override void MouseUp(Vector2 pos, int button)
   {
      if (button == 0)
      {
         // Left release acts only while the target cell is still highlighted. Otherwise it drops
         // all highlights.
         if (_highlightedCell && _highlightedCell.Highlighted)
         {
            if (_board.IsPowerupDragging)
            {
               bool actionExist = false;
               // While dragging, each running power-up action is offered the cell first. The
               // power-up is used only if none of them accepts it.
               foreach (ZAction action in _board.PowerUpWorker.GetAAction())
               {
                  PowerUpsBase powerUpAction = (PowerUpsBase)action;
                  if (powerUpAction != null)
                  {
                     if(powerUpAction.OnMouseDown(_highlightedCell))
                     {
                        actionExist = true;
                     }
                  }
               }
               
               if(!actionExist)
               {
                  UsePowerUp();
               }
            }
            else if (_prevPowerupPlacedPos != BoardPos.Zero && _prevPowerupPlacedPos == _powerupPlacedPos)
            {
               UsePowerUp();
            }
            else
            {
               _prevPowerupPlacedPos = _powerupPlacedPos;
              
               if (_highlightedCell != null)
               {
                  _powerupPlacedPos = _highlightedCell.BoardPos;
               }
               else
               {
                  _powerupPlacedPos = BoardPos.Zero;
               }
            }
         }
         else
         {
            ClearHighlightedCells();
         }
      }
      else if (button == 1)
      {
         ClearHighlightedCells();
      }
   }

   public override void MouseMove(Vector2 pos)
   {
      Cell selCell = _board.GetCellOnPoint(pos+_mouseOffset);
      HighlightCells(selCell);
      // Moving onto a different cell after a placement switches to drag mode. The next left
      // release then fires through the action loop in MouseUp.
      if (selCell != null && _powerupPlacedPos != BoardPos.Zero && _powerupPlacedPos != selCell.BoardPos)
      {
         _board.IsPowerupDragging = true;
          EventData evData = new EventData("OnUpdateMatch3Cursor");
          evData.Data["stucked"] = false;
          Singleton<GameManager>.Instance.EventManager.CallOnUpdateMatch3Cursor(evData);
      }
   }

   public override void MouseDown(Vector2 pos, int button)
   {
      // Presses are ignored while dragging or when no power-up is armed.
      if (_board.ActivePowerUp != GameData.PowerUpType.None && !_board.IsPowerupDragging)
      {
         Cell selCell = _board.GetCellOnPoint(pos+_mouseOffset);
         if (selCell != null)
         {
            // The cursor is attached only on the first placement, while both positions are still
            // Zero.
            if (_prevPowerupPlacedPos == BoardPos.Zero && _powerupPlacedPos == BoardPos.Zero)
            {
               PowerUpsBase.AttachPowerUpCursor(_board.ActivePowerUp, true);
            }
            // The cell's position is converted to screen space so the cursor event can move the
            // cursor onto the cell.
            Vector3 vec = _board.ConvertPositionFromLocalToScreenSpace(selCell.transform.position);
            EventData evData = new EventData("OnUpdateMatch3Cursor");
            evData.Data["posX"] = vec.x;
            evData.Data["posY"] = vec.y; 
            Singleton<GameManager>.Instance.EventManager.CallOnUpdateMatch3Cursor(evData);
            _powerupPlacedPos = selCell.BoardPos;
         }
         else
         {
            _powerupPlacedPos = BoardPos.Zero;
         }
      }
   }

   void DecreasePowerupCounter(GameData.PowerUpType powerType)
   {
      // Takes one from the player's count for this type, then announces the change.
      Singleton<GameManager>.Instance.Player.PowerUpCounter[powerType]--;
      EventData evData = new EventData("OnPowerUpChangedEvent");
      Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(evData);
   }

   void UsePowerUp()
   {
      // The action targets _highlightedCell, which MouseUp has already checked is set. If Create
      // returns null, nothing changes and the mode stays armed.
      ZAction action = PowerUpsBase.Create(_board.ActivePowerUp, _highlightedCell.BoardPos, _board);

      if (action != null)
      {
         ClearHighlightedCells();
         // Morningstar is neither counted down nor queued on PowerUpWorker in this branch. It only
         // schedules the return to matching mode through a board ExecuteAction with a 0.2 delay.
         if (_board.ActivePowerUp != GameData.PowerUpType.Morningstar)
         {
             DecreasePowerupCounter(_board.ActivePowerUp);

            EventData evData = new EventData("OnPowerUpUsedEvent");
            evData.Data["type"] = (int)_board.ActivePowerUp;
            Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(evData);
            // Queuing on PowerUpWorker puts the action in the list that MouseUp walks while
            // dragging.
            _board.PowerUpWorker.AddParalelAction(action);
            ReturnToMatchingState();
         }
         else
         {
            _board.AddParalelAction(new ExecuteAction(()=>{
                ReturnToMatchingState();
            },0.2f));
         }
      }
   }

   public void ReturnToMatchingState()
   {
      // Detaching must come before the type is reset to None, because the cursor is looked up by
      // the active type.
      PowerUpsBase.DetachPowerUpCursor(_board.ActivePowerUp);
      _board.ActivePowerUp = GameData.PowerUpType.None;
      ClearHighlightedCells();
      // Replacing MouseState ends this mode; the new state starts with no selection data.
      _board.MouseState = new BoardMouseMatchingState(_board);
   }

   void HighlightCells(Cell selCell)
   {
      List<Cell> cells= new List<Cell>();
      if (selCell != _prevMouseOverCell)
      {
         _prevMouseOverCell = selCell;
         bool needClear = false;

         // Moving off the target unflags it before the new cell is checked.
         if (_highlightedCell != null && _highlightedCell != selCell)
         {
            _highlightedCell.Highlighted = false;
            _highlightedCell = null;
         }

         // The default test from PowerUpsBase is replaced for Bomb and Tornado, Morningstar and
         // Fire. Lightning keeps the default test but uses its own area below.
         bool canGetCell = PowerUpsBase.CanGetCell(_board, selCell);

         GameData.PowerUpType PowerUpType = _board.ActivePowerUp;
         if (PowerUpType == GameData.PowerUpType.Bomb || PowerUpType == GameData.PowerUpType.Tornado)
         {
            canGetCell = Bomb.CanGetCell(_board, selCell);
         }
         if (PowerUpType == GameData.PowerUpType.Morningstar)
         {
            canGetCell = MorningStar.CanGetCell(_board, selCell);
         }
          if (PowerUpType == GameData.PowerUpType.Fire)
         {
            canGetCell = Fire.CanGetCell(_board, selCell);
         }

         // needClear is true unless the cell under the pointer is already the target, so old area
         // marks are removed before new ones are added.
         if (_highlightedCell != selCell)
         {
            needClear = true;
         }

         if (needClear)
         {
            ClearHighlightedCells();
         }
         if (canGetCell)
         {
            _highlightedCell = selCell;
            _highlightedCell.Highlighted = true;

            if (PowerUpType == GameData.PowerUpType.Bomb)
            {
               cells = Bomb.GetCells(GameData.PowerUpType.Bomb, _board, selCell.BoardPos);
            }
            if (PowerUpType == GameData.PowerUpType.Morningstar)
            {
               cells = MorningStar.GetCells(GameData.PowerUpType.Morningstar, _board, selCell.BoardPos);
            }
            if (PowerUpType == GameData.PowerUpType.Lightning)
            {
               cells = Lightning.GetCells(GameData.PowerUpType.Lightning, _board, selCell.BoardPos);
            }
            // Tornado marks only the target cell; it gets no area cells.
            if (PowerUpType == GameData.PowerUpType.Tornado)
            {
            }
             if (PowerUpType == GameData.PowerUpType.Fire)
             {
                 cells = Fire.GetCells(GameData.PowerUpType.Fire, _board, selCell.BoardPos);
             }
            if (cells.Count > 0 && needClear)
            {
               foreach (Cell cell in cells)
               {
                  cell.Highlighted = true;
                  cell.ChipTremble = new CellTremble();
                  cell.ChipTremble.StartTremble(0.02f, 100000f);
                  // Each area cell gets a highlighter prefab as a child. Over blockers, the
                  // sorting layer is changed so the highlighter draws on the Blockers layer.
                  GameObject highligter = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Match3/Board/CellHighlighter", cell.gameObject, true, false);
                  if (cell.IsBlocker())
                  {
                     highligter.GetComponent<SpriteRenderer>().sortingLayerName = "Blockers";
                  }
                  _highlighters.Add(highligter);

                  _prevHighlightedCell.Add(cell);
               }
            }
         }
      }
   }

   void ClearHighlightedCells()
   {
      // Highlighter objects are destroyed before the cells are reset.
      foreach (GameObject go in _highlighters)
      {
         GameObject.Destroy(go);
      }
      _highlighters.Clear();

      foreach (Cell cell in _prevHighlightedCell)
      {
      // Ice cells are left untouched, but the list is still emptied afterwards.
      if (cell.IsIce())
         continue;
         
         cell.Highlighted = false;
         if (cell.ChipTremble != null)
         {
            if (cell.ChipGameObject != null)
            {
               // The tremble moves the chip, so it is snapped back to its cell's origin when the
               // tremble is dropped.
               cell.ChipGameObject.transform.localPosition = Vector3.zero;
            }
            cell.ChipTremble = null;
         }
      }
      _prevHighlightedCell.Clear();

   }

   /// <summary>
   /// Double clicks do nothing in power-up mode.
   /// </summary>
   public override void MouseDoubleClick(Vector2 pos)
   {
      
   }
};
