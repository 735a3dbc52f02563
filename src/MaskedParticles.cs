using UnityEngine;

/// <summary>
/// Particles emitted inside the shape of a mask sprite, drawn over the object they sit on.
/// PlayTime below zero plays until stopped.
/// </summary>
public class MaskedParticles : MonoBehaviour
{
	public Sprite Mask;
	public GameObject ParentObject;
	public int PlayTime = 2;
	public bool DestroyOnComplete = true;
	public bool Playing;

	ParticleSystem[] _systems = new ParticleSystem[0];

	public void Init()
	{
		if (ParentObject == null)
			ParentObject = gameObject;
		_systems = ParentObject.GetComponentsInChildren<ParticleSystem>(true);
	}

	public void ModifySortingLayer(int layerId, int order)
	{
		foreach (var r in ParentObject.GetComponentsInChildren<ParticleSystemRenderer>(true))
		{
			r.sortingLayerID = layerId;
			r.sortingOrder = order;
		}
	}

	public void Play()
	{
		if (_systems.Length == 0)
			Init();
		foreach (var ps in _systems)
			ps.Play();
		Playing = true;
		if (PlayTime >= 0)
			Invoke("Complete", PlayTime);
	}

	void Complete()
	{
		foreach (var ps in _systems)
			if (ps) ps.Stop();
		Playing = false;
		if (DestroyOnComplete)
			Destroy(ParentObject);
	}
}
