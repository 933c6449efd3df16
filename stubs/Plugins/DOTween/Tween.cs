// Stand-in for the DOTween plug-in (not its code): tweens on the engine stand-in's frame clock.
// Every live top-level tween is stepped once a frame (from EngineLoop.OnFrame, starting the frame after it was
// made) by Time.deltaTime. A tween waits out its delay, reads its start value, moves toward the end value
// along its ease and sets the end value when its duration has passed, then runs its callbacks and is dropped.
// A tween whose target was destroyed stops without completing. A Sequence plays its appended tweens,
// intervals and callbacks one after another on its own timeline; the tweens nested in it are not stepped alone.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuint, InCirc, OutCirc, InBack, OutBack }
    public enum LoopType { Restart }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum PathType { Linear, CatmullRom, CubicBezier }
    public enum PathMode { Full3D }

    public abstract class Tween
    {
        static readonly List<Tween> s_running = new List<Tween>();
        static bool s_hooked;

        public TweenCallback onComplete;
        internal TweenCallback onStart, onUpdate;
        internal object target;
        internal float delay, duration;
        internal int loops = 1;
        internal Ease ease;
        internal bool playing = true, started, completed, killed;
        internal Sequence parent;
        float _position;
        int _loop, _madeFrame;

        internal Tween(object target, float duration, Ease ease)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.ease = ease;
            _madeFrame = Time.frameCount;
            s_running.Add(this);
            if (!s_hooked) { s_hooked = true; EngineLoop.OnFrame += StepAll; }
        }

        internal float Length => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        static void StepAll()
        {
            foreach (var t in s_running.ToArray())
                if (t.playing && !t.killed && t.parent == null && t._madeFrame != Time.frameCount) t.Goto(t._position + Time.deltaTime);
            s_running.RemoveAll(t => t.killed || t.parent != null);
        }

        internal static IEnumerable<Tween> Running() => s_running.ToArray();

        /// <summary>Reads the start values (once, when the delay has passed).</summary>
        internal abstract void Startup();
        /// <summary>Shows the state at a fraction of one loop, the ease already applied.</summary>
        internal abstract void Apply(float fraction);
        /// <summary>Goes back to the start of a loop (a Sequence rewinds its children).</summary>
        internal virtual void Rewind() { }

        bool TargetGone() => target is UnityEngine.Object o && o == null;

        /// <summary>Moves the tween to a time since it was started, its delay included.</summary>
        internal void Goto(float time)
        {
            if (killed || completed) return;
            _position = time;
            if (time < delay) return;
            if (TargetGone()) { killed = true; return; }
            if (!started)
            {
                started = true;
                if (!Safe(Startup)) { killed = true; return; }
                Call(onStart);
            }
            float local = time - delay;
            bool done = loops >= 0 && local >= duration * loops;
            int loop = done || duration <= 0 ? Math.Max(0, loops - 1) : (int)(local / duration);
            float fraction = done || duration <= 0 ? 1f : (local - loop * duration) / duration;
            while (_loop < loop) { Safe(() => Apply(1f)); Rewind(); _loop++; }
            Safe(() => Apply(Eases.Value(ease, fraction)));
            Call(onUpdate);
            if (!done || killed) return;
            completed = true;
            if (parent == null) killed = true;
            Call(onComplete);
        }

        /// <summary>Back to the start of a run of the owning Sequence: the start values are kept.</summary>
        internal void Reset()
        {
            completed = false;
            _position = 0;
            _loop = 0;
            Rewind();
        }

        /// <summary>Stops the tween; with complete, a run not yet finished (or the current loop of an endless one) first goes to its end.</summary>
        internal void Stop(bool complete)
        {
            if (killed) return;
            if (complete && !completed)
            {
                if (loops < 0) loops = _loop + 1;
                Goto(Length);
            }
            killed = true;
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback != null) Safe(() => callback());
        }

        static bool Safe(Action action)
        {
            try { action(); return true; }
            catch (Exception e) { Debug.LogException(e); return false; }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> _startup;
        Action<float> _apply;

        internal Tweener(object target, float duration, Func<Action<float>> startup) : base(target, duration, Ease.OutQuad) { _startup = startup; }

        /// <summary>A tween of a value: reads the start with getter when it starts, sets lerp(start, end, t) with setter.</summary>
        internal static Tweener Make<T>(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
            => new Tweener(target, duration, () => { T start = getter(); return p => setter(lerp(start, end, p)); });

        internal override void Startup() { _apply = _startup(); }
        internal override void Apply(float fraction) { _apply(fraction); }
    }

    public sealed class Sequence : Tween
    {
        sealed class Step
        {
            internal float at;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool fired;
        }

        readonly List<Step> _steps = new List<Step>();
        float _intervals;

        internal Sequence() : base(null, 0f, Ease.Linear) { }

        /// <summary>The end of the timeline so far: where Append puts the next step.</summary>
        internal float End()
        {
            float end = _intervals;
            foreach (var s in _steps) end = Math.Max(end, s.at + (s.tween?.Length ?? 0f));
            return end;
        }

        public Sequence Append(Tween t)
        {
            if (t != null && !t.killed) Add(t, null);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (callback != null) Add(null, callback);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            _intervals = End() + Math.Max(0f, interval);
            duration = End();
            return this;
        }

        void Add(Tween tween, TweenCallback callback)
        {
            if (tween != null) tween.parent = this;
            _steps.Add(new Step { at = End(), tween = tween, callback = callback });
            duration = End();
        }

        /// <summary>Children's delays or loops may have been set after they were appended.</summary>
        internal override void Startup() { duration = End(); }

        internal override void Apply(float fraction)
        {
            float time = Math.Min(Math.Max(fraction, 0f), 1f) * duration;
            foreach (var s in _steps.ToArray())
            {
                if (time < s.at) continue;
                if (s.tween != null) s.tween.Goto(time - s.at);
                else if (!s.fired) { s.fired = true; Call(s.callback); }
            }
        }

        internal override void Rewind()
        {
            foreach (var s in _steps)
            {
                s.fired = false;
                s.tween?.Reset();
            }
        }
    }

    static class Eases
    {
        internal static float Value(Ease ease, float t)
        {
            const float s = 1.70158f;
            float u = 1f - t;
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (1f - (float)Math.Cos(t * Math.PI)) / 2;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1f - u * u;
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.OutCubic: return 1f - u * u * u;
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - u * u * u * u;
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - u * u);
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: return 1f + u * u * (-(s + 1) * u + s);
                default: return t;
            }
        }

        static float InOut(float t, int power)
            => t < 0.5f ? (float)Math.Pow(2 * t, power) / 2 : 1f - (float)Math.Pow(2 - 2 * t, power) / 2;
    }
}
