/*
 * Checks that Sparx.SaveParticleEffect and LoadParticleEffect write an emitter to an XML file and
 * read it back. The round trip covers every setting, the emission type (a particle or a nested
 * emitter), the particle's modifiers and both lists of forces. Each round trip uses a new
 * temporary folder, and the loaded emitter is a separate object compared field by field. One test
 * also runs the loaded effect through Sparx. A missing file throws on load, while saving into a
 * folder that does not exist neither throws nor creates it.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EvdeFen.Particles;
using Xunit;

namespace EvdeFen.Tests
{
    public class SaveLoadTests
    {
        private static Emitter RoundTrip(Emitter emitter)
        {
            // A fresh temp subdirectory for each call keeps round trips from reading one another's
            // files.
            string file = Path.Combine(Directory.CreateTempSubdirectory("evdefen").FullName, "effect.xml");
            Sparx.SaveParticleEffect(file, emitter);
            return Sparx.LoadParticleEffect(file);
        }

        [Fact]
        public void EmitterOfParticlesRoundTripsWithEveryValue()
        {
            Engine.Start();
            // Arguments in order: name, position, minimum and maximum trajectory, muzzle
            // velocities 3 and 4, not immortal, life 6 s, spawn rate 0.2.
            Emitter emitter = new Emitter("fire", Vector3.Zero, new Vector3(-1, 0, 1), new Vector3(1, 0.5f, 2), 3, 4, false, 6, 0.2f);
            Particle particle = new Particle(Vector3.Zero, 1.5f, null, 5, 7, 0);
            // Immortal and the 1.5 s lifetime are both read back below.
            particle.Immortal = true;
            particle.ParticleSprite.UVUpperLeft = new Vector2(0.25f, 0.5f);
            particle.ParticleSprite.UVLowerRight = new Vector2(0.75f, 1f);
            // Every modifier field gets a distinct value, so a value loaded into the wrong field
            // fails the comparison.
            particle.SubscribeToModifier(new Modifier("glow", 2, 0.5f, new Color(1, 2, 3, 4), new Color(5, 6, 7, 8), 1.5f, 2.5f, 0.25f, 0.75f, 3, 4));
            emitter.RegularEmissionType = particle;
            emitter.BlendMode = RenderQueue.BlendMode.AlphaBlend;
            emitter.EmissionCap = 40;
            emitter.DieAfter = 80;
            emitter.MinSpawnRadius = 1;
            emitter.MaxSpawnRadius = 2;
            // Only Y displacement is turned off. X and Z keep their defaults, which load back as
            // true.
            emitter.DisplaceInY = false;
            // The emitter's own force lands in Forces. Forces subscribed for emissions land in
            // EmissionForces.
            emitter.SubscribeToForce(new Directional("lift", 3, 0.5f, Vector3.UnitZ, 2));
            emitter.SubscribeEmissionsToForce(new Current("stream", 1, 2, Vector3.UnitX, 3));
            // These centre emitters are null; only the displacement is saved and read back.
            emitter.SubscribeEmissionsToForce(new Gravitational("well", 4, 5, null, new Vector3(1, 2, 3), 6));
            emitter.SubscribeEmissionsToForce(new Vortex("curl", 7, 8, null, new Vector3(4, 5, 6), 9, true));
            emitter.SubscribeEmissionsToForce(new Spin("whirl", 10, 11, null, new Vector3(7, 8, 9), 12, false));

            Emitter loaded = RoundTrip(emitter);

            Assert.Equal("fire", loaded.Name);
            // Life, immortality and spawn rate come from the constructor's last three arguments.
            Assert.Equal((6f, false, 0.2f), (loaded.LifeExpectancy, loaded.Immortal, loaded.SpawnRate));
            Assert.Equal((new Vector3(-1, 0, 1), new Vector3(1, 0.5f, 2)), (loaded.MinTrajectory, loaded.MaxTrajectory));
            Assert.Equal((3f, 4f, 1f, 2f), (loaded.MinMuzzleVelocity, loaded.MaxMuzzleVelocity, loaded.MinSpawnRadius, loaded.MaxSpawnRadius));
            Assert.Equal((true, false, true), (loaded.DisplaceInX, loaded.DisplaceInY, loaded.DisplaceInZ));
            Assert.Equal((RenderQueue.BlendMode.AlphaBlend, 40, 80), (loaded.BlendMode, loaded.EmissionCap, loaded.DieAfter));

            Particle loadedParticle = Assert.IsType<Particle>(loaded.RegularEmissionType);
            Assert.Equal((1.5f, true, 5f, 7f), (loadedParticle.LifeExpectancy, loadedParticle.Immortal, loadedParticle.Width, loadedParticle.Height));
            Assert.Equal((new Vector2(0.25f, 0.5f), new Vector2(0.75f, 1f)), (loadedParticle.ParticleSprite.UVUpperLeft, loadedParticle.ParticleSprite.UVLowerRight));
            Modifier glow = Assert.Single(loadedParticle.Modifiers);
            Assert.Equal(("glow", 2f, 0.5f, new Color(1, 2, 3, 4), new Color(5, 6, 7, 8)), (glow.Name, glow.Interval, glow.Delay, glow.InitialTint, glow.FinalTint));
            Assert.Equal((1.5f, 2.5f, 0.25f, 0.75f, 3f, 4f), (glow.InitialScale, glow.FinalScale, glow.InitialOpacity, glow.FinalOpacity, glow.InitialAngularVelocity, glow.FinalAngularVelocity));

            Directional lift = Assert.IsType<Directional>(Assert.Single(loaded.Forces));
            Assert.Equal(("lift", 3f, 0.5f, 2f, Vector3.UnitZ), (lift.Name, lift.LifeExpectancy, lift.Delay, lift.Magnitude, lift.Direction));
            // The four emission forces load back in subscription order, each as its concrete type.
            Assert.Equal(4, loaded.EmissionForces.Count);
            Current stream = Assert.IsType<Current>(loaded.EmissionForces[0]);
            Assert.Equal((1f, 2f, 3f, Vector3.UnitX), (stream.LifeExpectancy, stream.Delay, stream.Magnitude, stream.Direction));
            Gravitational well = Assert.IsType<Gravitational>(loaded.EmissionForces[1]);
            Assert.Equal((4f, 5f, 6f, new Vector3(1, 2, 3)), (well.LifeExpectancy, well.Delay, well.Magnitude, well.CentralDisplacement));
            Vortex curl = Assert.IsType<Vortex>(loaded.EmissionForces[2]);
            Assert.Equal((7f, 8f, 9f, new Vector3(4, 5, 6), true), (curl.LifeExpectancy, curl.Delay, curl.Magnitude, curl.CentralDisplacement, curl.Clockwise));
            Spin whirl = Assert.IsType<Spin>(loaded.EmissionForces[3]);
            Assert.Equal((10f, 11f, 12f, new Vector3(7, 8, 9), false), (whirl.LifeExpectancy, whirl.Delay, whirl.Magnitude, whirl.CentralDisplacement, whirl.Clockwise));
        }

        [Fact]
        public void EmitterOfEmittersRoundTripsAndRuns()
        {
            Engine.Start();
            Emitter child = new Emitter("sparkler", Vector3.Zero, Vector3.UnitZ, Vector3.UnitZ, 1, 2, true, 0, 0.1f);
            child.RegularEmissionType = new Particle(Vector3.Zero, 5, "Spark", 1, 1, 0);
            Emitter parent = new Emitter("launcher", Vector3.Zero, Vector3.UnitX, Vector3.UnitX, 5, 5, true, 0, 0.5f);
            // The parent emits child emitters. Its loaded form carries the child and the child's
            // particle type.
            parent.RegularEmissionType = child;

            Emitter loaded = RoundTrip(parent);

            Emitter loadedChild = Assert.IsType<Emitter>(loaded.RegularEmissionType);
            // The loaded child keeps its name, spawn rate and maximum muzzle velocity.
            Assert.Equal(("sparkler", 0.1f, 2f), (loadedChild.Name, loadedChild.SpawnRate, loadedChild.MaxMuzzleVelocity));
            Assert.IsType<Particle>(loadedChild.RegularEmissionType);

            Sparx.AddEmitter(loaded);
            Engine.Frames(3);
            // The loaded effect runs: after three 0.1 s frames, Sparx counts the parent plus one
            // child emitter.
            Assert.Equal(2, Sparx.EmitterCount);
            // Three particles come from the child's 0.1 s spawn rate.
            Assert.Equal(3, Sparx.ParticleCount);
        }

        [Fact]
        public void LoadingAMissingFileThrowsAndSavingIntoAMissingFolderDoesNot()
        {
            Engine.Start();
            // Loading a path with no file throws FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => Sparx.LoadParticleEffect("no-such-effect.xml"));

            // Saving into a folder that does not exist leaves it uncreated, and the save throws
            // nothing.
            string folder = Path.Combine(Path.GetTempPath(), "evdefen-missing-folder", "deeper");
            Sparx.SaveParticleEffect(Path.Combine(folder, "effect.xml"), new Emitter("e", Vector3.Zero, Vector3.Zero, Vector3.Zero, 0, 0, true, 0, 1));
            Assert.False(Directory.Exists(folder));
        }
    }
}
