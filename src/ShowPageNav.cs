using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The chapter's cards as thumbnails over the card page, the shown one framed. A pick shows that
/// card on the page; a click anywhere else just closes the navigator.
/// </summary>
public class ShowPageNav : MonoBehaviour
{
    CHScreen screen;
    Texture blackTex, frameTex;
    Texture[] thumbs = new Texture[0];
    int currentItemID;

    void Awake()
    {
        screen = new CHScreen();
        blackTex = new LocalResources("Interface").GetTexture("bottom");
        frameTex = new LocalResources("Interface/ShowPage").GetTexture("showcase");
    }

    public void InitItems(CHResources chapterRes, int currentItemID)
    {
        this.currentItemID = currentItemID;
        List<ChapterCard> items = JsonMapper.ToObject<List<ChapterCard>>(chapterRes.GetObject<TextAsset>("List").text);
        thumbs = new Texture[items.Count];
        for (int i = 0; i < items.Count; i++)
        {
            thumbs[i] = chapterRes.GetTexture("pictures/" + items[i].ID);
        }
    }

    void OnGUI()
    {
        // Drawn over the card page, which then gets no mouse event of its own.
        GUI.depth = 5;
        screen.Recalc();
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackTex);
        for (int i = 0; i < thumbs.Length; i++)
        {
            Rect rect = screen.DesignRect(124 + 300 * (i % 6), 124 + 300 * (i / 6), 256, 256);
            if (i == currentItemID)
            {
                GUI.DrawTexture(new Rect(rect.x - rect.width / 16, rect.y - rect.height / 16, rect.width * 9 / 8, rect.height * 9 / 8), frameTex);
            }
            GUI.DrawTexture(rect, thumbs[i]);
            if (GUI.Button(rect, string.Empty, GUIStyle.none))
            {
                SoundPlayer.Player.Click();
                GetComponent<ShowPageView>().Switch(i);
                Destroy(this);
            }
        }
        if (Event.current.type == EventType.MouseUp)
        {
            Destroy(this);
        }
        if (Event.current.type == EventType.MouseDown || Event.current.type == EventType.MouseUp)
        {
            Event.current.Use();
        }
    }
}
