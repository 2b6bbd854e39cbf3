// Stand-in for the Math3d geometry helpers (Assets.Plugins.Math3D): projections, closest points of two lines and angles, computed for real.
using UnityEngine;

namespace Assets.Plugins.Math3D
{
    public static class Math3d
    {
        /// <summary>The point on the infinite line through linePoint along lineVec (any length) nearest to point.</summary>
        public static Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point)
        {
            float sq = Vector3.Dot(lineVec, lineVec);
            if (sq < 1e-12f) return linePoint;
            return linePoint + lineVec * (Vector3.Dot(point - linePoint, lineVec) / sq);
        }

        /// <summary>The point on the segment linePoint1–linePoint2 nearest to point (clamped to the ends).</summary>
        public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
        {
            var d = linePoint2 - linePoint1;
            float sq = Vector3.Dot(d, d);
            if (sq < 1e-12f) return linePoint1;
            float t = Mathf.Clamp01(Vector3.Dot(point - linePoint1, d) / sq);
            return linePoint1 + d * t;
        }

        /// <summary>
        /// The points of two infinite lines that are nearest to each other; false when the lines are parallel, in
        /// which case the first point is linePoint1 and the second its projection on the second line.
        /// </summary>
        public static bool ClosestPointsOnTwoLines(out Vector3 closestPointLine1, out Vector3 closestPointLine2, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
        {
            float a = Vector3.Dot(lineVec1, lineVec1);
            float b = Vector3.Dot(lineVec1, lineVec2);
            float e = Vector3.Dot(lineVec2, lineVec2);
            float d = a * e - b * b;
            if (a < 1e-12f || e < 1e-12f || Mathf.Abs(d) <= 1e-9f * a * e)
            {
                closestPointLine1 = linePoint1;
                closestPointLine2 = ProjectPointOnLine(linePoint2, lineVec2, linePoint1);
                return false;
            }
            var r = linePoint1 - linePoint2;
            float c = Vector3.Dot(lineVec1, r);
            float f = Vector3.Dot(lineVec2, r);
            float s = (b * f - c * e) / d;
            float t = (a * f - b * c) / d;
            closestPointLine1 = linePoint1 + lineVec1 * s;
            closestPointLine2 = linePoint2 + lineVec2 * t;
            return true;
        }

        /// <summary>
        /// The angle at center from the direction of `from` to the direction of `to`, in degrees in [0, 360), measured
        /// on the ground (XZ) plane clockwise as seen from above — the way a positive rotation about Y turns in Unity
        /// (east to south is 90). The room tracer relies on this: smallest from +X, then the largest turn at each node.
        /// </summary>
        public static float GetAngle(Vector3 from, Vector3 center, Vector3 to)
        {
            float a1 = Mathf.Atan2(from.z - center.z, from.x - center.x) * Mathf.Rad2Deg;
            float a2 = Mathf.Atan2(to.z - center.z, to.x - center.x) * Mathf.Rad2Deg;
            float angle = (a1 - a2) % 360f;
            if (angle < 0f) angle += 360f;
            return angle >= 360f ? 0f : angle;
        }

        /// <summary>Component-wise product of two vectors.</summary>
        public static Vector3 SideMultiplication(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }
}
