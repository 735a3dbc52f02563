/*
 * Serializable record of one dialogue: its background id, whether it can be skipped, and its
 * speeches in order.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DialogsData
{
	public string Name;
	public int BackId;
	public bool CanSkip;
	public List<Speech> Speeches = new List<Speech>(); 
}
