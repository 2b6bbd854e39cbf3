// Stand-in for Unity's UnityEngine.Physics: ray and overlap queries against the scene's active colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        /// <summary>Whether queries report trigger colliders when asked with QueryTriggerInteraction.UseGlobal.</summary>
        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        /// <summary>Queries read the transforms directly, so there is nothing to sync.</summary>
        public static void SyncTransforms() { }

        // ---------- ray casts ----------
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            if (!Prepare(ref direction, maxDistance)) return false;
            bool found = false;
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
                if (c.CastRay(origin, direction, found ? hitInfo.distance : maxDistance, out var h) && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    found = true;
                }
            return found;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>Every collider the ray crosses, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            if (!Prepare(ref direction, maxDistance)) return hits.ToArray();
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
                if (c.CastRay(origin, direction, maxDistance, out var h)) hits.Add(h);
            // The hits are sorted nearest first in this stub. Unity's RaycastAll returns them in
            // no guaranteed order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        static bool Prepare(ref Vector3 direction, float maxDistance)
        {
            float len = direction.magnitude;
            if (len < 1e-12f || float.IsNaN(len) || !(maxDistance >= 0f)) return false;
            direction /= len;
            return true;
        }

        // ---------- overlaps ----------
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents, Quaternion.identity);
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation,
            int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var q = orientation.normalized;
            var box = new WorldBox
            {
                Center = center,
                A0 = q * new Vector3(Mathf.Abs(halfExtents.x), 0f, 0f),
                A1 = q * new Vector3(0f, Mathf.Abs(halfExtents.y), 0f),
                A2 = q * new Vector3(0f, 0f, Mathf.Abs(halfExtents.z)),
            };
            var result = new List<Collider>();
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
                if (c.OverlapsBox(box)) result.Add(c);
            return result.ToArray();
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius,
            int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var result = new List<Collider>();
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
                if (c.OverlapsSphere(position, radius)) result.Add(c);
            return result.ToArray();
        }

        // ---------- the scene's colliders ----------
        static readonly List<Collider> _all = new List<Collider>();
        static bool _dirty;

        internal static void Register(Collider c) { _all.Add(c); }

        /// <summary>Active, enabled colliders of scene objects (not prefab assets), pruning destroyed ones.</summary>
        internal static List<Collider> ActiveColliders()
        {
            var list = new List<Collider>(_all.Count);
            foreach (var c in _all)
            {
                if (c._destroyed || c._gameObject == null || c._gameObject._destroyed) { _dirty = true; continue; }
                if (c.enabled && !c._gameObject._isAsset && c._gameObject.activeInHierarchy) list.Add(c);
            }
            if (_dirty) { _all.RemoveAll(c => c._destroyed || (c._gameObject != null && c._gameObject._destroyed)); _dirty = false; }
            return list;
        }

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            foreach (var c in ActiveColliders())
                if ((layerMask & (1 << c._gameObject.layer)) != 0 && (triggers || !c.isTrigger)) yield return c;
        }

        internal static void Reset()
        {
            _all.RemoveAll(c => c._destroyed || c._gameObject == null || c._gameObject._destroyed);
            PhysicsMessages.Clear();
            queriesHitTriggers = true;
        }
    }

    /// <summary>A box in world space: centre and three half-edge vectors (a parallelepiped when the transform shears).</summary>
    internal struct WorldBox
    {
        public Vector3 Center, A0, A1, A2;
        public Vector3 Axis(int i) => i == 0 ? A0 : i == 1 ? A1 : A2;
        public float Radius(Vector3 l) => Mathf.Abs(Vector3.Dot(A0, l)) + Mathf.Abs(Vector3.Dot(A1, l)) + Mathf.Abs(Vector3.Dot(A2, l));

        public Bounds Aabb()
        {
            var e = new Vector3(Mathf.Abs(A0.x) + Mathf.Abs(A1.x) + Mathf.Abs(A2.x),
                                Mathf.Abs(A0.y) + Mathf.Abs(A1.y) + Mathf.Abs(A2.y),
                                Mathf.Abs(A0.z) + Mathf.Abs(A1.z) + Mathf.Abs(A2.z));
            return new Bounds(Center, e * 2f);
        }

        /// <summary>Nearest point of the box to p (exact for unsheared boxes).</summary>
        public Vector3 ClosestPoint(Vector3 p)
        {
            var d = p - Center;
            var q = Center;
            for (int i = 0; i < 3; i++)
            {
                var a = Axis(i);
                float sq = a.sqrMagnitude;
                if (sq < 1e-20f) continue;
                q += a * Mathf.Clamp(Vector3.Dot(d, a) / sq, -1f, 1f);
            }
            return q;
        }

        /// <summary>Separating-axis test between two boxes.</summary>
        public bool Intersects(WorldBox o)
        {
            var t = o.Center - Center;
            for (int i = 0; i < 3; i++)
            {
                if (Separates(Vector3.Cross(Axis((i + 1) % 3), Axis((i + 2) % 3)), t, o)) return false;
                if (Separates(Vector3.Cross(o.Axis((i + 1) % 3), o.Axis((i + 2) % 3)), t, o)) return false;
            }
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    if (Separates(Vector3.Cross(Axis(i), o.Axis(j)), t, o)) return false;
            return true;
        }
        bool Separates(Vector3 l, Vector3 t, WorldBox o)
        {
            float m = l.magnitude;
            if (m < 1e-9f) return false;
            l /= m;
            return Mathf.Abs(Vector3.Dot(t, l)) > Radius(l) + o.Radius(l) + 1e-6f;
        }
    }
}
