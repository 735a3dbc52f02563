/*
 * Holds power-up sprites assigned in the inspector; it has no behaviour.
 */
using UnityEngine;

public class PowerupImagesContainer : MonoBehaviour
{
    public Sprite[] PowerupImages;
}
