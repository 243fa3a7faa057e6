using System;
using UnityEngine;

/// <summary>
/// The way a swipe went, in GUI space.
/// </summary>
public enum GestureDirection
{
    Left,
    Right,
    Up,
    Down
}

/// <summary>
/// Reads a swipe from Event.current: call Drag in OnGUI; a press followed by a release more than
/// minDistance pixels away raises OnDrag with the way it mostly went.
/// </summary>
public class GUIEvent
{
    public event Action<GestureDirection> OnDrag;

    float minDistance = 50;
    Vector2 pressPosition;

    public void Drag()
    {
        Event e = Event.current;
        if (e.type == EventType.MouseDown)
        {
            pressPosition = e.mousePosition;
        }
        else if (e.type == EventType.MouseUp)
        {
            Vector2 delta = e.mousePosition - pressPosition;
            if (OnDrag == null || delta.magnitude <= minDistance) return;

            if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
                OnDrag(delta.x < 0 ? GestureDirection.Left : GestureDirection.Right);
            else
                OnDrag(delta.y < 0 ? GestureDirection.Up : GestureDirection.Down);
        }
    }
}
