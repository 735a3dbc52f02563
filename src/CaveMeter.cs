/*
 * Moves a progress marker along a vertical track whenever the cave marker event fires, subscribing
 * in Awake and unsubscribing in OnDestroy. The event either sends the marker sliding to a fixed
 * bottom position over three seconds or gives a 0..1 position. That position is mapped between the
 * start and end heights and applied with or without a one-second tween.
 */
using UnityEngine;

/// <summary>
/// Класс представляет логику отображения хода выполнения достижения цели шахты
/// </summary>
public class CaveMeter : MonoBehaviour 
{
    public float StartMarkerY;
    public float EndMarkerY;
    public float BottomCavePositionY;
    public GameObject Marker;

    private void Awake()
    {
        EventManager.OnCaveMarkerPositionChangedEvent += OnCaveMarkerPositionChangedEvent;
    }

    private void OnDestroy()
    {
        EventManager.OnCaveMarkerPositionChangedEvent -= OnCaveMarkerPositionChangedEvent;
    }

    private void OnCaveMarkerPositionChangedEvent(EventData e)
    {
        // Only the key's presence matters; its value is never read.
        if (e.Data.ContainsKey("MoveToBotoom"))
        {
            LeanTween.cancel(Marker);
            LeanTween.moveLocalY(Marker, BottomCavePositionY, 3f); 
        }
        else
        {
            // The unboxing casts require a float and a bool; an int or double value throws
            // InvalidCastException.
            float percent = (float)e.Data["Position"];
            bool animated = (bool)e.Data["Animated"];
            UpdatePosition(percent, animated);    
        }
    }

    private void Start()
    {
        
    }

    private void UpdatePosition(float percent, bool animated)
    {
        Vector3 targetPosition = Marker.transform.localPosition;
        
        // Percent 0 puts the marker at StartMarkerY and 1 at EndMarkerY.
        // Lerp clamps, so values outside 0..1 stop at the ends.
        targetPosition.y = Mathf.Lerp(StartMarkerY, EndMarkerY, percent);

        LeanTween.cancel(Marker);
        if (animated)
            LeanTween.moveLocalY(Marker, targetPosition.y, 1f);
        else
        {
            Vector3 newPosition = Marker.transform.localPosition;
            newPosition.y = targetPosition.y;
            Marker.transform.localPosition = newPosition;
        }
    }
}
