/*
 * After the base show logic, makes a button group either fully visible and clickable, or hidden
 * and blocking no input.
 */
using UnityEngine;

public class UISetsChangerReplayOutro : UISetsChanger
{
    public CanvasGroup ButtonsGroup;
    public bool ShowWhenFinal = true;
    
    protected override void ShowElement(bool animated)
    {
        base.ShowElement(animated);
        // The group is shown exactly when IsAllUpgraded equals ShowWhenFinal. With the default
        // true it appears only once everything is upgraded; with false it appears only before
        // that.
        if ( Singleton<GameManager>.Instance.Player.IsAllUpgraded() )
        {
            if ( ShowWhenFinal )
            {
                ButtonsGroup.alpha = 1f;
                ButtonsGroup.interactable = true;
                ButtonsGroup.blocksRaycasts = true;
            }
            else
            {
                ButtonsGroup.alpha = 0f;
                ButtonsGroup.interactable = false;
                ButtonsGroup.blocksRaycasts = false;
            }
        }
        else if ( ShowWhenFinal == true )
        {
            ButtonsGroup.alpha = 0f;
            ButtonsGroup.interactable = false;
            ButtonsGroup.blocksRaycasts = false;
        }
        else
        {
            ButtonsGroup.alpha = 1f;
            ButtonsGroup.interactable = true;
            ButtonsGroup.blocksRaycasts = true;
        }
    }
}
