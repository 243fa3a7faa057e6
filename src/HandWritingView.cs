/*
 * Handwriting board. Update turns mouse drags into strokes that are painted onto a texture and
 * recorded as normalized segments. OnGUI draws the board, the colour swatches and a tool bar that
 * clears, replays, saves, shows tips or toggles an enlarged layout. Save writes the stroke list to
 * a file with BinaryFormatter; in History mode, Read loads a file and the Playback coroutine
 * redraws it, while swipes and the delete button move through or remove saved files. The tool
 * field sets the mode for both Update and OnGUI, and Clear creates the stroke list, so SetTarget
 * must run before the first stroke.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using com.SoltaTra.Model;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class HandWritingView : MonoBehaviour
{
    LocalResources resources;
    BrushTool brush = new BrushTool();
    Texture2D baseTexture;
    Vector2 dragStart;
    Vector2 dragEnd;
    Vector2 preDrag;
    Rect imgRect;
    Rect rawRect;
    Rect leaveRect;

    CHScreen screen;
    Tool tool;
    Tool lastTool;

    string saveFolder;
    /// <summary>
    /// Index of the stroke being drawn in lineFrames. Clear sets it to -1 so that the first press
    /// raises it to 0.
    /// </summary>
    int lineIndex;
    List<Stroke> lineFrames;

    /// <summary>
    /// True while the Playback coroutine runs; Clear, Read and the replay button reset it whenever
    /// they stop the coroutine by name.
    /// </summary>
    bool playbacking;

    Rect toolsGroup;
    Texture[] toolsTexs;
    Rect[] toolsRects;
    Texture[] tipsTexs;
    Rect[] tipsRects;
    Texture[] colorTexs;
    Rect[] colorRects;

    Rect blackboardRect;
    Texture blackboardTex;
    GUIStyle favoriteStyle;
    /// <summary>
    /// Number of saved writings, refreshed from favoritePaths.Count after deletes, saves and reads
    /// of missing files. The favourites button is drawn only while it is above zero.
    /// </summary>
    int favoriteCount;
    Rect favoriteRect;
    Rect deleteRect;
    GUIStyle deleteStyle;
    /// <summary>
    /// Shared by the save and delete animations, so that neither can start while the other is
    /// running.
    /// </summary>
    bool isAnima;
    GUIStyle pencilStyle;
    GUIStyle labelStyle;
    Rect labelRect;

    int favoriteIndex;
    List<string> favoritePaths;
    GUIEvent mouseDrag;
    Texture explainTex;

    /// <summary>
    /// Scale from the 948 × 1024 design panel to the on-screen group; RecalcRect multiplies every
    /// layout rect by it.
    /// </summary>
    float groupScale;

    bool copy;
    public bool Copy
    {
        get { return copy; }
    }
    Rect group;

    public Action<bool> OnCopy;

    void Awake()
    {
        // Saved writings go in a folder under the persistent data path, named by the MD5 hash of a
        // fixed string.
        saveFolder = CHPath.PersistentDataFilePath + Md5Hash.GetMd5Hash("HandWriting3_0") + "/";
        IOHandle.CreateDirectory(saveFolder);

        resources = new LocalResources("Painter");
        blackboardTex = resources.GetTexture("blackboard");
        toolsTexs = resources.LoadAll<Texture>("tools");
        colorTexs = resources.LoadAll<Texture>("colors");

        favoriteStyle = new GUIStyle();
        favoriteStyle.normal.background = resources.GetTexture2D("favorite");
        favoriteStyle.normal.textColor = Color.white;
        favoriteStyle.alignment = TextAnchor.MiddleCenter;
        deleteStyle = new GUIStyle();
        deleteStyle.normal.background = resources.GetTexture2D("delete");
        labelStyle = new GUIStyle();
        labelStyle.normal.textColor = Color.white;
        labelStyle.alignment = TextAnchor.MiddleRight;
        pencilStyle = new GUIStyle();
        pencilStyle.normal.background = resources.GetTexture2D("pencil");

        screen = new CHScreen();
        // RecalcRect sizes its arrays from toolsTexs and colorTexs and sets favoriteStyle's font
        // size, so it must come after they are loaded.
        RecalcRect();

        mouseDrag = new GUIEvent();
        mouseDrag.OnDrag += OnDrag;
    }

    public void SetTarget(int chapterId, int itemId)
    {
        Clear();

        favoritePaths = HandWritingHelper.FindWords(chapterId, itemId.ToString());
        favoriteCount = favoritePaths.Count;
    }

    void OnDrag(GestureDirection direction)
    {
        // A right swipe steps back to the previous writing and a left swipe steps forward; both
        // stop at the ends of the list.
        if (direction == GestureDirection.Right)
        {
            if (favoriteIndex <= 0) return;

            --favoriteIndex;
            LeaveAnima(true);
            return;
        }

        if (direction == GestureDirection.Left)
        {
            if (favoriteIndex >= favoriteCount - 1) return;

            ++favoriteIndex;
            LeaveAnima(false);
        }
    }

    void LeaveAnima(bool right)
    {
        // Slides the shown writing 866 units right or left by moving leaveRect. It then reads the
        // writing at the already updated favoriteIndex and puts leaveRect back at its origin.
        EvaluateAnimation.StartEasing(EaseType.easeOutBack, 0, right ? 866 : -866, 0.02f, (myValue) =>
        {
            leaveRect = ScaleRect(screen.CanvasRectNonScale(myValue, 0, 866, 750), groupScale);

        }, () =>
        {
            if (right)
            {
                Read(favoritePaths[favoriteIndex]);
            }
            else
            {
                Read(favoritePaths[favoriteIndex]);
            }

            leaveRect = ScaleRect(screen.CanvasRectNonScale(0, 0, 866, 750), groupScale);
        });
    }

    void RecalcRect(bool fullscreen = false)
    {
        group = screen.DesignRect(1100, 166, 948, 1024);

        if(fullscreen)
        {
            // Fullscreen fits the 1024-high panel into 1300 design units, a scale of about 1.27,
            // and centres the scaled width on the 2048-wide canvas: (2048 - 948 × 1.27) / 2 ≈ 422.
            groupScale = 1300f / 1024;
            group = screen.DesignRect((2048 - 948 * groupScale) / 2, 10, 948 * groupScale, 1300);
        }
        else
        {
            // Otherwise the scale is the width from the panel's left edge to the screen's right
            // edge divided by the panel width, and the scaled panel is centred vertically in the
            // 1536 height less 140.
            groupScale = (Screen.width - group.x) / group.width;
            group = screen.DesignRect(1100, (1536 - 1024 * groupScale - 140) / 2, 948 * groupScale, 1024 * groupScale);
        }
        
        toolsGroup = ScaleRect(screen.CanvasRectNonScale(0, 0, 948, 280), groupScale);
        blackboardRect = ScaleRect(screen.CanvasRectNonScale(0, 190, 948, 824), groupScale);
        rawRect = ScaleRect(screen.CanvasRectNonScale(40, 218, 866, 750), groupScale);
        imgRect = rawRect;

        // The texture is created once, at the size of the first layout's drawing area. Later
        // calls, such as the fullscreen toggle, keep it and change only the rect it is drawn into.
        if (!baseTexture)
            baseTexture = new Texture2D((int)imgRect.width, (int)imgRect.height);

        toolsRects = new Rect[toolsTexs.Length];
        for (int i = 0; i < toolsRects.Length; i++)
        {
            // Tool buttons run right to left in 128-unit steps, so button 0 sits at x 820 and
            // button 1 at x 692.
            toolsRects[i] = ScaleRect(screen.CanvasRectNonScale(948 - 128 * i - 128, 76, 128, 128), groupScale);
        }

        tipsRects = new Rect[toolsTexs.Length];
        for (int i = 0; i < toolsTexs.Length; i++)
        {
            if (i % 2 == 0)
                tipsRects[i] = ScaleRect(screen.CanvasRectNonScale(948 - 128 * i - 150, 0, 200, 100), groupScale);
            else
                tipsRects[i] = ScaleRect(screen.CanvasRectNonScale(948 - 128 * i - 150, 180, 200, 100), groupScale);
        }

        colorRects = new Rect[colorTexs.Length];
        for (int i = 0; i < colorTexs.Length; i++)
        {
            colorRects[i] = ScaleRect(screen.CanvasRectNonScale(948 - 80 * i - 120, 884, 80, 80), groupScale);
        }

        favoriteRect = ScaleRect(screen.CanvasRectNonScale(24, 855, 128, 128), groupScale);
        favoriteStyle.fontSize = screen.FontSizeNonScale(Mathf.RoundToInt(42 * groupScale));

        deleteRect = ScaleRect(screen.CanvasRectNonScale(800, 855, 128, 128), groupScale);

        labelRect = ScaleRect(screen.CanvasRectNonScale(760, 194, 128, 128), groupScale);
        labelStyle.fontSize = screen.FontSizeNonScale(Mathf.RoundToInt(50 * groupScale));

        leaveRect = ScaleRect(screen.CanvasRectNonScale(0, 0, 866, 750), groupScale);
    }

    void Update()
    {
        if (tool != Tool.Brush) return;

        Vector2 mousePosition = Input.mousePosition;
        // Builds the drawing area in screen space: imgRect is relative to the GUI group, so the
        // group offset is added. The mouse y is flipped because Input counts from the bottom and
        // GUI from the top.
        Rect rect = new Rect(imgRect.x + group.x, imgRect.y + group.y, imgRect.width, imgRect.height);
        mousePosition.y = Screen.height - mousePosition.y;

        if (Input.GetMouseButtonDown(0))
        {
            // A press on a colour swatch (in group space, on the board) picks a colour only.
            Vector2 groupPosition = mousePosition - new Vector2(group.x, group.y);
            if (rect.Contains(mousePosition) && !Array.Exists(colorRects, r => r.Contains(groupPosition)))
            {
                // Each press opens a new stroke holding a new BrushTool built from the current
                // colour, hardness and width.
                ++lineIndex;
                lineFrames.Add(new Stroke()
                {
                    Brush = new BrushTool() { Color = new SerializableColor(brush.Color), hardness = brush.hardness, width = brush.width },
                    Segments = new List<StrokeSegment>()
                });
                dragStart = mousePosition - new Vector2(rect.x, rect.y);
                // Stored with y measured up from the bottom edge of the area.
                dragStart.y = rect.height - dragStart.y;
            }
            else
            {
                // A zero dragStart means no stroke is in progress, so a hold or release that began
                // outside the area is ignored.
                dragStart = Vector2.zero;
            }
        }
        if (Input.GetMouseButton(0))
        {
            if (dragStart == Vector2.zero) return;

            dragEnd = mousePosition - new Vector2(rect.x, rect.y);
            dragEnd.x = Mathf.Clamp(dragEnd.x, 0, rect.width);
            dragEnd.y = rect.height - Mathf.Clamp(dragEnd.y, 0, rect.height);

            // A segment is added only after the pointer has moved more than 5 units (distance
            // divided by screen.Scale) from the last painted point.
            if (Vector2.Distance(preDrag, dragEnd) / screen.Scale > 5)
            {
                // Points are normalized to the area: x 433 in an 866-wide area gives 0.5. After a
                // release preDrag is zero, so a stroke's first segment has a zero previous point,
                // which Brush turns into a single dot at the current point.
                var point = new Vector2(dragEnd.x / rect.width, dragEnd.y / rect.height);
                var previousPoint = new Vector2(preDrag.x / rect.width, preDrag.y / rect.height);
                Brush(point, previousPoint, brush);
                lineFrames[lineIndex].Segments.Add(new StrokeSegment() { Start = point, End = previousPoint });
                preDrag = dragEnd;
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (dragStart == Vector2.zero) return;
            dragStart = Vector2.zero;
            dragEnd = Vector2.zero;
            preDrag = dragEnd;
        }
    }

    void OnGUI()
    {
        screen.Recalc();

        GUI.BeginGroup(group);

        if (!Copy)
        {
            GUI.DrawTexture(blackboardRect, blackboardTex);
        }
        else
        {
            GUI.color = new Color(1, 1, 1, 0.6f);
            GUI.DrawTexture(blackboardRect, blackboardTex);
            GUI.color = Color.white;
        }

        if (tool == Tool.Brush)
        {
            GUI.DrawTexture(imgRect, baseTexture);

            for (int i = 0; i < colorTexs.Length; i++)
            {
                GUI.DrawTexture(colorRects[i], colorTexs[i]);
            }
            if (Event.current.type == EventType.MouseDown)
            {
                for (int i = 0; i < colorRects.Length; i++)
                {
                    if (colorRects[i].Contains(Event.current.mousePosition))
                    {
                        SoundPlayer.Player.Click();
                        // Swatches 0 to 2 set white and two fixed colours; any further swatch is
                        // drawn but sets nothing.
                        switch (i)
                        {
                            case 0: brush.Color = new SerializableColor(new Color(1, 1, 1)); break;
                            case 1: brush.Color = new SerializableColor(new Color(0.9686f, 0.58f, 0.1137f)); break;
                            case 2: brush.Color = new SerializableColor(new Color(0.647f, 0.796f, 0.0196f)); break;
                            default: break;
                        }
                        break;
                    }
                }
            }

            // Opening the favourites shows the first saved writing, switches to History and swaps
            // in grey eraser and save icons. Those two buttons do nothing outside Brush mode.
            if (favoriteCount > 0 && GUI.Button(favoriteRect, favoriteCount.ToString(), favoriteStyle))
            {
                SoundPlayer.Player.Click();
                favoriteIndex = 0;
                Read(favoritePaths[favoriteIndex]);
                tool = Tool.History;
                toolsTexs[2] = resources.GetTexture("2erasergray");
                toolsTexs[4] = resources.GetTexture("4savegray");
            }
        }
        else if (tool == Tool.History)
        {
            // The group is clipped to imgRect, which keeps the sliding leaveRect from drawing
            // outside the drawing area.
            GUI.BeginGroup(imgRect);
            GUI.DrawTexture(leaveRect, baseTexture);
            GUI.EndGroup();
            GUI.Label(labelRect, string.Format("{0}/{1}", (favoriteIndex + 1), favoriteCount), labelStyle);
            if (GUI.Button(favoriteRect, "", pencilStyle))
            {
                Clear();
                SoundPlayer.Player.Click();
            }
            if (GUI.Button(deleteRect, "", deleteStyle))
            {
                DeleteAnima();
                SoundPlayer.Player.Click();
            }

            // Called on every GUI event; the OnDrag handler hooked in Awake receives the swipe
            // directions.
            mouseDrag.Drag();
        }
        else if (tool == Tool.Tips)
        {
            GUI.DrawTexture(imgRect, explainTex, ScaleMode.StretchToFill);
            if (Event.current.type == EventType.MouseDown)
            {
                // Using the press here makes the tool loop below see it as used, so the tap that
                // closes the tips does not also press a tool.
                Event.current.Use();
                tool = lastTool;
            }
        }

        GUI.BeginGroup(toolsGroup);
        for (int i = 0; i < toolsRects.Length; i++)
        {
            GUI.DrawTexture(toolsRects[i], toolsTexs[i]);
        }
        if (Event.current.type == EventType.MouseDown)
        {
            for (int i = 0; i < toolsRects.Length; i++)
            {
                if (toolsRects[i].Contains(Event.current.mousePosition))
                {
                    switch (i)
                    {
                        case 0:
                            {
                                SoundPlayer.Player.Click();
                                Destroy(this);
                                break;
                            }
                        case 1:
                            {
                                SoundPlayer.Player.Click();
                                lastTool = tool;
                                tool = Tool.Tips;
                                explainTex = resources.GetTexture("explain");
                                tipsTexs = resources.LoadAll<Texture>("toolstips");
                                break;
                            }
                        case 2:
                            {
                                if (tool == Tool.Brush)
                                {
                                    SoundPlayer.Player.Click();
                                    Clear();
                                }
                                break;
                            }
                        case 3:
                            {
                                SoundPlayer.Player.Click();
                                if (playbacking)
                                {
                                    // Stopping a replay early first redraws every stroke at once,
                                    // so the full writing is shown.
                                    Brush();
                                    StopCoroutine("Playback");
                                    playbacking = false;
                                }
                                else
                                {
                                    StartCoroutine("Playback");
                                }
                                break;
                            }
                        case 4:
                            {
                                if (tool == Tool.Brush)
                                {
                                    SoundPlayer.Player.Click();
                                    Save();
                                }
                                break;
                            }
                        case 5:
                            {
                                SoundPlayer.Player.Click();
                                // Switches between the normal and fullscreen layouts and passes
                                // the new state to the OnCopy listener.
                                copy = !copy;
                                RecalcRect(copy);

                                if (OnCopy != null)
                                    OnCopy(copy);
                                break;
                            }
                        default: break;
                    }
                    break;
                }
            }
        }
        // tipsTexs, loaded when the tips tool is chosen, must hold at least as many textures as
        // there are tool buttons.
        if (tool == Tool.Tips)
        {
            for (int i = 0; i < tipsRects.Length; i++)
            {
                GUI.DrawTexture(tipsRects[i], tipsTexs[i]);
            }
        }
        GUI.EndGroup();

        // Any press, on or off the board, is marked used here, so later GUI code in this event
        // does not act on it.
        if (Event.current.type == EventType.MouseDown)
            Event.current.Use();

        GUI.EndGroup();
    }

    Rect ScaleRect(Rect source, float scaleValue)
    {
        // Scales position and size alike: (40, 218, 866, 750) at 1.25 becomes (50, 272.5, 1082.5,
        // 937.5).
        return new Rect(source.xMin * scaleValue, source.yMin * scaleValue, source.width * scaleValue, source.height * scaleValue);
    }

    void Clear()
    {
        if (playbacking)
        {
            StopCoroutine("Playback");
            playbacking = false;
        }

        tool = Tool.Brush;
        toolsTexs[2] = resources.GetTexture("tools/2eraser");
        toolsTexs[4] = resources.GetTexture("tools/4save");

        // Wipes the texture to transparent and uploads it before the stroke list is replaced.
        Drawing.Restore(Color.clear, baseTexture);
        baseTexture.Apply();

        lineIndex = -1;
        lineFrames = new List<Stroke>();
    }

    void Save()
    {
        if (lineFrames.Count == 0)
        {
            SDKEvents.InfoTipsHandle("先写点东西吧！");
            return;
        }

        // The current tick count names the file, and the same string is the entry added to
        // favoritePaths.
        string fileName = DateTime.Now.Ticks.ToString();

        FileStream fs = new FileStream(saveFolder + fileName, FileMode.Create);

        BinaryFormatter bf = new BinaryFormatter();
        try
        {
            bf.Serialize(fs, lineFrames);
            // Only a writing that was saved is listed, and only then is the board cleared.
            favoritePaths.Add(fileName);
            HandWritingHelper.Update();
            SaveAnima();
        }
        catch (SerializationException e)
        {
            Debug.Log("Failed to serialize. Reason: " + e.Message);
            throw;
        }
        finally
        {
            fs.Close();
        }
    }

    void DeleteAnima()
    {
        if (isAnima) return;
        isAnima = true;

        // The writing shrinks toward a 128-unit square at (760, 637) in drawing-area units before
        // its file is removed.
        var dstRect = ScaleRect(screen.CanvasRectNonScale(760, 637, 128, 128), groupScale);
        EvaluateAnimation.StartEasingRect(EaseType.easeInBack, leaveRect, dstRect, 0.02f, (myValue) =>
        {
            leaveRect = myValue;

        }, () =>
        {
            IOHandle.Delete(saveFolder + favoritePaths[favoriteIndex]);
            favoritePaths.Remove(favoritePaths[favoriteIndex]);
            HandWritingHelper.Update();
            favoriteCount = favoritePaths.Count;
            // With nothing left the board returns to Brush mode. Otherwise, if the last entry was
            // removed, the index steps back: with 3 writings and index 2 deleted, the count
            // becomes 2, equal to the index, so index 1 is shown.
            if (favoriteCount == 0)
            {
                Clear();
                dragStart = Vector2.zero;
                dragEnd = Vector2.zero;
            }
            else
            {
                if (favoriteCount == favoriteIndex)
                {
                    --favoriteIndex;
                }
                Read(favoritePaths[favoriteIndex]);
            }

            isAnima = false;
            leaveRect = ScaleRect(screen.CanvasRectNonScale(0, 0, 866, 750), groupScale);
        });
    }

    void SaveAnima()
    {
        if (isAnima) return;
        isAnima = true;

        // Shrinks the drawing into the favourites button. At the end the rect returns to rawRect,
        // the count on the button is refreshed, and Clear empties the board.
        EvaluateAnimation.StartEasingRect(EaseType.easeInBack, imgRect, favoriteRect, 0.02f, (myValue) =>
        {
            imgRect = myValue;

        }, () =>
        {
            isAnima = false;
            imgRect = rawRect;
            favoriteCount = favoritePaths.Count;
            Clear();
        });
    }

    void Read(string fileName)
    {
        if (playbacking)
        {
            StopCoroutine("Playback");
            playbacking = false;
        }

        if (IOHandle.Exists(saveFolder + fileName))
        {
            FileStream fs = new FileStream(saveFolder + fileName, FileMode.Open);
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                lineFrames = (List<Stroke>)bf.Deserialize(fs);
                lineIndex = lineFrames.Count - 1;
                // Started by name so that StopCoroutine("Playback") in Clear, Read and the replay
                // button can stop it.
                StartCoroutine("Playback");
            }
            catch (SerializationException e)
            {
                Debug.Log("Failed to deserialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                fs.Close();
            }
        }
        else
        {
            favoritePaths.Remove(fileName);
            favoriteCount = favoritePaths.Count;
        }
    }

    void Brush(Vector2 p1, Vector2 p2, BrushTool brush)
    {
        // A zero end point, as on a stroke's first segment, paints a dot at p1.
        if (p2 == Vector2.zero) p2 = p1;
        // Width and hardness are multiplied by screen.Scale, and the texture is uploaded after
        // every segment.
        Drawing.PaintLine(p1, p2, brush.width * screen.Scale, brush.Color, brush.hardness * screen.Scale, baseTexture);
        baseTexture.Apply();
    }

    /// <summary>
    /// Repaints all recorded strokes in one pass and uploads the texture once. It is used to show
    /// the finished writing when a replay is cut short.
    /// </summary>
    void Brush()
    {
        Drawing.Restore(Color.clear, baseTexture);
        for (int i = 0; i < lineFrames.Count; i++)
        {
            var line = lineFrames[i];
            for (int j = 0; j < line.Segments.Count; j++)
            {
                var brush = line.Brush;
                Vector2 p1 = line.Segments[j].Start;
                Vector2 p2 = line.Segments[j].End;
                if (p2 == Vector2.zero) p2 = p1;
                Drawing.PaintLine(p1, p2, brush.width * screen.Scale, brush.Color, brush.hardness * screen.Scale, baseTexture);
            }
        }
        baseTexture.Apply();
    }

    IEnumerator Playback()
    {
        // Starts from a cleared texture, pauses 0.25 s before each stroke and paints one segment
        // per frame. The coroutine clears playbacking itself only if it runs to the end.
        Drawing.Restore(Color.clear, baseTexture);
        baseTexture.Apply();
        playbacking = true;
        for (int i = 0; i < lineFrames.Count; i++)
        {
            yield return new WaitForSeconds(0.25f);
            var line = lineFrames[i];
            for (int j = 0; j < line.Segments.Count; j++)
            {
                Brush(line.Segments[j].Start, line.Segments[j].End, line.Brush);
                yield return null;
            }
        }
        playbacking = false;
    }
}
