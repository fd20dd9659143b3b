using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    // Attach this to a GUIText to make a frames/second indicator.
    //
    // It calculates frames/second over each updateInterval,
    // so the display does not keep changing wildly.
    //
    // It is also fairly accurate at very low FPS counts (<10).
    // We do this not by simply counting frames per interval, but
    // by accumulating FPS for each frame. This way we end up with
    // correct overall FPS even if the interval renders something like
    // 5.5 frames.

    public float updateInterval = 0.5f;

    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval

    void Start()
    {
        timeleft = updateInterval;
        // Font scales with screen height: 1080 pixels gives size 54.
        transform.GetComponent<GUIText>().fontSize = Screen.height / 20;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // timeScale/deltaTime is this frame's rate. At timeScale 0 (deltaTime 0 too) it adds
        // nothing, so a paused frame counts as 0.
        if (Time.timeScale > 0)
        {
            accum += Time.timeScale / Time.deltaTime;
        }
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            string format = System.String.Format("{0:F2} FPS", fps);
            GetComponent<GUIText>().text = format;

            if (fps < 15f)
            {
                GetComponent<GUIText>().material.color = Color.red;
            }
            else if (fps < 25f)
            {
                GetComponent<GUIText>().material.color = Color.yellow;
            }
            else
            {
                GetComponent<GUIText>().material.color = Color.green;
            }

            // Starts a full new interval; any time past zero is discarded.
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
