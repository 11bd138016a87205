// Stand-in for Unity's AudioClip: a named length of sound (samples kept if given); nothing is decoded or played.
namespace UnityEngine
{
    /// <summary>
    /// Nothing here reads or decodes sound: the samples sit in one in-memory float array, and
    /// LoadAudioData and UnloadAudioData only switch loadState and return true, where Unity loads
    /// or frees the sample data.
    /// </summary>
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        float[] m_Data;

        AudioClip() { name = ""; }

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Unloaded;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };
        }

        /// <summary>Host/test API: a clip of the given length in seconds.</summary>
        public static AudioClip Create(string name, float lengthSeconds)
        {
            return Create(name, (int)System.Math.Round(lengthSeconds * 44100), 1, 44100, false);
        }

        public bool LoadAudioData()
        {
            loadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data == null) return false;
            for (int i = 0; i < data.Length && offsetSamples * channels + i < m_Data.Length; i++) data[i] = m_Data[offsetSamples * channels + i];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data == null) return false;
            for (int i = 0; i < data.Length && offsetSamples * channels + i < m_Data.Length; i++) m_Data[offsetSamples * channels + i] = data[i];
            return true;
        }
    }
}
