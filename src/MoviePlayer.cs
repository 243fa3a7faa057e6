using UnityEngine;

/// <summary>
/// Plays a cartoon full screen with the device's player.
/// </summary>
public class MoviePlayer
{
    public static void PlayMovie(string url)
    {
        Handheld.PlayFullScreenMovie(url, Color.black, FullScreenMovieControlMode.Full);
    }
}
