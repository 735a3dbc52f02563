/*
 * Shows one battle avatar panel for the side named by PlayerDependency. EventManager's
 * active-player changes switch the highlighter, and a coroutine feeds the current active player
 * through the same handler once battle data exists. The player side takes its name and sprite from
 * the game manager at Start. Only the enemy side listens for board UI changes, and it fills its
 * sprite, name and description from the battle's enemy skill.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BattleAvatarController : MonoBehaviour
{
    public BattlePlayer PlayerDependency;
    public GameObject Highlighter;
    public Text PlayerName;
    public Text DescriptionText;
    public List<Sprite> EnemiesSprites;
    public Image AvatarImage;
    private BattleEnemyLogicDifficult _enemySkill = BattleEnemyLogicDifficult.None;

    private void Awake()
    {
        EventManager.OnChangeBattlePlayer += OnChangeBattlePlayer;
        // OnDestroy unsubscribes under the same test, so PlayerDependency must not change in
        // between.
        if (this.PlayerDependency == BattlePlayer.Enemy)
        {
            EventManager.OnChangeBoardUIEvent += OnChangeBoardUI;
        }
    }

    private void OnDestroy()
    {
        EventManager.OnChangeBattlePlayer -= OnChangeBattlePlayer;
        if (this.PlayerDependency == BattlePlayer.Enemy)
        {
            EventManager.OnChangeBoardUIEvent -= OnChangeBoardUI;
        }
    }

    private void OnChangeBattlePlayer(EventData e)
    {
        // The highlighter is on only when the event's "Player" value is this panel's side.
        bool show = (BattlePlayer)e.Data["Player"] == this.PlayerDependency;
        if (this.Highlighter != null)
        {
            this.Highlighter.SetActive(show);
        }
        else
        {
            Debug.LogError("BattleAvatarController.Highlighter = null");
        }
    }

    private void Start()
    {
        this.Highlighter.SetActive(this.PlayerDependency == BattlePlayer.Player);
        StartCoroutine(this.UpdateHighlighterCoroutine());
        if (this.PlayerDependency == BattlePlayer.Player)
        {
            this.PlayerName.text = Singleton<GameManager>.Instance.Player.Name;

            int avatarId = Singleton<GameManager>.Instance.Player.AvatarId;
            this.AvatarImage.sprite = this.EnemiesSprites[avatarId];
        }
    }

    /// <summary>
    /// Returns false to keep polling while the player, board or active area is missing. Returns
    /// true to stop, and pushes the active battle player through OnChangeBattlePlayer only when
    /// battle data exists.
    /// </summary>
    private bool UpdateHighlighter()
    {
        if (Singleton<GameManager>.Instance.Player == null 
            || Singleton<GameManager>.Instance.Player.MatchBoardData == null
            || Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData == null)
        {
            return false;
        }
        if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData == null)
        {
            return true;
        }
        EventData e = new EventData("OnChangeBattlePlayer");
        e.Data["Player"] = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer;
        this.OnChangeBattlePlayer(e);
        return true;
    }

    private IEnumerator UpdateHighlighterCoroutine()
    {
        // Waits 1.9 s first, then checks every 0.1 s until UpdateHighlighter returns true.
        yield return new WaitForSeconds(1.9f);
        do
        {
            yield return new WaitForSeconds(0.1f);
        }
        while (this.UpdateHighlighter() == false);
    }

    private void OnChangeBoardUI(EventData e)
    {
        BoardType boardType = (BoardType)e.Data["BoardType"];
        // Runs only on the first Battle board event, while the skill is still None. The skill's
        // enum value indexes EnemiesSprites, and its name completes the keys "EnemyName_" and
        // "EnemyDescr_".
        if (boardType == BoardType.Battle && this._enemySkill == BattleEnemyLogicDifficult.None)
        {
            this._enemySkill = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.EnemySkill;
            this.AvatarImage.sprite = this.EnemiesSprites[(int)this._enemySkill];
            this.PlayerName.text = Localer.GetText("EnemyName_" + this._enemySkill.ToString());
            this.DescriptionText.text = Localer.GetText("EnemyDescr_" + this._enemySkill.ToString());
        }
    }
}
