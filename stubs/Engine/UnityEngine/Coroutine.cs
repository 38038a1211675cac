// Stand-in for the Unity engine's coroutines, yield instructions and Invoke (not the real engine): a scheduler run by EngineLoop.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// EngineLoop's frames drive the coroutines. Start runs a routine up to its first waiting
    /// yield, and nested enumerators run at once. ResumeDue resumes routines whose wait is over and
    /// drops those whose owner is destroyed or inactive. Unlike Unity, WaitForFixedUpdate waits
    /// only for the next frame. CustomYieldInstruction does not implement IEnumerator, and
    /// AsyncOperation offers only isDone, without progress or a completed event.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal int WaitFrame;
        internal float ResumeAt;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            Owner = owner;
            Root = root;
            MethodName = methodName;
            Stack.Push(root);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool _isDone;

        internal AsyncOperation() { }

        public bool isDone { get { return _isDone; } }

        internal void Complete() { _isDone = true; }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine(owner, routine, methodName);
            s_running.Add(co);
            Step(co);
            return co;
        }

        static bool OwnerGone(Coroutine co)
        {
            return co.Owner._destroyed || co.Owner.gameObject == null || !co.Owner.gameObject.activeInHierarchy;
        }

        // Runs the coroutine until its next yield that waits (nested enumerators run at once, as in Unity).
        static void Step(Coroutine co)
        {
            while (!co.Done)
            {
                if (OwnerGone(co)) { Finish(co); return; }
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.Done) return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    co.Stack.Push((IEnumerator)y);
                    continue;
                }
                co.Wait = y;
                co.WaitFrame = Time.frameCount;
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) co.ResumeAt = Time.time + ws.Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co.Wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= co.WaitFrame) return false;
            if (y == null) return true;
            if (y is WaitForSeconds) return Time.time >= co.ResumeAt;
            Coroutine other = y as Coroutine;
            if (other != null) return other.Done;
            CustomYieldInstruction custom = y as CustomYieldInstruction;
            if (custom != null)
            {
                try { return !custom.keepWaiting; }
                catch (Exception e) { Debug.LogException(e); return true; }
            }
            AsyncOperation op = y as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        internal static void ResumeDue(bool endOfFrame)
        {
            foreach (Coroutine co in s_running.ToArray())
            {
                if (co.Done) continue;
                if (OwnerGone(co)) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        internal static bool AnyWaitingOneFrame()
        {
            foreach (Coroutine co in s_running)
            {
                object y = co.Wait;
                if (y == null || y is WaitForFixedUpdate || y is WaitForEndOfFrame) return true;
                if (!(y is WaitForSeconds || y is Coroutine || y is CustomYieldInstruction || y is AsyncOperation)) return true;
            }
            return false;
        }

        static void Finish(Coroutine co)
        {
            co.Done = true;
            s_running.Remove(co);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_running.Where(c => ReferenceEquals(c.Owner, owner) && c.Root == routine).ToList()) Finish(co);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.Owner, owner)) Finish(routine);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_running.Where(c => ReferenceEquals(c.Owner, owner) && c.MethodName == methodName).ToList()) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_running.Where(c => ReferenceEquals(c.Owner, owner)).ToList()) Finish(co);
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_running) co.Done = true;
            s_running.Clear();
        }
    }

    // Invoke / InvokeRepeating by method name, on scaled time.
    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
            public float Repeat;
        }

        static readonly List<Entry> s_entries = new List<Entry>();

        internal static void Add(MonoBehaviour target, string methodName, float time, float repeatRate)
        {
            s_entries.Add(new Entry { Target = target, Method = methodName, Due = Time.time + Math.Max(0f, time), Repeat = repeatRate });
        }

        internal static void RunDue()
        {
            foreach (Entry e in s_entries.ToArray())
            {
                if (!s_entries.Contains(e) || e.Due > Time.time) continue;
                if (e.Target._destroyed) { s_entries.Remove(e); continue; }
                if (e.Repeat > 0f) e.Due += e.Repeat;
                else s_entries.Remove(e);
                MethodInfo m = EngineLoop.FindMessageMethod(e.Target.GetType(), e.Method, null);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
                    s_entries.Remove(e);
                    continue;
                }
                EngineLoop.Invoke(e.Target, m, null);
            }
        }

        internal static void Cancel(MonoBehaviour target, string methodName)
        {
            s_entries.RemoveAll(e => ReferenceEquals(e.Target, target) && (methodName == null || e.Method == methodName));
        }

        internal static bool IsInvoking(MonoBehaviour target, string methodName)
        {
            return s_entries.Any(e => ReferenceEquals(e.Target, target) && (methodName == null || e.Method == methodName));
        }

        internal static void Clear() { s_entries.Clear(); }
    }
}
