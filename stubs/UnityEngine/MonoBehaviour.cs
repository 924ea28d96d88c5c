// Stand-in of the Unity engine: MonoBehaviour (messages, coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void print(object message) { Debug.Log(message); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        internal object Message(string name, object arg = null)
        {
            MethodInfo m = FindMethod(GetType(), name);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
                // This stub runs an enumerator returned by Awake or OnEnable as a coroutine, just
                // as it does for Start. Unity runs only Start as a coroutine and reports an error
                // for a coroutine Awake or OnEnable.
                if (result is IEnumerator e && (name == "Start" || name == "Awake" || name == "OnEnable")) StartCoroutine(e);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal override void Wake()
        {
            if (destroyed) return;
            if (!awoken)
            {
                awoken = true;
                live.Add(this);
                Message("Awake");
                if (destroyed || !go.activeInHierarchy) return;
            }
            if (isEnabled) Message("OnEnable");
        }

        internal override void Dispose()
        {
            StopAllCoroutines();
            CancelInvoke();
            live.Remove(this);
            if (awoken) Message("OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Run(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object routine = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return routine == null ? null : Run((IEnumerator)routine, methodName);
        }
        Coroutine Run(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, methodName = methodName };
            c.stack.Push(routine);
            PlayerLoopHost.coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in PlayerLoopHost.coroutines.ToArray()) if (c.owner == this && c.stack.Contains(routine)) c.Stop(); }
        public void StopCoroutine(string methodName) { foreach (Coroutine c in PlayerLoopHost.coroutines.ToArray()) if (c.owner == this && c.methodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in PlayerLoopHost.coroutines.ToArray()) if (c.owner == this) c.Stop(); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            PlayerLoopHost.invokes.Add(new PlayerLoopHost.Invocation { target = this, method = methodName, due = Time.time + time, repeat = repeatRate });
        }
        public void CancelInvoke() { PlayerLoopHost.invokes.RemoveAll(i => i.target == this); }
        public void CancelInvoke(string methodName) { PlayerLoopHost.invokes.RemoveAll(i => i.target == this && i.method == methodName); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Func<bool> waiting;
        internal bool endOfFrame, done;
        internal int steppedFrame = -1;

        internal void Stop() { done = true; stack.Clear(); PlayerLoopHost.coroutines.Remove(this); }

        internal bool Ready()
        {
            try { return waiting == null || waiting(); }
            catch (Exception e) { Debug.LogException(e); Stop(); return false; }
        }

        internal void Step()
        {
            steppedFrame = Time.frameCount;
            waiting = null; endOfFrame = false;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is WaitForSeconds ws) { float until = Time.time + ws.seconds; waiting = () => Time.time >= until; }
                else if (y is WaitForEndOfFrame) endOfFrame = true;
                else if (y is CustomYieldInstruction cy) waiting = () => !cy.keepWaiting;
                else if (y is IEnumerator nested) { stack.Push(nested); continue; }
                else if (y is AsyncOperation op) waiting = () => op.isDone;
                else if (y is Coroutine other) waiting = () => other.done;
                return;
            }
            if (!done) Stop();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneWhen = () => true;
        internal float progressValue;
        internal Action onLoaded;
        public bool isDone { get { return doneWhen(); } }
        public float progress { get { return isDone ? 1f : progressValue; } }
        public bool allowSceneActivation { get; set; } = true;
    }
}
