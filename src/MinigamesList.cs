/*
 * Fills a scroll list at Start with one button per minigame level and sizes the content panel to
 * fit them, stacking the buttons top to bottom at a fixed spacing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MinigamesList : MonoBehaviour 
{
    /// <summary>
    /// Vertical distance between button centers, in the content panel's local units.
    /// </summary>
    const int BUTTONS_DY = 80;

    public GameObject ButtonPrefab;
    public ScrollRectMy AScrollRect;
    public Transform ContentPanel;
    
    List<MinigameSelectionButton> _buttons;

    void Start()
    {
        _buttons = new List<MinigameSelectionButton>();

        // Iterates every enum value from Pipes up to the Last sentinel, so this depends on the
        // enum's declaration order.
        for (EMinigameType i = EMinigameType.Pipes; i < EMinigameType.Last; ++i)
        {
            var buttonsNum = 10;

            // Each type gets ten levels, except PotionMixing and Symbols, which get no buttons.
            if (i == EMinigameType.PotionMixing || i == EMinigameType.Symbols)
                buttonsNum = 0;

            for (var j = 0; j < buttonsNum; j++)
            {
                GameObject inst = Instantiate(ButtonPrefab, new Vector3(0, 0, 0), Quaternion.identity);
                inst.transform.SetParent(ContentPanel, false);
                MinigameSelectionButton pb = inst.GetComponent<MinigameSelectionButton>();
                _buttons.Add(pb);
                // Levels are numbered from 0, so each listed type shows levels 0 to 9.
                pb.InitButton(i, j);
            }
        }

        // Set scroll content size
        float contentDY = BUTTONS_DY * _buttons.Count;
        // The panel is centered, so half the height goes above and half below; with 30 buttons the
        // height is 2400 and the vertical offsets become -1200 and 1200.
        float halfContentDY = contentDY/2f;
        RectTransform contentRT = ContentPanel.GetComponent<RectTransform>();
        contentRT.offsetMin = new Vector2(contentRT.offsetMin.x, -halfContentDY);
        contentRT.offsetMax = new Vector2(contentRT.offsetMax.x, halfContentDY);

        for (int i = 0; i < _buttons.Count; i++)
        {
            // Button centers start half a step below the top edge: with a half-height of 1200,
            // button 0 sits at 1160, button 1 at 1080 and button 29 at -1160.
            _buttons[i].transform.localPosition = new Vector3(0, halfContentDY - i * BUTTONS_DY - BUTTONS_DY / 2f);
        }
    }

    /// <summary>
    /// Checks whether a level asset loads from Resources for the type and level. Difference looks
    /// in its own prefab folder, the other listed types look under Levels, and any other type
    /// returns false.
    /// </summary>
    private bool LevelExists(EMinigameType mgt, int level)
    {
        if (mgt == EMinigameType.Difference)
            return Resources.Load("Prefabs/DifferenceLevels/DifferenceLevel_" + level.ToString()) != null;

        if (mgt == EMinigameType.Gears)
        {
            Object obj = Resources.Load("Levels/GearsLevel_" + level.ToString());
            return obj != null;
        }

        if (mgt == EMinigameType.InvisiblePainting)
        {
            Object obj = Resources.Load("Levels/InvisiblePaintingLevel_" + level.ToString());
            return obj != null;
        }

        if (mgt == EMinigameType.Symbols)
        {
            Object obj = Resources.Load("Levels/SymbolsLevel_" + level.ToString());
            return obj != null;
        }

        if (mgt == EMinigameType.PotionMixing)
        {
            Object obj = Resources.Load("Levels/PotionMixingLevel_" + level.ToString());
            return obj != null;
        }

        if (mgt == EMinigameType.Spellcasting)
        {
            Object obj = Resources.Load("Levels/SpellcastingLevel_" + level.ToString());
            return obj != null;
        }

        if (mgt == EMinigameType.Pipes)
        {
            Object obj = Resources.Load("Levels/PipesLevel_" + level);
            return obj != null;
        }
        return false;
    }
}
