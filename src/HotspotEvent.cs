/// <summary>
/// The ids of the card page's controls in the remote control grid.
/// </summary>
public enum HotspotEvent
{
    Return,
    More,
    Painter,
    Previous,
    Next,
    CurrentClips,
    ScaleShowcase,
    AutoChanging,
    ChineseSpeaker,
    EnglishSpeaker,
    StartGame
}
