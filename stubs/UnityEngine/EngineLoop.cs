// Stand-in for the Unity engine (not Unity's code): the frame loop that the host drives.
// Each Tick advances the clock, runs Start/Update/LateUpdate of live behaviours, steps the coroutines,
// destroys what Destroy marked this frame and runs actions posted from other threads. Nothing here is Unity API; the host calls it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();

        /// <summary>Raised once per frame after the behaviours, for the host's own per-frame work.</summary>
        public static event Action OnFrame;

        /// <summary>Runs an action on the frame thread at the next tick.</summary>
        public static void Post(Action action) { s_posted.Enqueue(action); }

        /// <summary>An object loaded from a prefab whose art is missing: lenient, see Object.cs. nodeMade is told of
        /// each node that Find makes in it (or in a copy of it), with the node's path in the prefab, and of the root ("").</summary>
        public static GameObject NewPrefabObject(string name, Action<GameObject, string> nodeMade = null)
        {
            var root = new GameObject(name, true) { NodeMade = nodeMade };
            nodeMade?.Invoke(root, "");
            return root;
        }

        public static void Tick(float deltaTime)
        {
            Time.Advance(deltaTime);
            while (s_posted.TryDequeue(out var a)) Safe(a);

            foreach (var b in Behaviours.ToArray())
                if (b.isActiveAndEnabled) b.CallStartOnce();
            foreach (var b in Behaviours.ToArray())
                if (b.isActiveAndEnabled) b.Call("Update");
            StepCoroutines(false);
            foreach (var b in Behaviours.ToArray())
                if (b.isActiveAndEnabled) b.Call("LateUpdate");
            Safe(() => OnFrame?.Invoke());
            Object.DestroyPending();
            StepCoroutines(true);
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in Coroutines.ToArray())
                if (!c.Finished) c.Step(endOfFrame);
            Coroutines.RemoveAll(c => c.Finished);
        }

        internal static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
