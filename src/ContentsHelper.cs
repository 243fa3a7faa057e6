using System.Collections.Generic;

/// <summary>
/// The chapter and game lists of the last get_info reply, kept with StorageHelper. The lists are
/// updated in place, so views holding them see a later reply.
/// </summary>
public class ContentsHelper
{
    public static readonly List<Chapter> ObjectCards = new List<Chapter>();
    public static readonly List<Chapter> WordCards = new List<Chapter>();
    public static readonly List<Chapter> Cartoons = new List<Chapter>();
    public static readonly List<Game> PuzzleGames = new List<Game>();
    public static readonly List<Game> ChapterGames = new List<Game>();

    /// <summary>
    /// The downloaded chapters.
    /// </summary>
    static List<int> chapterIds;

    static ContentsHelper()
    {
        chapterIds = StorageHelper.Read<List<int>>("chapterIds");
        Update(StorageHelper.Read<EarlyLearningInfo>("earlyLearningInfo"));
    }

    /// <summary>
    /// A chapter is cached when it is local or downloaded, and unlocked everywhere when the app is
    /// free; bought chapters come unlocked in the reply.
    /// </summary>
    internal static void Update(EarlyLearningInfo info)
    {
        foreach (List<Chapter> chapters in new List<Chapter>[] { info.ObjectCards, info.WordCards, info.Cartoons })
        {
            if (chapters != null)
            {
                foreach (Chapter chapter in chapters)
                {
                    chapter.Cache = !chapter.Path.Contains("://") || chapterIds.Contains(chapter.Id);
                    chapter.Locked = chapter.Locked && !EarlyLearningHelper.Basics.IsFree;
                }
            }
        }
        Fill(ObjectCards, info.ObjectCards);
        Fill(WordCards, info.WordCards);
        Fill(Cartoons, info.Cartoons);
        Fill(PuzzleGames, info.PuzzleGames);
        Fill(ChapterGames, info.ChapterGames);
    }

    static void Fill<T>(List<T> list, List<T> items)
    {
        list.Clear();
        if (items != null)
        {
            list.AddRange(items);
        }
    }

    public static void UpdateChapterIds(int id)
    {
        if (!chapterIds.Contains(id))
        {
            chapterIds.Add(id);
            StorageHelper.Save(chapterIds, "chapterIds");
        }
    }
}
