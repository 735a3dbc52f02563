/*
 * Serializable record of a trophy's Param value and its completion flag.
 */
using System;

[Serializable]
public class TrophyCompleteData
{
    public int Param;
    public bool Completed;
}
