using System;
using UnityEngine;

public enum ORIENTATION
{
    HORIZONTAL
}

/// <summary>
/// Pages the size of the group rect laid side by side. A drag or AutoMotion slides them and
/// settles on a page; a press released without a drag is a click.
/// </summary>
public class PageScroller
{
    public event Action OnViewPage;
    public event Action<int> OnFinishSwitch;
    public event Action OnClick;

    private int pageCount;
    private int currentPage;

    // The scroll position in pages: 0 shows the first page, 1 the second.
    private float offset;

    private bool pressed;
    private bool dragged;
    private bool switching;
    private float pressPosition;
    private float pressOffset;

    public PageScroller(ORIENTATION orientation, int pageCount)
    {
        this.pageCount = pageCount;
    }

    /// <summary>
    /// Only an active scroller takes presses.
    /// </summary>
    public void OnDraw(Rect groupRect, bool active)
    {
        Event e = Event.current;
        float position = e.mousePosition.x;
        float size = groupRect.width;
        bool clicked = false;

        // A release that another control used ends the press with no click.
        if (e.rawType == EventType.MouseUp && e.type == EventType.Used)
        {
            pressed = false;
        }

        switch (e.type)
        {
            case EventType.MouseDown:
                // Presses under a modal window or during a slide are left alone.
                pressed = active && groupRect.Contains(e.mousePosition) && !switching && !GUIUtility.hasModalWindow;
                if (pressed)
                {
                    dragged = false;
                    pressPosition = position;
                    pressOffset = offset;
                }
                break;
            case EventType.MouseDrag:
                // A move of more than 2% of a page makes the press a drag; the pages follow it,
                // at most a quarter page past either end.
                if (pressed && (dragged || Mathf.Abs(position - pressPosition) > size * 0.02f))
                {
                    dragged = true;
                    offset = Mathf.Clamp(pressOffset - (position - pressPosition) / size, -0.25f, pageCount - 0.75f);
                }
                break;
            case EventType.MouseUp:
                if (pressed)
                {
                    pressed = false;
                    if (dragged)
                    {
                        // A drag of more than 10% of a page goes on to the page it moved towards.
                        int page = offset > currentPage ? Mathf.CeilToInt(offset - 0.1f) : Mathf.FloorToInt(offset + 0.1f);
                        SwitchTo(Mathf.Clamp(page, 0, pageCount - 1));
                    }
                    else
                    {
                        clicked = true;
                    }
                }
                break;
        }

        GUI.BeginGroup(groupRect);
        GUI.BeginGroup(new Rect(-offset * size, 0, size * pageCount, groupRect.height));

        if (OnViewPage != null)
        {
            OnViewPage();
        }

        // Raised inside the pages' group, so Event.current.mousePosition is in page coordinates.
        if (clicked && OnClick != null)
        {
            OnClick();
        }

        GUI.EndGroup();
        GUI.EndGroup();
    }

    /// <summary>
    /// Slides to the next or the previous page, if there is one.
    /// </summary>
    public void AutoMotion(bool next)
    {
        int page = currentPage + (next ? 1 : -1);
        if (!switching && page >= 0 && page < pageCount)
        {
            SwitchTo(page);
        }
    }

    private void SwitchTo(int page)
    {
        switching = true;
        EvaluateAnimation.StartEasing(EaseType.easeInOutSine, offset, page, 0.1f, (myValue) =>
        {
            offset = myValue;
        }, () =>
        {
            offset = page;
            currentPage = page;
            switching = false;
            if (OnFinishSwitch != null)
            {
                OnFinishSwitch(page);
            }
        });
    }
}
