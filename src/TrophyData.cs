/*
 * Serializable trophy entry holding a Reward, a Param and a single flag.
 */
using System;

[Serializable]
public class TrophyData
{
    public int Reward;
    public int Param;
    public bool IsSingle;
}
