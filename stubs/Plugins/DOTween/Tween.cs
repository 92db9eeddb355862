// Stand-in of DOTween's core (DG.Tweening.Tween/Tweener/Sequence/DOTween): tweens advanced by a hidden driver on the frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, OutQuad }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast }

    /// <summary>A tween: waits its delay, plays its loops over its duration, then completes (OnComplete) and dies.</summary>
    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;              // -1: forever
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;   // DOTween's default ease
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal Sequence sequence;          // set when nested in a Sequence
        internal bool active = true;         // false once killed or completed
        internal bool started;
        internal float clock;                // time since the tween began, delay included
        internal float elapsed;              // time played since the delay ended

        internal bool Infinite { get { return loops < 0; } }
        internal float PlayDuration { get { return duration * loops; } }
        internal float FullDuration { get { return Infinite ? float.PositiveInfinity : delay + PlayDuration; } }

        internal bool TargetDestroyed {
            get { UnityEngine.Object o = target as UnityEngine.Object; return !ReferenceEquals(o, null) && o == null; }
        }

        internal abstract void Startup();
        internal abstract void Render(float playTime);

        /// <summary>Moves the tween's clock to this time since it began (delay included); true when it has completed.</summary>
        internal bool GotoTime(float time)
        {
            if (time < delay) return false;
            if (!started) { started = true; Startup(); }
            elapsed = Infinite ? time - delay : Math.Min(time - delay, PlayDuration);
            Render(elapsed);
            if (onUpdate != null) onUpdate();
            return !Infinite && time - delay >= PlayDuration;
        }

        internal void Complete()
        {
            if (!active) return;
            active = false;
            DOTween.Remove(this);
            if (onComplete != null) onComplete();
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete && !Infinite) {
                if (!started) { started = true; Startup(); }
                Render(PlayDuration);
                Complete();
                return;
            }
            active = false;
            DOTween.Remove(this);
        }

        // Where a loop-aware play time puts the eased position (0 = start value, 1 = end value).
        internal float Position(float playTime)
        {
            if (duration <= 0) return 1f;
            int loop = (int)Math.Floor(playTime / duration);
            float local = playTime - loop * duration;
            if (!Infinite && loop >= loops) { loop = loops - 1; local = duration; }
            float t = local / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            return ease == Ease.Linear ? t : t * (2f - t);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>Tweens appended (one after another) or joined (together with the last appended) and played as one.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private readonly List<float> starts = new List<float>();
        private float lastStart;

        internal Sequence() { }

        internal void Add(Tween t, float at)
        {
            if (t == null || t.sequence != null) return;
            DOTween.Remove(t);
            t.sequence = this;
            children.Add(t);
            starts.Add(at);
            lastStart = at;
            duration = Math.Max(duration, at + t.FullDuration);
        }

        internal void AppendTween(Tween t) { Add(t, duration); }

        internal void JoinTween(Tween t)
        {
            float keep = lastStart;
            Add(t, keep);
            lastStart = keep;
        }

        internal override void Startup() { }

        internal override void Render(float playTime)
        {
            for (int i = 0; i < children.Count; i++) {
                Tween c = children[i];
                if (!c.active) continue;
                if (c.TargetDestroyed) { c.active = false; continue; }
                if (c.GotoTime(playTime - starts[i])) { c.active = false; if (c.onComplete != null) c.onComplete(); }
            }
        }
    }

    /// <summary>DOTween's static entry: creates sequences, finds and kills tweens by target, and drives every live tween.</summary>
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent driver;

        internal static void Add(Tween t)
        {
            if (driver == null) {
                // a driver destroyed by the engine (scene reset) takes its tweens with it
                if (!ReferenceEquals(driver, null)) tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static TweenerCore<T1, T2, TOptions> Create<T1, T2, TOptions>(object target, Func<T1> getter, Action<T1> setter, Func<T1, float, T1> interpolate, float duration) where TOptions : struct
        {
            TweenerCore<T1, T2, TOptions> t = new TweenerCore<T1, T2, TOptions>(getter, setter, interpolate);
            t.target = target;
            t.duration = duration;
            Add(t);
            return t;
        }

        /// <summary>Advances every live tween by dt seconds (called once a frame by the driver).</summary>
        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray()) {
                if (!t.active || t.sequence != null) continue;
                if (t.TargetDestroyed) { t.Kill(false); continue; }   // safe mode: a tween on a destroyed target dies silently
                t.clock += dt;
                if (t.GotoTime(t.clock)) t.Complete();
            }
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in tweens) if (t.active && Equals(t.target, targetOrId)) return true;
            return false;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray()) {
                if (t.active && Equals(t.target, targetOrId)) { t.Kill(complete); n++; }
            }
            return n;
        }
    }

    /// <summary>The driver: a hidden object kept across scenes whose Update advances the tweens.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>A tween of one value (type T1) read and written through a getter and setter, towards a T2 end value.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T1> getter;
        private readonly Action<T1> setter;
        private readonly Func<T1, float, T1> interpolate;
        private T1 startValue;

        internal TweenerCore(Func<T1> getter, Action<T1> setter, Func<T1, float, T1> interpolate)
        {
            this.getter = getter;
            this.setter = setter;
            this.interpolate = interpolate;
        }

        internal override void Startup() { startValue = getter(); }

        internal override void Render(float playTime) { setter(interpolate(startValue, Position(playTime))); }
    }
}

namespace DG.Tweening.Plugins.Options
{
    // Option structs of DOTween's plugins: the type arguments of TweenerCore (no option is used by the app).
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct FloatOptions { }
    public struct QuaternionOptions { }
}
