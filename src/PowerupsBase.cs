/*
 * PowerUpData holds per-type power-up settings. PowerUpsBase is the action base for all power-ups.
 * Its Create factory maps a type to a subclass, sets the board, position and type, and returns
 * null when the subclass cannot run or the board is paused. A static list tracks instances whose
 * CanFinishBonus is true, so that FinishRunPowerUps can force them to complete; End removes an
 * instance from it. Static helpers test cell eligibility and raise the cursor attach and detach
 * events.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The constructor sets the same defaults as the field initializers, with Type as None.
/// </summary>
[System.Serializable]
public class PowerUpData
{
    public GameData.PowerUpType Type;
    public bool AttachIconToCursor = false;
    public int GoldBarsCosts = 0;
    public bool RunWithoutClick = false;

    public PowerUpData()
    {
        Type = GameData.PowerUpType.None;
        AttachIconToCursor = false;
        GoldBarsCosts = 0;
        RunWithoutClick = false;
    }
}

public class PowerUpsBase : ZAction
{
    protected float _timer;
    protected GameData.PowerUpType _type;
    protected BoardPos _pos;
    protected MatchBoard _board;
    /// <summary>
    /// Shared by all power-ups; each constructor call replaces it with a new empty list.
    /// </summary>
    protected static List<PowerUpsBase> _powerUps;

    public PowerUpsBase()
    {
        _timer = 0;
        _powerUps = new List<PowerUpsBase>();
    }

    public GameData.PowerUpType GetPowerUpType()
    {
        return _type;
    }
    
    public static PowerUpsBase Create(GameData.PowerUpType type, BoardPos pos, MatchBoard board)
    {
        PowerUpsBase pupdata = null;
        
        if (type == GameData.PowerUpType.Bomb)
        {
            // In tutorial state 2 a bomb is only accepted within the 3x3 block around the tutorial
            // cell; outside it Create returns null. Inside it, the state resets, the hint hides,
            // the main menu is re-enabled and two tutorials are queued at 1.5 s and 1.6 s.
            if (BombPowerUpDock._tutor_8_state == 2)
            {
                if (pos.x < Consts.TUTOR_8_CELL_X - 1 || pos.x > Consts.TUTOR_8_CELL_X + 1 || pos.y < Consts.TUTOR_8_CELL_Y - 1 || pos.y > Consts.TUTOR_8_CELL_Y + 1)
                {
                    return null;
                }
                BombPowerUpDock._tutor_8_state = 0;

                EventData hintEvent = new EventData("Tutor8HintEvent");
                hintEvent.Data["hide"] = true;
                Singleton<GameManager>.Instance.EventManager.CallTutor8HintEvent(hintEvent);
                
                GameObject form = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU);
                Match3MainMenuWindowUIController menuWindow = form.GetComponent<Match3MainMenuWindowUIController>();
                
                menuWindow.EnableMenu();
                
                Singleton<GameManager>.Instance.ShowTutorialDelayed("34", 1.5f);
                Singleton<GameManager>.Instance.ShowTutorialDelayed("35", 1.6f);
                
                pupdata = new Bomb();
            }
            else
            {
                pupdata = new Bomb();
            }
        }
        else if (type == GameData.PowerUpType.Lightning)
            pupdata = new Lightning();
        else if( type == GameData.PowerUpType.Tornado )
            pupdata = new Tornado();
        else if( type == GameData.PowerUpType.Morningstar )
            pupdata = new MorningStar();
        else if (type == GameData.PowerUpType.Boots)
            pupdata = new Boots();
        else if (type == GameData.PowerUpType.Fire)
            pupdata = new Fire();

        // A type not matched above leaves pupdata null, and Create returns null.
        if (pupdata != null)
        {
            pupdata._board = board;
            pupdata._pos = pos;
            pupdata._type = type;

            // The new object is dropped without being tracked when it cannot run or the board is
            // paused.
            if(!pupdata.CanRunBonus() || board.PauseType != BoardPauseType.BPT_None)
                return null;

            // Only power-ups that report CanFinishBonus are tracked for FinishRunPowerUps.
            if (pupdata.CanFinishBonus())
                _powerUps.Add(pupdata);
        }

        return pupdata;
    }
    
    public override void Start()
    {
        if(_board != null)
        {
            // Records the use in the board history and signals BVT_PowerUpUsed, with the type as
            // id; skipped when no board was set.
            _board.MatchBoardData.UsedPowerupsHistory.Add(_type);
            _board.SetBoardValue(BoardValueType.BVT_PowerUpUsed, (int) _type, 0, BoardPos.Zero);
        }
    }

    public override void End()
    {
        _powerUps.Remove(this);
    }

    public override void Update(float dt)
    {

    }

    public virtual bool CanRunBonus()
    {
        return true;
    }

    /// <summary>
    /// The default of false keeps a power-up out of the tracked list.
    /// </summary>
    public virtual bool CanFinishBonus()
    {
        return false;
    }

    public virtual bool OnMouseDown(Cell cell)
    {
        return false;
    }

    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        return null;
    }

    public static void FinishRunPowerUps()
    {
        // Calls SetComplete only on unfinished tracked power-ups.
        foreach (PowerUpsBase pup in _powerUps)
        {
            if (!pup.IsComplete())
            {
                pup.SetComplete();
            }
        }
    }
    
    public static bool CanGetCell(MatchBoard board, Cell tc)
    {        
        if (tc)
        {
            // Stricter than the Morningstar version: the cell must be enabled, a chip, unlocked,
            // movable and inside ActiveRect, so crates never pass.
            if (tc.Enabled && 
                (tc.IsChip() && !tc.Locked && !tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove)) &&
                MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
            {
                return true;
            }
        }
        return false;
    }

    public static void DetachPowerUpCursor(GameData.PowerUpType type)
    {
        EventData eventData = new EventData("OnRemoveMatch3Cursor");
        eventData.Data["cursor"] = type.ToString();
        // Only Morningstar adds show_original, which pairs with the hide_original flag set on
        // attach.
        if (type == GameData.PowerUpType.Morningstar)
        {
            eventData.Data["show_original"] = true;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnRemoveMatch3Cursor(eventData);
    }

    public static void AttachPowerUpCursor( GameData.PowerUpType type, bool stuckedCursor = false )
    {
        EventData eventData = new EventData("OnSetMatch3Cursor");
        eventData.Data["cursor"] = type.ToString();
        eventData.Data["powerup"] = true;
        eventData.Data["stucked"] = stuckedCursor;

        if( type == GameData.PowerUpType.Morningstar )
        {
            eventData.Data["hide_original"] = true;
        }

        Singleton<GameManager>.Instance.EventManager.CallOnSetMatch3Cursor(eventData);
    }

    protected void InitTimerAndIcon(float time)
    {
        // The timer is set one second longer than the given time.
        _timer = time + 1f;
    }
}
