/*
 * Base for field and clue slots, so the board can store both kinds in one array type; the virtual
 * members do nothing by default, and IsCorrect returns true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InvisiblePaintingSlot : MonoBehaviour
{
    /// <summary>
    /// Player mark, solution value, and the clue number used by digit slots.
    /// </summary>
    public bool Checked;
    public bool CorrectChecked;
    public int Number;

    public Image Back;
    public bool IsDigitSlot = true;

    public virtual void InitSlot(bool isChecked, int xx, int yy)
    {
    }

    public virtual void SetNumber(int number)
    {
    }

    public virtual void UpdateNumber(List<Sprite> sprites, bool isCorrect)
    {
    }

    public virtual void Hide()
    {
    }

    public virtual bool IsCorrect()
    {
        return true;
    }

    void OnDrawGizmos()
    {
    }
}
