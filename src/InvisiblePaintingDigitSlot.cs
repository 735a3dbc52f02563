/*
 * Shows one clue number as a sprite and flashes a highlight when its line is solved. The board
 * sets the number at each load and recolours it after player edits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InvisiblePaintingDigitSlot : InvisiblePaintingSlot
{
    private const float HIGHLIGHT_SPEED = 0.2f;

    public Image Digit;
    public Image Highlight;

    /// <summary>
    /// Zero is padding, so its digit image is hidden.
    /// </summary>
    public override void SetNumber(int number)
    {
        Number = number;
        if (Number == 0)
            Digit.gameObject.SetActive(false);
        else
            Digit.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only non-zero clues change. The flash tween is cancelled first, so repeated solved updates
    /// restart the flash from 0.7 alpha.
    /// </summary>
    public override void UpdateNumber(List<Sprite> sprites, bool isCorrect)
    {
        if (Number > 0)
        {
            Sprite sprite = sprites[Number];
            if (sprite != Digit.sprite)
            {
                Digit.sprite = sprite;
                Digit.SetNativeSize();
            }

            if (isCorrect)
            {
                Highlight.gameObject.SetActive(true);
                Highlight.color = new Color(1, 1, 1, 0.7f);
                LeanTween.cancel(Highlight.gameObject);
                LeanTween.value(Highlight.gameObject, 0.7f, 0.0f, HIGHLIGHT_SPEED).setOnUpdate(val =>
                {
                    Highlight.color = new Color(1, 1, 1, val);
                }).setOnComplete(() =>
                {
                    Highlight.gameObject.SetActive(false);
                });
            }
        }
    }

    /// <summary>
    /// Final fade: clears the highlight and fades the digit to transparent over 0.3 seconds.
    /// </summary>
    public override void Hide()
    {
        Highlight.color = new Color(1, 1, 1, 0f);

        LeanTween.value(gameObject, 1, 0, 0.3f).setOnUpdate(delegate (float val)
        {
            Color color = new Color(1, 1, 1, val);
            Digit.color = color;
        });
    }
}
