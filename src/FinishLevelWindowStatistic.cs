/*
 * Fills the finish-level window with the level's statistics and sets up the badge's rules popup.
 * Start attaches a PopupTrigger to the badge, configures it with a popup prefab, a text id and
 * localized texts, and then enables it. InitData, called separately, reads the player's current
 * match board data to write the move bonus, the done-over-total counters and the badge state.
 */
using UnityEngine;

using UnityEngine.UI;

public class FinishLevelWindowStatistic : MonoBehaviour
{
    public Text MovesBonusText;
    public Text MovesCounterText;
    public Text TreasureChestsCounterText;
    public Text RocksCounterText;
    public Text CaveCounterText;
    public Text BattleCounterText;
    public Text ChainsCounterText;
    public Text IronBarsCounterText;
    public Text CratesCounterText;
    public GameObject Badge;

    public GameObject BadgeFront;

    public PopupTrigger _popupTrigger;
    
    void Start ()
    {
        Object popupObject = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
        Transform parent = transform;
        
        _popupTrigger = Badge.AddComponent<PopupTrigger>();
        _popupTrigger.SetPopupPrefab(popupObject);
        _popupTrigger.SetParentForPopup(parent);
        _popupTrigger.SetTextId("badge_rules");
        // The trigger stays disabled while it is configured and is enabled only after the popup
        // texts are set.
        _popupTrigger.enabled = false;

        Transform popup = _popupTrigger.GetPopupScript().transform;
        // The popup must have children named NeededText and RewardAmount with Text components;
        // otherwise Find or GetComponent yields null and the assignment throws.
        popup.Find("NeededText").GetComponent<Text>().text = Localer.GetText("BadgesNeeded");
        popup.Find("RewardAmount").GetComponent<Text>().text = Consts.REWARD_FOR_BADGE.ToString();

        // showBadge is fixed at true, so the trigger always ends up enabled.
        bool showBadge = true;

        if (!showBadge)
        {
            _popupTrigger.enabled = false;

            Image badgeImage = Badge.GetComponent<Image>();
            badgeImage.CrossFadeAlpha(1f, 0f, false);
        }
        else
        {
            _popupTrigger.enabled = true;
        }
    }
    
    public void ButtonCloseOnClick()
    {
        var popup = transform.parent.gameObject;
        // RequireReceiver makes Unity log an error if nothing on the parent handles
        // ButtonCloseOnClick.
        popup.SendMessage("ButtonCloseOnClick", null, SendMessageOptions.RequireReceiver);
    }

    public void InitData()
    {
        MatchLevelData levelData = Singleton<GameManager>.Instance.Player.MatchBoardData;

        // The bonus is the move count times the points per move, placed into the localized format;
        // for example, 7 moves at 50 points each give 350.
        MovesBonusText.text = string.Format(Localer.GetText("FinishMoveBonus"), levelData.MoveCount * MatchConsts.POINTS_FOR_MOVE_BONUS);
        MovesCounterText.text = levelData.MoveCount.ToString();

        TreasureChestsCounterText.text = string.Format("{0}/{1}", levelData.BadgeStatistic.TrasureChestsOpened, levelData.BadgeStatistic.TrasureChestsTotal);
        RocksCounterText.text = string.Format("{0}/{1}", levelData.BadgeStatistic.ItemsInStonesCollected, levelData.BadgeStatistic.ItemsInStonesTotal);
        CratesCounterText.text = string.Format("{0}/{1}", levelData.BadgeStatistic.ClearedCrates, levelData.BadgeStatistic.TotalCrates);

        string caveString = "0/0";
        string battleString = "0/0";

        // Both counters read 0/0 when the level has no cave or battle area.
        CaveCounterText.text = caveString;
        BattleCounterText.text = battleString;
        

        foreach (var pair in levelData.AreaData)
        {
            // A cave area shows 1/1 only when its data exists and is completed, and 0/1 otherwise;
            // since every matching area overwrites the text, the last one enumerated decides.
            if (pair.Value.BoardType == BoardType.Cave)
            {
                if (pair.Value.CaveData != null)
                {
                    if (pair.Value.CaveData.Completed)
                    {
                        CaveCounterText.text = "1/1";
                        caveString = "1/1";
                    }
                    else
                    {
                        CaveCounterText.text = "0/1";
                        caveString = "0/1";
                    }

                }
                else
                {
                    CaveCounterText.text = "0/1";
                    caveString = "0/1";
                }
                
            }
            // Battle areas follow the same rule, with Finished in place of Completed.
            if (pair.Value.BoardType == BoardType.Battle)
            {
                if (pair.Value.BattleData != null)
                {
                    if (pair.Value.BattleData.Finished)
                    {
                        BattleCounterText.text = "1/1";
                        battleString = "1/1";
                    }
                    else
                    {
                        BattleCounterText.text = "0/1";
                        battleString = "0/1";
                    }
                }
                else
                {
                    BattleCounterText.text = "0/1";
                    battleString = "0/1";
                }
            }
                
        }
        
        ChainsCounterText.text = string.Format("{0}/{1}", levelData.BadgeStatistic.ClearedChains, levelData.BadgeStatistic.TotalChains);
        IronBarsCounterText.text = string.Format("{0}/{1}", levelData.BadgeStatistic.ClearedIronBars, levelData.BadgeStatistic.TotalIronBars);

        LevelProgress levelProgress = null;
        bool haveBadge = false;
        // A level with no saved progress entry counts as having no badge.
        if (Singleton<GameManager>.Instance.Player.LevelsStates.TryGetValue(Singleton<GameManager>.Instance.Player.CurrentLevelNumber, out levelProgress))
        {
            haveBadge = levelProgress.Badge;
        }

        if (!haveBadge)
        {
            BadgeFront.SetActive(false);
        }
        else
        {
            BadgeFront.SetActive(true);
        }
    }
}
