// A stand-in for the XNA Framework's VertexBuffer: it keeps its data.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer : GraphicsResource
    {
        private byte[] mData;

        /// <summary>
        /// The device, usage and management mode go unused here, whereas XNA creates the buffer on
        /// that device.
        /// </summary>
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, ResourceUsage usage, ResourceManagementMode resourceManagementMode)
        {
            mData = new byte[sizeInBytes];
        }

        public int SizeInBytes { get { return mData.Length; } }

        public void SetData<T>(T[] data) where T : struct
        {
            MemoryMarshal.AsBytes(data.AsSpan()).CopyTo(mData);
        }

        public void GetData<T>(T[] data) where T : struct
        {
            mData.AsSpan(0, Math.Min(mData.Length, data.Length * Marshal.SizeOf<T>())).CopyTo(MemoryMarshal.AsBytes(data.AsSpan()));
        }
    }
}
