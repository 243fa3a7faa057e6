using UnityEngine;

/// <summary>
/// Starts the jigsaw puzzle: puts the "PuzzleModule" prefab of the game's folder up with a
/// PuzzleModule on it and feeds it the chapter's pictures in turn, the next at each MatchSuccess.
/// Return closes it back to GameView.
/// </summary>
public class PuzzleGame : MonoBehaviour, IGame
{
    private CHScreen screen;
    private GUIStyle returnStyle;
    private PuzzleModule puzzleModule;
    private Texture[] pictures;
    private int pictureIndex;

    public void InitChapterInfo(int chapterId, CHResources chapterRes, CHResources gameRes)
    {
        screen = new CHScreen();
        returnStyle = new GUIStyle();
        returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");
        pictures = chapterRes.LoadAll<Texture>("pictures");

        GameObject puzzle = Instantiate(gameRes.GetObject<GameObject>("PuzzleModule"));
        puzzle.transform.parent = this.transform;
        puzzleModule = puzzle.AddComponent<PuzzleModule>();
        puzzleModule.GameRes = gameRes;
        puzzleModule.myCamera = puzzle.GetComponentInChildren<Camera>();
        puzzleModule.MatchSuccess += NextPicture;
        NextPicture();
    }

    private void NextPicture()
    {
        puzzleModule.SwitchPuzzleUnit(pictures[pictureIndex++ % pictures.Length]);
    }

    void OnGUI()
    {
        screen.Recalc();
        screen.Height = screen.IsPhone ? 960 : 1536;
        if (GUI.Button(screen.CanvasRect(0, 0, 218, 168), string.Empty, returnStyle)
            || Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape)
        {
            SoundPlayer.Player.Click();
            FindObjectOfType<GameView>().enabled = true;
            Destroy(gameObject);
        }
    }
}
