/// <summary>
/// One card of a chapter's List: its sounds and picture are named by ID.
/// </summary>
public class ChapterCard
{
    public int ID { get; set; }

    public string Pinyin { get; set; }

    public string Chinese { get; set; }

    public string English { get; set; }

    /// <summary>
    /// 组词, shown on word cards only.
    /// </summary>
    public string Ci { get; set; }
}
