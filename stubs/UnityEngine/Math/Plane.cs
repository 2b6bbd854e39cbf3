// Stand-in for Unity's UnityEngine.Plane (engine math, real).
using System;
using System.Globalization;

namespace UnityEngine
{
    // Points p with Dot(normal, p) + distance == 0; normal is unit length.
    public struct Plane : IFormattable
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }
        public Plane(Vector3 inNormal, float d)
        {
            m_Normal = inNormal.normalized;
            m_Distance = d;
        }
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Cross(b - a, c - a).normalized;
            m_Distance = -Vector3.Dot(m_Normal, a);
        }

        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }

        public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint) { this = new Plane(inNormal, inPoint); }
        public void Set3Points(Vector3 a, Vector3 b, Vector3 c) { this = new Plane(a, b, c); }

        public void Flip() { m_Normal = -m_Normal; m_Distance = -m_Distance; }
        /// <summary>
        /// The flipped copy keeps the normal at whatever length it has, unlike Unity, which builds
        /// it through the constructor and so renormalizes it; the two differ only after the normal
        /// setter has stored a non-unit vector.
        /// </summary>
        public Plane flipped => new Plane { m_Normal = -m_Normal, m_Distance = -m_Distance };
        public void Translate(Vector3 translation) { m_Distance += Vector3.Dot(m_Normal, translation); }
        public static Plane Translate(Plane plane, Vector3 translation)
        {
            plane.Translate(translation);
            return plane;
        }

        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;
        public Vector3 ClosestPointOnPlane(Vector3 point) => point - m_Normal * GetDistanceToPoint(point);
        public bool GetSide(Vector3 point) => GetDistanceToPoint(point) > 0f;
        public bool SameSide(Vector3 inPt0, Vector3 inPt1)
        {
            float d0 = GetDistanceToPoint(inPt0), d1 = GetDistanceToPoint(inPt1);
            return (d0 > 0f && d1 > 0f) || (d0 <= 0f && d1 <= 0f);
        }

        // enter is the distance along the ray; false (with enter <= 0) when parallel or behind the origin.
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F2";
            if (formatProvider == null) formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            return "(normal:" + m_Normal.ToString(format, formatProvider) + ", distance:" + m_Distance.ToString(format, formatProvider) + ")";
        }
    }
}
