// A stand-in for the XNA Framework's Texture2D: it keeps the bytes of the image file it was read from.
using System.IO;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture2D : Texture
    {
        private byte[] mData;

        internal Texture2D(byte[] data) { mData = data; }

        public static Texture2D FromFile(GraphicsDevice graphicsDevice, string filename)
        {
            return new Texture2D(File.ReadAllBytes(filename));
        }
    }
}
