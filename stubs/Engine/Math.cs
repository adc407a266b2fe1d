// Stand-in for the Unity engine's math types (Vector3, Quaternion, Mathf, Ray): the members the
// mods call, computed plainly.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-6f ? this / magnitude : zero;

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        /// <summary>
        /// Prints up to three decimals with trailing zeros dropped here, where Unity prints a fixed
        /// number of decimals.
        /// </summary>
        public override string ToString() => $"({F(x)}, {F(y)}, {F(z)})";
        static string F(float v) => (Math.Round(v, 3) + 0.0).ToString("0.###");
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>Unity's order: about Z, then X, then Y.</summary>
        public static Quaternion Euler(Vector3 e)
        {
            Quaternion Axis(float deg, int i)
            {
                double h = deg * Math.PI / 360;
                float s = (float)Math.Sin(h), c = (float)Math.Cos(h);
                return new Quaternion(i == 0 ? s : 0, i == 1 ? s : 0, i == 2 ? s : 0, c);
            }
            return Axis(e.y, 1) * Axis(e.x, 0) * Axis(e.z, 2);
        }

        public Vector3 eulerAngles
        {
            get
            {
                double r02 = 2.0 * (x * z + w * y), r22 = 1 - 2.0 * (x * x + y * y), r12 = 2.0 * (y * z - w * x);
                double r10 = 2.0 * (x * y + w * z), r11 = 1 - 2.0 * (x * x + z * z), r00 = 1 - 2.0 * (y * y + z * z), r20 = 2.0 * (x * z - w * y);
                double cosX = Math.Sqrt(r10 * r10 + r11 * r11), ex = Math.Atan2(-r12, cosX), ey, ez;
                if (cosX > 1e-5) { ey = Math.Atan2(r02, r22); ez = Math.Atan2(r10, r11); }
                else { ey = Math.Atan2(-r20, r00); ez = 0; }
                float Deg(double r) { float d = (float)(r * 180 / Math.PI) % 360; d = d < 0 ? d + 360 : d + 0f; return d >= 359.9995f ? 0 : d; }
                return new Vector3(Deg(ex), Deg(ey), Deg(ez));
            }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }

        /// <summary>Approximately equal, as Unity compares rotations.</summary>
        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return dot > 0.999999f ? 0 : (float)(Math.Acos(dot) * 2 * 180 / Math.PI);
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle == 0) return to;
            float t = Math.Min(1f, maxDegreesDelta / angle);
            if (Dot(from, to) < 0) to = new Quaternion(-to.x, -to.y, -to.z, -to.w);
            // Normalised lerp is close enough to a slerp for the small steps a frame takes.
            var q = new Quaternion(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t, from.w + (to.w - from.w) * t);
            float m = (float)Math.Sqrt(Dot(q, q));
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        /// <summary>The rotation whose forward is dir, with no roll.</summary>
        public static Quaternion LookRotation(Vector3 dir)
        {
            double yaw = Math.Atan2(dir.x, dir.z) * 180 / Math.PI;
            double pitch = -Math.Atan2(dir.y, Math.Sqrt(dir.x * dir.x + dir.z * dir.z)) * 180 / Math.PI;
            return Euler(new Vector3((float)pitch, (float)yaw, 0));
        }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        /// <summary>
        /// Throws when min is greater than max here, as Math.Clamp does, where Unity's Mathf.Clamp
        /// never throws.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    /// <summary>Only referred to by name in the mods.</summary>
    public static class Random { }
}
