// Stand-in for DOTween's tweens (DG.Tweening Tween, Tweener, Ease and the settings extensions): each tween really runs
// on the stand-in engine's clock (StandIn.EachFrame, scaled time), waits its delay, eases from the value it finds at its
// start to its end value, calls OnStart, OnUpdate and OnComplete, and is killed at the end (autoKill). Nothing renders.
// A tween whose target object has been destroyed is dropped silently (DOTween's safe mode).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InQuad, OutQuad }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool playing = true, started, done, killed, autoKill = true;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal Action startup;          // takes the start value, when the delay is over
        internal Action<float> apply;     // sets the value for an eased position 0..1

        static readonly List<Tween> running = new List<Tween>();
        static bool hooked;

        internal void Run()
        {
            if (!hooked)
            {
                hooked = true;
                StandIn.EachFrame += () => Advance(Time.deltaTime);
                StandIn.Resetting += running.Clear;
            }
            running.Add(this);
        }

        internal static IEnumerable<Tween> With(object target) => running.FindAll(t => !t.killed && ReferenceEquals(t.target, target));

        static void Advance(float dt)
        {
            foreach (var t in running.ToArray())
            {
                if (t.killed || !t.playing) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.Kill(false); continue; }
                t.elapsed += dt;
                if (t.elapsed >= t.delay) t.Step(t.duration <= 0 ? 1 : Mathf.Clamp01((t.elapsed - t.delay) / t.duration));
            }
        }

        void Step(float position)
        {
            try
            {
                if (!started)
                {
                    started = true;
                    startup?.Invoke();
                    onStart?.Invoke();
                }
                apply?.Invoke(Eased(position));
                onUpdate?.Invoke();
                if (position < 1) return;
                playing = false;
                done = true;
                onComplete?.Invoke();
            }
            catch (Exception e) { Debug.LogException(e); }
            if (position >= 1 && autoKill) Kill(false);
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                default: return t * (2 - t);
            }
        }

        internal void Kill(bool complete)
        {
            if (killed) return;
            if (complete) Complete();
            killed = true;
            playing = false;
            running.Remove(this);
        }

        // Goes to the end at once, with the callbacks of the end.
        internal void Complete()
        {
            if (killed || done) return;
            elapsed = delay + duration;
            Step(1);
        }
    }

    public class Tweener : Tween
    {
        internal static float Lerp(float a, float b, float p) => a + (b - a) * p;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p) => a + (b - a) * p;

        internal static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> between)
        {
            var start = default(T);
            var tw = new Tweener { target = target, duration = duration };
            tw.startup = () => start = get();
            tw.apply = p => set(between(start, end, p));
            tw.Run();
            return tw;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
