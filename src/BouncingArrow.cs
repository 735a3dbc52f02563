/*
 * Moves the object back and forth along local x forever. Starting 0.1 s after Start, it eases 20
 * units right over 1 s, then back over 1 s, each tween's completion starting the next. OnDestroy
 * cancels the tweens.
 */
using UnityEngine;

public class BouncingArrow : MonoBehaviour {

    private const float BOUNCING_MOVE_MAX = 20f;

    float _startPositionX;

    void Start()
    {
        _startPositionX = transform.localPosition.x;
        Invoke("MoveRight", 0.1f);
    }

    public void MoveRight()
    {
        LeanTween.moveLocalX(gameObject, _startPositionX + BOUNCING_MOVE_MAX, 1f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
        {
            MoveLeft();
        });
    }

    private void MoveLeft()
    {
        LeanTween.moveLocalX(gameObject, _startPositionX, 1f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            MoveRight();
        });
    }

    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
