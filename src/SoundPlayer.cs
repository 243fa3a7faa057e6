/*
 * Wraps two AudioSources: shotAudio plays overlapping one-shot effects and musicAudio plays one
 * assigned clip, which can be paused, stopped and resumed. Awake stores the latest instance in the
 * static Player and loads the click clip, so Click depends on Awake having run.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
	public AudioSource shotAudio;
	public AudioSource musicAudio;

	public static SoundPlayer Player;

	AudioClip buttonClip;

	void Awake()
	{
		Player = this;
		buttonClip = Resources.Load<AudioClip>("Interface/click");
	}

	public void Click()
	{
		PlayOneShot(buttonClip, false);
	}

	public void PlayOneShot(AudioClip clip, bool stopOther = true)
	{
		// Stopping first cuts off any one-shots still sounding; Click passes false so clicks can
		// overlap.
		if (stopOther) shotAudio.Stop();
		shotAudio.PlayOneShot(clip);
		shotAudio.loop = false;
	}

    public void Play(AudioClip clip, bool loop = true)
    {
		musicAudio.clip = clip;
		musicAudio.Play();
        musicAudio.loop = loop;
    }

    public void Pause()
	{
        if (musicAudio)
            musicAudio.Pause();
	}

	public void Stop()
	{
        if (musicAudio)
            musicAudio.Stop();
	}

	public void Resume()
	{
		musicAudio.Play();
	}

	public float Volume
	{
		get { return shotAudio.volume; }
        set {
            // The getter reads only shotAudio, and a set changes both sources only when the value
            // differs from shotAudio's volume.
            if (shotAudio.volume != value)
            {
                shotAudio.volume = value;
                musicAudio.volume = value;
            }
        }
	}
}
