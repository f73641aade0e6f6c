// Stand-in for UnityEngine.Matrix4x4 (Unity engine): a 4x4 transformation matrix (row r, column c
// in mRC), enough for the IMGUI matrix: identity, TRS and products.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 identity
        {
            get
            {
                return FromRows(new float[] { 1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f });
            }
        }

        // Scales, then rotates, then translates.
        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 right = rotation * new Vector3(scale.x, 0f, 0f);
            Vector3 up = rotation * new Vector3(0f, scale.y, 0f);
            Vector3 forward = rotation * new Vector3(0f, 0f, scale.z);
            return FromRows(new float[]
            {
                right.x, up.x, forward.x, position.x,
                right.y, up.y, forward.y, position.y,
                right.z, up.z, forward.z, position.z,
                0f, 0f, 0f, 1f,
            });
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            float[] a = lhs.ToRows();
            float[] b = rhs.ToRows();
            float[] result = new float[16];
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a[row * 4 + k] * b[k * 4 + column];
                    }
                    result[row * 4 + column] = sum;
                }
            }
            return FromRows(result);
        }

        private float[] ToRows()
        {
            return new float[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 };
        }

        private static Matrix4x4 FromRows(float[] v)
        {
            Matrix4x4 m = new Matrix4x4();
            m.m00 = v[0]; m.m01 = v[1]; m.m02 = v[2]; m.m03 = v[3];
            m.m10 = v[4]; m.m11 = v[5]; m.m12 = v[6]; m.m13 = v[7];
            m.m20 = v[8]; m.m21 = v[9]; m.m22 = v[10]; m.m23 = v[11];
            m.m30 = v[12]; m.m31 = v[13]; m.m32 = v[14]; m.m33 = v[15];
            return m;
        }
    }
}
