/*
 * Drives the home screen through the test host and checks what each toolbar button, the about page
 * and the remote do. Each test starts the app with StartTests.Start against an in-process server,
 * and usually stops the server at once because startup has already fetched what the screen needs.
 * Each test then clicks screen points or sends keys, running a frame after each so the opened view
 * can start and draw. Assertions read the drawn items, the lines the host wrote to the shared
 * output list, and which views are enabled or attached to "/Main Camera".
 */
using System.Collections.Generic;
using com.SoltaTra.Model;
using UnityEngine;
using Xunit;

/// <summary>
/// The home screen's toolbar, the about page and the remote, as ChapterView joins them (2048x1536).
/// </summary>
public class HomeTests
{
    /// <summary>
    /// Static and shared by every test, which is workable only because tests run one at a time and
    /// Start clears it.
    /// </summary>
    static List<string> output = new List<string>();

    static HomeTests()
    {
        // Attached once for the type in the static constructor; attaching in each Start would add
        // the handler again and record every line twice.
        Host.Output += output.Add;
    }

    static ApiServer.Server Start(string dataPath = null)
    {
        ApiServer.Server server = StartTests.Start(dataPath);
        // Cleared after startup so lines from earlier tests and from the app's own start never
        // reach a test's assertions.
        output.Clear();
        return server;
    }

    /// <summary>
    /// A click or key, and a frame for what it opened to start and draw.
    /// </summary>
    static void Click(float x, float y)
    {
        Host.Click(x, y);
        Host.Frame();
    }

    static void Key(KeyCode key)
    {
        Host.Key(key);
        Host.Frame();
    }

    static bool Drawn(string kind, string text)
    {
        return StartTests.Drawn(kind, text);
    }

    static ChapterView Menu
    {
        // Looked up on every access instead of cached, because each Start creates a new "Main
        // Camera" object.
        get { return GameObject.Find("/Main Camera").GetComponent<ChapterView>(); }
    }

    [Fact]
    public void AboutPageShowsVersionLinkAndChannel()
    {
        Start().Stop();
        // Opening the about page disables the menu instead of removing it, so the menu can come
        // back later.
        Click(74, 76);
        Assert.False(Menu.enabled);
        Assert.True(Drawn("label", "1.0.0"));
        Click(1415, 1119);
        // Following the link is seen only as a "url:" line on the host output.
        Assert.Contains("url: http://www.kidsabc.example/", output);
        // Two clicks on the bottom-right corner show the channel label, and after 31 more frames
        // it is gone again.
        Click(1984, 1508);
        Click(1984, 1508);
        Assert.True(Drawn("label", "official"));
        Host.Frame(31);
        Assert.False(Drawn("label", "official"));
        Key(KeyCode.Escape);
        Assert.True(Menu.enabled);
        // Leaving the page removes the AboutView component, not just disables it.
        Assert.Null(GameObject.Find("/Main Camera").GetComponent<AboutView>());
    }

    [Fact]
    public void SettingBarOpensAndCloses()
    {
        Start().Stop();
        Click(212, 76);
        Assert.True(Drawn("texture", "settingBar"));
        Click(212, 76);
        Assert.False(Drawn("texture", "settingBar"));
    }

    [Fact]
    public void AClickOutsideTheSettingBarClosesItAndPressesNothing()
    {
        Start().Stop();
        Click(212, 76);
        // A click outside the open bar only closes it: the menu stays enabled and no game view is
        // attached.
        Click(195, 1441);
        Assert.False(Drawn("texture", "settingBar"));
        Assert.True(Menu.enabled);
        Assert.Null(GameObject.Find("/Main Camera").GetComponent<GameView>());
        // Its press on a card ends in no tap, even at a later release on a card.
        Click(212, 76);
        Click(1024, 980);
        Click(212, 76);
        // Opens the update dialog; the release at (1024, 1028) falls on a card but must not open a
        // purchase page.
        Click(84, 200);
        Click(1024, 1028);
        Assert.True(Menu.enabled);
        Assert.Null(GameObject.Find("/Main Camera").GetComponent<PurchaseChapterView>());
    }

    [Fact]
    public void UpdateDialogTellsLatestOrOffersTheNewVersion()
    {
        Start().Stop();
        Click(212, 76);
        Click(84, 200);
        // LatestVersion still matches the running version, so the dialog only says it is up to
        // date, and its button closes the modal window.
        Assert.True(Drawn("label", "已是最新版本！\nThis is the latest version!"));
        Click(1024, 1028);
        Assert.False(GUIUtility.hasModalWindow);

        // A version above the running one makes the dialog offer the update and show the release
        // notes.
        EarlyLearningHelper.Basics.LatestVersion = "2.0.0";
        Click(212, 76);
        Click(84, 200);
        Assert.True(Drawn("label", "2.0.0\n" + EarlyLearningHelper.Basics.ReleaseNotes));
        Key(KeyCode.Escape);
        // While the dialog is open, Escape does not reach the home screen's leave tip.
        Assert.False(Drawn("label", "再按一次离开!\nPress again to leave!"));
        Click(1224, 1028);
        // The choice is kept with the device's data: a restart on it keeps it, another device tips.
        string data = Application.persistentDataPath;
        // Reset without a path starts on a fresh data directory, so the tip is due again; reusing
        // the saved path keeps the choice.
        Host.Reset();
        Assert.True(EarlyLearningHelper.NeedUpdateTips);
        Host.Reset(data);
        Assert.False(EarlyLearningHelper.NeedUpdateTips);
    }

