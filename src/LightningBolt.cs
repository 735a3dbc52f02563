/*
 * Initialize sets the segment count that ActivateBolt and GetPoint use. Each UpdateBolt lowers the
 * alpha, and Draw applies it to the child sprites.
 */
using UnityEngine;

/// <summary>
/// A jagged bolt between two points, made of segments; it fades out and is complete when gone.
/// </summary>
public class LightningBolt : MonoBehaviour
{
	public float FadeOutRate = 0.03f;
	public bool IsComplete { get { return _alpha <= 0f; } }

	Vector2[] _points = new Vector2[0];
	Color _color;
	float _alpha;
	int _segments;

	public void Initialize(int segments)
	{
		// At least one segment keeps the divisions and point indexing valid.
		_segments = Mathf.Max(1, segments);
	}

	public void ActivateBolt(Vector2 source, Vector2 dest, Color color, float thickness)
	{
		_color = color;
		_alpha = 1f;
		_points = new Vector2[_segments + 1];
		Vector2 dir = dest - source;
		Vector2 normal = new Vector2(-dir.y, dir.x).normalized;
		for (int i = 0; i <= _segments; i++)
		{
			float t = (float)i / _segments;
			// Both ends stay fixed. Inner points shift sideways by up to 10% of the length, so a
			// length of 5 gives ±0.5.
			float jag = (i == 0 || i == _segments) ? 0f : Random.Range(-0.1f, 0.1f) * dir.magnitude;
			_points[i] = source + dir * t + normal * jag;
		}
	}

	public Vector2 GetPoint(float position)
	{
		float f = Mathf.Clamp01(position) * _segments;
		// Clamping sends position 1 to the final point. With 4 segments, 0.6 gives f = 2.4, which
		// is 40% of the way from point 2 to point 3.
		int i = Mathf.Min((int)f, _segments - 1);
		return Vector2.Lerp(_points[i], _points[i + 1], f - i);
	}

	public void UpdateBolt()
	{
		// At the default 0.03, about 34 calls take alpha from 1 to zero or below.
		_alpha -= FadeOutRate;
	}

	public void Draw()
	{
		foreach (var sr in GetComponentsInChildren<SpriteRenderer>())
			sr.color = new Color(_color.r, _color.g, _color.b, Mathf.Max(0f, _alpha));
	}
}
