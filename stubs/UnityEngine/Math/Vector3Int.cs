// Stand-in for Unity's UnityEngine.Vector3Int (engine math, real).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3Int : IEquatable<Vector3Int>, IFormattable
    {
        private int m_X;
        private int m_Y;
        private int m_Z;

        public Vector3Int(int x, int y) { m_X = x; m_Y = y; m_Z = 0; }
        public Vector3Int(int x, int y, int z) { m_X = x; m_Y = y; m_Z = z; }

        public int x { get => m_X; set => m_X = value; }
        public int y { get => m_Y; set => m_Y = value; }
        public int z { get => m_Z; set => m_Z = value; }

        public int this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m_X;
                    case 1: return m_Y;
                    case 2: return m_Z;
                    default: throw new IndexOutOfRangeException("Invalid Vector3Int index addressed: " + index + "!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m_X = value; break;
                    case 1: m_Y = value; break;
                    case 2: m_Z = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector3Int index addressed: " + index + "!");
                }
            }
        }

        public static Vector3Int zero => new Vector3Int(0, 0, 0);
        public static Vector3Int one => new Vector3Int(1, 1, 1);
        public static Vector3Int up => new Vector3Int(0, 1, 0);
        public static Vector3Int down => new Vector3Int(0, -1, 0);
        public static Vector3Int left => new Vector3Int(-1, 0, 0);
        public static Vector3Int right => new Vector3Int(1, 0, 0);
        public static Vector3Int forward => new Vector3Int(0, 0, 1);
        public static Vector3Int back => new Vector3Int(0, 0, -1);

        public void Set(int x, int y, int z) { m_X = x; m_Y = y; m_Z = z; }

        /// <summary>
        /// Squares are summed in double here, so the length stays correct when the int sum of
        /// squares would pass int.MaxValue, as for (46341, 0, 0). Unity sums the squares in int
        /// before the square root, so there such a vector wraps to a negative sum. Distance goes
        /// through this property, so it behaves the same way.
        /// </summary>
        public float magnitude => (float)Math.Sqrt((double)m_X * m_X + (double)m_Y * m_Y + (double)m_Z * m_Z);
        public int sqrMagnitude => m_X * m_X + m_Y * m_Y + m_Z * m_Z;

        public static float Distance(Vector3Int a, Vector3Int b) => (a - b).magnitude;
        public static Vector3Int Min(Vector3Int a, Vector3Int b) => new Vector3Int(Math.Min(a.m_X, b.m_X), Math.Min(a.m_Y, b.m_Y), Math.Min(a.m_Z, b.m_Z));
        public static Vector3Int Max(Vector3Int a, Vector3Int b) => new Vector3Int(Math.Max(a.m_X, b.m_X), Math.Max(a.m_Y, b.m_Y), Math.Max(a.m_Z, b.m_Z));
        public static Vector3Int Scale(Vector3Int a, Vector3Int b) => new Vector3Int(a.m_X * b.m_X, a.m_Y * b.m_Y, a.m_Z * b.m_Z);
        public void Scale(Vector3Int scale) { m_X *= scale.m_X; m_Y *= scale.m_Y; m_Z *= scale.m_Z; }
        public void Clamp(Vector3Int min, Vector3Int max)
        {
            m_X = Math.Min(max.m_X, Math.Max(min.m_X, m_X));
            m_Y = Math.Min(max.m_Y, Math.Max(min.m_Y, m_Y));
            m_Z = Math.Min(max.m_Z, Math.Max(min.m_Z, m_Z));
        }

        public static Vector3Int FloorToInt(Vector3 v) => new Vector3Int(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z));
        public static Vector3Int CeilToInt(Vector3 v) => new Vector3Int(Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y), Mathf.CeilToInt(v.z));
        public static Vector3Int RoundToInt(Vector3 v) => new Vector3Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));

        public static implicit operator Vector3(Vector3Int v) => new Vector3(v.m_X, v.m_Y, v.m_Z);
        public static explicit operator Vector2Int(Vector3Int v) => new Vector2Int(v.m_X, v.m_Y);

        public static Vector3Int operator -(Vector3Int v) => new Vector3Int(-v.m_X, -v.m_Y, -v.m_Z);
        public static Vector3Int operator +(Vector3Int a, Vector3Int b) => new Vector3Int(a.m_X + b.m_X, a.m_Y + b.m_Y, a.m_Z + b.m_Z);
        public static Vector3Int operator -(Vector3Int a, Vector3Int b) => new Vector3Int(a.m_X - b.m_X, a.m_Y - b.m_Y, a.m_Z - b.m_Z);
        public static Vector3Int operator *(Vector3Int a, Vector3Int b) => new Vector3Int(a.m_X * b.m_X, a.m_Y * b.m_Y, a.m_Z * b.m_Z);
        public static Vector3Int operator *(int a, Vector3Int b) => new Vector3Int(a * b.m_X, a * b.m_Y, a * b.m_Z);
        public static Vector3Int operator *(Vector3Int a, int b) => new Vector3Int(a.m_X * b, a.m_Y * b, a.m_Z * b);
        public static Vector3Int operator /(Vector3Int a, int b) => new Vector3Int(a.m_X / b, a.m_Y / b, a.m_Z / b);
        public static bool operator ==(Vector3Int a, Vector3Int b) => a.m_X == b.m_X && a.m_Y == b.m_Y && a.m_Z == b.m_Z;
        public static bool operator !=(Vector3Int a, Vector3Int b) => !(a == b);

        public bool Equals(Vector3Int other) => this == other;
        public override bool Equals(object other) => other is Vector3Int v && this == v;
        public override int GetHashCode() => m_X.GetHashCode() ^ (m_Y.GetHashCode() << 2) ^ (m_Z.GetHashCode() >> 2);

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (formatProvider == null) formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            return "(" + m_X.ToString(format, formatProvider) + ", " + m_Y.ToString(format, formatProvider) + ", " + m_Z.ToString(format, formatProvider) + ")";
        }
    }
}
