using System.Collections.Generic;
using com.SoltaTra.Model;

/// <summary>
/// The app info as get_info sends it.
/// </summary>
public class EarlyLearningInfo
{
    public Basics Basics { get; set; }
    public List<Chapter> ObjectCards { get; set; }
    public List<Chapter> WordCards { get; set; }
    public List<Chapter> Cartoons { get; set; }
    public List<Game> PuzzleGames { get; set; }
    public List<Game> ChapterGames { get; set; }
}
