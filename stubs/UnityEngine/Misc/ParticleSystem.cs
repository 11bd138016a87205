// Stand-in for Unity's ParticleSystem: plays for its duration (or until stopped when looping); no particles are drawn.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [field: SerializeField] public float duration { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;

        bool m_Playing;
        float m_StartTime;
        bool m_Started;

        public bool isPlaying
        {
            get
            {
                if (!m_Started && playOnAwake) Play();
                return m_Playing && (loop || Time.time - m_StartTime < duration);
            }
        }

        public void Play() { m_Started = true; m_Playing = true; m_StartTime = Time.time; }
        public void Stop() { m_Started = true; m_Playing = false; }
    }
}
