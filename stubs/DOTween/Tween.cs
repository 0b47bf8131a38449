// Stand-in for DG.Tweening.Tween, Tweener, TweenerCore and Sequence (Demigiant DOTween): timelines with delay, ease, loops and callbacks.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float duration, delay;
        internal double elapsed; // summed in double so that n frames of dt reach n * dt
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal object target;
        internal Sequence parent;
        internal bool active = true, started, completed;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal bool TargetGone
        {
            get { var o = target as UnityEngine.Object; return !ReferenceEquals(o, null) && o == null; }
        }

        // one frame of a top-level tween: the delay runs first, then the timeline
        internal void Tick(float dt)
        {
            if (TargetGone) { Kill(false); return; }
            elapsed += dt;
            if (elapsed >= delay) Goto((float)(elapsed - delay));
        }

        // moves the timeline to p seconds after the start (delay excluded); at the end: final state, OnComplete, auto-kill
        internal void Goto(float p)
        {
            if (completed) return;
            if (!started) { started = true; Begin(); }
            bool end = loops >= 0 && p >= FullDuration;
            int loop;
            float lp;
            if (end) { loop = Math.Max(loops, 1) - 1; lp = duration; }
            else { loop = duration > 0f ? (int)(p / duration) : 0; lp = p - loop * duration; }
            Render(loop, lp);
            if (end && active && !completed)
            {
                completed = true;
                DOTween.Call(onComplete);
                if (parent == null) Kill(false);
            }
        }

        internal void Kill(bool complete)
        {
            if (!active || parent != null) return;
            if (complete && loops >= 0) Goto(FullDuration);
            if (!active) return;
            active = false;
            DOTween.tweens.Remove(this);
        }

        internal virtual void Begin() { }
        internal abstract void Render(int loop, float position);
    }

    public abstract class Tweener : Tween
    {
        internal override void Render(int loop, float position)
        {
            float x = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) x = 1f - x;
            Set(x);
        }

        internal abstract void Set(float x);
    }

    public sealed class Sequence : Tween
    {
        class Item { public float at; public Tween tween; public TweenCallback callback; public bool fired; }

        readonly List<Item> items = new List<Item>();
        int loopDone;

        internal Sequence() { ease = Ease.Linear; }

        // items stay ordered by start time, in insertion order for equal times
        internal void Add(float at, Tween t, TweenCallback callback)
        {
            float end = at;
            if (t != null)
            {
                DOTween.tweens.Remove(t);
                t.parent = this;
                if (t.loops < 0) t.loops = 1;
                at += t.delay;
                end = at + t.FullDuration;
            }
            int i = items.Count;
            while (i > 0 && items[i - 1].at > at) i--;
            items.Insert(i, new Item { at = at, tween = t, callback = callback });
            if (end > duration) duration = end;
        }

        internal override void Render(int loop, float position)
        {
            for (; loopDone < loop; loopDone++)
            {
                Advance(duration);
                if (!active) return;
                foreach (var item in items) { item.fired = false; if (item.tween != null) item.tween.completed = false; }
            }
            if (ease != Ease.Linear && duration > 0f) position = Math.Min(duration, Math.Max(0f, duration * DOTween.Eval(ease, position / duration)));
            Advance(position);
        }

        // runs, in timeline order, every callback and nested tween the position has reached
        void Advance(float position)
        {
            for (int i = 0; i < items.Count && active; i++)
            {
                var item = items[i];
                if (item.at > position) break;
                if (item.callback != null)
                {
                    if (item.fired) continue;
                    item.fired = true;
                    DOTween.Call(item.callback);
                }
                else if (!item.tween.completed)
                {
                    if (item.tween.TargetGone) item.tween.completed = true;
                    else item.tween.Goto(Math.Min(position - item.at, item.tween.FullDuration));
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T1 start, end;
        internal Func<T1, T1, float, T1> lerp;

        // the start value is taken when the tween starts; the end value is set exactly at the end
        internal override void Begin() { start = getter(); }

        internal override void Set(float x)
        {
            setter(x >= 1f ? end : x <= 0f ? start : lerp(start, end, DOTween.Eval(ease, x)));
        }
    }
}
