// Stand-in for UnityEngine.GameObject: components, active state, name/tag/layer, Find/FindWithTag, SendMessage.
// A placeholder object (made for an unset serialized field, a scene root, a Resources prefab, or a clone of one)
// answers GetComponent<T>() by adding a T when it has none, as the missing scene data would have provided one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool selfActive = true;
        internal bool placeholder;  // answers GetComponent<T> by adding a T
        internal bool named;        // a scene root or prefab whose components the start names
        internal bool loose;        // a placeholder for a field, under the field's holder until its parent is asked for
        internal bool asset;        // a Resources prefab: outside every scene, never active in the hierarchy
        internal bool keep;         // DontDestroyOnLoad root
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            comps.Add(tr);
            Engine.gameObjects.Add(this);
            if (components != null)
                foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag, and null becomes Untagged; Unity rejects a tag that is
        /// not defined in its tag manager.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }
        public bool CompareTag(string t) => tagName == t;
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (tr.par == null ? !asset && !destroyed : tr.par.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            Engine.Refresh(this, true);
        }

        public Component AddComponent(Type type) => Engine.AddComponent(this, type, 0);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return placeholder ? Engine.AddPlaceholderComponent(this, type) : null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var found = Engine.InChildren(this, type, includeInactive).FirstOrDefault();
            return found ?? (placeholder && (includeInactive || activeInHierarchy) ? Engine.AddPlaceholderComponent(this, type) : null);
        }
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray();

        public Component GetComponentInParent(Type type)
        {
            for (var t = tr; t != null; t = t.par)
                if (t.go.activeInHierarchy)
                    foreach (var c in t.go.comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (var c in comps.OfType<MonoBehaviour>().ToArray())
                any |= Engine.Send(c, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/');
                int cut = parts.IndexOf('/');
                string rootName = cut < 0 ? parts : parts.Substring(0, cut);
                foreach (var g in Engine.SceneObjects())
                    if (g.tr.par == null && g.name == rootName)
                    {
                        var t = cut < 0 ? g.tr : g.tr.FindExisting(parts.Substring(cut + 1));
                        if (t != null && t.go.activeInHierarchy) return t.go;
                    }
                return null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// An undefined tag gives null or an empty array in this stub, whereas Unity throws for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.SceneObjects().FirstOrDefault(g => g.tagName == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.SceneObjects().Where(g => g.tagName == tag && g.activeInHierarchy).ToArray();
    }
}
