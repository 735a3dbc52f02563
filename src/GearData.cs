/*
 * Serializable gear description: start and final positions, type, scale, start and goal flags.
 */
using UnityEngine;

[System.Serializable]
public struct GearData
{
    public Vector2 StartPos;
    public Vector2 FinalPos;
    public int GearType;
    public bool IsGoal;
    public bool IsStart;
    public float Scale;
}
