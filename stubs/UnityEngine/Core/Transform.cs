// Stand-in for Unity's Transform and RectTransform: parent/child hierarchy with real local/world TRS maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal bool _isRect;
        Vector3 _localPosition = Vector3.zero;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform() { }

        public bool hasChanged { get; set; }
        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => _children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count) throw new UnityException("Transform child out of bounds");
            return _children[index];
        }
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public Vector3 localPosition { get => _localPosition; set { _localPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => _localRotation; set { _localRotation = value.normalized; hasChanged = true; } }
        public Vector3 localScale { get => _localScale; set { _localScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                return _parent == null ? m : _parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(_localPosition);
            set => localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies the local scales axis by axis and ignores rotation. Unity derives lossyScale
        /// from the world matrix, so under a rotated, non-uniformly scaled parent the two differ,
        /// and so does the scale SetParent keeps when worldPositionStays is true.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                var s = _localScale;
                for (var p = _parent; p != null; p = p._parent) s = Vector3.Scale(s, p._localScale);
                return s;
            }
        }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void SetLocalPositionAndRotation(Vector3 p, Quaternion r) { localPosition = p; localRotation = r; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            if (p is object && p._destroyed) p = null;
            if (_parent == p) return;
            for (var a = p; a != null; a = a._parent) if (a == this) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null) _parent._children.Remove(this); else Engine.RemoveRoot(gameObject);
            _parent = p;
            if (p != null)
            {
                p._children.Add(this);
                if (gameObject._isAsset && !p.gameObject._isAsset) Engine.MarkSceneObject(gameObject);
                gameObject._sceneHandle = p.gameObject._sceneHandle;
            }
            else if (!gameObject._isAsset) Engine.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x != 0 ? ws.x / ps.x : 0, ps.y != 0 ? ws.y / ps.y : 0, ps.z != 0 ? ws.z / ps.z : 0);
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive) Engine.OnActiveChanged(gameObject, isActive);
        }

        public int GetSiblingIndex() => _parent != null ? _parent._children.IndexOf(this) : Engine.RootIndex(gameObject);
        public void SetSiblingIndex(int index)
        {
            // A root object is left where it is, while Unity also reorders root objects within
            // their scene.
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(Math.Max(0, Math.Min(index, _parent._children.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._parent) if (t == p) return true; return false; }
        public void DetachChildren() { foreach (var c in _children.ToArray()) c.SetParent(null, true); }

        /// <summary>Finds a child by path; on a placeholder the missing part of the path is created as placeholders.</summary>
        public Transform Find(string n)
        {
            var found = FindStrict(n);
            if (found != null || n == null) return found;
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t._children) if (c.name == part) { next = c; break; }
                if (next == null)
                {
                    if (!t.gameObject._placeholder) return null;
                    next = Placeholders.CreateChild(t, part);
                }
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        /// <summary>Finds a child by path without creating anything.</summary>
        public Transform FindStrict(string n)
        {
            if (n == null) return null;
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t._children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
        public void Translate(Vector3 translation, Transform relativeTo) => position += relativeTo ? relativeTo.TransformDirection(translation) : translation;
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = _localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 InverseTransformDirection(float x, float y, float z) => InverseTransformDirection(new Vector3(x, y, z));
        public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);
        public Vector3 InverseTransformVector(Vector3 v) => worldToLocalMatrix.MultiplyVector(v);
    }

    /// <summary>Every object carries one; it counts as a RectTransform where it was asked for or stands for UI content.</summary>
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 _sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
        /// <summary>
        /// Taken straight from localPosition's x and y, with anchors ignored. In Unity,
        /// anchoredPosition is measured from the anchors' reference point, so the two agree only
        /// when that point is the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 offsetMin { get => anchoredPosition - Vector2.Scale(_sizeDelta, pivot); set { var d = value - offsetMin; _sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); } }
        public Vector2 offsetMax { get => anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - pivot); set { var d = value - offsetMax; _sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); } }
        /// <summary>The rectangle in local space (anchors are not laid out: the size is sizeDelta).</summary>
        public Rect rect => new Rect(-pivot.x * _sizeDelta.x, -pivot.y * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y);
        /// <summary>
        /// Sets sizeDelta directly. Unity adjusts sizeDelta so the resulting rect has this size
        /// given the spread of the anchors, which gives the same result only when the anchors meet
        /// on that axis.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) _sizeDelta.x = size; else _sizeDelta.y = size;
        }
        /// <summary>
        /// Only the size is applied: the edge just picks the axis and the inset is ignored. Unity
        /// also moves the anchors to that parent edge and places the rect at the inset.
        /// </summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            SetSizeWithCurrentAnchors(edge == Edge.Left || edge == Edge.Right ? Axis.Horizontal : Axis.Vertical, size);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin);
        }
        /// <summary>
        /// Empty body: with no layout from anchors there is nothing to recompute, whereas Unity
        /// refreshes the rect from its anchors and its parent.
        /// </summary>
        public void ForceUpdateRectTransforms() { }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
