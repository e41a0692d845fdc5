// A stand-in for the XNA Framework's Color: R, G, B and A are readable and writable, so a colour
// round-trips through XmlSerializer.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A colour kept as four bytes; a vector's parts are clamped to 0..1 and scaled by 255, so 0.5
    /// rounds to 128.
    /// </summary>
    public struct Color
    {
        private byte mR, mG, mB, mA;

        public Color(byte r, byte g, byte b, byte a) { mR = r; mG = g; mB = b; mA = a; }

        public Color(Vector4 vector)
        {
            mR = ToByte(vector.X);
            mG = ToByte(vector.Y);
            mB = ToByte(vector.Z);
            mA = ToByte(vector.W);
        }

        public byte R { get { return mR; } set { mR = value; } }
        public byte G { get { return mG; } set { mG = value; } }
        public byte B { get { return mB; } set { mB = value; } }
        public byte A { get { return mA; } set { mA = value; } }

        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }

        public Vector3 ToVector3() { return new Vector3(mR / 255f, mG / 255f, mB / 255f); }
        public Vector4 ToVector4() { return new Vector4(ToVector3(), mA / 255f); }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(MathHelper.Clamp(value, 0, 1) * 255);
        }
    }
}
