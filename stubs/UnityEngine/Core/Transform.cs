// Stand-in for the Unity engine's Transform and RectTransform: the hierarchy (parent, children, sibling order)
// and local/world position, rotation and scale; RectTransform adds anchors, pivot, sizeDelta and rect.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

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
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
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
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentT != null ? Vector3.Scale(parentT.lossyScale, ls) : ls; } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = FromTo(Vector3.up, value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = FromTo(Vector3.right, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        static Quaternion FromTo(Vector3 a, Vector3 b)
        {
            var ax = Vector3.Cross(a, b);
            float ang = (float)(Math.Atan2(ax.magnitude, Vector3.Dot(a, b)) * 180.0 / Math.PI);
            if (ax.sqrMagnitude < 1e-12f) ax = Vector3.forward;
            return Quaternion.AngleAxis(ang, ax.normalized);
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT || (p != null && p.IsChildOf(this))) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                if (p != null) { var s = p.lossyScale; ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z)); } else ls = ws;
            }
            if (go != null) Engine.Refresh(go);
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.go.objName == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }

        public int GetSiblingIndex() { return parentT != null ? parentT.children.IndexOf(this) : Engine.RootIndex(this); }
        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            var l = parentT.children;
            l.Remove(this);
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null); }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lr * Vector3.Scale(ls, p) + GetLocal();
            return parentT != null ? parentT.TransformPoint(v) : v;
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = parentT != null ? parentT.InverseTransformPoint(p) : p;
            v = Quaternion.Inverse(lr) * (v - GetLocal());
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }
        public Vector3 InverseTransformVector(Vector3 v) { return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero); }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle) { lr = lr * Quaternion.AngleAxis(angle, axis); }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = FromTo(Vector3.forward, d);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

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
        public Vector3 anchoredPosition3D { get { return new Vector3(ap.x, ap.y, z); } set { ap = new Vector2(value.x, value.y); z = value.z; } }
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
        public Vector2 offsetMin
        {
            get { return new Vector2(ap.x - sd.x * pv.x, ap.y - sd.y * pv.y); }
            set { var d = value - offsetMin; sd -= d; ap += Vector2.Scale(d, Vector2.one - pv); }
        }
        public Vector2 offsetMax
        {
            get { return new Vector2(ap.x + sd.x * (1 - pv.x), ap.y + sd.y * (1 - pv.y)); }
            set { var d = value - offsetMax; sd += d; ap += Vector2.Scale(d, pv); }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var pr = ParentRect;
            if (axis == Axis.Horizontal) sd.x = size - (amax.x - amin.x) * pr.width;
            else sd.y = size - (amax.y - amin.y) * pr.height;
        }
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0); fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0); fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }
    }
}
