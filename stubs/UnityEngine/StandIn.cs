// Stand-in engine driver (not Unity API): what the start program (example/) and the tests use to run the game.
//   SceneBuilder         called when a scene loads, with the scene's name; it makes the scene's root objects with Root(...)
//   Root(name, types)    a scene root object with these components (a placeholder object: see GameObject)
//   Assets               Resources paths -> the component types on that prefab's root object, or one ScriptableObject type
//                        (Resources.Load/LoadAll answer from it; an unknown prefab path gives a blank prefab)
//   AssetBuilder         called with the path and the prefab or asset made for a path of Assets, once its parts exist and
//                        before they wake: the start sets the values a prefab file would hold
//   LoadFirstScene(name) loads the first scene at once; Step() runs one frame of FrameLength seconds;
//   RunFrames(n), RunSeconds(s) run frames until done or QuitRequested (Application.Quit)
//   Reset()              destroys every object and clears all engine state (hooks and assets too), for the next scenario
//   Show(c, text)        what the player sees: writes "<object path>: <text>" (used by the UI/TMPro stand-ins)
//   PathOf(g), AtPath(p) an object's path as Show writes it (siblings of one name told apart by [n]), and back
//   EachFrame, Resetting events for other stand-ins: per-frame work, and clearing their own static state
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class StandIn
    {
        public static float FrameLength = 1f / 30;
        public static Action<string> SceneBuilder;
        public static Action<string, Object> AssetBuilder;
        public static readonly Dictionary<string, Type[]> Assets = new Dictionary<string, Type[]>(StringComparer.OrdinalIgnoreCase);
        public static bool QuitRequested { get; internal set; }
        public static event Action EachFrame;
        public static event Action Resetting;

        public static GameObject Root(string name, params Type[] components)
        {
            var g = new GameObject(name, typeof(RectTransform)) { placeholder = true, named = true };
            // As a scene holds it: all its components are there before the first of them wakes (in a scene being
            // built, the scene's build waits for all its roots).
            if (Engine.deferred != null) foreach (var t in components) g.AddComponent(t);
            else
            {
                Engine.Build(() => { foreach (var t in components) g.AddComponent(t); });
                Engine.Refresh(g, true);
            }
            return g;
        }

        public static void LoadFirstScene(string name) => SceneManagement.SceneManager.Load(name);
        public static void Step() => Loop.Step(FrameLength);
        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }
        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / FrameLength - 1e-4));

        public static void Reset()
        {
            foreach (var g in Engine.gameObjects.Where(g => g.tr.par == null).ToList())
                try { Engine.DestroyNow(g); } catch (Exception e) { Engine.Log(e); }
            Engine.Clear();
            Loop.Clear();
            SceneManagement.SceneManager.Clear();
            Time.Reset();
            PlayerPrefs.DeleteAll();
            Resources.Clear();
            Debug.Reset();
            GUI.skin = null;
            SceneBuilder = null;
            AssetBuilder = null;
            Assets.Clear();
            QuitRequested = false;
            FrameLength = 1f / 30;
            Resetting?.Invoke();
        }

        internal static void RaiseEachFrame()
        {
            try { EachFrame?.Invoke(); } catch (Exception e) { Engine.Log(e); }
        }

        // A shown text's setter: keeps and writes out the new text only when it differs from the one shown.
        internal static bool ShowChange(Component c, ref string shown, string value)
        {
            value = value ?? "";
            if (value == shown) return false;
            shown = value;
            Show(c, value);
            return true;
        }

        public static void Show(Component c, string text) =>
            Console.Out.WriteLine(PathOf(c == null ? null : c.gameObject) + ": " + (text ?? "").Replace("\r", "").Replace("\n", "\\n"));

        // "Root/Child/...": a name that siblings share (the rows of a list) is followed by [n], its place among them from 1.
        public static string PathOf(GameObject g)
        {
            if (g == null) return "";
            var parts = new List<string>();
            for (var t = g.transform; t != null; t = t.par)
            {
                var same = Siblings(t).Where(s => s.go.name == t.go.name).ToList();
                parts.Add(t.go.name + (same.Count > 1 ? "[" + (same.IndexOf(t) + 1) + "]" : ""));
            }
            parts.Reverse();
            return string.Join("/", parts);
        }

        /// <summary>The object (active or not) at a path as PathOf writes it; a name without [n] is the first of that name.</summary>
        public static GameObject AtPath(string path)
        {
            Transform t = null;
            foreach (var part in path.Trim('/').Split('/'))
            {
                int open = part.EndsWith("]") ? part.LastIndexOf('[') : -1;
                string name = open > 0 ? part.Substring(0, open) : part;
                int n = open > 0 && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out var i) ? i : 1;
                t = (t == null ? Engine.SceneObjects().Where(g => g.tr.par == null).Select(g => g.tr) : t.kids)
                    .Where(k => k.go.name == name).Skip(n - 1).FirstOrDefault();
                if (t == null) return null;
            }
            return t?.go;
        }

        static IEnumerable<Transform> Siblings(Transform t) =>
            t.par != null ? t.par.kids : Engine.gameObjects.Where(g => g.tr.par == null && g.asset == t.go.asset).Select(g => g.tr);
    }
}
