// Stand-in for Unity's Transform and RectTransform (UnityEngine), written for this project: hierarchy and real local/world maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 lpos;
        Quaternion lrot = Quaternion.identity;
        Vector3 lscale = Vector3.one;

        internal virtual Vector3 LocalPos { get { return lpos; } set { lpos = value; } }

        internal void CopyLocal(Transform s)
        {
            lpos = s.lpos;
            lrot = s.lrot;
            lscale = s.lscale;
            if (this is RectTransform r && s is RectTransform q) r.CopyRect(q);
        }

        internal void TakeOver(Transform old)
        {
            CopyLocal(old);
            parentT = old.parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(old)] = this;
            children = old.children;
            foreach (Transform c in children) c.parentT = this;
            if (!(old is RectTransform)) LocalPos = old.lpos;
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            for (Transform t = p; t != null; t = t.parentT) if (t == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            AttachTo(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                lscale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            RefreshActive();
        }

        internal void AttachTo(Transform p)
        {
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        // Tell every component in this subtree that its active state may have changed.
        internal void RefreshActive()
        {
            foreach (Component c in gameObject.components.ToArray()) if (!c.destroyed) c.ActiveChanged();
            foreach (Transform t in children.ToArray()) if (t.parentT == this) t.RefreshActive();
        }

        internal void MarkLive(bool live)
        {
            gameObject.dormant = !live;
            RefreshActive();
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part == "..") { t = t.parentT; if (t == null) return null; continue; }
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        // Helpers the game's scripts call on Transform: a depth-first search of the descendants by name,
        // the children as an array, and destroying every child.
        public Transform FindNode(string nodeName, bool includeInactive = false)
        {
            foreach (Transform c in children)
            {
                if (!includeInactive && !c.gameObject.activeSelf) continue;
                if (c.name == nodeName) return c;
                Transform t = c.FindNode(nodeName, includeInactive);
                if (t != null) return t;
            }
            return null;
        }
        public Transform[] GetChildren() { return children.ToArray(); }
        public void RemoveAllChildren() { foreach (Transform c in children.ToArray()) Destroy(c.gameObject); }

        /// <summary>
        /// A transform with no parent always gives 0 here, and SetSiblingIndex on it does nothing,
        /// while in Unity a root has its own index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return parentT != null ? parentT.children.IndexOf(this) : 0; }
        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            List<Transform> l = parentT.children;
            l.Remove(this);
            l.Insert(Mathf.Clamp(index, 0, l.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Vector3 localPosition { get { return LocalPos; } set { LocalPos = value; } }
        public Quaternion localRotation { get { return lrot; } set { lrot = value.normalized; } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; } }
        public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentT == null ? LocalPos : parentT.TransformPoint(LocalPos); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? lrot : parentT.rotation * lrot; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = LocalPos + lrot * Vector3.Scale(lscale, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentT == null ? p : parentT.InverseTransformPoint(p);
            q = Quaternion.Inverse(lrot) * (q - LocalPos);
            return new Vector3(Div(q.x, lscale.x), Div(q.y, lscale.y), Div(q.z, lscale.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = lrot * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Vector3 a = relativeTo == Space.Self ? TransformDirection(axis) : axis;
            rotation = Quaternion.AngleAxis(angle, a) * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        /// <summary>
        /// Only CopyRect ever changes piv, because no pivot property is exposed, so the pivot stays
        /// at the centre (0.5, 0.5) unless copied, unlike Unity's settable RectTransform.pivot.
        /// </summary>
        Vector2 ap, size = new Vector2(100, 100), amin = new Vector2(0.5f, 0.5f), amax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f);

        internal void CopyRect(RectTransform o) { ap = o.ap; size = o.size; amin = o.amin; amax = o.amax; piv = o.piv; }

        Vector2 ParentSize { get { return parentT is RectTransform p ? p.rect.size : Vector2.zero; } }
        // Where anchoredPosition (0, 0) sits in the parent's local space.
        Vector2 AnchorRef
        {
            get
            {
                if (!(parentT is RectTransform p)) return Vector2.zero;
                Rect r = p.rect;
                Vector2 a = amin + Vector2.Scale(amax - amin, piv);
                return r.position + Vector2.Scale(r.size, a);
            }
        }

        internal override Vector3 LocalPos
        {
            get { Vector2 r = AnchorRef + ap; return new Vector3(r.x, r.y, lpos.z); }
            set { ap = (Vector2)value - AnchorRef; lpos.z = value.z; }
        }

        public Vector2 anchoredPosition { get { return ap; } set { ap = value; } }
        public Vector3 anchoredPosition3D { get { return new Vector3(ap.x, ap.y, lpos.z); } set { ap = value; lpos.z = value.z; } }
        public Vector2 sizeDelta { get { return size; } set { size = value; } }
        public Vector2 anchorMin { get { return amin; } set { amin = value; } }
        public Vector2 anchorMax { get { return amax; } set { amax = value; } }

        public Rect rect
        {
            get
            {
                Vector2 s = Vector2.Scale(ParentSize, amax - amin) + size;
                return new Rect(-piv.x * s.x, -piv.y * s.y, s.x, s.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return ap - Vector2.Scale(size, piv); }
            set
            {
                Vector2 d = value - offsetMin;
                size -= d;
                ap += Vector2.Scale(d, Vector2.one - piv);
            }
        }
        public Vector2 offsetMax
        {
            get { return ap + Vector2.Scale(size, Vector2.one - piv); }
            set
            {
                Vector2 d = value - offsetMax;
                size += d;
                ap += Vector2.Scale(d, piv);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float s)
        {
            int i = (int)axis;
            size[i] = s - ParentSize[i] * (amax[i] - amin[i]);
        }

        // Size helpers the game's scripts call on RectTransform.
        public float GetWidth() { return rect.width; }
        public float GetHeight() { return rect.height; }
        public void SetWidth(float w) { SetSizeWithCurrentAnchors(Axis.Horizontal, w); }
        public void SetHeight(float h) { SetSizeWithCurrentAnchors(Axis.Vertical, h); }
        public void SetSize(Vector2 s) { SetWidth(s.x); SetHeight(s.y); }
    }
}
