// A stand-in for the XNA Framework's ResourceContentManager: Load<Texture2D> reads a byte[] resource.
using System;
using System.IO;
using System.Resources;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ResourceContentManager : ContentManager
    {
        private ResourceManager mResourceManager;

        public ResourceContentManager(IServiceProvider serviceProvider, ResourceManager resourceManager)
            : base(serviceProvider)
        {
            mResourceManager = resourceManager;
        }

        /// <summary>
        /// Always builds a Texture2D from a byte[] resource, whatever T is, unlike XNA.
        /// </summary>
        public T Load<T>(string assetName)
        {
            byte[] data = mResourceManager.GetObject(assetName) as byte[];
            if (data == null)
                throw new FileNotFoundException("No resource named " + assetName);
            return (T)(object)new Texture2D(data);
        }
    }
}
