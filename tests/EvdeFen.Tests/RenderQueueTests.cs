/*
 * Checks how the render queue turns live particles and caller-queued quads into vertex batches and
 * sets render state. Rendering goes through Engine.Draw, which unbinds the stream first and reads
 * back the last vertex buffer bound. Each vertex is 12 floats: position, rotation, corner offset,
 * texture coordinates and colour. Each quad has four vertices drawn as two triangles. StartSparks
 * builds a known batch of three particles that several tests reuse.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EvdeFen.Particles;
using Xunit;

namespace EvdeFen.Tests
{
    public class RenderQueueTests
    {
        private static Emitter StartSparks(RenderQueue.BlendMode blendMode)
        {
            Engine.Start();
            // A spawn rate of 0.1 with 0.1 s frames gives one spark per frame. Each spark leaves
            // (1, 2, 3) along +X at speed 10.
            Emitter emitter = new Emitter("sparks", new Vector3(1, 2, 3), Vector3.UnitX, Vector3.UnitX, 10, 10, true, 0, 0.1f);
            Particle spark = new Particle(Vector3.Zero, 10, "Spark", 4, 6, 0);
            // Interval 0 applies the final values at once: tint (255, 128, 0), scale 0.5, opacity
            // 1.
            spark.SubscribeToModifier(new Modifier("tint", 0, 0, Color.White, new Color(255, 128, 0, 255), 1, 0.5f, 1, 1, 0, 0));
            emitter.RegularEmissionType = spark;
            emitter.BlendMode = blendMode;
            Sparx.AddEmitter(emitter);
            Engine.Frames(3);
            return emitter;
        }

        [Fact]
        public void RenderToScreenDrawsEachLiveParticleAsOneQuadOfTheBatch()
        {
            Emitter emitter = StartSparks(RenderQueue.BlendMode.AlphaBlend);

            float[] vertices = Engine.Draw();

            // 3 sparks × 4 vertices × 12 floats = 144.
            Assert.Equal(3 * 4 * 12, vertices.Length);
            // Indices are 16-bit. Quad n uses vertices 4n to 4n+3 as triangles (0, 1, 2) and (2,
            // 3, 0).
            Assert.Equal(new[] { 0, 1, 2, 2, 3, 0, 4, 5, 6, 6, 7, 4, 8, 9, 10, 10, 11, 8 }, Engine.DrawnIndices<ushort>());
            Particle first = (Particle)emitter.RegularEmissions[0];
            Engine.Near(first.Position3D, new Vector3(vertices[0], vertices[1], vertices[2]));
            // The first spark moves in all three frames, its spawn frame included: 1 + 10 × 0.3 =
            // 4 along x.
            Engine.Near(new Vector3(1 + 10 * 0.3f, 2, 3), first.Position3D, 1e-3f);
            // The first corner is the lower left: minus half the size times the scale.
            Assert.Equal(new[] { -1f, -1.5f, 0.1f, 0.2f, 1f, 128 / 255f, 0f, 1f }, vertices[4..12]);
            // The 4 by 6 sprite at scale 0.5 has half sizes 1 and 1.5. The second vertex is the
            // lower right at U 0.2, and the third the upper right at V 0.1, the sprite's top edge.
            Assert.Equal(new[] { 1f, -1.5f, 0.2f, 0.2f }, vertices[16..20]);
            Assert.Equal(new[] { 1f, 1.5f, 0.2f, 0.1f }, vertices[28..32]);

            Assert.Equal(Blend.SourceAlpha, Engine.Device.RenderState.SourceBlend);
            Assert.Equal(Blend.InverseSourceAlpha, Engine.Device.RenderState.DestinationBlend);
            StartSparks(RenderQueue.BlendMode.Additive);
            Engine.Draw();
            // Additive blending switches the destination factor to One.
            Assert.Equal(Blend.One, Engine.Device.RenderState.DestinationBlend);
        }

        [Fact]
        public void RenderToScreenDrawsTheCallersQuadsInABatchOfTheirOwn()
        {
            Engine.Start();
            Texture2D texture = ParticleSprite.SpriteSheet;
            // A second, distinct texture object, so the two quads cannot share one.
            Texture2D other = Texture2D.FromFile(Engine.Device, Path.GetTempFileName());
            // Caller quads are drawn at full size with no scale. Width 4 and height 6 give the
            // corner (−2, −3), and float 3 carries the rotation 0.5.
            QuadRenderer.RenderOnNextFrame(ref texture, new Vector3(1, 2, 3), 4, 6, 0.5f, Color.White);
            QuadRenderer.RenderOnNextFrame(ref other, new Vector3(7, 8, 9), 2, 2, 0, Color.White);

            float[] vertices = Engine.Draw();
            VertexBuffer drawn = Engine.Device.Vertices[0].VertexBuffer;

            Assert.Equal(2 * 4 * 12, vertices.Length);
            Assert.Equal(new[] { 1f, 2f, 3f, 0.5f, -2f, -3f }, vertices[0..6]);
            // The second quad starts at float 4 × 12 = 48.
            Assert.Equal(new[] { 7f, 8f, 9f, 0f, -1f, -1f }, vertices[48..54]);
            // Each quad is drawn with its own texture, so the second quad's is the one left bound.
            Effect sprite = (Effect)typeof(QuadRenderer).GetField("mSpriteEffect", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The effect is read by reflection from the private static field mSpriteEffect, so
            // renaming that field breaks this test.
            Assert.Same(other, sprite.Parameters["xTexture"].GetValueTexture2D());
            // Queued quads last for one render only, so the next one draws nothing.
            Assert.Null(Engine.Draw());

            StartSparks(RenderQueue.BlendMode.AlphaBlend);
            QuadRenderer.RenderOnNextFrame(ref texture, Vector3.Zero, 1, 1, 0, Color.White);
            // With sparks and a quad both queued, the last buffer bound is the 144-float spark
            // batch. The caller's quad goes in a batch of its own drawn before it.
            Assert.Equal(3 * 4 * 12, Engine.Draw().Length);
            // The quad buffer from the earlier render has been disposed by a later one.
            Assert.True(drawn.IsDisposed);
        }

        [Fact]
        public void RenderToScreenSetsTheFixedRenderState()
        {
            Engine.Start();
            // Wrong values are set first to show RenderToScreen writes each state itself, even
            // with nothing queued.
            Engine.Device.RenderState.CullMode = CullMode.Clockwise;
            Engine.Device.RenderState.DestinationBlend = Blend.One;
            Engine.Device.SamplerStates[0].AddressU = TextureAddressMode.Clamp;

            Ralnevan.RenderToScreen(true);

            RenderState state = Engine.Device.RenderState;
            Assert.Equal(CullMode.None, state.CullMode);
            Assert.True(state.DepthBufferEnable && state.DepthBufferWriteEnable && state.AlphaBlendEnable && state.AlphaTestEnable);
            Assert.Equal(Blend.InverseSourceAlpha, state.DestinationBlend);
            Assert.Equal(CompareFunction.Greater, state.AlphaFunction);
            Assert.Equal(TextureAddressMode.Mirror, Engine.Device.SamplerStates[0].AddressU);
            Assert.Equal(TextureFilter.Linear, Engine.Device.SamplerStates[0].MinFilter);
        }

        [Fact]
        public void InvisibleSparxAndEmptiedQueuesDrawNothing()
        {
            Emitter emitter = StartSparks(RenderQueue.BlendMode.Additive);
            Sparx.Visible = false;
            // Visible false skips drawing while the sparks stay alive.
            Assert.Null(Engine.Draw());
            Sparx.Visible = true;
            Assert.NotNull(Engine.Draw());

            foreach (Emission emission in emitter.RegularEmissions)
                Ralnevan.RemoveRenderable((Particle)emission);
            Assert.Null(Engine.Draw());

            Engine.Frames(1);
            // The next frame queues only the one new spark, 4 × 12 = 48 floats. The removed sparks
            // are not queued again.
            Assert.Equal(4 * 12, Engine.Draw().Length);
            Ralnevan.FlushRenderables();
            Assert.Null(Engine.Draw());

            Engine.Frames(1);
            // Sparx.Flush clears drawing at once, and the particle and emitter counts read zero
            // after the next frame.
            Sparx.Flush();
            Assert.Null(Engine.Draw());
            Engine.Frames(1);
            Assert.Equal(0, Sparx.ParticleCount);
            Assert.Equal(0, Sparx.EmitterCount);
        }

        [Fact]
        public void ParticleSpriteHasNamedRectanglesAndTheSheetFromTheResource()
        {
            Engine.Start();

            ParticleSprite star = new ParticleSprite("Star");
            // "Star" names a fixed rectangle of the sheet, from (0, 0.1) to (0.1, 0.2).
            Assert.Equal(new Vector2(0, 0.1f), star.UVUpperLeft);
            Assert.Equal(new Vector2(0.1f, 0.2f), star.UVLowerRight);
            Assert.Equal(new Vector2(0.3f, 0.4f), new ParticleSprite(new Vector2(0.1f, 0.2f), new Vector2(0.3f, 0.4f)).UVLowerRight);
            Assert.Throws<KeyNotFoundException>(() => new ParticleSprite("NoSuchSprite"));
            // The shared sheet is available once Engine.Start has run.
            Assert.NotNull(ParticleSprite.SpriteSheet);
        }
    }
}
