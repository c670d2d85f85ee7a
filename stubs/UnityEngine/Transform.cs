// Plain stand-in for the Unity engine: Transform and RectTransform with real hierarchy math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each Transform keeps its local position, rotation and scale, plus a parent link and a child
    /// list. World values come from walking up the parents: position through TransformPoint,
    /// rotation by multiplying parent rotations, and lossyScale by multiplying scales per axis.
    /// SetParent keeps both links in step, and when activeInHierarchy changes it hands the
    /// GameObject to Loop.Activate or Loop.Deactivate.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 scale = Vector3.one;
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        internal void ReplaceWith(Transform t)
        {
            t.localPos = localPos; t.localRot = localRot; t.scale = scale; t.parentT = parentT;
            t.children.AddRange(children);
            foreach (var c in children) c.parentT = t;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = t;
            t.go = go;
            go.components[0] = t;
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        internal bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT || (p != null && p.IsChildOf(this))) return; // Unity makes no cycle: itself or a child as parent is refused
            bool wasActive = go.activeInHierarchy;
            Vector3 pos = position, ls = lossyScale; Quaternion rot = rotation;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                scale = new Vector3(Div(ls.x, ps.x), Div(ls.y, ps.y), Div(ls.z, ps.z));
            }
            bool isActive = go.activeInHierarchy;
            if (!wasActive && isActive) Loop.Activate(go);
            if (wasActive && !isActive) Loop.Deactivate(go);
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }
        /// <summary>
        /// This is internal here, whereas Unity exposes lossyScale as a public read-only property.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { var s = parentT == null ? Vector3.one : parentT.lossyScale; return new Vector3(s.x * scale.x, s.y * scale.y, s.z * scale.z); }
        }
        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? localRot : parentT.rotation * localRot; }
            set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        /// <summary>
        /// TransformPoint is internal here, unlike Unity, where it is public. The same holds for
        /// the Translate and Rotate overloads that take a Space and for LookAt with a worldUp.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            var local = localPos + localRot * new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
            return parentT == null ? local : parentT.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = parentT == null ? p : parentT.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRot) * (q - localPos);
            return new Vector3(Div(v.x, scale.x), Div(v.y, scale.y), Div(v.z, scale.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Vector3 InverseTransformVector(Vector3 v) { return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero); }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        internal void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }
        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        internal void Rotate(Vector3 eulers, Space relativeTo) { Apply(Quaternion.Euler(eulers), relativeTo); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo) { Apply(Quaternion.AngleAxis(angle, axis), relativeTo); }
        void Apply(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRot = localRot * q;
            else rotation = q * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        internal void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    public class RectTransform : Transform
    {
        internal Vector2 anchorMinV = new Vector2(0.5f, 0.5f), anchorMaxV = new Vector2(0.5f, 0.5f), pivotV = new Vector2(0.5f, 0.5f), size = new Vector2(100, 100);

        internal RectTransform() { }
        /// <summary>
        /// anchoredPosition is stored as localPosition itself, so anchors never shift it. In Unity
        /// the two differ whenever the anchor reference point is not at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPos; } set { localPos = new Vector3(value.x, value.y, localPos.z); } }
        public Vector3 anchoredPosition3D { get { return localPos; } set { localPos = value; } }
        public Vector2 anchorMin { get { return anchorMinV; } set { anchorMinV = value; } }
        public Vector2 anchorMax { get { return anchorMaxV; } set { anchorMaxV = value; } }
        public Vector2 pivot { get { return pivotV; } set { pivotV = value; } }
        public Vector2 sizeDelta { get { return size; } set { size = value; } }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Scale(size, pivotV); }
            set
            {
                var offset = value - offsetMin;
                size -= offset;
                anchoredPosition += Scale(offset, Vector2.one - pivotV);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Scale(size, Vector2.one - pivotV); }
            set
            {
                var offset = value - offsetMax;
                size += offset;
                anchoredPosition += Scale(offset, pivotV);
            }
        }
        public Rect rect
        {
            get
            {
                var p = parentT as RectTransform;
                var parentSize = p == null ? new Vector2(Screen.width, Screen.height) : p.rect.size;
                var s = size + Scale(parentSize, anchorMaxV - anchorMinV);
                return new Rect(-pivotV.x * s.x, -pivotV.y * s.y, s.x, s.y);
            }
        }
        static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
    }
}
