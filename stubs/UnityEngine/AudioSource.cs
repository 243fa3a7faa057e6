// A stand-in for the engine's AudioSource, written from what the project's scripts call: nothing is
// heard; a clip plays by simulated time and each start is printed as "sound: <clip name>".
namespace UnityEngine
{
    /// <summary>Plays a clip by the simulated clock: playing until its length has passed.</summary>
    public class AudioSource : Behaviour
    {
        AudioClip current;
        public float volume = 1;
        public bool loop;
        bool playing, paused;
        float start, pos, shotEnd;

        static float Now { get { return Time.realtimeSinceStartup; } }

        /// <summary>Setting another clip stops the one playing.</summary>
        public AudioClip clip
        {
            get { return current; }
            set { if (!ReferenceEquals(value, current)) { playing = paused = false; pos = 0; } current = value; }
        }

        float Length { get { return clip ? clip.length : 0; } }

        public bool isPlaying { get { return playing && !paused && (loop || Now - start < Length) || Now < shotEnd; } }

        /// <summary>Seconds into the clip.</summary>
        float time
        {
            get
            {
                if (!playing || paused) return pos;
                float t = Now - start;
                return loop && Length > 0 ? t % Length : Mathf.Min(t, Length);
            }
            set
            {
                // A clip that has played to its end stays stopped.
                if (playing && !paused && (loop || Now - start < Length)) start = Now - value;
                else
                {
                    playing = false;
                    pos = value;
                }
            }
        }

        public int timeSamples
        {
            get { return clip ? (int)(time * clip.frequency) : 0; }
            set { time = clip ? (float)value / clip.frequency : 0; }
        }

        /// <summary>Starts the clip again, or goes on where it was paused or set while stopped.</summary>
        public void Play()
        {
            if (!clip) return;
            float at = playing && !paused ? 0 : time;
            if (at >= Length) at = 0;
            playing = true;
            paused = false;
            start = Now - at;
            Host.Print("sound: " + clip.name);
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (!clip) return;
            shotEnd = Mathf.Max(shotEnd, Now + clip.length);
            Host.Print("sound: " + clip.name);
        }

        public void Pause()
        {
            if (!playing || paused) return;
            pos = time;
            paused = true;
        }

        public void Stop()
        {
            playing = paused = false;
            pos = shotEnd = 0;
        }
    }
}
