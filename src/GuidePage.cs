/*
 * Plays an intro sequence. Start queues the object's animation clips in index order and swaps the
 * sprite texture from a frame table, while ISpeak runs alongside to play the voice clip and
 * advance the caption that OnGUI draws. When the sequence ends, or on any mouse press, EndAnima
 * fades in an overlay. At the end of the fade it stops the audio, then hands control to OnClose
 * or, if there is none, adds a ChapterView (and possibly an update dialog) to the main camera, and
 * finally destroys the object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuidePage : MonoBehaviour
{
    CHScreen screen;
    GUIStyle introStyle;
    string[] introText = { "大家好我叫诸葛小明，我是软件精灵。\r\nHello everybody，my name is Zhuge xiaoming.I am software wizard.", "我将陪伴大家度过一段快乐的时光\r\nI will accompany you to spend a happy time", "并一起学习一些有趣的知识。 \r\nand learn some interesting knowledge." };
    /// <summary>
    /// -1 hides the caption; ISpeak raises it to 0, 1 and 2 to pick the entries of introText.
    /// </summary>
    int introIndex = -1;

    /// <summary>
    /// One row per animation clip, read by clip index: first texture number, last texture number,
    /// and mode (0 plays the range in order, anything else picks frames at random). There must be
    /// at least as many rows as clips.
    /// </summary>
    int[,] frames = new int[,] { 
        { 0, 18, 0 }, 
        { 19, 19, 0 }, 
        { 20, 20, 0 }, 
        { 21, 21, 0 }, 
        { 22, 22, 0 }, 
        { 23, 23, 0 }, 
        { 24, 24, 0 }, 
        { 25, 50, 0 }, 
        { 61, 64, 1 }, 
        { 51, 54, 0 }, 
        { 65, 68, 1 }, 
        { 69, 72, 0 }, 
        { 61, 64, 1 }, 
        { 55, 57, 0 }, 
        { 58, 60, 1 } 
    };

    public event Action OnClose;

    IEnumerator Start()
    {
        screen = new CHScreen();
        introStyle = new GUIStyle();
        introStyle.alignment = TextAnchor.MiddleCenter;
        introStyle.normal.textColor = Color.white;

        var camera = gameObject.GetComponentInChildren<Camera>();
        // Fixes the visible width: an orthographic camera shows 2 × size × aspect units across, so
        // the width is 20.48 units at any aspect ratio.
        camera.orthographicSize = 10.24f / camera.aspect;

        var resources = new LocalResources("Contents/GuidePage/AnimaPictures");

        var xiaoming = gameObject.transform.FindChild("SelfIntro/xiaoming/zhugexiaoming");

        var selfIntro = gameObject.transform.FindChild("SelfIntro");
        var anima = selfIntro.GetComponent<Animation>();

        StartCoroutine(ISpeak());
        for (int i = 0; i < anima.GetClipCount(); i++)
        {
            var state = anima.PlayQueued(i.ToString());

            if (frames[i, 2] == 0)
            {
                // Spreads the clip's length evenly over its frames. Row {0, 18, 0} has 19 frames,
                // so each one shows for length / 19 seconds.
                float averageTime = state.length / (frames[i, 1] - frames[i, 0] + 1);
                for (int j = frames[i, 0]; j < frames[i, 1] + 1; j++)
                {
                    // Texture names are the frame number padded to two digits, so 5 gives "05".
                    xiaoming.GetComponent<Renderer>().material.mainTexture = resources.GetTexture(j.ToString("D2"));
                    yield return new WaitForSeconds(averageTime);
                }
            }
            else
            {
                float elapsedTime = 0;
                var remainingIndexs = new List<int>();

                // Shows each frame of the range once in random order and refills the pool when it
                // empties, at 0.1 s per frame, until the clip's length is used up or its state no
                // longer exists.
                while (state && elapsedTime < state.length)
                {
                    if (remainingIndexs.Count == 0)
                    {
                        for (int j = frames[i, 0]; j < frames[i, 1] + 1; j++)
                        {
                            remainingIndexs.Add(j);
                        }
                    }

                    var frame = remainingIndexs[UnityEngine.Random.Range(0, remainingIndexs.Count)];
                    xiaoming.GetComponent<Renderer>().material.mainTexture = resources.GetTexture(frame.ToString("D2"));
                    remainingIndexs.Remove(frame);
                    yield return new WaitForSeconds(0.1f);
                    elapsedTime += 0.1f;
                }
            }
        }
        xiaoming.GetComponent<Renderer>().material.mainTexture = resources.GetTexture("60");
        EndAnima();
    }

    IEnumerator ISpeak()
    {
        yield return new WaitForSeconds(6.7f);
        SoundPlayer.Player.PlayOneShot(new LocalResources("Contents/GuidePage").GetObject<AudioClip>("SelfIntro"), true);
        introIndex++;
        yield return new WaitForSeconds(5);
        introIndex++;
        yield return new WaitForSeconds(4.2f);
        introIndex++;
    }

    void OnGUI()
    {
        if (Event.current.type == EventType.MouseDown)
        {
            EndAnima();
        }

        if (introIndex >= 0)
        {
            screen.Recalc();
            GUI.skin.font = StarterHelper.Font;
            screen.Height = screen.IsPhone ? 1200 : 1536;
            introStyle.fontSize = screen.FontSize(60);
            GUI.Label(screen.CanvasRect(0, screen.Height - 1024 * 0.25f, screen.Width, 1024 * 0.25f), introText[introIndex], introStyle);
        }
    }

    void EndAnima()
    {
        var coordinate = gameObject.transform.FindChild("zuobiaoduiwei");
        // Once the fade has raised the overlay's alpha above zero, later calls from clicks or from
        // the end of Start return here, so the fade runs only once.
        if (coordinate.GetComponent<Renderer>().material.color.a != 0) return;

        AnimationDelegate AnimaAlpha = (myValue) =>
        {
            coordinate.GetComponent<Renderer>().material.color = new Color(1, 1, 1, myValue);
        };

        AnimationEndedDelegate AnimaDone = () =>
        {
            SoundPlayer.Player.shotAudio.Stop();

            if (OnClose != null)
            {
                OnClose();
            }
            else
            {
                var camera = GameObject.Find("/Main Camera");

                if(camera.GetComponent<ChapterView>())
                {
                    Debug.Log("ChapterView已存在！");
                }
                else
                {
                    camera.AddComponent<ChapterView>();
                }

                if(!EarlyLearningHelper.IsLatestVersion && EarlyLearningHelper.NeedUpdateTips)
                {
                    camera.AddComponent<UpdateDialogBox>();
                }
            }

            Destroy(gameObject);
        };

        EvaluateAnimation.StartEasing(EaseType.linear, 0, 1, 0.01f, AnimaAlpha, AnimaDone);
    }
}
