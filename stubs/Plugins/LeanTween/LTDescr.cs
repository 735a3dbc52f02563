// Stand-in of the LeanTween plug-in: real tweens on the engine stand-in's clock; see README.md.
using System;
using UnityEngine;

public class LTDescr
{
	enum Loop { Once, Clamp, PingPong }

	internal GameObject target;
	internal TweenAction type;
	internal float time, delay, passed;
	internal Vector3 from, to, axis;
	internal Color fromColor, toColor;
	internal bool removed, destroyOnComplete;
	internal Action onComplete;
	bool started;
	int direction = 1, loopCount;
	Loop loop = Loop.Once;
	LeanTweenType ease = LeanTweenType.linear;
	Quaternion origRotation;
	Action<float> onUpdateFloat;
	Action<Color> onUpdateColor;
	Action<Vector3> onUpdateVector3;

	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setDestroyOnComplete(bool doesDestroy) { destroyOnComplete = doesDestroy; return this; }
	public LTDescr setLoopCount(int loopCount) { loop = Loop.Clamp; this.loopCount = loopCount; return this; }
	public LTDescr setLoopPingPong() { loop = Loop.PingPong; if (loopCount == 0) loopCount = -1; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
	public LTDescr setOnUpdate(Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }
	/// <summary>
	/// The onUpdateParam argument is ignored in this stub, whereas LeanTween keeps it with the
	/// tween as its update parameter.
	/// </summary>
	public LTDescr setOnUpdate(Action<Vector3> onUpdate, object onUpdateParam = null) { onUpdateVector3 = onUpdate; return this; }
	public LTDescr setOnUpdateColor(Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }

	// Advances by dt seconds; true when the tween has run all its loops.
	internal bool Advance(float dt)
	{
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f) return false;
			dt = -delay;
			delay = 0f;
		}
		if (!started) { started = true; Init(); }
		passed += dt * direction;
		bool end = direction > 0 ? passed >= time : passed <= 0f;
		passed = Mathf.Clamp(passed, 0f, time);
		Apply(time > 0f ? passed / time : (direction > 0 ? 1f : 0f));
		if (!end) return false;
		loopCount--;
		if (loop == Loop.PingPong) direction = -direction; else passed = 0f;
		return loopCount == 0 || loop == Loop.Once;
	}

	// Reads the start value from the target when the tween starts (after its delay), as LeanTween does.
	void Init()
	{
		var t = target.transform;
		switch (type)
		{
			case TweenAction.MOVE: from = t.position; break;
			case TweenAction.MOVE_LOCAL: from = t.localPosition; break;
			case TweenAction.MOVE_LOCAL_X: from.x = t.localPosition.x; break;
			case TweenAction.MOVE_LOCAL_Y: from.x = t.localPosition.y; break;
			case TweenAction.SCALE: from = t.localScale; break;
			case TweenAction.ROTATE_Z:
				from.x = t.localEulerAngles.z;
				to.x = LeanTween.closestRot(from.x, to.x);
				break;
			case TweenAction.ROTATE_AROUND_LOCAL: from.x = 0f; origRotation = t.localRotation; break;
			case TweenAction.ALPHA: from.x = LeanTween.ReadAlpha(target); break;
			case TweenAction.TEXT_ALPHA:
				var text = target.GetComponent<UnityEngine.UI.Text>();
				from.x = text != null ? text.color.a : 1f;
				break;
		}
	}

	void Apply(float ratio)
	{
		float e = LeanTween.Ease(ease, ratio);
		Vector3 v = from + (to - from) * e;
		var t = target.transform;
		switch (type)
		{
			case TweenAction.MOVE: t.position = v; break;
			case TweenAction.MOVE_LOCAL: t.localPosition = v; break;
			case TweenAction.MOVE_LOCAL_X: { var p = t.localPosition; p.x = v.x; t.localPosition = p; break; }
			case TweenAction.MOVE_LOCAL_Y: { var p = t.localPosition; p.y = v.x; t.localPosition = p; break; }
			case TweenAction.SCALE: t.localScale = v; break;
			case TweenAction.ROTATE_Z: { var a = t.localEulerAngles; a.z = v.x; t.localEulerAngles = a; break; }
			case TweenAction.ROTATE_AROUND_LOCAL: t.localRotation = origRotation * Quaternion.AngleAxis(v.x, axis); break;
			case TweenAction.ALPHA: LeanTween.WriteAlpha(target, v.x); break;
			case TweenAction.TEXT_ALPHA:
				foreach (var text in target.GetComponentsInChildren<UnityEngine.UI.Text>(true)) text.color = WithAlpha(text.color, v.x);
				break;
		}
		if (onUpdateFloat != null) onUpdateFloat(v.x);
		if (onUpdateVector3 != null) onUpdateVector3(v);
		if (onUpdateColor != null)
			onUpdateColor(new Color(fromColor.r + (toColor.r - fromColor.r) * e, fromColor.g + (toColor.g - fromColor.g) * e,
				fromColor.b + (toColor.b - fromColor.b) * e, fromColor.a + (toColor.a - fromColor.a) * e));
	}

	internal static Color WithAlpha(Color c, float a) { c.a = a; return c; }
}
