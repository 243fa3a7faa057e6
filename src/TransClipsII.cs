using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The cards of a chapter in the showcase: RenderTexture is the shown card's picture, OnDraw
/// (inside the clips group) turns a click into OnSelected and a swipe into the next or previous
/// card. Running past either end raises OnOverFlow (left for the first) instead of switching.
/// AutoChange moves on every few seconds, counting down in Remaining.
/// </summary>
public class TransClipsII
{
    const int AutoSeconds = 5;

    public event System.Action<int> OnSelected;
    public event System.Action<int> OnSwitching;
    public event System.Action<bool> OnOverFlow;

    List<ChapterCard> items;
    Texture[] pictures;
    Texture backTex;
    bool wordCard;
    int currentIndex;
    bool back;
    float turnEnd;

    CHScreen screen = new CHScreen();
    GUIStyle backStyle;
    Vector2 pressPosition;
    bool pressed;

    bool autoChange;
    int autoRound;
    int remaining;
    bool active = true;

    public TransClipsII(CHResources chapterRes, List<ChapterCard> items, bool wordCard)
    {
        this.items = items;
        this.wordCard = wordCard;
        pictures = new Texture[items.Count];
        for (int i = 0; i < items.Count; i++)
        {
            pictures[i] = chapterRes.GetTexture("pictures/" + items[i].ID);
        }
        backTex = new LocalResources("Interface/ShowPage").GetTexture("back");
        backStyle = new GUIStyle();
        backStyle.alignment = TextAnchor.MiddleCenter;
    }

    /// <summary>
    /// The card's face; its back while turned to the back or for a moment while it turns over.
    /// </summary>
    public Texture RenderTexture
    {
        get { return back || Time.time < turnEnd ? backTex : pictures[currentIndex]; }
    }

    public string Remaining
    {
        get { return remaining.ToString(); }
    }

    public bool AutoChange
    {
        get { return autoChange; }
        set
        {
            autoChange = value;
            autoRound++;
            remaining = AutoSeconds;
            if (autoChange)
            {
                EvaluateAnimation.StartCoroutine(Counting(autoRound));
            }
        }
    }

    /// <summary>
    /// One round of the countdown; turning AutoChange off or on again starts a new round, which
    /// ends this one. The count stands still while the clips are hidden.
    /// </summary>
    IEnumerator Counting(int round)
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            if (round != autoRound)
            {
                yield break;
            }
            if (active && --remaining <= 0)
            {
                remaining = AutoSeconds;
                SwitchToNext(false);
            }
        }
    }

    /// <summary>
    /// previous true moves back one card, false on one card.
    /// </summary>
    public void SwitchToNext(bool previous)
    {
        int index = currentIndex + (previous ? -1 : 1);
        if (index < 0 || index >= items.Count)
        {
            AutoChange = false;
            OnOverFlow(index < 0);
            return;
        }
        Switch(index);
    }

    public void Switch(int index)
    {
        currentIndex = index;
        back = false;
        remaining = AutoSeconds;
        SwitchingAnimation();
        OnSwitching(index);
        OnSelected(index);
    }

    public void SwitchingAnimation()
    {
        turnEnd = Time.time + 0.2f;
    }

    public void SwitchToBack()
    {
        back = true;
    }

    public void OnDraw()
    {
        screen.Recalc();
        Rect area = screen.CanvasRectNonScale(0, 0, 918, 825);
        // The back of a word card shows its character, for copying it on the handwriting board.
        if (back && wordCard)
        {
            backStyle.fontSize = screen.FontSizeNonScale(500);
            GUI.Label(area, items[currentIndex].Chinese, backStyle);
        }
        Event e = Event.current;
        if (e.type == EventType.MouseDown)
        {
            pressed = area.Contains(e.mousePosition);
            pressPosition = e.mousePosition;
        }
        else if (e.type == EventType.MouseUp && pressed)
        {
            pressed = false;
            float distance = e.mousePosition.x - pressPosition.x;
            if (Mathf.Abs(distance) > area.width / 10)
            {
                SwitchToNext(distance > 0);
            }
            else if (area.Contains(e.mousePosition))
            {
                SwitchingAnimation();
                OnSelected(currentIndex);
            }
        }
    }

    public void SetActive(bool active)
    {
        this.active = active;
    }

    public void Destroy()
    {
        AutoChange = false;
    }
}
