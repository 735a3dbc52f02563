/*
 * Animates one chip falling from a source cell into a target cell as a ZAction, driven through
 * Start, repeated Update calls and then End. Start moves the chip into the target cell, clears the
 * source, locks the target and shifts the chip back toward its old spot. Update eases that shift
 * to zero over FALL_TIME. End unlocks the cell and queues follow-up board work.
 */
using UnityEngine;


public class FallCellAction : ZAction
{
    /// <summary>
    /// Shared by all instances: raised in Start and lowered in End, so it counts falls that are
    /// still in flight.
    /// </summary>
    public static int FallCount;
    private float _time;

    public static float FALL_TIME = 0.3f;
    private float _endTime;
    private MatchBoard _board;
    private Cell _cellTo;
    private Cell _cellFrom;
    private bool _breaked;
    /// <summary>
    /// Starting local offset of the chip relative to its new cell; Update scales it from full size
    /// down to zero.
    /// </summary>
    private Vector2 _offset;
    private string _prevSortingLayer;
    private bool _isFlipped;

    public FallCellAction(MatchBoard board, Cell cell1, Cell cell2)
    {
        BoardArea = cell1.AreaIndex;
        _cellFrom = cell1;
        _cellTo = cell2;
        _time = 0;
        _endTime = FALL_TIME;
        _board = board;
        _breaked = false;
        // The flip setting is read once here, so a change during the fall does not affect this
        // animation.
        _isFlipped = Singleton<GameManager>.Instance.Player.FlippedLevel;
    }

    /// <summary>
    /// Walks the whole child hierarchy depth-first, so every nested renderer of the chip moves to
    /// the layer, not only the root.
    /// </summary>
    public void SetSortingLayerRecursively(GameObject obj, string sortingLayer) {
        Renderer renderer = obj.GetComponent<Renderer> ();
        if (renderer != null) {
            renderer.sortingLayerName = sortingLayer;
        }
        
        foreach (Transform child in obj.transform) {
            SetSortingLayerRecursively(child.gameObject, sortingLayer);
        }
    }

    public override void Start()
    {
        _cellTo.SwapChip(_cellFrom);
        // Example: a source at screen (100,200) and a target at (100,300) give (0,-100)/100 =
        // (0,-1); negating y makes (0,1), so the chip starts one unit away in local space.
        _offset = (_cellFrom.GetScreenPosition() - _cellTo.GetScreenPosition())/100;
        _offset.y *= -1;
        _cellTo.ChipGameObject.transform.localPosition = _offset;
        _cellFrom.ChipType = ChipType.None;
        _cellFrom.UpdateChipObject();
        _cellTo.Locked = true;
        _cellTo.FallingIntoThisCell = true;
        FallCount++;
        // While falling, the chip draws on a separate sorting layer; End puts it back on the
        // normal chip layer.
        SetSortingLayerRecursively(_cellTo.ChipGameObject, Consts.SORTING_LAYER_NEWFALLINGCHIPS);
    }

    //runs as the action has finished
    public override void End()
    {
        if (_cellTo != null)
        {
            if (_cellTo.ChipGameObject != null) {
                SetSortingLayerRecursively(_cellTo.ChipGameObject, Consts.SORTING_LAYER_CHIPS);
            }

            _cellTo.Locked = false;

            _cellTo.FallingIntoThisCell = false;
            
            // The squeeze effect is skipped for gems and while the board is unloading; gems
            // instead raise a board flag for a gem check.
            if (!_breaked && !_cellTo.IsGem() && _board.BoardState != GameBoardState.GBS_Unloading)
            {
                _board.AddParalelAction(new SqueezeChipAction(_board, _cellTo));
            }

            if (_cellTo.IsGem())
            {
                _board.SetBoardValue(BoardValueType.BVT_CheckGems);
            }

            if (_cellTo.IsGemBlockerKey())
            {
                _board.SetBoardValue(BoardValueType.BVT_CheckGemBlockerKey);
            }

            // Clearing the references makes a second End skip this block.
            _cellTo = null;
            _cellFrom = null;
            _board.SetMustRefresh(BoardArea, RefreshType.RT_Normal);
        }
        FallCount--;
    }

    public override void Update(float dt)
    {
        _time += dt;
        // Normalized progress over FALL_TIME, clamped to 1 on the frame that completes; that frame
        // still runs the positioning below, so the chip lands exactly at offset zero.
        float s = _time / _endTime;
        if (s >= 1)
        {
            s = 1;
            SetComplete();
        }
        // Ease-in curve: progress 0 gives 0, 0.5 gives sin(-π/4)+1 ≈ 0.293, and 1 gives 1, so the
        // chip starts slowly and speeds up.
        s = Mathf.Sin(s * Mathf.PI / 2 - Mathf.PI / 2) + 1;
        if (_cellTo != null && _cellTo.ChipGameObject != null)
        {
            // On flipped levels the horizontal offset is mirrored, so diagonal falls match the
            // mirrored board.
            if (_isFlipped) {
                Vector3 newPos = _offset * (1 - s);
                newPos.x = -newPos.x;
                _cellTo.ChipGameObject.transform.localPosition = newPos;
            } else {
                _cellTo.ChipGameObject.transform.localPosition = _offset * (1 - s);
            }
        }

    }

    public override void Break()
    {
    }
}
