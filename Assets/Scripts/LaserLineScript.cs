using UnityEngine;

/// <summary>
/// Draws a laser segment with its LineRenderer.
/// </summary>
public class LaserLineScript : MonoBehaviour
{
    // Both points are in the segment's local space.
    public void SetStartAndEndPoints(Vector3 start, Vector3 end)
    {
        LineRenderer line = GetComponent<LineRenderer>();
        line.SetPosition(0, start);
        line.SetPosition(1, end);
    }
}
