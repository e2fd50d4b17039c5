// Stand-in for the Unity engine's Transform and RectTransform: the hierarchy (parent, children)
// and local/world position, rotation and scale; RectTransform adds anchors, pivot, sizeDelta and rect.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        protected Transform() { }

        internal virtual Vector3 GetLocal() { return lp; }
        internal virtual void SetLocal(Vector3 v) { lp = v; }

        public Vector3 localPosition { get { return GetLocal(); } set { SetLocal(value); } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 position
        {
            get { return parentT != null ? parentT.TransformPoint(GetLocal()) : GetLocal(); }
            set { SetLocal(parentT != null ? parentT.InverseTransformPoint(value) : value); }
        }
        public Quaternion rotation
        {
            get { return parentT != null ? parentT.rotation * lr : lr; }
            set { lr = parentT != null ? Quaternion.Inverse(parentT.rotation) * value : value; }
        }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent { get { return parentT; } }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        /// <summary>
        /// worldPositionStays is ignored in this stub: the local position, rotation and scale
        /// always stay as they were, so the world pose moves with the new parent, unlike Unity,
        /// which with true recomputes the local values to keep the world pose.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT || (p != null && p.IsChildOf(this))) return;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (go != null) Engine.Refresh(go);
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lr * Vector3.Scale(ls, p) + GetLocal();
            return parentT != null ? parentT.TransformPoint(v) : v;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = parentT != null ? parentT.InverseTransformPoint(p) : p;
            v = Quaternion.Inverse(lr) * (v - GetLocal());
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 ap, sd = new Vector2(100, 100), amin = new Vector2(0.5f, 0.5f), amax = new Vector2(0.5f, 0.5f), pv = new Vector2(0.5f, 0.5f);
        float z;

        Rect ParentRect { get { var p = parentT as RectTransform; return p != null ? p.rect : new Rect(0, 0, 0, 0); } }
        Vector2 RefPoint
        {
            get
            {
                var pr = ParentRect;
                return new Vector2(pr.x + (amin.x + (amax.x - amin.x) * pv.x) * pr.width, pr.y + (amin.y + (amax.y - amin.y) * pv.y) * pr.height);
            }
        }
        internal override Vector3 GetLocal() { var r = RefPoint; return new Vector3(r.x + ap.x, r.y + ap.y, z); }
        internal override void SetLocal(Vector3 v) { var r = RefPoint; ap = new Vector2(v.x - r.x, v.y - r.y); z = v.z; }

        public Vector2 anchoredPosition { get { return ap; } set { ap = value; } }
        public Vector2 sizeDelta { get { return sd; } set { sd = value; } }
        public Vector2 anchorMin { get { return amin; } set { amin = value; } }
        public Vector2 anchorMax { get { return amax; } set { amax = value; } }
        public Vector2 pivot { get { return pv; } set { pv = value; } }
        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                float w = sd.x + (amax.x - amin.x) * pr.width, h = sd.y + (amax.y - amin.y) * pr.height;
                return new Rect(-pv.x * w, -pv.y * h, w, h);
            }
        }
    }
}
