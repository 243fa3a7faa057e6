/*
 * Keeps the album list in memory, read from storage key "albums" by the static constructor and
 * written back whole by Update. Find returns an album by name, or adds a new empty one that stays
 * unsaved until Update. FrontCoverChanged raises OnFrontCoverChanged for any subscribers.
 */
using System;
using System.Collections.Generic;
using com.SoltaTra.Model;

public class AlbumsHelper
{
    static List<Album> albums;
    public static List<Album> Albums { get { return albums; } }

    static AlbumsHelper()
    {
        albums = StorageHelper.Read<List<Album>>("albums");
    }

    public static void Update()
    {
        StorageHelper.Save(albums, "albums");
    }

    public static event Action<Album> OnFrontCoverChanged;
    public static void FrontCoverChanged(Album album)
    {
        if (OnFrontCoverChanged != null)
            OnFrontCoverChanged(album);
    }

    public static Album Find(string name)
    {
        Album album = albums.Find(m => m.name == name);
        if (album == null)
        {
            album = new Album() { name = name, frontCover = string.Empty, photos = new List<string>() };
            albums.Add(album);
        }
        return album;
    }
}
