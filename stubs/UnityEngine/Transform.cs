// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy (parent, children in sibling order, Find by path)
// and local/world position, rotation and scale, computed for real. A RectTransform keeps its pivot and size;
// its anchoredPosition is the local x/y (as when its anchors meet at the parent's pivot).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();
        Vector3 lpos, lscale = Vector3.one;
        Quaternion lrot = Quaternion.identity;

        internal Transform() { }

        // A placeholder made for a field sits right under the object that holds the field; the scene would have had it
        // in a parent of its own (a badge's label, a panel's content), so that parent, when asked for, is a blank one.
        public Transform parent { get { if (go != null && go.loose) Engine.PlaceholderParent(go); return par; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.par != null) t = t.par; return t; } }
        public int childCount => kids.Count;
        public Transform GetChild(int index)
        {
            // On a placeholder object an index from childCount up to 63 adds blank children named
            // Child0, Child1 and so on until that index exists; Unity throws for every index out
            // of range.
            if (index >= kids.Count && go.placeholder && index < 64)
                while (kids.Count <= index) Engine.PlaceholderChild(go, "Child" + kids.Count);
            return kids[index];
        }
        public IEnumerator GetEnumerator() => kids.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == par) return;
            for (var t = p; t != null; t = t.par) if (t == this) return;
            go.loose = false;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.Refresh(go, true);
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        public int GetSiblingIndex() => par == null ? Engine.RootIndex(this) : par.kids.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, while in Unity this reorders the scene's root
            // objects.
            if (par == null) return;
            par.kids.Remove(this);
            par.kids.Insert(Mathf.Clamp(index, 0, par.kids.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // "a/b/c" relative to this transform; on a placeholder object a missing child is made as a placeholder.
        public Transform Find(string path) => FindExisting(path) ?? (go.placeholder ? Engine.PlaceholderPath(this, path) : null);
        public Transform FindChild(string path) => Find(path);
        internal Transform FindExisting(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.kids.FirstOrDefault(k => k.go.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
        public Quaternion localRotation { get { return lrot; } set { lrot = value.normalized; } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; } }
        public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { lrot = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return par == null ? lpos : par.TransformPoint(lpos); }
            set { lpos = par == null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par == null ? lrot : par.rotation * lrot; }
            set { lrot = (par == null ? value : Quaternion.Inverse(par.rotation) * value).normalized; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// This is the per-axis product of the local scales and ignores rotation; Unity derives
        /// lossyScale from the world matrix, so the two differ under a rotated parent with
        /// non-uniform scale.
        /// </summary>
        public Vector3 lossyScale => par == null ? lscale : Vector3.Scale(par.lossyScale, lscale);
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lpos + lrot * Vector3.Scale(lscale, p);
            return par == null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(lrot) * ((par == null ? p : par.InverseTransformPoint(p)) - lpos);
            return new Vector3(Div(v.x, lscale.x), Div(v.y, lscale.y), Div(v.z, lscale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void Translate(Vector3 t) => position += TransformDirection(t);
        public void Rotate(Vector3 euler) => localRotation = lrot * Quaternion.Euler(euler);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // Moves hierarchy links and local values to a replacement (a Transform becoming a RectTransform).
        internal void MoveTo(Transform t)
        {
            t.lpos = lpos; t.lrot = lrot; t.lscale = lscale; t.par = par;
            if (par != null) par.kids[par.kids.IndexOf(this)] = t;
            foreach (var k in kids) { k.par = t; t.kids.Add(k); }
            kids.Clear(); par = null;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 size = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get { return size; } set { size = value; } }
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect => new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(size, pivot); }
            set { var max = offsetMax; size = max - value; anchoredPosition = value + Vector2.Scale(size, pivot); }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(size, Vector2.one - pivot); }
            set { var min = offsetMin; size = value - min; anchoredPosition = min + Vector2.Scale(size, pivot); }
        }
    }
}