    [Fact]
    public void FeedbackIsSentAndTheAnswerShown()
    {
        ApiServer.Server server = Start();
        try
        {
            Click(212, 76);
            // Opens the feedback form from the bar; the next clicks focus the content field and
            // then the contact field before each Type.
            Click(212, 200);
            Click(1024, 688);
            Host.Type("more songs");
            Click(1024, 898);
            Host.Type("mum");
            Click(824, 1028);
            // The send is asynchronous, so the server log and the thank-you label are checked only
            // after Wait.
            Host.Wait();
            Assert.Contains(server.Log, line => line.StartsWith("feedback") && line.Contains("content=more songs contact=mum"));
            Assert.True(Drawn("label", "感谢您的反馈！\nThank you for your feedback!"));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void EmptyFeedbackIsRefused()
    {
        ApiServer.Server server = Start();
        // The server is stopped before the send, so the refusal has to come from the form's own
        // check and no request is made.
        server.Stop();
        Click(212, 76);
        Click(212, 200);
        Click(824, 1028);
        Assert.True(Drawn("label", "请填写反馈内容！\nPlease write your feedback!"));
        // The warning is a modal window, so the form stays blocked until it is dismissed.
        Assert.True(GUIUtility.hasModalWindow);
        Assert.DoesNotContain(server.Log, line => line.StartsWith("feedback"));
    }

    [Fact]
    public void MusicSwitchIsKeptAcrossStarts()
    {
        Start().Stop();
        // Kept so the second Start reuses the same saved settings.
        string dataPath = Application.persistentDataPath;
        Click(212, 76);
        Click(340, 200);
        Assert.True(Drawn("button", "musicOff"));
        Assert.False(SoundPlayer.Player.musicAudio.isPlaying);

        Start(dataPath).Stop();
        Assert.False(SoundPlayer.Player.musicAudio.isPlaying);
        Click(212, 76);
        Assert.True(Drawn("button", "musicOff"));
        Click(340, 200);
        Assert.True(Drawn("button", "musicOn"));
        Assert.True(SoundPlayer.Player.musicAudio.isPlaying);
        // The switch is stored as the string "1" when music is on.
        Assert.Equal("1", ConfigHelper.BackgroundMusicSwitch);
    }

    [Fact]
    public void EscapeShowsATipThenQuits()
    {
        Start().Stop();
        Key(KeyCode.Escape);
        Assert.True(Drawn("label", "再按一次离开!\nPress again to leave!"));
        // The first Escape only shows the tip; the second within the window writes "quit" to the
        // output.
        Assert.DoesNotContain("quit", output);
        Key(KeyCode.Escape);
        Assert.Contains("quit", output);
    }

    [Fact]
    public void EscapesMoreThanTwoSecondsApartDoNotQuit()
    {
        Start().Stop();
        Key(KeyCode.Escape);
        // 60 frames put the second Escape past the window, so it counts as a first press again.
        Host.Frame(60);
        Key(KeyCode.Escape);
        Assert.DoesNotContain("quit", output);
    }

    [Fact]
    public void RemoteReturnLeavesTheAboutPage()
    {
        Start().Stop();
        Click(74, 76);
        // On the about page the remote focus starts on the back button centred at (109, 84), and
        // Return activates it.
        Assert.Contains(Host.Screen, d => d.Text == "focus" && d.Rect.center == new Vector2(109, 84));
        Key(KeyCode.Return);
        Assert.True(Menu.enabled);
    }

    [Fact]
    public void RemoteMovesOverTheCardPageAndReturns()
    {
        Start().Stop();
        Click(594, 560);
        Assert.False(Menu.enabled);
        // On the card page the focus starts at (608, 768), and Up moves it to (1030, 390); a
        // second Up followed by Return leads back to the menu.
        Assert.Contains(Host.Screen, d => d.Text == "focus" && d.Rect.center == new Vector2(608, 768));
        Key(KeyCode.UpArrow);
        Assert.Contains(Host.Screen, d => d.Text == "focus" && d.Rect.center == new Vector2(1030, 390));
        Key(KeyCode.UpArrow);
        Key(KeyCode.Return);
        Assert.True(Menu.enabled);
    }

    /// <summary>
    /// The control is built with new rather than added as a component, so this component runs its
    /// OnDraw in the GUI pass.
    /// </summary>
    class Remote : MonoBehaviour
    {
        public TVRemoteControl Control;

        void OnGUI()
        {
            Control.OnDraw(1);
        }
    }

    [Fact]
    public void ArrowsSkipADisabledHotspot()
    {
        Host.Reset();
        // KeyUpTime is static and Host.Reset is called directly here instead of Start, so it must
        // be cleared by hand.
        TVRemoteControl.KeyUpTime = -1;
        List<int> selected = new List<int>();
        Remote remote = new GameObject("Remote").AddComponent<Remote>();
        // One row of three hotspots with ids 1, 2 and 3; the middle one is disabled, and the focus
        // starts at row 0, column 0.
        remote.Control = new TVRemoteControl(new Hotspot[,] { { new Hotspot(1, new Rect(0, 0, 10, 10)), new Hotspot(2, new Rect(20, 0, 10, 10), false), new Hotspot(3, new Rect(40, 0, 10, 10)) } }, 0, 0);
        remote.Control.OnSelect += selected.Add;
        Key(KeyCode.RightArrow);
        Key(KeyCode.Return);
        // From hotspot 1, Right skips the disabled 2 and lands on 3, so Return selects only 3.
        Assert.Equal(new[] { 3 }, selected);
    }
}
