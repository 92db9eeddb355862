// Stand-in of the legacy UnityEngine.Animation: it plays any clip it is asked for; a clip lasts one second on the virtual clock.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        AnimationClip m_Clip;
        AnimationState m_Playing;
        double m_PlayEnd = double.NegativeInfinity;

        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        // the default clip
        public AnimationClip clip
        {
            get => m_Clip ?? (m_Clip = new AnimationClip { name = m_GameObject != null ? m_GameObject.name : "clip" });
            set => m_Clip = value;
        }

        /// <summary>
        /// A name with no clip gets a new one-second state here. Unity's indexer returns null for
        /// such a name.
        /// </summary>
        public AnimationState this[string name] => State(name);
        public AnimationClip GetClip(string name) => State(name).clip;
        public int GetClipCount() => m_States.Count;
        public void AddClip(AnimationClip clip, string newName)
        {
            m_States[newName] = new AnimationState(newName, clip);
        }

        AnimationState State(string name)
        {
            if (!m_States.TryGetValue(name, out AnimationState s))
            {
                AnimationClip c = m_Clip != null && m_Clip.name == name ? m_Clip : new AnimationClip { name = name };
                m_States[name] = s = new AnimationState(name, c);
            }
            return s;
        }

        public bool isPlaying => m_Playing != null && (m_Playing.wrapMode == WrapMode.Loop || Time.s_Time < m_PlayEnd);
        public bool IsPlaying(string name) => isPlaying && m_Playing.name == name;

        public bool Play() => Play(clip.name);
        /// <summary>
        /// Any name plays, with its clip made if needed; only an inactive or null GameObject gives
        /// false. Unity also returns false when no clip has that name.
        /// </summary>
        public bool Play(string animation)
        {
            if (m_GameObject == null || !m_GameObject.activeInHierarchy) return false;
            AnimationState s = State(animation);
            s.time = 0;
            m_Playing = s;
            m_PlayEnd = Time.s_Time + s.length / (s.speed == 0 ? 1 : s.speed);
            return true;
        }
        /// <summary>
        /// There is no fade here: the clip starts at once. Unity blends into it over fadeLength.
        /// </summary>
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void Stop() { m_Playing = null; m_PlayEnd = double.NegativeInfinity; }
        public void Stop(string name) { if (m_Playing != null && m_Playing.name == name) Stop(); }

        public IEnumerator GetEnumerator() => m_States.Values.GetEnumerator();
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 30f;
        public bool legacy { get; set; } = true;
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
        public string name { get; set; }
        public AnimationClip clip { get; }
        public float length => clip.length;
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get => length == 0 ? 0 : time / length; set => time = value * length; }
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
}
