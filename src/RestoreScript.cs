/*
 * Drives a restore scene in which each upgrade has start ("s") and finished ("f") sprite objects.
 * Start groups TempUpgrades by a name parsed from each object's name into two dictionaries and
 * sets visibility from the player's upgrade states. It then computes camera bounds and hides
 * layers depending on IsFinal and whether everything is upgraded. After that it subscribes to
 * events: the full set in normal mode, or only buy and user-changed in final mode, and OnDestroy
 * removes the matching set. The event handlers preview upgrades with masked particle effects and
 * play build effects on purchase. A purchase carrying "final" starts timed coroutines that change
 * the weather and hide every layer.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Prime31.TransitionKit;
using System;

public class RestoreScript : MonoBehaviour {
    /// <summary>
    /// Sets the minimum camera size from the maximum: a maximum orthographic size of 5 gives 5 /
    /// 1.5 ≈ 3.333.
    /// </summary>
    public const float SCALE_COEF = 1.5f;
    private const float CAMERA_Z = -10f;

    public List<GameObject> Masks = new List<GameObject>();
    public List<GameObject> Backs = new List<GameObject>();
    public List<GameObject> TempUpgrades = new List<GameObject>();
    public List<GameObject> TempWeathers = new List<GameObject>();

    public GameObject RestoreNightToDayPrefab;
    public List<GameObject> RestoreUpgradeEffectPrefabs;
    public GameObject PreviewUpgradeEffectPrefab;
    private const float SCALE_TIME = 0.5f;
    public const float SHOWING_FINAL_ANIMATION_TIME = 6.0f;

    /// <summary>
    /// These sizes are divided by 200 to give the half-extent of the area: 1920 / 200 = 9.6 and
    /// 1080 / 200 = 5.4.
    /// </summary>
    public float Width = 1920;
    public float Height = 1080;

    /// <summary>
    /// Bounds for ValidatePoint, computed in InitRestore.
    /// </summary>
    private float _minX;
    private float _maxX;
    private float _minY;
    private float _maxY;

    private float _minCameraSize;
    private float _maxCameraSize;

    /// <summary>
    /// Keyed by the upgrade name parsed from object names. Each list holds every object of that
    /// name and kind, so one upgrade can toggle several objects.
    /// </summary>
    private Dictionary<string, List<GameObject>> _upgradesStart = new Dictionary<string, List<GameObject>>();
    private Dictionary<string, List<GameObject>> _upgradesFinish = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Chooses between normal mode and final mode. It must not change between Start and OnDestroy,
    /// or the handlers removed will not match the ones added.
    /// </summary>
    public bool IsFinal = false;

    void OnDestroy() {
        if (!IsFinal) {
            TransitionKit.onTransitionComplete -= OnTransitionComplete;

            EventManager.OnBuyUpgradeVariantEvent -= OnBuyUpgradeVariant;
            EventManager.OnChangeUpgradeVariantNeededEvent -= OnChangeUpgradeVariantNeeded;
            EventManager.OnToggleUpgradeEvent -= OnToggleUpgrade;
            EventManager.OnUserChangedEvent -= OnUserChanged;
        } else {
            EventManager.OnBuyUpgradeVariantEvent -= OnBuyUpgradeVariant;
            EventManager.OnUserChangedEvent -= OnUserChanged;
        }
    }

    /// <summary>
    /// A state of "f" hides the start objects and shows the finished ones, each with a looping
    /// preview particle (PlayTime -1, not destroyed on completion). The preview is masked by the
    /// sprite named "b" plus the object's name. For example, object "u_roof_f" loads
    /// "art/restore_window_masks/bu_roof_f". Any other state shows the start objects and stops the
    /// previews.
    /// </summary>
    public void OnChangeUpgradeVariantNeeded(EventData e) {
        string upgradeName = (string)e.Data["upgrade"];
        string upgradeState = (string)e.Data["state"];

        bool isSDone = upgradeState == "f";
        if (_upgradesStart.ContainsKey(upgradeName)) {
            List<GameObject> upgrades = _upgradesStart[upgradeName];
            for (int i = 0; i < upgrades.Count; i++) {
                upgrades[i].SetActive(!isSDone);
            }
        }
        if (_upgradesFinish.ContainsKey(upgradeName)) {
            List<GameObject> upgrades = _upgradesFinish[upgradeName];
            for (int i = 0; i < upgrades.Count; i++) {
                upgrades[i].SetActive(isSDone);
                if (isSDone) {
                    string mName = "b" + upgrades[i].name;
                    Sprite mask = Resources.Load<Sprite>("art/restore_window_masks/" + mName);
                    GameObject go = Instantiate(PreviewUpgradeEffectPrefab);
                    go.transform.SetParent(upgrades[i].transform);
                    go.name = "preview";
                    // A local Z of -1 puts the effect in front of its parent, and the sorting
                    // order one above the parent's sprite draws it on top.
                    go.transform.transform.localPosition = new Vector3(0, 0, -1f);
                    MaskedParticles mp = go.GetComponent<MaskedParticles>();
                    mp.ParentObject = go;
                    mp.Mask = mask;
                    mp.DestroyOnComplete = false;
                    mp.PlayTime = -1;
                    mp.Init();
                    SpriteRenderer r = upgrades[i].transform.GetComponent<SpriteRenderer>();
                    mp.ModifySortingLayer(r.sortingLayerID, r.sortingOrder + 1);
                    mp.Play();
                } else {
                    foreach (Transform child in upgrades[i].transform) {
                        if (child.name == "preview") {
                            MaskedParticles mp = child.GetComponent<MaskedParticles>();
                            // Only previews still playing are stopped and scheduled for
                            // destruction after 3.5 seconds, so a preview is not scheduled twice.
                            if (mp.Playing) {
                                mp.Playing = false;
                                GameObject.Destroy(mp.gameObject, 3.5f);
                            }
                        }
                    }
                }
            }
        }
    }

    public void OnBuyUpgradeVariant(EventData e) {
        // In final mode only a purchase carrying the "final" key does anything.
        if (IsFinal) {
            if(e.Data.ContainsKey("final")) {
                StartCoroutine(ShowFinalAnimationCoroutine());
            }
            return;
        }
        MusicManager.playSound("building");
        string upgradeName = (string)e.Data["upgrade"];
        List<GameObject> upgrade = null;
        if (_upgradesFinish.ContainsKey(upgradeName)) upgrade = _upgradesFinish[upgradeName];
        if (upgrade != null) {
            for (int i = 0; i < upgrade.Count; i++) {
                string maskName = "b" + upgrade[i].name;
                Sprite mask = Resources.Load<Sprite>("art/restore_window_masks/" + maskName);
                // Every prefab in RestoreUpgradeEffectPrefabs is spawned on every finished object:
                // 3 objects and 2 prefabs give 6 two-second effects.
                for (int j = 0; j < RestoreUpgradeEffectPrefabs.Count; j++) {
                    GameObject go = Instantiate(RestoreUpgradeEffectPrefabs[j]);
                    go.transform.SetParent(upgrade[i].transform);
                    go.transform.transform.localPosition = new Vector3(0, 0, -1);
                    MaskedParticles mp = go.GetComponent<MaskedParticles>();
                    mp.ParentObject = go;
                    mp.Mask = mask;
                    mp.PlayTime = 2;
                    mp.Init();
                    SpriteRenderer r = upgrade[i].transform.GetComponent<SpriteRenderer>();
                    mp.ModifySortingLayer(r.sortingLayerID, r.sortingOrder + 1);
                    mp.Play();
                }

                foreach (Transform child in upgrade[i].transform) {
                    if (child.name == "preview") {
                        MaskedParticles mp = child.GetComponent<MaskedParticles>();
                        if (mp.Playing) {
                            mp.Playing = false;
                            GameObject.Destroy(mp.gameObject, 4.5f);
                        }
                    }
                }
            }
        }
        // Invoke finds ShowNightToDayEffect by its name string, so renaming that method breaks
        // this call without a compile error. It fires at 5 seconds, just before the 5.05-second
        // hide coroutine finishes.
        if(e.Data.ContainsKey("final")) {
            StartCoroutine(HideStartAnimationCoroutine());
            Invoke("ShowNightToDayEffect", 5);
        }
    }

    private void ShowNightToDayEffect() {
        GameObject prefab = Instantiate(RestoreNightToDayPrefab);
        // The effect is placed at Z -5, in front of the upgrade objects, and removed after 11
        // seconds.
        prefab.transform.position = new Vector3(0, 0, -5);
        Destroy(prefab, 11.0f);
    }

    public void OnToggleUpgrade(EventData e) {
        if (e.Data.ContainsKey("upgrade")) SelectUpgrade((string)e.Data["upgrade"]);
        else UnselectUpgrade();
    }

    /// <summary>
    /// Takes the first object in the start list, or else the finished list, and logs an error when
    /// neither dictionary has the name.
    /// </summary>
    private void SelectUpgrade(string upgradeName) {
        GameObject selectedUpgrade = null;
        if (_upgradesStart.ContainsKey(upgradeName)) selectedUpgrade = _upgradesStart[upgradeName][0];
        else if (_upgradesFinish.ContainsKey(upgradeName)) selectedUpgrade = _upgradesFinish[upgradeName][0];
        else Debug.LogError("Upgrade " + upgradeName + " not exists!");
    }

    private void UnselectUpgrade() {
    }

    /// <summary>
    /// Clamps the point into the rectangle from InitRestore: with _minX at -3.674, an x of -8
    /// becomes -3.674. If a minimum ever exceeds its maximum, the Min calls run last and the result
    /// is the maximum.
    /// </summary>
    public Vector2 ValidatePoint(Vector2 point) {
        point.x = Mathf.Max(point.x, _minX);
        point.y = Mathf.Max(point.y, _minY);
        point.x = Mathf.Min(point.x, _maxX);
        point.y = Mathf.Min(point.y, _maxY);
        return point;
    }

    private void PrepareRestore() {
        for (int i = 0; i < TempUpgrades.Count; i++) {
            // Object names are split on '_'. Part 1 is the upgrade name and part 2 the kind, so
            // "u_roof_s" goes under "roof" in the start list. A name with fewer than three parts
            // throws, and a kind other than "s" or "f" leaves the object out of both dictionaries.
            List<string> charsInUpgradeParsString = new List<string>(TempUpgrades[i].name.Split('_'));
            int count = charsInUpgradeParsString.Count;
            string name = charsInUpgradeParsString[1];
            string type = charsInUpgradeParsString[2];
            if (type == "s") {
                if (!_upgradesStart.ContainsKey(name)) _upgradesStart.Add(name, new List<GameObject>());
                _upgradesStart[name].Add(TempUpgrades[i]);
            } else if (type == "f") {
                if (!_upgradesFinish.ContainsKey(name)) _upgradesFinish.Add(name, new List<GameObject>());
                _upgradesFinish[name].Add(TempUpgrades[i]);
            }
        }
        // After this, the objects can be reached only through the two dictionaries.
        TempUpgrades.Clear();
    }

    /// <summary>
    /// Negative states count as 0. State 0 shows the start objects, state 1 the finished ones, and
    /// any other value, such as 2, hides both. Upgrades missing from the player's dictionary keep
    /// their current active state.
    /// </summary>
    private void InitRestore() {
        foreach (KeyValuePair<string, int> upgrade in Singleton<GameManager>.Instance.Player.Upgrades) {
            int state = upgrade.Value;
            string name = upgrade.Key;
            if (state < 0) state = 0;
            if (_upgradesStart.ContainsKey(name)) {
                List<GameObject> upgrades = _upgradesStart[name];
                for (int i = 0; i < upgrades.Count; i++) {
                    upgrades[i].SetActive(state == 0);
                }
            }
            if (_upgradesFinish.ContainsKey(name)) {
                List<GameObject> upgrades = _upgradesFinish[name];
                for (int i = 0; i < upgrades.Count; i++) {
                    upgrades[i].SetActive(state == 1);
                }
            }
        }

        _maxCameraSize = Camera.main.orthographicSize;
        _minCameraSize = _maxCameraSize / SCALE_COEF;
        Camera.main.orthographicSize = _maxCameraSize;

        float cameraRatio = (float)Screen.width / Screen.height;

        // With Width 1920, a 16:9 screen (ratio ≈ 1.778) and a minimum size of 3.333, _minX = -9.6
        // + 5.926 = -3.674 and _maxX = 3.674. With Height 1080, _minY = -5.4 + 3.333 = -2.067.
        _minX = -Width / 200f + cameraRatio * _minCameraSize;
        _maxX = Width / 200f - cameraRatio * _minCameraSize;
        _minY = -Height / 200f + _minCameraSize;
        _maxY = Height / 200f - _minCameraSize;
        Camera.main.transform.position = new Vector3(0, 0, CAMERA_Z);
    }

    void Start() {

        // PrepareRestore must run first because InitRestore reads the dictionaries it fills.
        PrepareRestore();
        InitRestore();
        // The component stays disabled until OnTransitionComplete re-enables it. Only normal mode
        // subscribes to that callback.
        this.enabled = false;
        bool isFinal = Singleton<GameManager>.Instance.Player.IsAllUpgraded();
        // In normal mode, layers are hidden only when everything is upgraded. In final mode, final
        // layers are shown when everything is upgraded and all layers are hidden otherwise.
        if(!IsFinal) {
            if(isFinal) {
                HideAllLayers();
            }
        } 
        else {
            if(isFinal) {
                ShowAllFinalLayers();
            } else {
                HideAllLayers();
            }
        }
        
        if (!IsFinal) {
            TransitionKit.onTransitionComplete += OnTransitionComplete;

            EventManager.OnChangeUpgradeVariantNeededEvent += OnChangeUpgradeVariantNeeded;
            EventManager.OnBuyUpgradeVariantEvent += OnBuyUpgradeVariant;
            EventManager.OnToggleUpgradeEvent += OnToggleUpgrade;
            EventManager.OnUserChangedEvent += OnUserChanged;
        } else {
            EventManager.OnBuyUpgradeVariantEvent += OnBuyUpgradeVariant;
            EventManager.OnUserChangedEvent += OnUserChanged;
        }
    }

    void OnTransitionComplete() {
        this.enabled = true;
    }

    protected void OnUserChanged(EventData e) {
        // A "replay_outro" key resets the "flag" upgrade to 0 and forces the all-upgraded result
        // to false for this call.
        bool isReplayOutro = e.Data.ContainsKey("replay_outro");
        if(isReplayOutro) {
            Singleton<GameManager>.Instance.Player.Upgrades["flag"] = 0;
        }
        bool isFinal = Singleton<GameManager>.Instance.Player.IsAllUpgraded() && !isReplayOutro;
        if (!IsFinal) {
            GameObject.Find("MainMenuFon").GetComponent<WeatherController>().TryChangeWeather();
            if (isFinal) {
                HideAllLayers();
            }
            else {
                // Uses the same visibility rules as InitRestore, then reactivates the masks, backs
                // and weather objects that HideAllLayers may have turned off.
                foreach (KeyValuePair<string, int> upgrade in Singleton<GameManager>.Instance.Player.Upgrades) {
                    int state = upgrade.Value;
                    string name = upgrade.Key;
                    if (state < 0) state = 0;
                    if (_upgradesStart.ContainsKey(name)) {
                        List<GameObject> upgrades = _upgradesStart[name];
                        for (int i = 0; i < upgrades.Count; i++) {
                            upgrades[i].SetActive(state == 0);
                        }
                    }
                    if (_upgradesFinish.ContainsKey(name)) {
                        List<GameObject> upgrades = _upgradesFinish[name];
                        for (int i = 0; i < upgrades.Count; i++) {
                            upgrades[i].SetActive(state == 1);
                        }
                    }
                }
                for (int i = 0; i < Masks.Count; i++) {
                    Masks[i].SetActive(true);
                }
                for(int i = 0; i < Backs.Count; i++) {
                    Backs[i].SetActive(true);
                }
                for(int i = 0; i < TempWeathers.Count; i++) {
                    TempWeathers[i].SetActive(true);
                }
            }
        } else {
            if(isFinal) {
                for (int i = 0; i < Masks.Count; i++) {
                    Masks[i].SetActive(true);
                }
                ShowAllFinalLayers();
            } else {
                HideAllLayers();
            }
            GameObject.Find("MainMenuFon").GetComponent<WeatherController>().TryChangeWeather();
        }
    }

    /// <summary>
    /// Waits 5.05 seconds, the same length as the hide coroutine, then refreshes the weather. Half
    /// a second later it turns the masks back on and refreshes the weather again.
    /// </summary>
    public IEnumerator ShowFinalAnimationCoroutine() {

        yield return new WaitForSeconds(5.05f);
        GameObject.Find("MainMenuFon").GetComponent<WeatherController>().TryChangeWeather();
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < Masks.Count; i++) {
            Masks[i].SetActive(true);
        }
        GameObject.Find("MainMenuFon").GetComponent<WeatherController>().TryChangeWeather();
    }

    public IEnumerator HideStartAnimationCoroutine() {
        float atime = 5.05f;
        float startVolume = 0;
        // Only in final mode is the sound volume tweened from its current value to 0 over 5.05
        // seconds and restored afterwards. In normal mode startVolume stays 0 and the volume is
        // left alone.
        if(IsFinal) {
            startVolume = Singleton<GameManager>.Instance.Player.SoundVolume;
            LeanTween.value(gameObject, startVolume, 0, atime).setOnUpdate((float val) => {
                Singleton<GameManager>.Instance.Settings.SetSoundVolume(val);
            });
        }
        yield return new WaitForSeconds(atime);
        GameObject.Find("MainMenuFon").GetComponent<WeatherController>().StopAll();
        if(IsFinal) {
            Singleton<GameManager>.Instance.Settings.SetSoundVolume(startVolume);
        }
        HideAllLayers();
    }

    private void ShowAllFinalLayers() {
    }

    /// <summary>
    /// Deactivates every mask, back, temporary upgrade, dictionary upgrade object and weather
    /// object.
    /// </summary>
    private void HideAllLayers() {


        for (int i = 0; i < Masks.Count; i++) {
            Masks[i].SetActive(false);
        }
        for (int i = 0; i < Backs.Count; i++) {
            Backs[i].SetActive(false);
        }
        for (int i = 0; i < TempUpgrades.Count; i++) {
            TempUpgrades[i].SetActive(false);
        }
        foreach (KeyValuePair<string, List<GameObject>> us in _upgradesStart) {
            for (int i = 0; i < us.Value.Count; i++) {
                us.Value[i].SetActive(false);
            }
        }
        foreach (KeyValuePair<string, List<GameObject>> uf in _upgradesFinish) {
            for (int i = 0; i < uf.Value.Count; i++) {
                uf.Value[i].SetActive(false);
            }
        }
        for(int i = 0; i < TempWeathers.Count; i++) {
            TempWeathers[i].SetActive(false);
        }
    }
}
