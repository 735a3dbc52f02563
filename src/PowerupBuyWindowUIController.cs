/*
 * Runs a purchase popup for a single power-up that is bought with global gold. OpenForm reads the
 * power-up type from the event and fills in its icon, localized name, description and cost, then
 * calls UpdateBuyButton to enable or dim the buy button. A buy click charges the gold, adds one to
 * the stored counter, plays a floating "+1" effect at a per-type position, broadcasts
 * OnPowerUpChangedEvent and closes. When the window was opened from the resurrect screen, closing
 * it reopens the resurrect window through the event manager. The buy-gold button hides this popup
 * and opens the shop's gold tab instead.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PowerupBuyWindowUIController : BaseUIController
{   
    /// <summary>
    /// Offset the "+1" popup travels from its start position. For Bomb it moves from (7,174) to
    /// (7,244).
    /// </summary>
    public static Vector3 BUY_POWERUP_EFFECT_DISTANCE = new Vector3(0, 70, 0);
    
    private GameData.PowerUpType _powerupType;

    private UIButton _powerupBuyButton;
    private Text _nameText;
    private Text _descriptionText;
    private Text _costText;
    private Text _globalGoldText;
    private Image _Icon;
    private int _cost;
    private GameObject _popupPrefab;
    private GameObject _fon;
    /// <summary>
    /// Set in OpenForm and cleared by both close paths, so a second OpenForm call while the window
    /// is up is refused.
    /// </summary>
    private bool _isShowing;
    /// <summary>
    /// Start position of the "+1" effect for each power-up type. The buy handler indexes this
    /// dictionary directly, so any type that can be bought needs an entry.
    /// </summary>
    private Dictionary<GameData.PowerUpType, Vector3> _effectsPoses = null;
    
    //fromScreen = "resurrect" show and reopen resurrect window after buying
    private string _fromScreen;
    
    /// <summary>
    /// Mirrors the affordability check in UpdateBuyButton. The click handler checks it because
    /// dimming the button does not disable it.
    /// </summary>
    private bool _canBuy = false;
    private GameObject _resurrectPatch;
        
    public override bool OpenForm(EventData e)
    {
        TryRescale();
        
        if (_isShowing)
        {
            return false;
        }
        
        // The "powerup" entry is cast straight to the enum, so the caller has to supply it.
        _powerupType = (GameData.PowerUpType)e.Data["powerup"];
        _resurrectPatch.SetActive(false);
        _fromScreen = null;
        
        // A "resurrect" origin together with a "resurrect_patch" key shows only the patch overlay.
        // It returns before the texts, cost or _isShowing are set.
        if (e.Data.TryGetValue("fromScreen", out var fromScreenObj)) {
            _fromScreen = (string)fromScreenObj;
            if (_fromScreen == "resurrect" && e.Data.ContainsKey("resurrect_patch")) {
                _resurrectPatch.SetActive(true);
                return true;
            }
        }

        // The sprite index is the enum value minus one, so a type with value 1 uses the
        // container's first image.
        _Icon.sprite = (_fon.GetComponent(typeof(PowerupImagesContainer)) as PowerupImagesContainer).PowerupImages[(int)_powerupType - 1];
        _Icon.SetNativeSize();
        _nameText.text = Localer.GetText(_powerupType.ToString());

        string descr = Localer.GetText(_powerupType.ToString() + "_descr");
        
        if (_powerupType == GameData.PowerUpType.Morningstar)
        {
            // The description's {0} placeholder takes the upgrade level plus 3. An upgrade level
            // of 2 shows "5".
            int level = Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + 3;
            descr = descr.Replace("{0}", level.ToString());
        }
        _descriptionText.text = descr;
        
        // The cost has to be stored before UpdateBuyButton, which compares it with the current
        // gold.
        _cost = Singleton<GameManager>.Instance.GameData.XMLPowerUpData[_powerupType].GoldBarsCosts;
        _costText.text = _cost.ToString();
        UpdateBuyButton();
        _isShowing = true;
        
        return true;
    }

    /// <summary>
    /// Caches the child UI references by name and fills the effect positions. It then deactivates
    /// the object, so the window stays hidden until it is opened.
    /// </summary>
    void Start()
    {
        _isShowing = false;
        _effectsPoses = new Dictionary<GameData.PowerUpType, Vector3>();
        _effectsPoses.Add(GameData.PowerUpType.Bomb, new Vector3(7, 174));
        _effectsPoses.Add(GameData.PowerUpType.Boots, new Vector3(17, 66));
        _effectsPoses.Add(GameData.PowerUpType.Lightning, new Vector3(17, -19));
        _effectsPoses.Add(GameData.PowerUpType.Morningstar, new Vector3(17, -98));
        _effectsPoses.Add(GameData.PowerUpType.Tornado, new Vector3(17, -174));
        _effectsPoses.Add(GameData.PowerUpType.Fire, new Vector3(17, -264));

        Transform fon = transform.Find("PowerupBuyFon");
        _fon = fon.gameObject;
        _nameText = fon.Find("NameText").GetComponent<Text>();
        _descriptionText = fon.Find("DescriptionText").GetComponent<Text>();
        _costText = fon.Find("CostText").GetComponent<Text>();
        _globalGoldText = fon.Find("GlobalGoldCount").GetComponent<Text>();
        _Icon = fon.Find("Icon").GetComponent<Image>();
        
        _powerupBuyButton = transform.Find("PowerupBuyButton").GetComponent<UIButton>();
        _resurrectPatch = transform.Find("ResurrectPatch").gameObject;
        _resurrectPatch.SetActive(false);

        this.gameObject.SetActive(false);
    }

    public void PowerupBuyButtonOnClick()
    {
        // Buying is refused while at least one Bomb is already held, so the Bomb counter only goes
        // from 0 to 1 here.
        if (_powerupType == GameData.PowerUpType.Bomb &&
            Singleton<GameManager>.Instance.Settings.User.PowerUpCounter[GameData.PowerUpType.Bomb] > 0) {
            return;
        }
        if (!_canBuy)
            return;

        MusicManager.playSound("buy_item_from_shop");
        // The popup prefab is loaded from Resources on the first purchase and reused after that.
        if (_popupPrefab == null)
            _popupPrefab = Resources.Load("Prefabs/UI/powerup_buy/PowerupBuyPlus1Anim", typeof(GameObject)) as GameObject;

        GameObject popup = Instantiate(_popupPrefab, transform.position, transform.rotation);
        // Passing false keeps local values, so the anchored position set below is relative to this
        // window's parent.
        popup.transform.SetParent(transform.parent, false);

        Vector3 beginEffectPos = _effectsPoses[_powerupType];

        RectTransform popupRectTransfrom = popup.GetComponent<RectTransform>();
        popupRectTransfrom.anchoredPosition3D = beginEffectPos;

        GameObject text = popup.transform.Find("Text").gameObject;

        // Moves the popup by BUY_POWERUP_EFFECT_DISTANCE over 1 second with ease-out.
        LeanTween.value(popup, beginEffectPos, beginEffectPos + BUY_POWERUP_EFFECT_DISTANCE, 1f)
            .setEase(LeanTweenType.easeOutQuad).setOnUpdate((Vector3 vec) =>
            {
                popupRectTransfrom.anchoredPosition3D = vec;
            });

        // The text fades in over 0.2 s, starts fading out at 0.75 s and is gone by 0.95 s. The
        // popup is then destroyed at 1.1 s, after both tweens end.
        LeanTween.textAlpha(text.GetComponent<RectTransform>(), 1f, 0.2f);
        LeanTween.textAlpha(text.GetComponent<RectTransform>(), 0f, 0.2f).setDelay(0.75f);

        Destroy(popup, 1.1f);


        // Gold is taken after the effect has started. The counter is read, incremented and written
        // back through the indexer.
        Singleton<GameManager>.Instance.Settings.User.RemoveGoldGlobal(_cost);
        int countPU = Singleton<GameManager>.Instance.Settings.User.PowerUpCounter[_powerupType];
        countPU++;
        Singleton<GameManager>.Instance.Settings.User.PowerUpCounter[_powerupType] = countPU;

        EventData eventData = new EventData("OnPowerUpChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(eventData);
        
        // Refreshes the shown gold amount before the window closes.
        UpdateBuyButton();
        ButtonCloseOnClick();
    }

    /// <summary>
    /// Shows the current global gold and sets _canBuy from cost &lt;= gold. With a cost of 30 and
    /// 25 gold, the button is dimmed to 0.4 alpha and made non-interactable.
    /// </summary>
    private void UpdateBuyButton()
    {
        int currentCount = Singleton<GameManager>.Instance.Settings.User.GetGoldCountGlobal();
        _globalGoldText.text = currentCount.ToString();
        
        if (_cost <= currentCount)
        {
            _canBuy = true;
            _powerupBuyButton.Enable();
            var group = _powerupBuyButton.GetComponent<CanvasGroup>();
            group.alpha = 1f;
            group.interactable = true;
        }
        else
        {
            _canBuy = false;
            var group = _powerupBuyButton.GetComponent<CanvasGroup>();
            group.alpha = 0.4f;
            group.interactable = false;
        }
    }

    /// <summary>
    /// Called by both the close button and a finished purchase.
    /// </summary>
    public void ButtonCloseOnClick()
    {
        _isShowing = false;
        Hide();
        if (!String.IsNullOrEmpty(_fromScreen) && _fromScreen == "resurrect")
        {
            // The window is reopened after UIConsts.SHOW_TWEEN_TIME. Invoke finds the method by
            // its name string, so renaming CallResurrectWindow stops this call without any compile
            // error.
            Invoke("CallResurrectWindow", UIConsts.SHOW_TWEEN_TIME);
        }
    }

    private void CallResurrectWindow()
    {
        EventData openFormData = new EventData("OnOpenFormNeededEvent");
        openFormData.Data["form"] = UIConsts.FORM_ID.RESURRECT_WINDOW;
        
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(openFormData);
    }

    /// <summary>
    /// Opens the shop on its gold tab. The "resurrect_patch" flag and a Boots power-up go with the
    /// request.
    /// </summary>
    public void ButtonBuyGoldOnClick()
    {
        _isShowing = false;
        Hide();

        EventData openFormData = new EventData("OnOpenFormNeededEvent");
        openFormData.Data["form"] = UIConsts.FORM_ID.SHOP;
        openFormData.Data["tab"] = "gold";
        openFormData.Data["powerup"] = GameData.PowerUpType.Boots;
        openFormData.Data["resurrect_patch"] = true;
        
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(openFormData);
    }

}
