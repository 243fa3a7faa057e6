/*
 * Opens the game list from the home screen and from a card page, then plays the block and puzzle
 * games on hierarchies built here from named GameObjects and handed in through TestResources. Make
 * creates or reuses each object along a slash path, so paths that share a prefix share parents. A
 * block test must begin with StartBlocks, which resets GameAttribute, builds the template and
 * piece prefabs, starts WipeOutBlock and runs 60 frames. Taps go to world objects turned into
 * screen points, and Part, Pieces and Energy read the game's state back from the live scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game list as the home screen and a card page open it; then the games' rules on hierarchies
/// built here with the names their code finds, as their prefabs are engine scenes.
/// </summary>
public class GameTests
{
    /// <summary>
    /// A game folder whose prefabs are objects of the test.
    /// </summary>
    class TestResources : LocalResources
    {
        /// <summary>
        /// Name-to-prefab map consulted before the folder; a name not in it falls through to
        /// LocalResources.
        /// </summary>
        public Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        public TestResources(string folder) : base(folder) { }

        public override T GetObject<T>(string name)
        {
            // The cast with "as" yields null when the requested T is not GameObject.
            return Prefabs.ContainsKey(name) ? Prefabs[name] as T : base.GetObject<T>(name);
        }
    }

    /// <summary>
    /// Each path segment is looked up among the current object's children and made only if absent,
    /// so "UI/Finish/Num/0" reuses UI and Finish. Position and components go to the last object
    /// only, and the position is in world space.
    /// </summary>
    static GameObject Make(GameObject root, string path, Vector3 position = default(Vector3), params System.Type[] types)
    {
        Transform t = root.transform;
        foreach (string part in path.Split('/'))
        {
            Transform child = t.Find(part) ?? new GameObject(part).transform;
            child.parent = t;
            t = child;
        }
        t.position = position;
        foreach (System.Type type in types) t.gameObject.AddComponent(type);
        return t.gameObject;
    }

    static GameObject Part(string path)
    {
        // Looks under the game's copy, the root named WipeOutBlock, rather than the template,
        // which StartBlocks destroys.
        return GameObject.Find("WipeOutBlock/" + path);
    }

    /// <summary>
    /// Resets Host and builds the camera the games return to on close: a SoundPlayer with two audio
    /// sources and a GameView with an empty game list, disabled until a game ends; the Camera
    /// component is added last and returned.
    /// </summary>
    static Camera MainCamera()
    {
        Host.Reset();
        GameObject camera = new GameObject("Main Camera");
        SoundPlayer sound = camera.AddComponent<SoundPlayer>();
        sound.shotAudio = camera.AddComponent<AudioSource>();
        sound.musicAudio = camera.AddComponent<AudioSource>();
        GameView view = camera.AddComponent<GameView>();
        view.InitGameInfo(-1, null, sound, new List<Game>());
        view.enabled = false;
        return camera.AddComponent<Camera>();
    }

    /// <summary>
    /// All blocks of one mark; the camera looks along z from -100, the click targets stand at z -50.
    /// </summary>
    static void StartBlocks(int bombShowInt)
    {
        MainCamera();
        GameAttribute.IReset();
        // A range of one gives every block the same mark; int.MaxValue for BombShowInt keeps bombs
        // out, and 1 in the bomb test lets them appear.
        GameAttribute.RandomMax = new[] { 1 };
        GameAttribute.BombShowInt = bombShowInt;
        GameAttribute.KillScoreMax = 50;
        // Cleared so that the Number.Instance the tests use after start-up is the one this game
        // sets.
        Number.Instance = null;

        GameObject template = new GameObject("Template");
        foreach (string path in "CannonForOffset/fireAni _CannonForOffset/C _CannonForOffset/CMark UI/Mark UI/readyGo UI/bkMusic UI/Finish/levelMark shalou/shui Top/level Ammo/readyUp Ammo/readyDown".Split(' '))
            Make(template, path, default, typeof(MeshRenderer));
        foreach (string path in "CannonForOffset/spawn Environment/Monitoring/DeadMotor Environment/Monitoring/WarningMotor shalou/RotSet Top/snailOffset Top/progressOffset UI/line UI/Finish/again UI/Finish/share UI/Finish/lose UI/Finish/win Pieces".Split(' '))
            Make(template, path);
        Make(template, "UI/Mark", default, typeof(BoxCollider));
        // The eight click targets stand at x -31.5 + 9 * i, from -31.5 to 31.5, which is the
        // formula the bomb test inverts. The Num folders get digits 0 to 4 only, because i % 5
        // repeats and Make reuses them.
        for (int i = 0; i < 8; i++)
        {
            Make(template, "ClickPosition/" + i, new Vector3(-31.5f + 9 * i, 30, -50), typeof(BoxCollider));
            Make(template, "Top/Num/" + i % 5, default, typeof(MeshRenderer));
            Make(template, "UI/Finish/Num/" + i % 5, default, typeof(MeshRenderer));
        }
        foreach (string button in new[] { "Pause", "Play", "Resume" })
            Make(template, "UI/" + button, new Vector3(button == "Pause" ? 50 : 0, -30, -50), typeof(BoxCollider));
        // The template's own camera, the one Tap converts through, sits at z -100 with
        // orthographic size 50.
        Make(template, "Main Camera", new Vector3(0, 0, -100), typeof(Camera)).GetComponent<Camera>().orthographicSize = 50;

        GameObject piece = new GameObject("piece", typeof(MeshRenderer), typeof(BoxCollider));
        // The piece prefab is kept far below the board at y -1000; it needs two materials and an
        // explosion child.
        piece.transform.position = new Vector3(0, -1000, 0);
        piece.GetComponent<Renderer>().materials = new[] { new Material(), new Material() };
        Make(piece, "explosion", piece.transform.position, typeof(MeshRenderer));

        TestResources res = new TestResources("Games/WipeOutBlock") { Prefabs = { ["WipeOutBlock"] = template, ["Prefab/piece"] = piece } };
        new GameObject("Game").AddComponent<WipeOutBlock>().InitChapterInfo(-1, null, res);
        // Destroyed after the game has made its copy, so lookups by name find only the copy.
        Object.Destroy(template);
        Part("Pieces").AddComponent<PieceSystem>();
        GameObject.Find("WipeOutBlock").AddComponent<Ammo>().gameObject.AddComponent<GameController>();
        // After these 60 frames the board holds 16 pieces.
        Host.Frame(60);
    }

    static void Tap(GameObject target)
    {
        Vector3 p = WipeOutBlock.Instance.MyCamera.WorldToScreenPoint(target.transform.position);
        // WorldToScreenPoint counts y up from the bottom, while Host clicks count from the top of
        // the 1536-high screen: a point at y 1000 is clicked at 536.
        Host.Click(p.x, 1536 - p.y);
    }

    static void Fire(int column)
    {
        Tap(Part("ClickPosition/" + column));
        // 45 frames let the shot land and any clear finish.
        Host.Frame(45);
    }

    static int Pieces()
    {
        return Part("Pieces").transform.childCount;
    }

    /// <summary>
    /// The energy bar stands at z 5 + 0.2 * energy.
    /// </summary>
    static float Energy()
    {
        // Example: z 11.2 gives (11.2 - 5) / 0.2 = 31.
        return (Part("_CannonForOffset/C").transform.localPosition.z - 5) / 0.2f;
    }

    [Fact]
    public void TheListOpensAndReturnsThroughHomeAndThroughACardPage()
    {
        ApiServer.Server server = StartTests.Start();
        List<string> output = new List<string>();
        Host.Output += output.Add;
        try
        {
            ChapterView chapterView = Object.FindObjectOfType<ChapterView>();
            // Opens the game list; the missing WipeOutBlock prefab in the folder is logged as an
            // error and no game starts, and the button at (109, 84) returns to the chapters.
            Host.Click(195, 1441);
            Host.Wait();
            Assert.False(chapterView.enabled);
            Host.Click(1024, 768);
            Assert.Contains("error: [Games/WipeOutBlock/WipeOutBlock] Non Exist", output);
            Assert.Null(Object.FindObjectOfType<WipeOutBlock>());
            Host.Click(109, 84);
            Assert.True(chapterView.enabled);

            // Slot 0 opens a card page, and the same list opened from there goes back to that page
            // on Escape, with no GameView left behind.
            Host.Click(594, 560);
            Host.Wait();
            ShowPageView page = Object.FindObjectOfType<ShowPageView>();
            Host.Click(195, 1441);
            Host.Wait();
            Assert.False(page.enabled);
            Assert.True(StartTests.Drawn("button", "Puzzle"));
            Host.Key(KeyCode.Escape);
            Assert.True(page.enabled);
            Assert.Null(Object.FindObjectOfType<GameView>());
        }
        finally
        {
            Host.Output -= output.Add;
            server.Stop();
        }
    }

    [Fact]
    public void ThreeOfAMarkClearAndScoreTwoDoNotAndAMissResetsTheCombo()
    {
        StartBlocks(int.MaxValue);
        Assert.Equal(16, Pieces());
        // Gives the first five entries mark 2.
        for (int i = 0; i < 5; i++) PieceSystem.Instance.assetHashTable[i] = new assetsM { mark = 2 };
        Fire(0);
        // The first shot leaves energy at 31.
        Assert.Equal(31, Energy(), 3);
        Fire(0);
        // A shot that clears nothing adds one piece and one energy.
        Assert.Equal(18, Pieces());
        Assert.Equal(0, GameAttribute.CurrScore);
        Assert.Equal(32, Energy(), 3);
        Fire(0);
        // The third shot makes three of a mark: 18 + 1 - 3 = 16 pieces, score 3, and energy +2 for
        // the combo.
        Assert.Equal(16, Pieces());
        Assert.Equal(3, GameAttribute.CurrScore);
        Assert.Equal(34, Energy(), 3);
        Fire(0);
        // After the clearing shot, the fourth adds only 1 again, so the combo has been reset.
        Assert.Equal(35, Energy(), 3);
    }

    [Fact]
    public void ABombClearsItsCrossAndTheFullEnergyShotTheBoard()
    {
        StartBlocks(1);
        Transform bomb = Part("Pieces").transform.Cast<Transform>().First(t => t.name == "bomb" && t.position.z < 20);
        // Inverts the click-target formula: a bomb at x -13.5 gives (−13.5 + 31.5) / 9 = 2, column
        // 2.
        Fire(Mathf.RoundToInt((bomb.position.x + 31.5f) / 9));
        Assert.Equal(7, Pieces());
        Assert.All(Part("Pieces").transform.Cast<Transform>(), t => Assert.Equal(28, t.position.z));
        // The bomb clears its cross, leaving 7 pieces all at z 28 and a score of 38.
        Assert.Equal(38, GameAttribute.CurrScore);

        // With a lower KillScoreMax the next shot fills the energy; the full-energy shot empties
        // the board and the energy and leaves time running at normal speed.
        GameAttribute.KillScoreMax = 30;
        Fire(0);
        Host.Frame(80);
        Assert.Equal(0, Pieces());
        Assert.Equal(0, Energy(), 3);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheLevelStepsWithTheScoreAndTheGameEndsAt99999()
    {
        StartBlocks(int.MaxValue);
        Number.Instance.NumToTex(99);
        Assert.Equal(1, GameAttribute.LevelInt);
        // A score of 100 reaches level 2; after 70 frames the snail and the level texture have
        // moved on.
        Number.Instance.NumToTex(1);
        Assert.Equal(2, GameAttribute.LevelInt);
        Host.Frame(70);
        Assert.Equal(-16 + 26f / 27, Part("Top/snailOffset").transform.position.x, 3);
        Assert.Equal("2", Part("Top/level").GetComponent<Renderer>().material.mainTexture.name);
        // 100 + 1010 * 99 = 100090 is past the top, so the score stops at 99999 at level 28, the
        // win screen shows and time stops.
        for (int i = 0; i < 1010; i++) Number.Instance.NumToTex(99);
        Assert.Equal(28, GameAttribute.LevelInt);
        Assert.Equal(99999, GameAttribute.CurrScore);
        Assert.NotNull(Part("UI/Finish/win"));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void PauseHoldsTheHourglassResumeRestartsItAndCloseGoesBackToTheList()
    {
        StartBlocks(int.MaxValue);
        Tap(Part("UI/Pause"));
        Assert.True(GameAttribute.Pause);
        // While paused, 400 frames add no pieces; after Play, 330 frames bring 8 more.
        Host.Frame(400);
        Assert.Equal(16, Pieces());
        Tap(Part("UI/Play"));
        Host.Frame(330);
        Assert.Equal(24, Pieces());
        // Closing removes the Game object and enables the GameView again.
        Host.Click(109, 84);
        Assert.True(Object.FindObjectOfType<GameView>().enabled);
        Assert.Null(GameObject.Find("Game"));
    }

    [Fact]
    public void RowsComingInToTheSensorsWarnAndThenEndTheGame()
    {
        StartBlocks(int.MaxValue);
        // The sensors lie on column 0 where its first block comes two and three rows later.
        foreach (string motor in new[] { "WarningMotor", "DeadMotor" })
        {
            GameObject sensor = Part("Environment/Monitoring/" + motor);
            sensor.transform.position = new Vector3(-31.5f, -8, motor == "DeadMotor" ? 1 : 10);
            sensor.AddComponent<BoxCollider>().isTrigger = true;
        }
        Host.Frame(330);
        Assert.True(GameAttribute.Warning);
        Assert.NotNull(Part("UI/line"));
        Assert.False(GameAttribute.Deaded);
        // The dead sensor is reached later than the warning sensor: the lose screen shows and time
        // stops.
        Host.Frame(340);
        Assert.True(GameAttribute.Deaded);
        Assert.NotNull(Part("UI/Finish/lose"));
        Assert.Equal(0, Time.timeScale);
        Time.timeScale = 1;
        // Still 32 pieces after 400 frames at normal speed, so no row is added once the game has
        // ended.
        Host.Frame(400);
        Assert.Equal(32, Pieces());
    }

    [Fact]
    public void APuzzlePieceSnapsToItsPlaceAndTheNextPictureFollowsSuccess()
    {
        Camera camera = MainCamera();
        // The test camera and the module's Camera share position and size, so screen points taken
        // here match the game's.
        camera.orthographicSize = 100;
        camera.transform.position = new Vector3(0, 0, -10);
        GameObject module = new GameObject("Module");
        Make(module, "Camera", camera.transform.position, typeof(Camera)).GetComponent<Camera>().orthographicSize = 100;
        // Pieces spread to screen x 1100 to 1600, y 100 to 400; their places are at y 768.
        foreach (Vector2 refer in new[] { new Vector2(600, 100), new Vector2(0, 0), new Vector2(1100, 100), new Vector2(1100, 400) })
        {
            // Each Refer point is named by its x and y run together and placed at the world point
            // under that screen point, on the plane z = 0.
            Make(module, "Refer/" + refer.x + refer.y, camera.ScreenToWorldPoint(new Vector3(refer.x, refer.y, 10)));
        }
        GameObject unit = new GameObject("Unit");
        for (int i = 0; i < 2; i++)
        {
            GameObject piece = Make(unit, "piece" + i, new Vector3(-60 + 40 * i, 0, 0), typeof(MeshRenderer));
            // The pieces need this material name and a child box collider twice their size.
            piece.GetComponent<Renderer>().material.name = "[caizhi]";
            Make(piece, "box", piece.transform.position, typeof(BoxCollider)).transform.localScale = new Vector3(2, 2, 1);
        }
        TestResources res = new TestResources("Games/Puzzle") { Prefabs = { ["PuzzleModule"] = module } };
        // All three picture types use the same unit.
        for (int i = 1; i <= 3; i++) res.Prefabs["Type/" + i] = unit;
        new GameObject("Puzzle").AddComponent<PuzzleGame>().InitChapterInfo(101, new LocalResources("Chapters/ObjectCard1"), res);
        Host.Frame(160);

        GameObject shown = GameObject.Find("Unit(Clone)");
        for (int i = 0; i < 2; i++)
        {
            Transform piece = shown.transform.GetChild(i);
            Vector3 from = camera.WorldToScreenPoint(piece.position);
            // Each piece is dropped 3 world units right of its place and must snap onto it
            // exactly.
            Vector3 to = camera.WorldToScreenPoint(unit.transform.GetChild(i).position + new Vector3(3, 0, 0));
            Host.Press(from.x, 1536 - from.y);
            Host.Frame();
            Host.Move(to.x, 1536 - to.y);
            Host.Frame(30);
            Host.Release(to.x, 1536 - to.y);
            Host.Frame();
            Assert.Equal(unit.transform.GetChild(i).position, piece.position);
            // The first piece leaves the same picture up; placing the last one replaces it with a
            // new clone.
            Assert.Equal(i == 0, shown == GameObject.Find("Unit(Clone)"));
        }
        // The new picture's first renderer shows texture "2".
        Assert.Equal("2", GameObject.Find("Unit(Clone)").GetComponentsInChildren<Renderer>(true)[0].material.mainTexture.name);
    }

    [Fact]
    public void TheGuidePageHandsOverToOneChapterView()
    {
        ApiServer.Server server = StartTests.Start();
        try
        {
            GameObject camera = GameObject.Find("/Main Camera");
            // Destroy is deferred; the frame lets it take effect, so the count below sees only the
            // view the guide page creates.
            Object.Destroy(camera.GetComponent<ChapterView>());
            Host.Frame();
            GameObject guide = new GameObject("GuidePage");
            Make(guide, "Camera", default, typeof(Camera));
            Make(guide, "SelfIntro/xiaoming/zhugexiaoming", default, typeof(MeshRenderer));
            guide.transform.Find("SelfIntro").gameObject.AddComponent<Animation>();
            // This renderer starts fully transparent.
            Make(guide, "zuobiaoduiwei", default, typeof(MeshRenderer)).GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);
            guide.AddComponent<GuidePage>();
            Host.Frame(2);
            Host.Click(1000, 700);
            Host.Frame(110);
            Assert.Single(camera.GetComponentsInChildren<ChapterView>());
            // Unity's overloaded == reports a destroyed object as null, so this checks that the
            // guide page removed itself.
            Assert.True(guide == null);
        }
        finally
        {
            server.Stop();
        }
    }

    /// <summary>
    /// Leaving while the warning shows must not leave it set, or the next game never warns.
    /// </summary>
    [Fact]
    public void LeavingDuringAWarningClearsItForTheNextGame()
    {
        StartBlocks(int.MaxValue);
        GameObject sensor = Part("Environment/Monitoring/WarningMotor");
        sensor.transform.position = new Vector3(-31.5f, -8, 10);
        sensor.AddComponent<BoxCollider>().isTrigger = true;
        Host.Frame(330);
        Assert.True(GameAttribute.Warning);
        // Closing the game while the warning shows must set it back to false.
        Host.Click(109, 84);
        Assert.False(GameAttribute.Warning);
    }
}
