// A stand-in for the XNA Framework's VertexStream and VertexStreamCollection: each stream keeps its source and stride.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexStream
    {
        private VertexBuffer mVertexBuffer;
        private int mVertexStride;

        public VertexBuffer VertexBuffer { get { return mVertexBuffer; } }
        internal int VertexStride { get { return mVertexStride; } }

        /// <summary>
        /// offsetInBytes is dropped, whereas XNA begins reading the buffer at that byte offset.
        /// </summary>
        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            mVertexBuffer = vb;
            mVertexStride = vertexStride;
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
