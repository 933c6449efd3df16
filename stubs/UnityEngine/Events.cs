// Stand-in for the Unity engine (not Unity's code): UnityAction delegates and UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> Calls = new List<Delegate>();
        public void RemoveAllListeners() { Calls.Clear(); }
        /// <summary>
        /// This is always 0 here, because the stub has no listeners set in the inspector; Unity
        /// counts the serialized ones.
        /// </summary>
        public int GetPersistentEventCount() => 0;
        /// <summary>Number of listeners added at run time (stand-in helper for the host's screen).</summary>
        public int ListenerCount => Calls.Count;
        protected void Add(Delegate d) { if (d != null) Calls.Add(d); }
        protected void Remove(Delegate d) { Calls.Remove(d); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (UnityAction c in Calls.ToArray()) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 a) { foreach (UnityAction<T0> c in Calls.ToArray()) c(a); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 a, T1 b) { foreach (UnityAction<T0, T1> c in Calls.ToArray()) c(a, b); }
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 a, T1 b, T2 c2) { foreach (UnityAction<T0, T1, T2> c in Calls.ToArray()) c(a, b, c2); }
    }
}
