// Stand-in for Unity's MonoBehaviour and its coroutines (Coroutine, WaitForSeconds,
// CustomYieldInstruction): the lifecycle methods are found by name and called by Engine.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();

        // Calls the script's method of that name, private ones too, if it has one.
        internal object Call(string method, params object[] args)
        {
            var key = (GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo m))
                methods[key] = m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null);
            // An exception thrown by the called method reaches the caller here, whereas Unity logs
            // exceptions from Awake, Update and the like and carries on.
            return m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal void SetLive(bool live)
        {
            if (!live) { Engine.Stop(this); return; }
            if (!awoken) { awoken = true; Call("Awake"); }
            Call("OnEnable");
            if (!started && !Engine.pendingStart.Contains(this)) Engine.pendingStart.Add(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.Start(new Coroutine { routine = routine, owner = this });
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return Engine.Start(new Coroutine { routine = (IEnumerator)Call(methodName), owner = this, method = methodName });
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Engine.coroutines.Where(c => ReferenceEquals(c.owner, this) && c.method == methodName)) c.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string method;
        internal bool done;
        internal object wait;
        internal int frame;
        internal float until;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
}
