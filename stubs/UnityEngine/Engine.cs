// Stand-in for the Unity engine's player loop (with Time and Application): the host runs a frame
// of a given length and unloads the scene; triggers are boxes of a Collider's size.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static int frameCount;

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            frameCount++;
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] starting = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour b in starting.Where(b => b.gameObject.activeInHierarchy))
                {
                    b.started = true;
                    b.Call("Start");
                }
            }
            Triggers();
            Each("Update");
            foreach (Coroutine c in coroutines.ToArray().Where(Due)) Advance(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var i in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                invokes.Remove(i);
                i.owner.Call(i.method);
            }
            Each("LateUpdate");
            foreach (AudioSource a in objects.SelectMany(o => o.components.OfType<AudioSource>()).ToArray()) a.Advance(deltaTime);
            foreach (GameObject o in doomed.ToArray()) o.DestroyNow();
            doomed.Clear();
        }

        // Destroys every object, calling OnDestroy, and starts the clock again.
        public static void UnloadScene()
        {
            foreach (GameObject o in objects.Where(o => o.transform.parent is null).ToArray()) o.DestroyNow();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            touching.Clear();
            Time.time = 0;
            Application.quitRequested = false;
        }

        // The newest behaviours first, as Unity tends to.
        static void Each(string method)
        {
            foreach (MonoBehaviour b in behaviours.ToArray().Reverse())
                if (b.started && b.gameObject.activeInHierarchy) b.Call(method);
        }

        // Pairs that begin to overlap get OnTriggerEnter; pairs that stop while both are active get
        // OnTriggerExit; a pair whose object is gone or inactive is dropped.
        static void Triggers()
        {
            // Here every pair of active overlapping colliders triggers. Unity needs a trigger
            // collider and a Rigidbody on one of the pair.
            var live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                    if (live[i].Overlaps(live[j])) now.Add((live[i], live[j]));
            foreach (var (a, b) in now.Except(touching))
            {
                Send(a, "OnTriggerEnter", b);
                Send(b, "OnTriggerEnter", a);
            }
            foreach (var (a, b) in touching.Except(now))
                if (a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                {
                    Send(a, "OnTriggerExit", b);
                    Send(b, "OnTriggerExit", a);
                }
            touching = now;
        }

        static void Send(Collider to, string method, Collider other)
        {
            foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (b.started && b.gameObject.activeInHierarchy) b.Call(method, other);
        }

        internal static Coroutine Start(Coroutine c)
        {
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            if (!c.routine.MoveNext()) { c.done = true; return; }
            c.wait = c.routine.Current;
            c.frame = frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        static bool Due(Coroutine c)
        {
            if (c.done) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.until;
                case Coroutine other: return other.done;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return frameCount > c.frame;
            }
        }

        // Coroutines and Invokes end with their behaviour's object.
        internal static void Stop(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines.Where(c => ReferenceEquals(c.owner, b))) c.done = true;
            invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
        }
    }

    public static class Time
    {
        /// <summary>
        /// These are plain settable fields here; Unity's Time.time and Time.deltaTime are
        /// read-only.
        /// </summary>
        public static float time, deltaTime;
    }

    public static class Application
    {
        // Read by the host, which then ends its loop and unloads the scene.
        public static bool quitRequested;

        public static void Quit()
        {
            // This only sets a flag. In a built Unity player, Quit ends the application.
            quitRequested = true;
        }
    }
}
