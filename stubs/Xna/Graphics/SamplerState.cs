// A stand-in for the XNA Framework's SamplerState and SamplerStateCollection: they keep each value set.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Sampler settings per index, each created empty the first time its index is read and then
    /// kept.
    /// </summary>
    public class SamplerState
    {
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
        public TextureFilter MagFilter { get; set; }
        public TextureFilter MinFilter { get; set; }
        public TextureFilter MipFilter { get; set; }
        public float MipMapLevelOfDetailBias { get; set; }
        public int MaxMipLevel { get; set; }
    }

    public class SamplerStateCollection
    {
        private Dictionary<int, SamplerState> mStates = new Dictionary<int, SamplerState>();

        public SamplerState this[int index]
        {
            get
            {
                if (!mStates.ContainsKey(index))
                    mStates[index] = new SamplerState();
                return mStates[index];
            }
        }
    }
}
