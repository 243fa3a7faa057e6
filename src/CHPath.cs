using UnityEngine;

/// <summary>
/// The app's writable folders, each ending in "/" so file names can be appended.
/// </summary>
public class CHPath
{
    public static string PersistentDataFilePath
    {
        get { return Application.persistentDataPath + "/"; }
    }

    public static string TemporaryCacheFilePath
    {
        get { return Application.temporaryCachePath + "/"; }
    }
}
