// Stand-in for UnityEngine.SceneManagement: the active scene's name and loading by name. A load happens at the end of
// the frame: the scene's objects (all but DontDestroyOnLoad ones) are destroyed, then StandIn.SceneBuilder (filled by
// the start program) makes the new scene's root objects; their Awake/OnEnable run, then sceneLoaded is raised.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string sceneName;
        internal int index;
        public string name => sceneName;
    }

    public static class SceneManager
    {
        static Scene active;
        static int loads;
        static string pending;
        static AsyncOperation pendingOp;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) { pending = sceneName; pendingOp = null; }
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            pending = sceneName;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        internal static void Clear() { active = default(Scene); loads = 0; pending = null; pendingOp = null; sceneLoaded = null; }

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
            active = new Scene { sceneName = name, index = loads++ };
            int before = Engine.gameObjects.Count;
            Engine.hold++;
            Engine.deferred = new List<Action>();
            try
            {
                StandIn.SceneBuilder?.Invoke(name);
                var fills = Engine.deferred;
                Engine.deferred = null;
                foreach (var fill in fills) fill();
            }
            catch (Exception e) { Engine.Log(e); }
            finally { Engine.hold--; Engine.deferred = null; }
            foreach (var g in Engine.gameObjects.Skip(before).Where(g => g.tr.par == null).ToList()) Engine.Refresh(g, true);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
