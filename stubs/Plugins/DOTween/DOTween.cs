// Stand-in for the DOTween plug-in (not its code): the DOTween entry points and the settings and control
// methods that the modules chain on tweens (SetEase, SetDelay, SetLoops, OnComplete, Kill, WaitForCompletion…).
// As in the plug-in they are extension methods, so a call on a null tween does nothing.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Tweener.Make(null, () => getter(), v => setter(v), endValue, duration, (a, b, t) => a + (b - a) * t);

        /// <summary>Stops the running top-level tweens of a target; returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (var t in Tween.Running())
                if (target != null && !t.killed && t.parent == null && ReferenceEquals(t.target, target)) { t.Stop(complete); n++; }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in Tween.Running())
                if (!t.killed && t.parent == null) { t.Stop(complete); n++; }
            return n;
        }

        internal static int Pause(object target)
        {
            int n = 0;
            foreach (var t in Tween.Running())
                if (!t.killed && t.parent == null && ReferenceEquals(t.target, target)) { t.playing = false; n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started) t.delay = System.Math.Max(0f, delay);
            return t;
        }

        /// <summary>-1 repeats forever (the tween never completes).</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.started) t.loops = loops < 0 ? -1 : System.Math.Max(1, loops);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween => t.SetLoops(loops);

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onUpdate = action;
            return t;
        }

    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween without its callbacks; with complete it first goes to its end (and runs them).</summary>
        public static void Kill(this Tween t, bool complete = false) { t?.Stop(complete); }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.playing = true;
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (t != null) t.playing = true;
        }

        /// <summary>For a coroutine: waits until the tween has completed or was stopped.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => t == null ? null : new WaitForTween(t);

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween _tween;
            internal WaitForTween(Tween tween) { _tween = tween; }
            public override bool keepWaiting => !_tween.completed && !_tween.killed;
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
    // Imported by a caller, nothing in it is called; a namespace exists in an assembly only through a type.
    static class NamespaceMarker { }
}
