using UnityEngine;

/// <summary>
/// A modal window over the home screen: the release notes and a link to the new version when the
/// server names a newer one, or word that this is the latest. Declining stops the tip at start.
/// </summary>
public class UpdateDialogBox : MonoBehaviour
{
    private CHScreen screen;
    private GUIStyle textStyle;

    void Start()
    {
        screen = new CHScreen();
        textStyle = new GUIStyle();
        textStyle.alignment = TextAnchor.MiddleCenter;
        textStyle.wordWrap = true;
    }

    void OnGUI()
    {
        screen.Recalc();
        textStyle.fontSize = screen.FontSize(40);
        GUI.ModalWindow(1, screen.CanvasRect((screen.Width - 1000) / 2, (screen.Height - 720) / 2, 1000, 720), DrawWindow, "版本更新\nUpdate");
    }

    void DrawWindow(int id)
    {
        if (EarlyLearningHelper.IsLatestVersion)
        {
            GUI.Label(screen.CanvasRect(40, 120, 920, 400), "已是最新版本！\nThis is the latest version!", textStyle);
            if (GUI.Button(screen.CanvasRect(350, 560, 300, 120), "确定\nOK"))
            {
                SoundPlayer.Player.Click();
                Destroy(this);
            }
            return;
        }

        GUI.Label(screen.CanvasRect(40, 120, 920, 400), EarlyLearningHelper.Basics.LatestVersion + "\n" + EarlyLearningHelper.Basics.ReleaseNotes, textStyle);
        if (GUI.Button(screen.CanvasRect(150, 560, 300, 120), "更新\nUpdate"))
        {
            SoundPlayer.Player.Click();
            Application.OpenURL(EarlyLearningHelper.Basics.Link);
            Destroy(this);
        }
        if (GUI.Button(screen.CanvasRect(550, 560, 300, 120), "不再提示\nNo more tips"))
        {
            SoundPlayer.Player.Click();
            EarlyLearningHelper.NeedUpdateTips = false;
            Destroy(this);
        }
    }
}
