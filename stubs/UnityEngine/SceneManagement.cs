// Stand-in for UnityEngine.SceneManagement: the active scene's name and loading by name. A load happens at the end of
// the frame: the scene's objects (all but DontDestroyOnLoad ones) are destroyed, then StandIn.SceneBuilder (filled by
// the start program) makes the new scene's root objects; their Awake/OnEnable run, then sceneLoaded is raised.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string sceneName;
        public string name => sceneName;
    }

    public static class SceneManager
    {
        static Scene active;
        static string pending;
        static AsyncOperation pendingOp;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) { pending = sceneName; pendingOp = null; }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            pending = sceneName;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        internal static void Clear() { active = default(Scene); pending = null; pendingOp = null; sceneLoaded = null; }

        internal static void EndOfFrame()
        {
            if (pending == null) return;
            if (pendingOp != null && !pendingOp.allowSceneActivation) { pendingOp.progress = 0.9f; return; }
            var op = pendingOp;
            string name = pending;
            pending = null; pendingOp = null;
            Load(name);
            op?.Finish();
        }

        internal static void Load(string name)
        {
            foreach (var g in Engine.gameObjects.Where(g => g.tr.par == null && !g.keep && !g.asset).ToList()) Engine.DestroyNow(g);
            active = new Scene { sceneName = name };
            int before = Engine.gameObjects.Count;
            Engine.Build(() => StandIn.SceneBuilder?.Invoke(name));
            foreach (var g in Engine.gameObjects.Skip(before).Where(g => g.tr.par == null).ToList()) Engine.Refresh(g, true);
            try { sceneLoaded?.Invoke(active, LoadSceneMode.Single); }
            catch (Exception e) { Engine.Log(e); }
        }
    }
}
