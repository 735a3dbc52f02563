/*
 * PlayLanternSound has an empty body, so calling it does nothing.
 */
using UnityEngine;

public class LogoLantern : MonoBehaviour {

	public void PlayLanternSound()
	{
	}

}
