// Stand-in for the Unity engine's math (UnityEngine): vectors, rotations, bounds and random numbers,
// computed for real.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new(0, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        // Equal within the engine's tolerance.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var axis = new Vector3(q.x, q.y, q.z);
            Vector3 t = Cross(axis, v) * 2;
            return v + t * q.w + Cross(axis, t);
        }

        /// <summary>Turns by z, then x, then y degrees, as the engine does.</summary>
        public static Quaternion Euler(Vector3 euler) => Axis(euler.y, 0, 1, 0) * Axis(euler.x, 1, 0, 0) * Axis(euler.z, 0, 0, 1);

        /// <summary>The x, y and z degrees that Euler turns back into this rotation.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                // Angles come out from -180 to 180 (x only from -90 to 90), where Unity gives each
                // from 0 up to 360; a yaw of 270 reads here as -90.
                Vector3 f = this * Vector3.forward, r = this * Vector3.right, u = this * Vector3.up;
                return new Vector3(-MathF.Asin(Math.Clamp(f.y, -1, 1)), MathF.Atan2(f.x, f.z), MathF.Atan2(r.y, u.y)) * Rad2Deg;
            }
        }

        /// <summary>Faces along forward with no roll; a zero vector gives the identity.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards = default)
        {
            // The upwards argument is ignored and its default is the zero vector, not the world up
            // as in Unity; the result never has roll. A zero forward gives the identity here with
            // nothing logged, where Unity logs a message. Example: forward (1, 0, 1) gives pitch 0
            // and yaw 45.
            Vector3 f = forward.normalized;
            return Euler(new Vector3(-MathF.Asin(Math.Clamp(f.y, -1, 1)) * Rad2Deg, MathF.Atan2(f.x, f.z) * Rad2Deg, 0));
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            return angle < 1e-3f ? to : Slerp(from, to, MathF.Min(1, maxDegreesDelta / angle));
        }

        public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);
        public static float Angle(Quaternion a, Quaternion b) => 2 * MathF.Acos(MathF.Min(1, MathF.Abs(Dot(a, b)))) * Rad2Deg;

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float dot = Dot(a, b);
            if (dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
            float theta = MathF.Acos(MathF.Min(1, dot));
            float wa = 1 - t, wb = t;
            if (theta > 1e-4f)
            {
                wa = MathF.Sin(wa * theta) / MathF.Sin(theta);
                wb = MathF.Sin(wb * theta) / MathF.Sin(theta);
            }
            return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
        }

        private const float Rad2Deg = 180 / MathF.PI;
        private static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        private static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        private static Quaternion Axis(float degrees, float x, float y, float z)
        {
            float half = degrees / Rad2Deg / 2;
            return new Quaternion(x * MathF.Sin(half), y * MathF.Sin(half), z * MathF.Sin(half), MathF.Cos(half));
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public bool Contains(Vector3 point) =>
            MathF.Abs(point.x - center.x) <= size.x / 2 && MathF.Abs(point.y - center.y) <= size.y / 2 && MathF.Abs(point.z - center.z) <= size.z / 2;

        public bool Intersects(Bounds other) =>
            MathF.Abs(other.center.x - center.x) <= (size.x + other.size.x) / 2
            && MathF.Abs(other.center.y - center.y) <= (size.y + other.size.y) / 2
            && MathF.Abs(other.center.z - center.z) <= (size.z + other.size.z) / 2;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public static class Random
    {
        private static readonly System.Random _random = new();

        /// <summary>From min up to, not including, max; where min is above max, from min down.</summary>
        public static int Range(int min, int max) => min < max ? _random.Next(min, max) : min - _random.Next(0, min - max);
    }
}
