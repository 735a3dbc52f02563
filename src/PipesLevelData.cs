/*
 * Level asset for the pipes puzzle, holding the grid size and its slot list.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "PipesLevel", menuName = "Minigames/Pipes/Level", order=1)]
public class PipesLevelData : ScriptableObject
{
    public Vector2 Size;
    public List<SlotData> Slots;
}
