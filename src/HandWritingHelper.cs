using System.Collections.Generic;
using com.SoltaTra.Model;

/// <summary>
/// Static cache of the saved handwriting file names per chapter and item, read from storage on
/// first use; FindWords creates a missing list, which Update must then save.
/// </summary>
public class HandWritingHelper
{
    static List<HandWriting> handWritings;

    static HandWritingHelper()
    {
        handWritings = StorageHelper.Read<List<HandWriting>>("handWritings");
    }

    static HandWriting Find(int chapterId)
    {
        HandWriting exist = handWritings.Find(m => m.Id == chapterId);
        if (exist == null)
        {
            exist = new HandWriting() { Id = chapterId, Words = new Dictionary<string, List<string>>() };
            handWritings.Add(exist);
        }
        return exist;
    }

    /// <summary>
    /// The list itself, so names the caller adds or removes are kept by the next Update.
    /// </summary>
    public static List<string> FindWords(int chapterId, string itemId)
    {
        HandWriting chapter = Find(chapterId);
        List<string> words;
        if (!chapter.Words.TryGetValue(itemId, out words))
        {
            words = new List<string>();
            chapter.Words.Add(itemId, words);
        }
        return words;
    }

    public static int WordNums(int chapterId)
    {
        int count = 0;
        foreach (var words in Find(chapterId).Words.Values)
        {
            count += words.Count;
        }
        return count;
    }

    public static void Update()
    {
        StorageHelper.Save(handWritings, "handWritings");
    }
}
