/*
 * Picks a background sprite from the player's global level number, scales it to the camera, and
 * pans it as the camera moves over the board. OnInit computes a scale, a cell rectangle spanning
 * the whole board and a matching pixel rectangle. OnSetValue later maps a clamped board position
 * through those two rectangles to a background position. Cave areas swap in a separate sprite and
 * scale, and the saved ones come back on the next move to a non-cave area. OnInit must run before
 * OnSetValue, because the rectangles and _backgroundObject are only set there.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundStrategy : IBoardStrategy
{
    private GameObject _caveBackground;
    private GameObject _boardBackgroundObject;
    private GameObject _backgroundObject;
    /// <summary>
    /// Temporary copy of the background that fades out over the field on a first, non-reloaded
    /// init; the fade's completion callback sets it back to null.
    /// </summary>
    private GameObject _fieldFader = null;
    /// <summary>
    /// Sprite and scale saved when a cave area replaces the background; a non-null sprite means a
    /// restore is still pending.
    /// </summary>
    private Sprite     _beforeCaveBackSprite;
    private Vector3    _beforeCaveBackScale;

    /// <summary>
    /// Starts as the sprite size in pixels and, once OnInit has scaled it, holds the scaled size.
    /// </summary>
    private Vector2 _backSize;
    /// <summary>
    /// Not a true rectangle: x,y hold the pan start point and width,height hold the pan end point,
    /// both in pixel units of 100 per world unit.
    /// </summary>
    private Rect _backLevelRectInPixels;
    /// <summary>
    /// Likewise x,y hold the first cell index and width,height hold the last cell index, not sizes.
    /// </summary>
    private Rect _backLevelRectInCells;
    /// <summary>
    /// When true, OnInit skips the fade overlay and the input pause.
    /// </summary>
    private bool _reloaded;
    
    public BackgroundStrategy(GameObject boardObject, bool reload)
    {
        _boardBackgroundObject = boardObject;
        _backgroundObject = null;
        _reloaded = reload;
    }
    
    public void OnUnInit()
    {
        Object.Destroy(_backgroundObject);
        _backgroundObject = null;
    }

    /// <summary>
    /// The camera's visible area: height is twice orthographicSize and width is height times the
    /// screen aspect. For example, orthographicSize 5 on a 1920x1080 screen gives 10 by about
    /// 17.78, with zero depth.
    /// </summary>
    public Bounds OrthographicBounds(Camera camera)
    {
        float aspect = Screen.width / (float)Screen.height;
        float cameraHeight = camera.orthographicSize * 2;
        var bounds = new Bounds(camera.transform.position, new Vector3(cameraHeight * aspect, cameraHeight, 0));
        return bounds;
    }
    
    public void OnInit(MatchBoard board)
    {
        float scale = 1f;

        // The modulo cycles through the backgrounds and the +1 makes names 1-based; with a count
        // of 5, level 7 would load Background_3.
        string backName = "Background_" + (Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal % Consts.BACKGROUNDS_COUNT + 1);
        
        _backgroundObject = MatchAnimFabrik.InstantiateBackground(backName, _boardBackgroundObject);

        SpriteRenderer backSpriteRenderer = _backgroundObject.GetComponent<SpriteRenderer>();

        Rect backRect = backSpriteRenderer.sprite.rect;
        _backSize = new Vector2(backRect.xMax, backRect.yMax);
        
        // The camera shows 2 * orthographicSize world units, and at 100 pixels per unit that is
        // 200 * orthographicSize pixels; dividing by the screen height gives pixels per screen
        // pixel. For example, size 5 on a 1000-pixel screen gives 1.0.
        float fix = (board.GetCamera().orthographicSize * 200 / Screen.height);
        scale *= fix;

        // The background ends up 1.5 screen heights tall, which leaves room to pan it.
        scale *= Screen.height / _backSize.y * 1.5f;

        // Screen size in the same 100-per-unit pixel space as the cell positions.
        Vector2 cameraSizeInPixels = new Vector2(Screen.width, Screen.height) * fix;

        _boardBackgroundObject.transform.localScale = new Vector3(scale, scale);
        
        _backSize *= scale;

        // A 9x9 board gives (0, 0, 8, 8).
        _backLevelRectInCells = new Rect(0, 0, board.BoardSize.x - 1, board.BoardSize.y - 1);
        // Cell world positions times 100 to match the pixel units used for the camera and
        // background sizes.
        Vector2 pixelRectstart = board.GetCell((int)_backLevelRectInCells.x, (int)_backLevelRectInCells.y).transform.position * 100;
        Vector2 pixelRectEnd = board.GetCell((int)_backLevelRectInCells.width, (int)_backLevelRectInCells.height).transform.position * 100;
        // The start corner is moved left and up by half the camera; the end corner is moved by
        // half the camera, then back by the scaled background size.
        _backLevelRectInPixels = new Rect(pixelRectstart.x - cameraSizeInPixels.x/2, pixelRectstart.y + cameraSizeInPixels.y/2, pixelRectEnd.x + cameraSizeInPixels.x/2 - _backSize.x, pixelRectEnd.y - cameraSizeInPixels.y/2 + _backSize.y);
        
        if (!_reloaded)
        {
            // The copy sits at the origin at unit local scale, on the under-UI-effects layer, so
            // it covers the field until it fades.
            _fieldFader = Object.Instantiate(_backgroundObject);
            _fieldFader.transform.SetParent(_boardBackgroundObject.transform);
            _fieldFader.transform.position = Vector3.zero;
            _fieldFader.transform.localScale = Vector3.one;
            SpriteRenderer fadedRender = _fieldFader.GetComponent<SpriteRenderer>();
            fadedRender.sortingLayerName = Consts.SORTING_LAYER_UNDERUIEFFECTS;
            
            // Input stays blocked until the fade's completion callback restores BPT_None: it waits
            // 1 s, fades alpha to 0 over 0.5 s, then destroys the copy.
            board.PauseType = BoardPauseType.BPT_Input;

            LeanTween.alpha(_fieldFader, 0, 0.5f)
                     .setDestroyOnComplete(true)
                     .setDelay(1f)
                     .setOnComplete(() =>
                     {
                         _fieldFader = null;
                         board.PauseType = BoardPauseType.BPT_None;
                     });
        }
    }
    
    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }
    
    public void Update(MatchBoard board, float dt)
    {
    }
    
    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_CameraMovesToBoard)
        {
            bool isCave = board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Cave;

            if (isCave)
            {
                _beforeCaveBackSprite = _backgroundObject.GetComponent<SpriteRenderer>().sprite;
                // The cave sprite is loaded from Resources by path.
                Sprite newSprite = Resources.Load<Sprite>("art/match3/backgrounds/back_0");
                _backgroundObject.GetComponent<SpriteRenderer>().sprite = newSprite;

                // The previous scale is saved before it is overwritten, so leaving the cave
                // restores the exact value.
                _beforeCaveBackScale = _boardBackgroundObject.transform.localScale;

                // Sizes the cave sprite to the screen width; a 1920-pixel screen, a 960-pixel
                // texture and a factor of 1 give 2.
                float scale = Screen.width/newSprite.textureRect.width * (board.GetCamera().orthographicSize * 200 / Screen.height);
                _boardBackgroundObject.transform.localScale = new Vector3(scale, scale, scale);
            }
            else if (_beforeCaveBackSprite)
            {
                // Clearing the saved sprite makes later non-cave moves do nothing until another
                // cave swap.
                _backgroundObject.GetComponent<SpriteRenderer>().sprite = _beforeCaveBackSprite;
                _boardBackgroundObject.transform.localScale = _beforeCaveBackScale;
                _beforeCaveBackSprite = null;
            }
        }
        
        if (type == BoardValueType.BVT_CameraMoves)
        {
            // Clamps the position to the first..last cell range held in the cell rectangle.
            boardPos.x = Mathf.Max(boardPos.x, (int) _backLevelRectInCells.x);
            boardPos.y = Mathf.Max(boardPos.y, (int) _backLevelRectInCells.y);
            boardPos.x = Mathf.Min(boardPos.x, (int) _backLevelRectInCells.width);
            boardPos.y = Mathf.Min(boardPos.y, (int) _backLevelRectInCells.height);

            // Normalizes to 0..1; x = 4 on a 9-wide board (last index 8) gives 0.5.
            Vector2 boardPoint = new Vector2(boardPos.x / _backLevelRectInCells.width, boardPos.y / _backLevelRectInCells.height);
            // Linear interpolation from the start point (x,y) to the end point stored in
            // width,height.
            Vector2 backPoint = new Vector2(_backLevelRectInPixels.x + (_backLevelRectInPixels.width - _backLevelRectInPixels.x) * boardPoint.x,
                                                _backLevelRectInPixels.y + (_backLevelRectInPixels.height - _backLevelRectInPixels.y) * boardPoint.y);
            // Back to world units.
            backPoint /= 100;

            // An id of 1 tweens over value seconds with easeInOutSine; any other id snaps at once.
            if (id == 1)
            {
                LeanTween.move(_boardBackgroundObject, backPoint, value).setEase(LeanTweenType.easeInOutSine);
            }
            else
            {
                _boardBackgroundObject.transform.localPosition = backPoint;
            }
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
