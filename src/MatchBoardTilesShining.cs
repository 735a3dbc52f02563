using UnityEngine;

/// <summary>
/// Runs one shine across a level tile: after Delay, the material's "_ShineLocation" goes from 0 to
/// 1 in SHINE_TIME seconds.
/// </summary>
public class MatchBoardTilesShining : MonoBehaviour
{
	public const float SHINE_TIME = 0.5f;

	public float Delay;
	public Material Material;

	public void Shine()
	{
		LeanTween.value(gameObject, 0f, 1f, SHINE_TIME).setDelay(Delay).setOnUpdate((float value) =>
		{
			Material.SetFloat("_ShineLocation", value);
		});
	}
}
