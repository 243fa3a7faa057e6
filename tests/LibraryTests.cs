/*
 * Tests helper classes directly, with no views on screen. xUnit builds a new instance for each
 * test, so the constructor resets the host and sets the storage key before every test. The tests
 * cover storage round trips and corrupt files, report helpers that cache objects and write only on
 * Update, the texture scale, crop, cut and paint helpers, the calendar's ranges, and how Basics
 * parses its free flags and prices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.SoltaTra.Model;
using UnityEngine;
using Xunit;

/// <summary>
/// The library calls without a caller in the app: storage, the report helpers, the texture
/// helpers, the calendar and Basics' rules.
/// </summary>
public class LibraryTests
{
    /// <summary>
    /// Per instance, so each test gets an empty list.
    /// </summary>
    private readonly List<string> output = new List<string>();

    public LibraryTests()
    {
        Host.Reset();
        // Save and Read use this key, so it must be set before any storage call in a test.
        StorageHelper.Key = ConfigHelper.Key;
    }

    [Fact]
    public void StorageKeepsObjectsEncrypted()
    {
        StorageHelper.Save(new List<int> { 3, 5 }, "numbers");

        Assert.Equal(new List<int> { 3, 5 }, StorageHelper.Read<List<int>>("numbers"));
        // A stored object lives under the persistent data path, in a file named by the MD5 hash of
        // its key, and its plain values must not appear in the file.
        string file = CHPath.PersistentDataFilePath + Md5Hash.GetMd5Hash("numbers");
        Assert.DoesNotContain("3,5", File.ReadAllText(file));
    }

    [Fact]
    public void ACorruptFileIsDeletedAndGivesAFreshDefault()
    {
        string file = CHPath.PersistentDataFilePath + Md5Hash.GetMd5Hash("numbers");
        // Plain text where an encrypted object is expected makes Read delete the file, log a
        // warning and return a new empty list instead of throwing.
        File.WriteAllText(file, "not encrypted");
        Host.Output += this.output.Add;

        Assert.Empty(StorageHelper.Read<List<int>>("numbers"));
        Host.Output -= this.output.Add;
        Assert.False(File.Exists(file));
        Assert.Contains(this.output, line => line.StartsWith("warning: [-1]"));
    }

    [Fact]
    public void FindCreatesAndUpdateSaves()
    {
        // Find creates an entry for an unknown id, but nothing is written until Update, as the
        // next assertion checks.
        ChapterReportHelper.Find(901).Duration = 12;
        Album album = AlbumsHelper.Find("Zoo");
        album.photos.Add("lion.png");
        Assert.DoesNotContain(StorageHelper.Read<List<ChapterReport>>("chapterReports"), r => r.Id == 901);

        ChapterReportHelper.Update();
        AlbumsHelper.Update();

        // After Update, Find still returns the same cached instance, so later changes keep going
        // to that object.
        Assert.Same(album, AlbumsHelper.Find("Zoo"));
        Assert.Equal(12, StorageHelper.Read<List<ChapterReport>>("chapterReports").Find(r => r.Id == 901).Duration);
        Assert.Equal("lion.png", StorageHelper.Read<List<Album>>("albums").Find(a => a.name == "Zoo").photos[0]);
    }

    [Fact]
    public void EachDifficultyKeepsElevenScores()
    {
        // Thirteen scores for difficulty 2: only the newest eleven are kept, oldest first, so 1
        // and 2 are dropped and the list runs from 3 to 13.
        for (int score = 1; score <= 13; score++)
        {
            BeatHamsterReportHelper.Update(902, 2, score);
        }

        List<int> scores = StorageHelper.Read<List<BeatHamsterReport>>("beatHamsterReports").Find(r => r.Id == 902).Scores["2"];
        Assert.Equal(11, scores.Count);
        Assert.Equal(3, scores[0]);
        Assert.Equal(13, scores[10]);
    }

    /// <summary>
    /// 8x4 pixels, the left half red and the right half blue.
    /// </summary>
    private static Texture2D Halves()
    {
        Texture2D texture = new Texture2D(8, 4);
        for (int x = 0; x < 8; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                texture.SetPixel(x, y, x < 4 ? Color.red : Color.blue);
            }
        }
        return texture;
    }

    [Fact]
    public void TexturesScaleCropAndCut()
    {
        // Scaling 8x4 to 16x2 keeps red at the left corner and blue at the right.
        Texture2D scaled = TextureScale.ScaleTextureBilinear(Halves(), 16, 2);
        Assert.Equal(Color.red, scaled.GetPixel(0, 0));
        Assert.Equal(Color.blue, scaled.GetPixel(15, 1));

        // 8x4 to 2x2 keeps the middle 4x4 square; a smaller target than the texture is a copy.
        Texture2D cropped = TextureScale.CropTextureBilinear(Halves(), 2, 2);
        Assert.Equal(2, cropped.width);
        Assert.Equal(Color.red, cropped.GetPixel(0, 1));
        Assert.Equal(Color.blue, TextureScale.CropTextureBilinear(Halves(), 10, 10).GetPixel(7, 3));

        // The rect covers x 5 to 6, inside the blue half (x 4 and up), so every pixel of the cut
        // is blue.
        Texture2D cut = TextureScale.CutTextureBilinear(Halves(), new Rect(5, 0, 2, 4), 2, 2);
        Assert.Equal(Color.blue, cut.GetPixel(0, 0));
        Assert.Equal(Color.blue, cut.GetPixel(1, 1));
    }

    [Fact]
    public void PaintLineDarkensAlongTheLineOnly()
    {
        // Restore fills the texture with white first, so any pixel that is not white was painted
        // by the line.
        Texture2D texture = Drawing.Restore(Color.white, new Texture2D(16, 16));

        // The endpoints are fractions of the texture; the checks treat the line as running from
        // about x 4 to x 12 on row 8, with width 2.
        Drawing.PaintLine(new Vector2(0.25f, 0.5f), new Vector2(0.75f, 0.5f), 2, Color.black, 1, texture);

        Assert.True(texture.GetPixel(8, 8).r < 0.3f);
        Assert.True(texture.GetPixel(12, 7).r < 0.5f);
        // Pixels six rows away and pixels left of the start must stay pure white.
        Assert.Equal(Color.white, texture.GetPixel(8, 2));
        Assert.Equal(Color.white, texture.GetPixel(1, 8));
    }

    [Fact]
    public void TheCalendarEndsThisYearAndFitsThisMonth()
    {
        Calendar calendar = new Calendar();

        // Sixteen years ending with this year, so Years[0] is this year minus 15; Days follows the
        // length of the current month.
        Assert.Equal(16, calendar.Years.Count);
        Assert.Equal(DateTime.Today.Year, calendar.Years[15]);
        Assert.Equal(12, calendar.Months.Count);
        Assert.Equal(DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month), calendar.Days.Count);
    }

    [Fact]
    public void FreeByChannelOrByTheAndroidBit()
    {
        Basics basics = new Basics { Free = "011", FreeChannels = "free," + ConfigHelper.Source, ChapterPrice = "6", DiscountRate = "eighty" };
        // Free is "011" but the channel list names this build's source, so the build counts as
        // free.
        Assert.True(basics.IsFree);
        basics.FreeChannels = "free";
        Assert.False(basics.IsFree);
        // Without the channel, "100" makes it free and "011" does not; "12" throws
        // FormatException.
        basics.Free = "100";
        Assert.True(basics.IsFree);
        basics.Free = "12";
        Assert.Throws<FormatException>(() => basics.IsFree);

        Assert.Equal(6, basics.ChapterPriceInt);
        // A non-numeric rate reads as 0, and an unset game price is 0 too.
        Assert.Equal(0, basics.DiscountRateInt);
        Assert.Equal(0, basics.GamePriceInt);
    }
}
