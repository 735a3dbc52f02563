/*
 * Shows the reward granted after a quest, blacksmith visit or slot-machine spin, and switches the
 * window's header between those three sources. InitBase fills the reward name, description and
 * picture from the reward type and its info string, using per-type localization keys and fixed
 * indices into RewardSprites. For gold it also credits the user, and how it credits depends on
 * which header is active. So SetQuestType, SetBlacksmithType or SetSlotMachineType should run
 * before InitBase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AfterQuestWindowInnerData : MonoBehaviour
{
    /// <summary>
    /// Each reward case reads a fixed index from this list, the highest being 29, so it needs at
    /// least 30 entries for every case to resolve.
    /// </summary>
    public List<Sprite> RewardSprites;  // reward sprites
    /// <summary>
    /// These six objects form three icon/caption pairs, and each Set...Type method activates
    /// exactly one pair.
    /// </summary>
    public GameObject QuestIcon;
    public GameObject BlacksmithIcon;
    public GameObject QuestCaption;
    public GameObject BlacksmithCaption;
    public GameObject SlotMachineIcon;
    public GameObject SlotMachineCaption;

    // BONUS DESCRIPTION
    public void InitBase(GameData.RewardType reward, string rewardInfo)
    {
        // The children are looked up by name on every call, so "BonusDescriptionText",
        // "BonusNameText" and "RewardImage" must exist under this object. If one is missing, Find
        // returns null and the GetComponent call throws.
        Text ef = transform.Find("BonusDescriptionText").GetComponent<Text>();
        Text t = transform.Find("BonusNameText").GetComponent<Text>();
        Sprite sprite = null;
        // Localization keys are built by concatenating the enum value's name, so RT_Gold gives
        // keys such as "reward_descr_RT_Gold" and "reward_name_RT_Gold_plural".
        switch (reward)
        {
            case GameData.RewardType.RT_Gold:
                {
                    // Crediting gold is a side effect of displaying it. The slot-machine header
                    // calls AddGoldGlobal with false, and any other header uses the no-message
                    // variant. rewardInfo must be a plain integer here or int.Parse throws.
                    if(SlotMachineIcon.activeSelf)
                    {
                        Singleton<GameManager>.Instance.Settings.User.AddGoldGlobal(int.Parse(rewardInfo), false);
                    }
                    else
                    {
                        Singleton<GameManager>.Instance.Settings.User.AddGoldWithoutMessageGlobal(int.Parse(rewardInfo));
                    }                    
                    sprite = RewardSprites[0];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    // For example, "25" gives "25 " plus the plural name, while "1" or "0" shows
                    // only the singular name with no number.
                    int itemCount = int.Parse(rewardInfo);
                    if (itemCount > 1)
                    {
                        t.text = itemCount + " " + Localer.GetText("reward_name_" + reward + "_plural");
                    }
                    else
                    {
                        t.text = Localer.GetText("reward_name_" + reward + "_singular");
                    }
                } break;

            case GameData.RewardType.RT_Blacksmith:
                {
                    sprite = RewardSprites[19];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    t.text = Localer.GetText("reward_name_" + reward);
                } break;

            case GameData.RewardType.RT_Live:
                {
                    sprite = RewardSprites[29];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    t.text = Localer.GetText("reward_name_" + reward);
                } break;

            case GameData.RewardType.RT_PowerUp:
                {
                    // rewardInfo is either "Name" or "Name Count", separated by one space, and the
                    // name becomes part of both localization keys.
                    string[] rewardInfoSplit = rewardInfo.Split(' ');
                    string name = rewardInfoSplit[0];
                    if(name=="Morningstar")
                    {
                        sprite = RewardSprites[23];
                        string reward_description = Localer.GetText("reward_descr_" + reward + "_" + name);
                        // The "{0}" placeholder is replaced by the Morningstar upgrade level plus
                        // 3, so level 2 shows 5.
                        ef.text = reward_description.Replace("{0}", (Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + 3).ToString());
                    }
                    else
                    {
                        if (name == "Boots") {
                            sprite = RewardSprites[4];    
                        } else if (name == "Fire") {
                            sprite = RewardSprites[5];    
                        } else if (name == "Lightning") {
                            sprite = RewardSprites[6];    
                        } else if (name == "Wind" || name=="Tornado") {
                            sprite = RewardSprites[7];
                        } else if (name == "Bomb") {
                            sprite = RewardSprites[22];
                        }
                        ef.text = Localer.GetText("reward_descr_" + reward + "_" + name);
                    }
                    // With no count part, the plain name key is used with no singular or plural
                    // suffix.
                    if (rewardInfoSplit.Length <= 1)
                    {
                        t.text = Localer.GetText("reward_name_" + reward + "_" + name);
                    }
                    else
                    {
                        // The count after the space must parse as an integer. A count above 1 is
                        // shown in front of the plural name, and otherwise only the singular name
                        // appears.
                        int itemCount = int.Parse(rewardInfoSplit[1]);
                        if (itemCount > 1)
                        {
                            t.text = itemCount + "  " + Localer.GetText("reward_name_" + reward + "_" + name + "_plural");
                        }
                        else
                        {
                            t.text = Localer.GetText("reward_name_" + reward + "_" + name + "_singular");
                        }
                    }
                } break;

            case GameData.RewardType.RT_CraftItem:
                {
                    // Craft items use the same "Name" or "Name Count" format as power-ups.
                    string[] rewardInfoSplit = rewardInfo.Split(' ');
                    string name = rewardInfoSplit[0];
                    if (name=="OilCan") {
                        sprite = RewardSprites[8];    
                    } else if (name == "PhoenixFeather") {
                        sprite = RewardSprites[1];    
                    } else if (name == "Lantern") {
                        sprite = RewardSprites[9];    
                    } else if (name == "GoldKey") {
                        sprite = RewardSprites[2];    
                    } else if (name == "SilverKey") {
                        sprite = RewardSprites[28]; 
                    }
                    ef.text = Localer.GetText("reward_descr_" + reward + "_" + name);
                    if (rewardInfoSplit.Length <= 1)
                    {
                        // With no count, rewardInfo equals the name, so this key matches the one
                        // built from name.
                        t.text = Localer.GetText("reward_name_" + reward + "_" + rewardInfo);
                    }
                    else
                    {
                        int itemCount = int.Parse(rewardInfoSplit[1]);
                        if (itemCount > 1)
                        {
                            t.text = itemCount+"  " + Localer.GetText("reward_name_" + reward + "_" + name + "_plural");
                        }
                        else
                        {
                            t.text = Localer.GetText("reward_name_" + reward + "_" + name + "_singular");
                        }
                    }
                } break;

            case GameData.RewardType.RT_SlotTocken:
                {
                    sprite = RewardSprites[3];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    // Slot tokens put the raw info string in front of a single name key, without
                    // parsing it or choosing singular or plural.
                    t.text = rewardInfo + " " + Localer.GetText("reward_name_" + reward);
                } break;

            case GameData.RewardType.RT_RoyalCommendation:
                {
                    sprite = RewardSprites[25];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    int itemCount = int.Parse(rewardInfo);
                    if (itemCount > 1)
                    {
                        t.text = itemCount + " " + Localer.GetText("reward_name_" + reward + "_plural");
                    }
                    else
                    {
                        t.text = Localer.GetText("reward_name_" + reward + "_singular");
                    }
                }
                break;

            case GameData.RewardType.RT_Upgrade:
                {
                    // Only the Morningstar upgrade sets a sprite and texts.
                    if(rewardInfo=="Morningstar")
                    {
                        sprite = RewardSprites[13];
                        ef.text = Localer.GetText("reward_descr_" + reward + "_" + rewardInfo);
                        t.text = Localer.GetText("reward_name_" + reward + "_" + rewardInfo);
                    }
                }
                break;

            case GameData.RewardType.RT_Extractor:
                {
                    sprite = RewardSprites[14];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    t.text = Localer.GetText("reward_name_" + reward);
                }
                break;

            case GameData.RewardType.RT_Casino:
                {
                    sprite = RewardSprites[15];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    t.text = Localer.GetText("reward_name_" + reward);
                }
                break;

            case GameData.RewardType.RT_DowsingRod:
                {
                    sprite = RewardSprites[16];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    t.text = Localer.GetText("reward_name_" + reward);
                }
                break;

            case GameData.RewardType.RT_Bomb:
                {
                    sprite = RewardSprites[22];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    t.text = Localer.GetText("reward_name_" + reward);
                }
                break;

            case GameData.RewardType.RT_Morningstar:
                {
                    sprite = RewardSprites[23];
                    string reward_description = Localer.GetText("reward_descr_" + reward);
                    // This uses the same substitution as the Morningstar power-up: upgrade level
                    // plus 3 replaces "{0}".
                    ef.text = reward_description.Replace("{0}", (Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + 3).ToString());
                    t.text = Localer.GetText("reward_name_" + reward );
                }
                break;

            case GameData.RewardType.RT_MorningstarUpgrade:
                {
                    sprite = RewardSprites[24];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    t.text = Localer.GetText("reward_name_" + reward);
                }
                break;

            case GameData.RewardType.RT_ShieldGamePiece2:
                {
                    sprite = RewardSprites[25];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    t.text = Localer.GetText("reward_name_" + reward);
                }
                break;
            case GameData.RewardType.RT_ShieldGamePiece3:
                {
                    sprite = RewardSprites[26];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    t.text = Localer.GetText("reward_name_" + reward);
                }
                break;

            case GameData.RewardType.RT_ShieldGamePiece4:
                {
                    sprite = RewardSprites[27];
                    ef.text = Localer.GetText("reward_descr_" + reward);
                    t.text = Localer.GetText("reward_name_" + reward);
                }
                break;
        }

        // The image first takes the sprite's native size. Then only its width is capped at 120
        // while its height stays native, so a 200×80 sprite ends up 120×80.
        Image image = transform.Find("RewardImage").GetComponent<Image>();
        image.sprite = sprite;
        image.SetNativeSize();
        if(image.sprite.rect.width > 120)
            image.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 120);
    }

    public void ReInit()
    {
    }

    public void SetBlacksmithType()
    {
        // Turns on the blacksmith pair and turns off the quest and slot-machine pairs. This also
        // makes InitBase credit gold without a message.
        QuestIcon.SetActive(false);
        BlacksmithIcon.SetActive(true);
        QuestCaption.SetActive(false);
        BlacksmithCaption.SetActive(true);
        SlotMachineIcon.SetActive(false);
        SlotMachineCaption.SetActive(false);
    }

    public void SetQuestType()
    {
        // Turns on the quest pair and turns off the others.
        QuestIcon.SetActive(true);
        BlacksmithIcon.SetActive(false);
        QuestCaption.SetActive(true);
        BlacksmithCaption.SetActive(false);
        SlotMachineIcon.SetActive(false);
        SlotMachineCaption.SetActive(false);
    }

    public void SetSlotMachineType()
    {
        // Turns on the slot-machine pair, which is the only state in which InitBase credits gold
        // through AddGoldGlobal.
        QuestIcon.SetActive(false);
        BlacksmithIcon.SetActive(false);
        QuestCaption.SetActive(false);
        BlacksmithCaption.SetActive(false);
        SlotMachineIcon.SetActive(true);
        SlotMachineCaption.SetActive(true);
    }
}
