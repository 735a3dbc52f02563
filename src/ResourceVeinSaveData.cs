/*
 * Serializable record of a vein's id and its capacity.
 */
using System;

[Serializable]
public class ResourceVeinSaveData
{
	public int Id;
	public int Capacity;
}
