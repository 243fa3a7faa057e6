using System;
using System.Collections;
using UnityEngine;

public class IsDoneEventArgs : EventArgs
{
    public AssetBundle assetBundle;

    public IsDoneEventArgs(AssetBundle assetBundle)
    {
        this.assetBundle = assetBundle;
    }
}

/// <summary>
/// Downloads one chapter bundle at a time, keeps its bytes in the cache folder and opens them
/// from there the next time; isDoneEvent hands over the bundle, or null when it failed.
/// </summary>
public class MJAssetsManager
{
    public event Action<IsDoneEventArgs> isDoneEvent;

    private WWW www;
    private AssetBundle assetBundle;

    /// <summary>
    /// -1 while nothing is loading, else the download's progress from 0 to 1.
    /// </summary>
    public float Progress
    {
        get { return www == null ? -1 : www.progress; }
    }

    public IEnumerator DownLoadAsset(string url, bool fromCache, bool keepCache)
    {
        string path = CHPath.TemporaryCacheFilePath + Md5Hash.GetMd5Hash(IOHandle.GetFileName(url));
        bool cached = fromCache && IOHandle.Exists(path);

        WWW loader = new WWW(cached ? "file://" + path : url);
        www = loader;

        while (www == loader && !loader.isDone)
        {
            yield return null;
        }

        // DisposeAssets, or a newer download, has taken over.
        if (www != loader)
        {
            yield break;
        }

        AssetBundle bundle = null;
        if (loader.error != null)
        {
            Debug.LogError(url + ": " + loader.error);
        }
        else
        {
            if (keepCache && !cached)
            {
                IOHandle.Save(loader.bytes, path);
            }
            bundle = loader.assetBundle;
        }

        loader.Dispose();
        www = null;
        assetBundle = bundle;

        if (isDoneEvent != null)
        {
            isDoneEvent(new IsDoneEventArgs(bundle));
        }
    }

    /// <summary>
    /// Stops the download in progress and unloads the last bundle.
    /// </summary>
    public void DisposeAssets()
    {
        if (www != null)
        {
            www.Dispose();
            www = null;
        }

        if (assetBundle != null)
        {
            assetBundle.Unload(false);
            assetBundle = null;
        }
    }
}
