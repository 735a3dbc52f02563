/*
 * Shows the first sprite of Sprites on Icon at wake; an empty list throws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HorseOnTutorScript : MonoBehaviour
{

    public List<Sprite> Sprites;
    public Image Icon;
    // Use this for initialization
    void Awake()
    {
        Icon.sprite = Sprites[0];
    }

}
