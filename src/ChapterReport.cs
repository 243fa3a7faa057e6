/// <summary>
/// Saved progress and statistics for one chapter.
/// </summary>
public class ChapterReport
{
    public int Id { get; set; }

    /// <summary>
    /// 总用时
    /// </summary>
    public float Duration { get; set; }

    public int Status { get; set; } 

    public bool Locked { get; set; }

    /// <summary>
    /// 识字次数
    /// </summary>
    public int RecoTimes { get; set; }

    /// <summary>
    /// 识对次数
    /// </summary>
    public int RecoCorrectTimes { get; set; }

    /// <summary>
    /// 写字量
    /// </summary>
    internal int WriteNums
    {
        // Recomputed from the saved handwriting on each read, and not a stored field.
        get { return HandWritingHelper.WordNums(Id); }
    }
}
