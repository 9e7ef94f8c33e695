using UnityEngine;

/// <summary>
/// A cubic curve from p0 to p1. The handles are offsets from their end points, so the inner control
/// points are p0 + h0 and p1 + h1.
/// </summary>
public class Bezier
{
    private Vector3 start;
    private Vector3 startControl;
    private Vector3 endControl;
    private Vector3 end;

    public Bezier(Vector3 p0, Vector3 h0, Vector3 h1, Vector3 p1)
    {
        start = p0;
        startControl = p0 + h0;
        endControl = p1 + h1;
        end = p1;
    }

    public Vector3 GetPointAtTime(float t)
    {
        float u = 1 - t;
        return u * u * u * start + 3 * u * u * t * startControl + 3 * u * t * t * endControl + t * t * t * end;
    }
}
