// A stand-in for the XNA Framework's VertexDeclaration: it keeps its elements.
namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexDeclaration : GraphicsResource
    {
        private VertexElement[] mElements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
            mElements = elements;
        }

        public VertexElement[] GetVertexElements() { return (VertexElement[])mElements.Clone(); }
    }
}
