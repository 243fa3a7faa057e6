/*
 * Presents a chapter's cards one at a time. InitChapterInfo reads the card list from the chapter's
 * "List" text asset and hands it to a TransClipsII carousel. The carousel's OnSwitching,
 * OnSelected and OnOverFlow events then drive the current index, font sizing, audio and the finish
 * overlay. OnGUI recalculates the layout on every pass, draws the showcase, card text, toolbar,
 * handwriting and speech buttons, and routes clicks to the same helpers that the TVRemoteControl
 * grid reaches through RemoteControl_OnSelect. The view hands over to GameView, MusicPlayerView or
 * ChapterView by disabling or destroying itself, and it adds elapsed time to the chapter report on
 * pause and on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using com.SoltaTra.Model;
using NPinyin;

public class ShowPageView : MonoBehaviour
{

    CHScreen screen;

    CHResources resources;

    Texture backgroundTex;

    GUIStyle returnStyle;

    Rect returnRect;

    GUIStyle previousStyle;

    Rect previousRect;


    GUIStyle nextStyle;

    Rect nextRect;



    /// <summary>
    /// Static, so it outlives each view. Once a mouse press in a word-card chapter clears it, later
    /// instances neither load the tip textures in Awake nor draw the tip overlay.
    /// </summary>
    private static bool showTips = true;

    private HandWritingView painter;
    Texture showcaseTex;

    Texture scaleStatusTex;

    Rect scaleStatusRect;

    Rect showcaseRect;

    Rect showcaseGroup;

    Rect scaleShowcaseRect;


    Rect currentClipsRect;

    Rect clipsGroup;
    TransClipsII currentClips;
    Rect autoClickRect;
    Rect autoRect;
    Texture autoTex;
    GUIStyle remainingStyle;
    Rect pageIndexRect;
    GUIStyle startgameStyle;
    Rect startgameRect;
    GUIStyle pinyinStyle;
    Rect pinyinRect;
    GUIStyle chineseStyle, englishStyle;
    Rect chineseRect, englishRect, ciRect;
    GUIStyle labelStyle;
    Rect chineseLabelRect, englishLabelRect, ciLabelRect;
    Rect chineseSpeakerRect, englishSpeakerRect, ciSpeakerRect;
    GUIStyle speakerStyle;

    /// <summary>
    /// Card list parsed in InitChapterInfo; currentItemID indexes it, so OnGUI and the speak
    /// helpers need InitChapterInfo to have run first.
    /// </summary>
    List<ChapterCard> items;
    CHResources chapterRes;
    /// <summary>
    /// Index of the card on show, set only by ClipsSwitching and ClipsSelected; that card's ID also
    /// names the audio clips the speak helpers load.
    /// </summary>
    int currentItemID;
    /// <summary>
    /// finishTex doubles as a flag. ClipsOverFlow loads it when the carousel runs past the last
    /// card, and OnGUI draws the overlay while it is set and clears it on the next click or key
    /// release.
    /// </summary>
    Texture finishTex, blackTex;
    ChapterType chapterType;
    private int chapterId;
    Texture toolBarTex;
    private ZhugeCartoon cartoon;
    Texture homeTex;

    // Remote Control
    TVRemoteControl remoteControl;

    /// <summary>
    /// Showcase area in design units. ScaleShowcase animates it between this 1216-wide rectangle
    /// and a 1536-wide one at (256, 0), and throughout the view a width of 1216 is the test for
    /// normal size.
    /// </summary>
    Rect showcaseNormalGroup = new Rect(0, 160.0f, 1216.0f, 1216.0f);
    /// <summary>
    /// Equals showcaseNormalGroup.width / 1216, so it is 1 at normal size and about 1.263 when
    /// enlarged. Every rectangle inside the showcase is multiplied by it, and the card text is
    /// drawn only while it is exactly 1.
    /// </summary>
    float showcaseScale = 1;

    /// <summary>
    /// Current pinyin font size in design units. ClipsSwitching resets it to 125 and lowers it in
    /// steps of 5, and CalcScreen reapplies it on every OnGUI pass, so the shrunken size persists.
    /// </summary>
    int pinyinFontSize = 125;

    /// <summary>
    /// Same scheme as pinyinFontSize for the English line, starting from 112.
    /// </summary>
    int englishFontSize = 112;
    private GUIStyle speechStyle;

    private GUIStyle pencilStyle;
    private Texture grayTex;

    private Texture writeTips;
    private Texture listenTips;
    private Texture speakTips;
    private Texture readTips;

    /// <summary>
    /// Builds the styles and textures and creates the ZhugeCartoon object. CalcScreen runs before
    /// SetHotspotList because the hotspot centres come from the rectangles it fills in. chapterType
    /// still holds its default here, so InitChapterInfo recalculates and rebuilds the grid once the
    /// real type is known.
    /// </summary>
    void Awake()
    {
        screen = new CHScreen();

        returnStyle = new GUIStyle();
        returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");
        resources = new LocalResources("Interface/ShowPage");

        grayTex = new LocalResources("Interface").GetTexture("bottom");

        backgroundTex = resources.GetTexture("background");

        previousStyle = new GUIStyle();
        previousStyle.normal.background = resources.GetTexture2D("previous");
        nextStyle = new GUIStyle();
        nextStyle.normal.background = resources.GetTexture2D("next");
        showcaseTex = resources.GetTexture("showcase");
        startgameStyle = new GUIStyle();
        startgameStyle.normal.background = resources.GetTexture2D("startgame");
        speakerStyle = new GUIStyle();
        speakerStyle.normal.background = resources.GetTexture2D("speaker");
        toolBarTex = resources.GetTexture("toolBar");
        scaleStatusTex = resources.GetTexture("plus");
        autoTex = resources.GetTexture("auto");

        homeTex = resources.GetTexture("home");

        chineseStyle = new GUIStyle();
        englishStyle = new GUIStyle();
        englishStyle.alignment = TextAnchor.MiddleLeft;
        pinyinStyle = new GUIStyle();
        labelStyle = new GUIStyle();

        remainingStyle = new GUIStyle();
        remainingStyle.normal.textColor = new Color32(165, 203, 5, 255);
        remainingStyle.fontStyle = FontStyle.Bold;
        remainingStyle.alignment = TextAnchor.MiddleCenter;


        if (showTips)
        {
            writeTips = resources.GetTexture("Tips/写一写");
            listenTips = resources.GetTexture("Tips/听一听");
            speakTips = resources.GetTexture("Tips/说一说");
            readTips = resources.GetTexture("Tips/读一读");
        }

        cartoon = new GameObject("ZhugeCartoon", new System.Type[] { typeof(ZhugeCartoon) }).GetComponent<ZhugeCartoon>();
        CalcScreen();

        // Focus starts at row 2, column 1, which is the CurrentClips hotspot over the showcase.
        remoteControl = new TVRemoteControl(SetHotspotList(), 2, 1);
        remoteControl.OnSelect += RemoteControl_OnSelect;

        speechStyle = new GUIStyle();
        speechStyle.normal.background = new LocalResources("Painter").GetTexture2D("voice");

        pencilStyle = new GUIStyle();
        pencilStyle.normal.background = new LocalResources("Painter").GetTexture2D("pencilbig");

        // Subscribed here and removed only in OnDestroy, so the handler also runs while the view
        // is merely disabled.
        AdsPlugin.OnRecognizerResult += OnRecognizerResult;

    }

    /// <summary>
    /// Accumulates recognised words across partial results until a result has ls set;
    /// OnRecognizerResult empties it after judging.
    /// </summary>
    private string recognizerString = string.Empty;

    /// <summary>
    /// Appends every candidate word of each word slot to recognizerString. When ls is set, it
    /// counts one attempt in the chapter report, compares, plays one of two sound clips and resets
    /// the buffer.
    /// </summary>
    private void OnRecognizerResult(RecognizerResult result)
    {
        for (int i = 0; i < result.ws.Count; i++)
        {
            for (int w = 0; w < result.ws[i].cw.Count; w++)
            {
                recognizerString += result.ws[i].cw[w].w;
            }
        }
        if (result.ls)
        {
            var report = ChapterReportHelper.Find(chapterId);
            report.RecoTimes++;
            // Both sides are turned into lower-case pinyin. As a result, a character with the same
            // pinyin counts as correct, and the card's text may appear anywhere inside a longer
            // utterance. For a one-character card, any recognised phrase containing a character
            // pronounced the same passes.
            if (Pinyin.GetPinyin(recognizerString).ToLower().Contains(Pinyin.GetPinyin(items[currentItemID].Chinese).ToLower()))
            {
                report.RecoCorrectTimes++;
                SoundPlayer.Player.PlayOneShot(new LocalResources("Games/Sound").GetObject<AudioClip>("太棒了"), false);
            }
            else
            {
                // On a mismatch, the recognised text goes to SDKEvents.InfoTipsHandle before the
                // buffer is cleared.
                SDKEvents.InfoTipsHandle(recognizerString);
                SoundPlayer.Player.PlayOneShot(new LocalResources("Games/Sound").GetObject<AudioClip>("发音不准确"), false);
            }
            recognizerString = string.Empty;
        }
    }

    /// <summary>
    /// Showcase rectangles are drawn inside GUI.BeginGroup(showcaseGroup), so they are
    /// group-relative; adding the group origin gives screen coordinates for the hotspot centres.
    /// </summary>
    private Rect CalcHotspotRect(Rect position)
    {
        return new Rect(showcaseGroup.x + position.x, showcaseGroup.y + position.y, position.width, position.height);
    }

    /// <summary>
    /// Builds a 6 by 4 grid for TVRemoteControl: the first index is the row that Up and Down move
    /// along, the second the column that Left and Right move along. An ID repeated across a row
    /// (Return on row 0, StartGame on row 5, the scale and auto buttons over two columns) is
    /// reachable from neighbouring columns. TVRemoteControl skips cells with the current ID, so
    /// Right from [1,1] passes [1,2] and lands on ChineseSpeaker at [1,3]. Each call creates new
    /// Hotspots, all enabled.
    /// </summary>
    private Hotspot[,] SetHotspotList()
    {
        Hotspot startgameHotspot = new Hotspot((int)HotspotEvent.StartGame, startgameRect);

        return new Hotspot[,]
        {
        //hotspot[0,0],hotspot[0,1],hotspot[0,2],hotspot[0,3]
         {
            new Hotspot((int)HotspotEvent.Return, returnRect), new Hotspot((int)HotspotEvent.Return, returnRect), new Hotspot((int)HotspotEvent.Return, returnRect),  new Hotspot((int)HotspotEvent.Return, returnRect)
        }
       ,
        //hotspot[1,0],hotspot[1,1],hotspot[1,2],hotspot[1,3]
       {
            new Hotspot((int)HotspotEvent.Previous,CalcHotspotRect(previousRect)),new Hotspot((int)HotspotEvent.ScaleShowcase,CalcHotspotRect(scaleStatusRect)), new Hotspot((int)HotspotEvent.ScaleShowcase,CalcHotspotRect(scaleStatusRect)), new Hotspot((int)HotspotEvent.ChineseSpeaker, chineseSpeakerRect)
        }
        ,
        //hotspot[2,0],hotspot[2,1],hotspot[2,2],hotspot[2,3]
       {
            new Hotspot((int)HotspotEvent.Previous,CalcHotspotRect(previousRect)),new Hotspot((int)HotspotEvent.CurrentClips,CalcHotspotRect(showcaseRect)), new Hotspot((int)HotspotEvent.Next,CalcHotspotRect(nextRect)),  new Hotspot((int)HotspotEvent.ChineseSpeaker, chineseSpeakerRect)
        }
        ,
        //hotspot[3,0],hotspot[3,1],hotspot[3,2],hotspot[3,3]
       {
            new Hotspot((int)HotspotEvent.Previous,CalcHotspotRect(previousRect)),new Hotspot((int)HotspotEvent.CurrentClips,CalcHotspotRect(showcaseRect)), new Hotspot((int)HotspotEvent.Next,CalcHotspotRect(nextRect)),  new Hotspot((int)HotspotEvent.EnglishSpeaker, englishSpeakerRect)
        }
        ,
        //hotspot[4,0],hotspot[4,1],hotspot[4,2],hotspot[4,3]
       {
            new Hotspot((int)HotspotEvent.Previous,CalcHotspotRect(previousRect)),new Hotspot((int)HotspotEvent.AutoChanging,CalcHotspotRect(autoClickRect)),new Hotspot((int)HotspotEvent.AutoChanging,CalcHotspotRect(autoClickRect)), new Hotspot((int)HotspotEvent.EnglishSpeaker, englishSpeakerRect)
        }
        ,
       //hotspot[5,0],hotspot[5,1],hotspot[5,2],hotspot[5,3]
       {
           startgameHotspot, startgameHotspot, startgameHotspot, startgameHotspot
        }
        };
    }


    /// <summary>
    /// Dispatches the focused hotspot's ID when Return is released; several branches call the same
    /// helpers as the matching on-screen buttons in OnGUI. The Return branch re-enables ChapterView
    /// and destroys this view, which triggers OnDestroy.
    /// </summary>
    private void RemoteControl_OnSelect(int Id)
    {
        switch (Id)
        {
            case (int)HotspotEvent.Return:
                SoundPlayer.Player.Click();
                this.gameObject.GetComponent<ChapterView>().enabled = true;
                Destroy(this);
                break;
            case (int)HotspotEvent.More:
                SoundPlayer.Player.Click();
                ShowPageNav nav = this.gameObject.AddComponent<ShowPageNav>();
                nav.InitItems(chapterRes, currentItemID);
                break;
            case (int)HotspotEvent.Painter:
                break;
            case (int)HotspotEvent.Previous:
                currentClips.SwitchToNext(true);
                break;
            case (int)HotspotEvent.Next:
                currentClips.SwitchToNext(false);
                break;
            case (int)HotspotEvent.CurrentClips:
                // Selecting the showcase triggers the carousel's own animation, then replays the
                // current card's audio through ClipsSelected.
                currentClips.SwitchingAnimation();
                ClipsSelected(currentItemID);
                break;
            case (int)HotspotEvent.ScaleShowcase:
                ScaleShowcase();
                break;
            case (int)HotspotEvent.AutoChanging:
                SoundPlayer.Player.Click();
                currentClips.AutoChange = !currentClips.AutoChange;
                break;
            case (int)HotspotEvent.ChineseSpeaker:
                SpeakChineseClip();
                break;
            case (int)HotspotEvent.EnglishSpeaker:
                SpeakEnglishClip();
                break;
            case (int)HotspotEvent.StartGame:
                StartGame();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Must run before the first OnGUI, which reads items and currentClips. It creates the carousel
    /// in word-card mode when chapterType is WordCard, wires its events, then recomputes layout and
    /// hotspots for this chapter type. ClipsSwitching(0) sizes the fonts for the first card, the
    /// coroutine speaks it, and responseTime marks the start of the time counted toward the report.
    /// </summary>
    public void InitChapterInfo(int chapterId, CHResources chapterRes, ChapterType chapterType)
    {
        this.chapterRes = chapterRes;
        this.chapterType = chapterType;
        this.chapterId = chapterId;

        items = JsonMapper.ToObject<List<ChapterCard>>(chapterRes.GetObject<TextAsset>("List").text);

        currentClips = new TransClipsII(chapterRes, items, ChapterType.WordCard == chapterType);
        currentClips.OnSelected += ClipsSelected;
        currentClips.OnSwitching += ClipsSwitching;
        currentClips.OnOverFlow += ClipsOverFlow;
        CalcScreen();
        remoteControl.HotspotList = SetHotspotList();

        ClipsSwitching(0);
        StartCoroutine("SwitchingAnimation");

        responseTime = StarterHelper.Duration;
    }

    /// <summary>
    /// Only overflow past the end (left false) loads the finish overlay; running off the start does
    /// nothing.
    /// </summary>
    private void ClipsOverFlow(bool left)
    {
        if (!left)
        {
            blackTex = new LocalResources("Interface").GetTexture("bottom");
            finishTex = resources.GetTexture("finish");
        }
    }

    /// <summary>
    /// Called by the carousel on each switch. Both text lines restart from their base size, so a
    /// short card after a long one is not left small. Each line then shrinks in steps of 5 until
    /// its right edge fits the screen. For example, pinyin at x 1300 measuring 800 wide on a
    /// 2048-wide screen ends at 2100, so size 120 is tried next. If handwriting is open it is
    /// retargeted to the new card, and in copy mode the carousel is flipped back.
    /// </summary>
    private void ClipsSwitching(int index)
    {
        currentItemID = index;
        pinyinFontSize = 125;
        pinyinStyle.fontSize = screen.FontSizeNonScale(pinyinFontSize);
        Vector2 pinyinSize = pinyinStyle.CalcSize(new GUIContent(items[currentItemID].Pinyin));
        while (pinyinRect.x + pinyinSize.x > Screen.width)
        {
            pinyinFontSize -= 5;
            pinyinStyle.fontSize = screen.FontSizeNonScale(pinyinFontSize);
            pinyinSize = pinyinStyle.CalcSize(new GUIContent(items[currentItemID].Pinyin));
        }
        englishFontSize = 112;
        englishStyle.fontSize = screen.FontSizeNonScale(englishFontSize);
        Vector2 englishSize = englishStyle.CalcSize(new GUIContent(items[currentItemID].English));
        while (englishRect.x + englishSize.x > Screen.width)
        {
            englishFontSize -= 5;
            englishStyle.fontSize = screen.FontSizeNonScale(englishFontSize);
            englishSize = englishStyle.CalcSize(new GUIContent(items[currentItemID].English));
        }
        if (painter)
        {
            painter.SetTarget(chapterId, currentItemID);
            if (painter.Copy)
            {
                currentClips.SwitchToBack();
            }
        }
    }

    /// <summary>
    /// Restarting the coroutine cancels any English clip still waiting from the previous card
    /// before speaking the selected one.
    /// </summary>
    private void ClipsSelected(int index)
    {
        currentItemID = index;
        StopCoroutine("SwitchingAnimation");
        StartCoroutine("SwitchingAnimation");
    }

    /// <summary>
    /// Scales position as well as size; because these rectangles are relative to the showcase group
    /// origin, the whole layout inside it grows about that corner.
    /// </summary>
    private Rect ScaleRect(Rect source, float scaleValue)
    {
        return new Rect(source.xMin * scaleValue, source.yMin * scaleValue, source.width * scaleValue, source.height * scaleValue);
    }

    /// <summary>
    /// Called from Awake, from InitChapterInfo and on every OnGUI pass, so the layout follows
    /// screen changes and the animated showcaseScale. Canvas rectangles for the showcase are
    /// group-relative and multiplied by showcaseScale. The card text positions do not scale,
    /// because that text is drawn only at normal size.
    /// </summary>
    private void CalcScreen()
    {
        screen.Recalc();

        // Design height is 960 units on phones and 1536 otherwise; startgameRect and the tip
        // scaling read it.
        screen.Height = screen.IsPhone ? 960 : 1536;

        showcaseGroup = screen.DesignRect(showcaseNormalGroup);

        previousRect = ScaleRect(screen.CanvasRectNonScale(0, 544, 128, 128), showcaseScale);
        nextRect = ScaleRect(screen.CanvasRectNonScale(1088, 544, 128, 128), showcaseScale);
        showcaseRect = ScaleRect(screen.CanvasRectNonScale(46, 46, 1124, 1124), showcaseScale);
        clipsGroup = ScaleRect(screen.CanvasRectNonScale(148, 196, 918, 825), showcaseScale);

        currentClipsRect = ScaleRect(screen.CanvasRectNonScale(112, 112, 994, 996), showcaseScale);

        scaleShowcaseRect = ScaleRect(screen.CanvasRectNonScale(905, 170, 180, 180), showcaseScale);

        scaleStatusRect = ScaleRect(screen.CanvasRectNonScale(990, 190, 80, 80), showcaseScale);

        pageIndexRect = ScaleRect(screen.CanvasRectNonScale(145, 190, 128, 64), showcaseScale);

        autoClickRect = ScaleRect(screen.CanvasRectNonScale(960, 920, 128, 128), showcaseScale);
        autoRect = ScaleRect(screen.CanvasRectNonScale(970, 930, 100, 100), showcaseScale);

        // This is 42 at normal size; when enlarged, 42 times 1.263 rounds to 53.
        remainingStyle.fontSize = screen.FontSizeNonScale(Mathf.RoundToInt(42 * showcaseScale));

        returnRect = screen.CanvasRect(0, 0, 218, 168);

        startgameRect = screen.CanvasRect(15, screen.Height - 175, 360, 160);

        chineseStyle.fontSize = screen.FontSizeNonScale(112);
        englishStyle.fontSize = screen.FontSizeNonScale(englishFontSize);
        pinyinStyle.fontSize = screen.FontSizeNonScale(pinyinFontSize);
        labelStyle.fontSize = screen.FontSizeNonScale(55);

        // Word cards add a ci row with its own speaker, and all their rows sit higher than in the
        // other card type.
        if (chapterType == ChapterType.WordCard)
        {//词卡
            pinyinRect = screen.DesignRect(1312, 290, 128, 128);

            chineseLabelRect = screen.DesignRect(1312, 580, 128, 128);
            chineseRect = screen.DesignRect(1312 + 133, 530, 128, 128);
            chineseSpeakerRect = screen.DesignRect(1312, 480, 100, 100);

            ciLabelRect = screen.DesignRect(1312, 850, 128, 128);
            ciRect = screen.DesignRect(1312 + 133, 805, 128, 128);
            ciSpeakerRect = screen.DesignRect(1312, 750, 100, 100);

            englishLabelRect = screen.DesignRect(1312, 1120, 128, 128);
            englishRect = screen.DesignRect(1312 + 133, 1080, 128, 128);
            englishSpeakerRect = screen.DesignRect(1312, 1020, 100, 100);

        }
        else
        {//识字卡
            pinyinRect = screen.DesignRect(1312, 402, 128, 128);

            chineseLabelRect = screen.DesignRect(1312, 730, 128, 128);
            chineseRect = screen.DesignRect(1312 + 133, 680, 128, 128);
            chineseSpeakerRect = screen.DesignRect(1312, 600, 128, 128);

            englishLabelRect = screen.DesignRect(1312, 1000, 128, 128);
            englishRect = screen.DesignRect(1312 + 133, 955, 128, 128);
            englishSpeakerRect = screen.DesignRect(1312, 870, 128, 128);
        }
    }

    /// <summary>
    /// Runs once per GUI event, and the draw order decides what lies on top: background, right-hand
    /// text, toolbar, the showcase group, then the tip, finish and focus overlays last.
    /// </summary>
    void OnGUI()
    {
        // Any mouse press dismisses the tips for this instance and later ones, and the same pass
        // still handles the press normally.
        if (Event.current.type == EventType.MouseDown
            && chapterType == ChapterType.WordCard
            && showTips)
        {
            showTips = false;
        }

        GUI.depth = 10;

        GUI.skin.font = StarterHelper.Font;

        CalcScreen();

        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTex, ScaleMode.ScaleAndCrop);


        GUI.DrawTexture(screen.CanvasRectNonScale(new Rect(screen.CanvasNormalWidth - 580, screen.CanvasNormalHeight - 580, 580, 580)), homeTex);

        if (Event.current.type == EventType.MouseUp || Event.current.type == EventType.KeyUp)
        {//点击或者Android终端按return键   
            if (finishTex)
            {
                SoundPlayer.Player.Click();
                // Using the event turns it into EventType.Used, so buttons later in this pass
                // ignore the click that closed the finish overlay.
                Event.current.Use();
                finishTex = null;//全部结束后点击事件
            }
        }

        // While the handwriting view exists, the start, speaker and toolbar buttons are drawn
        // disabled; GUI.enabled is restored before the pencil, speech and return buttons.
        GUI.enabled = painter == null;

        if (GUI.Button(startgameRect, string.Empty, startgameStyle))
        {
            StartGame();
        }

        // Card text and speakers appear only at exactly normal scale, so they are hidden while the
        // showcase animates or is enlarged.
        if (showcaseScale == 1)
        {
            GUI.Label(pinyinRect, items[currentItemID].Pinyin, pinyinStyle);

            GUI.Label(chineseLabelRect, "中文:", labelStyle);
            if (GUI.Button(chineseSpeakerRect, string.Empty, speakerStyle))
            {
                SpeakChineseClip();
            }
            if (GUI.Button(englishSpeakerRect, string.Empty, speakerStyle))
            {
                SpeakEnglishClip();
            }
            GUI.Label(englishLabelRect, "英文:", labelStyle);

            GUI.Label(chineseRect, items[currentItemID].Chinese, chineseStyle);
            GUI.Label(englishRect, items[currentItemID].English, englishStyle);
            if (chapterType == ChapterType.WordCard)
            {//词卡
                GUI.Label(ciLabelRect, "组词:", labelStyle);
                if (GUI.Button(ciSpeakerRect, string.Empty, speakerStyle))
                {
                    SpeakCiClip();
                }
                GUI.Label(ciRect, items[currentItemID].Ci, chineseStyle);
            }
        }

        //工具条
        GUI.DrawTexture(screen.CanvasRect(screen.Width - 370, 0, 350, 128), toolBarTex);
        if (GUI.Button(screen.CanvasRect(screen.Width - 357, 0, 160, 128), string.Empty, GUIStyle.none))
        {
            SoundPlayer.Player.Click();
            ShowPageNav nav = this.gameObject.AddComponent<ShowPageNav>();
            nav.InitItems(chapterRes, currentItemID);
        }
        // Hides the carousel and cartoon and hands over to a MusicPlayerView instance; OnEnable
        // shows them again when this view is re-enabled.
        if (GUI.Button(screen.CanvasRect(screen.Width - 360 + 170, 0, 160, 128), string.Empty, GUIStyle.none))
        {
            SoundPlayer.Player.Click();
            currentClips.SetActive(false);
            cartoon.gameObject.SetActive(false);
            GameObject clone = GameObject.Instantiate(new LocalResources("MusicPlayer").GetObject<GameObject>("MusicPlayer"));
            clone.GetComponent<MusicPlayerView>().PreviousView = this;
            this.enabled = false;
        }

        GUI.enabled = true;
        if (chapterType == ChapterType.WordCard)
        {
            if (painter == null)
            {
                if (GUI.Button(screen.CanvasRect(screen.Width - 135, 164, 128, 128), string.Empty, pencilStyle))
                {
                    SoundPlayer.Player.Click();
                    painter = this.gameObject.AddComponent<HandWritingView>();
                    painter.SetTarget(chapterId, currentItemID);

                    // In copy mode the carousel flips back and the showcase is enlarged if it is
                    // at normal size; leaving copy mode shrinks an enlarged showcase.
                    painter.OnCopy = (copy) =>
                        {
                            if (copy)
                            {
                                currentClips.SwitchToBack();
                                if (showcaseNormalGroup.width == 1216)
                                {
                                    ScaleShowcase();
                                }
                            }
                            else
                            {
                                if (showcaseNormalGroup.width != 1216)
                                {
                                    ScaleShowcase();
                                }
                            }
                        };

                    // Opening the handwriting view always leaves the showcase at normal size.
                    if (showcaseNormalGroup.width != 1216)
                    {
                        ScaleShowcase();
                    }
                }

                if (GUI.Button(screen.CanvasRect(screen.Width - 135, 325, 128, 128), string.Empty, speechStyle))
                {
                    SpeechRecognizerPlugin.Recognizer();
                }

            }
            else
            {
                // While handwriting is open, a full-screen gray layer is drawn over everything
                // drawn so far instead of the pencil and speech buttons.
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), grayTex);
            }
        }


        // Also responds to an Escape release, which Unity reports for the Android back key.
        if (GUI.Button(returnRect, string.Empty, returnStyle) || (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape))
        {
            SoundPlayer.Player.Click();
            // Any open ShowPageNav is removed before control goes back to ChapterView.
            var nav = this.gameObject.GetComponent<ShowPageNav>();
            if (nav)
            {
                Destroy(nav);
            }
            this.gameObject.GetComponent<ChapterView>().enabled = true;
            Destroy(this);
        }


        // Everything up to the matching EndGroup is positioned relative to showcaseGroup; the
        // inner clipsGroup further offsets and clips the carousel's own drawing.
        GUI.BeginGroup(showcaseGroup);

        if (GUI.Button(previousRect, string.Empty, previousStyle))
        {
            SoundPlayer.Player.Click();
            currentClips.SwitchToNext(true);
        }
        if (GUI.Button(nextRect, string.Empty, nextStyle))
        {
            SoundPlayer.Player.Click();
            currentClips.SwitchToNext(false);
        }

        GUI.DrawTexture(showcaseRect, showcaseTex);
        GUI.DrawTexture(currentClipsRect, currentClips.RenderTexture);
        GUI.DrawTexture(scaleStatusRect, scaleStatusTex);
        // The button is evaluated before the painter check, so clicks are taken but ignored while
        // handwriting is open.
        if (GUI.Button(scaleShowcaseRect, string.Empty, GUIStyle.none) && painter == null)
        {
            ScaleShowcase();
        }

        GUI.DrawTexture(autoRect, autoTex);
        if (currentClips.AutoChange)
        {
            GUI.Label(autoRect, currentClips.Remaining, remainingStyle);
        }
        if (GUI.Button(autoClickRect, string.Empty, GUIStyle.none))
        {
            SoundPlayer.Player.Click();
            currentClips.AutoChange = !currentClips.AutoChange;
        }

        // One-based page counter, e.g. "3/10" for index 2 of ten cards.
        GUI.Label(pageIndexRect, string.Format("{0}/{1}", (currentItemID + 1), items.Count), remainingStyle);

        GUI.BeginGroup(clipsGroup);

        currentClips.OnDraw();

        GUI.EndGroup();
        GUI.EndGroup();

        if (chapterType == ChapterType.WordCard && showTips)
        {
            // Ratio used to size the two DesignRect tips; the other two take their sizes from
            // CanvasRect directly.
            float scaleRate = screen.CanvasNormalHeight / screen.Height;

            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), grayTex);
            GUI.DrawTexture(screen.CanvasRect(screen.Width - 515, 214, 400, 150), writeTips);
            GUI.DrawTexture(screen.DesignRect(1420, 1030, 320 * scaleRate, 120 * scaleRate), listenTips);
            GUI.DrawTexture(screen.CanvasRect(screen.Width - 415, 375, 300, 150), speakTips);
            GUI.DrawTexture(screen.DesignRect(320, 1200, 512 * scaleRate, 150 * scaleRate), readTips);
        }

        if (finishTex)
        {
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackTex);
            // With handwriting open, the finish image is shifted 384 units left of centre; for a
            // width of 2048 it starts at 256 instead of 640.
            if (painter)
            {
                GUI.DrawTexture(screen.CanvasRect((screen.Width - 768 - 768) / 2, (screen.Height - 768) / 2, 768, 768), finishTex);
            }
            else
            {
                GUI.DrawTexture(screen.CanvasRect((screen.Width - 768) / 2, (screen.Height - 768) / 2, 768, 768), finishTex);
            }
        }

        // While a modal window is open, the focus ring is neither drawn nor driven by key
        // releases.
        if (!GUIUtility.hasModalWindow)
        {
            remoteControl.OnDraw(screen.Scale);
        }

    }

    /// <summary>
    /// Hides the carousel and cartoon, attaches a GameView that receives this view, and disables
    /// this one; OnDisable then removes any handwriting view.
    /// </summary>
    private void StartGame()
    {
        SoundPlayer.Player.Click();
        currentClips.SetActive(false);
        cartoon.gameObject.SetActive(false);
        var view = gameObject.AddComponent<GameView>();
        view.InitGameInfo(chapterId, chapterRes, this, ContentsHelper.ChapterGames);
        this.enabled = false;
    }

    /// <summary>
    /// Toggles between the normal and the enlarged showcase. The status icon and the cartoon motion
    /// switch at once, while the group rectangle eases over duration 0.05. Each step recomputes
    /// showcaseScale and rebuilds the hotspot grid, so the focus points follow the moving buttons.
    /// The finishing delegate disables the speaker hotspots when enlarged, since those buttons are
    /// not drawn then, and re-enables them at normal size.
    /// </summary>
    private void ScaleShowcase()
    {
        SoundPlayer.Player.Click();

        Rect source;
        if (showcaseNormalGroup.width == 1216)
        {
            scaleStatusTex = resources.GetTexture("crosses");
            source = new Rect(256, 0, 1536, 1536);
            cartoon.Motion(CartoonPlace.LargeCase);
        }
        else
        {
            scaleStatusTex = resources.GetTexture("plus");
            source = new Rect(0, 160.0f, 1216.0f, 1216.0f);
            cartoon.Motion(CartoonPlace.SmallCase);
        }
        EvaluateAnimation.StartEasingRect(EaseType.easeInOutSine, showcaseNormalGroup, source, 0.05f,
            delegate(Rect myValue)
            {
                showcaseNormalGroup = myValue;
                showcaseScale = showcaseNormalGroup.width / 1216;
                // Rebuilt hotspots start enabled, so the speaker flags are set only in the
                // finishing delegate below.
                remoteControl.HotspotList = SetHotspotList();
            },
            delegate()
            {
                if (showcaseNormalGroup.width == 1216)
                {
                    remoteControl[(int)HotspotEvent.ChineseSpeaker] = true;
                    remoteControl[(int)HotspotEvent.EnglishSpeaker] = true;
                }
                else
                {
                    remoteControl[(int)HotspotEvent.ChineseSpeaker] = false;
                    remoteControl[(int)HotspotEvent.EnglishSpeaker] = false;
                }
            });
    }

    /// <summary>
    /// Speaks the Chinese clip with the cartoon's BadeAndSpeak motion, then, for word cards, the
    /// English clip 1.5 seconds later; stopping the coroutine during that wait skips the English
    /// clip.
    /// </summary>
    IEnumerator SwitchingAnimation()
    {
        BadeAndSpeakChineseClip();
        if (ChapterType.WordCard == chapterType)
        {
            yield return new WaitForSeconds(1.5f);
            SpeakEnglishClip();
        }
    }

    /// <summary>
    /// The clip is looked up as "sound/chinese/" plus the card's ID, and its length is passed to
    /// the cartoon.
    /// </summary>
    private void BadeAndSpeakChineseClip()
    {
        AudioClip audioClip = chapterRes.GetObject<AudioClip>("sound/chinese/" + items[currentItemID].ID);
        SoundPlayer.Player.PlayOneShot(audioClip, true);
        cartoon.BadeAndSpeak(audioClip.length);
    }

    private void SpeakChineseClip()
    {
        AudioClip audioClip = chapterRes.GetObject<AudioClip>("sound/chinese/" + items[currentItemID].ID);
        SoundPlayer.Player.PlayOneShot(audioClip, true);
        cartoon.Speak(audioClip.length);
    }
    private void SpeakEnglishClip()
    {
        AudioClip audioClip = chapterRes.GetObject<AudioClip>("sound/english/" + items[currentItemID].ID);
        SoundPlayer.Player.PlayOneShot(audioClip, true);
        cartoon.Speak(audioClip.length);
    }

    /// <summary>
    /// Reached only from the word-card ci speaker button in OnGUI.
    /// </summary>
    private void SpeakCiClip()
    {
        AudioClip audioClip = chapterRes.GetObject<AudioClip>("sound/ci/" + items[currentItemID].ID);
        SoundPlayer.Player.PlayOneShot(audioClip, true);
        cartoon.Speak(audioClip.length);
    }

    /// <summary>
    /// Forwards to the carousel; currentItemID changes only when the carousel raises its events.
    /// </summary>
    public void Switch(int index)
    {
        currentClips.Switch(index);
    }



    /// <summary>
    /// Detaches from the recognizer and carousel events before destroying the carousel and cartoon.
    /// It then adds the time since responseTime to the chapter report and today's history and calls
    /// ChapterReportHelper.Update.
    /// </summary>
    void OnDestroy()
    {
        AdsPlugin.OnRecognizerResult -= OnRecognizerResult;
        currentClips.OnSelected -= ClipsSelected;
        currentClips.OnSwitching -= ClipsSwitching;
        currentClips.OnOverFlow -= ClipsOverFlow;
        currentClips.Destroy();
        if (cartoon)
        {
            Destroy(cartoon.gameObject);
        }
        var report = ChapterReportHelper.Find(chapterId);
        var duration = StarterHelper.Duration - responseTime;
        report.Duration += duration;
        HistoryReportHelper.Today.AddChapterHistory(chapterId, duration);
        ChapterReportHelper.Update();
    }

    /// <summary>
    /// Any disable, including the hand-over to a game or the music player, removes the handwriting
    /// view.
    /// </summary>
    void OnDisable()
    {
        Destroy(painter);
    }

    /// <summary>
    /// Re-shows what StartGame or the music button hid; the null check on currentClips covers the
    /// first enable, before InitChapterInfo has created the carousel.
    /// </summary>
    void OnEnable()
    {
        if (cartoon)
        {
            cartoon.gameObject.SetActive(true);
        }
        if (currentClips != null)
        {
            currentClips.SetActive(true);
        }
    }

    /// <summary>
    /// Start of the period not yet counted in the report; set in InitChapterInfo and moved forward
    /// on each pause.
    /// </summary>
    float responseTime;

    /// <summary>
    /// Counts the time so far when the app pauses and restarts the period, so OnDestroy adds only
    /// what came after; for example, starting at 100, pausing at 160 and destroying at 200 adds 60,
    /// then 40.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            var report = ChapterReportHelper.Find(chapterId);
            var duration = StarterHelper.Duration - responseTime;
            report.Duration += duration;
            responseTime = StarterHelper.Duration;
            HistoryReportHelper.Today.AddChapterHistory(chapterId, duration);
            ChapterReportHelper.Update();
        }
    }
}

/// <summary>
/// Moves a focus ring over a grid of hotspot centres; x is the row index and y the column index
/// into hotspotList.
/// </summary>
public class TVRemoteControl
{
    int x;

    int y;

    Hotspot[,] hotspotList;

    public TVRemoteControl(Hotspot[,] hotspotList, int defaultX, int defaultY)
    {
        this.hotspotList = hotspotList;
        x = defaultX;
        y = defaultY;
    }

    public Hotspot[,] HotspotList
    {
        get { return hotspotList; }
        set { hotspotList = value; }
    }

    /// <summary>
    /// Write-only; sets Enable on every cell carrying the id, so all copies of a repeated hotspot
    /// change together, and disabled cells are passed over when moving.
    /// </summary>
    public bool this[int id]
    {
        set
        {
            for (int h = 0; h < hotspotList.GetLength(0); h++)
            {
                for (int v = 0; v < hotspotList.GetLength(1); v++)
                {
                    if (hotspotList[h, v].ID == id)
                    {
                        hotspotList[h, v].Enable = value;
                    }
                }
            }
        }
    }

    public event System.Action<int> OnSelect;

    /// <summary>
    /// Static, so it is shared by every TVRemoteControl instance.
    /// </summary>
    public static float KeyUpTime;

    /// <summary>
    /// Overrides the centre of every cell with the id.
    /// </summary>
    public void UpdatePoint(int id, Vector2 point)
    {
        for (int h = 0; h < hotspotList.GetLength(0); h++)
        {
            for (int v = 0; v < hotspotList.GetLength(1); v++)
            {
                if (hotspotList[h, v].ID == id)
                {
                    hotspotList[h, v].Point = point;
                }
            }
        }
    }

    /// <summary>
    /// Indices must lie inside the grid, because OnDraw and CurrentId index it directly.
    /// </summary>
    public void SetIndex(int X, int Y)
    {
        x = X;
        y = Y;
    }

    /// <summary>
    /// Draws the focus ring at the current hotspot. On a key's release the arrows move to the
    /// nearest enabled hotspot with another ID in that direction and Return raises OnSelect; a
    /// release is acted on once a frame, whichever control sees it first.
    /// </summary>
    public void OnDraw(float scaleValue)
    {
        Vector2 point = hotspotList[x, y].Point;
        // The ring is 160 by 160 times scaleValue, centred on the hotspot; at scale 0.5 it is 80
        // by 80.
        GUI.DrawTexture(new Rect(point.x - 80 * scaleValue, point.y - 80 * scaleValue, 160 * scaleValue, 160 * scaleValue), Resources.Load<Texture>("Interface/focus"));

        // A release already handled at this realtime value is ignored.
        if (Event.current.type != EventType.KeyUp || KeyUpTime == Time.realtimeSinceStartup)
        {
            return;
        }
        int dx = 0, dy = 0;
        switch (Event.current.keyCode)
        {
            // Up and Down change the row, because dx is applied to x; Left and Right change the
            // column.
            case KeyCode.UpArrow: dx = -1; break;
            case KeyCode.DownArrow: dx = 1; break;
            case KeyCode.LeftArrow: dy = -1; break;
            case KeyCode.RightArrow: dy = 1; break;
            case KeyCode.Return:
                KeyUpTime = Time.realtimeSinceStartup;
                if (OnSelect != null)
                {
                    OnSelect(CurrentId);
                }
                return;
            default: return;
        }
        KeyUpTime = Time.realtimeSinceStartup;
        // Walks one way until the grid edge, with no wrap-around; if every cell on the way is
        // disabled or shares the current ID, focus stays put. For example, Right on row 0 never
        // moves, because all four cells are Return.
        for (int h = x + dx, v = y + dy; h >= 0 && h < hotspotList.GetLength(0) && v >= 0 && v < hotspotList.GetLength(1); h += dx, v += dy)
        {
            if (hotspotList[h, v].Enable && hotspotList[h, v].ID != CurrentId)
            {
                x = h;
                y = v;
                return;
            }
        }
    }

    public int CurrentId
    {
        get { return hotspotList[x, y].ID; }
    }
}

/// <summary>
/// Only the centre of the given rectangle is kept, and the focus ring is drawn there.
/// </summary>
public class Hotspot
{
    private int id;
    private Vector2 point;
    private bool enable = true;

    public Hotspot(int id, Rect position, bool enable = true)
    {
        this.id = id;
        this.point = position.center;
        this.enable = enable;
    }

    public int ID
    {
        get { return id; }
        set { id = value; }
    }
    public bool Enable
    {
        get { return enable; }
        set { enable = value; }
    }

    public Vector2 Point
    {
        get { return point; }
        set { point = value; }
    }
}
