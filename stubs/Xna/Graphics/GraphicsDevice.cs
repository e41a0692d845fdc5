// A stand-in for the XNA Framework's GraphicsDevice: it draws nothing, refuses a draw whose vertex range
// runs past the bound vertex buffer, and keeps what is set on it so that a caller can read it back.
namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        private GraphicsDeviceCapabilities mCapabilities = new GraphicsDeviceCapabilities();
        private RenderState mRenderState = new RenderState();
        private SamplerStateCollection mSamplerStates = new SamplerStateCollection();
        private VertexStreamCollection mVertices = new VertexStreamCollection();
        private VertexDeclaration mVertexDeclaration;
        private IndexBuffer mIndices;

        public GraphicsDeviceCapabilities GraphicsDeviceCapabilities { get { return mCapabilities; } }
        public RenderState RenderState { get { return mRenderState; } }
        public SamplerStateCollection SamplerStates { get { return mSamplerStates; } }
        public VertexStreamCollection Vertices { get { return mVertices; } }
        public VertexDeclaration VertexDeclaration { get { return mVertexDeclaration; } set { mVertexDeclaration = value; } }
        public IndexBuffer Indices { get { return mIndices; } set { mIndices = value; } }

        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
            VertexStream stream = mVertices[0];
            if ((baseVertex + minVertexIndex + numVertices) * stream.VertexStride > stream.VertexBuffer.SizeInBytes)
                throw new System.InvalidOperationException("The vertex range runs past the bound vertex buffer.");
        }
    }
}
