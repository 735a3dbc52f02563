/*
 * Runs a turn-based battle on one area of the match board. OnInit subscribes to event manager
 * events, and OnUnInit removes the same four. An attack animation lowers the enemy or the player
 * meter, and a meter that hits zero ends the level as a win or a loss. The end of each turn either
 * lets the same side move again or swaps sides after a delay, with enemy turns driven by the AI. A
 * countdown of player turns triggers tutorial 58. ItemPlacingBatchData at the end groups an area
 * index with lists of items and cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleLevelStrategy : IBoardStrategy
{
    /// <summary>
    /// Only ticked here, with the frame delta, from Update.
    /// </summary>
    ZActionWorker _actionWorker;
    MatchBoard _board;

    /// <summary>
    /// Gets its Skill from the area's battle data when the camera arrives, and makes every enemy
    /// move.
    /// </summary>
    BattleEnemyLogic _enemyLogic;

    /// <summary>
    /// Set whenever the camera reaches a board, and true only if the active area is a battle.
    /// </summary>
    bool _active;
    /// <summary>
    /// Center of the area just won, stored so OnBattleWonMessageShowed can place the gold there
    /// later.
    /// </summary>
    BoardPos ABoardPos;
    //Battle tutorial data
    private int _tutor58counter;

    public BattleLevelStrategy()
    {
        _actionWorker = new ZActionWorker();
        _enemyLogic = new BattleEnemyLogic();

        // Starts disabled and only gets a countdown if tutorial 58 has not yet been shown.
        _tutor58counter = -1;
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed("58"))
        {
            _tutor58counter = Consts.MOVES_TO_SHOW_TUTOR_58;
        }
    }

    /// <summary>
    /// Must remove exactly what OnInit added, or a torn-down strategy would keep handling battle
    /// events.
    /// </summary>
    public void OnUnInit()
    {
        EventManager.OnEndBattleTurn -= OnEndBattleTurn;
        EventManager.OnAtackAnimationComplete -= OnAtackAnimationComplete;
        EventManager.OnRestartBattleLevelConfirmClickedEvent -= OnRestartBattleLevelConfirmClickedEvent;
        EventManager.OnBattleWonMessageShowedEvent -= OnBattleWonMessageShowed;
    }

    public void OnInit(MatchBoard board)
    {
        // Every handler reads _board, so it is set before any subscription can fire.
        _board = board;
        _board.SetPlayerMadeMoveInBattle(false);

        EventManager.OnEndBattleTurn += OnEndBattleTurn;
        EventManager.OnAtackAnimationComplete += OnAtackAnimationComplete;
        EventManager.OnRestartBattleLevelConfirmClickedEvent += OnRestartBattleLevelConfirmClickedEvent;
        EventManager.OnBattleWonMessageShowedEvent += OnBattleWonMessageShowed;
    }

    void OnRestartBattleLevelConfirmClickedEvent(EventData e)
    {
        // Battle data is reset first so the progress update below reports the restarted values.
        // Both answers send isrestart, and only a decline also moves the camera back to PrevArea.
        _board.MatchBoardData.ActiveAreaData.BattleData.Restart();
        
        bool resurrect = (string)e.Data["result"] == "yes";
        if (resurrect)
        {
            var eventData2 = new EventData("OnUpdateBattleProgress");
            eventData2.Data["isrestart"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnUpdateBattleProgress(eventData2);
        }
        else
        {
            var eventData2 = new EventData("OnUpdateBattleProgress");
            eventData2.Data["isrestart"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnUpdateBattleProgress(eventData2);
            _board.MoveCameraToArea(_board.MatchBoardData.PrevArea, true, 1.0f, 0f, 0f);
        }
    }

    #region Battle Logic
    /// <summary>
    /// Any state other than GBS_Win is treated as a loss.
    /// </summary>
    private void FinishLevel(GameBoardState state)
    {
        if (state == GameBoardState.GBS_Win)
        {
            MusicManager.playSound("user wins battle");
            _board.MatchBoardData.ActiveAreaData.BattleData.Finished = true;

            EventData eventData = new EventData("OnChangeBoardUIEvent");

            //create fog
            BoardPos pos = _board.MatchBoardData.ActiveAreaData.Center;
            Cell cell = _board.GetCell(pos.x, pos.y);
            CreateFog(cell);
            ABoardPos = pos;

            // Board type becomes None before the UI event is built, so the event reports None.
            _board.MatchBoardData.ActiveAreaData.BoardType = BoardType.None;
            int type = cell.ChipsSet;

            eventData.Data["chipsSet"] = type;
            eventData.Data["UpdateBoardUI"] = true;
            eventData.Data["BoardType"] = _board.MatchBoardData.ActiveAreaData.BoardType;
            Singleton<GameManager>.Instance.EventManager.CallOnChangeBoardUIEvent(eventData);

            CallBattleWonWindow();

            // Only counts a win while the trophy is still incomplete.
            if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.WinXBattleLevels].Completed)
            {
                Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.WinXBattleLevels, 1, true);
            }
        }
        else
        {
            MusicManager.playSound("user lose battle");
            EventData eventData = new EventData("OnOpenFormNeededEvent");
            eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            eventData.Data["type"] = "confirm_replay_battle";
            eventData.Data["parameter"] = "battle";
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
        }
    }

    void CreateFog(Cell cell)
    {
        // The effect is parented to the cell, so a zero local position centers it on that cell.
        GameObject obj = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Match3/Board/BattleBlockedEffect", cell.gameObject, true, false);
        obj.transform.localPosition = new Vector3(0, 0, 0);
    }

    void OnBattleWonMessageShowed(EventData e)
    {
        // Gold is granted once the won message has been shown, not at the moment of victory.
        _board.SetBoardValue(BoardValueType.BVT_WonGold, Consts.GOLD_PER_BATTLE, 0, ABoardPos);
    }

    /// <summary>
    /// Opens the resurrect window with a battle flag set.
    /// </summary>
    void CallReplayWindow()
    {
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.RESURRECT_WINDOW;
        eventData.Data["battle"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    void CallBattleWonWindow()
    {
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        eventData.Data["type"] = "battle_won";
        eventData.Data["parameter"] = string.Empty;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    /// <summary>
    /// A player's attack hits the enemy meter and an enemy attack hits the player meter. The result
    /// is clamped at zero: an enemy meter of 10 hit for 15 gives -5, stored as 0, and the level is
    /// won. The progress update and board shake still run after a finish.
    /// </summary>
    private void OnAtackAnimationComplete(EventData e)
    {
        BattlePlayer player = (BattlePlayer)e.Data["atacker"];
        float damage = (float)e.Data["damage"];
        if (player == BattlePlayer.Player)
        {
            float meter = _board.MatchBoardData.ActiveAreaData.BattleData.EnemyMeter - damage;
            if (meter < 0)
            {
                meter = 0;
            }
            _board.MatchBoardData.ActiveAreaData.BattleData.EnemyMeter = meter;
            if (meter <= 0)
            {
                FinishLevel(GameBoardState.GBS_Win);
            }
        }
        else
        {
            float meter = _board.MatchBoardData.ActiveAreaData.BattleData.PlayerMeter - damage;
			if (meter < 0)
			{
				meter = 0;
			}
			_board.MatchBoardData.ActiveAreaData.BattleData.PlayerMeter = meter;
			if (meter <= 0)
			{
                FinishLevel(GameBoardState.GBS_Failed);
			}
        }

        EventData eventData2 = new EventData("OnUpdateBattleProgress");
        Singleton<GameManager>.Instance.EventManager.CallOnUpdateBattleProgress(eventData2);

        _board.BoardShaker.ShakeBoard(0.03f, 0.2f);
    }

    private void OnEndBattleTurn(EventData e)
    {
        // Turns stop being processed once the battle is finished.
        if (!_board.MatchBoardData.ActiveAreaData.BattleData.Finished)
        {
            // A skipped opponent move keeps the current side active. The flag is cleared so the
            // skip applies only once.
            if (_board.MatchBoardData.ActiveAreaData.BattleData.OpponentSkipsNextMove)
            {
                _board.SetPlayerMadeMoveInBattle(false);
                _board.MatchBoardData.ActiveAreaData.BattleData.OpponentSkipsNextMove = false;
                _board.MatchBoardData.ActiveAreaData.BattleData.NotAllowExit();
                if (_board.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer == BattlePlayer.Enemy)
                {
                    // The enemy acts again after a one-second delay.
                    LeanTween.delayedCall(1.0f, () => { MakeEnemyMatch(); });
                } else
                {
                    LeanTween.delayedCall(0.5f, () => { AllowExit(); });
                    if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed("56"))
                    {
                        Singleton<GameManager>.Instance.ShowTutorial("56", false);
                    }
                    // An extra player move resets the countdown, which puts off tutorial 58.
                    if (_tutor58counter > 0)
                    {
                        _tutor58counter = Consts.MOVES_TO_SHOW_TUTOR_58;
                    }
                }
            }
            else
            {
                // Only player turns count down. With a counter of 3, three player turns without a
                // qualifying match bring it to 0, and SwapPlayers then shows the tutorial.
                if (_board.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer == BattlePlayer.Player && _tutor58counter > 0)
                {
                    --_tutor58counter;
                }
                // The delay lets the turn's effects finish before the sides change.
                LeanTween.delayedCall(0.5f, () => { SwapPlayers(); });
            }
        }
    }

    private void AllowExit()
    {
        _board.MatchBoardData.ActiveAreaData.BattleData.AllowExit();
    }

    private void SwapPlayers()
    {
        // Reads battle data through the GameManager player rather than _board. Exit is allowed
        // when the player moves again.
        if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.IsPlayerMovesAgain())
        {
            Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.AllowExit();
        }

        // Enemy to player clears the made-move flag and allows exit. Player to enemy blocks exit
        // and starts the AI after one second.
        if (_board.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer == BattlePlayer.Enemy)
        {
            _board.SetPlayerMadeMoveInBattle(false);
            _board.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer = BattlePlayer.Player;
            _board.MatchBoardData.ActiveAreaData.BattleData.AllowExit();
            // Setting -1 before showing the tutorial means it can fire only once.
            if (_tutor58counter == 0)
            {
                _tutor58counter = -1;
                Singleton<GameManager>.Instance.ShowTutorial("58", false);
            }
        } else
        {
            _board.MatchBoardData.ActiveAreaData.BattleData.NotAllowExit();
            _board.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer = BattlePlayer.Enemy;
            LeanTween.delayedCall(1.0f, () => { MakeEnemyMatch(); });
        }

        // Sent after the swap, so it carries the new active player.
        var eventData = new EventData("OnChangeBattlePlayer");
        eventData.Data["Player"] = _board.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer;
		Singleton<GameManager>.Instance.EventManager.CallOnChangeBattlePlayer(eventData);
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        // Ignored outside battle boards.
        if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
        {
            if (type == RefreshType.RT_Humman && _tutor58counter > 0)
            {
                // Only human matches of 4 cells or of 7 or more reset the countdown. A match of 5
                // or 6 cells does not.
                if (aDellCell.Count == 4 || aDellCell.Count >= 7)
                {
                    if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer == BattlePlayer.Player)
                    {
                        _tutor58counter = Consts.MOVES_TO_SHOW_TUTOR_58;
                    }
                }
            }
            // Exit is blocked while the player has an extra move pending.
            if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.IsPlayerMovesAgain())
            {
                Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.NotAllowExit();
            }
        }
    }

    private void MakeEnemyMatch()
    {
        // Exit is closed for the whole time the AI makes its move.
        _board.MatchBoardData.ActiveAreaData.BattleData.NotAllowExit();
        _enemyLogic.MakeMove(_board);
    }
    #endregion

    public void Update(MatchBoard board, float dt)
    {
        _actionWorker.UpdateActions(dt);
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_CameraMovesToBoard)
        {
            // Recomputed on every camera arrival, so leaving a battle area turns it off.
            _active = _board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle;
            if (_active)
            {
                var eventData = new EventData("OnUpdateBattleProgress");
                Singleton<GameManager>.Instance.EventManager.CallOnUpdateBattleProgress(eventData);

                // Skill is copied before the pre-battle window reads it as the AI level.
                _enemyLogic.Skill = _board.MatchBoardData.ActiveAreaData.BattleData.EnemySkill;
                // The pre-battle window appears only on the first visit, one second after arrival.
                if (!_board.MatchBoardData.BattleWasVisited)
                {
                    Singleton<GameManager>.Instance.Player.MatchBoardData.BattleWasVisited = true;
                    LeanTween.delayedCall(1.0f, () => { ShowWindowBeforeBattle(); });
                }
            }
        }
        else if (type == BoardValueType.BVT_RestoreLevel)
        {
            // Recreates fog on every area whose battle is finished. Areas without BattleData are
            // skipped.
            foreach(var data in board.MatchBoardData.AreaData)
            {
                if (data.Value.BattleData != null && data.Value.BattleData.Finished)
                {
                    BoardPos pos = data.Value.Center;
                    Cell cell = _board.GetCell(pos.x, pos.y);
                    CreateFog(cell);
                }
            }
        }
    }

    void ShowWindowBeforeBattle()
    {
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.CAVE_BATTLE_WINDOW;
        eventData.Data["setting"] = "battle";
        // The advertised prize uses the same constant that OnBattleWonMessageShowed awards.
        eventData.Data["prize"] = Consts.GOLD_PER_BATTLE;
        eventData.Data["ailevel"] = _enemyLogic.Skill;

        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    /// <summary>
    /// Battle levels take no action on level completion.
    /// </summary>
    public void OnLevelComplete(MatchBoard board)
    {
        
    }
}

/// <summary>
/// Both lists are created empty and AreaIndex starts at 0, so callers can add to them at once.
/// </summary>
public class ItemPlacingBatchData
{
	public int AreaIndex;
	public List<PutItemData> ItemsList;
	public List<Cell> CellsList;

	public ItemPlacingBatchData()
	{
        CellsList = new List<Cell>();
		ItemsList = new List<PutItemData>();
        AreaIndex = 0;
	}
}
