/*
 * Plays Song objects through the AudioSource on the same GameObject, loading each one with WWW
 * either from a cached file or from its URL. The cached file name is the MD5 hash of the URL's
 * file name plus its extension, and network loads are saved under that name once they finish. The
 * caller's Song.Cache is updated with progress from 0 to 1. Play(Song) cancels any recorded load
 * before starting a new one, and Update tracks the position and raises PlayComplete when a clip
 * stops at its end. DownLoad fills the cache without playing.
 */
using UnityEngine;
using System.Collections;
using com.SoltaTra.Model;

public class MusicPlayer : MonoBehaviour
{
    private string cacheDirectory;
    private WWW www;
    private Song song;
    private float currentTime;
    /// <summary>
    /// Stop sets this back to 0.001 rather than 0; IPlay sets it to the clip length once a clip
    /// loads.
    /// </summary>
    private float duration = 0.001f;

    public event System.Action PlayComplete;

    void Awake()
    {
        this.cacheDirectory = CHPath.TemporaryCacheFilePath;
    }

    public float Duration
    {
        get { return duration; }
        set { duration = value; }
    }

    public bool IsPlaying
    {
        get
        {
            return GetComponent<AudioSource>().isPlaying;
        }
    }

    public float CurrentTime
    {
        get
        {
            return currentTime;
        }
        set
        {
            // Without a clip there is no sample rate, so the setter does nothing.
            if (GetComponent<AudioSource>().clip)
            {
                currentTime = value;
                // 12.7 s at 44100 Hz gives 560070 samples.
                GetComponent<AudioSource>().timeSamples = (int)(currentTime * GetComponent<AudioSource>().clip.frequency);
            }
        }
    }

    public void Play(Song song)
    {
        if (this.song != null)
        {
            if (this.www != null)
            {
                this.www.Dispose();
                this.www = null;
            }
            this.song.Cache = 0;
            StopCoroutine("IPlay");
        }
        // The coroutine is started by name so that StopCoroutine("IPlay") in Play and Stop can
        // stop it.
        StartCoroutine("IPlay", song);
    }

    public void Play()
    {
        GetComponent<AudioSource>().Play();
    }

    public void Stop()
    {
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().clip = null;
        GetComponent<AudioSource>().timeSamples = 0;
        this.currentTime = 0;
        this.duration = 0.001f;

        this.song = null;
        if (this.www != null)
        {
            this.www.Dispose();
            this.www = null;
        }
        // The load's coroutine ends too, or it would take up the next song's request.
        StopCoroutine("IPlay");
    }

    public void Pause()
    {
        GetComponent<AudioSource>().Pause();
    }

    public float Volume
    {
        get
        {
            return GetComponent<AudioSource>().volume;
        }
        set
        {
            GetComponent<AudioSource>().volume = value;
        }
    }

    public void DownLoad(Song song)
    {
        StartCoroutine(IDownLoad(song));
    }

    IEnumerator IDownLoad(Song song)
    {
        string url = song.Path;
        // Uses the same naming rule as IPlay, so a file saved here is found there as cached.
        string urlHash = Md5Hash.GetMd5Hash(IOHandle.GetFileName(url)) + IOHandle.GetExtension(url);

        WWW download = new WWW(url);
        while (download != null && !download.isDone)
        {
            song.Cache = download.progress;
            yield return null;
        }

        if (download == null) yield break;

        // On error nothing is saved, and Cache keeps the last progress value.
        if (!string.IsNullOrEmpty(download.error))
        {
            download.Dispose();
            download = null;
            SDKEvents.ErrorHandle(10000, "连接网络失败，请确保您的设备已连接网络！\nConnect to the network fails, make sure your device is connected to the network!");
            yield break;
        }

        if (string.IsNullOrEmpty(download.error))
        {
            song.Cache = 1;
            IOHandle.Save(download.bytes, this.cacheDirectory + urlHash);
        }

        if (string.IsNullOrEmpty(download.error))
        {
            SongsHelper.UpdateCacheSong(song);
        }

        download.Dispose();
        download = null;
    }

    IEnumerator IPlay(Song song)
    {
        this.song = song;
        string url = song.Path;

        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().clip = null;
        GetComponent<AudioSource>().timeSamples = 0;
        currentTime = 0;

        string urlHash = Md5Hash.GetMd5Hash(IOHandle.GetFileName(url)) + IOHandle.GetExtension(url);
        bool fileExists = IOHandle.Exists(this.cacheDirectory + urlHash);
        www = new WWW(fileExists ? ("file://" + this.cacheDirectory + urlHash) : url);

        // Unlike IDownLoad, this loop also exits as soon as an error appears.
        while (www != null && string.IsNullOrEmpty(www.error) && !www.isDone)
        {
            if (!fileExists)
            {
                song.Cache = www.progress;
            }
            yield return null;
        }
        
        if (www == null) yield break;

        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            www = null;
            SDKEvents.ErrorHandle(10000, "连接网络失败，请确保您的设备已连接网络！\nConnect to the network fails, make sure your device is connected to the network!");
            yield break;
        }

        // The arguments ask for a 2D, non-streamed clip, and a failed decode leaves clip empty, so
        // play only when it exists.
        GetComponent<AudioSource>().clip = www.GetAudioClip(false, false);
        if (GetComponent<AudioSource>().clip)
        {
            this.duration = GetComponent<AudioSource>().clip.length;
            GetComponent<AudioSource>().Play();
        }

        // Only network loads are written to the cache; a song read from its cached file is not
        // saved again.
        if (string.IsNullOrEmpty(www.error) && !fileExists)
        {
            song.Cache = 1;
            IOHandle.Save(www.bytes, this.cacheDirectory + urlHash);
        }

        if (string.IsNullOrEmpty(www.error))
        {
            SongsHelper.UpdateCacheSong(song);
        }

        www.Dispose();
        www = null;

        // Clearing song stops a later Play from resetting a finished song's Cache from 1 to 0.
        this.song = null;
    }

    void Update()
    {
        if (GetComponent<AudioSource>().isPlaying)
        {
            // For example, 88200 samples at 44100 Hz gives 2.0 s.
            currentTime = GetComponent<AudioSource>().timeSamples * 1f / GetComponent<AudioSource>().clip.frequency;
        }
        else
        {
            // Stopped within 0.05 s of the end counts as finished: a 180 s clip with currentTime
            // 179.98 passes because 180 < 180.03. A pause mid-song fails the test, and the rewind
            // to 0 makes the event fire once.
            if (GetComponent<AudioSource>().clip && GetComponent<AudioSource>().clip.length > 0 &&
                GetComponent<AudioSource>().clip.length < currentTime + 0.05f)
            {
                currentTime = 0;
                GetComponent<AudioSource>().timeSamples = 0;
                if (PlayComplete != null)
                {
                    PlayComplete();
                }
            }
        }
    }

    void OnDestroy()
    {
        // An unfinished download's progress goes back to 0, while a completed one keeps 1.
        if (song != null && song.Cache < 1)
        {
            song.Cache = 0;
        }
        if (this.www != null)
        {
            this.www.Dispose();
            this.www = null;
        }
    }
}
