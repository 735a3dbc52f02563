/*
 * Gives the player 20 extra moves within a fixed 0.6 s lifetime. `Start` raises a move-change
 * event flagged `UsePowerUpEffect` and queues `GiveMoves` at 0.5 s. `Update` completes after 0.6
 * s, and `End` reports the power-up as used and plays its sound.
 */
using UnityEngine;

public class Boots : PowerUpsBase
{
    private float _time;
    private float _endTime;
    private ZActionWorker _worker;

    public Boots()
    {
        _time = 0.0f;
        _endTime = 0.6f;
        _worker = new ZActionWorker();
    }

    public override void Start()
    {
        base.Start();
        _worker.AddAction(new ExecuteAction(() =>
        {
            GiveMoves();
        }, 0.5f));

        EventData ev = new EventData("OnChangeMovesEvent");
        ev.Data["UsePowerUpEffect"] = true;

        GameManager.Instance.EventManager.CallOnChangeMovesEvent(ev);
    }

    public override void End()
    {
        base.End();

        EventData ev = new EventData("OnPowerUpUsedEvent");
        ev.Data["type"] = (int)_type;
        GameManager.Instance.EventManager.CallOnPowerUpUsedEvent(ev);

        MusicManager.playSound("use_boots_power-up");
    }

    public override void Update(float dt)
    {
        _time += dt;

        // The worker is only advanced while `_time` is at most 0.6 s. The 0.5 s `GiveMoves` action
        // must therefore fall inside that window, or the moves are never given.
        if (_time > _endTime)
        {
            SetComplete();
        }
        else
        {
            _worker.UpdateActions(dt);
        }
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    private void GiveMoves()
    {
        // Writes straight into the player's board data. The event that follows carries no effect
        // flag, unlike the one in `Start`.
        GameManager.Instance.Player.MatchBoardData.MoveCount += 20;

        EventData ev1 = new EventData("OnChangeMovesEvent");
        GameManager.Instance.EventManager.CallOnChangeMovesEvent(ev1);
    }
}
