using UnityEngine;

/// <summary>
/// Clips an item in a rock to its tile area ("_Clip" on its material) until ShowAll shows it whole.
/// </summary>
public class TileAreaClip : MonoBehaviour
{
	void Awake()
	{
		GetComponent<SpriteRenderer>().material.SetFloat("_Clip", 1f);
	}

	public void ShowAll()
	{
		GetComponent<SpriteRenderer>().material.SetFloat("_Clip", 0f);
	}
}
