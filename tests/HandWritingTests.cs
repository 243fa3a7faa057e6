/*
 * Opens the handwriting board from a word card page and drives it with clicks and drags at the
 * coordinates in the header comment. Open resets Host, sets the screen and storage key, gives each
 * test a new chapter id from a static counter, builds the page with sound and taps the pencil.
 * Pixel checks read the view's private baseTexture by reflection. Saved lists the files in one
 * folder under the persistent data path, and ReadSaved reads one back as the stroke list it holds.
 * SaveOne draws one horizontal line and saves it with tool 4.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using com.SoltaTra.Model;
using UnityEngine;
using Xunit;

// The board on a word card page at 2048x1536: it sits at (1100,186), scale 1; tools 0-5 at
// x 1984-128*i, y 326; the drawing area is (1140,404) to (2006,1154); colour i at x 1968-80*i,
// y 1110; favourite (1188,1105), delete (1964,1105).
public class HandWritingTests
{
    /// <summary>
    /// Pre-incremented in Open, so the first test gets 7001 and every Open a chapter of its own,
    /// whose saved counts start at zero.
    /// </summary>
    static int nextChapter = 7000;
    int chapter;
    GameObject camera;

    HandWritingView Open()
    {
        Host.Reset();
        Host.SetScreen(2048, 1536);
        StorageHelper.Key = "test";
        chapter = ++nextChapter;
        camera = new GameObject("Main Camera");
        var sound = camera.AddComponent<SoundPlayer>();
        sound.shotAudio = camera.AddComponent<AudioSource>();
        sound.musicAudio = camera.AddComponent<AudioSource>();
        camera.AddComponent<ShowPageView>().InitChapterInfo(chapter, new LocalResources("Chapters/WordCard1"), ChapterType.WordCard);
        Host.Frame();
        // The pencil on the card page adds the HandWritingView this returns.
        Host.Click(1977, 228);
        return camera.GetComponent<HandWritingView>();
    }

    /// <summary>
    /// Tools by x: 0 close at 1984, 1 tips at 1856, 2 eraser at 1728, 3 playback at 1600, 4 save at
    /// 1472, 5 copy at 1344; 60 frames let the tool act.
    /// </summary>
    static void UseTool(int i) { Host.Click(1984 - 128 * i, 326); Host.Frame(60); }

    static Texture2D Board(HandWritingView view)
    {
        // The field is found by name: if it is renamed, GetField returns null and every pixel
        // check throws.
        return (Texture2D)typeof(HandWritingView).GetField("baseTexture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
    }

    /// <summary>
    /// Blank means every pixel has alpha 0.
    /// </summary>
    static bool Blank(HandWritingView view) { return Board(view).GetPixels().All(c => c.a == 0); }

    static bool Shows(string text) { return Host.Screen.Any(d => d.Text == text); }

    static string[] Saved()
    {
        return Directory.GetFiles(CHPath.PersistentDataFilePath + Md5Hash.GetMd5Hash("HandWriting3_0") + "/");
    }

    static List<Stroke> ReadSaved(string path)
    {
        using (var fs = File.OpenRead(path))
            return (List<Stroke>)new BinaryFormatter().Deserialize(fs);
    }

    void SaveOne()
    {
        Host.Drag(1300, 600, 1700, 600);
        UseTool(4);
    }

    [Fact]
    public void PencilOpensBoard()
    {
        var view = Open();
        Assert.NotNull(view);
        Host.Frame();
        Assert.True(Shows("blackboard"));
        Assert.True(Blank(view));
    }

    [Fact]
    public void DragDrawsIntoBoard()
    {
        var view = Open();
        Host.Drag(1300, 600, 1700, 600);
        // Screen (1500,600) is texture (360, 750 - 196).
        Assert.Equal(1f, Board(view).GetPixel(360, 554).a);
    }

    [Fact]
    public void TapPaintsDot()
    {
        var view = Open();
        Host.Click(1500, 600);
        // Texture x 400 is screen x 1540, 40 px right of the tap, so the dot is smaller than that.
        Assert.Equal(1f, Board(view).GetPixel(360, 554).a);
        Assert.Equal(0f, Board(view).GetPixel(400, 554).a);
    }

    [Fact]
    public void ColourSwatchSetsStrokeColour()
    {
        var view = Open();
        // Swatch 1, at x 1888.
        Host.Click(1968 - 80, 1110);
        Host.Drag(1300, 600, 1700, 600);
        Color c = Board(view).GetPixel(360, 554);
        Assert.Equal(0.9686f, c.r, 3);
        Assert.Equal(0.58f, c.g, 3);
        Assert.Equal(0.1137f, c.b, 3);
        // Texture (747, 43) is screen (1887, 1111), beside the point the swatch tap landed on, so
        // choosing a colour painted nothing.
        Assert.Equal(0f, Board(view).GetPixel(747, 43).a);
    }

    [Fact]
    public void EraserClearsBoard()
    {
        var view = Open();
        Host.Drag(1300, 600, 1700, 600);
        UseTool(2);
        Assert.True(Blank(view));
    }

    [Fact]
    public void PlaybackRedrawsAndStops()
    {
        var view = Open();
        Host.Drag(1300, 600, 1700, 600);
        var drawn = Board(view).GetPixels();
        // The first tap on playback clears the board to redraw it; the second stops it with the
        // whole drawing back.
        Host.Click(1600, 326);
        Assert.True(Blank(view));
        Host.Click(1600, 326);
        Assert.Equal(drawn, Board(view).GetPixels());
    }

    [Fact]
    public void SaveNeedsWritingThenCountsIt()
    {
        var view = Open();
        // Saving an empty board only shows the prompt and writes no file.
        Host.Click(1472, 326);
        Assert.Contains("先写点东西吧！", Host.Dump());
        Assert.Empty(Saved());

        SaveOne();
        Assert.Single(Saved());
        Assert.True(Blank(view));
        Assert.True(Shows("1"));
        Assert.Equal(1, HandWritingHelper.WordNums(chapter));
        // What a restart reads back from storage.
        var stored = StorageHelper.Read<List<HandWriting>>("handWritings").Find(h => h.Id == chapter);
        Assert.Single(stored.Words["0"]);
    }

    [Fact]
    public void ReopenedBoardShowsSavedCount()
    {
        Open();
        SaveOne();
        // Closes the board, then the pencil reopens it with the saved count.
        UseTool(0);
        Host.Click(1977, 228);
        Host.Frame();
        Assert.True(Shows("1"));
    }

    [Fact]
    public void SavedWritingReadsBackSame()
    {
        var view = Open();
        Host.Drag(1300, 600, 1700, 600);
        Host.Drag(1500, 500, 1500, 900);
        var drawn = Board(view).GetPixels();
        UseTool(4);
        // Two drags are saved as two strokes.
        Assert.Equal(2, ReadSaved(Saved()[0]).Count);

        // The favourite button opens the saved writing, which after 100 frames matches the drawing
        // pixel for pixel.
        Host.Click(1188, 1105);
        Host.Frame(100);
        Assert.Equal(drawn, Board(view).GetPixels());
    }

    [Fact]
    public void SegmentKeptOnlyPastFiveUnits()
    {
        Open();
        Host.Drag(1500, 600, 1504, 600, 4);
        UseTool(4);
        var strokes = ReadSaved(Saved()[0]);
        // The 4-pixel drag is below five units, so it keeps only one segment.
        Assert.Single(strokes[0].Segments);
    }

    [Fact]
    public void PressOutsideBoardDrawsNothing()
    {
        var view = Open();
        // The press lands at y 395, above the drawing area's top at 404, so the stroke never
        // starts, even though the drag ends inside.
        Host.Drag(1200, 395, 1600, 700);
        Assert.True(Blank(view));
    }

    [Fact]
    public void SwipesBrowseAndStopAtEnds()
    {
        Open();
        SaveOne();
        SaveOne();
        Host.Click(1188, 1105);
        Host.Frame(60);
        Assert.True(Shows("1/2"));
        // Drags to the left move to the next writing and drags to the right move back; a second
        // drag past either end keeps the same page.
        foreach (var x in new[] { 1400, 1400, 1800, 1800 })
        {
            Host.Drag(1600, 700, x, 700);
            Host.Frame(60);
            Assert.True(Shows(x == 1400 ? "2/2" : "1/2"));
        }
    }

    [Fact]
    public void DeletingLastStepsBack()
    {
        Open();
        SaveOne();
        SaveOne();
        Host.Click(1188, 1105);
        Host.Drag(1600, 700, 1400, 700);
        Host.Frame(60);
        // Deleting the last writing steps back to the previous one and removes its file and its
        // count.
        Host.Click(1964, 1105);
        Host.Frame(60);
        Assert.True(Shows("1/1"));
        Assert.Single(Saved());
        Assert.Equal(1, HandWritingHelper.WordNums(chapter));
    }

    [Fact]
    public void CopyModeGoesFullScreen()
    {
        var view = Open();
        UseTool(5);
        Assert.True(view.Copy);
        Assert.True(Shows("crosses"));
        // In copy mode the board's height becomes 824 * 1300 / 1024, about 1046.1.
        Assert.Equal(824 * 1300f / 1024, Host.Screen.First(d => d.Text == "blackboard").Rect.height, 1);
    }

    [Fact]
    public void TipsShowUntilPress()
    {
        Open();
        UseTool(1);
        Assert.True(Shows("explain"));
        Assert.True(Shows("3playbacktip"));
        // A press anywhere on the board hides the tips.
        Host.Click(1500, 700);
        Assert.False(Shows("explain"));
    }

    [Fact]
    public void CloseRemovesBoard()
    {
        Open();
        UseTool(0);
        Assert.True(camera.GetComponent<HandWritingView>() == null);
        Assert.True(Shows("pencilbig"));
    }
}
