using UnityEngine;

/// <summary>
/// Pointer input for the 3D games and the scrollers: rays from the pointer through a camera, and
/// the pointer's movement since the last call, in pixels.
/// </summary>
public class CHInput
{
    private static Vector3 lastPosition;

    public static bool Raycast(Camera camera, out RaycastHit hit, float distance)
    {
        return Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, distance);
    }

    /// <summary>
    /// True in the frame the pointer goes down on the object so named.
    /// </summary>
    public static bool RaycastHitDown(string name, Camera camera, float distance)
    {
        RaycastHit hit;
        return Input.GetMouseButtonDown(0) && Raycast(camera, out hit, distance) && hit.transform.name == name;
    }

    public static bool GetMouseButton()
    {
        return Input.GetMouseButton(0);
    }

    public static float GetAxisX()
    {
        return Delta().x;
    }

    public static float GetAxisY()
    {
        return Delta().y;
    }

    /// <summary>
    /// A press starts from where it is, so the first frame of a drag moves nothing.
    /// </summary>
    private static Vector3 Delta()
    {
        Vector3 delta = Input.GetMouseButtonDown(0) ? Vector3.zero : Input.mousePosition - lastPosition;
        lastPosition = Input.mousePosition;
        return delta;
    }
}
