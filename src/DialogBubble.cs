/*
 * Fades a speech bubble in and out. LeanTween fades the m_Back object's alpha, and the CanvasGroup
 * fades the text, both over CHANGE_BUBBLE_SPEED. m_isShowing changes as soon as a fade starts, not
 * when it ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DialogBubble : MonoBehaviour
{
	public CanvasGroup m_canvasGroup;
	public GameObject m_Back;
	public Text m_Text;

	protected bool m_isShowing;

	public const float CHANGE_BUBBLE_SPEED = 0.3f;
	
	public void InitBubble()
	{
		Helpers.SetAlpha(m_Back, 0f);
		m_canvasGroup.alpha = 0f;
		m_isShowing = false;
	}

	public void HideBubbleForce()
	{
		// Stops any running fade on the back so that a tween cannot overwrite the instant reset.
		LeanTween.cancel(m_Back);

		Helpers.SetAlpha(m_Back, 0f);
		m_canvasGroup.alpha = 0f;
		m_isShowing = false;
	}

	public void HideBubble()
	{
		LeanTween.cancel(m_Back);

		LeanTween.alpha(m_Back, 0f, CHANGE_BUBBLE_SPEED);
		Helpers.FadeOutCanvasGroup(m_Back, m_canvasGroup, CHANGE_BUBBLE_SPEED, true);
		m_isShowing = false;
	}

	public void ShowBubble()
	{
		LeanTween.cancel(m_Back);

		LeanTween.alpha(m_Back, 1f, CHANGE_BUBBLE_SPEED);
		Helpers.FadeInCanvasGroup(m_Back, m_canvasGroup, CHANGE_BUBBLE_SPEED, true);
		m_isShowing = true;
	}

	/// <summary>
	/// Swaps the text in steps. A visible bubble first fades out for 0.3 s. The text is set at the
	/// end of the next frame, and the fade-in starts a frame later. This takes about 0.6 s in all
	/// when a bubble was showing.
	/// </summary>
	public IEnumerator ShowText(string text)
	{
		if (m_isShowing) {
			HideBubble();
			yield return new WaitForSeconds(CHANGE_BUBBLE_SPEED);
		}

		yield return new WaitForEndOfFrame();
		m_Text.text = text;

		yield return new WaitForEndOfFrame();
		ShowBubble();

		yield return new WaitForSeconds(CHANGE_BUBBLE_SPEED);
	}

	public bool IsShowing()
	{
		return m_isShowing;
	}

	public void Flip()
	{
		transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, 1f);
		m_Text.transform.localScale = new Vector3(-m_Text.transform.localScale.x, m_Text.transform.localScale.y, 1f);			
	}
}
