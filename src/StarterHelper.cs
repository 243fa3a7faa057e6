using UnityEngine;

/// <summary>
/// What the app keeps from its start: the GUI font and the seconds of use.
/// </summary>
public class StarterHelper
{
    private static Font font;

    public static Font Font
    {
        get
        {
            if (font == null)
            {
                font = Resources.Load<Font>("Interface/font");
            }
            return font;
        }
    }

    public static float Duration
    {
        get { return Time.realtimeSinceStartup; }
    }
}
