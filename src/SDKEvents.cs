using System.Collections;
using UnityEngine;

/// <summary>
/// Errors and notices for the user: the text is shown for two seconds as a tip near the bottom of
/// the screen, on top of every view.
/// </summary>
public class SDKEvents : MonoBehaviour
{
    private CHScreen screen;
    private GUIStyle tipsStyle;
    private string tips;

    public static void ErrorHandle(int code, string text)
    {
        Debug.LogWarning("[" + code + "] " + text);
        InfoTipsHandle(text);
    }

    public static void InfoTipsHandle(string text)
    {
        Debug.Log("tip: " + text);
        SDKEvents events = Singleton<SDKEvents>.Instance;
        events.StopAllCoroutines();
        events.StartCoroutine(events.ShowTips(text));
    }

    private IEnumerator ShowTips(string text)
    {
        tips = text;
        yield return new WaitForSeconds(2);
        tips = null;
    }

    private void Awake()
    {
        screen = new CHScreen();
        tipsStyle = new GUIStyle();
        tipsStyle.alignment = TextAnchor.MiddleCenter;
        tipsStyle.normal.textColor = Color.white;
        tipsStyle.normal.background = Resources.Load<Texture2D>("Interface/tips");
    }

    private void OnGUI()
    {
        if (tips != null)
        {
            GUI.depth = -1;
            screen.Recalc();
            tipsStyle.fontSize = screen.FontSize(40);
            GUI.Label(screen.CanvasRect((screen.Width - 1000) / 2, screen.Height - 400, 1000, 160), tips, tipsStyle);
        }
    }
}
