/*
 * Asset holding one PotionMixingFlaskData per flask, created from the editor's asset menu.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "PotionMixingLevel_", menuName = "Minigames/PotionMixing/Level", order = 5)]
public class PotionMixingLevelData : ScriptableObject
{
    public List<PotionMixingFlaskData> Flasks;
}
