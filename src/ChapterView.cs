using UnityEngine;
using com.SoltaTra.Model;

/// <summary>
/// The home screen: the toolbar (HomeView) over the chapter menu, one ChapterMainView per
/// ChapterType, with the bubbles and fish behind. The front view sits at x 0; the others are slid
/// aside, one to each edge, so that their title tabs show.
/// </summary>
public class ChapterView : MonoBehaviour
{
    private HomeView homeView;
    private ChapterMainView[] chapterMainViews;
    private float[] offsets;
    private int current;

    void Start()
    {
        homeView = new HomeView(this);
        chapterMainViews = new ChapterMainView[3];
        offsets = new float[3];
        for (int i = 0; i < chapterMainViews.Length; i++)
        {
            chapterMainViews[i] = new ChapterMainView(this, (ChapterType)i, i == current);
            offsets[i] = Offset(i, current);
        }

        gameObject.AddComponent<BubbleFishController>().Mode(false);
    }

    /// <summary>
    /// The next type's view goes right, its title tab at the right edge of the design area; the
    /// other goes left past its grid, so that it shows its right tab at the left edge. Both tabs
    /// stay clear of the front view's previous and next buttons.
    /// </summary>
    private float Offset(int index, int front)
    {
        if (index == front)
        {
            return 0;
        }
        return index == (front + 1) % chapterMainViews.Length ? 1620 : -1615;
    }

    public void SwitchCardsView(int type)
    {
        if (type == current)
        {
            return;
        }
        SoundPlayer.Player.Click();
        current = type;
        chapterMainViews[type].CheckInit();

        float[] from = (float[])offsets.Clone();
        EvaluateAnimation.StartEasing(EaseType.easeInOutSine, 0, 1, 0.05f, (myValue) =>
        {
            for (int i = 0; i < offsets.Length; i++)
            {
                offsets[i] = Mathf.Lerp(from[i], Offset(i, type), myValue);
            }
        }, null);
    }

    /// <summary>
    /// Background music starts whenever the menu comes back with the switch on and no music
    /// playing.
    /// </summary>
    void OnEnable()
    {
        if (ConfigHelper.BackgroundMusicSwitch == "1" && !SoundPlayer.Player.musicAudio.isPlaying)
        {
            SoundPlayer.Player.Play(new LocalResources("Interface/Menu").GetObject<AudioClip>("BGM"), true);
        }
    }

    /// <summary>
    /// The toolbar goes first, so that a click that closes its setting bar reaches no card below.
    /// The front view is drawn last, over the tabs of the others.
    /// </summary>
    void OnGUI()
    {
        GUI.skin.font = StarterHelper.Font;
        homeView.OnDraw();

        float scale = Screen.height / 1536f;
        for (int i = 0; i < chapterMainViews.Length; i++)
        {
            if (i != current)
            {
                chapterMainViews[i].OnDraw(new Rect(offsets[i] * scale, 0, Screen.width, Screen.height));
            }
        }
        chapterMainViews[current].OnDraw(new Rect(offsets[current] * scale, 0, Screen.width, Screen.height));
    }

    void OnDestroy()
    {
        for (int i = 0; i < chapterMainViews.Length; i++)
        {
            chapterMainViews[i].DisposeAssets();
        }
    }
}
