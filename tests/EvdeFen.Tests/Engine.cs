using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EvdeFen.Particles;
using Xunit;

// The engine is static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvdeFen.Tests
{
    /// <summary>
    /// Sets the engine up as a game does, on the stand-in's device, and reads back what was drawn.
    /// </summary>
    internal static class Engine
    {
        public static readonly Vector3 CameraPosition = new Vector3(0, -100, 50);
        public const float FieldOfView = MathHelper.PiOver4;

        public static GraphicsDevice Device { get { return Ralnevan.Graphics.GraphicsDevice; } }

        public static GraphicsDeviceManager Start(int? budget = null, Version pixelShader = null)
        {
            Game game = new Game();
            GraphicsDeviceManager graphics = new GraphicsDeviceManager(game);
            if (pixelShader != null)
                graphics.GraphicsDevice.GraphicsDeviceCapabilities.PixelShaderVersion = pixelShader;
            Sparx.Paused = false;
            Sparx.Visible = true;
            Sparx.DepthYBehavior = Sparx.DepthYRelationship.None;
            Ralnevan.FlushRenderables();
            Ralnevan.Camera = new Camera();
            Ralnevan.Initialize(game, graphics, game.Content, FieldOfView, 1f, 1000f, CameraPosition, Vector3.Zero, budget);
            return graphics;
        }

        public static void Frames(int count, float seconds = 0.1f)
        {
            for (int i = 0; i < count; i++)
                Ralnevan.Update(seconds);
        }

        /// <summary>
        /// Renders a frame and returns the floats of the vertex buffer that was last bound, or null
        /// when nothing was drawn.
        /// </summary>
        public static float[] Draw()
        {
            Device.Vertices[0].SetSource(null, 0, 0);
            Device.Indices = null;
            Ralnevan.RenderToScreen(true);
            VertexBuffer buffer = Device.Vertices[0].VertexBuffer;
            if (buffer == null)
                return null;
            float[] data = new float[buffer.SizeInBytes / sizeof(float)];
            buffer.GetData(data);
            return data;
        }

        public static int[] DrawnIndices<T>() where T : struct
        {
            T[] data = new T[Device.Indices.SizeInBytes / System.Runtime.InteropServices.Marshal.SizeOf<T>()];
            Device.Indices.GetData(data);
            return Array.ConvertAll(data, i => Convert.ToInt32(i));
        }

        /// <summary>
        /// An emitter at rest that spawns one copy of the given emission on the first frame, added
        /// to Sparx and run for that frame; returns the copy.
        /// </summary>
        public static T SpawnOne<T>(T emissionType, Vector3 position) where T : Emission
        {
            Emitter emitter = new Emitter("one", position, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 0.1f);
            emitter.DieAfter = 1;
            emitter.RegularEmissionType = emissionType;
            Sparx.AddEmitter(emitter);
            Frames(1);
            return (T)emitter.RegularEmissions[0];
        }

        public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-4f)
        {
            Assert.True((expected - actual).Length() <= tolerance, "expected " + expected + ", got " + actual);
        }

        public static void Near(Matrix expected, Matrix actual)
        {
            float[] e = { expected.M11, expected.M12, expected.M13, expected.M14, expected.M21, expected.M22, expected.M23, expected.M24,
                          expected.M31, expected.M32, expected.M33, expected.M34, expected.M41, expected.M42, expected.M43, expected.M44 };
            float[] a = { actual.M11, actual.M12, actual.M13, actual.M14, actual.M21, actual.M22, actual.M23, actual.M24,
                          actual.M31, actual.M32, actual.M33, actual.M34, actual.M41, actual.M42, actual.M43, actual.M44 };
            for (int i = 0; i < 16; i++)
                Assert.Equal(e[i], a[i], 4);
        }
    }
}
