/*
 * Drives Sparx through Engine.Frames and checks emitters by particle and emitter counts, positions
 * and velocities: spawn bounds, the cap, DieAfter, nested emitters, forces, the budget, pausing,
 * scripted emissions and cloning. The expected counts fit frames of 0.1 s each: a spawn rate of
 * 0.1 adds one emission a frame and 0.05 adds two.
 */
using System;
using Microsoft.Xna.Framework;
using EvdeFen.Particles;
using Xunit;

namespace EvdeFen.Tests
{
    public class EmitterTests
    {
        /// <summary>
        /// A particle at the origin that lives lifeSpan seconds.
        /// </summary>
        private static Particle Dot(float lifeSpan)
        {
            return new Particle(Vector3.Zero, lifeSpan, null, 1, 1, 0);
        }

        [Fact]
        public void EmitterSpawnsOnePerSpawnRateInsideItsBounds()
        {
            Engine.Start();
            Vector3 origin = new Vector3(10, 0, 0);
            // Speed lies between 5 and 10 and direction between (1,0,0) and (1,1,0), so each
            // velocity is expected between the X axis and the XY diagonal, with no Z.
            Emitter emitter = new Emitter("bounded", origin, new Vector3(1, 0, 0), new Vector3(1, 1, 0), 5, 10, true, 0, 0.05f);
            emitter.MinSpawnRadius = 2;
            emitter.MaxSpawnRadius = 3;
            emitter.DisplaceInZ = false;
            emitter.RegularEmissionType = Dot(100);
            Sparx.AddEmitter(emitter);

            // Five 0.1 s frames at one spawn per 0.05 s give 10.
            Engine.Frames(5);

            Assert.Equal(10, Sparx.ParticleCount);
            Assert.Equal(1, Sparx.EmitterCount);
            foreach (Emission emission in emitter.RegularEmissions)
            {
                Vector3 velocity = emission.Velocity3D;
                Assert.InRange(velocity.Length(), 5f - 1e-4f, 10f + 1e-4f);
                Assert.True(velocity.X > 0 && velocity.Y >= 0 && velocity.Y <= velocity.X + 1e-4f && velocity.Z == 0);
                // Backs out the spawn point assuming straight-line motion; its distance from the
                // origin must lie within the 2 to 3 spawn radii, flat in Z as DisplaceInZ is off.
                Vector3 start = emission.Position3D - velocity * emission.Age - origin;
                Assert.InRange(start.Length(), 2f - 1e-3f, 3f + 1e-3f);
                Assert.Equal(0f, start.Z, 3);
            }
        }

        [Fact]
        public void EmissionCapLimitsTheLiveEmissions()
        {
            Engine.Start();
            Emitter emitter = new Emitter("capped", Vector3.Zero, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 0.1f);
            emitter.RegularEmissionType = Dot(100);
            emitter.EmissionCap = 3;
            Sparx.AddEmitter(emitter);

            // Ten frames would spawn ten; the cap keeps three.
            Engine.Frames(10);

            Assert.Equal(3, Sparx.ParticleCount);
        }

        [Fact]
        public void DieAfterStopsSpawningAndTheEmitterDiesWithItsLastEmission()
        {
            Engine.Start();
            Emitter emitter = new Emitter("short", Vector3.Zero, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 0.1f);
            emitter.RegularEmissionType = Dot(0.45f);
            emitter.DieAfter = 2;
            Sparx.AddEmitter(emitter);

            // DieAfter 2 ends spawning at two particles; with 0.45 s lives they expire one by
            // frame 6 and the other by frame 8, and the emitter then leaves Sparx.
            Engine.Frames(4);
            Assert.Equal(2, Sparx.ParticleCount);
            Assert.True(emitter.Alive);

            Engine.Frames(2);
            Assert.Equal(1, Sparx.ParticleCount);
            Engine.Frames(2);
            Assert.False(emitter.Alive);
            Assert.Equal(0, Sparx.EmitterCount);
        }

        [Fact]
        public void EmitterOfEmittersSpawnsEmittersThatSpawnParticles()
        {
            Engine.Start();
            Emitter child = new Emitter("child", Vector3.Zero, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 0.1f);
            child.RegularEmissionType = Dot(100);
            Emitter parent = new Emitter("parent", Vector3.Zero, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 0.1f);
            parent.RegularEmissionType = child;
            parent.DieAfter = 2;
            Sparx.AddEmitter(parent);

            Engine.Frames(3);

            // The parent plus two children; 3 + 2 particles matches children born in frames 1 and
            // 2 emitting for three and two frames.
            Assert.Equal(3, Sparx.EmitterCount);
            Assert.Equal(3 + 2, Sparx.ParticleCount);
        }

        [Fact]
        public void EmissionForcesActOnSpawnedEmissionsAndTransformReachesThem()
        {
            Engine.Start();
            Emitter emitter = new Emitter("pushed", Vector3.Zero, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 0.1f);
            emitter.RegularEmissionType = Dot(100);
            emitter.SubscribeEmissionsToForce(new Directional("wind", 10, 0, Vector3.UnitX, 10));
            Sparx.AddEmitter(emitter);

            Engine.Frames(3);
            // The wind's last argument, 10, over 0.3 s matches the velocity of 3 along X; its
            // second argument is the life expectancy, as the clone test shows.
            Engine.Near(new Vector3(3, 0, 0), emitter.RegularEmissions[0].Velocity3D);

            Matrix moved = Matrix.Identity;
            moved.Translation = new Vector3(7, 8, 9);
            // Transform and RenderScale set on the emitter are expected on every live emission
            // after one frame.
            emitter.Transform = moved;
            emitter.RenderScale = 2;
            Engine.Frames(1);
            foreach (Emission emission in emitter.RegularEmissions)
            {
                Assert.Equal(moved, emission.Transform);
                Assert.Equal(2, emission.RenderScale);
            }
        }

