/*
 * Level asset holding the grid and clue dimensions, a layout offset, and the cells whose Checked
 * flag forms the solution.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "InvisiblePaintingLevel_", menuName = "Minigames/InvisiblrPainting/Level", order = 3)]
public class InvisiblePaintingLevelData : ScriptableObject
{
    public int FieldSize;
    public int DigitsSize;
    /// <summary>
    /// Added to the computed layout; a positive Dy moves the grid down.
    /// </summary>
    public int Dx;
    public int Dy;

    public List<InvisiblePaintingSlotData> Slots = new List<InvisiblePaintingSlotData>();
}
