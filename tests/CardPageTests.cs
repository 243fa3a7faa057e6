/*
 * Drives the whole app through Host, with clicks at screen pixels, key presses and counted frames,
 * and checks what Host.Screen drew, the sounds written to output and the reports StorageHelper
 * saved. Open restarts the app and server for each page it opens, so a test may open the page
 * twice. Private fields of ShowPageView are read, and one static field is set, by reflection.
 * Spent and the timing tests treat a frame as 1/30 s.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The card page as the chapter menu opens it: its jobs, then its rules. The screen is 2048x1536,
/// so a design unit is a pixel; the page opens on chapter 101 (object cards) or 201 (word cards).
/// </summary>
public class CardPageTests : System.IDisposable
{
    /// <summary>
    /// Replaced on each Open; Dispose stops the one running.
    /// </summary>
    ApiServer.Server server;
    List<string> output = new List<string>();

    /// <summary>
    /// Starts the app and clicks a chapter of the menu's first page, on the word card tab if asked.
    /// </summary>
    ShowPageView Open(bool wordCards, int index = 0)
    {
        // Stops the previous server and unsubscribes output first, so a second Open in one test
        // neither leaves that server running nor adds the handler twice, which would double every
        // output line.
        Dispose();
        server = StartTests.Start();
        Host.Output += output.Add;
        if (wordCards)
        {
            // The word card tab; 25 frames let the switch finish before a chapter is clicked.
            Host.Click(1984, 1000);
            Host.Frame(25);
        }
        // Chapters sit 430 px apart from x 594, so index 1 clicks x 1024.
        Host.Click(594 + 430 * index, 560);
        Host.Wait();
        Host.Frame(2);
        // Null when no card page opened, as the bundle case checks.
        return Object.FindObjectOfType<ShowPageView>();
    }

    public void Dispose()
    {
        Host.Output -= output.Add;
        if (server != null)
        {
            server.Stop();
        }
    }

    static bool Drawn(string text)
    {
        return Host.Screen.Any(d => d.Text == text);
    }

    /// <summary>
    /// The name of the card picture in the showcase.
    /// </summary>
    static string Card()
    {
        // Throws when nothing is drawn at (112, 272); of several drawn there, the last one is
        // taken.
        return Host.Screen.Last(d => d.Rect.x == 112 && d.Rect.y == 272).Text;
    }

    static object Field(object page, string name)
    {
        // Throws a NullReferenceException if no field has that name; for a static field the page
        // argument is ignored.
        return typeof(ShowPageView).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(page);
    }

    /// <summary>
    /// Whether the mascot shows the frame within the next few frames.
    /// </summary>
    static bool Mascot(string frame)
    {
        // At most eight frames, stopping early once the frame is drawn; the return checks once
        // more after the last one.
        for (int i = 0; i < 8 && !Drawn(frame); i++)
        {
            Host.Frame();
        }
        return Drawn(frame);
    }

    static Dictionary<string, float> Today()
    {
        // Keyed by today's date, then by the chapter id as a string; throws if nothing was saved
        // for today.
        var days = StorageHelper.Read<Dictionary<string, Dictionary<string, float>>>("historyReports");
        return days[System.DateTime.Today.ToString("yyyy-MM-dd")];
    }

    [Fact]
    public void ShowsTheCardsOfALocalChapterAndOfABundle()
    {
        Open(true);
        Assert.Equal("1", Card());
        foreach (string text in new[] { "shān", "山", "mountain", "高山", "1/3" })
        {
            Assert.True(Drawn(text), text);
        }
        Assert.Contains("sound: 1", output);
        Assert.True(Mascot("zhugeBade"));

        // The second chapter on the word card tab, loaded from a bundle.
        Assert.NotNull(Open(true, 1));
        Assert.True(Drawn("rì") && Drawn("日出") && Card() == "1");
    }

    [Fact]
    public void PreviousAndNextSwitchTheCard()
    {
        Open(false);
        // Next is at (1152, 768), previous at (64, 768).
        Host.Click(1152, 768);
        Assert.True(Drawn("2/3") && Drawn("xī guā") && Drawn("watermelon"));
        Host.Click(64, 768);
        Assert.True(Drawn("1/3") && Drawn("apple"));
    }

    [Fact]
    public void TheSpeakersPlayWhileTheMascotSpeaks()
    {
        Open(true);
        Host.Frame(60);
        foreach (float y in new[] { 530f, 800f, 1070f })
        {
            output.Clear();
            // The three speakers are stacked at x 1362; clearing output first lets each click be
            // checked for exactly one sound.
            Host.Click(1362, y);
            Assert.Equal(new[] { "sound: 1" }, output);
            Assert.True(Mascot("zhugeSpeak"), y.ToString());
            Host.Frame(30);
        }
    }

    [Fact]
    public void AClickOnTheCardPlaysItAgain()
    {
        Open(false);
        Host.Frame(30);
        output.Clear();
        Host.Click(607, 768);
        Assert.Equal(new[] { "sound: 1" }, output);
        Assert.True(Mascot("zhugeBade"));
    }

    [Fact]
    public void AutoPlayCountsDownAndMovesOn()
    {
        Open(false);
        // At 30 frames a second, 100 frames are 3.3 s, so a count that starts at 5 shows 2 and the
        // card has not moved; 70 more frames pass 5 s and move to card 2.
        Host.Click(1024, 1144);
        Assert.True(Drawn("5"));
        Host.Frame(100);
        Assert.True(Drawn("2") && Drawn("1/3"));
        Host.Frame(70);
        Assert.True(Drawn("2/3"));
    }

    [Fact]
    public void TheShowcaseZoomsInAndOut()
    {
        Open(false);
        // 25 frames let the zoom play out before what is drawn is checked; zooming back out is at
        // (1512, 328).
        Host.Click(995, 420);
        Host.Frame(25);
        Assert.True(Drawn("crosses"));
        Assert.False(Drawn("apple"));
        Host.Click(1512, 328);
        Host.Frame(25);
        Assert.True(Drawn("plus") && Drawn("apple"));
    }

    [Fact]
    public void TheNavigatorJumpsToACard()
    {
        Open(false);
        // The navigator's thumbnails are drawn at y 124; clicking the third one opens card 3 and
        // closes the navigator.
        Host.Click(1771, 64);
        Host.Frame();
        Assert.Equal(new[] { "1", "2", "3" }, Host.Screen.Where(d => d.Kind == "texture" && d.Rect.y == 124).Select(d => d.Text));
        Host.Click(852, 252);
        Assert.True(Drawn("3/3") && Drawn("banana"));
        Assert.Null(Object.FindObjectOfType<ShowPageNav>());
    }

    [Fact]
    public void TheTipsOnWordCardsGoOnTheFirstPress()
    {
        // Forced on before the page opens, so the tips are drawn and the first press should clear
        // them.
        typeof(ShowPageView).GetField("showTips", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        Open(true);
        Assert.True(Drawn("写一写") && Drawn("读一读"));
        Host.Click(1700, 1400);
        Assert.False(Drawn("写一写"));
    }

    [Fact]
    public void SpeechIsComparedAndCounted()
    {
        Open(true);
        ChapterReport report = ChapterReportHelper.Find(201);
        int times = report.RecoTimes, correct = report.RecoCorrectTimes;
        // The microphone button; hearing the right word plays praise, and a wrong one is drawn and
        // plays the "inaccurate" sound, so two tries add 2 to RecoTimes and 1 to RecoCorrectTimes.
        Host.Click(1977, 389);
        SpeechRecognizerPlugin.Hear("山");
        Host.Frame();
        Assert.Contains("sound: 太棒了", output);
        Host.Click(1977, 389);
        SpeechRecognizerPlugin.Hear("水");
        Host.Frame();
        Assert.True(Drawn("水"));
        Assert.Contains("sound: 发音不准确", output);
        Assert.Equal(times + 2, report.RecoTimes);
        Assert.Equal(correct + 1, report.RecoCorrectTimes);
    }

    /// <summary>
    /// The seconds since the page took its study-time baseline; a click adds two frames, the
    /// page going at the end of the second.
    /// </summary>
    static float Spent(ShowPageView page)
    {
        // responseTime holds the realtimeSinceStartup value the page took as its baseline.
        return Time.realtimeSinceStartup - (float)Field(page, "responseTime");
    }

    [Fact]
    public void StudyTimeIsAddedWhenThePageCloses()
    {
        ShowPageView page = Open(true);
        float duration = ChapterReportHelper.Find(201).Duration;
        // Adding nothing saves what earlier tests added today, in this test's storage.
        HistoryReportHelper.Today.AddChapterHistory(201, 0);
        float today = Today()["201"];
        Host.Frame(90);
        // The closing click runs two more frames, which adds 2/30 s before the page adds its time.
        float spent = Spent(page) + 2 / 30f;
        // The close button; the chapter report and today's history should each grow by the time
        // spent, to within 0.01 s.
        Host.Click(100, 80);
        Assert.InRange(ChapterReportHelper.Find(201).Duration - duration, spent - 0.01f, spent + 0.01f);
        Assert.InRange(Today()["201"] - today, spent - 0.01f, spent + 0.01f);
    }

    [Fact]
    public void BackReturnsToTheChapterMenu()
    {
        Open(false);
        // Escape closes the page, and the chapter menu is enabled and draws its frame again.
        Host.Key(KeyCode.Escape);
        Assert.Null(Object.FindObjectOfType<ShowPageView>());
        Assert.True(Object.FindObjectOfType<ChapterView>().enabled);
        Assert.True(Drawn("frame"));
    }

    [Fact]
    public void TheMusicPlayerAndTheGamesOpenFromThePageAndReturn()
    {
        ShowPageView page = Open(false);
        // The music button; the page is disabled while the player is open and enabled again on
        // Escape, and the same holds for the games button at (195, 1441).
        Host.Click(1938, 64);
        Assert.NotNull(Object.FindObjectOfType<MusicPlayerView>());
        Assert.False(page.enabled);
        Host.Key(KeyCode.Escape);
        Assert.True(page.enabled);
        Host.Click(195, 1441);
        Assert.NotNull(Object.FindObjectOfType<GameView>());
        Assert.False(page.enabled);
        Host.Key(KeyCode.Escape);
        Assert.True(page.enabled);
        // One frame after returning, the page still shows card 1.
        Host.Frame();
        Assert.True(Drawn("1/3"));
    }

    [Fact]
    public void TheEnglishFontShrinksInStepsOfFiveToFitTheScreen()
    {
        ShowPageView page = Open(false);
        Assert.Equal(112, Field(page, "englishFontSize"));
        // "watermelon" is 10 characters from x 1445: 57 is the first size of 112, 107, ... that fits.
        Host.Click(1152, 768);
        Assert.Equal(57, Field(page, "englishFontSize"));
    }

    [Fact]
    public void OnlyRunningPastTheLastCardShowsTheFinish()
    {
        Open(false);
        // Previous on the first card stays on card 1 without showing the finish.
        Host.Click(64, 768);
        Assert.True(Drawn("1/3"));
        Assert.False(Drawn("finish"));
        // From card 1, two clicks reach 3/3 and the third shows the finish; one more click hides
        // it and stays on 3/3.
        for (int i = 0; i < 3; i++)
        {
            Host.Click(1152, 768);
        }
        Assert.True(Drawn("3/3") && Drawn("finish"));
        Host.Click(1152, 768);
        Assert.False(Drawn("finish"));
        Assert.True(Drawn("3/3"));
    }

    [Fact]
    public void OnlyTheFinalPieceIsJudgedAndThenTheBufferIsCleared()
    {
        Open(true);
        ChapterReport report = ChapterReportHelper.Find(201);
        int times = report.RecoTimes, correct = report.RecoCorrectTimes;
        // Heard as "高山" and "上": judged once, and right; "水" alone is then wrong.
        Host.Click(1977, 389);
        // No frame is run after either Hear, so the counts are updated during the call itself.
        SpeechRecognizerPlugin.Hear("高山上");
        Assert.Equal(times + 1, report.RecoTimes);
        Host.Click(1977, 389);
        SpeechRecognizerPlugin.Hear("水");
        Assert.Equal(times + 2, report.RecoTimes);
        Assert.Equal(correct + 1, report.RecoCorrectTimes);
    }

    [Fact]
    public void APauseThenCloseCountsTheTimeOnce()
    {
        ShowPageView page = Open(false);
        float duration = ChapterReportHelper.Find(101).Duration;
        Host.Frame(30);
        // The time spent up to the pause.
        float spent = Spent(page);
        Host.Pause(true);
        Host.Frame(30);
        // The test adds the time after the pause to the time before it; the total matches only if
        // the pause adds what was spent so far and takes a new baseline, so that the close adds
        // only what came after.
        spent += Spent(page) + 2 / 30f;
        Host.Click(100, 80);
        Assert.InRange(ChapterReportHelper.Find(101).Duration - duration, spent - 0.01f, spent + 0.01f);
    }

    [Fact]
    public void EachCardStartsAgainAtTheFullSize()
    {
        // Card 1 leaves the pinyin at 90 and card 2 the English at 57; the next card must not
        // be measured at those: card 2's pinyin fits at 120, card 3's English at 97.
        ShowPageView page = Open(false);
        Host.Click(1152, 768);
        Assert.Equal(120, Field(page, "pinyinFontSize"));
        Host.Click(1152, 768);
        Assert.Equal(97, Field(page, "englishFontSize"));
    }

    [Fact]
    public void TheRemoteRingsTheWordCardSpeakers()
    {
        Open(true);
        // Two right presses put the focus on the first speaker; one down press then puts it on the
        // speaker at y 1070.
        Host.Key(KeyCode.RightArrow);
        Host.Key(KeyCode.RightArrow);
        Assert.Equal(new Vector2(1362, 530), Host.Screen.Last(d => d.Text == "focus").Rect.center);
        Host.Key(KeyCode.DownArrow);
        Assert.Equal(new Vector2(1362, 1070), Host.Screen.Last(d => d.Text == "focus").Rect.center);
    }
}
