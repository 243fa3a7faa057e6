/*
 * Drives frame-by-frame animations on the coroutine host. Each Start method wraps its own mapping
 * from t to an output value and hands it to Run. The easing variants move from toward to by
 * Ease(type, t). The curve variant passes t to an AnimationCurve instead, with no special case at
 * t 1.
 */
using System;
using System.Collections;
using UnityEngine;

public enum EaseType
{
    linear,
    easeOutBack,
    easeInBack,
    easeInOutSine
}

public delegate void AnimationDelegate(float value);

public delegate void AnimationEndedDelegate();

/// <summary>
/// Runs routines and per-frame animations on the shared MiniMonoBehaviour: t goes from 0 to 1 by
/// step each frame, and the last value handed out is the target itself.
/// </summary>
public class EvaluateAnimation
{
    public static Coroutine StartCoroutine(IEnumerator routine)
    {
        return Singleton<MiniMonoBehaviour>.Instance.StartCoroutine(routine);
    }

    public static void StartCoroutine(AnimationCurve curve, float step, AnimationDelegate onValue, AnimationEndedDelegate onEnd)
    {
        // Here the last value is curve.Evaluate(1), the curve's own end value, since no from or to
        // is given.
        StartCoroutine(Run(step, (t) => onValue(curve.Evaluate(t)), onEnd));
    }

    public static void StartEasing(EaseType type, float from, float to, float step, AnimationDelegate onValue, AnimationEndedDelegate onEnd)
    {
        // Run's loop only passes t below 1, so this check picks to for the final call and avoids
        // float rounding in from + (to - from) * Ease.
        StartCoroutine(Run(step, (t) => onValue(t < 1 ? from + (to - from) * Ease(type, t) : to), onEnd));
    }

    public static void StartEasingRect(EaseType type, Rect from, Rect to, float step, Action<Rect> onValue, AnimationEndedDelegate onEnd)
    {
        StartCoroutine(Run(step, (t) =>
        {
            float e = Ease(type, t);
            onValue(t < 1 ? new Rect(from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.width + (to.width - from.width) * e, from.height + (to.height - from.height) * e) : to);
        }, onEnd));
    }

    public static void StartEasingVector3(EaseType type, Vector3 from, Vector3 to, float step, Action<Vector3> onValue, AnimationEndedDelegate onEnd)
    {
        StartCoroutine(Run(step, (t) => onValue(t < 1 ? from + (to - from) * Ease(type, t) : to), onEnd));
    }

    private static IEnumerator Run(float step, AnimationDelegate onStep, AnimationEndedDelegate onEnd)
    {
        // With step 0.25, onStep gets 0 at once, then 0.25, 0.5 and 0.75 on the next three frames,
        // then 1 with onEnd on the frame after. A step of zero or less never leaves the loop.
        for (float t = 0; t < 1; t += step)
        {
            onStep(t);
            yield return null;
        }
        onStep(1);
        if (onEnd != null)
        {
            onEnd();
        }
    }

    /// <summary>
    /// The easing curves of the usual tweening formulas; each gives 0 at t 0 and 1 at t 1.
    /// </summary>
    private static float Ease(EaseType type, float t)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case EaseType.easeOutBack:
                t -= 1;
                return t * t * ((s + 1) * t + s) + 1;
            case EaseType.easeInBack:
                // Back curves leave the 0 to 1 range: easeInBack at t 0.5 gives 0.25 * (2.70158 *
                // 0.5 - 1.70158), about -0.088, so the value briefly goes past from.
                return t * t * ((s + 1) * t - s);
            case EaseType.easeInOutSine:
                return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
            default:
                return t;
        }
    }
}
