/*
 * A numbered toggle button that shows Number + 1. Each click flips its state and colors the text
 * red or black, then sends OnNormalItemEnterTemp with itself, or OnNormalItemExitTemp, to the
 * ancestor CascadeLevel levels up.
 */
using UnityEngine;
using UnityEngine.UI;

public class TempUpgradesViewButton : MonoBehaviour
{
    public Text AText;
    public int Number;
    public bool ClickSound = true;
    public int CascadeLevel = 2;

    Button _btn;
    bool _on;

    void Start()
    {
        AText.text = (Number + 1).ToString();
        _btn = GetComponent<Button>();
        _btn.onClick.AddListener(() => { OnClick();} );
    }

    void OnClick()
    {
        _on = !_on;
        if (ClickSound)
        {
            MusicManager.playSound("button_click");
        }
        
        Transform parent = transform.parent;
        // The default CascadeLevel of 2 targets the grandparent; a value of 1 or less targets the
        // direct parent.
        if (CascadeLevel > 1)
        {
            for (int i = 1; i < CascadeLevel; i++)
            {
                parent = parent.parent;
            }
        }

        if (_on) 
        {
            AText.color = Color.red;
            parent.SendMessage("OnNormalItemEnterTemp", this);
        }
        else 
        {
            AText.color = Color.black;
            parent.SendMessage("OnNormalItemExitTemp");
        }
    }
}
