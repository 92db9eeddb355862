// Stand-in of UnityEngine.AudioClip: sample count, rate and channels (hence the play length); made from WAV/MP3/OGG bytes by reading their headers.
using System;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed class AudioClip : Object
    {
        private int m_Samples;
        private int m_Channels = 1;
        private int m_Frequency = 44100;
        private float[] m_Data;
        private AudioDataLoadState m_LoadState = AudioDataLoadState.Loaded;

        // A blank clip of length 0 (Resources' placeholder for audio that is not shipped).
        internal AudioClip() { }

        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
        public int samples { get { return m_Samples; } }
        public int channels { get { return m_Channels; } }
        public int frequency { get { return m_Frequency; } }
        public AudioDataLoadState loadState { get { return m_LoadState; } }
        /// <summary>
        /// This is always true in this stub. In Unity it reflects the clip's Preload Audio Data
        /// import setting.
        /// </summary>
        public bool preloadAudioData { get { return true; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0.");
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0.");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0.");
            AudioClip c = new AudioClip();
            c.name = name;
            c.m_Samples = lengthSamples;
            c.m_Channels = channels;
            c.m_Frequency = frequency;
            return c;
        }

        public bool GetData(float[] data, int offsetSamples) {
            if (data == null) return false;
            int total = m_Samples * m_Channels;
            for (int i = 0; i < data.Length; i++) {
                int src = offsetSamples * m_Channels + i;
                data[i] = m_Data != null && total > 0 ? m_Data[src % total] : 0f;
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples) {
            if (data == null) return false;
            int total = m_Samples * m_Channels;
            if (total == 0) return false;
            if (m_Data == null) m_Data = new float[total];
            for (int i = 0; i < data.Length; i++) m_Data[(offsetSamples * m_Channels + i) % total] = data[i];
            return true;
        }

        /// <summary>
        /// Nothing is loaded and the state never changes. The result is true only when the state is
        /// already Loaded, so a Failed clip stays Failed.
        /// </summary>
        public bool LoadAudioData() { return m_LoadState == AudioDataLoadState.Loaded; }
        public bool UnloadAudioData() { return true; }

        // Stand-in helper (WWW.GetAudioClip, the app's own file loading): a clip whose length is read from
        // the WAV, MP3 or OGG Vorbis data. Data of another kind gives a clip of length 0 in state Failed.
        public static AudioClip FromFileData(byte[] data, string name) {
            AudioClip c = new AudioClip();
            c.name = name ?? "";
            int samples, channels, frequency;
            if (AudioData.TryReadWav(data, out samples, out channels, out frequency)
                || AudioData.TryReadMp3(data, out samples, out channels, out frequency)
                || AudioData.TryReadOgg(data, out samples, out channels, out frequency)) {
                c.m_Samples = samples;
                c.m_Channels = channels;
                c.m_Frequency = frequency;
            } else {
                c.m_LoadState = AudioDataLoadState.Failed;
            }
            return c;
        }
    }
}
