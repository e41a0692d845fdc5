// A stand-in for the XNA Framework's Texture.
namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture : GraphicsResource
    {
    }
}
