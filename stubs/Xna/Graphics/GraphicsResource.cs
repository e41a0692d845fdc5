// A stand-in for the XNA Framework's GraphicsResource: it only records that it was disposed.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        private bool mIsDisposed;

        public bool IsDisposed { get { return mIsDisposed; } }

        public virtual void Dispose() { mIsDisposed = true; }
    }
}
