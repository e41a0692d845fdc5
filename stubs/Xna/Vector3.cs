// A stand-in for the XNA Framework's Vector3: the math is real, with public fields as XNA has.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 One { get { return new Vector3(1, 1, 1); } }
        public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }

        public void Normalize() { this = Normalize(this); }

        public static Vector3 Normalize(Vector3 value) { return Multiply(value, 1f / value.Length()); }

        public static void Normalize(ref Vector3 value, out Vector3 result) { result = Normalize(value); }

        public static Vector3 Multiply(Vector3 value, float scale) { return new Vector3(value.X * scale, value.Y * scale, value.Z * scale); }

        public static void Multiply(ref Vector3 value, float scale, out Vector3 result) { result = Multiply(value, scale); }

        public static Vector3 Transform(Vector3 position, Matrix matrix)
        {
            System.Numerics.Vector3 v = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(position.X, position.Y, position.Z), matrix.ToNumerics());
            return new Vector3(v.X, v.Y, v.Z);
        }

        public static void Transform(ref Vector3 position, ref Matrix matrix, out Vector3 result) { result = Transform(position, matrix); }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.X, -a.Y, -a.Z); }
        /// <summary>
        /// Only vector times scalar is defined here, while XNA also has scalar times vector and
        /// componentwise vector times vector.
        /// </summary>
        public static Vector3 operator *(Vector3 a, float scale) { return Multiply(a, scale); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        /// <summary>
        /// The hash here comes from HashCode.Combine, which is seeded per process, so values differ
        /// between runs; XNA's Vector3 instead sums the three components' own hash codes, giving
        /// the same value every run.
        /// </summary>
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + " Z:" + Z + "}"; }
    }
}
