/*
 * Covers the screen with a black image when the cave transition event fires. The image's alpha
 * rises from 0 to 1 over one second, holds for 0.2 seconds and falls back over one second, after
 * which the image is disabled again.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaveTransitionFader : MonoBehaviour 
{
    public Image FaderImage;

    private void Awake()
    {
        EventManager.OnStartFadeToCaveTransition += OnStartFadeToCaveTransition;
    }

    private void OnDestroy()
    {
        EventManager.OnStartFadeToCaveTransition -= OnStartFadeToCaveTransition;
    }

    private void OnStartFadeToCaveTransition(EventData e)
    {
        FaderImage.enabled = true;
        LeanTween.value(gameObject, new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f), 1f).setEase(LeanTweenType.easeInSine).setOnUpdate(
            (Color color) =>
            {
                FaderImage.color = color;                
            }).setOnComplete(() =>
                             {
                                 // Invoke looks the method up by name, so renaming FadeOut
                                 // silently stops the fade-out.
                                 Invoke("FadeOut", 0.2f);
                             });
    }

    private void FadeOut()
    {
        LeanTween.value(gameObject, new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f), 1f).setEase(LeanTweenType.easeInSine).setOnUpdate(
            (Color color) =>
            {
                FaderImage.color = color;
            }).setOnComplete(() =>
                             {
                                 FaderImage.enabled = false;
                             });        
    }

    private void Start () 
    {
        // Starting disabled keeps the image hidden until the first transition.
        FaderImage.enabled = false;
    }
    
    private void Update () 
    {
    }
}
