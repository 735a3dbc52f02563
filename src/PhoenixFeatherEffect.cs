/*
 * A short effect: it scales up from zero, fades in and plays a sound. After 2.5 seconds it fades
 * out over 0.5 s and is destroyed at 0.6 s, just after the fade ends.
 */
using UnityEngine;

public class PhoenixFeatherEffect : MonoBehaviour
{
    public CanvasGroup Group;
    
    private void Start()
    {
        name = "PhoenixFeatherEffect";
        transform.localScale = new Vector3(0f, 0f, 1f);
        LeanTween.scale(gameObject.gameObject, new Vector3(1f, 1f, 1f), 0.5f);

        Group.alpha = 0f;
        Helpers.FadeInCanvasGroup(gameObject, Group, 0.4f, false);
    
        Invoke("HideEffect", 2.5f);

        MusicManager.playSound("phoenix_feather_use");
    }

    void HideEffect()
    {
        Helpers.FadeOutCanvasGroup(gameObject, Group, 0.5f, false);
        Destroy(gameObject.gameObject, 0.6f);
    }
}
