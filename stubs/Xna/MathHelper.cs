// A stand-in for the XNA Framework's MathHelper.
namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float PiOver4 = (float)(System.Math.PI / 4);

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }
}
