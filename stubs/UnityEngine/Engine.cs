// Stand-in engine internals (not Unity API): the live objects, the life cycle of MonoBehaviours (Awake, OnEnable,
// OnDisable, OnDestroy), messages found by reflection, destruction, cloning for Instantiate, and the placeholders
// that stand for the missing scene and prefab data (see DESIGN.md: blank objects for unset serialized reference fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        internal static List<Action> deferred;  // while a scene is built: placeholder filling waits until all roots exist
        internal static int hold;            // > 0 while a scene or a clone is being built: life cycle waits for Refresh
        const int MaxDepth = 3;              // placeholders inside placeholders, at most this deep
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly stubs = typeof(Engine).Assembly;

        internal static void Clear()
        {
            gameObjects.Clear(); behaviours.Clear(); scriptables.Clear(); doomed.Clear(); hold = 0; deferred = null;
        }

        // Makes objects as a scene or prefab would hold them: placeholders are given once all its components exist,
        // and no Awake runs until the caller refreshes the new objects.
        internal static void Build(Action make)
        {
            var outer = deferred;
            hold++;
            deferred = new List<Action>();
            try
            {
                make();
                var fills = deferred;
                deferred = null;
                foreach (var fill in fills) fill();
            }
            catch (Exception e) { Log(e); }
            finally { hold--; deferred = outer; }
        }

        internal static void Log(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.Error.WriteLine(e);
        }

        #region messages
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static bool Core(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(ScriptableObject) || t == typeof(Object) || t == typeof(object);

        internal static MethodInfo Method(Type type, string name)
        {
            var key = (type, name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = type; m == null && t != null && !Core(t); t = t.BaseType)
                    m = t.GetMethods(Members).Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                         .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                methods[key] = m;
            }
            return m;
        }

        // Calls a message; an exception is written to standard error (as Unity's console does) and the caller goes on.
        internal static object Call(object target, string name, object arg = null)
        {
            var m = Method(target.GetType(), name);
            return m == null ? null : Run(target, m, arg);
        }

        static object Run(object target, MethodInfo m, object arg)
        {
            try
            {
                if (m.GetParameters() is var ps && ps.Length == 0) return m.Invoke(target, null);
                return m.Invoke(target, new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (Exception e) { Log(e); return null; }
        }

        internal static bool Send(MonoBehaviour mb, string name, object value)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) return false;
            Run(mb, m, value);
            return true;
        }
        #endregion

        #region life cycle
        internal static Component AddComponent(GameObject go, Type type, int depth)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return type == typeof(RectTransform) ? ToRect(go) : go.tr;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: " + type.Name + " can't be added to " + go.name);
                return null;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && need != type && !go.comps.Any(need.IsInstanceOfType)) AddComponent(go, need, depth);
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || type == typeof(Canvas) || type == typeof(CanvasGroup)) ToRect(go);
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (Exception e) { Log(e); return null; }
            c.go = go;
            go.comps.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            // Unity's AddComponent leaves unset reference fields null; here Fill gives them
            // placeholders, at once or, while a scene or clone is being built, only after all of
            // its objects exist.
            if (deferred != null) deferred.Add(() => Fill(c, go, depth)); else Fill(c, go, depth);
            if (hold == 0) Refresh(go, false);
            return c;
        }

        // A root whose components the start names holds none of the project's own behaviours but those.
        internal static Component AddPlaceholderComponent(GameObject go, Type type) =>
            type.IsAbstract || !typeof(Component).IsAssignableFrom(type) || (go.named && type.Assembly != stubs) ? null : AddComponent(go, type, 1);

        internal static RectTransform ToRect(GameObject go)
        {
            if (go.tr is RectTransform rt) return rt;
            rt = new RectTransform { go = go };
            go.tr.MoveTo(rt);
            go.tr.destroyed = true;
            go.comps[0] = rt;
            go.tr = rt;
            return rt;
        }

        // Brings the MonoBehaviours of go (and its subtree when deep) in line with their active/enabled state.
        internal static void Refresh(GameObject go, bool deep)
        {
            if (hold > 0 || go.destroyed) return;
            bool act = go.activeInHierarchy;
            foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.go == go) Life(mb, act);
            if (deep) foreach (var k in go.tr.kids.ToArray()) Refresh(k.go, true);
        }

        static void Life(MonoBehaviour mb, bool act)
        {
            if (act && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed) return;
                act = mb.go.activeInHierarchy;
            }
            bool want = act && mb.enabled;
            if (want && !mb.enableSent) { mb.enableSent = true; Call(mb, "OnEnable"); }
            else if (!want && mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
            if (!act) Loop.Stop(mb, null, null, null);
        }

        internal static void AwakeAsset(ScriptableObject so)
        {
            scriptables.Add(so);
            so.awoken = true;
            Call(so, "Awake");
            Call(so, "OnEnable");
        }

        internal static void QueueDestroy(Object obj, float t) =>
            doomed.Add(new KeyValuePair<Object, float>(obj, t > 0 ? Time.time + t : float.NegativeInfinity));

        internal static void DestroyDue()
        {
            var due = doomed.Where(d => d.Value <= Time.time).ToList();
            doomed.RemoveAll(d => d.Value <= Time.time);
            foreach (var d in due) DestroyNow(d.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject g:
                    var all = new List<GameObject>();
                    Collect(g, all);
                    var mbs = all.SelectMany(x => x.comps.OfType<MonoBehaviour>()).ToList();
                    foreach (var mb in mbs) if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
                    foreach (var mb in mbs) if (mb.awoken) { mb.awoken = false; Call(mb, "OnDestroy"); }
                    foreach (var x in all)
                    {
                        x.destroyed = true;
                        gameObjects.Remove(x);
                        foreach (var c in x.comps) c.destroyed = true;
                    }
                    foreach (var mb in mbs) { mb.destroyed = true; Forget(mb); }
                    g.tr.par?.kids.Remove(g.tr);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. Destroy the game object instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour m)
                    {
                        if (m.enableSent) { m.enableSent = false; Call(m, "OnDisable"); }
                        if (m.awoken) { m.awoken = false; Call(m, "OnDestroy"); }
                        Forget(m);
                    }
                    c.destroyed = true;
                    c.go.comps.Remove(c);
                    break;
                case ScriptableObject so:
                    if (so.awoken) { so.awoken = false; Call(so, "OnDisable"); Call(so, "OnDestroy"); }
                    so.destroyed = true;
                    scriptables.Remove(so);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void Forget(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            Loop.Stop(mb, null, null, null);
            Loop.CancelInvoke(mb, null);
        }

        static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var k in g.tr.kids) Collect(k.go, into);
        }

        internal static void KeepOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (g == null) return;
            if (g.tr.par != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else g.keep = true;
        }
        #endregion

        #region finding
        static bool IsAsset(GameObject g) => g.tr.root.go.asset;
        internal static IEnumerable<GameObject> SceneObjects() => gameObjects.Where(g => !IsAsset(g)).ToList();
        internal static int RootIndex(Transform t) => gameObjects.Where(g => g.tr.par == null && g.asset == t.go.asset).ToList().IndexOf(t.go);

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return scriptables.Where(type.IsInstanceOfType).ToList();
            var live = SceneObjects().Where(g => g.activeInHierarchy);
            if (type == typeof(GameObject)) return live.ToList();
            return live.SelectMany(g => g.comps).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToList();
        }

        internal static IEnumerable<Component> InChildren(GameObject g, Type type, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) yield break;
            foreach (var c in g.comps.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var k in g.tr.kids.ToArray())
                foreach (var c in InChildren(k.go, type, includeInactive)) yield return c;
        }
        #endregion

        #region placeholders
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

        static bool IsObject(Type t) => t != null && typeof(Object).IsAssignableFrom(t);

        // The fields Unity would serialize: public or [SerializeField], not static, readonly, const or [NonSerialized].
        static FieldInfo[] SerializedFields(Type type)
        {
            if (!serialized.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !Core(t); t = t.BaseType)
                    list.AddRange(t.GetFields(Members).Where(f => !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))));
                serialized[type] = fields = list.ToArray();
            }
            return fields;
        }

        // Gives each unset serialized reference field of target a blank placeholder; arrays and lists of them an empty one;
        // a field of a [Serializable] class an instance of it. A field of a project's behaviour type hidden from the
        // inspector gets only one the scene or prefab holds (the code sets the others: a scene's player car, spawned later).
        // Two fields of one type each get an object of their own (unless the start names one).
        internal static void Fill(object target, GameObject owner, int depth)
        {
            if (depth >= MaxDepth) return;
            var fields = SerializedFields(target.GetType());
            foreach (var f in fields)
            {
                var ft = f.FieldType;
                if (f.GetValue(target) is Array given && IsObject(ft.GetElementType()))
                {
                    // An array the code sized: the scene would have set each of its elements.
                    for (int i = 0; i < given.Length; i++)
                        if (given.GetValue(i) == null) given.SetValue(Placeholder(ft.GetElementType(), owner, f.Name + i, depth + 1), i);
                    continue;
                }
                if (f.GetValue(target) != null) continue;
                object v = null;
                if (ft.IsArray && IsObject(ft.GetElementType())) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsObject(ft.GetGenericArguments()[0])) v = Activator.CreateInstance(ft);
                else if (ft.Assembly != stubs && typeof(Component).IsAssignableFrom(ft) && f.IsDefined(typeof(HideInInspector), true)) v = Held(ft, owner);
                else if (IsObject(ft)) v = Placeholder(ft, owner, f.Name, depth + 1, fields.Count(x => x.FieldType == ft) > 1);
                // A field of a plain [Serializable] class is never null in a deserialized object.
                else if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsAbstract && !ft.IsGenericType
                         && ft.Assembly != typeof(object).Assembly && ft.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(ft);
                if (v != null) f.SetValue(target, v);
            }
        }

        static Object Placeholder(Type ft, GameObject owner, string name, int depth, bool own = false)
        {
            // A field named for a prefab (itemPrefab, prefabObj) holds a prefab: a blank one outside the scene.
            if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) owner = null;
            try
            {
                if (ft == typeof(GameObject)) return PlaceholderChild(owner, name, true);
                if (typeof(Transform).IsAssignableFrom(ft)) return PlaceholderChild(owner, name, true).tr;
                if (typeof(Component).IsAssignableFrom(ft))
                {
                    // A project's own behaviour (or any of an abstract type): the scene or prefab would have pointed at
                    // the one it holds, if there is one (first in the owner's own object tree, then anywhere in the
                    // scene, active or not).
                    if (!own && Held(ft, owner) is Component there) return there;
                    return ft.IsAbstract ? null : AddComponent(PlaceholderChild(owner, name, true), ft, depth);
                }
                if (ft.IsAbstract) return null;
                // Where Unity would hold the asset set in the inspector, a field of an asset type
                // gets a blank instance made through its non-public constructor: a Sprite has no
                // texture and a zero rect, so Image.SetNativeSize with it sets a 0 by 0 size, and
                // a Texture2D is 2 by 2.
                var o = (Object)Activator.CreateInstance(ft, true);
                o.name = name;
                if (o is ScriptableObject so) { Fill(so, null, depth); AwakeAsset(so); }
                return o;
            }
            catch (Exception e) { Log(e); return null; }
        }

        static Component Held(Type ft, GameObject owner)
        {
            if ((ft.Assembly == stubs && !ft.IsAbstract) || owner == null) return null;
            return InChildren(owner.tr.root.go, ft, true).FirstOrDefault() ?? (IsAsset(owner) ? null :
                SceneObjects().SelectMany(g => g.comps).FirstOrDefault(c => !c.destroyed && ft.IsInstanceOfType(c)));
        }

        // A blank child of owner (or, without an owner, a blank asset outside the scene). Placeholders have a
        // RectTransform (a Transform that also serves where the code expects a UI object's).
        internal static GameObject PlaceholderChild(GameObject owner, string name, bool field = false)
        {
            var g = new GameObject(name, typeof(RectTransform)) { placeholder = true };
            if (owner == null) { g.asset = true; return g; }
            g.tr.par = owner.tr;
            owner.tr.kids.Add(g.tr);
            g.loose = field;
            return g;
        }

        // Puts a blank parent of the same name between a field's placeholder and the field's holder, in its place.
        internal static void PlaceholderParent(GameObject g)
        {
            g.loose = false;
            var owner = g.tr.par;
            if (owner == null) return;
            var holder = new GameObject(g.name, typeof(RectTransform)) { placeholder = true, loose = true };
            owner.kids[owner.kids.IndexOf(g.tr)] = holder.tr;
            holder.tr.par = owner;
            g.tr.par = holder.tr;
            holder.tr.kids.Add(g.tr);
        }

        internal static Transform PlaceholderPath(Transform from, string path)
        {
            var t = from;
            foreach (var part in path.Split('/'))
                if (part.Length > 0) t = t.FindExisting(part) ?? PlaceholderChild(t.go, part).tr;
            return t;
        }
        #endregion

        #region cloning
        // Instantiate: a deep copy of the original's object tree; references into the copied tree point at the copies.
        internal static Object Clone(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> at)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) AwakeAsset(so);
                return copy;
            }
            GameObject root;
            hold++;
            try
            {
                root = CloneTree(src, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                root.name = src.name + "(Clone)";
                if (parent != null) root.tr.SetParent(parent, worldStays);
                if (at != null) { root.tr.position = at.Item1; root.tr.rotation = at.Item2; }
                else if (parent == null || worldStays) { root.tr.position = src.tr.position; root.tr.rotation = src.tr.rotation; }
            }
            finally { hold--; }
            Refresh(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, Object> map)
        {
            var g = new GameObject(s.name) { tag = s.tag, selfActive = s.selfActive, placeholder = s.placeholder, named = s.named, loose = s.loose };
            if (s.tr is RectTransform sr)
            {
                var r = ToRect(g);
                r.pivot = sr.pivot; r.sizeDelta = sr.sizeDelta;
            }
            g.tr.localPosition = s.tr.localPosition; g.tr.localRotation = s.tr.localRotation; g.tr.localScale = s.tr.localScale;
            map[s] = g; map[s.tr] = g.tr;
            if (parent != null) { g.tr.par = parent; parent.kids.Add(g.tr); }
            foreach (var c in s.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.comps.Add(n);
                if (n is Behaviour b) b.enabled = ((Behaviour)c).enabled;
                if (n is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = n;
            }
            foreach (var k in s.tr.kids) CloneTree(k.go, g.tr, map);
            return g;
        }

        // Copies what Unity would serialize (all fields of the stand-ins themselves, which keep their state in fields).
        static void CopyFields(object from, object to, Dictionary<object, Object> map)
        {
            for (var t = from.GetType(); t != null && !Core(t); t = t.BaseType)
                foreach (var f in t.GetFields(Members))
                {
                    if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t.Assembly != stubs && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (CopyValue(f.GetValue(from), map, 0, out var v)) f.SetValue(to, v);
                }
        }

        static bool CopyValue(object v, Dictionary<object, Object> map, int depth, out object copy)
        {
            copy = v;
            if (v == null || v is string) return true;
            if (v is Object o) { copy = map.TryGetValue(o, out var m) ? m : o; return true; }
            var t = v.GetType();
            if (t.IsValueType) return true;
            // A delegate or UnityEvent is not copied, so the clone keeps the one its own
            // construction made: a cloned Button's onClick starts with no listeners. Unity doesn't
            // copy listeners added by code either, but does copy the persistent ones a scene or
            // prefab sets.
            if (v is Delegate || v is Events.UnityEventBase || depth > 8) return false;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (CopyValue(a.GetValue(i), map, depth + 1, out var e)) n.SetValue(e, i);
                copy = n;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) n.Add(CopyValue(x, map, depth + 1, out var e) ? e : null);
                copy = n;
                return true;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return false;
            var c = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            for (var b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (var f in b.GetFields(Members))
                    if (!f.IsLiteral && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && CopyValue(f.GetValue(v), map, depth + 1, out var e)) f.SetValue(c, e);
            copy = c;
            return true;
        }
        #endregion
    }
}
