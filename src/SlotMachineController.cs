/*
 * Runs a three-reel slot machine that costs one slot token per spin. SpinKnobDown spends a token
 * and locks the controls, and after a delay StartTween starts every reel with a random stop index.
 * OnStopSpin scores the result with GetRewards only once no reel is still turning. The reward
 * popup appears after a delay, and closing it unlocks the machine again through OnClosePopup and
 * OnRewardReceived. isPlay marks a spin in progress and blocks the side buttons, while two
 * coroutines blink the daily-rewards and spin buttons to draw attention.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineController : MonoBehaviour {
    public GameObject[] Slots;
    public GameObject knobeUp;
    public Sprite knobeUpN;
    public Sprite knobeUpH;
    public GameObject knobeDown;
    public GameObject token;
    public Button btnDailyRewards;
    public Sprite btnDailyRewardN;
    public Sprite btnDailyRewardH;
    public Image imgExclamation;
    public GameObject noMatch;
    /// <summary>
    /// Set from a paid spin until the reward popup closes or a result without a popup clears it;
    /// while it is set, further spins and the side buttons are ignored.
    /// </summary>
    public bool isPlay;
    public AudioSource spinningSound;

    /// <summary>
    /// Stop index of each reel, from 0 to 4, in the same order as the icons values.
    /// </summary>
    private int[] winPositions = new int[3];
    /// <summary>
    /// Scratch map from icon index to the number of reels that stopped on it, rebuilt each time a
    /// spin is scored.
    /// </summary>
    private Dictionary<int, int> iconsCount = new Dictionary<int, int>();
    /// <summary>
    /// Icon order sets the reward indices used in GetRewards: 0 is gold, 1 is feathers, 3 is
    /// power-ups, and 4 (Seven) is swapped for a random one of 0 to 3.
    /// </summary>
    private enum icons
    {
        GoldBar,
        PhoenixFeather,
        RoyalCommendation,
        PowerUps,
        Seven
    };

    private Coroutine _blinkDailyReward;
    private Coroutine _blinkKnobeUp;

    public AfterQuestPopup AAfterQuestPopup { get; set; }
    /// <summary>
    /// Once set, the spin button no longer starts blinking when the token display refreshes.
    /// </summary>
    private bool isFirstSpinMade;
    private bool _livesAdded;
    private GameObject _heartDockPlusPopupPrefab;
    private EventData _resourcesEventData;

    private void Start()
    {
        // Seeded from tutorial flag "24"; while it is false, the spin button blinks whenever
        // tokens are available.
        isFirstSpinMade = GameManager.Instance.Settings.User.IsTutorialShowed("24");

        // The reward popup is created once as a child of this machine and stays hidden until a
        // spin pays out.
        GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/Quests/AfterQuestPopup"));
        _heartDockPlusPopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/HeartDockPlusPopup", typeof(GameObject)) as GameObject;
        popup.transform.parent = transform;
        popup.transform.localScale = Vector3.one;
        popup.transform.localPosition = Vector3.zero;
        AAfterQuestPopup = popup.GetComponent<AfterQuestPopup>();
        AAfterQuestPopup.HidePopupForce();
    }

    private void OnEnable()
    {
        // On the first enable this runs before Start, so isFirstSpinMade is still false at that
        // point.
        ShowTokenAmount();

        // While daily rewards remain uncollected the exclamation mark shows, and the button blinks
        // only once tutorial flag "24" is set; a blink starts only when none is running, so at
        // most one such coroutine exists.
        if (!GameManager.Instance.Settings.User.IsAllDailyRewardsCollected())
        {
            if (_blinkDailyReward == null)
            {
                if (GameManager.Instance.Settings.User.IsTutorialShowed("24") == true) 
                    _blinkDailyReward = StartCoroutine(BlibkDailyRewardButton());
            }
            imgExclamation.enabled = true;
        }
        else
        {
            StopDailyRewardBlink();
            imgExclamation.enabled = false;
        }
    }

    private void OnDisable()
    {
        StopDailyRewardBlink();
        StopSpinBlink();
    }

    private void ShowTokenAmount()
    {
        Text txt = GameObject.Find("TokenCount").transform.GetComponent<Text>();

        // Stopping any running blink first keeps repeated refreshes from stacking coroutines.
        StopSpinBlink();

        float an = 1f;
        float delay = 0f;

        // With tokens, the count shows, the buy-more button (the text's parent) is locked and the
        // knob is usable. Without tokens, the text asks the player to buy more, the two buttons
        // swap roles, and the spin labels fade to 0.1 alpha after 2 seconds.
        if (GameManager.Instance.Settings.User.SlotTokens > 0)
        {
            if (!isFirstSpinMade) _blinkKnobeUp = StartCoroutine(BlinkSpinButton());

            txt.text = GameManager.Instance.Settings.User.SlotTokens.ToString();
            txt.transform.parent.GetComponent<Button>().interactable = false;
            knobeUp.GetComponent<Button>().interactable = true;
        }
        else
        {
            an = 0.1f;
            delay = 2f;
            txt.text = Localer.GetText("SM_BuyMore");
            txt.transform.parent.GetComponent<Button>().interactable = true;
            knobeUp.GetComponent<Button>().interactable = false;
        }

        LeanTween.textAlpha(knobeUp.transform.FindChild("txtSpin").GetComponent<RectTransform>(), an, 0.3f).setDelay(delay);
        LeanTween.textAlpha(knobeDown.transform.FindChild("txtSpin").GetComponent<RectTransform>(), an, 0.3f).setDelay(delay);
    }

    private IEnumerator BlibkDailyRewardButton()
    {
        // Blinks in half-second steps, using the normal sprite on even steps and the highlight
        // sprite on odd ones, until StopDailyRewardBlink stops it and resets the sprite.
        for (int i = 0; i < int.MaxValue; ++i)
        {
            if (i % 2 != 0) btnDailyRewards.image.sprite = btnDailyRewardH;
            else btnDailyRewards.image.sprite = btnDailyRewardN;
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void StopDailyRewardBlink()
    {
        if (_blinkDailyReward != null)
        {
            StopCoroutine(_blinkDailyReward);
            _blinkDailyReward = null;
        }
        btnDailyRewards.image.sprite = btnDailyRewardN;
    }

    private IEnumerator BlinkSpinButton()
    {
        for (int i = 0; i < int.MaxValue; ++i)
        {
            if (i % 2 != 0) knobeUp.GetComponent<Button>().image.sprite = knobeUpH;
            else knobeUp.GetComponent<Button>().image.sprite = knobeUpN;
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void StopSpinBlink()
    {
        if (_blinkKnobeUp != null)
        {
            StopCoroutine(_blinkKnobeUp);
            _blinkKnobeUp = null;
        }
        knobeUp.GetComponent<Button>().image.sprite = knobeUpN;
    }

    public void StartTween()
    {
        spinningSound.volume = GameManager.Instance.Settings.User.SoundVolume;
        spinningSound.Play();

        for (int i = 0; i < Slots.Length; i++)
        {
            SlotController control = Slots[i].GetComponent<SlotController>();

            if (i == 1)
            {
                winPositions[i] = (UnityEngine.Random.Range(0f, 1f) < 0.4f) ? winPositions[i - 1] : UnityEngine.Random.Range(0, 5);
            }

            // Each reel gets a stop index from 0 to 4 before its tween starts.
            winPositions[i] = UnityEngine.Random.Range(0, 5);
            control.winPosition = winPositions[i];
            control.StartTween();
        }
    }

    private IEnumerator ShowRewardPopup(GameData.RewardType rewardType, string rewardInfo)
    {
        // The 2.4-second wait equals the length of the no-match flicker in GetRewards.
        yield return new WaitForSeconds(2.4f);

        if (_livesAdded)
        {
            GameManager.Instance.EventManager.CallOnLivesCountChangedEvent(null);
            PlayPopupAddEffect();
            _livesAdded = false;
        }

        AAfterQuestPopup.transform.SetAsLastSibling();
        AAfterQuestPopup.SetSlotMachineType();
        AAfterQuestPopup.ShowAfterQuestPopup(rewardType, rewardInfo);
        // Closing the popup calls OnClosePopup, which clears isPlay and unlocks the machine.
        AAfterQuestPopup.onHide += OnClosePopup;
    }

    /// <summary>
    /// Spawns the heart-dock plus animation under /UICanvas/map_main_menu/HeartDock at a fixed
    /// offset; it plays only when lives were added before the popup.
    /// </summary>
    private void PlayPopupAddEffect()
    {
        MusicManager.playSound(GameData.AudioClips.rewarding_chime_2.ToString());
        var gObj = Instantiate(_heartDockPlusPopupPrefab, Vector3.zero, Quaternion.identity);
        gObj.transform.SetParent(transform.root.Find("/UICanvas/map_main_menu/HeartDock"), false);
        gObj.transform.localPosition = new Vector3(-45f, -10f, 0f);
        gObj.GetComponent<HeartDockPlusPopup>().StartAnimation();
        gObj.transform.SetAsLastSibling();
    }

    private void OnClosePopup()
    {
        isPlay = false;
        // OnRewardReceived runs 0.1 seconds later and restores the knob, the daily-rewards button
        // and the token display.
        Invoke("OnRewardReceived", 0.1f);
    }

    private IEnumerator PlaySound3Times()
    {
        for (int i = 0; i < 3; ++i)
        {
            MusicManager.playSound("rewarding chime 33");
            yield return new WaitForSeconds(0.8f);
        }
    }

    /// <summary>
    /// Scores the three stop indices: matching reels blink or a no-match banner flickers, and then
    /// the icon counts choose the reward.
    /// </summary>
    private void GetRewards()
    {

        // Blinking elements
        if (winPositions[0] == winPositions[1] && winPositions[0] == winPositions[2])
        {
            Slots[0].GetComponent<SlotController>().Blink();
            Slots[1].GetComponent<SlotController>().Blink();
            Slots[2].GetComponent<SlotController>().Blink();
        }
        else if (winPositions[0] == winPositions[1])
        {
            Slots[0].GetComponent<SlotController>().Blink();
            Slots[1].GetComponent<SlotController>().Blink();
        }
        else if (winPositions[0] == winPositions[2])
        {
            Slots[0].GetComponent<SlotController>().Blink();
            Slots[2].GetComponent<SlotController>().Blink();
        }
        else if (winPositions[1] == winPositions[2])
        {
            Slots[1].GetComponent<SlotController>().Blink();
            Slots[2].GetComponent<SlotController>().Blink();
        }
        else
        {
            // No match
            noMatch.SetActive(true);
            CanvasRenderer txtL2 = noMatch.transform.FindChild("Container/txtLine2").GetComponent<CanvasRenderer>();
            CanvasRenderer txtL2Outline = noMatch.transform.FindChild("Container/txtLine2Outline").GetComponent<CanvasRenderer>();
            // The value falls from 7 to 1 over 2.4 seconds, and its integer part sets the alpha:
            // 6.5 gives full alpha and 5.3 gives 0.4, so the line flickers. Below 2 it holds full
            // alpha until the banner hides.
            LeanTween.value(gameObject, 7f, 1f, 2.4f).setOnUpdate(delegate(float val) {
                if ((int)val % 2 == 0)
                {
                    txtL2.SetAlpha(1f);
                    txtL2Outline.SetAlpha(1f);
                }
                else
                {
                    txtL2.SetAlpha(0.4f);
                    txtL2Outline.SetAlpha(0.4f);
                }

                if (val < 2f)
                {
                    txtL2.SetAlpha(1f);
                    txtL2Outline.SetAlpha(1f);
                }

            }).setOnComplete(delegate {
                noMatch.SetActive(false);
            });
        }
        // Three chimes, 0.8 seconds apart, play for every result, including no match.
        StartCoroutine(PlaySound3Times());

        // Calculate how many wins
        iconsCount.Clear();

        for (int i = 0; i < winPositions.Length; i++)
        {
            if (iconsCount.ContainsKey(winPositions[i])) iconsCount[winPositions[i]]++;
            else iconsCount.Add(winPositions[i], 1);
        }

        // One key means all three reels matched, two keys mean a pair, and three keys mean no
        // match.
        List<int> keysList = new List<int>(iconsCount.Keys);

        // Rewards
        if (keysList.Count == 3)
        {
            // No match gives one of three consolation rewards at random; in this switch only the
            // silver-key case also adds an item to the user.
            switch (UnityEngine.Random.Range(0, 3)) {
                case 0:
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Gold, "2"));
                    break;
                case 1:
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Gold, "50"));
                    break;
                case 2:
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_CraftItem, "SilverKey"));
                    GameManager.Instance.Settings.User.AddItem(GameData.ItemType.silver_treasure_chest_key, 1);
                    break;
            }
        }
        else if (keysList.Count == 1)
        {
            // multiplier stays 1, so a triple pays 20 gold, 5 feathers or 5 power-ups.
            int multiplier = 1;
            // A triple Seven becomes a random reward from 0..3; case 2 has no arm, so that result
            // gives no popup and the machine is simply unlocked again.
            if (keysList[0] == 4) keysList[0] = UnityEngine.Random.Range(0, 4);

            switch (keysList[0])
            {
                case 0: // gold
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Gold, (multiplier * 20).ToString()));
                    break;
                case 1: // feathers
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_CraftItem, "PhoenixFeather " + (multiplier * 5).ToString()));
                    GameManager.Instance.Settings.User.Feathers += multiplier * 5;
                    break;
                case 3: // powerups
                    AddRandomPowerUp(multiplier * 5);
                    break;
                default:
                    OnClosePopup();
                    break;
            }
        }
        else
        {
            // Picks the key whose count is 2, so the reward follows the pair whatever order the
            // dictionary keys come in. For stops 3, 1, 3 the pair icon is 3, and the reward is one
            // power-up.
            int leftOut = (iconsCount[keysList[0]] == 2) ? 0 : 1;
            if (keysList[leftOut] == 4) keysList[leftOut] = UnityEngine.Random.Range(0, 4);

            switch (keysList[leftOut])
            {
                case 0: // gold
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_Gold, "5"));
                    break;
                case 1: // feathers
                    StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_CraftItem, "PhoenixFeather 1"));
                    GameManager.Instance.Settings.User.Feathers ++;
                    break;
                case 3: // powerups
                    AddRandomPowerUp(1);
                    break;
                // Index 2 gives no popup, so the machine is unlocked straight away.
                default:
                    OnClosePopup();
                    break;

            }
        }
    }

    private void OnRewardReceived()
    {
        knobeUp.SetActive(true);
        btnDailyRewards.interactable = true;
        ShowTokenAmount();
    }

    /// <summary>
    /// Draws uniformly among power-up types whose PowerUpsState is above -1, excluding None, and
    /// falls back to Bomb when none qualify. It then shows the popup and adds amount to that type's
    /// counter.
    /// </summary>
    private void AddRandomPowerUp(int amount)
    {
        List<GameData.PowerUpType> powerUpsList = new List<GameData.PowerUpType>();
        foreach (GameData.PowerUpType powerUp in Enum.GetValues(typeof(GameData.PowerUpType)))
        {
            print("powerupstate=" + GameManager.Instance.Settings.User.PowerUpsState[powerUp]);
            if (GameManager.Instance.Settings.User.PowerUpsState[powerUp] > -1 && powerUp != GameData.PowerUpType.None) powerUpsList.Add(powerUp);
        }
        if (powerUpsList.Count == 0) powerUpsList.Add(GameData.PowerUpType.Bomb);

        int idx = UnityEngine.Random.Range(0, powerUpsList.Count);

        StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_PowerUp, powerUpsList[idx].ToString() + " " + amount));
        GameManager.Instance.Settings.User.PowerUpCounter[powerUpsList[idx]] += amount;
    }

    /// <summary>
    /// True while any reel's SlotController still reports isTween.
    /// </summary>
    private bool IsRotate()
    {
        bool r = false;
        foreach (GameObject obj in Slots)
        {
            if (obj.GetComponent<SlotController>().isTween) r = true;
        }
        return r;
    }

    /// <summary>
    /// The stop sound plays on every call, but scoring runs only after the last reel has stopped.
    /// </summary>
    public void OnStopSpin()
    {
        MusicManager.playSound(GameData.AudioClips.slow_machine_slot_stop.ToString());
        bool res = IsRotate();
        if (!res)
        {
            spinningSound.Stop();
            GetRewards();
        }
    }

    /// <summary>
    /// Does nothing during a spin or without tokens. Otherwise it spends one token, slides the
    /// token graphic, locks the knob, buy-more and daily-rewards buttons, and starts the knob pull.
    /// </summary>
    public void SpinKnobDown()
    {
        if (!isPlay)
        {
            if (GameManager.Instance.Settings.User.SlotTokens > 0)
            {
                isFirstSpinMade = true;

                MusicManager.playSound(GameData.AudioClips.slow_machine_coin_drop.ToString());
                isPlay = true;
                GameManager.Instance.Settings.User.SlotTokens--;
                ShowTokenAmount();

                token.transform.localPosition = Vector2.zero;
                LeanTween.moveLocal(token, new Vector2(-150, 0), 0.5f);

                knobeUp.GetComponent<Button>().interactable = false;
                GameObject.Find("RemainingTokens").transform.GetComponent<Button>().interactable = false;
                btnDailyRewards.interactable = false;

                StartCoroutine("WaitAnkPickUpKnobe");
            }
        }
    }

    /// <summary>
    /// After 1.1 seconds the knob shows as pulled down and the reels start; 0.9 seconds later it
    /// springs back up.
    /// </summary>
    private IEnumerator WaitAnkPickUpKnobe()
    {
        yield return new WaitForSeconds(1.1f);

        MusicManager.playSound(GameData.AudioClips.slot_machine_level_pull.ToString());
        knobeUp.gameObject.SetActive(false);
        knobeDown.gameObject.SetActive(true);
        StartTween();

        yield return new WaitForSeconds(0.9f);

        knobeDown.gameObject.SetActive(false);
        knobeUp.gameObject.SetActive(true);
    }

    /// <summary>
    /// Both side buttons work only when no spin is running; they hide the slot machine UI and
    /// request another form through the event manager.
    /// </summary>
    public void OnDailyRewardsClick()
    {
        if (!isPlay)
        {
            Hide();
            EventData evData = new EventData("OnOpenFormNeededEvent");
            evData.Data["form"] = UIConsts.FORM_ID.DAILY_REWARDS;
            evData.Data["initiator"] = UIConsts.FORM_ID.SLOT_MACHINE;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(evData);
        }
    }

    public void OnBuyMoreButtonClick()
    {
        if (!isPlay)
        {
            Hide();
            EventData evData = new EventData("OnOpenFormNeededEvent");
            evData.Data["form"] = UIConsts.FORM_ID.SHOP;
            evData.Data["tab"] = "SlotToken";
            evData.Data["fromScreen"] = "slotmachine";
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(evData);
        }
    }

    /// <summary>
    /// The SlotMachineUIController must be on this object's grandparent.
    /// </summary>
    private void Hide()
    {
        SlotMachineUIController slotUI = transform.parent.parent.GetComponent<SlotMachineUIController>();
        slotUI.HideArrowAtButton();
        slotUI.Hide();

    }
}
