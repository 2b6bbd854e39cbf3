// Stand-in for Unity's UnityEngine.Matrix4x4 (engine math, real).
using System;
using System.Globalization;

namespace UnityEngine
{
    // 4x4 matrix, column-major storage like Unity; mRC = row R, column C. Points are column vectors (M * v).
    public struct Matrix4x4 : IEquatable<Matrix4x4>, IFormattable
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
            m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
            m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
            m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
        }

        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 zero => new Matrix4x4();
        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

        public Vector4 GetColumn(int index) => new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]);
        public Vector4 GetRow(int index) => new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]);
        public void SetColumn(int index, Vector4 column)
        {
            this[0, index] = column.x; this[1, index] = column.y; this[2, index] = column.z; this[3, index] = column.w;
        }
        public void SetRow(int index, Vector4 row)
        {
            this[index, 0] = row.x; this[index, 1] = row.y; this[index, 2] = row.z; this[index, 3] = row.w;
        }
        public Vector3 GetPosition() => new Vector3(m03, m13, m23);

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }

        public static Vector4 operator *(Matrix4x4 m, Vector4 v) => new Vector4(
            m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
            m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
            m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
            m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);

        public static bool operator ==(Matrix4x4 a, Matrix4x4 b) =>
            a.GetColumn(0) == b.GetColumn(0) && a.GetColumn(1) == b.GetColumn(1) &&
            a.GetColumn(2) == b.GetColumn(2) && a.GetColumn(3) == b.GetColumn(3);
        public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !(a == b);

        // Full projective transform of a point (divides by w).
        public Vector3 MultiplyPoint(Vector3 p)
        {
            float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
            float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
            float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            w = 1f / w;
            return new Vector3(x * w, y * w, z * w);
        }
        // Affine transform of a point (ignores the bottom row).
        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m00 * p.x + m01 * p.y + m02 * p.z + m03,
            m10 * p.x + m11 * p.y + m12 * p.z + m13,
            m20 * p.x + m21 * p.y + m22 * p.z + m23);
        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z,
            m10 * v.x + m11 * v.y + m12 * v.z,
            m20 * v.x + m21 * v.y + m22 * v.z);

        public Matrix4x4 transpose => Transpose(this);
        public static Matrix4x4 Transpose(Matrix4x4 m)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = m[j, i];
            return r;
        }

        public float determinant => Determinant(this);
        public static float Determinant(Matrix4x4 m)
        {
            Cofactors(m, out double[] s, out double[] c);
            return (float)(s[0] * c[5] - s[1] * c[4] + s[2] * c[3] + s[3] * c[2] - s[4] * c[1] + s[5] * c[0]);
        }

        // 2x2 minors of the top two rows (s) and bottom two rows (c).
        private static void Cofactors(Matrix4x4 m, out double[] s, out double[] c)
        {
            s = new double[6];
            c = new double[6];
            s[0] = (double)m.m00 * m.m11 - (double)m.m10 * m.m01;
            s[1] = (double)m.m00 * m.m12 - (double)m.m10 * m.m02;
            s[2] = (double)m.m00 * m.m13 - (double)m.m10 * m.m03;
            s[3] = (double)m.m01 * m.m12 - (double)m.m11 * m.m02;
            s[4] = (double)m.m01 * m.m13 - (double)m.m11 * m.m03;
            s[5] = (double)m.m02 * m.m13 - (double)m.m12 * m.m03;
            c[5] = (double)m.m22 * m.m33 - (double)m.m32 * m.m23;
            c[4] = (double)m.m21 * m.m33 - (double)m.m31 * m.m23;
            c[3] = (double)m.m21 * m.m32 - (double)m.m31 * m.m22;
            c[2] = (double)m.m20 * m.m33 - (double)m.m30 * m.m23;
            c[1] = (double)m.m20 * m.m32 - (double)m.m30 * m.m22;
            c[0] = (double)m.m20 * m.m31 - (double)m.m30 * m.m21;
        }

        public Matrix4x4 inverse => Inverse(this);
        // Returns Matrix4x4.zero when the matrix cannot be inverted.
        public static Matrix4x4 Inverse(Matrix4x4 m)
        {
            Cofactors(m, out double[] s, out double[] c);
            double det = s[0] * c[5] - s[1] * c[4] + s[2] * c[3] + s[3] * c[2] - s[4] * c[1] + s[5] * c[0];
            if (det == 0.0 || double.IsNaN(det) || double.IsInfinity(det)) return zero;
            double k = 1.0 / det;
            Matrix4x4 r = new Matrix4x4();
            r.m00 = (float)((m.m11 * c[5] - m.m12 * c[4] + m.m13 * c[3]) * k);
            r.m01 = (float)((-m.m01 * c[5] + m.m02 * c[4] - m.m03 * c[3]) * k);
            r.m02 = (float)((m.m31 * s[5] - m.m32 * s[4] + m.m33 * s[3]) * k);
            r.m03 = (float)((-m.m21 * s[5] + m.m22 * s[4] - m.m23 * s[3]) * k);
            r.m10 = (float)((-m.m10 * c[5] + m.m12 * c[2] - m.m13 * c[1]) * k);
            r.m11 = (float)((m.m00 * c[5] - m.m02 * c[2] + m.m03 * c[1]) * k);
            r.m12 = (float)((-m.m30 * s[5] + m.m32 * s[2] - m.m33 * s[1]) * k);
            r.m13 = (float)((m.m20 * s[5] - m.m22 * s[2] + m.m23 * s[1]) * k);
            r.m20 = (float)((m.m10 * c[4] - m.m11 * c[2] + m.m13 * c[0]) * k);
            r.m21 = (float)((-m.m00 * c[4] + m.m01 * c[2] - m.m03 * c[0]) * k);
            r.m22 = (float)((m.m30 * s[4] - m.m31 * s[2] + m.m33 * s[0]) * k);
            r.m23 = (float)((-m.m20 * s[4] + m.m21 * s[2] - m.m23 * s[0]) * k);
            r.m30 = (float)((-m.m10 * c[3] + m.m11 * c[1] - m.m12 * c[0]) * k);
            r.m31 = (float)((m.m00 * c[3] - m.m01 * c[1] + m.m02 * c[0]) * k);
            r.m32 = (float)((-m.m30 * s[3] + m.m31 * s[1] - m.m32 * s[0]) * k);
            r.m33 = (float)((m.m20 * s[3] - m.m21 * s[1] + m.m22 * s[0]) * k);
            return r;
        }

        public bool isIdentity => this == identity;

        // Rotation part, with the column scale divided out.
        public Quaternion rotation
        {
            get
            {
                Vector3 c0 = new Vector3(m00, m10, m20).normalized;
                Vector3 c1 = new Vector3(m01, m11, m21).normalized;
                Vector3 c2 = new Vector3(m02, m12, m22).normalized;
                return Quaternion.FromBasis(c0, c1, c2);
            }
        }

        // Length of each basis column.
        public Vector3 lossyScale => new Vector3(
            new Vector3(m00, m10, m20).magnitude,
            new Vector3(m01, m11, m21).magnitude,
            new Vector3(m02, m12, m22).magnitude);

        public static Matrix4x4 Translate(Vector3 v)
        {
            Matrix4x4 m = identity;
            m.m03 = v.x; m.m13 = v.y; m.m23 = v.z;
            return m;
        }

        public static Matrix4x4 Scale(Vector3 v)
        {
            Matrix4x4 m = new Matrix4x4();
            m.m00 = v.x; m.m11 = v.y; m.m22 = v.z; m.m33 = 1f;
            return m;
        }

        public static Matrix4x4 Rotate(Quaternion q)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            Matrix4x4 m = new Matrix4x4();
            m.m00 = 1f - (yy + zz); m.m01 = xy - wz; m.m02 = xz + wy;
            m.m10 = xy + wz; m.m11 = 1f - (xx + zz); m.m12 = yz - wx;
            m.m20 = xz - wy; m.m21 = yz + wx; m.m22 = 1f - (xx + yy);
            m.m33 = 1f;
            return m;
        }

        // Translation * Rotation * Scale.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 m = Rotate(q);
            m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
            m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
            m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            return m;
        }
        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) { this = TRS(pos, q, s); }

        // Object-to-world matrix placed at 'from' with its z axis toward 'to'.
        public static Matrix4x4 LookAt(Vector3 from, Vector3 to, Vector3 up) =>
            TRS(from, Quaternion.LookRotation(to - from, up), Vector3.one);

        // OpenGL-style projections: view space looks down -z, clip z in [-w, w].
        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
            float nf = 1f / (zNear - zFar);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = f / aspect;
            m.m11 = f;
            m.m22 = (zFar + zNear) * nf;
            m.m23 = 2f * zFar * zNear * nf;
            m.m32 = -1f;
            return m;
        }

        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            Matrix4x4 m = identity;
            m.m00 = 2f / (right - left);
            m.m11 = 2f / (top - bottom);
            m.m22 = -2f / (zFar - zNear);
            m.m03 = -(right + left) / (right - left);
            m.m13 = -(top + bottom) / (top - bottom);
            m.m23 = -(zFar + zNear) / (zFar - zNear);
            return m;
        }

        public static Matrix4x4 Frustum(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            Matrix4x4 m = new Matrix4x4();
            m.m00 = 2f * zNear / (right - left);
            m.m11 = 2f * zNear / (top - bottom);
            m.m02 = (right + left) / (right - left);
            m.m12 = (top + bottom) / (top - bottom);
            m.m22 = -(zFar + zNear) / (zFar - zNear);
            m.m23 = -2f * zFar * zNear / (zFar - zNear);
            m.m32 = -1f;
            return m;
        }

        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++) if (!this[i].Equals(other[i])) return false;
            return true;
        }
        public override bool Equals(object other) => other is Matrix4x4 m && Equals(m);
        public override int GetHashCode() =>
            GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F5";
            if (formatProvider == null) formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            var sb = new System.Text.StringBuilder();
            for (int r = 0; r < 4; r++)
                sb.Append(this[r, 0].ToString(format, formatProvider)).Append('\t')
                  .Append(this[r, 1].ToString(format, formatProvider)).Append('\t')
                  .Append(this[r, 2].ToString(format, formatProvider)).Append('\t')
                  .Append(this[r, 3].ToString(format, formatProvider)).Append('\n');
            return sb.ToString();
        }
    }
}
