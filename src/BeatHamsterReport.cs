/*
 * Records score histories per chapter and difficulty. The list is read from storage key
 * "beatHamsterReports" on first use and saved back whole after every Update call.
 */
using System.Collections.Generic;
using com.SoltaTra.Model;

public class BeatHamsterReportHelper
{
    static List<BeatHamsterReport> beatHamsterReports;

    static BeatHamsterReportHelper()
    {
        beatHamsterReports = StorageHelper.Read<List<BeatHamsterReport>>("beatHamsterReports");
    }

    public static void Update(int chapterId, int difficulty, int score)
    {
        var exist = beatHamsterReports.Find(m => m.Id == chapterId);

        if (exist == null)
        {
            exist = new BeatHamsterReport() { Id = chapterId, Scores = new Dictionary<string, List<int>>() };
            beatHamsterReports.Add(exist);
        }
        string key = difficulty.ToString();
        if (!exist.Scores.ContainsKey(key))
        {
            exist.Scores.Add(key, new List<int>());
        }
        // Trimming happens only when more than ten scores are held, so a list settles at eleven:
        // at 10 the add makes 11; at 11 the oldest is removed, then the new one is added.
        if (exist.Scores[key].Count > 10)
        {
            exist.Scores[key].RemoveAt(0);
        }

        exist.Scores[key].Add(score);
        StorageHelper.Save(beatHamsterReports, "beatHamsterReports");
    }
}

public class BeatHamsterReport
{
    public int Id { get; set; }
    public Dictionary<string, List<int>> Scores;
}
