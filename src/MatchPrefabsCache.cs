/*
 * Looks up prefabs and sprites assigned in the inspector by name and registers itself with
 * GameManager in Start. It also keeps the window mode matching the player's Fullscreen setting.
 * Awake picks one fullscreen and one windowed resolution from Screen.resolutions, and Update runs
 * a coroutine that switches to one of them whenever the setting changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Match3;

public class MatchPrefabsCache : MonoBehaviour {
    public GameObject[] Prefabs;
    public Sprite[] Sprites;
    Dictionary<string, GameObject> _prefabs;
    Dictionary<string, Sprite> _sprites;
    public GameObject[] TutorsPrefabs;
    public GameObject[] Minigames;

    //resolution
    int Fullscreen = -1;
    /// <summary>
    /// Used as the fullscreen size when no listed resolution fits within 1920x1080.
    /// </summary>
    private int fullscreenResX = 1920;
    private int fullscreenResY = 1080;
    private int windowedResX = (int)UIConsts.DESIGN_RESOLUTION.x;
    private int windowedResY = (int)UIConsts.DESIGN_RESOLUTION.y;
    bool WasInWindowed = false;
    bool InChanging = false;

    void Awake() 
    {
        Resolution[] resolutions = Screen.resolutions;
        // Each mode that fits within 1920x1080 overwrites the previous choice, so the last fitting
        // mode in the list wins.
        foreach (var res in resolutions)
        {
            int rw = res.width;
            int rh = res.height;
            if (rw <= 1920 && rh <= 1080)
            {
                fullscreenResX = rw;
                fullscreenResY = rh;
            }
        }

        foreach (var res in resolutions)
        {
            int rw = res.width;
            int rh = res.height;
            if (rw <= UIConsts.DESIGN_RESOLUTION.x && rh <= UIConsts.DESIGN_RESOLUTION.y)
            {
                windowedResX = rw;
                // Keeps the design aspect ratio from the mode's width: with a 16:9 design size, a
                // 1024x768 mode gives 1024x576.
                windowedResY = (int)(rw * UIConsts.DESIGN_RESOLUTION.y / UIConsts.DESIGN_RESOLUTION.x);
                // When a width-based height would exceed the design height, the size is taken from
                // the mode's height instead.
                if (windowedResY > UIConsts.DESIGN_RESOLUTION.y)
                {
                    windowedResY = rh;
                    windowedResX = (int)(rh * UIConsts.DESIGN_RESOLUTION.x / UIConsts.DESIGN_RESOLUTION.y);
                }
            }
        }

        // -1 never equals 0 or 1, so the first Update always applies the mode from the player
        // setting.
        Fullscreen = -1;
        WasInWindowed = false;
        InChanging = false;

        _prefabs = new Dictionary<string, GameObject>();
        // Duplicate prefab names keep the last one, but sprites are added with Add, so a duplicate
        // sprite name throws in Awake.
        foreach (GameObject prefab in Prefabs)
            _prefabs[prefab.name] = prefab;
        
        _sprites = new Dictionary<string, Sprite>();
        foreach (Sprite sprite in Sprites)
            _sprites.Add(sprite.name, sprite);
    }

    void Start()
    {
        Singleton<GameManager>.Instance.PrefabsCache = this;
    }

    public GameObject GetPrefab(string name)
    {
        GameObject prefab = null;
        // An unknown name returns null after logging, so callers must handle null.
        _prefabs.TryGetValue(name, out prefab);

        if (prefab == null)
            Debug.Log("Could not find prefab = " + name);
        return prefab;
    }

    public Sprite GetSprite(string spriteName)
    {
        Sprite sprite = null;
        _sprites.TryGetValue(spriteName, out sprite);

        if (sprite == null)
            Debug.Log("Could not find sprite = " + spriteName);
        return sprite;
    }

    void Update()
    {
        // Mode checks are held off while the coroutine is still switching.
        if(InChanging)
            return;
        
        int fullscreen = 0;
        if (Singleton<GameManager>.Instance.Player.Fullscreen)
            fullscreen = 1;
        // Only the first time the screen is found windowed is the player's setting turned off to
        // match; WasInWindowed latches so this happens once.
        bool wasBecomeInWindowed = !WasInWindowed && Screen.fullScreen == false;
        if (Fullscreen != fullscreen || wasBecomeInWindowed)
        {
            Fullscreen = fullscreen;
            if (wasBecomeInWindowed)
            {
                WasInWindowed = true;
                Singleton<GameManager>.Instance.Player.Fullscreen = false;
            }
            StartCoroutine(ChangeFullscreen(Fullscreen == 1));

            // With the super map window open in the match-3 scene, its large camera is turned back
            // on 0.2 s after the switch.
            if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3 &&
                Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() == true)
            {
                GameObject sw = GameFlow.CurrentActiveWindow;
                if (sw != null && GameFlow.CurrentActiveWindowId == UIConsts.FORM_ID.SUPER_MAP_WINDOW)
                {
                    SuperMapWindowUIController smwc = sw.GetComponent<SuperMapWindowUIController>();
                    if (smwc != null)
                        LeanTween.delayedCall(0.2f, () => { smwc.TurnOnSuperCameraBig(); });
                }
            }
        }
    }

    IEnumerator ChangeFullscreen(bool fullscreen)
    {
        InChanging = true;
        if (fullscreen)
        {
            // Four end-of-frame waits before and four after the switch; InChanging stays true
            // across them so Update does not start another change.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Screen.SetResolution(fullscreenResX, fullscreenResY, true);
        }
        else
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Screen.SetResolution(windowedResX, windowedResY, false);
        }
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        InChanging = false;
    }
}
