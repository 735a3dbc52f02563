/*
 * Loops the Frames sprites on this object's Image, one every FRAME_TIME seconds, from Start; each
 * pass is a fresh coroutine started after the last frame's wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorFramedAnimator : MonoBehaviour
{

    private const float FRAME_TIME = 0.1f;
    private const float SHOW_HIDE_TIME = 0.5f;

    public List<Sprite> Frames;
    UnityEngine.UI.Image _image;
    void Awake()
    {
        // Cached in Awake so it is set before Start begins animating.
        _image = transform.GetComponent<UnityEngine.UI.Image>();
    }

    void Start()
    {
        Animate();
    }

    void Animate()
    {
        StartCoroutine(AnimateCoroutine());
    }

    public IEnumerator AnimateCoroutine()
    {
        int frameId = 0;
        // Stops here, so empty Frames never restarts.
        if (Frames.Count == 0)
            yield break;
        while (frameId < Frames.Count)
        {
            _image.sprite = Frames[frameId];
            yield return new WaitForSeconds(FRAME_TIME);
            frameId++;
        }
        // Loops by restarting; an empty Frames list ends the animation instead.
        Animate();
    }


}
