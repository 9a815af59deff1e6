using UnityEngine;

/// <summary>
/// Vector helpers for motion and cameras. Angles are in degrees.
/// </summary>
public static class CMathX
{
    /// <summary>
    /// Unit vector from from to to; zero when the points are equal.
    /// </summary>
    public static Vector3 Direction(Vector3 from, Vector3 to)
    {
        return (to - from).normalized;
    }

    public static float DistanceSquare(Vector3 a, Vector3 b)
    {
        return (a - b).sqrMagnitude;
    }

    public static float Vector3Dot(Vector3 a, Vector3 b)
    {
        return Vector3.Dot(a, b);
    }

    /// <summary>
    /// The largest gap of the three axes, each taken the short way round (0 to 180), so 359 and 1
    /// are 2 apart.
    /// </summary>
    public static float GapValueBetweenEuler(Vector3 a, Vector3 b)
    {
        return Mathf.Max(Mathf.Max(angleGap(a.x, b.x), angleGap(a.y, b.y)), angleGap(a.z, b.z));
    }

    /// <summary>
    /// Euler angles of a transform at from looking at to.
    /// </summary>
    public static Vector3 EularAngle(Vector3 from, Vector3 to)
    {
        return GetEualrAngleFormDirection(to - from);
    }

    public static Vector3 GetEualrAngleFormDirection(Vector3 direction)
    {
        return Quaternion.LookRotation(direction).eulerAngles;
    }

    /// <summary>
    /// World position to the server's integer grid: each axis is (value + origin) / cellSize cut
    /// down to a whole number, e.g. x 3.5 with cell 2 and origin 200 gives 101.
    /// </summary>
    public static Vector3 FixIntVector(float x, float y, float z, Vector3 cellSize, Vector3 origin)
    {
        return new Vector3(fixInt(x, cellSize.x, origin.x), fixInt(y, cellSize.y, origin.y), fixInt(z, cellSize.z, origin.z));
    }

    private static float angleGap(float a, float b)
    {
        float gap = Mathf.Abs(b - a) % 360f;
        return (gap > 180f) ? 360f - gap : gap;
    }

    private static int fixInt(float value, float cellSize, float origin)
    {
        return (int)System.Math.Floor((value + origin) / cellSize);
    }
}
