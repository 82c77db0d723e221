/*
 * Fades a full-screen GUITexture from one colour to another over duration seconds, with an
 * optional callback at the end. Fade sets up a fade and shows the texture; Update advances it each
 * frame and finishes once the colour reaches the target.
 */
using UnityEngine;

public class SceneFadeInOut : MonoBehaviour
{
    public float duration = 1;
    protected Color targetColor;
    protected Color startColor;
    protected bool disableOnComplete = true;
    protected float secondsStart;
    protected float secondsEnd;
    protected OnCompleteDel del;
    protected bool fading;

    private void Awake()
    {
        // The overlay is sized to the screen when the component wakes.
        guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
        guiTexture.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (guiTexture.enabled && fading)
        {
            // Color.Lerp clamps its factor to 1, so once duration has passed the colour equals
            // targetColor exactly and the check below ends the fade. Halfway through a 1-second
            // fade the factor is 0.5.
            guiTexture.color = Color.Lerp(startColor, targetColor, (Time.timeSinceLevelLoad - secondsStart) / duration);
            if (guiTexture.color == targetColor)
            {
                // Cleared before the callback so the callback runs only once, and a callback that
                // calls Fade again starts a fresh fade.
                fading = false;
                if (disableOnComplete)
                {
                    guiTexture.enabled = false;
                }
                if (del != null)
                {
                    del();
                }
            }
        }
    }

    /// <summary>
    /// A new call replaces any fade in progress along with its callback.
    /// </summary>
    public void Fade(Color from, Color to, bool disable, OnCompleteDel onComplete = null)
    {
        guiTexture.enabled = true;
        guiTexture.color = from;
        secondsStart = Time.timeSinceLevelLoad;
        secondsEnd = secondsStart + duration;
        startColor = from;
        targetColor = to;
        disableOnComplete = disable;
        del = onComplete;
        fading = true;
    }

    public delegate void OnCompleteDel();
}
