/// <summary>
/// The kinds of chapter in the menu, in the order of their title tabs.
/// </summary>
public enum ChapterType
{
    ObjectCard,
    WordCard,
    Cartoon
}
