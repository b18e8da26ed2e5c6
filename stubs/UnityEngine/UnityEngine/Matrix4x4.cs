// Stand-in for UnityEngine.Matrix4x4: a 4x4 transform matrix (column vectors, stored column by column as Unity does).
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// A column-major 4x4 float matrix whose indexers reach the sixteen fields by offset from m00,
    /// with TRS, products, point transforms and the inverse all worked out here in float
    /// arithmetic.
    /// </summary>
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 zero => default;

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = default;
                m.m00 = m.m11 = m.m22 = m.m33 = 1f;
                return m;
            }
        }

        // Element by column-major index: index = row + column * 4.
        public float this[int index]
        {
            get => Element(ref this, index);
            set => Element(ref this, index) = value;
        }

        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }

        private static ref float Element(ref Matrix4x4 m, int index)
        {
            if ((uint)index > 15u) throw new IndexOutOfRangeException("Invalid matrix index!");
            return ref Unsafe.Add(ref m.m00, index);
        }

        // Translation, then rotation, then scale, applied right to left to a point: T * R * S.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 m = identity;
            Vector3 cx = q * new Vector3(s.x, 0f, 0f);
            Vector3 cy = q * new Vector3(0f, s.y, 0f);
            Vector3 cz = q * new Vector3(0f, 0f, s.z);
            m.m00 = cx.x; m.m10 = cx.y; m.m20 = cx.z;
            m.m01 = cy.x; m.m11 = cy.y; m.m21 = cy.z;
            m.m02 = cz.x; m.m12 = cz.y; m.m22 = cz.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            return m;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = default;
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++) sum += a[row, k] * b[k, col];
                    r[row, col] = sum;
                }
            }
            return r;
        }

        // Affine transform of a point (the bottom row is ignored).
        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        // Gauss-Jordan elimination with partial pivoting; a singular matrix gives zero.
        public Matrix4x4 inverse
        {
            get
            {
                Matrix4x4 a = this;
                Matrix4x4 inv = identity;
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int row = col + 1; row < 4; row++)
                    {
                        if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col])) pivot = row;
                    }
                    if (Math.Abs(a[pivot, col]) < 1E-12f) return zero;
                    for (int k = 0; k < 4; k++)
                    {
                        (a[col, k], a[pivot, k]) = (a[pivot, k], a[col, k]);
                        (inv[col, k], inv[pivot, k]) = (inv[pivot, k], inv[col, k]);
                    }
                    float scale = 1f / a[col, col];
                    for (int k = 0; k < 4; k++)
                    {
                        a[col, k] *= scale;
                        inv[col, k] *= scale;
                    }
                    for (int row = 0; row < 4; row++)
                    {
                        if (row == col) continue;
                        float f = a[row, col];
                        if (f == 0f) continue;
                        for (int k = 0; k < 4; k++)
                        {
                            a[row, k] -= f * a[col, k];
                            inv[row, k] -= f * inv[col, k];
                        }
                    }
                }
                return inv;
            }
        }
    }
}
