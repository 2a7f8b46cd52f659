/*
 * Shows frames per second in a label, averaged over updateInterval of unscaled time from the time
 * keeper. The network ping is appended while in a Photon room, and the label is colour coded by
 * rate.
 */
using UnityEngine;

public class scrFpsHud : MonoBehaviour
{
    public float updateInterval = 0.5f;
    private float accum;
    private int frames;
    private float timeleft;
    public UILabel label;
    protected int tester;

    private void Awake()
    {
        // The object deactivates itself on Awake, so the counter runs only after something
        // activates it again.
        gameObject.SetActive(false);
    }

    private void Start()
    {
        timeleft = updateInterval;
    }

    private void Update()
    {
        timeleft -= scrTimeKeeper.Instance.f_realDeltaTime;
        accum += scrTimeKeeper.Instance.f_realDeltaTime;
        frames++;

        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = frames/accum;
            string format = string.Format("{0:F2} FPS", fps);

            if (PhotonNetwork.room != null)
            {
                format += " (" + PhotonNetwork.GetPing() + " ms)";
            }
            label.text = format;

            // Below 10 FPS the label is magenta, from 10 to under 30 it is grey, and from 30 up it
            // is white.
            if (fps < 10)
            {
                label.color = Color.magenta;
            }
            else if (fps < 30)
            {
                label.color = Color.grey;
            }
            else
            {
                label.color = Color.white;
            }

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
