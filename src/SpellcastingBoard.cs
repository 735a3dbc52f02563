/*
 * Runs a tracing minigame: the player drags across a target symbol, and the stroke wins only if it
 * stays on the opaque part of a mask texture, touches enough knots, and meets any exact knot order
 * and start or end knot the level sets. ReloadFromData(int) loads a level asset, recycles knot
 * objects through a pool, lays out decoy stones and starts a hint blink. Knots report pointer
 * enter and exit through OnKnotEnter and OnKnotExit, while Update runs the stroke from press to
 * release and then calls CheckWinCondition. _isCorrect is shared by these paths and, once false,
 * stays false until the next press.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SpellcastingBoard : MinigameBase {

    const float GLOWING_TIME = 0.5f;
    const float KNOT_GLOWING_TIME = 0.2f;
    const float KNOT_GLOWING_DELAY = 0.2f;

    /// <summary>
    /// Minimum world-space distance the cursor must travel while drawing before another trail
    /// particle is spawned.
    /// </summary>
    const float MIN_DISTANCE_TO_PARTICLE = 0.1f;
    /// <summary>
    /// Seconds between hint blinks in BlinkSymbol, so a larger value means less frequent help.
    /// </summary>
    const float HELP_INTENSITY = 10f;
    public SpellcastingLevelData LevelData;
    private int _levelNumber;

    public GameObject KnotsContainer;
    public GameObject KnotPrefab;
    public Image Mask;
    public RectTransform MaskRectTransform;
    public Image Image;
    public List<Image> StoneImages;

    /// <summary>
    /// Active knots keyed by Id; CheckWinCondition and ResetKnots look them up with keys 0 to
    /// Count-1, so level knot ids must run contiguously from zero or the lookup throws.
    /// </summary>
    private Dictionary<int, SpellcastingKnot> _knots = new Dictionary<int, SpellcastingKnot>();
    private List<int> _blinkPoints = new List<int>();
    private SpellcastingKnot _lastEnteredKnot;
    /// <summary>
    /// Knot currently under the pointer, tracked even when not drawing so that a press can begin on
    /// it.
    /// </summary>
    private SpellcastingKnot _knotWeOn;
    private List<SpellcastingKnot> _knotsPool = new List<SpellcastingKnot>();

    private bool _isFirstPoint = true;
    private bool _isCorrect;
    private bool _isDrawing;
    /// <summary>
    /// Index into LevelData.ExactPath of the next knot the stroke must enter.
    /// </summary>
    private int _exactPathPos;

    public Transform ParticlesContainer;
    public GameObject ParticlesPrefab;
    public MaskedParticles FinalParticles;
    private List<ParticleSystem> _particles = new List<ParticleSystem>();
    /// <summary>
    /// Starts far away so the first drawing frame always spawns a particle.
    /// </summary>
    private Vector3 _lastParticlePos = new Vector3(-999f, -999f, 0f);

    private bool _bIsWandCursor = false;
    private ParticleSystem _wandParticles;
    private Transform _wandParticlesTransform;
    public GameObject WandParticlesPrefab;

    public Sprite[] Mask_Sprites;
    public Sprite[] SpellsymbolS_Sprites;
    public Sprite[] Spellsymbol_Sprites;
    public SpellcastingLevelData[] SpellcastingLevels;

    /// <summary>
    /// Editor-side path used by OnDrawGizmos and AddToExactPath; gameplay reads LevelData.ExactPath
    /// instead.
    /// </summary>
    public List<int> ExactPath = new List<int>();

    private Camera UICamera;

    /// <summary>
    /// Player cursor settings saved by SetWandCursor and restored by ReleaseWandCursor.
    /// </summary>
    bool _bCustomCursor = true;
    string _customCursorName = string.Empty;

    void Start() {
        // Update and CheckMask convert screen points with this camera, so Camera.main is the
        // fallback when no UICamera object exists.
        GameObject _gameObj = GameObject.Find("UICamera");
        if (_gameObj) 
            UICamera = _gameObj.GetComponent<Camera>();
        if (!UICamera)
            UICamera = Camera.main;
    }

    public SpellcastingKnot GetFreeKnot() {
        SpellcastingKnot knot = null;
        // Reuses the most recently pooled knot; new knots are parented without keeping world
        // position so InitKnot's local position applies directly.
        if (_knotsPool.Count > 0) {
            int lastKnot = _knotsPool.Count - 1;
            knot = _knotsPool[lastKnot];
            _knotsPool.RemoveAt(lastKnot);
            knot.gameObject.SetActive(true);
        }
        else {
            var go = Instantiate(KnotPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(KnotsContainer.transform, false);
            go.transform.localPosition = Vector3.zero;
            knot = go.GetComponent<SpellcastingKnot>();
        }
        return knot;
    }

    public override void ReloadFromData(int level) {
        _levelNumber = level;
        // The index must be in range; only a null slot falls back to level 0.
        LevelData = SpellcastingLevels[level];
        if (LevelData == null) {
            _levelNumber = 0;
            LevelData = SpellcastingLevels[0];
        }
        ReloadFromData();
        MinigameBase._completed = false;
        SetWandCursor();
        // Runs a win check at once, which with _isCorrect false just clears every knot's Checked
        // flag.
        CheckWinCondition();
    }

    public void ReloadFromData() {
        ClearBoard();
        _isDrawing = false;

        //symbols
        for (int i = 0; i < LevelData.FakeSymbols.Count; i++) {
            // Each entry is "spriteIndex width height", e.g. "3 1.2 0.8"; invariant culture keeps
            // the decimal point valid on any locale.
            var fakeSymbol = new List<string>(LevelData.FakeSymbols[i].Split(' '));
            var width = float.Parse(fakeSymbol[1], CultureInfo.InvariantCulture);
            var height = float.Parse(fakeSymbol[2], CultureInfo.InvariantCulture);
            // Scale is set before SetNativeSize, which changes only the rect size, so the width
            // and height factors persist.
            StoneImages[i].transform.localScale = new Vector3(width, height, 1f);
            StoneImages[i].gameObject.SetActive(true);
            var sprite = SpellsymbolS_Sprites[int.Parse(fakeSymbol[0])];
            StoneImages[i].sprite = sprite;
            StoneImages[i].SetNativeSize();
        }
        for (int i = LevelData.FakeSymbols.Count; i < StoneImages.Count; i++) {
            StoneImages[i].gameObject.SetActive(false);
        }
        // Moving random stones to the front five times shuffles their drawing order.
        for (int i = 0; i < 5; i++) {
            int index = Random.Range(0, StoneImages.Count);
            StoneImages[index].transform.SetAsFirstSibling();
        }

        //need symbol
        var needSprite = Spellsymbol_Sprites[_levelNumber];
        FinalParticles.Mask = needSprite;
        Image.sprite = needSprite;
        Image.SetNativeSize();
        Image.color = new Color(1f, 1f, 1f, 0f);

        //mask
        var maskSprite = Mask_Sprites[_levelNumber];
        Mask.sprite = maskSprite;
        Mask.SetNativeSize();

        if (LevelData != null) {
            CreateKnots();
            MinigameBase._completed = false;
            // Started by name so SkipMinigame and CheckWinCondition can stop it with
            // StopCoroutine("BlinkSymbol").
            StartCoroutine("BlinkSymbol");
        } else {
            Debug.LogError("SELECT LEVEL!");
        }
    }

    void ClearBoard() {
        //knots
        foreach (var knot in _knots) {
            _knotsPool.Add(knot.Value);
            knot.Value.gameObject.SetActive(false);
        }
        _knots.Clear();
        _blinkPoints.Clear();

    }

    void CreateKnots() {
        for (int i = 0; i < LevelData.Knots.Count; i++) {
            var knot = GetFreeKnot();
            knot.InitKnot(LevelData.Knots[i]);
            _knots.Add(knot.Id, knot);
        }
        for (int i = 0; i < LevelData.BlinkPoints.Count; i++) {
            _blinkPoints.Add(LevelData.BlinkPoints[i]);
        }
    }

    public void OnKnotEnter(Object knotObj) {
        // Reached through SendMessage from a knot; _knotWeOn updates even when the stroke is
        // ignored.
        var knot = (SpellcastingKnot)knotObj;
        _knotWeOn = knot;
        if (MinigameBase._completed || !_isCorrect || !_isDrawing)
            return;
        var t1 = _lastEnteredKnot;
        _lastEnteredKnot = _knotWeOn;
        knot.Checked = true;
        // Re-entering the same knot doesn't advance the path. With ExactPath [2,5,1], starting on
        // 2 sets position 1, entering 5 sets 2, then entering 3 fails the stroke.
        if (t1 != knot && LevelData.IsExactPath) {
            _lastEnteredKnot.Checked = true;
            if (LevelData.IsExactPath) {
                if (_isCorrect) {
                    // Running past the end of the path also fails, so extra knots after the last
                    // one lose.
                    if (LevelData.ExactPath.Count <= _exactPathPos || _lastEnteredKnot.Id != LevelData.ExactPath[_exactPathPos]) {
                        _isCorrect = false;
                        return;
                    }
                    if (LevelData.ExactPath[_exactPathPos] != _lastEnteredKnot.Id) {
                        _isCorrect = false;
                        return;
                    } else {
                        _exactPathPos++;
                    }
                }
            }
        }
    }

    public void OnKnotExit(Object knotObj) {
        var knot = (SpellcastingKnot) knotObj;
        // Only clears when leaving the current knot, so a late exit from a previous overlapping
        // knot does not wipe the newer one.
        if (_knotWeOn == knot)
            _knotWeOn = null;
    }

    void Update() {
        if (MinigameBase._completed)
            return;

        // The cursor point is flattened to z 0 so it can be compared with particle positions in
        // the plane.
        var pos = UICamera.ScreenToWorldPoint(Input.mousePosition);
        pos.z = 0f;

        if (_wandParticlesTransform != null) {
            _wandParticlesTransform.position = pos;
        }

        if (_isDrawing) {
            if (Input.GetMouseButtonUp(0)) {
                _isDrawing = false;
                // Releasing turns each trail emitter off and lets its particles fade before the
                // object is destroyed.
                for (int i = 0; i < _particles.Count; i++) {
                    var mainModule = _particles[i].main;
                    mainModule.loop = false;
                    _particles[i].Stop();
                    Destroy(_particles[i].gameObject, 2f + i * 0.0001f); //0.0001f is for unique destroy time
                }
                _particles.Clear();
                // An EndPoint of 0 or less disables the end check; with no knot entered it is also
                // skipped.
                if (_isCorrect && LevelData.EndPoint > 0 && _lastEnteredKnot != null)
                    if (_lastEnteredKnot.Id != LevelData.EndPoint)
                        _isCorrect = false;

                CheckWinCondition();
            } else {
                // Every held frame re-tests the mask, so leaving the opaque area once fails the
                // whole stroke.
                if (_isCorrect)
                    _isCorrect = CheckMask();

                float distanceFromLast = Vector2.Distance(pos, _lastParticlePos);
                if (distanceFromLast >= MIN_DISTANCE_TO_PARTICLE) {
                    _lastParticlePos = pos;
                    var particleObj = Instantiate(ParticlesPrefab, Vector3.zero, Quaternion.identity);
                    particleObj.name = "Particles";
                    particleObj.transform.SetParent(ParticlesContainer);
                    particleObj.transform.localScale = Vector3.one;
                    particleObj.transform.position = pos;
                    _particles.Add(particleObj.GetComponent<ParticleSystem>());
                }
            }
        } else {
            if (Input.GetMouseButtonDown(0)) {
                // Each press resets path progress and starts the stroke from the knot under the
                // pointer, if any.
                MusicManager.playSound("spellcasting_cast");
                _isDrawing = true;
                _isCorrect = CheckMask();
                _exactPathPos = 0;
                _isFirstPoint = true;
                _lastEnteredKnot = _knotWeOn;
                if (_lastEnteredKnot) {
                    _lastEnteredKnot.Checked = true;
                    _isFirstPoint = false;

                    if (LevelData.IsExactPath) {
                        if (_isCorrect) {
                            // The first knot must equal ExactPath[0]; a match advances the
                            // position to 1.
                            if (LevelData.ExactPath.Count <= _exactPathPos || _lastEnteredKnot.Id != LevelData.ExactPath[_exactPathPos]) {
                                _isCorrect = false;
                            }
                            else if (LevelData.ExactPath[_exactPathPos] != _lastEnteredKnot.Id) {
                                _isCorrect = false;
                            }
                            else {
                                _exactPathPos++;
                            }
                        }
                    }
                    else if (LevelData.StartPoint >= 0) {
                        _isFirstPoint = false;
                        if (_isCorrect) {
                            _isFirstPoint = false;
                            if (_lastEnteredKnot.Id != LevelData.StartPoint) {
                                _isCorrect = false;
                            }
                        }
                    }
                }
            }
        }
    }

    bool CheckMask() {
        // Levels without a mask accept any position.
        if (!LevelData.UseMask)
            return true;
        var mousePos = Input.mousePosition;
        Vector2 localCursor = Vector2.zero;
        var maskRectTransform = MaskRectTransform;
        // Outside the mask rect the point fails immediately.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(maskRectTransform, mousePos, UICamera, out localCursor))
            return false;
        // Local coordinates are centred on the rect, so adding half the size gives pixel
        // coordinates; with a 400 wide rect, local x -150 becomes pixel 50. This relies on
        // SetNativeSize making the rect match the texture.
        int x = (int)localCursor.x;
        int y = (int)localCursor.y;
        if (x < 0) {
            x += (int) maskRectTransform.rect.width / 2;
        } else {
            x += (int)maskRectTransform.rect.width / 2;
        }
        if (y > 0) {
            y += (int)maskRectTransform.rect.height / 2;
        } else {
            y += (int)maskRectTransform.rect.height / 2;
        }

        if (x < 0 || x > Mask.sprite.texture.width || y < 0 || y > Mask.sprite.texture.height)
            return false;
        // GetPixel needs a readable texture; any alpha above zero counts as inside.
        var pixelColor = Mask.sprite.texture.GetPixel(x, y);
        var val = pixelColor.a;
        if (val == 0f)
            return false;
        return val > 0f ? true : false;
    }

    void RemoveChilderInGameObject(GameObject obj) {
        // Children are collected before any are destroyed.
        var toDestroy = new List<GameObject>();
        foreach (Transform child in obj.transform) {
            toDestroy.Add(child.gameObject);
        }
        toDestroy.ForEach(child => Destroy(child));
    }

    void CheckWinCondition() {
        // Win needs a correct stroke plus enough checked knots; otherwise every knot is reset for
        // the next try.
        var win = _isCorrect ? true : false;
        if (win) {
            float correctAmount = 0;
            for (int i = 0; i < _knots.Count; i++) {
                if (_knots[i].Checked)
                    correctAmount += 1f;
            }
            // For example 6 of 8 knots checked gives 75, which fails a NeedCorrectPercents of 80.
            float correctPercents = (correctAmount / _knots.Count) * 100f;
            if (correctPercents < LevelData.NeedCorrectPercents)
                win = false;
        }

        if (win) {
            StopCoroutine("BlinkSymbol");
            Image.color = new Color(1f, 1f, 1f, 0f);
            // Winning hides the hint, plays the final effect, marks completion so Update stops,
            // and restores the cursor.
            FinalParticles.Play();
            MinigameBase._completed = true;
            ReleaseWandCursor();
            OnWinMinigame();
        }
        else {
            ResetKnots();
        }
    }
   
    void ResetKnots() {
        for (int i = 0; i < _knots.Count; i++)
            _knots[i].Checked = false;
    }

    public override void RestartMinigame() {
    }

    public override void SkipMinigame() {
        // Skipping ends the game the same way as a win but also sets _skipped.
        _skipped = true;
        MinigameBase._completed = true;
        StopCoroutine("BlinkSymbol");
        if (Image != null)
            Image.color = new Color(1f, 1f, 1f, 0f);
        ReleaseWandCursor();
        OnWinMinigame();
    }

    void OnDrawGizmos() {
        // Editor only: draws LevelData's exact path between the knot children so it can be checked
        // in the scene view.
        if (!Application.isPlaying) {
            var knotsGOs = new Dictionary<int, SpellcastingKnot>();
            foreach (Transform child in KnotsContainer.transform) {
                var knot = child.GetComponent<SpellcastingKnot>();
                // Children need unique ids, since a duplicate makes Add throw.
                knotsGOs.Add(knot.Id, knot);
            }

            bool drawError = false;
            if (ExactPath.Count > 0) {
                SpellcastingKnot lastKnot = null;
                List<SpellcastingKnot> knotsForGizmos = new List<SpellcastingKnot>();
                for (int i = 0; i < ExactPath.Count; i++) {
                    // An id with no knot, or the same knot twice in a row, suppresses the whole
                    // drawing.
                    if (!knotsGOs.ContainsKey(ExactPath[i])) {
                        drawError = true;
                    }
                    else {
                        var knot = knotsGOs[ExactPath[i]];
                        if (lastKnot != knot) {
                            knotsForGizmos.Add(knot);
                        }
                        else {
                            drawError = true;
                        }
                        lastKnot = knot;
                    }
                }
                if (!drawError) {
                    Vector3 pos1 = Vector3.zero;
                    Vector3 pos2 = Vector3.zero;
                    for (int i = 0; i < knotsForGizmos.Count - 1; i++) {
                        pos1 = knotsForGizmos[i + 1].transform.position;
                        pos2 = knotsForGizmos[i].transform.position;
                        // Red marks a step to a higher id and blue a step to a lower one; the 0.03
                        // offset keeps a back-and-forth pair from drawing on top of itself.
                        if (knotsForGizmos[i].Id < knotsForGizmos[i + 1].Id) {
                            pos2.x -= 0.03f;
                            pos2.y -= 0.03f;
                            Gizmos.color = Color.red;
                            Gizmos.DrawLine(pos1, pos2);
                        }
                        else {
                            pos1.x += 0.03f;
                            pos1.y += 0.03f;
                            Gizmos.color = Color.blue;
                            Gizmos.DrawLine(pos1, pos2);
                        }
                    }
                }
            }
        }
    }

    /// CURSOR

    void SetWandCursor () {
        // The guard keeps a second call from overwriting the saved original cursor settings with
        // the wand's.
        if (!_bIsWandCursor) {
            _bIsWandCursor = true;
            _bCustomCursor = GameManager.Instance.Player.CustomCursor;
            _customCursorName = GameManager.Instance.Player.CustomCursorName;

            GameManager.Instance.Player.CustomCursorName = "custom_cursor_wand";
            GameManager.Instance.Player.CustomCursor = true;
            GameManager.Instance.Settings.SetCustomCursor(true);

            // Any leftover wand effect is destroyed so only one follows the pointer.
            if (_wandParticles != null) {
                Destroy(_wandParticles.gameObject);
                _wandParticles = null;
                _wandParticlesTransform = null;
            }

            var particleObj = Instantiate(WandParticlesPrefab, Vector3.zero, Quaternion.identity);
            particleObj.name = "WandParticles";
            _wandParticlesTransform = particleObj.transform;
            // Parented under the mask so it sits in the UI hierarchy; Update moves it to the
            // cursor every frame.
            _wandParticlesTransform.SetParent(Mask.transform, false);
            _wandParticlesTransform.localScale = Vector3.one;
            _wandParticles = particleObj.GetComponent<ParticleSystem>();
        }
    }

    void ReleaseWandCursor () {
        // Cursor restoration happens once per SetWandCursor, while the trail cleanup below runs on
        // every call.
        if (_bIsWandCursor) {
            _bIsWandCursor = false;
            GameManager.Instance.Player.CustomCursorName = _customCursorName;
            GameManager.Instance.Player.CustomCursor = _bCustomCursor;
            GameManager.Instance.Settings.SetCustomCursor(_bCustomCursor);

            _wandParticles.Stop();
            // The wand effect is stopped first so its particles can fade out for three seconds
            // before removal.
            Destroy(_wandParticles.gameObject, 3f);
            _wandParticles = null;
            _wandParticlesTransform = null;
        }
        for (int i = 0; i < _particles.Count; i++) {
            var mainModule = _particles[i].main;
            mainModule.loop = false;
            _particles[i].Stop();
            Destroy(_particles[i].gameObject);
        }
        _particles.Clear();
    }

    protected void OnDestroy () {
        // Restores the player's cursor even if the board is destroyed mid-game.
        ReleaseWandCursor();
    }

    public void AddToExactPath(int knotId) {
        // Appends to the editor-side ExactPath used for gizmos.
        ExactPath.Add(knotId);
    }

    public IEnumerator PlayBackSoundsLoop() {
        // Replays the background sound each time its length elapses, until the coroutine is
        // stopped.
        float time = MusicManager.GetSoundLength("spellcasting_back");
        while (true) {
            MusicManager.playSound("spellcasting_back");
            yield return new WaitForSeconds(time);
        }
    }

    public override void OnClose() {
        MusicManager.StopAllSounds();
        // StopCoroutine by name only stops a coroutine started with the same string.
        StopCoroutine("PlayBackSoundsLoop");
        ReleaseWandCursor();
    }

    private IEnumerator BlinkSymbol() {
        // Cancels tweens left from a previous load so blinks don't stack on the image.
        LeanTween.cancel(Image.gameObject);
        while (true) {
            // Each cycle waits GLOWING_TIME, fades the symbol in and back out, then waits
            // HELP_INTENSITY seconds before repeating.
            LeanTween.value(Image.gameObject, 0f, 1f, GLOWING_TIME).setDelay(GLOWING_TIME).setLoopCount(2).setLoopPingPong().setOnUpdate(
                (float val) => {
                    Image.color = new Color(1f, 1f, 1f, val);
                });
            yield return new WaitForSeconds (HELP_INTENSITY);
        }
    }
}
