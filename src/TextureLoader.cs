using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebTexture
{
	public Texture2D texture;
	public bool loaded;

	public WebTexture()
	{
		texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, new Color(1, 1, 1, 0));
		texture.Apply();
		loaded = false;
	}

	public WebTexture(Texture2D texture)
	{
		this.texture = texture;
		loaded = false;
	}
}

public class TextureLoader
{
	public event Action<string> OnTextureLoaded;
	static int loading = 0;
	public static bool Loading { get { return !(loading == 0); } }
	public Texture2D this[string url, Priority priority = Priority.Normal]
	{
		get
		{
			GetTexture(url, priority);
			return myTexture[url].texture;
		}
	}
	public Texture2D this[string url, Action<Texture2D> texture, Priority priority = Priority.Normal]
	{
		get
		{
			EvaluateAnimation.StartCoroutine(CheckIsLoaded(url, texture, priority));
			return myTexture[url].texture;
		}
	}
	Dictionary<string, WebTexture> myTexture = new Dictionary<string, WebTexture>();
	List<string> loaderQueue = new List<string>();
	WWW www;
	string cacheDirectory;
	public TextureLoader()
	{
		cacheDirectory = CHPath.TemporaryCacheFilePath;
	}

	public bool IsLoaded(string url)
	{
		return myTexture[url].loaded;
	}

	public void DestroyTexture(string url)
	{
		WebTexture tex = myTexture[url];
		if (tex.loaded)
		{
			UnityEngine.Object.Destroy(tex.texture);
			myTexture.Remove(url);
		}
	}

	public void DestroyTexture()
	{
		if (www != null)
		{
			www.Dispose();
			www = null;
		}
        foreach (var tex in myTexture)
        {
			if (tex.Value.loaded)
			{
				UnityEngine.Object.Destroy(tex.Value.texture);
			}
        }
		myTexture.Clear();
		loaderQueue.Clear();
	}

	void ArrangeLoaderQueue(string url, Priority priority)
	{
		switch (priority)
		{
			case Priority.Aborted:
				if (www != null)
				{
					www.Dispose();
					www = null;
					// The aborted url stays queued, next after this one, so it loads again.
				}
				loaderQueue.Insert(0, url);
				break;
			case Priority.High:
				if (www != null)
				{
					loaderQueue.Insert(1, url);
				}
				else
				{
					loaderQueue.Insert(0, url);
				}
				break;
			default:
				loaderQueue.Add(url);
				break;
		}
	}

    void CheckLoaderQueue()
    {
        if (www != null) return;
		
		if (loaderQueue.Count > 0)
		{
			EvaluateAnimation.StartCoroutine(LoadTexture(loaderQueue[0]));
        }

    }

	void GetTexture(string url, Priority priority)
	{
		if (!myTexture.ContainsKey(url))
		{
			myTexture.Add(url, new WebTexture());
			ArrangeLoaderQueue(url, priority);
			CheckLoaderQueue();
		}
	}

	IEnumerator CheckIsLoaded(string url, Action<Texture2D> texture, Priority priority)
	{
		GetTexture(url, priority);
		while (!myTexture[url].loaded)
		{
			yield return null;
			if (!myTexture.ContainsKey(url))
			{
				texture(null);
				yield break;
			}
		}
		texture(myTexture[url].texture);
	}

	private IEnumerator LoadTexture(string url)
	{
		string name = string.Empty;
		bool fileExists;
		if (url.StartsWith("file://"))
		{
			fileExists = true;
			www = new WWW(url);
		}
		else
		{
			name = Md5Hash.GetMd5Hash(IOHandle.GetFileName(url));
			fileExists = IOHandle.Exists(cacheDirectory + name);
			www = new WWW(fileExists ? "file://" + cacheDirectory + name : url);
		}
		++loading;

		// An abort or DestroyTexture disposes this download and may start another in www.
		WWW download = www;
		while (www == download && !www.isDone)
		{
			yield return null;
		}

		--loading;
		if (www != download)
		{
			yield break;
		}
		if (www.error != null)
		{
			www.Dispose();
			www = null;
			if (loaderQueue.Count > 0)
			{
				loaderQueue.RemoveAt(0);
			}
			myTexture[url].loaded = true;
			CheckLoaderQueue();
			yield break;
		}
		myTexture[url].texture = www.textureNonReadable;
        myTexture[url].loaded = true;

        if (!fileExists)
        {
            IOHandle.Save(www.bytes, cacheDirectory + name);
        }
        www.Dispose();
        www = null;
        if (loaderQueue.Count > 0)
        {
            loaderQueue.RemoveAt(0);
        }
		if (OnTextureLoaded != null)
			OnTextureLoaded(url);
        CheckLoaderQueue();
	}
}
