// Stand-in for DOTween's extension methods (Demigiant DOTween): DO* shortcuts, settings chaining, Play/Kill.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
        {
            return DOTween.To<float, float, FloatOptions>(target, () => target.volume, x => target.volume = x, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return DOTween.To<float, float, FloatOptions>(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration, DOTween.Lerp);
        }

        // only the Y axis moves; X and Z stay whatever they are
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To<Vector3, Vector3, VectorOptions>(target, () => target.position,
                v => { var p = target.position; p.y = snapping ? Mathf.Round(v.y) : v.y; target.position = p; },
                new Vector3(0f, endValue, 0f), duration, DOTween.Lerp);
        }

        /// <summary>
        /// In this stub, mode is ignored and the rotation always slerps the short way to
        /// Quaternion.Euler(endValue), unlike DOTween, where FastBeyond360 keeps full turns and
        /// WorldAxisAdd or LocalAxisAdd add the angles to the current rotation.
        /// </summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.To<Quaternion, Vector3, QuaternionOptions>(target, () => target.rotation, q => target.rotation = q,
                Quaternion.Euler(endValue), duration, Quaternion.Slerp);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To<Vector3, Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v, endValue, duration, DOTween.Lerp);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }
    }

    public static class ShortcutExtensions46
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To<float, float, FloatOptions>(target, () => target.alpha, x => target.alpha = x, endValue, duration, DOTween.Lerp);
        }

        // only the alpha changes
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.To<Color, Color, ColorOptions>(target, () => target.color,
                c => { var k = target.color; k.a = c.a; target.color = k; },
                new Color(0f, 0f, 0f, endValue), duration, DOTween.Lerp);
        }
    }

    public static class TweenExtensions
    {
        // tweens play as soon as they are made (DOTween's autoplay), so Play only hands the tween back
        public static T Play<T>(this T t) where T : Tween { return t; }

        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t, null); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t, null); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Add(s.duration, null, callback); return s; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
    }
}
