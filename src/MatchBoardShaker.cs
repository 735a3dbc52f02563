/*
 * Shakes this object by moving it to a random local offset within ±strength on every tween update
 * for time seconds, then puts it back at zero. Cancelling first stops an earlier shake from
 * overlapping.
 */
using UnityEngine;

public class MatchBoardShaker : MonoBehaviour {

    public void ShakeBoard(float strength, float time)
    {
        LeanTween.cancel(this.gameObject);

        LeanTween.value(this.gameObject, 0, time, time).setOnUpdate((float val) =>
        {
            transform.localPosition = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength));
        }).
        setOnComplete(() =>
        {
            transform.localPosition = Vector3.zero;
        });
    }
}
