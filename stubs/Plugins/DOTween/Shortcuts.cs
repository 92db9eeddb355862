// Stand-in of DOTween's shortcut and settings extensions (ShortcutExtensions, DOTweenModuleUI, TweenSettingsExtensions, TweenExtensions).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    internal static class Lerp
    {
        internal static float F(float a, float b, float t, bool snap = false)
        {
            float v = a + (b - a) * t;
            return snap ? (float)Math.Round(v) : v;
        }

        internal static Vector3 V(Vector3 a, Vector3 b, float t, bool snap = false)
        {
            return new Vector3(F(a.x, b.x, t, snap), F(a.y, b.y, t, snap), F(a.z, b.z, t, snap));
        }

        // DOTween's RotateMode.Fast: each Euler angle turns the short way round to its end value
        internal static Quaternion Rotate(Quaternion start, Vector3 end, float t)
        {
            Vector3 s = start.eulerAngles;
            return Quaternion.Euler(F(s.x, Near(s.x, end.x), t), F(s.y, Near(s.y, end.y), t), F(s.z, Near(s.z, end.z), t));
        }

        private static float Near(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
            return from + d;
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snap)
        {
            return DOTween.Create<Vector3, Vector3, VectorOptions>(target, get, set, (s, t) => V(s, end, t, snap), duration);
        }

        // tweens one axis (0 x, 1 y) of a vector, leaving the other axes as they are at each step
        internal static TweenerCore<Vector3, Vector3, VectorOptions> Axis(object target, Func<Vector3> get, Action<Vector3> set, int axis, float end, float duration, bool snap)
        {
            return DOTween.Create<Vector3, Vector3, VectorOptions>(target, get, v => {
                Vector3 cur = get();
                if (axis == 0) cur.x = v.x; else if (axis == 1) cur.y = v.y; else cur.z = v.z;
                set(cur);
            }, (s, t) => {
                Vector3 v = s;
                if (axis == 0) v.x = F(s.x, end, t, snap); else if (axis == 1) v.y = F(s.y, end, t, snap); else v.z = F(s.z, end, t, snap);
                return v;
            }, duration);
        }

        internal static TweenerCore<Color, Color, ColorOptions> Fade(Graphic g, float end, float duration)
        {
            return DOTween.Create<Color, Color, ColorOptions>(g, () => g.color, c => { Color cur = g.color; cur.a = c.a; g.color = cur; },
                (s, t) => { Color c = s; c.a = F(s.a, end, t); return c; }, duration);
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Lerp.Vector(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Lerp.Axis(target, () => target.position, v => target.position = v, 0, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Lerp.Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Lerp.Axis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Lerp.Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration, snapping);
        }

        /// <summary>
        /// The mode argument is ignored in this stub, and every rotation takes the per-axis
        /// short-way turn of Lerp.Rotate; DOTween reads the mode to choose among its rotate modes.
        /// </summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Create<Quaternion, Vector3, QuaternionOptions>(target, () => target.rotation, q => target.rotation = q,
                (s, t) => Lerp.Rotate(s, endValue, t), duration);
        }

        /// <summary>
        /// As with DORotate, mode is ignored here, unlike DOTween, where it selects how the local
        /// rotation turns.
        /// </summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Create<Quaternion, Vector3, QuaternionOptions>(target, () => target.localRotation, q => target.localRotation = q,
                (s, t) => Lerp.Rotate(s, endValue, t), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Lerp.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
        {
            return Lerp.Axis(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration, false);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Create<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition,
                v => { Vector2 cur = target.anchoredPosition; cur.y = v.y; target.anchoredPosition = cur; },
                (s, t) => new Vector2(s.x, Lerp.F(s.y, endValue, t, snapping)), duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) { return Lerp.Fade(target, endValue, duration); }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) { return Lerp.Fade(target, endValue, duration); }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this RawImage target, float endValue, float duration) { return Lerp.Fade(target, endValue, duration); }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration) { return Lerp.Fade(target, endValue, duration); }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Create<float, float, FloatOptions>(target, () => target.alpha, a => target.alpha = a, (s, t) => Lerp.F(s, endValue, t), duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.AppendTween(t); return s; }

        public static Sequence Join(this Sequence s, Tween t) { s.JoinTween(t); return s; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t.sequence == null && !t.started) t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.started) return t;
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.Kill(complete); }
    }
}
