using UnityEngine;

/// <summary>
/// The mascot in its house beside the showcase. It moves aside while the showcase is enlarged,
/// and opens and shuts its mouth while a clip plays (bowing first for a new card).
/// </summary>
public class ZhugeCartoon : MonoBehaviour
{
    CHScreen screen;
    Texture standTex, speakTex, badeTex;

    // Left and top are counted back from the canvas' right and bottom edges.
    static readonly Rect smallCase = new Rect(500, 520, 420, 420);
    static readonly Rect largeCase = new Rect(250, 270, 240, 240);
    Rect place = smallCase;

    float badeEnd, speakEnd;

    void Awake()
    {
        screen = new CHScreen();
        CHResources resources = new LocalResources("Interface/ShowPage");
        standTex = resources.GetTexture("zhuge");
        speakTex = resources.GetTexture("zhugeSpeak");
        badeTex = resources.GetTexture("zhugeBade");
    }

    public void Motion(CartoonPlace target)
    {
        EvaluateAnimation.StartEasingRect(EaseType.easeInOutSine, place, target == CartoonPlace.SmallCase ? smallCase : largeCase, 0.05f,
            delegate(Rect myValue)
            {
                place = myValue;
            }, null);
    }

    public void BadeAndSpeak(float seconds)
    {
        badeEnd = Time.time + Mathf.Min(seconds, 0.5f);
        Speak(seconds);
    }

    public void Speak(float seconds)
    {
        speakEnd = Time.time + seconds;
    }

    void OnGUI()
    {
        GUI.depth = 9;
        screen.Recalc();
        Texture tex = standTex;
        if (Time.time < badeEnd)
        {
            tex = badeTex;
        }
        else if (Time.time < speakEnd && (int)(Time.time * 6) % 2 == 0)
        {
            tex = speakTex;
        }
        GUI.DrawTexture(screen.CanvasRectNonScale(screen.CanvasNormalWidth - place.x, screen.CanvasNormalHeight - place.y, place.width, place.height), tex);
    }
}
