/*
 * Drives the in-game UI as a small state machine. Update polls raycast taps on UI objects
 * according to uiShow. The public DoPause, DoWarning and GameFinish methods show overlays, freeze
 * time and switch that state. Start caches the UI objects by scene path and hides most of them, so
 * later code toggles them through these references. The music switch is stored as "1" or "0" in
 * ConfigHelper, and it decides whether pausing, resuming and finishing also pause or resume the
 * background track. ResetUI undoes the overlays and the time freeze, and GameReset resets the
 * shared game systems before new pieces load.
 */
using System.Collections.Generic;
/*游戏环节控制组件*/
public class GameController : UnityEngine.MonoBehaviour
{
    /*当前界面枚举*/
    public enum UIShow { None, Pause, Warn, GameFinish }
    /*关于音乐开关类*/
    public class UIBut {
        public UnityEngine.GameObject panel;
        public bool active;
    }
    private UnityEngine.Camera myCamera;
    /// <summary>
    /// Music toggle state: active mirrors the stored switch and is flipped by OpenMusic, and the
    /// pause, resume and finish paths read it.
    /// </summary>
    private UIBut bkMusic = new UIBut();

    private UnityEngine.GameObject butPause,
    Mark,
    butPlay,
    butResume,
    line,
    again,            //继续按钮
    share,            //分享按钮
    NumberObj,
    lose,             //你输了
    win,              //你赢了
    levelMark;
    /// <summary>
    /// Defaults to None, so from the first frame Update polls the music and pause buttons.
    /// </summary>
    private UIShow uiShow;
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static GameController Instance;
    void Start()
    {
        Instance = this;
        myCamera = WipeOutBlock.Instance.MyCamera;
        // GameObject.Find only returns active objects, so every object looked up below must be
        // active in the scene at load. The ones hidden here are shown again later through these
        // cached references.
        bkMusic.panel = UnityEngine.GameObject.Find("WipeOutBlock/UI/bkMusic");  //打开关闭音乐控制
        butPause = UnityEngine.GameObject.Find("WipeOutBlock/UI/Pause");
        Mark = UnityEngine.GameObject.Find("WipeOutBlock/UI/Mark");  //暂停背景
        butPlay = UnityEngine.GameObject.Find("WipeOutBlock/UI/Play");
        butPlay.SetActive(false);
        butResume = UnityEngine.GameObject.Find("WipeOutBlock/UI/Resume");
        butResume.SetActive(false);
        line = UnityEngine.GameObject.Find("WipeOutBlock/UI/line"); //警戒线
        line.SetActive(false);
        //结束界面
        again = UnityEngine.GameObject.Find("WipeOutBlock/UI/Finish/again");
        again.SetActive(false);
        share = UnityEngine.GameObject.Find("WipeOutBlock/UI/Finish/share");
        share.SetActive(false);
        NumberObj = UnityEngine.GameObject.Find("WipeOutBlock/UI/Finish/Num");
        NumberObj.SetActive(false);
        lose = UnityEngine.GameObject.Find("WipeOutBlock/UI/Finish/lose");
        lose.SetActive(false);
        win = UnityEngine.GameObject.Find("WipeOutBlock/UI/Finish/win");
        win.SetActive(false);
        levelMark = UnityEngine.GameObject.Find("WipeOutBlock/UI/Finish/levelMark");
        levelMark.SetActive(false);
        // The stored switch is a string, and only "1" counts as on; an unset or any other value
        // starts with music off.
        bkMusic.active = com.SoltaTra.Model.ConfigHelper.WipeOutBlockMusicSwitch=="1"; 
        // With music off, the toggle is given the paused icon; with music on, its texture is left
        // unchanged.
        if (bkMusic.active == true)
        {
            SoundPlayer.Player.Play(WipeOutBlock.Instance.GameRes.GetObject<UnityEngine.AudioClip>("audio/bkMusic"), true);
        }
        else bkMusic.panel.GetComponent<UnityEngine.Renderer>().material.mainTexture = WipeOutBlock.Instance.GameRes.GetTexture("Texture/UI/PauseBkMusic");
    }
    void Update()
    {
        // Update keeps running while Time.timeScale is 0, so taps still register on the pause and
        // finish screens.
        switch (uiShow)
        {
            // Once Deaded is set, the music and pause buttons stop responding until ResetUI clears
            // it.
            case UIShow.None:
                /*放置下来不在监听以下点击*/
                if (GameAttribute.Deaded) return;
                /*音效开关被点击*/
                if (CHInput.RaycastHitDown(bkMusic.panel.name, myCamera, 100))
                {
                    OpenMusic();
                }
                /*暂停被点击*/
                if (CHInput.RaycastHitDown(butPause.name, myCamera, 100))
                {
                    SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<UnityEngine.AudioClip>("audio/systemClick"), false);
                    // The state changes before DoPause, so from the next frame Update polls the
                    // pause screen's buttons instead.
                    uiShow = UIShow.Pause;
                    DoPause();
                }
                break;
            case UIShow.Pause:
                /*重新开始游戏*/
                if (CHInput.RaycastHitDown(butResume.name, myCamera, 100))
                {
                    // The resume button restarts the game: ResetUI clears the flags and overlays,
                    // then GameReset rebuilds the round.
                    uiShow = UIShow.None;
                    ResetUI();
                    GameReset();
                }
                /*继续游戏*/
                if (CHInput.RaycastHitDown(butPlay.name, myCamera, 100))
                {
                    // The play button continues the same round and restarts the hourglass that
                    // DoPause stopped.
                    uiShow = UIShow.None;
                    WipeOutBlock.Instance.StartHourglass();   //沙漏
                    ResetUI();
                }
                break;
            case UIShow.Warn:
                break;
            case UIShow.GameFinish:
                /*游戏结束继续游戏*/
                if (CHInput.RaycastHitDown(again.name, myCamera, 100))
                {
                    uiShow = UIShow.None;
                    ResetUI();
                    GameReset();
                }
                // The share button closes the game through WipeOutBlock.
                if (CHInput.RaycastHitDown(share.name, myCamera, 100))
                {
                    WipeOutBlock.Instance.Close();
                }
                break;
        }
    }
    /*音乐开关被点击*/
    void OpenMusic() {
        // Flips the flag, writes it back to ConfigHelper as "1" or "0", and swaps the toggle icon
        // to match. Turning music on restarts the looping track, while turning it off only pauses
        // it.
        SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<UnityEngine.AudioClip>("audio/systemClick"), false);
        bkMusic.active = !bkMusic.active;
        if (bkMusic.active == true)
        {
            com.SoltaTra.Model.ConfigHelper.WipeOutBlockMusicSwitch = "1";
            SoundPlayer.Player.Play(WipeOutBlock.Instance.GameRes.GetObject<UnityEngine.AudioClip>("audio/bkMusic"), true);
            bkMusic.panel.GetComponent<UnityEngine.Renderer>().material.mainTexture = WipeOutBlock.Instance.GameRes.GetTexture("Texture/UI/PlayBkMusic");
        }
        else
        {
            com.SoltaTra.Model.ConfigHelper.WipeOutBlockMusicSwitch = "0";
            SoundPlayer.Player.Pause();
            bkMusic.panel.GetComponent<UnityEngine.Renderer>().material.mainTexture = WipeOutBlock.Instance.GameRes.GetTexture("Texture/UI/PauseBkMusic");
        }
    }
    /*重置累计标识*/
    void ResetUI() {
        // Resumes only when music is on, since DoPause and GameFinish pause it only in that case.
        if (bkMusic.active == true)
        {
            SoundPlayer.Player.Resume();
        }
        // Clearing Deaded and Warning re-enables Update's button polling and lets Monitoring raise
        // new warnings and deaths.
        GameAttribute.Pause = false;
        GameAttribute.Deaded = false;
        GameAttribute.Warning = false;
        butPlay.SetActive(false);
        butResume.SetActive(false);
        line.SetActive(false);
        lose.SetActive(false);
        win.SetActive(false);
        NumberObj.SetActive(false);  //总分
        levelMark.SetActive(false);
        share.SetActive(false);
        again.SetActive(false);
        Mark.SetActive(false);  //暂停
        // Undoes the freeze set by DoPause or GameFinish.
        UnityEngine.Time.timeScale = 1f;
        SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<UnityEngine.AudioClip>("audio/systemClick"), false);
    }
    /*暂停执行方法*/
    public void DoPause() {
        if (bkMusic.active == true) {
            SoundPlayer.Player.Pause();
        }
        
        WipeOutBlock.Instance.StopHourglass();
        // Freezing time also halts the NoWarning timer, because WaitForSeconds counts scaled time.
        UnityEngine.Time.timeScale = 0f; //时间暂停
        GameAttribute.Pause = true;
        // Mark is a shared overlay, tinted dark with alpha about 0.71 here and on the finish
        // screen but reddish in DoWarning, so each caller sets its colour before showing it.
        Mark.GetComponent<UnityEngine.Renderer>().material.color = new UnityEngine.Color(0f, 0f, 0f, 180f / 255f);
        //摆放暂停按钮
        butPlay.transform.localPosition = new UnityEngine.Vector3(-5f, butPlay.transform.localPosition.y, butPlay.transform.localPosition.z);
        // Places play at x = -5 and resume at x = 5, keeping the y and z of each button.
        butResume.transform.localPosition = new UnityEngine.Vector3(5f, butResume.transform.localPosition.y, butResume.transform.localPosition.z);
        Mark.SetActive(true);
        butPlay.SetActive(true);
        butResume.SetActive(true);
    }
    public void DoWarning() {
        // A reddish tint of about 0.63, 0.12, 0.12 with alpha 0.55 marks the warning.
        Mark.GetComponent<UnityEngine.Renderer>().material.color = new UnityEngine.Color(160f / 255f, 30f / 255f, 30f / 255f, 140f / 255f);
        Mark.SetActive(true);
        // With its collider off, raycasts pass through the overlay, so taps still reach what lies
        // behind it while the warning shows.
        Mark.GetComponent<UnityEngine.Collider>().enabled = false;
        line.SetActive(true);
        /*采用新的音效播放*/
        SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<UnityEngine.AudioClip>("audio/warning"), false);
        // Stopping before starting restarts the two-second timer instead of running a second
        // coroutine alongside the first.
        this.StopCoroutine("NoWarning");
        this.StartCoroutine("NoWarning");
    }
    /*警报线取消协程*/
    System.Collections.IEnumerator NoWarning() {
        // After two seconds of scaled time, clearing Warning at the end lets Monitoring raise the
        // next warning.
        yield return new UnityEngine.WaitForSeconds(2);
        Mark.GetComponent<UnityEngine.Collider>().enabled = true;
        Mark.SetActive(false);
        line.SetActive(false);
        GameAttribute.Warning = false;
    }
    /*游戏结束出现界面*/
    public void GameFinish() {
        // Hides the warning line in case the finish happens during a warning.
        line.SetActive(false);
        /*音乐暂停*/
        if (bkMusic.active == true) {
            SoundPlayer.Player.Pause();
        }
        
        Mark.GetComponent<UnityEngine.Renderer>().material.color = new UnityEngine.Color(0f, 0f, 0f, 180f / 255f);
        // ForNumber draws the final score into the finish screen's number object.
        WipeOutBlock.Instance.ForNumber(NumberObj, GameAttribute.CurrScore);
        levelMark.GetComponent<UnityEngine.Renderer>().material.mainTexture = WipeOutBlock.Instance.GameRes.GetTexture("top/Level/" + GameAttribute.LevelInt);
        // A score of 500 or less shows the losing panel, and anything higher shows the winning
        // one; for example, 500 loses and 520 wins.
        if (GameAttribute.CurrScore <= 500)
        {
            SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<UnityEngine.AudioClip>("audio/gameOver"), false);
            lose.SetActive(true);
        }
        else
        {
            SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<UnityEngine.AudioClip>("audio/youWin"), false);
            win.SetActive(true);
        }
        levelMark.SetActive(true);
        NumberObj.SetActive(true);
        share.SetActive(true);
        again.SetActive(true);
        Mark.SetActive(true);
        // Time freezes and the state becomes GameFinish, so Update then polls only the again and
        // share buttons.
        UnityEngine.Time.timeScale = 0f;
        uiShow = UIShow.GameFinish;
    }
    /*游戏重置*/
    public void GameReset() {
        // Resets the timer, shared attributes, pieces, ammo, score display and cannon before new
        // pieces load.
        WipeOutBlock.Instance.ResetHourglass();
        GameAttribute.IReset();
        PieceSystem.Instance.IReset();
        Ammo.Instance.IReset();
        Number.Instance.IReset();
        WipeOutBlock.Instance.CannonReset();
        StopAllCoroutines();  //因为重新开始之前游戏   有些协程还再走  所以用这个方法  停止所有协程
        // A cancelled NoWarning would leave the overlay's collider off.
        Mark.GetComponent<UnityEngine.Collider>().enabled = true;
        // Started after StopAllCoroutines, so this loader is not cancelled along with the old
        // round's coroutines.
        StartCoroutine(PieceSystem.Instance.loadAsset());   //不再手写方块  自动生成方块方法在这里 
    }
}
