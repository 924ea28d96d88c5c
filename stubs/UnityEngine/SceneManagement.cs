// Stand-in of the Unity engine: scenes (no scene files: a load records the scene and clears the old one's objects) and the Social API (nobody signed in).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        internal string sceneName;
        public string name { get { return sceneName ?? ""; } }
    }

    public static class SceneManager
    {
        internal static Scene active;
        static int handles;
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal static bool inFrame;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return active; }

        internal static List<Transform> Roots() { return GameObject.all.Where(g => g && g.transform.parent == null).Select(g => g.transform).ToList(); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { var op = new AsyncOperation(); Queue(sceneName, mode, op); return op; }

        static void Queue(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (op != null)
            {
                bool done = false;
                op.doneWhen = () => done;
                // Progress is set to 0.9 at once, while in Unity it climbs toward 0.9 as the scene
                // loads.
                op.progressValue = 0.9f;
                pending.Add((name, mode, op));
                op.onLoaded = () => done = true;
                return;
            }
            pending.Add((name, mode, null));
            // Outside a frame, the load happens right away; Unity's LoadScene always completes in
            // the next frame. Inside a frame, this stub waits for the frame's end.
            if (!inFrame) LoadPending();
        }

        internal static void LoadPending()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.op != null && !p.op.allowSceneActivation) continue;
                pending.Remove(p);
                Load(p.name, p.mode);
                p.op?.onLoaded();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            Scene old = active;
            // Any name loads as a new empty scene in this stub; Unity logs an error and loads
            // nothing for a scene that is not in the build.
            var scene = new Scene { handle = ++handles, sceneName = name };
            if (mode == LoadSceneMode.Additive)
            {
                Raise(() => sceneLoaded?.Invoke(scene, mode));
                return;
            }
            foreach (Transform root in Roots())
                if (!root.gameObject.keepOnLoad) Object.DestroyNow(root.gameObject);
            active = scene;
            Raise(() => sceneLoaded?.Invoke(scene, mode));
            Raise(() => activeSceneChanged?.Invoke(old, scene));
        }

        static void Raise(Action raise)
        {
            try { raise(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset()
        {
            active = new Scene();
            pending.Clear();
            sceneLoaded = null; activeSceneChanged = null;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        bool underage { get; }
    }
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
        bool hidden { get; }
        DateTime lastReportedDate { get; }
    }
    public interface IAchievementDescription
    {
        string id { get; set; }
        string title { get; }
        string achievedDescription { get; }
        string unachievedDescription { get; }
        bool hidden { get; }
        int points { get; }
    }
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    sealed class LocalPlatform : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser { get { return this; } }
        public string userName { get { return ""; } }
        public string id { get { return "0"; } }
        public bool authenticated { get { return false; } }
        public bool underage { get { return false; } }
        public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
        public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback?.Invoke(new IAchievementDescription[0]); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform platform;
        public static ISocialPlatform Active { get { return platform ?? (platform = new LocalPlatform()); } set { platform = value; } }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { Active.LoadAchievementDescriptions(callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
