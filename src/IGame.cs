/// <summary>
/// A game that GameView starts on a GameObject of its own, with the chapter's resources (null from
/// the home screen) and the game's.
/// </summary>
public interface IGame
{
    void InitChapterInfo(int chapterId, CHResources chapterRes, CHResources gameRes);
}
