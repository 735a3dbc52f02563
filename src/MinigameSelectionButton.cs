/*
 * Labels a button with a localized minigame name and level, and on click finds a
 * TestMinigamesMenuUIController on an ancestor and asks it to open that minigame at that level.
 * Enable, Disable and IsActive all work through the Button's interactable flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinigameSelectionButton : UIButton
{
    public Button Btn;
    public Text Txt;

    private EMinigameType _minigameType = EMinigameType.None;
    private int _level = 0;

    void Awake()
    {
        Btn.onClick.AddListener(() => { OnClick(); });
    }

    public void InitButton(EMinigameType minigameType, int level)
    {
        _minigameType = minigameType;
        _level = level;
        Txt.text = Localer.GetText(_minigameType.ToString()) + " : " + _level.ToString();
    }

    void OnClick()
    {
        if (ClickSound)
            MusicManager.playSound("button_click");
        
        Transform parent = transform.parent;
        // A CascadeLevel of 1 or less uses the direct parent; each step above 1 climbs one more
        // level, so 3 reaches the great-grandparent.
        if (CascadeLevel > 1)
        {
            for (int i = 1; i < CascadeLevel; i++)
            {
                parent = parent.parent;
            }
        }

        parent.GetComponent<TestMinigamesMenuUIController>().OpenMinigame(_minigameType, _level);
    }

    public override void Disable()
    {
        Btn.interactable = false;
    }
    
    public override void Enable()
    {
        Btn.interactable = true;
    }
    
    public override bool IsActive()
    {
        return Btn.interactable;
    }

}
