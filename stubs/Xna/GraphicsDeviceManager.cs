// A stand-in for the XNA Framework's GraphicsDeviceManager: its device exists once the manager does.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceManager
    {
        private GraphicsDevice mGraphicsDevice = new GraphicsDevice();
        private int mPreferredBackBufferWidth = 800;
        private int mPreferredBackBufferHeight = 600;

        public GraphicsDeviceManager(Game game) { }

        public GraphicsDevice GraphicsDevice { get { return mGraphicsDevice; } }
        public int PreferredBackBufferWidth { get { return mPreferredBackBufferWidth; } set { mPreferredBackBufferWidth = value; } }
        public int PreferredBackBufferHeight { get { return mPreferredBackBufferHeight; } set { mPreferredBackBufferHeight = value; } }
    }
}
