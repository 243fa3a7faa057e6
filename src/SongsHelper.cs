using System.Collections.Generic;

/// <summary>
/// The songs whose files are in the cache, kept with StorageHelper so they are known after a
/// restart.
/// </summary>
public class SongsHelper
{
    public static List<Song> CacheSongs
    {
        get { return StorageHelper.Read<List<Song>>("cacheSongs"); }
    }

    public static void UpdateCacheSong(Song song)
    {
        List<Song> songs = CacheSongs;
        if (!songs.Exists(m => m.Id == song.Id))
        {
            songs.Add(song);
            StorageHelper.Save(songs, "cacheSongs");
        }
    }
}
