/*
 * Serves assets from one AssetBundle through the CHResources interface. The constructor loads a
 * PathHolder asset named ElementDatabase from the bundle. Its holderName prefixes named lookups,
 * and its pathContent lists the asset paths searched by directory queries. Named lookups load
 * holderName + "/" + name, and the no-argument forms load holderName itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class WebResources : CHResources
{
	PathHolder pathHolder;
	AssetBundle assetBundle;
	public WebResources(AssetBundle assetBundle)
	{
		this.assetBundle = assetBundle;
		pathHolder = (PathHolder)assetBundle.LoadAsset("ElementDatabase");
	}
	public override T[] LoadAll<T>()
	{
		// Loads all assets of type T without regard to holderName and copies them into a typed
		// array.
		Object[] assets = assetBundle.LoadAllAssets(typeof(T));
		T[] result = new T[assets.Length];
		assets.CopyTo(result, 0);
		return result;
	}

	public override T[] LoadAll<T>(string dirname)
	{
		// The match is a plain prefix test, so dirname "ui" also matches paths under "uiExtra";
		// paths that don't load as T are skipped.
		List<string> pathList = FindAllStartWith(pathHolder.pathContent, pathHolder.holderName + "/" + dirname);
		List<T> assets = new List<T>(pathList.Count);
		for (int i = 0; i < pathList.Count; ++i)
		{
			T asset = assetBundle.LoadAsset(pathList[i], typeof(T)) as T;
			if (asset)
			{
				assets.Add(asset);
			}
		}
		T[] result = new T[assets.Count];
		assets.CopyTo(result);
		return result;
	}

	public override T GetObject<T>(string objectName)
	{
		Object asset = assetBundle.LoadAsset(pathHolder.holderName + "/" + objectName, typeof(T));
		if (asset)
		{
			return asset as T;
		}
		Debug.LogError("[" + pathHolder.holderName + "/" + objectName + "] Non Exist");
		// On a miss, logs an error and returns new Object() as T, which is null for any T other
		// than Object itself.
		return new Object() as T;
	}

	public override T GetObject<T>()
	{
		Object asset = assetBundle.LoadAsset(pathHolder.holderName, typeof(T));
		if (asset)
		{
			return asset as T;
		}
		Debug.LogError("[" + pathHolder.holderName + "] Non Exist");
		return new Object() as T;
	}

    /// <summary>
    /// Returns every entry that starts with startName, in list order; an empty list gives an empty
    /// result.
    /// </summary>
    List<string> FindAllStartWith(List<string> contents, string startName)
    {
        List<string> result = new List<string>();
        foreach(var content in contents)
        {
            if (content.StartsWith(startName))
            {
                result.Add(content);
            }
        }
        return result;
    }

	/// <summary>
	/// Texture lookups log an error and return null on a miss.
	/// </summary>
	public override Texture GetTexture(string textureName)
	{
		Object asset = assetBundle.LoadAsset(pathHolder.holderName + "/" + textureName, typeof(Texture));
		if (asset)
		{
			return asset as Texture;
		}
		Debug.LogError("[" + pathHolder.holderName + "/" + textureName + "] Non Exist");
		return null;
	}
	public override Texture2D GetTexture2D(string textureName)
	{
		Object asset = assetBundle.LoadAsset(pathHolder.holderName + "/" + textureName, typeof(Texture2D));
		if (asset)
		{
			return asset as Texture2D;
		}
		Debug.LogError("[" + pathHolder.holderName + "/" + textureName + "] Non Exist");
		return null;
	}
	
	/// <summary>
	/// The TryGet forms return null on a miss without logging.
	/// </summary>
	public override GameObject TryGetGameObject(string objectName)
	{
		Object asset = assetBundle.LoadAsset(pathHolder.holderName + "/" + objectName, typeof(GameObject));
		if (asset)
		{
			return asset as GameObject;
		}
		return null;
	}

	public override GameObject TryGetGameObject()
	{
		Object asset = assetBundle.LoadAsset(pathHolder.holderName, typeof(GameObject));
		if (asset)
		{
			return asset as GameObject;
		}
		return null;
	}
 }
