// The one short example of EvdeFen, on the stand-in for the XNA Framework. Its one argument is the
// path of a COLLADA model; without it the example loads the textured tile shipped beside it.
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace EvdeFen.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string modelFile = (args.Length > 0) ? args[0] : Path.Combine(StorageContainer.TitleLocation, "Tile.dae");
            new ExampleGame(modelFile).Run();
        }
    }
}
