/*
 * Draws the home screen in Unity's immediate-mode GUI each time OnDraw runs, so OnDraw has to be
 * called during a GUI pass because it reads Event.current and draws GUI.Button controls. The
 * constructor builds every button style once from textures, and only MusicSwitch swaps a texture
 * afterwards. Most buttons hand off by adding another view component to the owning behaviour's
 * GameObject or instantiating a prefab, then disabling behaviour so the home screen stops drawing.
 * Escape handling and the settings bar keep their state in applyQuit and showSettingBar across
 * frames.
 */
using UnityEngine;
using System.Collections;
using com.SoltaTra.Model;

public class HomeView
{
    /// <summary>
    /// Recalculated on every draw, then its Height is forced to a fixed reference value, so every
    /// CanvasRect below lays out against that canvas height.
    /// </summary>
    private CHScreen screen;
    private CHResources resources;
    private GUIStyle musicStyle;
    private GUIStyle infoTipsStyle;
    private GUIStyle aboutStyle;
    private GUIStyle homeStyle;
    private GUIStyle updateStyle;
    private GUIStyle feedbackStyle;
    private GUIStyle musicswitchStyle;
    private GUIStyle recommendStyle;
    private GUIStyle settingStyle;
    private GUIStyle updateTipsStyle;
    private GUIStyle pointsTipsStyle;
    private GUIStyle shareStyle;
    private GUIStyle startgameStyle;
    private Rect startgameRect;
    private Texture settingBar;
    private bool showSettingBar;
    private MonoBehaviour behaviour;

    /// <summary>
    /// Becomes true on the first Escape and is cleared by DelayedQuit, so only a second Escape
    /// inside that window quits.
    /// </summary>
    private bool applyQuit;
    private float toolBarOffset;

    public HomeView(MonoBehaviour behaviour)
    {
        this.screen = new CHScreen();
        this.behaviour = behaviour;
        this.resources = new LocalResources("Interface/Home");

        // The music and start buttons take textures from the Interface/Menu folder, and the other
        // styles use the Interface/Home resources.
        this.musicStyle = new GUIStyle { normal = { background = new LocalResources("Interface/Menu").GetTexture2D("music") } };
        this.startgameStyle = new GUIStyle { normal = { background = new LocalResources("Interface/Menu").GetTexture2D("startgame") } };

        this.aboutStyle = new GUIStyle { normal = { background = resources.GetTexture2D("about") } };
        this.homeStyle = new GUIStyle { normal = { background = resources.GetTexture2D("home") } };
        this.updateStyle = new GUIStyle { normal = { background = resources.GetTexture2D("update") } };
        this.feedbackStyle = new GUIStyle { normal = { background = resources.GetTexture2D("feedback") } };
        this.musicswitchStyle = new GUIStyle();
        // The switch icon follows the stored setting, where "1" means on; MusicSwitch keeps the
        // icon and the setting in step after this.
        if (ConfigHelper.BackgroundMusicSwitch == "1")
        {
            this.musicswitchStyle.normal.background = resources.GetTexture2D("musicOn");
        }
        else
        {
            this.musicswitchStyle.normal.background = resources.GetTexture2D("musicOff");
        }
        this.recommendStyle = new GUIStyle { normal = { background = resources.GetTexture2D("recommend") } };
        this.settingStyle = new GUIStyle { normal = { background = resources.GetTexture2D("setting") } };

        this.infoTipsStyle = new GUIStyle { normal = { background = resources.GetTexture2D("infoTips") } };
        this.updateTipsStyle = new GUIStyle { normal = { background = resources.GetTexture2D("updateTips") } };
        this.pointsTipsStyle = new GUIStyle();
        this.pointsTipsStyle.fontStyle = FontStyle.Bold;
        this.pointsTipsStyle.normal.textColor = new Color(0.863f, 0.3778f, 0f);
        this.shareStyle = new GUIStyle { normal = { background = resources.GetTexture2D("share") } };

        this.settingBar = resources.GetTexture2D("settingBar");
    }

