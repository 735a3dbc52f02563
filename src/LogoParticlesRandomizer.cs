/*
 * Restarts a random set of the listed particle systems, then reschedules itself after a random
 * delay between MinDelay and MaxDelay, repeating while the object lives.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogoParticlesRandomizer : MonoBehaviour
{
	public List<ParticleSystem> Particles;
	public float MinDelay = 5.0f;
	public float MaxDelay = 10.0f;
	public int MinStarsAtOnce = 1;
	public int MaxStarsAtOnce = 1;

	// Use this for initialization
	void Start ()
	{
		PlayNextParticle();
	}
	
	private void PlayNextParticle()
	{
		var cloneParticles = new List<int>();
		for (int k = 0; k < Particles.Count; k++)
		{
			cloneParticles.Add(k);
		}
		// Removing each pick from the index list keeps picks distinct; the int Range upper bound
		// is exclusive, hence MaxStarsAtOnce + 1.
		for (int k = Random.Range(MinStarsAtOnce, MaxStarsAtOnce + 1); k > 0; k--)
		{
			int iParticle = Random.Range(0, cloneParticles.Count);
			int index = cloneParticles[iParticle];
			cloneParticles.RemoveAt(iParticle);
			Particles[index].Stop();
			Particles[index].Play();
		}
		float fNextDelay = Random.Range(MinDelay, MaxDelay);
		Invoke("PlayNextParticle", fNextDelay);
	}
}
