// A stand-in for the XNA Framework's VertexPositionTexture.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Lacks XNA's VertexElements and SizeInBytes members.
    /// </summary>
    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }
    }
}
