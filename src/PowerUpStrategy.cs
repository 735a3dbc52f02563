/*
 * Connects power-up selection, instant-charge items and clicks on the board. OnInit subscribes
 * four EventManager handlers, and OnUnInit removes them. Selecting or clicking a power-up sets the
 * board's ActivePowerUp and switches it to BoardMousePowerUpState. ReturnPowerUp reverses this,
 * restores the matching mouse state and raises OnPowerUpDropedOnFieldEvent. When a power-up is
 * collected or the camera moves to a board, CheckForUsablePowerUps fires owned instant items that
 * have a target on the field. It starts the item animation, and the after-animation event then
 * queues the power-up through Use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpStrategy : IBoardStrategy
{
    private MatchBoard _board;
    /// <summary>
    /// Seconds since the last power-up click started. UI clicks within 0.1 seconds of that do not
    /// return the power-up.
    /// </summary>
    private float _clickedPowerupTimer;

    public PowerUpStrategy()
    {
    }
    public void OnUnInit()
    {
        // Removing with a new delegate still works because C# delegates compare equal when their
        // target and method match. This undoes what OnInit added.
        EventManager.OnUsePowerupAfterItemAnimEvent -= new EventController.MethodContainer(this.OnUsePowerupAfterItemAnimEvent);
        EventManager.OnPowerUpClickedEvent -= new EventController.MethodContainer(this.OnPowerUpClickedEvent);
        EventManager.OnPowerUpSelectedEvent -= new EventController.MethodContainer(this.OnPowerUpSelectedEvent);
        EventManager.OnTutorialWindowClosedEvent -= new EventController.MethodContainer(this.OnTutorialWindowClosed);
    }
    public void OnInit(MatchBoard board)
    {

        EventManager.OnUsePowerupAfterItemAnimEvent += new EventController.MethodContainer(this.OnUsePowerupAfterItemAnimEvent);
        EventManager.OnPowerUpClickedEvent += new EventController.MethodContainer(this.OnPowerUpClickedEvent);
        EventManager.OnPowerUpSelectedEvent += new EventController.MethodContainer(this.OnPowerUpSelectedEvent);
        EventManager.OnTutorialWindowClosedEvent += new EventController.MethodContainer(this.OnTutorialWindowClosed);



        _clickedPowerupTimer = 0.0f;
        _board = board;
    }
    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    private void OnUsePowerupAfterItemAnimEvent(EventData e) {
        // The event data must hold the item name under "instaPowerupItem". It is turned into an
        // item type and then into its power-up.
        string text = (string)e.Data["instaPowerupItem"];
        GameData.ItemType inventoryItemFromString = GameData.GetInventoryItemFromString(text);
        GameData.PowerUpType powerUpForInsta = MatchHelperTools.GetPowerUpForInsta(inventoryItemFromString);
        this.Use(powerUpForInsta);
    }

    private bool IsFieldContainsSpiderWebs()
    {
        Vector4 activeRect = _board.ActiveRect;

        // Only the inside of the active rectangle is scanned, leaving out its outer rows and
        // columns. With x running from 0 to 8, only 1 to 7 is checked. Returns at the first web
        // found.
        for (int y = (int)activeRect.y + 1; y < activeRect.w; ++y)
        {
            for (int x = (int)activeRect.x + 1; x < activeRect.z; ++x)
            {
                Cell cell = _board.GetCell(x, y);
                if (cell != null && cell.CellType == CellType.CT_SpiderWeb)
                {
                    return true;
                }
            }
        }

        return false;
    }
    private bool IsFieldContainsIcePieces()
    {
        Vector4 activeRect = _board.ActiveRect;

        // Uses the same inner-rectangle scan as the web check, but looks for iced cells.
        for (int y = (int)activeRect.y + 1; y < activeRect.w; ++y)
        {
            for (int x = (int)activeRect.x + 1; x < activeRect.z; ++x)
            {
                Cell cell = _board.GetCell(x, y);
                if (cell != null && cell.IsIce())
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void PlayUseItemAnimation(string itemName)
    {
        EventData d = new EventData("OnObstacleItemUsedEvent");
        d.Data["itemName"] = itemName;
        // Marks the item-used event as started by a power-up. The power-up itself runs later, from
        // OnUsePowerupAfterItemAnimEvent.
        d.Data["handled_by_powerup"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemUsedEvent(d);
    }
    private void Use(GameData.PowerUpType powerType)
    {
        // Instant power-ups are created at BoardPos.Zero and run alongside the other actions in
        // PowerUpWorker.
        PowerUpsBase powerUp = PowerUpsBase.Create(powerType, BoardPos.Zero, _board);
        _board.PowerUpWorker.AddParalelAction(powerUp);
    }

    public void Update(MatchBoard board, float dt)
    {
        // Adds Unity's frame time instead of the dt argument.
        _clickedPowerupTimer += Time.deltaTime;
    }

    public void CheckForUsablePowerUps()
    {
        foreach (KeyValuePair<GameData.ItemType, int> pair in Singleton<GameManager>.Instance.Player.ObstacleItems)
        {
            // Only items the player owns at least one of are considered.
            if (pair.Value > 0)
            {
                string itemStr = GameData.GetStringFromInventoryItem(pair.Key);
                if (BoardItemsStrategy.IsInstaCharge(itemStr))
                {
                    GameData.PowerUpType type = MatchHelperTools.GetPowerUpForInsta(pair.Key);
                    if (type == GameData.PowerUpType.Tornado)
                    {
                        // A Tornado item fires only when the active field has spider webs, and a
                        // Fire item only when it has ice. Any other instant power-up type is
                        // ignored here.
                        if (IsFieldContainsSpiderWebs())
                        {
                            // Setting IsPowerupWorks also blocks portal clicks in PortalStrategy
                            // until it is cleared.
                            _board.MatchBoardData.IsPowerupWorks = true;
                            PlayUseItemAnimation(itemStr);
                        }
                    }
                    else if (type == GameData.PowerUpType.Fire)
                    {
                        if (IsFieldContainsIcePieces())
                        {
                            _board.MatchBoardData.IsPowerupWorks = true;
                            PlayUseItemAnimation(itemStr);
                        }
                    }
                }
                else if (pair.Key == GameData.ItemType.treasure_map) {
                    // An owned treasure map asks the board to collect a portal gem, which
                    // PortalStrategy treats as a forced collection.
                    _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem);
                }
            }
        }
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_PowerUpCollected || type == BoardValueType.BVT_CameraMovesToBoard)
        {
            CheckForUsablePowerUps();
        }
        // The 0.1-second guard keeps the click that picked a power-up from returning it straight
        // away.
        if ((type == BoardValueType.BVT_OnUIClicked || type == BoardValueType.BVT_ReturnPowerUp) && _clickedPowerupTimer > 0.1f)
        {
            ReturnPowerUp();
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    private void ReturnPowerUp() {
        //10.0 hack
        if (BombPowerUpDock._tutor_8_state == 2)
            return;

        GameData.PowerUpType saveActivePU = _board.ActivePowerUp;

        if (saveActivePU != GameData.PowerUpType.None) {
            bool morn_used = false;

            // For Morningstar, the first queued Morningstar action decides the outcome. If it has
            // already been used, nothing is returned. Otherwise it is broken.
            if (saveActivePU == GameData.PowerUpType.Morningstar) {
                foreach (PowerUpsBase bonus in this._board.PowerUpWorker.GetAAction()) {
                    if (bonus.GetPowerUpType() == GameData.PowerUpType.Morningstar) {
                        MorningStar morn = (MorningStar)bonus;
                        morn_used = morn.IsUsed;
                        if (!morn_used) {
                            morn.Break();
                        }
                        break;
                    }
                }

                if (morn_used) {
                    return;
                }
            }

            // 10.0 - HACK!!!
            if (saveActivePU == GameData.PowerUpType.Morningstar && !morn_used) {
                Singleton<GameManager>.Instance.Player.PowerUpCounter[saveActivePU]++;

                EventData dataUpd = new EventData("OnPowerUpChangedEvent");
                Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(dataUpd);
            }
            // ---

            PowerUpsBase.DetachPowerUpCursor(saveActivePU);
            _board.ActivePowerUp = GameData.PowerUpType.None;

            // The old mouse state is destroyed before being replaced, so the board goes back to
            // normal matching.
            _board.MouseState.OnDestroy();
            _board.MouseState = new BoardMouseMatchingState(_board);

            bool waitForMouseUp = true;
            EventData data = new EventData("OnPowerUpDropedOnFieldEvent");
            data.Data["type"] = (int)saveActivePU;
            // waitformouseup is always true here, and it goes out with the returned power-up type.
            data.Data["waitformouseup"] = waitForMouseUp;
            Singleton<GameManager>.Instance.EventManager.CallOnPowerUpDropedOnFieldEvent(data);
        }
    }

    private void OnPowerUpSelectedEvent(EventData e)
    {
        GameData.PowerUpType type = (GameData.PowerUpType)e.Data["type"];
        _board.ActivePowerUp = type;
        // A power-up chosen by selection is not dragged and gets no cursor icon, unlike one picked
        // by a click.
        _board.IsPowerupDragging = false;
        _board.MouseState = new BoardMousePowerUpState(_board);
    }
    private void OnPowerUpClickedEvent(EventData e)
    {
        // 10.0 HACK (FOR MORNISTAR)
        if (_board.ActivePowerUp != GameData.PowerUpType.None) {
            // Clicking a power-up while one is active returns the active one instead of starting
            // another.
            ReturnPowerUp();
        }
        else {
            _clickedPowerupTimer = 0.0f;

            GameData.PowerUpType type = (GameData.PowerUpType)e.Data["type"];
            // The indexer throws if the XML data has no entry for this type.
            PowerUpData powerUpData = Singleton<GameManager>.Instance.GameData.XMLPowerUpData[type];

            if (_board.ActivePowerUp == GameData.PowerUpType.Morningstar && powerUpData.AttachIconToCursor) {
                return;
            }
        
            // AttachIconToCursor and RunWithoutClick are checked separately, so a power-up with
            // both flags both takes the cursor and is queued at once.
            if (powerUpData.AttachIconToCursor)
            {
                PowerUpsBase.AttachPowerUpCursor(powerUpData.Type);
                _board.ActivePowerUp = powerUpData.Type;
                _board.IsPowerupDragging = true;
                _board.MouseState = new BoardMousePowerUpState(_board);
            }
            if (powerUpData.RunWithoutClick)
            {
                PowerUpsBase powerUp = PowerUpsBase.Create(powerUpData.Type, BoardPos.Zero, _board);

                // The power-up is queued only if Create returned one and CanRunBonus allows it.
                if (powerUp != null && powerUp.CanRunBonus()) {
                    _board.PowerUpWorker.AddParalelAction(powerUp);
                }
            }
        }
    }
    private void OnTutorialWindowClosed(EventData e)
    {
    }
}
