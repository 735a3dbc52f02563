/*
 * Shows one day of a daily-rewards table and lets the player claim it. InitSlot finds the child
 * widgets by name and then fills them from the assigned dailyReward, so dailyReward must be set
 * before InitSlot runs. Collected drives the look: 1 is greyed with a check, 0 gets a sunburst and
 * an active button, and -1 becomes claimable once the user's day count reaches the slot's day.
 * Clicking grants the reward into the shared user settings, marks the table entry collected and
 * plays a popup animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardsSlot : MonoBehaviour
{
    /// <summary>
    /// FillSlot, SetIcon and CollectDailyReward all read this reward, and CollectDailyReward writes
    /// the chosen PowerUpType back into it.
    /// </summary>
    public DailyReward dailyReward;
    public Image Icon;
    public Image IconCheck;
    public Text txtAmount;
    public Text txtDay;
    /// <summary>
    /// Indexed by reward kind: 0 gold, 1 feather, 2 token, 4 gold key, 5 to 10 the six power-up
    /// kinds, 11 artifact; index 3 is not read here.
    /// </summary>
    public Sprite[] Icons;
    public GameObject ButtonSlot;
    public GameObject SunburstPrefab;
    /// <summary>
    /// Created by CreateSunburst for a claimable slot; ButtonSlotOnClick fades it out and destroys
    /// it.
    /// </summary>
    private GameObject _sunburst;
    /// <summary>
    /// Used for a power-up reward until it is collected, because the power-up kind is only picked
    /// at collection.
    /// </summary>
    public Sprite PowerUpSprite;

    public void InitSlot()
    {
        // Transform.Find returns null for a missing child and GetComponent on it then throws, so
        // the prefab needs children named Icon, txtAmount, txtDay, IconCheck and ButtonSlot.
        Icon = transform.Find("Icon").GetComponent<Image>();
        txtAmount = transform.Find("txtAmount").GetComponent<Text>();
        txtDay = transform.Find("txtDay").GetComponent<Text>();
        IconCheck = transform.Find("IconCheck").GetComponent<Image>();
        ButtonSlot = transform.Find("ButtonSlot").gameObject;
        FillSlot();
    }

    private void FillSlot()
    {
        // An amount of 1 uses the '_descr1' localized text alone; any other amount prefixes the
        // number, e.g. 5 gold gives "5 " plus the '_descr2' text.
        if (dailyReward.Amount == 1)
        {
            txtAmount.text = Localer.GetText(dailyReward.RewardType.ToString() + "_descr1");
        }
        else
        {
            txtAmount.text = dailyReward.Amount.ToString() + " " + Localer.GetText(dailyReward.RewardType.ToString() + "_descr2");
        }
        txtDay.text = dailyReward.DayNum.ToString();
        // Starts from the unclaimable look; each branch below turns on only what its state needs,
        // and a Collected value other than 1, 0 or -1 keeps this look.
        IconCheck.enabled = false;
        ButtonSlot.SetActive(false);
        if (dailyReward.Collected == 1)
        {
            IconCheck.enabled = true;
            GreyOut();
        }
        else if (dailyReward.Collected == 0)
        {
            CreateSunburst();
        }
        else if (dailyReward.Collected == -1)
        {
            // A -1 day opens once DayNum is within gameDayCount: DayNum 3 opens when the count is
            // 3 and stays closed when it is 2. The table is indexed from 0, hence DayNum - 1.
            if (dailyReward.DayNum <= GameManager.Instance.Settings.User.gameDayCount)
            {
                GameManager.Instance.Settings.User.DailyRewardsTable[dailyReward.DayNum - 1].Collected = 0;
                CreateSunburst();
            }
        }

        SetIcon();
    }

    private void GreyOut()
    {
        Color color = new Color(1f, 1f, 1f, 0.5f);
        Icon.color = color;
        txtAmount.color = color;
        txtDay.color = color;
    }

    private void CreateSunburst()
    {
        ButtonSlot.SetActive(true);
        // The sunburst is parented to the slot and moved first among siblings so it draws behind
        // the icon, centred on it; its inner Image child is hidden and the icon shrinks to 0.8
        // while awaiting a claim.
        _sunburst = Instantiate(SunburstPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
        _sunburst.transform.SetParent(transform);
        _sunburst.transform.SetAsFirstSibling();
        _sunburst.transform.localPosition = Icon.transform.localPosition;
        _sunburst.transform.Find("Image").gameObject.SetActive(false);
        _sunburst.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        Icon.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
    }

    public void ButtonSlotOnClick()
    {
        // The button is deactivated before the reward is granted, so it stays inactive after this
        // claim.
        ButtonSlot.SetActive(false);
        if (_sunburst != null)
        {
            CanvasGroup cg = _sunburst.GetComponent<CanvasGroup>();
            Helpers.FadeOutCanvasGroup(_sunburst, cg, 0.5f, false);
            // The 1-second destroy delay outlasts the 0.5-second fade.
            Destroy(_sunburst, 1f);
        }
        Icon.transform.localScale = Vector3.one;
        IconCheck.enabled = true;
        CollectDailyReward();
    }

    private void SetIcon()
    {
        // Reward types not listed keep whatever sprite the Icon already has.
        switch (dailyReward.RewardType)
        {
            case GameData.DailyRewardType.DRT_Gold:
                Icon.sprite = Icons[0];
                break;
            case GameData.DailyRewardType.DRT_PhoenixFeather:
                Icon.sprite = Icons[1];
                break;
            case GameData.DailyRewardType.DRT_SlotTocken:
                Icon.sprite = Icons[2];
                break;
            case GameData.DailyRewardType.DRT_GoldKey:
                Icon.sprite = Icons[4];
                break;
            case GameData.DailyRewardType.DRT_PowerUp:
                // Only a collected power-up has a PowerUpType picked, so earlier it shows the
                // generic PowerUpSprite.
                if (dailyReward.Collected == 1)
                {
                    switch (dailyReward.PowerUpType)
                    {
                        case GameData.PowerUpType.Bomb:
                            Icon.sprite = Icons[5];
                            break;
                        case GameData.PowerUpType.Boots:
                            Icon.sprite = Icons[6];
                            break;
                        case GameData.PowerUpType.Lightning:
                            Icon.sprite = Icons[7];
                            break;
                        case GameData.PowerUpType.Morningstar:
                            Icon.sprite = Icons[8];
                            break;
                        case GameData.PowerUpType.Tornado:
                            Icon.sprite = Icons[9];
                            break;
                        case GameData.PowerUpType.Fire:
                            Icon.sprite = Icons[10];
                            break;
                    }
                }
                else
                {
                   Icon.sprite = PowerUpSprite;
                }
                break;
            case GameData.DailyRewardType.DRT_Artifact:
                Icon.sprite = Icons[11];
                break;
        }
    }

    private void CollectDailyReward()
    {
        switch (dailyReward.RewardType)
        {
            case GameData.DailyRewardType.DRT_Gold:
                GameManager.Instance.Settings.User.AddGoldGlobal(dailyReward.Amount, false);
                break;
            case GameData.DailyRewardType.DRT_PhoenixFeather:
                GameManager.Instance.Settings.User.Feathers += dailyReward.Amount;
                break;
            case GameData.DailyRewardType.DRT_SlotTocken:
                GameManager.Instance.Settings.User.SlotTokens += dailyReward.Amount;
                break;
            case GameData.DailyRewardType.DRT_GoldKey:
                GameManager.Instance.Settings.User.AddItem(GameData.ItemType.gold_treasure_chest_key, dailyReward.Amount);
                break;
            case GameData.DailyRewardType.DRT_PowerUp:
                // Candidates are power-ups whose state value is above -1, excluding None; with
                // none left, Bomb is the fallback, so the list is never empty when Random.Range
                // picks from it.
                var temp = new System.Collections.Generic.List<GameData.PowerUpType>();
                foreach (var iPowerUp in GameManager.Instance.Settings.User.PowerUpsState)
                {
                    if (iPowerUp.Value > -1 && iPowerUp.Key != GameData.PowerUpType.None)
                    {
                        temp.Add(iPowerUp.Key);
                    }
                }
                if (temp.Count == 0)
                {
                    temp.Add(GameData.PowerUpType.Bomb);
                }
                // The int Random.Range excludes its upper bound, so every index from 0 to Count -
                // 1 is equally likely.
                dailyReward.PowerUpType = temp[Random.Range(0, temp.Count)];
                // The dictionary indexer needs an existing PowerUpCounter entry for the picked
                // type and throws otherwise.
                GameManager.Instance.Settings.User.PowerUpCounter[dailyReward.PowerUpType] += dailyReward.Amount;
                // The icon switches to the chosen power-up so the popup animation below shows it.
                switch (dailyReward.PowerUpType)
                {
                    case GameData.PowerUpType.Bomb:
                        Icon.sprite = Icons[5];
                        break;
                    case GameData.PowerUpType.Boots:
                        Icon.sprite = Icons[6];
                        break;
                    case GameData.PowerUpType.Lightning:
                        Icon.sprite = Icons[7];
                        break;
                    case GameData.PowerUpType.Morningstar:
                        Icon.sprite = Icons[8];
                        break;
                    case GameData.PowerUpType.Tornado:
                        Icon.sprite = Icons[9];
                        break;
                    case GameData.PowerUpType.Fire:
                        Icon.sprite = Icons[10];
                        break;
                }
                break;
            case GameData.DailyRewardType.DRT_Artifact:
                // Artifact rewards open their window after 1 second by method name and skip the
                // pot animation below.
                Invoke("ShowArtifactWindow",1f);
                break;

        }
        MusicManager.playSound("collect_chronicle_rune");
        // Writing 1 to the shared table entry makes the next FillSlot show this day greyed with
        // its check.
        GameManager.Instance.Settings.User.DailyRewardsTable[dailyReward.DayNum - 1].Collected = 1;
        GreyOut();
        if(dailyReward.RewardType != GameData.DailyRewardType.DRT_Artifact)
        {
            ShowAnimation();
        }
        EventData e = new EventData("OnNeedUpdateSlotMachineBubbleEvent");
        GameManager.Instance.EventManager.CallOnNeedUpdateSlotMachineBubbleEvent(e);
      
    }

    private void ShowAnimation()
    {
        // The prefab is loaded from Resources on every claim; the clone is parented without
        // keeping world position, then placed on the slot and given the current icon sprite and
        // amount.
        var go = Resources.Load("Prefabs/UI/match_3_main_menu/ResourcePotPopup", typeof(GameObject)) as GameObject;
        var clone = Instantiate(go, Vector3.zero, Quaternion.identity);
        clone.transform.SetParent(this.transform, false);
        clone.transform.position = this.transform.position;
        clone.GetComponent<ResourcePotPopup>().StartAnimation(Icon.sprite.name, dailyReward.Amount);
        clone.GetComponent<ResourcePotPopup>().PotImage.sprite = Icon.sprite;
        clone.GetComponent<ResourcePotPopup>().PotImage.preserveAspect = true;
    }
}
