// A stand-in for the XNA Framework's GraphicsDevice: it draws nothing, and keeps what is set on it so
// that a caller can read it back.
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

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
    }
}
