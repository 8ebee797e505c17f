using UnityEngine;
using UnityEngine.UI;

/*
HUD FPS :
Head-Up Display Frames per second
Sums frames and time, calculates FPS for a given update interval and displays it.

Tip: read http://en.wikipedia.org/wiki/Moving_average for the arithmetic averaging used.
*/

public class HUDFPS : MonoBehaviour
{
	public  float updateInterval    = 0.5f;

	private float accum             = 0f;
	private int   frames            = 0;
	private float timeleft;

    public  Text  utext;

	void Start()
	{
		timeleft = updateInterval;
	}
    
	void Update()
	{
		timeleft -= Time.deltaTime;
		// This adds the instant rate scaled by timeScale. For example, deltaTime 0.02 at timeScale
		// 1 adds 50. At timeScale 0 it adds 0.
		accum    += Time.timeScale/Time.deltaTime;
		frames++;
        
		if(timeleft <= 0.0)
		{
            // This is the mean of per-frame rates over the interval, not frames divided by elapsed
            // time.
            float fps = accum/frames;
            string format = System.String.Format("{0:F2} FPS", fps);
            utext.text    = format;

			// Any overshoot past zero is discarded, so each interval runs at least updateInterval.
			timeleft = updateInterval;
			accum    = 0f;
			frames   = 0;
		}
	}
}
