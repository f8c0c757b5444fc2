// Stand-in for the Unity engine, not Unity's code: vectors, rotations and the math helpers.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 positiveInfinity => new(float.PositiveInfinity, float.PositiveInfinity);

        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new(0f, 1f, 0f);
        public static Vector3 down => new(0f, -1f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new(0f, 0f, 0f, 1f);

        /// <summary>
        /// Degrees about z, then x, then y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) => Axis(0f, 1f, 0f, y) * Axis(1f, 0f, 0f, x) * Axis(0f, 0f, 1f, z);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        /// <summary>
        /// Blends along the shorter way and normalises; t is clamped to 0..1.
        /// </summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float towards = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -t : t;
            var q = new Quaternion(a.x * (1f - t) + b.x * towards, a.y * (1f - t) + b.y * towards, a.z * (1f - t) + b.z * towards, a.w * (1f - t) + b.w * towards);
            float length = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }

        private static Quaternion Axis(float x, float y, float z, float degrees)
        {
            float half = degrees * MathF.PI / 360f;
            float sin = MathF.Sin(half);
            return new Quaternion(x * sin, y * sin, z * sin, MathF.Cos(half));
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Log10(float f) => MathF.Log10(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Clamp01(float value) => MathF.Min(MathF.Max(value, 0f), 1f);
    }

    public static class Random
    {
        private static readonly System.Random _random = new();

        /// <summary>
        /// Both ends included.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + _random.Next(0x1000001) / (float)0x1000000 * (maxInclusive - minInclusive);

        /// <summary>
        /// The top left out.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public static Color red => new() { r = 1f, a = 1f };
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
    }

    /// <summary>
    /// Unity's Debug.DrawRay draws the ray as a line in the editor's Scene view for duration
    /// seconds; in this stub the call has no effect.
    /// </summary>
    public static class Debug
    {
        /// <summary>
        /// Draws nothing: there is no renderer.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }
}
