/*
 * Picks a 2D Toolkit asset scale (1x, 2x or 4x) from the screen size, and sets perspective
 * cameras' field of view to match the tk2d camera's visible height. Both cache their last result
 * in static fields, so repeat calls act only on a change. ConfigureForCurrentPlatform clears the
 * field-of-view cache, so the next ConfigurePerspectiveCameras call reapplies it.
 */
using UnityEngine;

public class PlatformSupport
{
    public enum PlatformType
    {
        none,
        x1,
        x2,
        x4
    }

    protected static PlatformType currentPlatform = PlatformType.none;
    /// <summary>
    /// The last half-height applied; 0 forces the next ConfigurePerspectiveCameras call to set the
    /// field of view.
    /// </summary>
    protected static float currentPerspectiveFoVBasedOffOfHeight = 0.0f;
    /// <summary>
    /// Suppresses the log the first time a platform is chosen.
    /// </summary>
    protected static bool firstTime = true;

    public static void ConfigureForCurrentPlatform()
    {
        // Each scene calls this at its start; its perspective cameras are not configured yet.
        currentPerspectiveFoVBasedOffOfHeight = 0.0f;
        PlatformType _platform = PlatformType.none;

        float shortestDimension;
        float longestDimension;

        if (Screen.width > Screen.height)
        {
            longestDimension = Screen.width;
            shortestDimension = Screen.height;
        }
        else
        {
            longestDimension = Screen.height;
            shortestDimension = Screen.width;
        }

        // 0.9/1.4 is about 0.643. Wide screens are judged by the short side and squarer ones by
        // the long side: 1280x720 (ratio 0.5625) uses 720 and gets x2, and 1024x768 (ratio 0.75)
        // uses 1024 and also gets x2.
        bool useShortestSideForPlatformJudgment = (shortestDimension / longestDimension) < 0.9f / 1.4f;

        if (useShortestSideForPlatformJudgment)
        {
            if (shortestDimension <= 360)
            {
                _platform = PlatformType.x1;
            }
            else if (shortestDimension <= 720)
            {
                _platform = PlatformType.x2;
            }
            else
            {
                _platform = PlatformType.x4;
            }
        }
        else
        {
            if (longestDimension <= 560)
            {
                _platform = PlatformType.x1;
            }
            else if (longestDimension <= 1120)
            {
                _platform = PlatformType.x2;
            }
            else
            {
                _platform = PlatformType.x4;
            }
        }

        // tk2dSystem is updated only when the platform changes.
        if (_platform != currentPlatform)
        {
            currentPlatform = _platform;

            switch (currentPlatform)
            {
                case PlatformType.x1:
                    if (!firstTime)
                    {
                        Debug.Log("tk2dSystem.CurrentPlatform: 1x");
                    }
                    tk2dSystem.CurrentPlatform = "1x";
                    break;
                case PlatformType.x2:
                    if (!firstTime)
                    {
                        Debug.Log("tk2dSystem.CurrentPlatform: 2x");
                    }
                    tk2dSystem.CurrentPlatform = "2x";
                    break;
                case PlatformType.x4:
                    if (!firstTime)
                    {
                        Debug.Log("tk2dSystem.CurrentPlatform: 4x");
                    }
                    tk2dSystem.CurrentPlatform = "4x";
                    break;
                default:
                    break;
            }

            firstTime = false;
        }
    }

    public static void ConfigurePerspectiveCameras(tk2dCamera cam, Camera[] perspectiveCameras)
    {
        float newHeightFoV = cam.ScreenExtents.height / 2.0f;
        if (currentPerspectiveFoVBasedOffOfHeight != newHeightFoV)
        {
            currentPerspectiveFoVBasedOffOfHeight = newHeightFoV;
            float distFromTargetToCam = 5.0f;
            // The field of view is twice the angle to the half-height at 5 units: a half-height of
            // 5 gives atan(1) = 45°, so 90°.
            float newCamFoV = Mathf.Atan(newHeightFoV / distFromTargetToCam) * Mathf.Rad2Deg * 2.0f;
            foreach (Camera persCam in perspectiveCameras)
            {
                persCam.fieldOfView = newCamFoV;
            }
        }
    }

    public static bool MouseOnly()
    {
        // Returns true on every device.
        return true;
    }
}
