/*
 * Static helpers that draw wireframe shapes from Gizmos lines. DrawCircle traces a horizontal
 * circle in one-degree steps, and DrawCylinder and DrawCapsule build on it, adding side lines or
 * outline arcs.
 */
using UnityEngine;

public class GizmosTools {
    static public void DrawCircle(Vector3 center, float radius)
    {
        float xPnt = 0.0f;
        float zPnt = 0.0f;
        Vector3 p1 = new Vector3(0, 0, radius) + center;
        Vector3 p2 = Vector3.zero + center;
        // Running i through 360 inclusive closes the loop back to the start; the first segment,
        // from p1 to the angle-0 point, has zero length.
        for (int i = 0; i <= 360; i++)
        {
            xPnt = radius * Mathf.Sin(Mathf.Deg2Rad * i);
            zPnt = radius * Mathf.Cos(Mathf.Deg2Rad * i);
            p2 = center + new Vector3(xPnt, 0, zPnt);
            Gizmos.DrawLine(p1, p2);
            p1 = p2;
        }
    }
    static public void DrawCylinder(Vector3 center, float radius,float height)
    {
        // The two circles sit half the height above and below center, and the four vertical lines
        // join them at ±forward and ±right.
        Vector3 p1_up = center + height * Vector3.up / 2;
        Vector3 p1_down = center - height * Vector3.up / 2;
        Vector3 forward = Vector3.forward * radius;
        Vector3 right = Vector3.right * radius;
        DrawCircle(p1_up, radius);
        DrawCircle(p1_down, radius);
        Gizmos.DrawLine(forward + p1_up, forward + p1_down);
        Gizmos.DrawLine(-forward + p1_up, -forward + p1_down);
        Gizmos.DrawLine(right + p1_up, right + p1_down);
        Gizmos.DrawLine(-right + p1_up, -right + p1_down);
    }
    static public void DrawCapsule(Vector3 center,float radius,float height)
    {
        // Removes the two end caps from the straight part; for example, height 4 and radius 1 put
        // the circles at center ±1, so the caps reach ±2.
        height = height - radius*2;
        Vector3 p1_up = center + height * Vector3.up / 2;
        Vector3 p1_down = center - height * Vector3.up / 2;
        Vector3 forward = Vector3.forward * radius;
        Vector3 right = Vector3.right * radius;
        DrawCircle(p1_up, radius);
        DrawCircle(p1_down, radius);

        float xPnt = 0.0f;
        float zPnt = 0.0f;
        Vector3 p1 = new Vector3(0, 0, radius) + p1_up;
        Vector3 p2 = Vector3.zero + p1_up;
        for (int i = 0; i <= 361; i++)
        {
            xPnt = radius * Mathf.Sin(Mathf.Deg2Rad * i);
            zPnt = radius * Mathf.Cos(Mathf.Deg2Rad * i);
            // Angles 0–180 have positive sine and arc above the top center, while 181–360 arc
            // below the bottom center. The jumps at 181 and 361 draw the straight side lines,
            // which is why the loop runs to 361.
            if(i > 180 && i < 361)
            {
                p2 = p1_down + new Vector3(0,xPnt, zPnt);
            }
            else
            {
                p2 = p1_up + new Vector3(0, xPnt, zPnt);
            }
            Gizmos.DrawLine(p1, p2);
            p1 = p2;
        }
        // Repeats the outline in the XY plane, starting at +X, so the capsule shows two crossing
        // profiles.
        p1 = new Vector3(radius, 0, 0) + p1_up;
        p2 = Vector3.zero + p1_up;
        for (int i = 0; i <= 361; i++)
        {
            xPnt = radius * Mathf.Sin(Mathf.Deg2Rad * i);
            zPnt = radius * Mathf.Cos(Mathf.Deg2Rad * i);
            if(i > 180 && i < 361)
            {
                p2 = p1_down + new Vector3(zPnt, xPnt, 0);
            }
            else
            {
                p2 = p1_up + new Vector3(zPnt, xPnt, 0);
            }
            
            Gizmos.DrawLine(p1, p2);
            p1 = p2;
        }
    }
}
