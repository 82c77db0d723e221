/*
 * Logs mouse actions in world coordinates to the console. Start times are kept per button, and the
 * position logged is where the cursor is on release.
 */
using UnityEngine;

public class InputRecorder : MonoBehaviour
{
    private float touchStartSeconds;
    private float moveStartSeconds;

    private void Update()
    {
        // Calculate world mouse position
        Vector2 mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // On GetMouseButtonDown, record the time
        if (Input.GetMouseButtonDown(0))
        {
            touchStartSeconds = Time.timeSinceLevelLoad;
        }
        // Right-button timing is kept separately, so it can overlap a left press.
        if (Input.GetMouseButtonDown(1))
        {
            moveStartSeconds = Time.timeSinceLevelLoad;
        }

        // On GetMouseButtonUp, write to the log; a short press counts as a tap
        if (Input.GetMouseButtonUp(0))
        {
            float duration = Time.timeSinceLevelLoad - touchStartSeconds;
            // Left presses shorter than half a second log as taps; longer ones log as moves with
            // their length, for example 1.2 seconds.
            if (duration < 0.5)
            {
                Debug.Log("Tap at world position: " + mouseWorld);
            }
            else
            {
                Debug.Log("Touch move to world position: " + mouseWorld + " with duration " + duration);
            }
        }

        if (Input.GetMouseButtonUp(1))
        {
            float duration = Time.timeSinceLevelLoad - moveStartSeconds;
            Debug.Log("Float move to world position: " + mouseWorld + " with duration " + duration);
        }

        if (Input.GetMouseButtonDown(2))
        {
            // The middle button logs a tap when pressed, without timing.
            Debug.Log("Tap at world position: " + mouseWorld);
        }
    }
}
