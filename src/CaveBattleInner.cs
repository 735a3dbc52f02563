/*
 * Switches a single panel between a cave view and a battle view, and writes the prize amount to
 * the same reward text in both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CaveBattleInner : MonoBehaviour 
{
    public GameObject BattleObjects;
    public GameObject CaveObjects;

    public Text RewardAmountText;
    public Image PlayersAvatarImage;
    public Image EnemiesAvatarImage;

    public List<Sprite> EnemiesSprites;
    public List<Sprite> PlayersSprites;
    
    public void ShowCave(int prizeAmount)
    {
        CaveObjects.SetActive(true);
        BattleObjects.SetActive(false);
        RewardAmountText.text = prizeAmount.ToString();
    }
    
    public void ShowBattle(BattleEnemyLogicDifficult ailevel, int prizeAmount)
    {
        CaveObjects.SetActive(false);
        BattleObjects.SetActive(true);

        // Both sprite lists are indexed directly, by the player's avatar id and by the enum's
        // integer value, so each list needs an entry for every possible index or the lookup
        // throws.
        PlayersAvatarImage.sprite = PlayersSprites[Singleton<GameManager>.Instance.Player.AvatarId];
        EnemiesAvatarImage.sprite = EnemiesSprites[(int)ailevel];

        RewardAmountText.text = prizeAmount.ToString();
    }
}
