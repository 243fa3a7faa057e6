/*
 * Collects feedback in a modal GUI window laid out in CHScreen design units and recentered every
 * frame. Send with non-blank content posts the content and contact, then removes this component at
 * once, so the server's answer arrives later as a tip. Cancel removes it without sending.
 */
using UnityEngine;

/// <summary>
/// A modal window for feedback: the content and a contact go to the server and its answer is shown
/// as a tip; empty content is refused with a tip.
/// </summary>
public class FeedbackDialogBox : MonoBehaviour
{
    private CHScreen screen;
    private GUIStyle textStyle;
    private string content = string.Empty;
    private string contact = string.Empty;

    void Start()
    {
        screen = new CHScreen();
        textStyle = new GUIStyle();
        textStyle.alignment = TextAnchor.MiddleLeft;
    }

    void OnGUI()
    {
        screen.Recalc();
        textStyle.fontSize = screen.FontSize(40);
        GUI.ModalWindow(2, screen.CanvasRect((screen.Width - 1000) / 2, (screen.Height - 720) / 2, 1000, 720), DrawWindow, "意见反馈\nFeedback");
    }

    void DrawWindow(int id)
    {
        GUI.Label(screen.CanvasRect(40, 120, 920, 60), "内容 Content", textStyle);
        content = GUI.TextArea(screen.CanvasRect(40, 180, 920, 200), content);
        GUI.Label(screen.CanvasRect(40, 390, 920, 60), "联系方式 Contact", textStyle);
        contact = GUI.TextField(screen.CanvasRect(40, 450, 920, 80), contact);

        if (GUI.Button(screen.CanvasRect(150, 560, 300, 120), "发送\nSend"))
        {
            SoundPlayer.Player.Click();
            // Trim makes whitespace-only content count as empty; the window then stays open with
            // both fields kept.
            if (content.Trim().Length == 0)
            {
                SDKEvents.InfoTipsHandle("请填写反馈内容！\nPlease write your feedback!");
                return;
            }
            // The callback touches only the static SDKEvents, so it can still run after the
            // component is destroyed below.
            APIQueryHelper.Feedback(content, contact, (result) =>
            {
                if (result != null)
                {
                    SDKEvents.InfoTipsHandle(result);
                }
            });
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }
        if (GUI.Button(screen.CanvasRect(550, 560, 300, 120), "取消\nCancel"))
        {
            SoundPlayer.Player.Click();
            Destroy(this);
        }
    }
}