    public void OnDraw()
    {
        screen.Recalc();
        // The start button is placed relative to this height, so on a phone (960) its top sits at
        // 785 and its bottom at 945.
        screen.Height = screen.IsPhone ? 960 : 1536;

        // Only KeyUp counts, so one press acts once, and Escape is ignored while a modal window is
        // open.
        if (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape && !GUIUtility.hasModalWindow)
        {
            if (!applyQuit)
            {
                SDKEvents.InfoTipsHandle("再按一次离开!\nPress again to leave!");
                applyQuit = true;
                behaviour.StartCoroutine(DelayedQuit());
            }
            else
            {
                // Application.Quit ends a standalone or mobile player, and ExternalCall asks a
                // hosting web page to run its QuitPlayer script function.
                Application.Quit();
                Application.ExternalCall("QuitPlayer");
            }
        }

        if (showSettingBar)
        {
            GUI.DrawTexture(screen.CanvasRect(12, 132, 400, 128), settingBar);
            if (GUI.Button(screen.CanvasRect(20, 136, 128, 128), string.Empty, updateStyle))
            {
                Update();
            }
            if (GUI.Button(screen.CanvasRect(148, 136, 128, 128), string.Empty, feedbackStyle))
            {
                Feedback();
            }
            if (GUI.Button(screen.CanvasRect(276, 136, 128, 128), string.Empty, musicswitchStyle))
            {
                MusicSwitch();
            }
            // Marks the update button when a newer version exists; the same check at the top
            // badges the settings button, so the hint shows before the bar opens.
            if (!EarlyLearningHelper.IsLatestVersion)
            {
                GUI.Label(screen.CanvasRect(96, 146, 48, 48), string.Empty, updateTipsStyle);
            }
            // A click outside the bar closes it and Use() consumes the MouseUp, so buttons drawn
            // later ignore it. For example, clicking the settings button while the bar is open
            // closes the bar here, and Setting does not toggle it straight back open.
            if (Event.current.type == EventType.MouseUp)
            {
                if (!screen.CanvasRect(12, 132, 400, 128).Contains(Event.current.mousePosition))
                {
                    Event.current.Use();
                    showSettingBar = false;
                }
            }
        }
        if (GUI.Button(screen.CanvasRect(10, 12, 128, 128), string.Empty, aboutStyle))
        {
            About();
        }
        if (GUI.Button(screen.CanvasRect(148, 12, 128, 128), string.Empty, settingStyle))
        {
            Setting();
        }
        if (!EarlyLearningHelper.IsLatestVersion)
        {
            GUI.Label(screen.CanvasRect(230, 10, 48, 48), string.Empty, infoTipsStyle);
        }
        // The x position works out to Width - 275 - toolBarOffset, so with a zero offset the
        // 256-wide button ends 19 units from the right edge.
        if (GUI.Button(screen.CanvasRect(screen.Width - 445 + 170 - toolBarOffset, 0, 256, 128), string.Empty, musicStyle))
        {
            SoundPlayer.Player.Click();
            // The music player is a separate prefab instance that receives behaviour as
            // PreviousView, while the home behaviour is disabled and stops drawing.
            GameObject go = GameObject.Instantiate(new LocalResources("MusicPlayer").GetObject<GameObject>("MusicPlayer"));
            go.GetComponent<MusicPlayerView>().PreviousView = behaviour;
            behaviour.enabled = false;
        }

        // The button is anchored to the bottom: it spans from Height - 175 to Height - 15, and the
        // rect is stored again on every draw.
        this.startgameRect = screen.CanvasRect(15, screen.Height - 175, 360, 160);
        if (GUI.Button(this.startgameRect, string.Empty, startgameStyle))
        {
            StartGame();
        }
    }

    /// <summary>
    /// Clears the armed quit after two seconds of scaled game time.
    /// </summary>
    IEnumerator DelayedQuit()
    {
        yield return new WaitForSeconds(2);
        applyQuit = false;
    }

    public void Home()
    {
        SoundPlayer.Player.Click();
        Application.OpenURL("http://www.learninghome.example/");
    }

    /// <summary>
    /// Toggles the settings bar and returns its new visibility.
    /// </summary>
    public bool Setting()
    {
        SoundPlayer.Player.Click();
        showSettingBar = !showSettingBar;
        return showSettingBar;
    }

    /// <summary>
    /// AboutView is added to the same GameObject, and the home view stops drawing until behaviour
    /// is enabled again.
    /// </summary>
    public void About()
    {
        SoundPlayer.Player.Click();
        behaviour.gameObject.AddComponent<AboutView>();
        behaviour.enabled = false;
    }

    /// <summary>
    /// Unlike About, this leaves behaviour enabled, so the home screen keeps drawing under the
    /// dialog while the settings bar closes.
    /// </summary>
    public void Feedback()
    {
        SoundPlayer.Player.Click();
        behaviour.gameObject.AddComponent<FeedbackDialogBox>();
        showSettingBar = false;
    }

    public void Update()
    {
        SoundPlayer.Player.Click();
        behaviour.gameObject.AddComponent<UpdateDialogBox>();
        showSettingBar = false;
    }

    public void StartGame()
    {
        SoundPlayer.Player.Click();
        GameView gameView = behaviour.gameObject.AddComponent<GameView>();
        gameView.InitGameInfo(-1, null, behaviour, ContentsHelper.PuzzleGames);
        behaviour.enabled = false;
    }

    /// <summary>
    /// Flips the stored flag, the switch icon and background playback together; turning music on
    /// plays the BGM clip from the Interface/Menu folder.
    /// </summary>
    public void MusicSwitch()
    {
        SoundPlayer.Player.Click();
        if (ConfigHelper.BackgroundMusicSwitch == "1")
        {
            this.musicswitchStyle.normal.background = resources.GetTexture2D("musicOff");
            ConfigHelper.BackgroundMusicSwitch = "0";
            SoundPlayer.Player.Stop();
        }
        else
        {
            this.musicswitchStyle.normal.background = resources.GetTexture2D("musicOn");
            ConfigHelper.BackgroundMusicSwitch = "1";
            SoundPlayer.Player.Play(new LocalResources("Interface/Menu").GetObject<AudioClip>("BGM"), true);
        }
    }
}
