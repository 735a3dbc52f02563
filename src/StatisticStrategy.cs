/*
 * Drives the end of a match-3 level and its statistics. OnInit counts the goal tiles, bars, chains
 * and crates on the board, both board-wide and per area. OnSetValue reacts to board values. Any of
 * the three win values marks the level won once, pushes session statistics and then waits until
 * the statistic window can open. Out-of-moves fails the board and asks for a lose or resurrect
 * window. No-more-moves either fails a challenge board or schedules a reshuffle on _worker, which
 * only advances through Update. Window requests go out as OnOpenFormNeededEvent data through the
 * game's EventManager.
 */
using System.Collections.Generic;

public class StatisticStrategy : IBoardStrategy
{
    #region Static & constants
    #endregion Static & constants

    #region Fields

    /// <summary>
    /// Holds timed actions, currently only the delayed reshuffle. They run only while the board
    /// keeps calling Update on this strategy.
    /// </summary>
    private ZActionWorker _worker;
    private MatchBoard _board;
    /// <summary>
    /// Latch set on the first win value. Later win values of any of the three types are ignored, so
    /// LevelsCompleted, AdShowLevelCounter and the statistic window each happen at most once per
    /// strategy instance.
    /// </summary>
    private bool _statisticWindowShowed;

    #endregion Fields

    #region Basic

    public StatisticStrategy()
    {
        _worker = new ZActionWorker();
        _statisticWindowShowed = false;
    }

    #endregion

    #region IBoardStrategy

    public void OnUnInit()
    {

    }

    public void OnInit(MatchBoard board)
    {
        // The counting uses only the board passed in, so it does not depend on _board being
        // assigned first.
        CalculateTilesToClearCount(board);
        _board = board;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {

    }

    public void Update(MatchBoard board, float dt)
    {
        _worker.UpdateActions(dt);
    }

    /// <summary>
    /// Does nothing when ActivePowerUp is None. Otherwise it breaks every action in the board's
    /// power-up worker before detaching that power-up's cursor. It reads _board, so OnInit must
    /// have run.
    /// </summary>
    private void HidePowerupCursor()
    {
        if (_board.ActivePowerUp != GameData.PowerUpType.None)
        {
            foreach (ZAction action in _board.PowerUpWorker.GetAAction())
            {
                action.Break();
            }

            PowerUpsBase.DetachPowerUpCursor(_board.ActivePowerUp);
        }
    }
    
    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        // The three win value types share one path. The value, id and position arguments are not
        // used for any of them.
        if (type == BoardValueType.BVT_AllLevelStuffCleared ||
            type == BoardValueType.BVT_AllChipsCleared ||
            type == BoardValueType.BVT_BattleLevelFinished)
        {
            if (!_statisticWindowShowed)
            {
                HidePowerupCursor();

                BindStatisticToServerStats();
                Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "1");

                Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;
                Singleton<GameManager>.Instance.Player.AdShowLevelCounter++;
                board.BoardState = GameBoardState.GBS_Win;

                // LevelsCompleted only counts up when RestoreLevelNumberAfterLevelList is 0. Any
                // other value skips the increment.
                if (Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0)
                {
                    Singleton<GameManager>.Instance.Settings.User.LevelsCompleted++;
                }

                _statisticWindowShowed = true;

                // May not open anything right away. See TryOpenLevelStatistic for its retry loop.
                TryOpenLevelStatistic();
            }
        }

