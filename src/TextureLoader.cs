/*
 * Fetches textures by URL one at a time and caches remote downloads on disk in files named by an
 * MD5 hash. Callers get a placeholder right away. GetTexture adds a transparent 1x1 WebTexture for
 * a new url and queues it. CheckLoaderQueue starts a LoadTexture coroutine for the queue head only
 * when no WWW is active. When a load ends, the entry is updated, the head is removed and the next
 * load starts, so the queue head is the url being loaded. The static loadingCount is shared by all
 * instances, and Loading reports whether any download is pending.
 */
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
	static int loadingCount = 0;
	public static bool Loading { get { return !(loadingCount == 0); } }
	/// <summary>
	/// Returns whatever texture the entry holds now, which is the placeholder until the download
	/// completes.
	/// </summary>
	public Texture2D this[string url, Priority priority = Priority.Normal]
	{
		get
		{
			GetTexture(url, priority);
			return textures[url].texture;
		}
	}
	/// <summary>
	/// Starts a coroutine that registers the url and later calls onLoaded with the texture, or with
	/// null if the entry is removed first.
	/// </summary>
	public Texture2D this[string url, Action<Texture2D> onLoaded, Priority priority = Priority.Normal]
	{
		get
		{
			EvaluateAnimation.StartCoroutine(CheckIsLoaded(url, onLoaded, priority));
			return textures[url].texture;
		}
	}
	Dictionary<string, WebTexture> textures = new Dictionary<string, WebTexture>();
	List<string> loaderQueue = new List<string>();
	WWW www;
	string cacheDirectory;
	public TextureLoader()
	{
		cacheDirectory = CHPath.TemporaryCacheFilePath;
	}

	public bool IsLoaded(string url)
	{
		return textures[url].loaded;
	}

	/// <summary>
	/// Only a loaded entry is destroyed and removed; a pending entry is left untouched.
	/// </summary>
	public void DestroyTexture(string url)
	{
		WebTexture tex = textures[url];
		if (tex.loaded)
		{
			UnityEngine.Object.Destroy(tex.texture);
			textures.Remove(url);
		}
	}

	/// <summary>
	/// Cancels the active download and drops all entries and queued urls; a LoadTexture coroutine
	/// in flight then sees www changed and exits without touching the cleared dictionary.
	/// </summary>
	public void DestroyTexture()
	{
		if (www != null)
		{
			www.Dispose();
			www = null;
		}
        foreach (var tex in textures)
        {
			if (tex.Value.loaded)
			{
				UnityEngine.Object.Destroy(tex.Value.texture);
			}
        }
		textures.Clear();
		loaderQueue.Clear();
	}

	/// <summary>
	/// Aborted disposes the active download and takes the head; High goes right after the active
	/// download at index 1, or to the head if none runs; other priorities append.
	/// </summary>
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
		if (!textures.ContainsKey(url))
		{
			textures.Add(url, new WebTexture());
			ArrangeLoaderQueue(url, priority);
			CheckLoaderQueue();
		}
	}

	/// <summary>
	/// Polls once per frame until the entry is loaded; if the entry disappears meanwhile, onLoaded
	/// gets null.
	/// </summary>
	IEnumerator CheckIsLoaded(string url, Action<Texture2D> onLoaded, Priority priority)
	{
		GetTexture(url, priority);
		while (!textures[url].loaded)
		{
			yield return null;
			if (!textures.ContainsKey(url))
			{
				onLoaded(null);
				yield break;
			}
		}
		onLoaded(textures[url].texture);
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
			// A remote url is cached under the MD5 hash of its file name, and an existing cache
			// file is read instead of the network.
			name = Md5Hash.GetMd5Hash(IOHandle.GetFileName(url));
			fileExists = IOHandle.Exists(cacheDirectory + name);
			www = new WWW(fileExists ? "file://" + cacheDirectory + name : url);
		}
		++loadingCount;

		// An abort or DestroyTexture disposes this download and may start another in www.
		WWW download = www;
		// The loop also ends if www was replaced, which is how an abort or DestroyTexture stops
		// this coroutine.
		while (www == download && !www.isDone)
		{
			yield return null;
		}

		--loadingCount;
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
			// An error still marks the entry loaded so that waiters stop polling; the entry keeps
			// its placeholder texture.
			textures[url].loaded = true;
			CheckLoaderQueue();
			yield break;
		}
		textures[url].texture = www.textureNonReadable;
        textures[url].loaded = true;

        // Only data fetched from the network is written to the cache.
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
