/*
 * Shows a count on a container that drifts to local Y 110 over 4.5 seconds while a helper fades it
 * in from zero alpha, then fades it out from 3.3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadgeCompleteAnimation : MonoBehaviour
{
    public GameObject AContainer;

    public Text AText;

    public void PlayAnimation(int count)
    {
        AText.text = count.ToString();
        LeanTween.moveLocalY(AContainer, 110f, 4.5f);

        var alphaG = AContainer.GetComponent<CanvasGroup>();
        // Zeroing alpha first makes each replay start from invisible.
        alphaG.alpha = 0f;
        Helpers.FadeInCanvasGroup(AContainer, alphaG, 0.2f, true);

        // Invoke finds Hide by name, so renaming that method breaks the delayed fade-out.
        Invoke("Hide", 3.3f);
    }

    private void Hide()
    {
        CanvasGroup alphaG = AContainer.GetComponent<CanvasGroup>();
        Helpers.FadeOutCanvasGroup(AContainer, alphaG, 0.5f, false);
    }
}
