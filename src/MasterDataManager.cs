/*
 * Serializable record of one secret cave entrance (id, linked and entry area indices, visibility,
 * closed flag, lock state, cells) and an int-keyed dictionary type for them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SecretCaveEntranceData
{

	public enum SecretCaveEntranceDataState{
		Locked,
		Unlocked,
		Used
	}
	public int Id;
	public int LinkedAreaIndex;
	public int EntryAreaIndex;
	public bool Visible;
	public bool Closed;
	public SecretCaveEntranceDataState State;
	public List<Cell> Cells;
}

public class DictSecretCaveEntranceData : SerializableDictionary<int,SecretCaveEntranceData>
{
	
}
