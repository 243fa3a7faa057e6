using System.Collections.Generic;

/// <summary>
/// Study time per day and chapter (seconds by chapter id under the date), read from storage on
/// first use and saved on every addition. Today is the current date's record.
/// </summary>
public class HistoryReportHelper
{
    static Dictionary<string, Dictionary<string, float>> histories;

    static HistoryReportHelper()
    {
        histories = StorageHelper.Read<Dictionary<string, Dictionary<string, float>>>("historyReports");
    }

    Dictionary<string, float> chapters;

    public static HistoryReportHelper Today
    {
        get
        {
            string date = System.DateTime.Today.ToString("yyyy-MM-dd");
            if (!histories.ContainsKey(date))
            {
                histories[date] = new Dictionary<string, float>();
            }
            return new HistoryReportHelper() { chapters = histories[date] };
        }
    }

    public void AddChapterHistory(int chapterId, float seconds)
    {
        float sum;
        chapters.TryGetValue(chapterId.ToString(), out sum);
        chapters[chapterId.ToString()] = sum + seconds;
        StorageHelper.Save(histories, "historyReports");
    }
}
