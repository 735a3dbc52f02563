/*
 * Holds an ordered list of chip types and an index; Next returns the chip at that index, or
 * ChipType.None when empty or out of range.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class SequenceData
{
	public SequenceData()
	{
		Sequence = new List<ChipType>();
		Activated = 0;
	}
	public List<ChipType> Sequence{get;set;}
	public int Activated{get;set;}
	
	public ChipType Next
	{
		get
		{
			if (Activated < 0 || Sequence.Count == 0 || Activated >= Sequence.Count)
				return ChipType.None;
			return Sequence[Activated];
		}
	}
}
