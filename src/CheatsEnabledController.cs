/*
 * Grows its object to double size over 2.5 seconds, labels whether match cheats are on, and
 * destroys itself after three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheatsEnabledController : MonoBehaviour
{
    public Text Text;
	void Start ()
	{
	    LeanTween.scale(gameObject, Vector3.one * 2, 2.5f);
        Destroy(gameObject, 3);
	    if (MatchCheats.IsCheatEnabled)
	    {
	        Text.text = "Cheats enabled!";
	    }
        else
	    {
	        Text.text = "Cheats disabled!";
	    }
	}


}
