/*
 * Asset, creatable from the editor menu, listing the knots of one symbols level.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "SymbolsLevel", menuName = "Minigames/Symbols/Level", order = 4)]
public class SymbolsLevelData : ScriptableObject
{
	public List<SymbolsKnotData> Knots;
}
