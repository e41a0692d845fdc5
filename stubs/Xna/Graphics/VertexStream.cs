// A stand-in for the XNA Framework's VertexStream and VertexStreamCollection: each stream keeps its source.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexStream
    {
        private VertexBuffer mVertexBuffer;

        public VertexBuffer VertexBuffer { get { return mVertexBuffer; } }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            mVertexBuffer = vb;
        }
    }

    public class VertexStreamCollection
    {
        private Dictionary<int, VertexStream> mStreams = new Dictionary<int, VertexStream>();

        public VertexStream this[int index]
        {
            get
            {
                if (!mStreams.ContainsKey(index))
                    mStreams[index] = new VertexStream();
                return mStreams[index];
            }
        }
    }
}
