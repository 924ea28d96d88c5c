// Stand-in of the Unity engine: PlayerLoopHost is the stand-in's frame driver that the host ticks (not a Unity name); Time follows its frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoopHost
    {
        internal class Invocation { public MonoBehaviour target; public string method; public float due, repeat; }
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Tuple<Object, float>> destroyQueue = new List<Tuple<Object, float>>();
        internal static readonly List<Task> requests = new List<Task>();

        public static void Frame(float deltaTime = 1f / 60f)
        {
            lock (requests)
            {
                requests.RemoveAll(t => t.IsCompleted);
                if (requests.Count > 0) Task.WaitAny(requests.ToArray(), TimeSpan.FromSeconds(deltaTime));
            }
            Time.Advance(deltaTime);
            SceneManager.inFrame = true;
            try { Tick(); } finally { SceneManager.inFrame = false; }
            Input.keysDown.Clear();
            SceneManager.LoadPending();
        }

        static void Tick()
        {
            for (int round = 0; round < 100; round++)
            {
                MonoBehaviour[] fresh = MonoBehaviour.live.Where(m => !m.started && Running(m)).ToArray();
                if (fresh.Length == 0) break;
                foreach (MonoBehaviour m in fresh) if (!m.started && Running(m)) { m.started = true; m.Message("Start"); }
            }
            // FixedUpdate runs exactly once per frame in this stub, whatever fixedDeltaTime is;
            // Unity runs it as many times as fixed steps fit into the elapsed time, possibly none.
            Each("FixedUpdate");
            Each("Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && !c.endOfFrame && c.steppedFrame != Time.frameCount && c.Ready()) c.Step();
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.due > Time.time || !invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.due += i.repeat; else invokes.Remove(i);
                if (!i.target) { invokes.Remove(i); continue; }
                if (MonoBehaviour.FindMethod(i.target.GetType(), i.method) == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                else i.target.Message(i.method);
            }
            Each("LateUpdate");
            foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.endOfFrame) c.Step();
            foreach (var d in destroyQueue.ToArray())
                if (d.Item2 <= Time.time) { destroyQueue.Remove(d); Object.DestroyNow(d.Item1); }
        }

        public static bool RunUntil(Func<bool> done, int maxFrames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Frame(deltaTime);
            }
            return done();
        }

        // Test hook, not Unity: a prefab that a test builds for a Resources path (the game's prefabs are engine content and are not written).
        // It is kept under an inactive holder, as an asset that nothing runs; Resources.Load hands it out.
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static GameObject prefabHolder;

        public static GameObject NewPrefab(string path)
        {
            if (!prefabHolder)
            {
                prefabHolder = new GameObject("Prefabs");
                prefabHolder.SetActive(false);
                Object.DontDestroyOnLoad(prefabHolder);
            }
            GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            prefab.transform.SetParent(prefabHolder.transform, false);
            return prefabs[path] = prefab;
        }

        public static void Reset()
        {
            prefabs.Clear();
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.transform.parent == null) Object.DestroyNow(go);
            foreach (GameObject go in GameObject.all.ToArray())
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            GameObject.all.Clear();
            MonoBehaviour.live.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Time.Reset();
            SceneManager.Reset();
            PlayerPrefs.prefs = null;
            Input.keysDown.Clear();
            EventSystems.EventSystem.current = null;
        }

        static bool Running(MonoBehaviour m) { return !m.destroyed && m.isEnabled && m.gameObject.activeInHierarchy; }

        static void Each(string message)
        {
            foreach (MonoBehaviour m in MonoBehaviour.live.ToArray())
                if (m.started && Running(m) && MonoBehaviour.FindMethod(m.GetType(), message) != null) m.Message(message);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// This value is only stored: it sets neither how often FixedUpdate runs nor the deltaTime
        /// seen there, both of which it governs in Unity.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = 0f; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
    }
}
