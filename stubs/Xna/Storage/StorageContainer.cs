// A stand-in for the XNA Framework's StorageContainer.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    public static class StorageContainer
    {
        /// <summary>The folder that the running program was started from.</summary>
        public static string TitleLocation { get { return AppContext.BaseDirectory; } }
    }
}
