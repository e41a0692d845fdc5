// A stand-in for the XNA Framework's GameServiceContainer: no service is ever registered on it.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameServiceContainer : IServiceProvider
    {
        public object GetService(Type serviceType) { return null; }
    }
}
