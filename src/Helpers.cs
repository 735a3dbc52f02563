using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades and alpha setters shared by the UI. The tweened fades run on the given object, so
/// LeanTween.cancel(obj) stops them; with changeActive a fade-in first shows the object and a
/// fade-out hides it at the end.
/// </summary>
public static class Helpers
{
	public static void FadeInCanvasGroup(GameObject obj, CanvasGroup group, float time, bool changeActive)
	{
		if (changeActive)
		{
			obj.SetActive(true);
		}
		LeanTween.value(obj, group.alpha, 1f, time).setOnUpdate((float value) => { group.alpha = value; });
	}

	public static void FadeOutCanvasGroup(GameObject obj, CanvasGroup group, float time, bool changeActive)
	{
		LTDescr tween = LeanTween.value(obj, group.alpha, 0f, time).setOnUpdate((float value) => { group.alpha = value; });
		if (changeActive)
		{
			tween.setOnComplete(() => obj.SetActive(false));
		}
	}

	public static IEnumerator FadeInCanvasGroup(CanvasGroup group, float time)
	{
		return Fade(group, 1f, time);
	}

	public static IEnumerator FadeOutCanvasGroup(CanvasGroup group, float time)
	{
		return Fade(group, 0f, time);
	}

	private static IEnumerator Fade(CanvasGroup group, float to, float time)
	{
		float from = group.alpha;
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			group.alpha = Mathf.Lerp(from, to, t / time);
			yield return null;
		}
		group.alpha = to;
	}

	public static void SetImageAlpha(Image image, int alpha)
	{
		SetAlpha(image.gameObject, alpha);
	}

	public static void SetAlpha(GameObject obj, float alpha)
	{
		Image image = obj.GetComponent<Image>();
		Color color = image.color;
		color.a = alpha;
		image.color = color;
	}
}
