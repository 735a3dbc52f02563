/*
 * Abstract base for the board's mouse modes. Each subclass overwrites _type after this constructor
 * sets BMST_None, so GetStateType reports the active mode.
 */
using UnityEngine;

public abstract class BoardMouseStateBase
{
   protected BoardMouseStateType _type;
   protected MatchBoard _board;

   public BoardMouseStateBase(MatchBoard board)
   {
      _type = BoardMouseStateType.BMST_None;
      _board = board;
   }

   public BoardMouseStateType GetStateType()
   {
      return _type;
   }

   public abstract void MouseDown(Vector2 pos, int button);
   public abstract void MouseMove(Vector2 pos);
   public abstract void MouseUp(Vector2 pos, int button);
   public abstract void MouseDoubleClick(Vector2 pos);
   public abstract void OnDestroy();
};
