/*
 * Empty MonoBehaviour whose Awake and OnDestroy do nothing.
 */
using UnityEngine;

public class ReshuffleAnimation : MonoBehaviour
{
	void Awake ()
	{
	}

	void OnDestroy ()
	{
	}
}
