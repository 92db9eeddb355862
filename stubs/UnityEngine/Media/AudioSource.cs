// Stand-in of UnityEngine.AudioSource: plays a clip on the virtual clock (no sound); isPlaying until time reaches the clip's length.
using System;

namespace UnityEngine
{
    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioSource : AudioBehaviour
    {
        private AudioClip m_Clip;
        // Playback state is not serialized: a copy made by Instantiate starts stopped.
        [NonSerialized] private bool m_Playing;
        [NonSerialized] private bool m_Paused;
        [NonSerialized] private float m_Position;     // play position when playback (re)started or paused
        [NonSerialized] private float m_StartClock;   // Time.time when playback (re)started

        public AudioClip clip {
            get { return m_Clip; }
            set {
                if (m_Clip == value) return;
                m_Playing = false;
                m_Paused = false;
                m_Position = 0f;
                m_Clip = value;
            }
        }

        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        // Brings the position up to the virtual clock; playback ends (or wraps when looping) at the clip's end.
        private void Advance() {
            if (!m_Playing || m_Paused || m_Clip == null) return;
            float now = Time.time;
            m_Position += (now - m_StartClock) * (pitch > 0f ? pitch : 1f);
            m_StartClock = now;
            float len = m_Clip.length;
            if (m_Position < len) return;
            if (loop && len > 0f) {
                m_Position %= len;
            } else {
                m_Playing = false;
                m_Position = 0f;
            }
        }

        public bool isPlaying {
            get { Advance(); return m_Playing && !m_Paused; }
        }

        // The play position in seconds, clamped to the clip.
        public float time {
            get { Advance(); return m_Position; }
            set {
                Advance();
                float len = m_Clip != null ? m_Clip.length : 0f;
                m_Position = Mathf.Clamp(value, 0f, len);
                m_StartClock = Time.time;
            }
        }

        public int timeSamples {
            get { return m_Clip != null ? (int)(time * m_Clip.frequency) : 0; }
            set { time = m_Clip != null ? (float)value / m_Clip.frequency : 0f; }
        }

        // Plays from the current position (kept by Pause or set through time), or from the start once the clip has ended.
        public void Play() {
            Advance();
            if (m_Clip == null) return;
            if (m_Position >= m_Clip.length) m_Position = 0f;
            m_Playing = true;
            m_Paused = false;
            m_StartClock = Time.time;
        }

        public void Play(ulong delay) { Play(); }

        public void Pause() {
            Advance();
            if (m_Playing) m_Paused = true;
        }

        public void UnPause() {
            if (!m_Paused) return;
            m_Paused = false;
            m_StartClock = Time.time;
        }

        public void Stop() {
            m_Playing = false;
            m_Paused = false;
            m_Position = 0f;
        }
    }
}
