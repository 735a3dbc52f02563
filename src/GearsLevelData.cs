using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level asset for the gears minigame.
/// </summary>
[CreateAssetMenu(fileName = "GearsLevel_", menuName = "Minigames/Gears/Level", order = 2)]
public class GearsLevelData : ScriptableObject
{
	public List<GearData> Gears = new List<GearData>();
	public List<Vector3> ExtraPins = new List<Vector3>();
}
