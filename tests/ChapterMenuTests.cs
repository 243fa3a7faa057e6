/*
 * Drives the chapter menu through Host and checks what it draws, which components sit on the
 * camera, ContentsHelper's card list and the server's log. Each test instance starts its own API
 * server, collects every line Host writes out, and builds the menu once in Start: a fresh Host, a
 * main camera with a Starter pointed at the server, then frames until the first page is drawn. A
 * test may call Start again with the persistent data path to restart over what the first run
 * cached. Dispose unsubscribes the output and stops the server, unless a test has already stopped
 * it and set the field to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using com.SoltaTra.Model;
using UnityEngine;
using Xunit;

/// <summary>
/// The chapter menu as ChapterView builds it: pages, thumbnails, and opening, downloading, buying
/// and playing chapters (object cards: 101 local, 102 remote, 105 to 108 locked).
/// </summary>
public class ChapterMenuTests : IDisposable
{
    /// <summary>
    /// A test may stop this server and null the field to force cache-only loading; Dispose checks
    /// for that.
    /// </summary>
    ApiServer.Server server = ApiServer.Server.Start(0);
    /// <summary>
    /// Holds every line Host writes, so tests can look for "error:" lines or the line a movie logs.
    /// </summary>
    List<string> output = new List<string>();
    GameObject camera;

    public ChapterMenuTests()
    {
        // Subscribed before Start, so lines written during the menu's first frames are kept too.
        Host.Output += output.Add;
        Start(null);
    }

    public void Dispose()
    {
        Host.Output -= output.Add;
        if (server != null) server.Stop();
    }

    void Start(string dataPath)
    {
        // The previous camera is not destroyed here: Host.Reset starts the host over with the
        // given data path before the new camera is built.
        Host.Reset(dataPath);
        camera = new GameObject("Main Camera", typeof(Camera));
        camera.AddComponent<Starter>();
        // Set before the first frame runs, so the Starter's first requests go to this test's
        // server.
        APIQueryHelper.UrlPrefix = server.Url;
        Host.Frame();
        // Wait runs frames while requests are pending, and a load that ends in its last frame is
        // only taken up in the next two frames, hence Frame(2).
        Host.Wait();
        Host.Frame(2);
    }

    static bool Drawn(string kind, string text)
    {
        return StartTests.Drawn(kind, text);
    }

    /// <summary>Clicks slot i of the 3x2 grid of the page shown (screen 2048x1536).</summary>
    static void ClickSlot(int i)
    {
        // Columns are 430 px apart and rows 420 px apart: slot 0 is (594, 560) and slot 4 is (594
        // + 430, 560 + 420) = (1024, 980).
        Click(594 + 430 * (i % 3), 560 + 420 * (i / 3));
    }

    /// <summary>A click, and a frame for what it opened to draw.</summary>
    static void Click(float x, float y)
    {
        Host.Click(x, y);
        Host.Frame();
    }

    static void Drag()
    {
        // A right-to-left drag of 800 px moves to the next page; 15 frames let the page settle
        // before anything is checked.
        Host.Drag(1500, 700, 700, 700);
        Host.Frame(15);
    }

    [Fact]
    public void DragAndButtonsTurnThePage()
    {
        Drag();
        Assert.True(Drawn("texture", "107") && !Drawn("texture", "101"));
        // On page two of two, the selected dot sits at x 1056.
        Assert.Equal(new Rect(1056, 1195, 64, 64), Host.Screen.Single(d => d.Text == "dotSelect").Rect);
        // The left arrow goes back to page one and the right arrow at (1832, 764) goes forward
        // again.
        Host.Click(216, 764);
        Host.Frame(15);
        Assert.True(Drawn("texture", "101") && !Drawn("texture", "107"));
        Host.Click(1832, 764);
        Host.Frame(15);
        Assert.True(Drawn("texture", "107"));
    }

    [Fact]
    public void OnlyTheViewInFrontAtRestTakesATap()
    {
        Host.Click(1984, 777);
        // Only 5 frames after the arrow tap, so the page is still moving when the two taps at the
        // centre arrive, and neither may open a card page.
        Host.Frame(5);
        Host.Click(1024, 600);
        Host.Click(1024, 600);
        Host.Wait();
        Assert.Null(camera.GetComponent<ShowPageView>());
        Assert.DoesNotContain(output, line => line.StartsWith("error:"));
    }

    [Fact]
    public void ThumbnailsComeFromTheWebAndStayCached()
    {
        Assert.True(Drawn("texture", "101"));
        Start(Application.persistentDataPath);
        // After the restart the thumbnail is drawn under the MD5 of its file name, which shows
        // that it was read from the local cache.
        Assert.True(Drawn("texture", Md5Hash.GetMd5Hash("101.png")));
    }

    [Fact]
    public void ALocalChapterOpensItsCardPage()
    {
        ClickSlot(0);
        Assert.NotNull(camera.GetComponent<ShowPageView>());
        Assert.False(camera.GetComponent<ChapterView>().enabled);
    }

    [Fact]
    public void ARemoteChapterDownloadsUnderTheBulbAndOpensFromTheCacheNextTime()
    {
        // By ClickSlot's formula this is slot 1, card 102, the remote chapter.
        Host.Click(1024, 560);
        // The bulb shows the percentage above it.
        Drawn bulb = Host.Screen.Single(d => d.Text == "lightBulbOff");
        Assert.Contains(Host.Screen, d => d.Kind == "label" && d.Rect.x == bulb.Rect.x);
        Host.Wait();
        Assert.NotNull(camera.GetComponent<ShowPageView>());
        // ObjectCards[1] is card 102, now marked as cached.
        Assert.True(ContentsHelper.ObjectCards[1].Cache);

        Start(Application.persistentDataPath);
        Assert.True(ContentsHelper.ObjectCards[1].Cache);
        server.Stop();
        server = null;
        // The server is stopped, so this open can only succeed from the cache.
        ClickSlot(1);
        Host.Wait();
        Assert.NotNull(camera.GetComponent<ShowPageView>());
    }

    [Fact]
    public void ADownloadIsCancelledBySecondTapsWithinTwoSeconds()
    {
        // A server that takes the request and never answers.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        // Card 102 now points at the silent listener, so its download stays pending for the rest
        // of the test.
        ContentsHelper.ObjectCards[1].Path = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/slow.zip";
        ClickSlot(1);
        ClickSlot(1);
        Assert.True(Drawn("label", "再点击一次取消下载！\nClick again to cancel the download!"));
        // These frames let the cancel window opened by the second tap lapse, so the third tap only
        // asks again and the request stays pending; the fourth tap, inside the new window, cancels
        // it and the bulb goes away.
        Host.Frame(65);
        ClickSlot(1);
        Assert.Equal(1, Host.PendingRequests);
        ClickSlot(1);
        Assert.Equal(0, Host.PendingRequests);
        Assert.False(Drawn("texture", "lightBulbOff"));
        silent.Stop();
    }

    [Fact]
    public void ALockedChapterOpensThePurchaseViewAndStaysLockedUnpaid()
    {
        // Slot 4 is card 105, the first locked chapter.
        ClickSlot(4);
        Assert.True(Drawn("label", "价格 Price: 4.8"));
        // Confirming with no phone number only shows the prompt.
        Click(1024, 1098);
        Assert.True(Drawn("label", "请输入手机号码！\nPlease enter your phone number!"));
        Host.Click(864, 808);
        Host.Type("13800000000");
        // The button next to the phone field asks the server to send an SMS code; the server logs
        // the request.
        Host.Click(1314, 808);
        Host.Wait();
        Assert.Contains("sms mobile=13800000000", server.Log);
        Host.Click(864, 938);
        Host.Type("1234");
        Host.Click(1024, 1098);
        Host.Wait();
        Assert.True(Drawn("label", "未付款，内容仍未解锁。\nNot paid: the content stays locked."));
        Assert.True(ContentsHelper.ObjectCards[4].Locked);

        // Once the server reports 105 as paid, the same confirm unlocks the card and closes the
        // purchase view.
        server.MarkPaid("105");
        Host.Click(1024, 1098);
        Host.Wait();
        Assert.False(ContentsHelper.ObjectCards[4].Locked);
        Assert.Null(camera.GetComponent<PurchaseChapterView>());
    }

    [Fact]
    public void ACartoonPlaysTheMovieAtItsRealAddress()
    {
        // Switches to the cartoon list; the 25 frames let it draw before slot 0 is tapped.
        camera.GetComponent<ChapterView>().SwitchCardsView(2);
        Host.Frame(25);
        ClickSlot(0);
        Host.Wait();
        Assert.Contains("movie: " + server.Url + "files/movies/301.mp4", output);
    }

    [Fact]
    public void EightChaptersMakeTwoPagesAndTheLastHoldsTwo()
    {
        // With 8 chapters there are dots for two pages of six and two; on page two, slot 2 is
        // empty and opens nothing, while slot 1 is the locked card 108.
        Assert.True(Drawn("label", "2") && !Drawn("label", "3"));
        Drag();
        ClickSlot(2);
        Assert.Null(camera.GetComponent<PurchaseChapterView>());
        ClickSlot(1);
        Assert.NotNull(camera.GetComponent<PurchaseChapterView>());
    }

    [Fact]
    public void PastFivePagesTheDotsShowFiveEndingAtTheLastPage()
    {
        // 38 chapters make 7 pages; a new ChapterView builds its views from them.
        ContentsHelper.ObjectCards.AddRange(Enumerable.Repeat(ContentsHelper.ObjectCards[0], 30));
        // Destroyed at once, so the old ChapterView is gone before the new one builds its views
        // from the 38 cards.
        UnityEngine.Object.DestroyImmediate(camera.GetComponent<ChapterView>());
        camera.AddComponent<ChapterView>();
        Host.Frame();
        Assert.True(Drawn("label", "5") && !Drawn("label", "6"));
        for (int i = 0; i < 5; i++)
        {
            Drag();
        }
        Assert.True(Drawn("label", "3") && Drawn("label", "7") && !Drawn("label", "2"));
        // On the last page the selected dot sits at x 1096, the fifth of the five dots shown.
        Assert.Equal(new Rect(1096, 1195, 64, 64), Host.Screen.Single(d => d.Text == "dotSelect").Rect);
    }

    [Fact]
    public void AnOpenedChapterIsRecordedThoughALongerIdStartsWithItsDigits()
    {
        // "1011" begins with "101", so opening card 101 must still append "_101".
        ConfigHelper.Clicks = "_1011";
        ClickSlot(0);
        Assert.Equal("_1011_101", ConfigHelper.Clicks);
    }

    [Fact]
    public void TheThumbnailLoaderLoadsEveryUrlAfterAnAbortAndAfterADestroy()
    {
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        TextureLoader loader = new TextureLoader();
        List<string> loaded = new List<string>();
        Texture2D texture = loader["http://" + silent.LocalEndpoint + "/none.png", t => loaded.Add("none")];
        texture = loader[server.Url + "files/thumbs/104.png", t => loaded.Add("104"), Priority.Aborted];
        // 104 loads, then the aborted url, of a server that never answers, is asked for again.
        Host.Wait(300);
        Assert.Equal(new[] { "104" }, loaded);
        // The one request still pending is the none.png url to the silent listener.
        Assert.Equal(1, Host.PendingRequests);

        loader.DestroyTexture();
        // When the listener stops, the pending none.png request ends and its callback runs, before
        // 201's.
        silent.Stop();
        texture = loader[server.Url + "files/thumbs/201.png", t => loaded.Add("201")];
        // A load that ends in Wait's last frame is taken up, and its callback run, in the next two.
        Host.Wait();
        Host.Frame(2);
        Assert.Equal(new[] { "104", "none", "201" }, loaded);
    }
}
