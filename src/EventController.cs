using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles cross class events in the game
/// </summary>
/// \ingroup EventManager
public class EventController : MonoBehaviour 
{
	/// <summary>
	/// The event method container delegate that register with EventManager
	/// </summary>
	/// <param name="ob">The data that pass along with event</param>
	public delegate void MethodContainer(EventData ob = null);

	/// <summary>
	/// Runs on object awake
	/// </summary>
	void Awake() 
	{
	}
}
