/*
 * Checks how single particles change over their lives and how forces move them. Each test spawns
 * one copy of a particle type with Engine.SpawnOne, which runs one 0.1 s frame, then steps more
 * frames and reads either the particle's fields or the first vertex of the drawn batch. Every test
 * begins with Engine.Start, because engine state is static and shared. Values that Start leaves
 * alone, such as Sparx.ScreenTranslate, are put back by the test that changes them. Ages in the
 * comments count from the spawn frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EvdeFen.Particles;
using Xunit;

namespace EvdeFen.Tests
{
    public class ParticleTests
    {
        /// <summary>
        /// The drawn quad's half width, rotation and colour (red, green, blue, alpha, 0 to 255);
        /// Expect compares all but the rotation.
        /// </summary>
        private static float[] Drawn()
        {
            // Reads only the first vertex. Float 3 holds the rotation, float 4 the first corner's
            // x offset (minus half the width times the scale), and floats 8 to 11 the colour from
            // 0 to 1, scaled here to 0 to 255.
            float[] v = Engine.Draw();
            return new[] { -v[4], v[3], v[8] * 255, v[9] * 255, v[10] * 255, v[11] * 255 };
        }

        private static void Expect(float[] expected, float[] actual)
        {
            // Index 1, the rotation, is skipped because the tests assert it separately with their
            // own precision. The ±1.01 window absorbs rounding of colours to whole bytes.
            for (int i = 0; i < expected.Length; i++)
                if (i != 1)
                    Assert.InRange(actual[i], expected[i] - 1.01f, expected[i] + 1.01f);
        }

        [Fact]
        public void ModifierMovesFromInitialToFinalOverDelayAndInterval()
        {
            Engine.Start();
            // A 20 by 20 particle living 10 s, so its half width is 10 at scale 1.
            Particle type = new Particle(Vector3.Zero, 10, null, 20, 20, 0);
            // Arguments in order: interval 0.4 s, delay 0.15 s, red to blue, scale 1 to 3, opacity
            // 1 to 0, angular velocity 10 to 20 rad/s. The change therefore runs from age 0.15 to
            // 0.55.
            type.SubscribeToModifier(new Modifier("fade", 0.4f, 0.15f, new Color(255, 0, 0, 255), new Color(0, 0, 255, 255), 1, 3, 1, 0, 10, 20));
            Engine.SpawnOne(type, Vector3.Zero);

            // Age 0.1, before the delay: initial tint, opacity, scale; turned by 10 rad/s.
            float[] before = Drawn();
            Expect(new[] { 10f, 0, 255, 0, 0, 255 }, before);
            // Rotation after the spawn frame is 10 rad/s × 0.1 s = 1.
            Assert.Equal(1f, before[1], 4);
            // Age 0.35, halfway through the interval.
            Engine.Frames(2, 0.125f);
            float[] halfway = Drawn();
            // Progress is (0.35 − 0.15) / 0.4 = 0.5. Scale 2 gives half width 20, red and blue
            // meet at 127.5, and alpha is half of 255. Blue is 127.5 rather than 63.75, which
            // shows the tint is not multiplied by opacity.
            Expect(new[] { 20f, 0, 127.5f, 0, 127.5f, 127.5f }, halfway);
            // Each frame turns at the angular velocity for the age it ends at: 11.875 at age 0.225
            // (progress 0.1875), then 15 at age 0.35.
            Assert.Equal(1 + 0.125f * (11.875f + 15f), halfway[1], 4);
            // Age 0.6, past the interval: final values, turning at 20 rad/s.
            Engine.Frames(1, 0.25f);
            float[] after = Drawn();
            // At age 0.6 the modifier holds its final values: scale 3 (half width 30), pure blue,
            // alpha 0.
            Expect(new[] { 30f, 0, 0, 0, 255, 0 }, after);
            // Rotation is kept within one turn, so the expected value wraps by 2π.
            Assert.Equal((halfway[1] + 0.25f * 20) % (2 * Math.PI), after[1], 3);
        }

        [Fact]
        public void ModifiersMultiplyTheirTintsAndScales()
        {
            Engine.Start();
            Particle type = new Particle(Vector3.Zero, 10, null, 20, 20, 0);
            type.SubscribeToModifier(new Modifier("a", 0, 0, Color.Black, new Color(255, 128, 255, 255), 0, 2, 0, 1, 0, 0));
            type.SubscribeToModifier(new Modifier("b", 0, 0, Color.Black, new Color(128, 255, 255, 255), 0, 3, 0, 0.5f, 0, 0));
            Engine.SpawnOne(type, Vector3.Zero);

            // Interval and delay 0 put both modifiers straight at their final values. Tints
            // multiply per channel: 255·128/255 = 128 red and 128·255/255 = 128 green. Scales
            // multiply to 2 × 3 = 6, for a half width of 60. Opacities 1 × 0.5 give alpha 127.5.
            Expect(new[] { 60f, 0, 128, 128, 255, 127.5f }, Drawn());
        }

        [Fact]
        public void ParticleIsDrawnAtTheScreenTranslateAndLeavesTheQueueWhenDead()
        {
            Engine.Start();
            // ScreenTranslate is not reset by Engine.Start, so it is cleared right after the draw.
            Sparx.ScreenTranslate = new Vector2(100, 50);
            Engine.SpawnOne(new Particle(Vector3.Zero, 0.25f, null, 2, 2, 0), new Vector3(1, 2, 3));
            float[] vertices = Engine.Draw();
            Sparx.ScreenTranslate = Vector2.Zero;
            // The first vertex's position is (1, 2, 3) plus (100, 50) in x and y only; z stays 3.
            Assert.Equal(new[] { 101f, 52f, 3f }, vertices[0..3]);

            // The lifetime is 0.25 s. The spawn frame plus two more bring the age to 0.3, so the
            // particle dies and its quad is no longer drawn.
            Engine.Frames(2);
            Assert.Null(Engine.Draw());
        }

        [Fact]
        public void CurrentEasesTheVelocityTowardItsTarget()
        {
            Engine.Start();
            Particle type = new Particle(Vector3.Zero, 10, null, 1, 1, 0);
            type.SubscribeToForce(new Current("stream", 10, 0, new Vector3(2, 0, 0), 10));
            Particle particle = Engine.SpawnOne(type, Vector3.Zero);

            // The velocity eases toward (2, 0, 0) instead of jumping to it. It is halfway after
            // the spawn frame, and a second 0.1 s frame closes nine tenths of the remaining gap,
            // giving 1.9.
            Engine.Near(new Vector3(1, 0, 0), particle.Velocity3D);
            Engine.Frames(1);
            Engine.Near(new Vector3(1.9f, 0, 0), particle.Velocity3D);
        }

        [Fact]
        public void DirectionalPushesOnlyInsideItsWindow()
        {
            Engine.Start();
            Particle type = new Particle(Vector3.Zero, 10, null, 1, 1, 0);
            // Life 0.2 s after a 0.15 s delay opens the push window from age 0.15 to 0.35.
            type.SubscribeToForce(new Directional("gust", 0.2f, 0.15f, new Vector3(0, 3, 0), 10));
            Particle particle = Engine.SpawnOne(type, Vector3.Zero);

            float[] speeds = new float[4];
            for (int i = 0; i < 4; i++)
            {
                // DY is read before each frame, so the four values belong to ages 0.1, 0.2, 0.3
                // and 0.4.
                speeds[i] = particle.DY;
                Engine.Frames(1);
            }
            // Each frame inside the window adds magnitude 10 × 0.1 s = 1, not 3, so the
            // direction's length does not scale the push. Age 0.1 is before the window, and the
            // frame ending at 0.4 falls after it.
            Assert.Equal(new[] { 0f, 1f, 2f, 2f }, speeds);
        }

        [Fact]
        public void GravitationalPullsTowardItsCenter()
        {
            Engine.Start();
            // The well emitter is never added to Sparx; it only supplies the force's position.
            Emitter well = new Emitter("well", new Vector3(0, 10, 0), Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 1);
            Particle type = new Particle(Vector3.Zero, 10, null, 1, 1, 0);
            // The centre is the well's position plus the displacement: (0, 10, 0) + (10, 0, 0) =
            // (10, 10, 0).
            type.SubscribeToForce(new Gravitational("pull", 10, 0, well, new Vector3(10, 0, 0), 5));
            Particle particle = Engine.SpawnOne(type, Vector3.Zero);

            // One 0.1 s frame at magnitude 5 gives speed 0.5 along the unit direction from the
            // particle toward the centre.
            Engine.Near(Vector3.Normalize(new Vector3(10, 10, 0)) * 0.5f, particle.Velocity3D);
            // A particle spawned exactly on the centre gets zero velocity.
            Assert.Equal(Vector3.Zero, Engine.SpawnOne(type, new Vector3(10, 10, 0)).Velocity3D);
        }

        [Fact]
        public void VortexPushesAtRightAnglesToTheCenter()
        {
            Engine.Start();
            Emitter eye = new Emitter("eye", Vector3.Zero, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 1);
            Particle clockwise = new Particle(Vector3.Zero, 10, null, 1, 1, 0);
            clockwise.SubscribeToForce(new Vortex("cw", 10, 0, eye, new Vector3(0, -5, 0), 10, true));
            Particle counter = new Particle(Vector3.Zero, 10, null, 1, 1, 0);
            counter.SubscribeToForce(new Vortex("ccw", 10, 0, eye, Vector3.Zero, 10, false));

            // The centre is (0, −5, 0), so the particle at (0, 0, 2) sits on the +y side.
            // Clockwise pushes it along +x at 10 × 0.1 = 1, with no z part.
            Engine.Near(new Vector3(1, 0, 0), Engine.SpawnOne(clockwise, new Vector3(0, 0, 2)).Velocity3D);
            // Counter-clockwise around the origin, a particle on the +y side is pushed along −x.
            Engine.Near(new Vector3(-1, 0, 0), Engine.SpawnOne(counter, new Vector3(0, 5, 2)).Velocity3D);
        }

        [Fact]
        public void SpinTurnsAboutTheCenterAtItsRateKeepingTheDistance()
        {
            Engine.Start();
            Emitter hub = new Emitter("hub", new Vector3(1, 1, 0), Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 1);
            Particle type = new Particle(Vector3.Zero, 10, null, 1, 1, 0);
            type.SubscribeToForce(new Spin("whirl", 10, 0, hub, Vector3.Zero, (float)Math.PI, true));
            Particle particle = Engine.SpawnOne(type, new Vector3(1, 6, 3));

            // The particle starts 5 units along +y from the hub (1, 1, 0). After the 0.1 s spawn
            // frame at π rad/s clockwise, its angle has turned by −0.1π.
            double angle = -Math.PI * 0.1;
            Engine.Near(new Vector3(1 - 5 * (float)Math.Sin(angle), 1 + 5 * (float)Math.Cos(angle), 3), particle.Position3D);
            Engine.Frames(4);
            // Four more frames make 0.5 s, or −π/2. That carries the particle from the hub's +y
            // side to its +x side at (6, 1, 3), keeping radius 5 and z.
            Engine.Near(new Vector3(6, 1, 3), particle.Position3D, 1e-3f);
            Engine.Frames(1, 0f);
            // A zero-length frame leaves the position where it was.
            Engine.Near(new Vector3(6, 1, 3), particle.Position3D, 1e-3f);

        }

        [Fact]
        public void DepthByYSetsTheLayerDepthInZ()
        {
            Engine.Start();
            // Engine.Start resets DepthYBehavior to None but does not set DepthYRatio.
            Sparx.DepthYRatio = 1;
            Particle particle = Engine.SpawnOne(new Particle(Vector3.Zero, 10, null, 1, 1, 0), new Vector3(0, 150, 7));
            Sparx.RegisterAutoJiggly(particle);

            Engine.Frames(1);
            // With behaviour None, the Z given at spawn, 7, is kept after the registered
            // particle's frame.
            Assert.Equal(7f, particle.Z);

            Sparx.DepthYBehavior = Sparx.DepthYRelationship.Proportional;
            Engine.Frames(1);
            // Proportional maps Y 150 to layer depth 0.25.
            Assert.Equal(0.25f, particle.Z);

            Sparx.DepthYBehavior = Sparx.DepthYRelationship.Inverse;
            Engine.Frames(1);
            // Inverse gives 1 − 0.25 = 0.75, inside the 0 to 1 range, so the flag stays clear.
            Assert.Equal(0.75f, particle.Z);
            Assert.False(Sparx.LayerDepthOutOfBounds);

            particle.Y = 1200;
            Engine.Frames(1);
            // Y 1200 is eight times 150, so proportional would be 2 and inverse 1 − 2 = −1. The
            // depth is written as is and the out-of-bounds flag is raised.
            Assert.Equal(-1f, particle.Z);
            Assert.True(Sparx.LayerDepthOutOfBounds);
        }
    }
}
