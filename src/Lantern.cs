/*
 * Listens for the final cave animation event from Awake until OnDestroy.
 */
using UnityEngine;

public class Lantern : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		EventManager.OnPlayFinalCaveAnimation += OnPlayFinalCaveAnimation;
	}

	void OnDestroy()
	{
		// Removing the handler stops the static event from calling into a destroyed object.
		EventManager.OnPlayFinalCaveAnimation -= OnPlayFinalCaveAnimation;
	}

	void Start () {
	}

	void OnPlayFinalCaveAnimation(EventData e)
	{
	}
}
