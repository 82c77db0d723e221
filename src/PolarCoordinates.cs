/*
 * Converts between Cartesian points and polar pairs around a given origin, with x as the radius
 * and y as the angle in radians.
 */
using UnityEngine;

public class PolarCoordinates
{
    public static Vector2 CartesianToPolar(Vector2 point, Vector2 cartesianOrigin)
    {
        Vector2 polarCoor;
        point -= cartesianOrigin;
        polarCoor.x = Mathf.Sqrt(Vector2.SqrMagnitude(point));
        polarCoor.y = Mathf.Atan2(point.y, point.x);
        // Atan2 returns (-π, π], so shifting negatives maps (0, -1) to 3π/2 instead of -π/2.
        if (polarCoor.y < 0)
        {
            polarCoor.y += 2 * Mathf.PI; //put angle in range [0, 2 * pi]
        }
        return polarCoor;
    }

    /// <summary>
    /// Expects point as (radius, angle); the origin is added back after the conversion.
    /// </summary>
    public static Vector2 PolarToCartesian(Vector2 point, Vector2 cartesianOrigin)
    {
        Vector2 cartePoint;

        cartePoint.x = point.x * Mathf.Cos(point.y);
        cartePoint.y = point.x * Mathf.Sin(point.y);

        cartePoint += cartesianOrigin;

        return cartePoint;
    }
}
