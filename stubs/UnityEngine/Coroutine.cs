// Stand-in for the Unity engine (not Unity's code): coroutines and yield instructions.
// A coroutine runs at once to its first yield, then resumes on the frames its yields ask for:
// null or any other value = next frame, WaitForSeconds = frame clock, WaitUntil/WaitWhile and other
// CustomYieldInstructions = each frame until done, WaitForEndOfFrame = end of this frame,
// IEnumerator = run nested to its end, Coroutine = wait for it, AsyncOperation = wait until isDone.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait;
        int _frame;
        float _until;
        internal readonly MonoBehaviour Owner;
        public bool Finished { get; private set; }

        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            Owner = owner;
            _stack.Push(routine);
            EngineLoop.Coroutines.Add(this);
            Resume();
        }

        public void Stop() { Finished = true; _stack.Clear(); }

        internal void Step(bool endOfFrame)
        {
            if (Finished) return;
            if (_wait is WaitForEndOfFrame) { if (!endOfFrame) return; }
            else if (endOfFrame) return;
            if (!Ready(_wait) || (!(_wait is WaitForEndOfFrame) && _frame == Time.frameCount)) return;
            _wait = null;
            Resume();
        }

        void Resume()
        {
            while (_stack.Count > 0)
            {
                var top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (Finished) return;
                if (!more) { _stack.Pop(); continue; }
                var cur = top.Current;
                if (cur is IEnumerator nested) { _stack.Push(nested); continue; }
                if (cur is WaitForSeconds w) _until = Time.time + w.Seconds;
                _wait = cur ?? NextFrame.Instance;
                _frame = Time.frameCount;
                return;
            }
            Finished = true;
        }

        bool Ready(object wait)
        {
            switch (wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= _until;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine co: return co.Finished;
                case AsyncOperation op: return op.isDone;
                case NextFrame n: return true;
                default: return true;
            }
        }

        sealed class NextFrame { internal static readonly NextFrame Instance = new NextFrame(); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float _until;
        public WaitForSecondsRealtime(float seconds) { _until = Time.realtimeSinceStartup + seconds; }
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Ready has no case for this type, so here it resumes on the next frame like yield null; Unity
    /// resumes it after the next fixed physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps straight from 0 to 1 here, while Unity reports in-between values as the
        /// operation proceeds.
        /// </summary>
        public virtual float progress => isDone ? 1f : 0f;
        /// <summary>
        /// A handler added after Complete has run is never called here; Unity calls such a late
        /// handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}
