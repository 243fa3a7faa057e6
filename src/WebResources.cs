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
		Object[] temp = assetBundle.LoadAllAssets(typeof(T));
		T[] temp2 = new T[temp.Length];
		temp.CopyTo(temp2, 0);
		return temp2;
	}

	public override T[] LoadAll<T>(string dirname)
	{
		List<string> pathList = FindAllStartWith(pathHolder.pathContent, pathHolder.holderName + "/" + dirname);
		List<T> temp = new List<T>(pathList.Count);
		for (int i = 0; i < pathList.Count; ++i)
		{
			T load = assetBundle.LoadAsset(pathList[i], typeof(T)) as T;
			if (load)
			{
				temp.Add(load);
			}
		}
		T[] temp2 = new T[temp.Count];
		temp.CopyTo(temp2);
		return temp2;
	}

	public override T GetObject<T>(string objectName)
	{
		Object temp = assetBundle.LoadAsset(pathHolder.holderName + "/" + objectName, typeof(T));
		if (temp)
		{
			return temp as T;
		}
		Debug.LogError("[" + pathHolder.holderName + "/" + objectName + "] Non Exist");
		return new Object() as T;
	}

	public override T GetObject<T>()
	{
		Object temp = assetBundle.LoadAsset(pathHolder.holderName, typeof(T));
		if (temp)
		{
			return temp as T;
		}
		Debug.LogError("[" + pathHolder.holderName + "] Non Exist");
		return new Object() as T;
	}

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

	public override Texture GetTexture(string textureName)
	{
		Object temp = assetBundle.LoadAsset(pathHolder.holderName + "/" + textureName, typeof(Texture));
		if (temp)
		{
			return temp as Texture;
		}
		Debug.LogError("[" + pathHolder.holderName + "/" + textureName + "] Non Exist");
		return null;
	}
	public override Texture2D GetTexture2D(string textureName)
	{
		Object temp = assetBundle.LoadAsset(pathHolder.holderName + "/" + textureName, typeof(Texture2D));
		if (temp)
		{
			return temp as Texture2D;
		}
		Debug.LogError("[" + pathHolder.holderName + "/" + textureName + "] Non Exist");
		return null;
	}
	
	public override GameObject TryGetGameObject(string objectName)
	{
		Object temp = assetBundle.LoadAsset(pathHolder.holderName + "/" + objectName, typeof(GameObject));
		if (temp)
		{
			return temp as GameObject;
		}
		return null;
	}

	public override GameObject TryGetGameObject()
	{
		Object temp = assetBundle.LoadAsset(pathHolder.holderName, typeof(GameObject));
		if (temp)
		{
			return temp as GameObject;
		}
		return null;
	}
 }
