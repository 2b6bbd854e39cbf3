// Stand-in for Unity's UnityEngine.RaycastHit: what a ray query reports about the collider it hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        Vector3 m_Point, m_Normal;
        float m_Distance;
        Collider m_Collider;
        // the ray in the collider's local space, for looking up the mesh triangle on demand
        Vector3 m_LocalOrigin, m_LocalDirection;

        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider, Vector3 localOrigin, Vector3 localDirection)
        {
            m_Point = point; m_Normal = normal; m_Distance = distance; m_Collider = collider;
            m_LocalOrigin = localOrigin; m_LocalDirection = localDirection;
        }

        public Vector3 point { get => m_Point; set => m_Point = value; }
        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        /// <summary>The hit triangle of a MeshCollider's mesh; -1 for other colliders.</summary>
        public int triangleIndex => m_Collider is MeshCollider mc ? mc.TriangleAt(m_LocalOrigin, m_LocalDirection, m_Distance) : -1;
    }
}
