/*
 * Serializable grid coordinate with a flag recording whether the slot is checked.
 */
using UnityEngine;

[System.Serializable]
public struct InvisiblePaintingSlotData
{
    public int X;
    public int Y;
    public bool Checked;
}
