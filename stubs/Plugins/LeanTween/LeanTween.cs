// Stand-in of the LeanTween plug-in: real tweens on the engine stand-in's clock; see README.md.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
	// The hidden "~LeanTween" object's component: advances every tween once a frame, as the real plug-in does.
	internal sealed class Runner : MonoBehaviour
	{
		void Update() { LeanTween.Update(Time.deltaTime); }
	}

	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static GameObject runner;

	static GameObject EnsureRunner()
	{
		if (runner == null)
		{
			runner = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(runner);
			runner.AddComponent<Runner>();
		}
		return runner;
	}

	static LTDescr Push(GameObject go, TweenAction type, float time, Vector3 to)
	{
		EnsureRunner();
		var t = new LTDescr { target = go, type = type, time = time, to = to };
		tweens.Add(t);
		return t;
	}

	static void Remove(LTDescr t) { t.removed = true; tweens.Remove(t); }

	static void Update(float dt)
	{
		foreach (var t in tweens.ToArray())
		{
			if (t.removed) continue;
			if (t.target == null) { Remove(t); continue; }
			bool finished;
			try { finished = t.Advance(dt); }
			catch (Exception e) { Remove(t); Debug.LogException(e); continue; }
			if (!finished || t.removed) continue;
			Remove(t);
			if (t.destroyOnComplete && t.target != null && t.target != runner) UnityEngine.Object.Destroy(t.target);
			Call(t);
		}
	}

	static void Call(LTDescr t)
	{
		if (t.onComplete == null) return;
		try { t.onComplete(); }
		catch (Exception e) { Debug.LogException(e); }
	}

	public static void cancel(GameObject gameObject) { cancel(gameObject, false); }

	public static void cancel(GameObject gameObject, bool callOnComplete, TweenAction matchType = TweenAction.NONE)
	{
		if (ReferenceEquals(gameObject, null)) return;
		foreach (var t in tweens.ToArray())
		{
			if (t.removed || !ReferenceEquals(t.target, gameObject) || (matchType != TweenAction.NONE && matchType != t.type)) continue;
			Remove(t);
			if (callOnComplete) Call(t);
		}
	}

	public static LTDescr delayedCall(float delayTime, Action callback) { return delayedCall(EnsureRunner(), delayTime, callback); }
	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		return Push(gameObject, TweenAction.CALLBACK, delayTime, Vector3.zero).setOnComplete(callback);
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		var t = Push(gameObject, TweenAction.CALLBACK, time, new Vector3(to, 0f, 0f));
		t.from = new Vector3(from, 0f, 0f);
		return t;
	}
	public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
	{
		var t = Push(gameObject, TweenAction.VALUE3, time, to);
		t.from = from;
		return t;
	}
	public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
	{
		var t = Push(gameObject, TweenAction.CALLBACK_COLOR, time, new Vector3(1f, 0f, 0f));
		t.fromColor = from;
		t.toColor = to;
		return t;
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return Push(gameObject, TweenAction.MOVE, time, to); }
	/// <summary>
	/// A null object gets z 0 and a tween that Update drops on its first frame in this stub,
	/// whereas LeanTween throws when it reads the null object's transform.
	/// </summary>
	public static LTDescr move(GameObject gameObject, Vector2 to, float time)
	{
		float z = gameObject == null ? 0f : gameObject.transform.position.z;
		return Push(gameObject, TweenAction.MOVE, time, new Vector3(to.x, to.y, z));
	}
	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { return Push(gameObject, TweenAction.MOVE_LOCAL, time, to); }
	public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return Push(gameObject, TweenAction.MOVE_LOCAL_X, time, new Vector3(to, 0f, 0f)); }
	public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return Push(gameObject, TweenAction.MOVE_LOCAL_Y, time, new Vector3(to, 0f, 0f)); }
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return Push(gameObject, TweenAction.SCALE, time, to); }
	public static LTDescr rotateZ(GameObject gameObject, float to, float time) { return Push(gameObject, TweenAction.ROTATE_Z, time, new Vector3(to, 0f, 0f)); }
	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
	{
		var t = Push(gameObject, TweenAction.ROTATE_AROUND_LOCAL, time, new Vector3(add, 0f, 0f));
		t.axis = axis;
		return t;
	}
	public static LTDescr alpha(GameObject gameObject, float to, float time) { return Push(gameObject, TweenAction.ALPHA, time, new Vector3(to, 0f, 0f)); }
	public static LTDescr textAlpha(RectTransform rectTransform, float to, float time)
	{
		return Push(rectTransform == null ? null : rectTransform.gameObject, TweenAction.TEXT_ALPHA, time, new Vector3(to, 0f, 0f));
	}

	// alpha() starts from the object's own sprite, UI graphic or canvas group, else its first child's.
	internal static float ReadAlpha(GameObject go)
	{
		var sprite = go.GetComponent<SpriteRenderer>();
		if (sprite != null) return sprite.color.a;
		var graphic = go.GetComponent<UnityEngine.UI.Graphic>();
		if (graphic != null) return graphic.color.a;
		var group = go.GetComponent<CanvasGroup>();
		if (group != null) return group.alpha;
		foreach (var s in go.GetComponentsInChildren<SpriteRenderer>(true)) return s.color.a;
		foreach (var g in go.GetComponentsInChildren<UnityEngine.UI.Graphic>(true)) return g.color.a;
		return 1f;
	}

	// ... and sets it on the sprites and UI graphics of the object and all its children, and on its canvas group.
	internal static void WriteAlpha(GameObject go, float a)
	{
		foreach (var s in go.GetComponentsInChildren<SpriteRenderer>(true)) s.color = LTDescr.WithAlpha(s.color, a);
		foreach (var g in go.GetComponentsInChildren<UnityEngine.UI.Graphic>(true)) g.color = LTDescr.WithAlpha(g.color, a);
		var group = go.GetComponent<CanvasGroup>();
		if (group != null) group.alpha = a;
	}

	internal static float closestRot(float from, float to)
	{
		float minusWhole = to - 360f, plusWhole = to + 360f;
		float toDiff = Mathf.Abs(to - from), minusDiff = Mathf.Abs(minusWhole - from), plusDiff = Mathf.Abs(plusWhole - from);
		if (toDiff < minusDiff && toDiff < plusDiff) return to;
		return minusDiff < plusDiff ? minusWhole : plusWhole;
	}

	// Robert Penner's equations as LeanTween uses them (back overshoot 1.70158), on a 0..1 ratio.
	internal static float Ease(LeanTweenType ease, float t)
	{
		const float s = 1.70158f, s2 = s * 1.525f;
		switch (ease)
		{
			case LeanTweenType.easeOutQuad: return -t * (t - 2f);
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: t -= 1f; return t * t * t + 1f;
			case LeanTweenType.easeInOutCubic: t *= 2f; if (t < 1f) return 0.5f * t * t * t; t -= 2f; return 0.5f * (t * t * t + 2f);
			case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
			case LeanTweenType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
			case LeanTweenType.easeInBack: return t * t * ((s + 1f) * t - s);
			case LeanTweenType.easeOutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
			case LeanTweenType.easeInOutBack:
				t *= 2f;
				if (t < 1f) return 0.5f * t * t * ((s2 + 1f) * t - s2);
				t -= 2f; return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
			default: return t;
		}
	}
}
