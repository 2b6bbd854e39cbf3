// Stand-in for Unity's UnityEngine.Collider, BoxCollider, SphereCollider and MeshCollider: shapes tested in world space.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        /// <summary>A ray that starts on (or this close to) a surface does not hit it.</summary>
        internal const float SurfaceEpsilon = 1e-5f;

        protected Collider() { Physics.Register(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world-space axis-aligned box around the collider.</summary>
        public Bounds bounds => WorldBounds();

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t._parent)
                    if (t.gameObject.FindOwn(typeof(Rigidbody)) is Rigidbody rb) return rb;
                return null;
            }
        }

        /// <summary>Casts a ray against this collider alone (whatever its layer).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || _gameObject == null || !_gameObject.activeInHierarchy) return false;
            var d = ray.direction;
            if (d.sqrMagnitude < 1e-24f) return false;
            return CastRay(ray.origin, d.normalized, maxDistance, out hitInfo);
        }
        /// <summary>The nearest point of the collider to the given point (the point itself when inside).</summary>
        public Vector3 ClosestPoint(Vector3 position) => ClosestPointOnShape(position);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        // ---------- shape: box-like colliders give a local box; the sphere overrides ----------
        /// <summary>The collider's box in the object's local space; false when it has no shape.</summary>
        internal virtual bool LocalBox(out Vector3 center, out Vector3 extents) { center = extents = Vector3.zero; return false; }

        internal bool TryWorldBox(out WorldBox box)
        {
            box = default;
            if (!LocalBox(out var c, out var e)) return false;
            var m = transform.localToWorldMatrix;
            box.Center = m.MultiplyPoint3x4(c);
            box.A0 = m.MultiplyVector(new Vector3(Mathf.Abs(e.x), 0f, 0f));
            box.A1 = m.MultiplyVector(new Vector3(0f, Mathf.Abs(e.y), 0f));
            box.A2 = m.MultiplyVector(new Vector3(0f, 0f, Mathf.Abs(e.z)));
            return true;
        }

        internal virtual Bounds WorldBounds() => TryWorldBox(out var b) ? b.Aabb() : new Bounds(transform.position, Vector3.zero);
        internal virtual Vector3 ClosestPointOnShape(Vector3 p) => TryWorldBox(out var b) ? b.ClosestPoint(p) : transform.position;
        internal virtual bool OverlapsBox(WorldBox query) => TryWorldBox(out var b) && b.Intersects(query);
        internal virtual bool OverlapsSphere(Vector3 p, float r) => TryWorldBox(out var b) && (b.ClosestPoint(p) - p).sqrMagnitude <= r * r;

        /// <summary>Exact ray test against the oriented box: the ray is taken into the object's local space (scale included).</summary>
        internal virtual bool CastRay(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            if (!LocalBox(out var c, out var e)) return false;
            var m = transform.localToWorldMatrix;
            // quick reject: the box's bounding sphere against the ray segment
            var a0 = new Vector3(m.m00, m.m10, m.m20); var a1 = new Vector3(m.m01, m.m11, m.m21); var a2 = new Vector3(m.m02, m.m12, m.m22);
            var wc = m.MultiplyPoint3x4(c);
            float radius = a0.magnitude * Mathf.Abs(e.x) + a1.magnitude * Mathf.Abs(e.y) + a2.magnitude * Mathf.Abs(e.z) + SurfaceEpsilon;
            var oc = wc - origin;
            float along = Vector3.Dot(oc, direction);
            if (along < -radius || along - radius > maxDistance || (oc - direction * along).sqrMagnitude > radius * radius) return false;
            // inverse of the linear part (columns a0 a1 a2): rows r0 r1 r2
            var r0 = Vector3.Cross(a1, a2); var r1 = Vector3.Cross(a2, a0); var r2 = Vector3.Cross(a0, a1);
            float det = Vector3.Dot(a0, r0);
            if (Mathf.Abs(det) < 1e-24f) return false;
            r0 /= det; r1 /= det; r2 /= det;
            var rel = origin - new Vector3(m.m03, m.m13, m.m23);
            var lo = new Vector3(Vector3.Dot(r0, rel), Vector3.Dot(r1, rel), Vector3.Dot(r2, rel));
            var ld = new Vector3(Vector3.Dot(r0, direction), Vector3.Dot(r1, direction), Vector3.Dot(r2, direction));
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity, sign = 0f;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float ext = Mathf.Abs(e[i]), min = c[i] - ext, max = c[i] + ext;
                if (Mathf.Abs(ld[i]) < 1e-12f)
                {
                    if (lo[i] < min || lo[i] > max) return false;
                    continue;
                }
                float t1 = (min - lo[i]) / ld[i], t2 = (max - lo[i]) / ld[i];
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tEnter) { tEnter = near; axis = i; sign = ld[i] > 0f ? -1f : 1f; }
                if (far < tExit) tExit = far;
            }
            // no entering face ahead: the ray misses, or starts inside / on the surface (Unity reports no hit then)
            if (axis < 0 || tEnter > tExit || tEnter < SurfaceEpsilon || tEnter > maxDistance) return false;
            // the face normal in world space is the inverse-transpose of the local axis: a row of the inverse
            var normal = (axis == 0 ? r0 : axis == 1 ? r1 : r2) * sign;
            hit = new RaycastHit(origin + direction * tEnter, normal.normalized, tEnter, this, lo, ld);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 _center, _size = Vector3.one;
        bool _fitted;

        /// <summary>Like Unity, a new box fits the mesh of the object's MeshFilter (taken when first used).</summary>
        void Fit()
        {
            if (_fitted || _gameObject == null) return;
            _fitted = true;
            if (_gameObject.FindOwn(typeof(MeshFilter)) is MeshFilter mf && mf.sharedMesh != null)
            {
                var b = mf.sharedMesh.bounds;
                _center = b.center;
                _size = b.size;
            }
        }
        public Vector3 center { get { Fit(); return _center; } set { Fit(); _center = value; } }
        public Vector3 size { get { Fit(); return _size; } set { Fit(); _size = value; } }

        internal override bool LocalBox(out Vector3 c, out Vector3 extents)
        {
            Fit();
            c = _center;
            extents = _size * 0.5f;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        void World(out Vector3 c, out float r)
        {
            var t = transform;
            c = t.TransformPoint(center);
            var s = t.lossyScale;
            r = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal override Bounds WorldBounds() { World(out var c, out var r); return new Bounds(c, Vector3.one * (2f * r)); }
        internal override Vector3 ClosestPointOnShape(Vector3 p)
        {
            World(out var c, out var r);
            var d = p - c;
            return d.magnitude <= r ? p : c + d.normalized * r;
        }
        internal override bool OverlapsBox(WorldBox query)
        {
            World(out var c, out var r);
            return (query.ClosestPoint(c) - c).sqrMagnitude <= r * r;
        }
        internal override bool OverlapsSphere(Vector3 p, float radius2)
        {
            World(out var c, out var r);
            return (p - c).magnitude <= r + radius2;
        }
        internal override bool CastRay(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            World(out var c, out var r);
            var oc = origin - c;
            float b = Vector3.Dot(oc, direction), cc = oc.sqrMagnitude - r * r;
            if (cc <= 0f) return false; // starts inside: no hit, as in Unity
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t < SurfaceEpsilon || t > maxDistance) return false;
            var p = origin + direction * t;
            hit = new RaycastHit(p, (p - c).normalized, t, this, Vector3.zero, Vector3.zero);
            return true;
        }
    }

    /// <summary>Tested as its mesh's bounds box in the object's local space (DESIGN.md); triangleIndex is looked up in the mesh.</summary>
    public class MeshCollider : Collider
    {
        Mesh _mesh;

        /// <summary>The assigned mesh; while none is, the mesh of the object's MeshFilter (Unity takes it when the collider is added).</summary>
        public Mesh sharedMesh
        {
            get
            {
                if (_mesh != null) return _mesh;
                return _gameObject != null && _gameObject.FindOwn(typeof(MeshFilter)) is MeshFilter mf ? mf.sharedMesh : null;
            }
            set => _mesh = value;
        }

        internal override bool LocalBox(out Vector3 center, out Vector3 extents)
        {
            var mesh = sharedMesh;
            if (mesh == null) { center = extents = Vector3.zero; return false; }
            var b = mesh.bounds;
            center = b.center;
            extents = b.extents;
            return true;
        }

        /// <summary>The triangle the local ray crosses nearest its start, else the one whose centre is nearest the hit point.</summary>
        internal int TriangleAt(Vector3 lo, Vector3 ld, float t)
        {
            var mesh = sharedMesh;
            if (mesh == null) return -1;
            var v = mesh.vertices;
            var tri = mesh.triangles;
            if (v == null || tri == null || tri.Length < 3) return -1;
            int best = -1;
            float bestT = float.PositiveInfinity;
            for (int k = 0; k + 2 < tri.Length; k += 3)
            {
                if (tri[k] >= v.Length || tri[k + 1] >= v.Length || tri[k + 2] >= v.Length) continue;
                Vector3 a = v[tri[k]], e1 = v[tri[k + 1]] - a, e2 = v[tri[k + 2]] - a;
                var pv = Vector3.Cross(ld, e2);
                float det = Vector3.Dot(e1, pv);
                if (Mathf.Abs(det) < 1e-12f) continue;
                float inv = 1f / det;
                var tv = lo - a;
                float u = Vector3.Dot(tv, pv) * inv;
                if (u < -1e-4f || u > 1.0001f) continue;
                var qv = Vector3.Cross(tv, e1);
                float w = Vector3.Dot(ld, qv) * inv;
                if (w < -1e-4f || u + w > 1.0001f) continue;
                float tt = Vector3.Dot(e2, qv) * inv;
                if (tt >= -SurfaceEpsilon && tt < bestT) { bestT = tt; best = k / 3; }
            }
            if (best >= 0) return best;
            var p = lo + ld * t;
            float bestD = float.PositiveInfinity;
            for (int k = 0; k + 2 < tri.Length; k += 3)
            {
                if (tri[k] >= v.Length || tri[k + 1] >= v.Length || tri[k + 2] >= v.Length) continue;
                var centre = (v[tri[k]] + v[tri[k + 1]] + v[tri[k + 2]]) / 3f;
                float d = (centre - p).sqrMagnitude;
                if (d < bestD) { bestD = d; best = k / 3; }
            }
            return best;
        }
    }
}
