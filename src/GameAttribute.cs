
//静态类
public static class GameAttribute
{
    //最大等级
    public static int LevelMax = 28;
    //关卡等级
    public static int LevelInt = 1;
    //随机颜色的最大范围
    public static int[] RandomMax = new int[] { 18, 18, 11, 11, 12 };
    //随机的颜色个数
    public static int SetRandomNum = 5;
    /// <summary>
    /// IReset leaves this alone, so the best score survives restarts.
    /// </summary>
    public static int HighScore = 0;//最高分
    public static int CurrScore = 0;//当前分数
    public static int GradeDis = 100;//连续多少传分
    public static bool Warning = false;//警告?
    public static bool Deaded = false;//死亡?
    public static bool Pause = false;//暂停?
    public static int RowIndex = 0;//行索引
    public static int KillScoreMax = 50;//消除的最大分数
    public static int BombShowInt = 4;//爆炸显示的数量

    /// <summary>
    /// Restores only per-run state; the tuning values and HighScore keep their current values.
    /// </summary>
    public static void IReset()
    {
        LevelInt = 1;
        CurrScore = 0;
        Deaded = false;
        Warning = false;
        Pause = false;
        RowIndex = 0;
    }
}
