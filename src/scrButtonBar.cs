/*
 * Keeps per-button tap counters and timers for a set of UI buttons, allocating arrays sized to the
 * buttons list at Start.
 */
using UnityEngine;

public class scrButtonBar : MonoBehaviour
{
    private static float tapTimeDelta = 0.3f;
    public UIButton[] buttons;
    public int[] tapCount;
    private float[] tapTimeWindow;
    private float[] fingerDownTime;
    public bool dirty;
    public int didTap;
    protected bool underRemoteControl;

    private void Start()
    {
        ResetButtons();
    }

    private void ResetButtons()
    {
        // Reallocating zeroes every counter and timer and resizes them to match buttons.
        tapCount = new int[buttons.Length];
        tapTimeWindow = new float[buttons.Length];
        fingerDownTime = new float[buttons.Length];
    }

    private void Update()
    {
    }
}
