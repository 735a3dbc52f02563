using UnityEngine;

/// <summary>
/// Random shake of a chip or blocker: Offset is a new random offset within the strength on every
/// update until the duration has passed, then zero.
/// </summary>
public class CellTremble
{
	public Vector3 Offset;

	private float _strength;
	private float _duration;
	private float _time;

	public void StartTremble(float strength, float duration)
	{
		_strength = strength;
		_duration = duration;
		_time = 0;
	}

	public void SetStrength(float strength)
	{
		_strength = strength;
	}

	public void Update(float dt)
	{
		_time += dt;
		Offset = IsDone() ? Vector3.zero : new Vector3(Random.Range(-_strength, _strength), Random.Range(-_strength, _strength), 0);
	}

	public bool IsDone()
	{
		return _time >= _duration;
	}
}
