using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Volume bar of the options window.
/// </summary>
public class OptionsScrollbar : MonoBehaviour
{
	public Scrollbar AScrollbar;
}
