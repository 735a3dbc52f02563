using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The data that exchange through events all across the game
/// </summary>
public class EventData
{
    /// <summary>
    /// The data content
    /// </summary>
	public Dictionary<string, System.Object> Data;   

	/// <summary>
	/// The event identifier key name
	/// </summary> 
	private string EventIdKey = "EventId";

	/// <summary>
	/// Initializes a new instance of the <see cref="EventData"/> class
	/// </summary>
	/// <param name="eventId">The event identifier</param>
	public EventData(string eventId)
	{
		Data = new Dictionary<string, System.Object>();
		// The id lives in the same dictionary as the payload, so a caller writing the "EventId"
		// key replaces the id.
		Data[EventIdKey] = eventId;
	}
	
	/// <summary>
	/// Logs event data to console
	/// </summary>
	public void Log()
	{
		// Throws KeyNotFoundException if the id entry was removed from Data.
		string dump = "Event: " + Data[EventIdKey] + "(";
		int dataCount = 0;
		foreach(KeyValuePair<string, System.Object> KP in Data) {
			dataCount++;
			// The id is skipped here because it already heads the dump.
			if (KP.Key != EventIdKey) {
				dump += KP.Key + ":" + KP.Value;
				if (dataCount < Data.Count) dump += " ";
			}
		}
		dump += ")";
		Debug.Log(dump);
	}
}
