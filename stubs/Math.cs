// Stand-in for the Unity engine (not the engine itself): vectors, colours and the maths helpers the scripts call.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 down => new Vector2(0, -1);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float f) => new Vector2(a.x * f, a.y * f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => $"({x:F1}, {y:F1})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);

        public float this[int axis]
        {
            get => axis == 0 ? x : axis == 1 ? y : z;
            set { if (axis == 0) x = value; else if (axis == 1) y = value; else z = value; }
        }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// Only an exactly zero vector normalizes to zero here; Unity also returns zero when the
        /// magnitude is below a tiny epsilon.
        /// </summary>
        public Vector3 normalized => magnitude > 0 ? this / magnitude : zero;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Vector3Int
    {
        public int x, y, z;
        public static Vector3Int RoundToInt(Vector3 v) =>
            new Vector3Int { x = Mathf.RoundToInt(v.x), y = Mathf.RoundToInt(v.y), z = Mathf.RoundToInt(v.z) };
        public static implicit operator Vector3(Vector3Int v) => new Vector3(v.x, v.y, v.z);
    }

    /// <summary>Rotation is not modelled: objects keep their orientation.</summary>
    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color clear => new Color(0, 0, 0, 0);
        public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
    }

    public static class Mathf
    {
        /// <summary>Halves round to the even number, as Math.Round does.</summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Abs(float f) => Math.Abs(f);
    }
}