        // There is no latch here, so every out-of-moves value repeats this work. Both branches set
        // GBS_Failed and pass the board along with the form. The player's gold total against
        // Consts.RESSURECT_PRICE picks the form. For example, gold one below the price opens
        // LOOSE_WINDOW, while gold equal to the price opens RESURRECT_WINDOW.
        if (type == BoardValueType.BVT_OutOfMoves)
        {
            HidePowerupCursor();
            Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = false;
            Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "-1");
            BindStatisticToServerStats();
            if (Singleton<GameManager>.Instance.Player.GetGoldCountGlobal() < Consts.RESSURECT_PRICE)
            {
                board.BoardState = GameBoardState.GBS_Failed;

                EventData edata = new EventData("OnOpenFormNeededEvent");
                edata.Data["form"] = UIConsts.FORM_ID.LOOSE_WINDOW;
                edata.Data["board"] = board;
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(edata);
            }
            else
            {
                board.BoardState = GameBoardState.GBS_Failed;

                EventData edata = new EventData("OnOpenFormNeededEvent");
                edata.Data["form"] = UIConsts.FORM_ID.RESURRECT_WINDOW;
                edata.Data["board"] = board;
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(edata);
            }
        }

        // Challenge boards end as failed, and their form request carries no board. All other board
        // types get a reshuffle instead.
        if (type == BoardValueType.BVT_NoMoreMove)
        {
            HidePowerupCursor();

            if (board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Challenge)
            {
                board.BoardState = GameBoardState.GBS_Failed;
                EventData edata = new EventData("OnOpenFormNeededEvent");
                edata.Data["form"] = UIConsts.FORM_ID.NOMOVE_WINDOW;
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(edata);
            }
            else
            {
                // Input is paused before the animation form opens, so no move can be made while
                // the reshuffle is pending.
                board.PauseType = BoardPauseType.BPT_Input;

                EventData edata = new EventData("OnOpenFormNeededEvent");
                edata.Data["form"] = UIConsts.FORM_ID.RESHUFFLE_ANIMATION;
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(edata);

                // The reshuffle fires 1.0 second later through _worker, which only runs while
                // Update keeps being called.
                _worker.AddParalelAction(new ExecuteAction(delegate {
                    board.Reshuffle();
                }, 1.0f));
            }
        }

        if (type == BoardValueType.BVT_SaveLevel)
        {
            
        }
        else if (type == BoardValueType.BVT_RestoreLevel)
        {
            
        }
    }

    

    #endregion IBoardStrategy

    #region Statistic Window

    /// <summary>
    /// Polls until the screen is free. If any window is open, or an item is still flying to the
    /// inventory, it schedules itself again 0.1 seconds later and repeats until both are clear.
    /// Then it asks for the challenge statistic window when the current scene is MATCH3_CHALLANGE,
    /// or the normal statistic window otherwise. It also plays the completion sound and stops board
    /// updates.
    /// </summary>
    private void TryOpenLevelStatistic()
    {
        if (!Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() && !_board.MatchBoardData.FlyingItemToInventory)
        {
            EventData edata = new EventData("OnOpenFormNeededEvent");
            edata.Data["form"] = Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3_CHALLANGE ? UIConsts.FORM_ID.CHALLENGE_STATISTIC_WINDOW : UIConsts.FORM_ID.STATISTIC_WINDOW;
            edata.Data["giveMoveBonus"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(edata);

            MusicManager.playSound("level_complete");

            // disable board
            _board.DoNotUpdate = true;
        }
        else
        {
            // The retry is scheduled on the main camera's game object, so it depends on
            // Camera.main existing at each retry.
            LeanTween.delayedCall(UnityEngine.Camera.main.gameObject, 0.1f, delegate
            {
                TryOpenLevelStatistic();
            });
        }
    }

    #endregion

    #region Custom countings

    /// <summary>
    /// Scans every cell and skips null cells and cells whose AreaIndex has no AreaData entry. Each
    /// counted item raises both the board-wide BadgeStatistic and that area's BadgeStatistic. The
    /// counters are added to, not reset, here. Level tiles are counted in every area. Iron bars,
    /// chains and crates are counted only outside Cave areas.
    /// </summary>
    private void CalculateTilesToClearCount(MatchBoard board)
    {
        // Level Tiles - need to clear them
        //		- No related blocker on the Tile
        //		- Tile with related blocker (which can be removed when tile is cleared)
        // Iron Bars - need to clear them
        //		- Bar with related blocker (which can be removed when tile is cleared)
        // Chains - need to clear them
        //		- Bar with related blocker (which can be removed when tile is cleared)

        for (int i = 0; i < board.BoardSize.x; ++i)
        {
            for (int j = 0; j < board.BoardSize.y; ++j)
            {
                Cell cell = board.GetCell(i, j);

                if (cell != null && board.MatchBoardData.AreaData.ContainsKey(cell.AreaIndex))
                {
                    if (cell.TileType == TileType.TT_LevelTile ||
                        (cell.ContainsUnderBlockerTile && cell.UnderBlockerTileType == TileType.TT_LevelTile))
                    {
                        board.MatchBoardData.BadgeStatistic.TotalLevelTiles++;
                        board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.TotalLevelTiles++;
                    }

                    if (board.MatchBoardData.AreaData[cell.AreaIndex].BoardType != BoardType.Cave)
                    {
                        // Sometimes crate can have underblocker on it AND\OR overblocker on it. Dont increase Badge count for these situations.
                        if (cell.CellType == CellType.CT_IronBars)
                        {
                            board.MatchBoardData.BadgeStatistic.TotalIronBars++;
                            board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.TotalIronBars++;
                        }

                        if (cell.Chain > 0)
                        {
                            // Chains add their depth, not just one. A cell with Chain 3 adds 3 to
                            // both TotalChains counters.
                            board.MatchBoardData.BadgeStatistic.TotalChains += cell.Chain;
                            board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.TotalChains += cell.Chain;
                        }

                        // A cell counts as at most one crate. Either its tile type and its
                        // CT_Crate cell type match, or, failing that, its blocker object's type
                        // matches. The else-if keeps a cell from being counted by both checks.
                        if ((cell.TileType == TileType.TT_Crate || cell.TileType == TileType.TT_Dirt || cell.TileType == TileType.TT_TopDirt) &&
                            (cell.CellType == CellType.CT_Crate))
                        {
                            board.MatchBoardData.BadgeStatistic.TotalCrates++;
                            board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.TotalCrates++;
                        }
                        else if (cell.BlockerGameObject != null)
                        {
                            // Expects every blocker object to carry a Blocker component.
                            TileType blockerType = cell.BlockerGameObject.GetComponent<Blocker>().BlockerType;
                            if (blockerType == TileType.TT_Crate || blockerType == TileType.TT_Dirt || blockerType == TileType.TT_TopDirt)
                            {
                                board.MatchBoardData.BadgeStatistic.TotalCrates++;
                                board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.TotalCrates++;
                            }
                        }
                    }
                }
            }
        }
    }

    #endregion Custom countings

    #region ZLogged
    
    public void OnLevelComplete(MatchBoard board)
    {
        
    }

    #endregion

    /// <summary>
    /// Reads the player's MatchBoardData rather than the strategy's board, and writes each value to
    /// the server session as a string. ttTiles and ctTiles are always sent as "0". usedPowerup is
    /// the number of entries in UsedPowerupsHistory.
    /// </summary>
    private void BindStatisticToServerStats()
    {
        MatchLevelData matchLevelData = Singleton<GameManager>.Instance.Player.MatchBoardData;

        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("user", Singleton<GameManager>.Instance.Player.Name);
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttLeveltiles", matchLevelData.BadgeStatistic.TotalLevelTiles.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctLeveltiles", matchLevelData.BadgeStatistic.ClearedLevelTiles.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttTiles", "0");
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctTiles", "0");
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttItems", matchLevelData.BadgeStatistic.TotalItems.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctItems", matchLevelData.BadgeStatistic.CollectedItems.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttStoneItems", matchLevelData.BadgeStatistic.ItemsInStonesTotal.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctStoneItems", matchLevelData.BadgeStatistic.ItemsInStonesCollected.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("movesUsed", matchLevelData.MovesUsed.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("scores", matchLevelData.Scores.StarPoints.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttRV", matchLevelData.BadgeStatistic.ResourceVeinsTotal.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctRV", matchLevelData.BadgeStatistic.ResourceVeinsDepleted.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttTC", matchLevelData.BadgeStatistic.TrasureChestsTotal.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctTC", matchLevelData.BadgeStatistic.TrasureChestsOpened.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match3", matchLevelData.Match3.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match4", matchLevelData.Match4.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match5", matchLevelData.Match5.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match6", matchLevelData.Match6.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match7", matchLevelData.Match7.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("usedPowerup", matchLevelData.UsedPowerupsHistory.Count.ToString());
    }
}
