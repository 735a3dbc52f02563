using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves an object's local position from start to end along a spline shape. Spline points are
/// normalised: x runs from 0 (start) to 1 (end) and y is the sideways offset, in units of the
/// start-end distance.
/// </summary>
public class MoveSplineAction : ZAction
{
	private GameObject _object;
	private List<Vector3> _points;
	private Vector3 _start;
	private Vector3 _end;
	private float _duration;
	private float _time;

	public MoveSplineAction(GameObject obj, List<Vector3> points, Vector3 start, Vector3 end, float duration)
	{
		_object = obj;
		_points = points;
		_start = start;
		_end = end;
		_duration = duration;
	}

	public override void Start()
	{
		_object.transform.localPosition = _start;
	}

	public override void Update(float dt)
	{
		_time += dt;
		float t = Mathf.Clamp01(_time / _duration);
		// The points are spread evenly over the time: segment i covers t in [i/n, (i+1)/n].
		float s = t * (_points.Count - 1);
		int i = Mathf.Min((int)s, _points.Count - 2);
		Vector3 p = Vector3.Lerp(_points[i], _points[i + 1], s - i);
		Vector3 dir = _end - _start;
		_object.transform.localPosition = _start + dir * p.x + new Vector3(-dir.y, dir.x, 0) * p.y;
		if (t >= 1)
		{
			SetComplete();
		}
	}
}
