// Stand-in for Unity 4's Transform: hierarchy plus local and world position, rotation and scale (left-handed, degrees).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _localPosition = Vector3.zero;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform() { }

        // --- hierarchy

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (value == this) return;
                // keeps the world position, rotation and scale, like Unity
                Vector3 p = position; Quaternion r = rotation; Vector3 s = lossyScale;
                if (_parent != null) _parent._children.Remove(this);
                _parent = value;
                if (value != null) value._children.Add(this);
                position = p; rotation = r;
                Vector3 ps = _parent != null ? _parent.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
            }
        }
        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        internal void SetParentRaw(Transform p)
        {
            if (_parent != null) _parent._children.Remove(this);
            _parent = p;
            if (p != null) p._children.Add(this);
        }

        public int childCount { get { return _children.Count; } }
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t._parent) if (t == parent) return true;
            return false;
        }
        public Transform Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return this;
            string[] parts = name.Split('/');
            Transform cur = this;
            foreach (string p in parts)
            {
                Transform next = null;
                foreach (Transform c in cur._children) if (c.gameObject.name == p) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }
        /// Index-based like Unity's: a child removed during a foreach makes the loop skip the next one.
        public IEnumerator GetEnumerator() { return new ChildEnumerator(this); }

        sealed class ChildEnumerator : IEnumerator
        {
            readonly Transform outer; int index = -1;
            public ChildEnumerator(Transform t) { outer = t; }
            public object Current { get { return outer._children[index]; } }
            public bool MoveNext() { return ++index < outer._children.Count; }
            public void Reset() { index = -1; }
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform c in _children.ToArray())
                foreach (Transform d in c.SelfAndDescendants()) yield return d;
        }

        // --- local

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value.Normalized(); } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        // --- world

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : (_parent.rotation * _localRotation).Normalized(); }
            set { _localRotation = (_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value).Normalized(); }
        }
        public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }
        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }

        // --- motion

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position = position + translation;
            else position = position + TransformDirection(translation);
        }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self) localRotation = _localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) RotateAroundWorldAxis(TransformDirection(axis), angle);
            else RotateAroundWorldAxis(axis, angle);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            RotateAroundWorldAxis(axis, angle);
        }
        /// Unity 4's obsolete overload: world axis through the object's position, angle in radians.
        [Obsolete("use Transform.Rotate instead.")]
        public void RotateAround(Vector3 axis, float angle) { RotateAroundWorldAxis(axis, angle * Mathf.Rad2Deg); }
        /// Unity 4's obsolete call: local axis, angle in radians.
        [Obsolete("use Transform.Rotate instead.")]
        public void RotateAroundLocal(Vector3 axis, float angle) { RotateAroundWorldAxis(TransformDirection(axis), angle * Mathf.Rad2Deg); }

        void RotateAroundWorldAxis(Vector3 axis, float degrees)
        {
            if (axis.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.AngleAxis(degrees, axis) * rotation;
        }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(d, worldUp);
        }

        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            var t = (Transform)src;
            _localPosition = t._localPosition; _localRotation = t._localRotation; _localScale = t._localScale;
        }
    }
}
