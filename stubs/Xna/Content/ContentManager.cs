// A stand-in for the XNA Framework's ContentManager: EvdeFen keeps one but loads nothing through it.
using System;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        public ContentManager(IServiceProvider serviceProvider) { }
    }
}
