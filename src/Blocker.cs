/*
 * A Unity component that only tags its GameObject with a TileType.
 */
using UnityEngine;

public class Blocker : MonoBehaviour
{
  public TileType BlockerType;
}
