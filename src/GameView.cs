using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The list of games. A pick starts the game's IGame class on a new GameObject with the chapter's
/// resources and the game's own folder; the game enables this view again when it closes, and back
/// enables the view that opened the list.
/// </summary>
public class GameView : MonoBehaviour
{
    private CHScreen screen;
    private Texture backgroundTex;
    private GUIStyle returnStyle;
    private GUIStyle nameStyle;
    private TextureLoader textureLoader;

    private int chapterId;
    private CHResources chapterRes;
    private MonoBehaviour previousView;
    private List<Game> games;

    void Awake()
    {
        screen = new CHScreen();
        backgroundTex = new LocalResources("Games").GetTexture("background");
        returnStyle = new GUIStyle();
        returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");
        nameStyle = new GUIStyle();
        nameStyle.alignment = TextAnchor.LowerCenter;
        nameStyle.normal.textColor = Color.white;
        textureLoader = new TextureLoader();
    }

    public void InitGameInfo(int chapterId, CHResources chapterRes, MonoBehaviour previousView, List<Game> games)
    {
        this.chapterId = chapterId;
        this.chapterRes = chapterRes;
        this.previousView = previousView;
        this.games = games;
    }

    void OnGUI()
    {
        screen.Recalc();
        screen.Height = screen.IsPhone ? 960 : 1536;
        nameStyle.fontSize = screen.FontSize(60);

        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTex, ScaleMode.ScaleAndCrop);

        if (GUI.Button(screen.CanvasRect(0, 0, 218, 168), string.Empty, returnStyle)
            || (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape))
        {
            SoundPlayer.Player.Click();
            previousView.enabled = true;
            Destroy(this);
        }

        // One row across the middle, 480 units a game. The thumbnail is read from the loader each
        // time, as it is replaced once downloaded.
        for (int i = 0; i < games.Count; i++)
        {
            Rect rect = screen.CanvasRect((screen.Width - 480 * games.Count) / 2 + 480 * i + 40, (screen.Height - 400) / 2, 400, 400);
            GUI.DrawTexture(rect, textureLoader[games[i].Thumb]);
            if (GUI.Button(rect, games[i].Name, nameStyle))
            {
                StartGame(games[i]);
            }
        }
    }

    /// <summary>
    /// The list is disabled only once the game has started. A game that fails to start is
    /// destroyed and its error passed on, and the list stays in use.
    /// </summary>
    private void StartGame(Game game)
    {
        SoundPlayer.Player.Click();
        GameObject go = new GameObject(game.Name);
        try
        {
            IGame iGame = (IGame)go.AddComponent(System.Type.GetType(game.ClassName));
            iGame.InitChapterInfo(chapterId, chapterRes, new LocalResources(game.Path));
        }
        catch
        {
            Destroy(go);
            throw;
        }
        this.enabled = false;
    }

    void OnDestroy()
    {
        textureLoader.DestroyTexture();
    }
}
