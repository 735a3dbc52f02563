/*
 * Stores one level as an asset: knot layouts, hint and exact-path ids, decoy symbol strings, start
 * and end knots, mask use and required percentage.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SpellcastingLevel_", menuName = "Minigames/Spellcasting/Level", order = 6)]
public class SpellcastingLevelData : ScriptableObject {
    public List<SpellcastingKnotData> Knots;
    public List<int> BlinkPoints;
    public List<int> ExactPath;
    public List<string> FakeSymbols;
    public bool IsExactPath;
    public int StartPoint;
    public int EndPoint;
    public bool UseMask;
    public float NeedCorrectPercents;
}
