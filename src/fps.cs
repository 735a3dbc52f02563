using UnityEngine;
using UnityEngine.UI;
public class fps : MonoBehaviour
{
    private float updateInterval = 0.5F;
	private float accum = 0; // FPS accumulated over the interval
	private float frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
    private Text txt;

	// Use this for initialization
	void Start ()
	{
        timeleft = updateInterval;
        txt  = gameObject.GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update ()
	{
        timeleft -= Time.deltaTime;
        // Adds timeScale/deltaTime each frame, so the shown value is the mean per-frame rate
        // scaled by timeScale.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 )
        {
            // Shows the average over about half a second, e.g. 30 frames at 60 fps gives 60.
            txt.text = (accum / frames) + "";
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
	}
}
