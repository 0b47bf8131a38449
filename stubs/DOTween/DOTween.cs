// Stand-in for DG.Tweening.DOTween (Demigiant DOTween): the tween list, advanced each frame by the player loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only these twelve eases exist in this stub, while DOTween defines many more, such as
    /// OutCubic.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InOutCubic, OutQuart, InBack, OutBack, OutElastic }
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public enum RotateMode { Fast }
    public delegate void TweenCallback();
    public interface IDOTweenInit { }

    public class DOTween
    {
        class Settings : IDOTweenInit { }

        // top-level tweens and sequences (nested ones are driven by their sequence)
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            // Unlike DOTween, which runs its own update, tweens here advance only when the host's
            // Player raises FrameTick. WorldReset drops them all without completing them.
            Player.FrameTick += Update;
            Player.WorldReset += Clear;
        }

        /// <summary>
        /// The three arguments are ignored in this stub, whereas DOTween's Init applies the
        /// recycling, safe mode and log settings.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            return new Settings();
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return To<int, int, NoOptions>(null, getter, setter, endValue, duration, (a, b, e) => (int)Math.Round(a + (b - a) * (double)e));
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To<float, float, FloatOptions>(null, getter, setter, endValue, duration, Lerp);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return To<Vector3, Vector3, VectorOptions>(null, getter, setter, endValue, duration, Lerp);
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return To<Color, Color, ColorOptions>(null, getter, setter, endValue, duration, Lerp);
        }

        internal static float Lerp(float a, float b, float e) { return a + (b - a) * e; }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float e) { return a + (b - a) * e; }
        internal static Color Lerp(Color a, Color b, float e) { return a + (b - a) * e; }

        internal static TweenerCore<T1, T2, O> To<T1, T2, O>(object target, DOGetter<T1> getter, DOSetter<T1> setter, T1 endValue, float duration, Func<T1, T1, float, T1> lerp) where O : struct
        {
            var t = new TweenerCore<T1, T2, O>();
            t.target = target; t.getter = getter; t.setter = setter; t.end = endValue; t.duration = duration; t.lerp = lerp;
            return Add(t);
        }

        static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }

        // callbacks run safe: an exception is logged and the timeline goes on
        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // a tween starts on the first tick after its creation; tweens made during a tick wait for the next one
        static void Update(float dt)
        {
            if (tweens.Count == 0) return;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                try { t.Tick(dt); }
                catch (Exception e) { Debug.LogException(e); t.Kill(false); }
            }
        }

        static void Clear()
        {
            foreach (var t in tweens) t.active = false;
            tweens.Clear();
        }

        internal static float Eval(Ease ease, float x)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f, pi = MathF.PI;
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - MathF.Cos(x * pi / 2f);
                case Ease.OutSine: return MathF.Sin(x * pi / 2f);
                case Ease.InOutSine: return -(MathF.Cos(pi * x) - 1f) / 2f;
                case Ease.InQuad: return x * x;
                case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : 1f - (2f - 2f * x) * (2f - 2f * x) / 2f;
                case Ease.InOutCubic: return x < 0.5f ? 4f * x * x * x : 1f - MathF.Pow(2f - 2f * x, 3f) / 2f;
                case Ease.OutQuart: return 1f - MathF.Pow(1f - x, 4f);
                case Ease.InBack: return c3 * x * x * x - c1 * x * x;
                case Ease.OutBack: return 1f + c3 * MathF.Pow(x - 1f, 3f) + c1 * (x - 1f) * (x - 1f);
                case Ease.OutElastic: return MathF.Pow(2f, -10f * x) * MathF.Sin((10f * x - 0.75f) * (2f * pi / 3f)) + 1f;
                default: return 1f - (1f - x) * (1f - x); // OutQuad, DOTween's default
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
}
