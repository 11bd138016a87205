// Stand-in for Unity's AudioSource and AudioListener: keep state and play nothing. A source is playing from Play
// until Stop, or, for a non-looping clip, until the clip's length has passed in Time.time (scaled by pitch).
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused;
        float m_StartTime, m_PausedAt;

        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public float pitch { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool mute { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public bool ignoreListenerPause { get; set; }
        [field: SerializeField] public bool ignoreListenerVolume { get; set; }
        [field: SerializeField] public float spatialBlend { get; set; }
        [field: SerializeField] public int priority { get; set; } = 128;
        [field: SerializeField] public float panStereo { get; set; }
        [field: SerializeField] public float minDistance { get; set; } = 1f;
        [field: SerializeField] public float maxDistance { get; set; } = 500f;
        [field: SerializeField] public AudioRolloffMode rolloffMode { get; set; }
        [field: SerializeField] public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Seconds of the clip played so far.
        float Elapsed
        {
            get
            {
                float now = m_Paused ? m_PausedAt : Time.time;
                return (now - m_StartTime) * Mathf.Abs(pitch);
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (!loop && (clip == null || Elapsed >= clip.length))
                {
                    m_Playing = false;
                    return false;
                }
                return true;
            }
        }

        /// <summary>Playback position in seconds within the clip.</summary>
        public float time
        {
            get
            {
                if (!m_Playing || clip == null || clip.length <= 0f) return 0f;
                float e = Elapsed;
                return loop ? e % clip.length : Mathf.Min(e, clip.length);
            }
            set { m_StartTime = (m_Paused ? m_PausedAt : Time.time) - value / Mathf.Max(Mathf.Abs(pitch), 0.0001f); }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.time;
        }

        /// <summary>
        /// The delay argument is ignored, whereas Unity starts the clip after that many samples.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); m_StartTime += delay; }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_Paused = true;
            m_PausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_StartTime += Time.time - m_PausedAt;
            m_Paused = false;
        }

        /// <summary>Fire and forget: does not change clip or isPlaying. The last one is recorded for tests.</summary>
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShot = clip;
            oneShotCount++;
        }

        public AudioClip lastOneShot { get; private set; }
        public int oneShotCount { get; private set; }

        /// <summary>
        /// Does nothing here, whereas Unity creates a temporary object with an AudioSource that
        /// plays the clip at that position and then destroys itself.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
