// Stand-in for Unity's UnityEngine.Vector2Int (engine math, real).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2Int : IEquatable<Vector2Int>, IFormattable
    {
        private int m_X;
        private int m_Y;

        public Vector2Int(int x, int y) { m_X = x; m_Y = y; }

        public int x { get => m_X; set => m_X = value; }
        public int y { get => m_Y; set => m_Y = value; }

        public int this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m_X;
                    case 1: return m_Y;
                    default: throw new IndexOutOfRangeException("Invalid Vector2Int index addressed: " + index + "!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m_X = value; break;
                    case 1: m_Y = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector2Int index addressed: " + index + "!");
                }
            }
        }

        public static Vector2Int zero => new Vector2Int(0, 0);
        public static Vector2Int one => new Vector2Int(1, 1);
        public static Vector2Int up => new Vector2Int(0, 1);
        public static Vector2Int down => new Vector2Int(0, -1);
        public static Vector2Int left => new Vector2Int(-1, 0);
        public static Vector2Int right => new Vector2Int(1, 0);

        public void Set(int x, int y) { m_X = x; m_Y = y; }

        /// <summary>
        /// Squares are summed in double here, so the length stays correct when the int sum of
        /// squares would pass int.MaxValue, as for (46341, 0). Unity sums the squares in int before
        /// the square root, so there such a vector wraps to a negative sum. The sqrMagnitude below
        /// still uses int arithmetic, as Unity's does.
        /// </summary>
        public float magnitude => (float)Math.Sqrt((double)m_X * m_X + (double)m_Y * m_Y);
        public int sqrMagnitude => m_X * m_X + m_Y * m_Y;

        public static float Distance(Vector2Int a, Vector2Int b)
        {
            double dx = a.m_X - b.m_X, dy = a.m_Y - b.m_Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
        public static Vector2Int Min(Vector2Int a, Vector2Int b) => new Vector2Int(Math.Min(a.m_X, b.m_X), Math.Min(a.m_Y, b.m_Y));
        public static Vector2Int Max(Vector2Int a, Vector2Int b) => new Vector2Int(Math.Max(a.m_X, b.m_X), Math.Max(a.m_Y, b.m_Y));
        public static Vector2Int Scale(Vector2Int a, Vector2Int b) => new Vector2Int(a.m_X * b.m_X, a.m_Y * b.m_Y);
        public void Scale(Vector2Int scale) { m_X *= scale.m_X; m_Y *= scale.m_Y; }
        public void Clamp(Vector2Int min, Vector2Int max)
        {
            m_X = Math.Min(max.m_X, Math.Max(min.m_X, m_X));
            m_Y = Math.Min(max.m_Y, Math.Max(min.m_Y, m_Y));
        }

        public static Vector2Int FloorToInt(Vector2 v) => new Vector2Int(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y));
        public static Vector2Int CeilToInt(Vector2 v) => new Vector2Int(Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y));
        public static Vector2Int RoundToInt(Vector2 v) => new Vector2Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));

        public static implicit operator Vector2(Vector2Int v) => new Vector2(v.m_X, v.m_Y);
        public static explicit operator Vector3Int(Vector2Int v) => new Vector3Int(v.m_X, v.m_Y, 0);

        public static Vector2Int operator -(Vector2Int v) => new Vector2Int(-v.m_X, -v.m_Y);
        public static Vector2Int operator +(Vector2Int a, Vector2Int b) => new Vector2Int(a.m_X + b.m_X, a.m_Y + b.m_Y);
        public static Vector2Int operator -(Vector2Int a, Vector2Int b) => new Vector2Int(a.m_X - b.m_X, a.m_Y - b.m_Y);
        public static Vector2Int operator *(Vector2Int a, Vector2Int b) => new Vector2Int(a.m_X * b.m_X, a.m_Y * b.m_Y);
        public static Vector2Int operator *(int a, Vector2Int b) => new Vector2Int(a * b.m_X, a * b.m_Y);
        public static Vector2Int operator *(Vector2Int a, int b) => new Vector2Int(a.m_X * b, a.m_Y * b);
        public static Vector2Int operator /(Vector2Int a, int b) => new Vector2Int(a.m_X / b, a.m_Y / b);
        public static bool operator ==(Vector2Int a, Vector2Int b) => a.m_X == b.m_X && a.m_Y == b.m_Y;
        public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);

        public bool Equals(Vector2Int other) => this == other;
        public override bool Equals(object other) => other is Vector2Int v && this == v;
        public override int GetHashCode() => m_X.GetHashCode() ^ (m_Y.GetHashCode() << 2);

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (formatProvider == null) formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            return "(" + m_X.ToString(format, formatProvider) + ", " + m_Y.ToString(format, formatProvider) + ")";
        }
    }
}
