// A stand-in for the XNA Framework's Vector4.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only fields and constructors, unlike XNA's.
    /// </summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        public Vector4(Vector3 value, float w) : this(value.X, value.Y, value.Z, w) { }
    }
}
