/*
 * Shows a floating amount label: Start hides the text by zeroing its alpha, SetAmount fills it in,
 * and StartAnimation fades it in, lifts it, then fades the whole group out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeartDockPlusPopup : MonoBehaviour {

	public Text CounterText;

	private void Start()
	{
		Color currColor = CounterText.color;
		currColor.a = 0f;
		CounterText.color = currColor;
	}

	public void StartAnimation()
	{
		StartCoroutine(StartPopupAnimationCoroutine());
	}

	public void SetAmount(int amount)
	{
		// Positive amounts get a plus sign, so 3 shows "+3"; zero and negatives print unchanged,
		// so -2 shows "-2".
		if (amount > 0)
		{
			CounterText.text = string.Format("+{0}", amount);
		}
		else
		{
			CounterText.text = amount.ToString();
		}
	}

	private IEnumerator StartPopupAnimationCoroutine()
	{
		LeanTween.textAlpha(CounterText.GetComponent<RectTransform>(), 1f, 0.5f);
		LeanTween.moveLocalY(CounterText.gameObject, 20, 2f);
		yield return new WaitForSeconds(2f);
		// A CanvasGroup must be on this object; destruction one second later falls after the
		// half-second fade ends.
		CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
		LeanTween.value(gameObject, 1f, 0f, 0.5f).setOnUpdate((float val) => { cg.alpha = val; });
		Destroy(gameObject, 1f);
	}
}
