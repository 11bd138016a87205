// Stand-in for Unity's audio mixer assets (UnityEngine.Audio): exposed parameters kept by name; nothing is mixed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        internal readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
        internal readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();

        public AudioMixer() { name = ""; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Host/test API: declares an exposed parameter (GetFloat is false for undeclared, never-set names).</summary>
        public void ExposeParameter(string name, float value) { m_Values[name] = value; }

        /// <summary>
        /// Always true and stores any name, whereas Unity returns false for a parameter that is not
        /// exposed.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return m_Values.TryGetValue(name, out value); }

        public bool ClearFloat(string name) { return m_Values.Remove(name); }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (m_Groups.Count == 0) m_Groups.Add(new AudioMixerGroup(this, "Master"));
            return m_Groups.Where(g => string.IsNullOrEmpty(subPath) || g.name.Contains(subPath)).ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            AudioMixerSnapshot s = m_Snapshots.FirstOrDefault(x => x.name == name);
            if (s == null) m_Snapshots.Add(s = new AudioMixerSnapshot(this, name));
            return s;
        }

        public AudioMixerSnapshot activeSnapshot { get; internal set; }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; private set; }
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; private set; }

        /// <summary>
        /// timeToReach is ignored and the snapshot becomes active at once, whereas Unity
        /// interpolates to it over that time.
        /// </summary>
        public void TransitionTo(float timeToReach) { audioMixer.activeSnapshot = this; }
    }
}
