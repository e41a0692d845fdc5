// A stand-in for the XNA Framework's GraphicsDeviceCapabilities. PixelShaderVersion is 2.0 unless a
// caller sets it: the one setter beyond XNA, so that a test can stand for an older device.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDeviceCapabilities
    {
        private Version mPixelShaderVersion = new Version(2, 0);

        public Version PixelShaderVersion { get { return mPixelShaderVersion; } set { mPixelShaderVersion = value; } }
    }
}
