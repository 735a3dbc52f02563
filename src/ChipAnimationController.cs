using UnityEngine;

/// <summary>
/// The idle animations and particle effects of a chip object.
/// </summary>
public class ChipAnimationController : MonoBehaviour
{
	public void UpdateAnimationsState(bool state)
	{
		foreach (Animator animator in GetComponentsInChildren<Animator>(true))
		{
			animator.enabled = state;
		}
	}

	public void TurnOffEffects()
	{
		foreach (ParticleSystem effect in GetComponentsInChildren<ParticleSystem>(true))
		{
			effect.Stop();
		}
	}
}
