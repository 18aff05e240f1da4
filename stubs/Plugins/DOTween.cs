// Stand-in for the DOTween plug-in: tweens advance on the engine stand-in's frame loop, linear
// whatever the ease, and write through their setter or target; it draws nothing.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, OutBack, OutBounce }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal float duration, delay, delayLeft, elapsed;
        internal int loops = 1, loopsDone;
        internal bool playing = true, started, killed, hasTarget;
        internal UnityEngine.Object target;
        internal TweenCallback onStart, onUpdate, onComplete;

        static Tween()
        {
            // Independent of Time.timeScale, as the game's DOTween settings have it: its modals and
            // its fail screen tween while the game is paused.
            Engine.FrameEnd += () => Tick(UnityEngine.Time.unscaledDeltaTime);
            Engine.Resetting += () => { foreach (var t in tweens) t.killed = true; tweens.Clear(); };
        }

        // Created tweens play at once, from the next tick.
        internal Tween(UnityEngine.Object target, float duration)
        {
            this.target = target;
            hasTarget = target is not null;
            this.duration = duration;
            tweens.Add(this);
        }

        internal abstract void Begin();
        internal abstract void Apply(float t);

        static void Tick(float dt)
        {
            foreach (var t in tweens.ToArray()) if (!t.killed && t.playing) t.Advance(dt);
            tweens.RemoveAll(t => t.killed);
        }

        void Advance(float dt)
        {
            if (hasTarget && target == null) { killed = true; return; }
            if (delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > 0) return;
                dt = -delayLeft;
                delayLeft = 0;
            }
            if (!started)
            {
                started = true;
                Begin();
                Invoke(onStart);
            }
            elapsed += dt;
            while (duration > 0 && elapsed >= duration && (loops < 0 || loopsDone + 1 < loops))
            {
                elapsed -= duration;
                loopsDone++;
            }
            if (duration > 0 && elapsed < duration)
            {
                Apply(elapsed / duration);
                Invoke(onUpdate);
                return;
            }
            Complete();
        }

        internal void Complete()
        {
            if (killed) return;
            if (!started) { started = true; Begin(); Invoke(onStart); }
            Apply(1);
            Invoke(onUpdate);
            killed = true;
            Invoke(onComplete);
        }

        internal void Rewind(bool includeDelay, float changeDelayTo)
        {
            if (killed) return;
            if (started) Apply(0);
            if (changeDelayTo >= 0) delay = changeDelayTo;
            delayLeft = includeDelay ? delay : 0;
            elapsed = 0;
            loopsDone = 0;
            playing = true;
        }

        static void Invoke(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { UnityEngine.Debug.LogError(e); }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> begin;
        Action<float> apply;

        // begin reads the start value when the tween starts and gives what writes a point of the way.
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin) : base(target, duration) => this.begin = begin;

        internal override void Begin() => apply = begin();
        internal override void Apply(float t) => apply?.Invoke(t);
    }

    public sealed class Sequence : Tween
    {
        internal Sequence() : base(null, 0) { }
        internal override void Begin() { }
        internal override void Apply(float t) { }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new Tweener(null, duration, () =>
            {
                int start = getter();
                return t => setter((int)Math.Round(start + (endValue - start) * (double)t));
            });
    }

    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snapping) => snapping ? MathF.Round(v) : v;

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            new Tweener(target, duration, () =>
            {
                float start = target.localPosition.x;
                return t => { var p = target.localPosition; p.x = Snap(Mathf.Lerp(start, endValue, t), snapping); target.localPosition = p; };
            });

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            new Tweener(target, duration, () =>
            {
                float start = target.localPosition.y;
                return t => { var p = target.localPosition; p.y = Snap(Mathf.Lerp(start, endValue, t), snapping); target.localPosition = p; };
            });

        // Moves to endValue while hopping numJumps times jumpPower high.
        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            new Tweener(target, duration, () =>
            {
                Vector3 start = target.localPosition;
                int jumps = Math.Max(1, numJumps);
                return t =>
                {
                    float hop = t * jumps % 1f;
                    var p = Vector3.LerpUnclamped(start, endValue, t);
                    p.y += t < 1 ? jumpPower * 4 * hop * (1 - hop) : 0;
                    target.localPosition = snapping ? new Vector3(MathF.Round(p.x), MathF.Round(p.y), MathF.Round(p.z)) : p;
                };
            });

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(target, duration, () =>
            {
                // Both WorldAxisAdd and LocalAxisAdd just add endValue to the local Euler angles
                // here, whereas DOTween turns WorldAxisAdd about the world axes.
                Vector3 start = target.localEulerAngles, change = endValue;
                if (mode == RotateMode.Fast)
                    change = new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z));
                else if (mode == RotateMode.FastBeyond360) change = endValue - start;
                return t => target.localEulerAngles = start + change * t;
            });

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return t => target.localScale = Vector3.LerpUnclamped(start, endValue, t);
            });

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float start = target.localScale.y;
                return t => { var s = target.localScale; s.y = Mathf.Lerp(start, endValue, t); target.localScale = s; };
            });
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                Color start = target.color;
                return t => target.color = Color.LerpUnclamped(start, endValue, t);
            });

        public static Tweener DOFade(this Image target, float endValue, float duration) => Fade(target, endValue, duration);
        public static Tweener DOFade(this RawImage target, float endValue, float duration) => Fade(target, endValue, duration);

        static Tweener Fade(Graphic target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float start = target.color.a;
                return t => { var c = target.color; c.a = Mathf.Lerp(start, endValue, t); target.color = c; };
            });
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        /// <summary>
        /// The ease is dropped, so every tween here moves linearly, whereas DOTween shapes the
        /// motion by the ease set, or by its configured default ease when none is set.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = t.delayLeft = delay;
            return t;
        }

        // -1 loops for ever; each loop restarts from the start value.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.Complete();
            t.killed = true;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.playing = true;
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1) => t?.Rewind(includeDelay, changeDelayTo);
    }
}
