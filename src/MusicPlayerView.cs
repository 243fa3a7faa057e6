/*
 * Shows a browsable list of songs and drives the MusicPlayer on the same object. Start builds the
 * textures and styles, hooks the player's PlayComplete to Next, silences the menu music and asks
 * for the first page. Each query answers through ShowSongs, which swaps in a new list that OnGUI
 * then draws; a button press there changes the category, page or search and queries again. Play
 * and Next share currentSong, which the next-song step uses to find its place in the list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The music player, on the MusicPlayer prefab beside its MusicPlayer and AudioSource: the songs of
/// a category page by page or found by name; play, pause, seek, next, and download to the cache.
/// Back enables PreviousView again and destroys the player, stopping the queries still running.
/// </summary>
public class MusicPlayerView : MonoBehaviour
{
    /// <summary>
    /// Must be set before Back is pressed, since Back re-enables it.
    /// </summary>
    public MonoBehaviour PreviousView;

    private CHScreen screen;
    private CHResources resources;
    private MusicPlayer player;
    private Texture backgroundTex;
    private Texture barTex;
    private Texture progressTex;
    private Texture cachedTex;
    private GUIStyle returnStyle;
    private GUIStyle[] categoryStyles;
    private GUIStyle searchStyle;
    private GUIStyle itemStyle;
    private GUIStyle textStyle;
    private GUIStyle downloadStyle;
    private GUIStyle playStyle;
    private GUIStyle pauseStyle;
    private GUIStyle nextStyle;
    private GUIStyle previousPageStyle;
    private GUIStyle nextPageStyle;

    private List<Song> songs = new List<Song>();
    private Song currentSong;
    /// <summary>
    /// One-based: category button i sets categoryId to i + 1.
    /// </summary>
    private int categoryId = 1;
    /// <summary>
    /// Zero-based; the label shows pageIndex + 1.
    /// </summary>
    private int pageIndex;
    private string searchName = string.Empty;

    void Start()
    {
        screen = new CHScreen();
        resources = new LocalResources("MusicPlayer");
        backgroundTex = resources.GetTexture("background");
        barTex = resources.GetTexture("bar");
        progressTex = resources.GetTexture("progress");
        cachedTex = resources.GetTexture("cached");
        returnStyle = new GUIStyle();
        returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");
        categoryStyles = new GUIStyle[] { Style("category1"), Style("category2") };
        searchStyle = Style("search");
        itemStyle = Style("item");
        itemStyle.alignment = TextAnchor.MiddleLeft;
        itemStyle.normal.textColor = Color.white;
        textStyle = new GUIStyle();
        textStyle.alignment = TextAnchor.MiddleCenter;
        textStyle.normal.textColor = Color.white;
        downloadStyle = Style("download");
        playStyle = Style("play");
        pauseStyle = Style("pause");
        nextStyle = Style("next");
        previousPageStyle = Style("previousPage");
        nextPageStyle = Style("nextPage");

        player = GetComponent<MusicPlayer>();
        // When a song ends, play moves on to the next one in the list.
        player.PlayComplete += Next;
        // The menu's background music gives way; ChapterView starts it again on return.
        SoundPlayer.Player.Stop();
        QueryMusic();
    }

    private GUIStyle Style(string background)
    {
        GUIStyle style = new GUIStyle();
        style.normal.background = resources.GetTexture2D(background);
        return style;
    }

    private void QueryMusic()
    {
        // Asks for the current page of the current category; the answer replaces the list shown.
        APIQueryHelper.QueryMusic(pageIndex, categoryId, ShowSongs);
    }

    /// <summary>
    /// Songs kept by SongsHelper show as cached. A failed query shows an empty list.
    /// </summary>
    private void ShowSongs(List<Song> result)
    {
        // Songs are matched to the cache by Id, so a song kept under the same Id shows as fully
        // cached (Cache 1) whatever its other fields hold.
        songs = result != null ? result : new List<Song>();
        List<Song> cacheSongs = SongsHelper.CacheSongs;
        foreach (Song song in songs)
        {
            if (cacheSongs.Exists(m => m.Id == song.Id))
            {
                song.Cache = 1;
            }
        }
    }

    /// <summary>
    /// The song after the current one, the first one when the current one is not in the list.
    /// </summary>
    private void Next()
    {
        if (songs.Count > 0)
        {
            // With three songs and the third playing, (2 + 1) % 3 = 0 wraps to the first; a
            // current song not in the list gives IndexOf -1, so index 0.
            Play(songs[(songs.IndexOf(currentSong) + 1) % songs.Count]);
        }
    }

    private void Play(Song song)
    {
        currentSong = song;
        player.Play(song);
    }

    private string Clock(float seconds)
    {
        // The cast binds to seconds before the division, so 125.7 seconds becomes 125, shown as
        // 02:05.
        return string.Format("{0:00}:{1:00}", (int)seconds / 60, (int)seconds % 60);
    }

    void OnGUI()
    {
        screen.Recalc();
        // Set after Recalc on every frame, which fixes the design canvas height that all the
        // CanvasRect numbers below are measured against.
        screen.Height = screen.IsPhone ? 960 : 1536;
        itemStyle.fontSize = screen.FontSize(48);
        textStyle.fontSize = screen.FontSize(48);

        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTex, ScaleMode.ScaleAndCrop);

        if (GUI.Button(screen.CanvasRect(0, 0, 218, 168), string.Empty, returnStyle)
            || (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape))
        {
            SoundPlayer.Player.Click();
            PreviousView.enabled = true;
            // Destroy takes effect at the end of the frame, so the rest of this OnGUI pass still
            // runs.
            Destroy(gameObject);
        }

        for (int i = 0; i < categoryStyles.Length; i++)
        {
            // The buttons sit 320 apart: category 1 at x 260, category 2 at x 580.
            if (GUI.Button(screen.CanvasRect(260 + 320 * i, 20, 300, 128), string.Empty, categoryStyles[i]))
            {
                SoundPlayer.Player.Click();
                categoryId = i + 1;
                pageIndex = 0;
                QueryMusic();
            }
        }

        searchName = GUI.TextField(screen.CanvasRect(screen.Width - 900, 36, 560, 96), searchName);
        if (GUI.Button(screen.CanvasRect(screen.Width - 320, 20, 128, 128), string.Empty, searchStyle))
        {
            SoundPlayer.Player.Click();
            // An empty name lists the category again from its first page.
            if (string.IsNullOrEmpty(searchName))
            {
                pageIndex = 0;
                QueryMusic();
            }
            else
            {
                APIQueryHelper.QueryMusicByName(searchName, categoryId, ShowSongs);
            }
        }

        // Two columns of eight; beside each song its download button, the download's progress or
        // the cached mark.
        for (int i = 0; i < songs.Count; i++)
        {
            Song song = songs[i];
            // i / 8 picks the column and i % 8 the row, so song 10 is in column 1, row 2, at x
            // 1040, y 440.
            float x = 100 + 940 * (i / 8);
            float y = 190 + 125 * (i % 8);
            if (GUI.Button(screen.CanvasRect(x, y, 720, 110), song.Name, itemStyle))
            {
                Play(song);
            }
            Rect stateRect = screen.CanvasRect(x + 740, y, 110, 110);
            // Cache holds the fraction downloaded: 1 draws the cached mark, 0.374 shows "37%", and
            // 0 offers the download button.
            if (song.Cache >= 1)
            {
                GUI.DrawTexture(stateRect, cachedTex);
            }
            else if (song.Cache > 0)
            {
                GUI.Label(stateRect, (int)(song.Cache * 100) + "%", textStyle);
            }
            else if (GUI.Button(stateRect, string.Empty, downloadStyle))
            {
                player.DownLoad(song);
            }
        }

        // The && skips the button entirely on the first page, so it is neither drawn nor clickable
        // there.
        if (pageIndex > 0 && GUI.Button(screen.CanvasRect(screen.Width / 2 - 300, 1190, 128, 110), string.Empty, previousPageStyle))
        {
            pageIndex--;
            QueryMusic();
        }
        GUI.Label(screen.CanvasRect(screen.Width / 2 - 100, 1190, 200, 110), (pageIndex + 1).ToString(), textStyle);
        // Only a full page of 16 can have another after it.
        if (songs.Count == 16 && GUI.Button(screen.CanvasRect(screen.Width / 2 + 172, 1190, 128, 110), string.Empty, nextPageStyle))
        {
            pageIndex++;
            QueryMusic();
        }

        // The button's look follows the player's state, and one press toggles between pausing and
        // resuming.
        if (GUI.Button(screen.CanvasRect(100, 1330, 160, 160), string.Empty, player.IsPlaying ? pauseStyle : playStyle))
        {
            if (player.IsPlaying)
            {
                player.Pause();
            }
            else
            {
                player.Play();
            }
        }
        if (GUI.Button(screen.CanvasRect(290, 1330, 160, 160), string.Empty, nextStyle))
        {
            Next();
        }
        if (currentSong != null)
        {
            GUI.Label(screen.CanvasRect(500, 1310, screen.Width - 1000, 80), currentSong.Name, textStyle);
        }

        // A click on the bar seeks to that point of the song.
        Rect barRect = screen.CanvasRect(500, 1400, screen.Width - 1000, 40);
        GUI.DrawTexture(barRect, barTex);
        // The filled part is CurrentTime / Duration of the bar's width.
        GUI.DrawTexture(new Rect(barRect.x, barRect.y, barRect.width * player.CurrentTime / player.Duration, barRect.height), progressTex);
        if (GUI.Button(barRect, string.Empty, GUIStyle.none))
        {
            // The click's offset along the bar, as a fraction of its width, scales the duration: a
            // click a quarter of the way along a 200-second song seeks to 50 seconds.
            player.CurrentTime = (Event.current.mousePosition.x - barRect.x) / barRect.width * player.Duration;
        }
        GUI.Label(screen.CanvasRect(screen.Width - 460, 1370, 360, 100), Clock(player.CurrentTime) + " / " + Clock(player.Duration), textStyle);
    }

    void OnDestroy()
    {
        // Cancels the queries still waiting in APIQueryHelper when the player is destroyed, as
        // Back does.
        APIQueryHelper.CancelRequest();
    }
}
