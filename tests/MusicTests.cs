/*
 * Opens the music player from the home screen against a new in-process server and checks listing,
 * paging, search, playback, the download cache and the cancelling of pending network work. Open
 * resets the host with the data path kept by the previous Open in the same test, so a second Open
 * acts like a restart on the same device. xUnit builds a new instance for each test, so the first
 * Open always starts on fresh data. Dispose stops whatever server is left.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The music player as the home screen opens it, against the server; 2048x1536, a canvas unit is a
/// pixel. Song i of a page sits at (100 + 940 * (i / 8), 190 + 125 * (i % 8)), its download button
/// 740 to the right; the seek bar spans x 500 to 1548 at y 1420.
/// </summary>
public class MusicTests : System.IDisposable
{
    ApiServer.Server server;
    string data;

    MusicPlayerView Open()
    {
        // data is null on the first Open, which gives a fresh directory; the path is kept right
        // after so the next Open reuses it.
        Host.Reset(data);
        data = Application.persistentDataPath;
        // Port 0 lets the server pick a free port, and Url then carries the real one.
        server = ApiServer.Server.Start(0);
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.AddComponent<Starter>();
        APIQueryHelper.UrlPrefix = server.Url;
        // The first frame starts Starter and Wait lets its info query finish; then the music
        // button at (1901, 64) is clicked, and after its song query another frame draws the
        // player.
        Host.Frame();
        Host.Wait();
        Host.Click(1901, 64);
        Host.Wait();
        Host.Frame();
        return Object.FindObjectOfType<MusicPlayerView>();
    }

    public void Dispose()
    {
        Stop();
    }

    void Stop()
    {
        // Null-safe so Dispose still works after a test has called Stop itself.
        server?.Stop();
        server = null;
    }

    static void Click(string text)
    {
        // Last picks the last drawn item with that text, for when a name appears twice, as in the
        // list and as the current song.
        Rect r = Host.Screen.Last(d => d.Text == text).Rect;
        Host.Click(r.center.x, r.center.y);
        Host.Wait();
        Host.Frame();
    }

    static bool Drawn(string text)
    {
        return Host.Screen.Any(d => d.Text == text);
    }

    [Fact]
    public void OpensFromHomeAndFromACardPageAndGoesBack()
    {
        Assert.NotNull(Open());
        Assert.False(Object.FindObjectOfType<ChapterView>().enabled);
        // The back button; it removes the player and enables the menu again.
        Host.Click(109, 84);
        Assert.True(Object.FindObjectOfType<ChapterView>().enabled);
        Assert.Null(Object.FindObjectOfType<MusicPlayerView>());

        Host.Click(594, 560);
        Host.Wait();
        // The music button on a card page sits at (1938, 64), and Escape returns to that page.
        Host.Click(1938, 64);
        Host.Frame();
        ShowPageView page = Object.FindObjectOfType<ShowPageView>();
        Assert.False(page.enabled);
        Assert.NotNull(Object.FindObjectOfType<MusicPlayerView>());
        Host.Key(KeyCode.Escape);
        Assert.True(page.enabled);
        Assert.Null(Object.FindObjectOfType<MusicPlayerView>());
    }

    [Fact]
    public void ListsACategoryPageByPageAndSearchesByName()
    {
        Open();
        Assert.True(Drawn("蜗牛与黄鹂鸟"));
        Assert.False(Drawn("鲁冰花"));
        Click("nextPage");
        Assert.True(Drawn("鲁冰花"));
        Assert.False(Drawn("小星星") || Drawn("nextPage"));
        Click("search");
        Assert.True(Drawn("小星星"));
        // Focuses the search field before typing; searching with an empty field lists every song,
        // and "小" leaves 4 matching song buttons.
        Host.Click(1428, 84);
        Host.Type("小");
        Click("search");
        Assert.Equal(4, Host.Screen.Count(d => d.Kind == "button" && d.Text.Contains("小")));
        Click("category2");
        Assert.True(Drawn("Bingo"));
        Assert.False(Drawn("小星星"));
    }

    [Fact]
    public void PlaysPausesResumesSeeksAndGoesOnToTheNextSong()
    {
        MusicPlayer player = Open().GetComponent<MusicPlayer>();
        int completes = 0;
        player.PlayComplete += () => completes++;
        Click("小星星");
        Assert.True(Drawn("pause"));
        Host.Frame(30);
        Assert.True(Drawn("00:01 / 00:03"));
        Click("pause");
        float paused = player.CurrentTime;
        Host.Frame(30);
        Assert.Equal(paused, player.CurrentTime);
        Click("play");
        Assert.True(player.IsPlaying);
        // The bar spans 1048 units for a 3-second song, so 500 + 1048 * 1.9 / 3 ≈ 1163.7 seeks to
        // about 1.9 seconds.
        Host.Click(500 + 1048 * 1.9f / 3, 1420);
        Host.Frame();
        Assert.InRange(player.CurrentTime, 1.9f, 2f);
        // The frames run the rest of the song; Wait lets the next song load, and then exactly one
        // PlayComplete must have fired and the second song must be playing.
        Host.Frame(80);
        Host.Wait();
        Host.Frame(20);
        Assert.Equal(1, completes);
        Assert.Contains(Host.Screen, d => d.Kind == "label" && d.Text == "两只老虎");
        Assert.True(player.IsPlaying);
    }

    [Fact]
    public void DownloadsASongThatIsKnownAfterARestartAndPlaysFromTheFile()
    {
        Open();
        // The download button of a listed song; after the download exactly one song is drawn as
        // cached.
        Host.Click(895, 370);
        Host.Wait();
        Host.Frame();
        Assert.Equal(1, Host.Screen.Count(d => d.Text == "cached"));
        Stop();
        Open();
        Assert.Equal(1, Host.Screen.Count(d => d.Text == "cached"));
        // With the server stopped, playing the song can only succeed from the downloaded file.
        Stop();
        Click("两只老虎");
        Assert.True(Drawn("pause"));
    }

    [Fact]
    public void ANewPlayAbortsThePendingLoad()
    {
        MusicPlayer player = Open().GetComponent<MusicPlayer>();
        Song first = new Song { Id = 91, Path = server.Url + "files/songs/3.wav" };
        Song second = new Song { Id = 92, Path = server.Url + "files/songs/1.wav" };
        player.Play(first);
        // Fakes a partly loaded first song; starting the second play must reset its progress to 0.
        first.Cache = 0.5f;
        player.Play(second);
        Assert.Equal(0, first.Cache);
        Host.Wait();
        Assert.Equal(1, second.Cache);
        Assert.Equal(0, first.Cache);
        // Only the finished second song enters the cache list.
        Assert.Equal(new[] { 92 }, SongsHelper.CacheSongs.Select(s => s.Id));

        // A stop, then a new play before the old load runs again: only the new song is loaded.
        System.Net.Sockets.TcpListener silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        // The listener accepts connections but never answers, so the load of song 93 stays pending
        // until it is dropped.
        silent.Start();
        player.Play(new Song { Id = 93, Path = "http://" + silent.LocalEndpoint + "/3.wav" });
        player.Stop();
        player.Play(new Song { Id = 94, Path = server.Url + "files/songs/2.wav" });
        Host.Wait();
        silent.Stop();
        // Song 93 never finished, so only 94 joins 92 in the cache list.
        Assert.Equal(new[] { 92, 94 }, SongsHelper.CacheSongs.Select(s => s.Id));
    }

    [Fact]
    public void ClosingStopsThePendingQuery()
    {
        System.Net.Sockets.TcpListener silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        silent.Start();
        try
        {
            Open();
            // Later queries go to the silent listener, so the query started by the click at (730,
            // 84) stays pending.
            APIQueryHelper.UrlPrefix = "http://" + silent.LocalEndpoint;
            Host.Click(730, 84);
            Assert.Equal(1, Host.PendingRequests);
            Host.Key(KeyCode.Escape);
            // Closing the player with Escape must drop that request.
            Assert.Equal(0, Host.PendingRequests);
        }
        finally
        {
            silent.Stop();
        }
    }
}
