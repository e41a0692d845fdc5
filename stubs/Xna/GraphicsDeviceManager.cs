// A stand-in for the XNA Framework's GraphicsDeviceManager: its device exists once the manager does,
// and the back buffer keeps XNA's default size.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceManager
    {
        private GraphicsDevice mGraphicsDevice = new GraphicsDevice();

        public GraphicsDeviceManager(Game game) { }

        public GraphicsDevice GraphicsDevice { get { return mGraphicsDevice; } }
        public int PreferredBackBufferWidth { get { return 800; } }
        public int PreferredBackBufferHeight { get { return 600; } }
    }
}