        [Fact]
        public void EmittersStarveOncePastTheBudget()
        {
            // Given 2 here, the emitter is expected to stall at three particles and Sparx to be
            // Starving by the sixth frame, though not by the third.
            Engine.Start(2);
            Emitter emitter = new Emitter("hungry", Vector3.Zero, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 0.1f);
            emitter.RegularEmissionType = Dot(100);
            Sparx.AddEmitter(emitter);

            Engine.Frames(3);
            Assert.False(Sparx.Starving);
            Engine.Frames(3);
            Assert.Equal(3, Sparx.ParticleCount);
            Assert.True(Sparx.Starving);
        }

        [Fact]
        public void PausedSparxUpdatesNothingAndRotationFollowsTheClock()
        {
            Engine.Start();
            // Speed 1 along Y makes the emissions move, so an unchanged position shows that
            // pausing halts motion as well as spawning.
            Emitter emitter = new Emitter("paused", Vector3.Zero, Vector3.UnitY, Vector3.UnitY, 1, 1, true, 0, 0.1f);
            emitter.RegularEmissionType = Dot(100);
            Sparx.AddEmitter(emitter);
            Engine.Frames(2);
            Vector3 position = emitter.RegularEmissions[0].Position3D;
            double rotation = Sparx.GlobalRotation;

            Sparx.Paused = true;
            Engine.Frames(3);
            Assert.Equal(2, emitter.RegularEmissions.Count);
            Assert.Equal(position, emitter.RegularEmissions[0].Position3D);
            Assert.Equal(rotation, Sparx.GlobalRotation);

            Sparx.Paused = false;
            Engine.Frames(1);
            Assert.Equal(3, emitter.RegularEmissions.Count);
            // Once resumed, GlobalRotation is expected to be Ralnevan.TotalSeconds wrapped into
            // [0, 2π).
            Assert.Equal(Ralnevan.TotalSeconds % (Math.PI * 2), Sparx.GlobalRotation, 5);
        }

        [Fact]
        public void ScriptedEmissionsBecomeActiveAtTheirTime()
        {
            Engine.Start();
            // No regular type is set, so only the scripted particle appears, due at 0.25 s,
            // between the second frame's 0.2 s and the third's 0.3 s.
            Emitter emitter = new Emitter("script", Vector3.Zero, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 1000);
            emitter.AddScriptedEmission(new Particle(new Vector3(4, 5, 6), 0.25f, "Star", 2, 2, 0), 0.25f);
            Sparx.AddEmitter(emitter);

            Engine.Frames(2);
            Assert.Equal(0, Sparx.ParticleCount);
            Assert.Null(Engine.Draw());

            Engine.Frames(1);
            Assert.Equal(1, Sparx.ParticleCount);
            float[] vertices = Engine.Draw();
            // One particle draws as 4 corners of 12 floats, starting with its position (4,5,6).
            Assert.Equal(4 * 12, vertices.Length);
            Assert.Equal(new[] { 4f, 5f, 6f }, vertices[0..3]);

            // Its 0.25 s life ends within three more frames.
            Engine.Frames(3);
            Assert.Equal(0, Sparx.ParticleCount);
            Assert.Null(Engine.Draw());
        }

        [Fact]
        public void ClonedForcesKeepTheirLifeSpanAndAct()
        {
            Engine.Start();
            Emitter center = new Emitter("center", Vector3.Zero, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 1);
            Force[] forces =
            {
                new Current("c", 2, 0, Vector3.UnitX, 1), new Directional("d", 2, 0, Vector3.UnitX, 1),
                new Gravitational("g", 2, 0, center, Vector3.Zero, 1), new Vortex("v", 2, 0, center, Vector3.Zero, 1, true),
                new Spin("s", 2, 0, center, Vector3.Zero, 1, true)
            };
            // The second argument, 2, is LifeExpectancy and must survive Clone.
            foreach (Force force in forces)
                Assert.Equal(2f, ((Force)force.Clone()).LifeExpectancy);

            Emitter emitter = new Emitter("original", Vector3.Zero, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 0.1f);
            emitter.RegularEmissionType = Dot(100);
            emitter.SubscribeEmissionsToForce(new Current("drift", 2, 0, Vector3.UnitY, 10));
            emitter.SubscribeToForce(new Directional("fall", 2, 0, -Vector3.UnitZ, 10));
            // The clone is expected to keep both subscriptions: drift on its emissions and fall on
            // itself, where 10 over 0.2 s matches (0,0,−2).
            Emitter clone = (Emitter)emitter.Clone();
            Sparx.AddEmitter(clone);

            Engine.Frames(2);

            Engine.Near(new Vector3(0, 1.9f, 0), clone.RegularEmissions[0].Velocity3D);
            Engine.Near(new Vector3(0, 0, -2), clone.Velocity3D);
        }
    }
}
