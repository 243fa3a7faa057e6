// A stand-in for the iTween tweening plug-in (not served as a package), written from its callers in
// src/: each call adds an iTween component to the GameObject, which takes the value from where it
// is to the target in a straight line over the given time (scaled time), then removes itself.
using UnityEngine;

public class iTween : MonoBehaviour
{
    private enum Kind { Position, Scale, Rotation, Shake, Color }

    private Kind kind;
    private Vector3 from;
    private Vector3 to;
    private Color fromColor;
    private Color toColor;
    private float time;
    private float elapsed;

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Add(target, Kind.Position, target.transform.position, position, time);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Add(target, Kind.Scale, target.transform.localScale, scale, time);
    }

    /// <summary>
    /// Sets the scale at once and takes it back to the scale it had.
    /// </summary>
    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        Vector3 original = target.transform.localScale;
        target.transform.localScale = scale;
        Add(target, Kind.Scale, scale, original, time);
    }

    /// <summary>
    /// Each angle turns the shorter way round.
    /// </summary>
    public static void RotateTo(GameObject target, Vector3 angles, float time)
    {
        Vector3 start = target.transform.eulerAngles;
        Add(target, Kind.Rotation, start, start + new Vector3(Turn(start.x, angles.x), Turn(start.y, angles.y), Turn(start.z, angles.z)), time);
    }

    /// <summary>
    /// Moves the position by up to amount each way, less as time passes, and puts it back at the end.
    /// </summary>
    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Add(target, Kind.Shake, target.transform.position, amount, time);
    }

    public static void ColorTo(GameObject target, Color color, float time)
    {
        iTween tween = Add(target, Kind.Color, Vector3.zero, Vector3.zero, time);
        tween.fromColor = target.GetComponent<Renderer>().material.color;
        tween.toColor = color;
    }

    public static void FadeTo(GameObject target, float alpha, float time)
    {
        Color color = target.GetComponent<Renderer>().material.color;
        ColorTo(target, new Color(color.r, color.g, color.b, alpha), time);
    }

    private static float Turn(float from, float to)
    {
        return ((to - from) % 360 + 540) % 360 - 180;
    }

    private static iTween Add(GameObject target, Kind kind, Vector3 from, Vector3 to, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.from = from;
        tween.to = to;
        tween.time = time;
        return tween;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(elapsed / time);
        switch (kind)
        {
            case Kind.Position:
                transform.position = from + (to - from) * t;
                break;
            case Kind.Scale:
                transform.localScale = from + (to - from) * t;
                break;
            case Kind.Rotation:
                transform.eulerAngles = from + (to - from) * t;
                break;
            case Kind.Shake:
                transform.position = from + new Vector3(to.x * Random.Range(-1f, 1f), to.y * Random.Range(-1f, 1f), to.z * Random.Range(-1f, 1f)) * (1 - t);
                break;
            case Kind.Color:
                GetComponent<Renderer>().material.color = Color.Lerp(fromColor, toColor, t);
                break;
        }
        if (t >= 1)
        {
            Destroy(this);
        }
    }
}
