// Stand-in for the Unity engine (UnityEngine): Rect and Matrix4x4.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public Vector2 position
        {
            get => new Vector2(x, y);
            set { x = value.x; y = value.y; }
        }

        public Vector2 size
        {
            get => new Vector2(width, height);
            set { width = value.x; height = value.y; }
        }

        public void Set(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    /// <summary>A 4x4 matrix, row-major m[row, column], acting on column vectors.</summary>
    public struct Matrix4x4
    {
        private float[] m_Values;

        /// <summary>
        /// This indexer is private here, while Unity's row and column indexer on Matrix4x4 is
        /// public.
        /// </summary>
        private float this[int row, int column]
        {
            // A matrix with no values yet, such as default(Matrix4x4), reads as identity here;
            // Unity's default Matrix4x4 is all zeros.
            get => m_Values == null ? (row == column ? 1f : 0f) : m_Values[row * 4 + column];
            set
            {
                m_Values ??= Identity();
                m_Values[row * 4 + column] = value;
            }
        }

        private static float[] Identity() => new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        internal static Matrix4x4 identity => new Matrix4x4 { m_Values = Identity() };

        internal static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            var m = identity;
            Vector3 cx = q * new Vector3(s.x, 0f, 0f), cy = q * new Vector3(0f, s.y, 0f), cz = q * new Vector3(0f, 0f, s.z);
            m[0, 0] = cx.x; m[1, 0] = cx.y; m[2, 0] = cx.z;
            m[0, 1] = cy.x; m[1, 1] = cy.y; m[2, 1] = cy.z;
            m[0, 2] = cz.x; m[1, 2] = cz.y; m[2, 2] = cz.z;
            m[0, 3] = pos.x; m[1, 3] = pos.y; m[2, 3] = pos.z;
            return m;
        }

        internal static Matrix4x4 Multiply(Matrix4x4 a, Matrix4x4 b)
        {
            var m = identity;
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
            return m;
        }

        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) => this = TRS(pos, q, s);

        public Vector3 GetPosition() => new Vector3(this[0, 3], this[1, 3], this[2, 3]);

        private Vector3 Column(int c) => new Vector3(this[0, c], this[1, c], this[2, c]);

        public Vector3 lossyScale => new Vector3(Column(0).magnitude, Column(1).magnitude, Column(2).magnitude);

        public Quaternion rotation
        {
            get
            {
                Vector3 s = lossyScale;
                Vector3 c0 = Column(0) / s.x, c1 = Column(1) / s.y, c2 = Column(2) / s.z;
                float trace = c0.x + c1.y + c2.z;
                if (trace > 0f)
                {
                    float k = MathF.Sqrt(trace + 1f) * 2f;
                    return new Quaternion((c1.z - c2.y) / k, (c2.x - c0.z) / k, (c0.y - c1.x) / k, 0.25f * k);
                }
                if (c0.x > c1.y && c0.x > c2.z)
                {
                    float k = MathF.Sqrt(1f + c0.x - c1.y - c2.z) * 2f;
                    return new Quaternion(0.25f * k, (c1.x + c0.y) / k, (c2.x + c0.z) / k, (c1.z - c2.y) / k);
                }
                if (c1.y > c2.z)
                {
                    float k = MathF.Sqrt(1f + c1.y - c0.x - c2.z) * 2f;
                    return new Quaternion((c1.x + c0.y) / k, 0.25f * k, (c2.y + c1.z) / k, (c2.x - c0.z) / k);
                }
                float k2 = MathF.Sqrt(1f + c2.z - c0.x - c1.y) * 2f;
                return new Quaternion((c2.x + c0.z) / k2, (c2.y + c1.z) / k2, 0.25f * k2, (c0.y - c1.x) / k2);
            }
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            this[0, 0] * p.x + this[0, 1] * p.y + this[0, 2] * p.z + this[0, 3],
            this[1, 0] * p.x + this[1, 1] * p.y + this[1, 2] * p.z + this[1, 3],
            this[2, 0] * p.x + this[2, 1] * p.y + this[2, 2] * p.z + this[2, 3]);

        public Vector3 MultiplyPoint(Vector3 p)
        {
            Vector3 v = MultiplyPoint3x4(p);
            float w = this[3, 0] * p.x + this[3, 1] * p.y + this[3, 2] * p.z + this[3, 3];
            // When w is zero, this returns the 3x4 result without dividing; Unity divides by w in
            // every case, which gives infinities.
            return w != 0f ? v / w : v;
        }

        internal Matrix4x4 inverse
        {
            get
            {
                // Inverse of an affine TRS matrix: invert the 3x3 part by cofactors, then the translation.
                float a = this[0, 0], b = this[0, 1], c = this[0, 2], d = this[1, 0], e = this[1, 1], f = this[1, 2], g = this[2, 0], h = this[2, 1], i = this[2, 2];
                float det = a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
                var r = identity;
                if (det == 0f)
                    return r;
                float k = 1f / det;
                r[0, 0] = (e * i - f * h) * k; r[0, 1] = (c * h - b * i) * k; r[0, 2] = (b * f - c * e) * k;
                r[1, 0] = (f * g - d * i) * k; r[1, 1] = (a * i - c * g) * k; r[1, 2] = (c * d - a * f) * k;
                r[2, 0] = (d * h - e * g) * k; r[2, 1] = (b * g - a * h) * k; r[2, 2] = (a * e - b * d) * k;
                Vector3 t = GetPosition();
                r[0, 3] = -(r[0, 0] * t.x + r[0, 1] * t.y + r[0, 2] * t.z);
                r[1, 3] = -(r[1, 0] * t.x + r[1, 1] * t.y + r[1, 2] * t.z);
                r[2, 3] = -(r[2, 0] * t.x + r[2, 1] * t.y + r[2, 2] * t.z);
                return r;
            }
        }
    }
}
