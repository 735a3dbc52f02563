/*
 * Shows a remaining-moves counter in two text labels, but only when the current scene is the
 * match-3 challenge scene. Awake checks the scene once and subscribes to the dialog event, and
 * OnDestroy unsubscribes under the same flag, so the two stay paired. Start hides the group and
 * fills the labels with the full FewestMoves budget. A "show" event then fades the group in, and
 * an "update" event recomputes FewestMoves minus MovesUsed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AmadeusChellenge : MonoBehaviour 
{
    public CanvasGroup CanvasGroup;
    public Text BubbleText;
    public Text MovesText;

    private bool _enabled;
    
    private void Awake()
    {
        // Set once here; both subscribing in Awake and unsubscribing in OnDestroy read it.
        _enabled = Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3_CHALLANGE;
        if (_enabled == true)
        {
            EventManager.OnEventToAmadeusDialog += OnEventToAmadeusDialog;
        }
    }
    
    private void OnDestroy()
    {
        if ( _enabled == true )
        {
            EventManager.OnEventToAmadeusDialog -= OnEventToAmadeusDialog;
        }
    }

    private void OnEventToAmadeusDialog(EventData e)
    {
        string command = (string) e.Data["command"];

        if ( command == "show" )
        {
            MatchHelperTools.FadeInCanvasGroup(CanvasGroup, 0.5f);
        }
        else if ( command == "update" )
        {
            int points = Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves;
            points -= Singleton<GameManager>.Instance.Player.MatchBoardData.MovesUsed;
            // Clamped so going over budget shows 0: FewestMoves 20 and MovesUsed 23 gives -3,
            // which is shown as 0.
            points = Mathf.Max(0, points);
            BubbleText.text = String.Format(Localer.GetText("AmadeusChallenge"), points);
            MovesText.text = String.Format(Localer.GetText("AmadeusChallengeRemeining"), points);
        }
    }
    
    private void Start()
    {
        if (_enabled == true)
        {
            int points = Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves;
            // Starts transparent; only a later "show" command fades it in, over half a second.
            CanvasGroup.alpha = 0f;

            BubbleText.text = String.Format(Localer.GetText("AmadeusChallenge"), points);
            MovesText.text = String.Format(Localer.GetText("AmadeusChallengeRemeining"), points);
        }
    }
}
