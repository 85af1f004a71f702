// Stand-in of Unity's math types and Random: the vector and rotation math is handed on to
// System.Numerics, with Unity's Euler order (Z, then X, then Y).
using System;
using Num = System.Numerics;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new Vector2(0, 0);
    }

    /// <summary>
    /// Equality is exact, field by field, while Unity's == on Vector3 treats vectors within a tiny
    /// distance as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        internal Vector3(Num.Vector3 v) : this(v.X, v.Y, v.Z) { }

        internal Num.Vector3 V => new Num.Vector3(x, y, z);

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => V.Length();
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Distance(Vector3 a, Vector3 b) => Num.Vector3.Distance(a.V, b.V);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.V + b.V);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.V - b.V);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.V * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.V / d);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        const float Degree = MathF.PI / 180;
        Num.Quaternion q;

        Quaternion(Num.Quaternion q) => this.q = q;

        public static Quaternion identity => new Quaternion(Num.Quaternion.Identity);

        public Vector3 eulerAngles
        {
            get
            {
                float x = q.X, y = q.Y, z = q.Z, w = q.W;
                return new Vector3(Angle(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
                    Angle(MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
                    Angle(MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));
            }
            set => q = Euler(value.x, value.y, value.z).q;
        }

        static float Angle(float radians) => (radians / Degree + 360) % 360;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion(Num.Quaternion.CreateFromYawPitchRoll(y * Degree, x * Degree, z * Degree));

        public static Quaternion LookRotation(Vector3 forward)
        {
            var f = forward.normalized;
            return f.magnitude == 0 ? identity : Euler(-MathF.Asin(f.y) / Degree, MathF.Atan2(f.x, f.z) / Degree, 0);
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(Num.Quaternion.Lerp(a.q, b.q, Math.Clamp(t, 0, 1)));

        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(Num.Quaternion.Inverse(rotation.q));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => new Vector3(Num.Vector3.Transform(point.V, rotation.q));
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color yellow => new Color(1, 0.92f, 0.016f, 1);
        public static Color red => new Color(1, 0, 0, 1);
    }

    public record struct Rect(float x, float y, float width, float height);

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);

        /// <summary>
        /// NextDouble stays below 1, so maxInclusive is never returned, though Unity's float Range
        /// can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }
}
