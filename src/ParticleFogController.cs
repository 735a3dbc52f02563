using UnityEngine;

/// <summary>
/// The fog particles over a fogged tile; turned off when the fog is cleared.
/// </summary>
public class ParticleFogController : MonoBehaviour
{
	public void TurnOffFog()
	{
		foreach (var ps in GetComponentsInChildren<ParticleSystem>())
			ps.Stop();
		Destroy(gameObject, 1f);
	}
}
