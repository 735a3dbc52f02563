/*
 * A power-up that clears the spider webs in the active area. Start collects and locks every
 * spider-web cell, spawns a wind effect and schedules a tremble for each cell after a random
 * delay. Update runs until Duration passes: each trembling web shakes harder over time, and when
 * its tremble ends it scores, flies off and collects any hidden item. End turns the collected web
 * cells back into normal unlocked cells, schedules a refresh, reports the use and clears
 * IsPowerupWorks.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindData
{
    /// <summary>
    /// Seconds since this cell's tremble started; it drives the strength ramp in Update.
    /// </summary>
    public float Timer;
    public CellTremble Tremble;

    public WindData()
    {
        Timer = 0;
    }
}

public class Tornado : PowerUpsBase
{
    public static float Duration = 4f;
    private float _time;

    private List<Cell> _cells;
    private ZActionWorker _worker;
    /// <summary>
    /// An entry is added only when a cell's delayed tremble starts.
    /// </summary>
    private Dictionary<Cell, WindData> _windDatas;
    private static float BLOCKER_SHAKE_STRENGTH = 0.06f;
    private static float BLOCKER_SHAKE_TIME = 1.0f;

    public Tornado()
    {
        _time = 0;
        _cells = new List<Cell>();
        _worker = new ZActionWorker();
        _windDatas = new Dictionary<Cell, WindData>();
    }
    
    public override void Start()
    {
        base.Start();

        // Saved for the delayed refresh in End.
        BoardArea = _board.MatchBoardData.ActiveArea;
        // ActiveRect bounds are inclusive: x,y are the minimum and z,w the maximum.
        for (int y = (int)_board.ActiveRect.y; y <= _board.ActiveRect.w; y++)
        {
            for (int x = (int)_board.ActiveRect.x; x <= _board.ActiveRect.z; x++)
            {
                Cell tc = _board.GetCell(x, y);
                if (tc != null && tc.CellType == CellType.CT_SpiderWeb)
                {
                    _cells.Add(tc);
                }
            }
        }

        // G2 - влетающий ветер
        GameObject windFram = MatchAnimFabrik.InstantiateBoardEffect("WindPowerup", _board.EffectsContainer);
        // Half the design resolution with y negated, taken from the board position and converted
        // to world units; the effect is destroyed after 5 s.
        Vector3 wind_pos = UIConsts.DESIGN_RESOLUTION / 2;
        wind_pos.y *= -1;
        windFram.transform.position = ( _board.GetBoardPos() - wind_pos ) / 100;
        GameObject.Destroy(windFram, 5);	
		
		for (int i = 0; i < _cells.Count; ++i)
		{
            Cell cell = _cells[i];
			if ( cell != null )
			{
	            cell.Locked = true;

                // Each lambda captures its own loop-local cell; the delay is random between 0.2 s
                // and 2 s.
                _worker.AddParalelAction(new ExecuteAction(() => { StartTremblingAndFly(cell); }, Random.Range(0.2f, 2.0f)));
			}
        }

        MusicManager.playSound("tornado");
    }

	public override void End()
	{
        _windDatas.Clear();

		// Any collected cell still typed as a spider web becomes a normal, enabled, unlocked cell,
		// whether or not its web has flown yet.
		foreach (Cell cell in _cells)
		{
			if (cell.CellType == CellType.CT_SpiderWeb)
			{
				Object.Destroy(cell.BlockerGameObject);
				cell.BlockerGameObject = null;
				cell.Locked = false;
				cell.Enabled = true;
				cell.CellType = CellType.CT_Normal;
			}
		}
		// The refresh of the saved area is delayed 0.25 s.
		_board.AddParalelAction(new ExecuteAction(() => { _board.SetMustRefresh(BoardArea, RefreshType.RT_Normal); }, 0.25f));

		_board.SetBoardValue(BoardValueType.BVT_EndBonus, 3, 0, BoardPos.Zero); // UI
		_cells.Clear();

        EventData evt = new EventData("OnPowerUpUsedEvent");
        evt.Data["type"] = (int)_type;
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(evt);

		// Removes this power-up from the tracked list.
		base.End();

		_board.MatchBoardData.IsPowerupWorks = false;
	}

	public override void Update(float dt)
	{		
		_time += dt;
        // Past Duration the power-up completes without another update, and End handles the webs
        // still pending.
        if (_time > Duration)
        {
            SetComplete();
            return;
        }
        
        _worker.UpdateActions(dt);

        foreach(KeyValuePair<Cell, WindData> pair in _windDatas)
        {
            Cell cell = pair.Key;
            WindData windData = pair.Value;

            // Skips finished trembles and cells whose web object is already gone.
            if (windData.Tremble.IsDone() == false && cell.BlockerGameObject != null)
            {
                windData.Timer += dt;
                
                // Strength ramps up linearly with time: at 0.5 s, k = 0.5 and the strength is
                // 0.03.
                float k = windData.Timer / BLOCKER_SHAKE_TIME;

                windData.Tremble.SetStrength(BLOCKER_SHAKE_STRENGTH * k);
                windData.Tremble.Update(dt);

                GameObject webObject = cell.BlockerGameObject;

                // Runs once per cell, because a finished tremble is skipped on later frames.
                if (windData.Tremble.IsDone())
                {
                    SpriteRenderer webSpriteRenderer = webObject.GetComponent<SpriteRenderer>();
                    if (webSpriteRenderer)
                    {
                        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);
                        
                        webSpriteRenderer.sortingLayerName = Consts.SORTING_LAYER_TOPEFFECTS;
                        webObject.transform.localPosition = Vector3.zero;
                        
                        _board.BoardShaker.ShakeBoard(0.01f, 0.1f);
                        
                                                
                        // The web moves 12 units along local x over 0.7 s and is then destroyed,
                        // while it rotates a random 5 to 180 degrees over 1 s.
                        LeanTween.moveLocal(webObject, new Vector3(12,0,0), 0.7f).setEase(LeanTweenType.easeInOutSine).setOnComplete(
                            () => {
                                GameObject.Destroy(cell.BlockerGameObject);
                                cell.BlockerGameObject = null;
                            }
                        );
                        LeanTween.rotateAroundLocal(webObject, new Vector3(0, 0, 1), Random.Range(5f, 180f), 1);
                        
                        if (cell.HiddenItem != GameData.ItemType.None)
                            _board.SetBoardValue(BoardValueType.BVT_CollectItem, 0, 0, cell.BoardPos);
                    }
                    
                }
                else
                {
                    // While trembling, the web is placed at the tremble's current offset.
                    webObject.transform.localPosition = windData.Tremble.Offset;                
                }
            }
        }
	}
    
    public override bool CanRunBonus()
    {
        return true;
    }
    
    void StartTremblingAndFly(Cell cell)
    {
        WindData data = new WindData();
        CellTremble tremble = new CellTremble();

        data.Tremble = tremble;

        // The indexer overwrites any earlier entry for the same cell.
        _windDatas[cell] = data;

        data.Tremble.StartTremble(BLOCKER_SHAKE_STRENGTH, 0.7f);
    }

}
