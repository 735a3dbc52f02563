/*
 * Declares only a showing flag, a speed constant and a button field.
 */
using UnityEngine;
using UnityEngine.UI;

public class LivesAskPopup : MonoBehaviour
{
	private const float SHOW_HIDE_SPEED = 0.2f;
	
	private Transform _button;
	public bool IsShowing { get; set; }
}
