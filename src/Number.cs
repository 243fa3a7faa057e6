/*
 * Tracks the score and level and drives the top bar. NumToTex adds clamped points and derives the
 * level; on each level change it updates the level icon, advances the snail and shrinks the
 * progress bar. Init must run before the other methods, because it finds the scene objects and
 * derives the per-level steps from GameAttribute.LevelMax. A score of 99999 ends the game through
 * GameController, and IReset returns everything to level 1.
 */
using System;

public class Number
{
    public Number() { }
    private UnityEngine.GameObject levelObj;//等级物件
    private UnityEngine.GameObject Snail;   //蜗牛物件
    private UnityEngine.GameObject Progress;//进度条
    private UnityEngine.GameObject NumObj;//数字物体
    private int score;     //分数
    private float SnailStep, ProgressStep;//蜗牛走动距离，进度条移动距离
    private int mLevel = 1;
    private float SnailStart = -16;  //蜗牛方法 移动起始坐标
    private float SnailEnd = 10; //蜗牛方法 移动结束坐标
    private float ProgressStart = 3.18f; //进度条 起始坐标
    private float snailX = -16; //蜗牛 临时移动
    private float progressScaleX = 3.18f;//进度条临时计数

    /// <summary>
    /// Created lazily on first access, and the setter lets other code replace the shared instance.
    /// </summary>
    static Number instance;
    public static Number Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Number();
            }
            return instance;
        }
        set { instance = value; }
    }
    public void Init()
    {
        //初始化
        levelObj = UnityEngine.GameObject.Find("WipeOutBlock/Top/level");
        Snail = UnityEngine.GameObject.Find("WipeOutBlock/Top/snailOffset");
        Progress = UnityEngine.GameObject.Find("WipeOutBlock/Top/progressOffset");
        NumObj = UnityEngine.GameObject.Find("WipeOutBlock/Top/Num");
        // The snail crosses from -16 to 10 in LevelMax - 1 steps, while the bar loses
        // ProgressStart / LevelMax per level; with a LevelMax of 6, the steps are 5.2 and 0.53.
        SnailStep = (SnailEnd - SnailStart) / (GameAttribute.LevelMax - 1);
        ProgressStep = ProgressStart / GameAttribute.LevelMax;
    }
    /// <summary>
    /// 数字转换
    /// </summary>
    /// <param name="c_addSum">加几分</param>
    public void NumToTex(int c_addSum)
    {
        // Capping a single award at GradeDis - 1 means one call can cross at most one level
        // boundary, so DoProgressAni advances only one step at a time.
        if (c_addSum >= GameAttribute.GradeDis - 1)
        {
            c_addSum = GameAttribute.GradeDis - 1;//限定最大加分
        }
        score += c_addSum;
        levelObj.transform.localScale = new UnityEngine.Vector3(1.5f, 1, 0.48f);
        // The level is score / GradeDis + 1, capped at LevelMax; with a GradeDis of 1000, for
        // example, a score of 2500 gives level 3.
        GameAttribute.LevelInt = score / GameAttribute.GradeDis + 1;
        if (GameAttribute.LevelInt > GameAttribute.LevelMax)
        {
            GameAttribute.LevelInt = GameAttribute.LevelMax;
        }
        // mLevel remembers the last level shown, so the icon, sound and animation run only when
        // the level changes.
        if (mLevel != GameAttribute.LevelInt)
        {
            mLevel = GameAttribute.LevelInt;
            levelObj.GetComponent<UnityEngine.Renderer>().material.mainTexture = WipeOutBlock.Instance.GameRes.GetTexture("top/Level/" + mLevel);
            SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<UnityEngine.AudioClip>("audio/upGrade"), false);
            iTween.ScaleFrom(levelObj, new UnityEngine.Vector3(2, 1, 0.64f), 0.5f);
            DoProgressAni();
        }
        // When the score reaches 99999 the game ends with that score.
        if (score >= 99999)
        {
            // This path skips the top-bar number update, because GameFinish draws the final score
            // itself.
            score = 99999;
            GameAttribute.CurrScore = score;
            GameAttribute.Deaded = true;
            GameController.Instance.GameFinish();
            return;
        }
        GameAttribute.CurrScore = score;
        WipeOutBlock.Instance.ForNumber(NumObj, GameAttribute.CurrScore);
    }
    /*蜗牛进度动画*/
    void DoProgressAni()
    {       
        Snail.transform.localScale = new UnityEngine.Vector3(0.64f, 1, 0.32f);
        iTween.ScaleFrom(Snail, new UnityEngine.Vector3(0.68f, 1, 0.32f), 2);
        // snailX and progressScaleX build up level by level, so the tweens aim at absolute targets
        // rather than offsets.
        snailX += SnailStep;
        iTween.MoveTo(Snail, new UnityEngine.Vector3(snailX, 0, 36), 2); 
        progressScaleX -= ProgressStep;
        iTween.ScaleTo(Progress, new UnityEngine.Vector3(progressScaleX, 1, 0.32f), 2);
    }
    /*数字管理复位*/
    public void IReset()
    {
        score = 0;
        mLevel = 1;
        // Restores the running targets, so the next level-up animates from the start again.
        snailX = SnailStart;
        progressScaleX = ProgressStart;
        levelObj.GetComponent<UnityEngine.Renderer>().material.mainTexture = WipeOutBlock.Instance.GameRes.GetTexture("top/Level/" + mLevel);
        WipeOutBlock.Instance.ForNumber(NumObj, 0);
        Snail.transform.localPosition = new UnityEngine.Vector3(SnailStart, 0, 0);
        Progress.transform.localScale = new UnityEngine.Vector3(ProgressStart, Progress.transform.localScale.y, Progress.transform.localScale.z);
    }
}
