#region Using Statements
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;
using System.Diagnostics;
#endregion

namespace EvdeFen.Particles
{
    /// <summary>
    /// Sparx maintains a list of all the sparx emitters currently in use,
    /// as well some statistical data and settings.
    /// 
    /// As a developer, the particle budget and verbosity are the settings
    /// you are most likely to tweak.  So tweak away!
    /// 
    /// The verbose setting turns many debug checks on and off, and can help you 
    /// spot efficiency and performance issues during play-testing.
    /// 
    /// Note that the Sparx system checks in several place for triggered debug 
    /// breakpoints (Debug.Assert).  Be sure to jump back into VS after one of 
    /// those breakpoints, as you will likely need to double-check your assumptions
    /// about your emitters in order to optimize the particle systems down the road.
    /// 
    /// You can also turn the drawing of the Sparx system on and off globally, though
    /// there are more efficient ways to turn on and off particle systems that are off-screen.
    /// 
    /// You shouldn't have to access the remaining items, but they are available.
    /// 
    /// See the individual class files for more information regarding usage.
    /// </summary>
    public static class Sparx
    {
        private static int mBudget;
        private static int mParticleCount;
        private static int mEmitterCount;
        private static bool mVerbose;
        private static bool mStarved;
        private static bool mStarving;
        private static bool mLayerDepthOutOfBounds;
        private static double mGlobalRotation;
        private static Matrix mWorldMatrix;
        private static float mDepthYRatio;
        private static Vector2 mScreenTranslate;

        private static bool mPaused = false;
        private static bool mVisible = true;
        private static Random mRandom = new Random();
        private static DepthYRelationship mDYR = DepthYRelationship.None;

        private static List<Emitter> mEmitters;
        private static List<Particle> mAutoJigglies;

        public enum DepthYRelationship
        {
            Proportional, // Higher objects are drawn higher in depth
            Inverse, // Lower objects are drawn higher in depth
            None
        }

        /// <summary>
        /// The maximum number of currently active particles that may 
        /// exist simultaneously, including particle aggregators.
        /// </summary>
        public static int ParticleBudget { get { return mBudget; } set { mBudget = value; } }

        /// <summary>
        /// The number of currently active particles.
        /// </summary>
        public static int ParticleCount { get { return mParticleCount; } }

        /// <summary>
        /// The number of currently active emitters and aggregators.
        /// </summary>
        public static int EmitterCount { get { return mEmitterCount; } }

        /// <summary>
        /// A list of any currently active emitters and aggregators.
        /// Meant for internal use only.  
        /// Alternatively, use the built-in Flush method.
        /// </summary>
        internal static List<Emitter> Emitters { get { return mEmitters; } }

        /// <summary>
        /// Whether to use asserts within the emitter and particle classes.
        /// These checks are designed to help developers spot errors and 
        /// optimize systems down the road.
        /// </summary>
        public static bool Verbose { get { return mVerbose; } set { mVerbose = value; } }

        /// <summary>
        /// True when the system is starved for particles.
        /// 
        /// Note: Sparx actually calls this the frame after starvation occurs 
        /// in order to show an assert, since the emitter which first occurs
        /// is calculated in a random order.  Otherwise, this would never
        /// be useful.
        /// </summary>
        public static bool Starving { get { return mStarving; } }

        /// <summary>
        /// True when some particle's depth exceeds the current layer/depth
        /// bounds, indicating that a particle is rendered above obscuring
        /// objects or under a layer far away.
        /// 
        /// Sparx calls an assert at the first frame that this occurs.
        /// </summary>
        public static bool LayerDepthOutOfBounds { get { return mLayerDepthOutOfBounds; } }

        /// <summary>
        /// Set this value to false to turn off all particle rendering calls globally.
        /// Turning a system invisible will not stop it from ticking away, but you 
        /// will still free up CPU cycles.
        /// </summary>
        public static bool Visible { get { return mVisible; } set { mVisible = value; } }

        /// <summary>
        /// Set this value to true to pause all updates globally
        /// </summary>
        public static bool Paused { get { return mPaused; } set { mPaused = value; } }

        /// <summary>
        /// A cycling value that is increased by the amount of time that has elapsed
        /// since the start of the program.
        /// This value will loop within the range 0 to 2Pi (360 degrees).
        /// Use this whenever you need to calculate a rotation that has a constant velocity,
        /// regardless of framerate.
        /// </summary>
        public static double GlobalRotation { get { return mGlobalRotation; } }

        /// <summary>
        /// This value is used to effectively transform the 3rd coordinate of the particle vectors
        /// in an emission to a layerdepth value in the range [0,1].  A better choice for a value
        /// is found by dividing the expected effective range of the particles in a direction by the
        /// dimension of the screen.  If you expect your particles to stay within a 0 <= y <= 1000
        /// range before being culled, and your screen is 480 pixels tall, consider 1000/480 as 
        /// a good initial ratio.
        /// </summary>
        public static float DepthYRatio { get { return mDepthYRatio; } set { mDepthYRatio = value; } }

        /// <summary>
        /// A random value between 0 and 1.  Using a system shared object will reduce object
        /// allocation time.
        /// </summary>
        public static float RandomFloat { get { return (float)mRandom.NextDouble(); } }

        /// <summary>
        /// Sparx tries to do the math necessary to calculate the screen 
        /// position of the 3D particles based on the layer depth.  This is
        /// still a work in progress, but setting this value will translate
        /// the upper-left corner of the effects (0,0).
        /// 
        /// Note, if your particle effect should ideally be far away, consider
        /// lowering the effect size and making it closer, since the 3D effect
        /// mimic will not be exact for some time.
        /// </summary>
        public static Vector2 ScreenTranslate { get { return mScreenTranslate; } set { mScreenTranslate = value; } }

        /// <summary>
        /// Sparx has a few particle effects it can apply based on where the particle 
        /// lies within the system.
        /// </summary>
        public static DepthYRelationship DepthYBehavior { get { return mDYR; } set { mDYR = value; } }

        /// <summary>
        /// This method should be called as part of your game's Initialize method.
        /// It will initialize the sparx class to a clean state.
        /// </summary>
        /// <param name="particleBudget">
        /// The maximum number of allowed active particles.  This value includes the number
        /// of active particles contained in aggregators.
        /// </param>
        /// <param name="verbose">
        /// A true value will force Asserts within the Emitter and Particle 
        /// classes.  These asserts only occur on the first frame of a violation.
        /// Feel free to jump back from the assert into Visual Studio and double-
        /// check any assumptions you might have made about your particle system
        /// parameters.
        /// It can be useful if you know a system is starved and just want to turn
        /// it off.
        /// </param>
        public static void Initialize(int particleBudget, bool verbose)
        {
            mEmitters = new List<Emitter>();
            mWorldMatrix = Matrix.Identity;
            mBudget = particleBudget;
            mVerbose = verbose;
            mDepthYRatio = (Ralnevan.FarPlane - Ralnevan.NearPlane) / Ralnevan.Graphics.PreferredBackBufferHeight;
            mAutoJigglies = new List<Particle>();
        }

        /// <summary>
        /// Called by individual emitters to inform the system that 
        /// a particle has exceeded the layer depth range, or [0,1].
        /// </summary>
        public static void FlagOutOfBounds()
        {
            if (mVerbose && mLayerDepthOutOfBounds == false)
                Debug.Assert(false, "One or more particles has tried to draw outside of the layer depth range " +
                    "[0,1].  Consider decreasing the DepthYRatio or spawning new particle emitters closer to a " +
                    "layer depth of .5");
            mLayerDepthOutOfBounds = true;
        }

        /// <summary>
        /// This method is called by the emitters themselves to inform the Sparx 
        /// system that they exist.  
        /// It may be useful for easy Subscription/Unsubscription mechanisms or tracking
        /// at some point, but at the moment, you shouldn't be using this function.
        /// If you need to initialize an emitter that doesn't add itself to the sparx system,
        /// you should use Subscribe functions in Emitter and Particle.
        /// </summary>
        /// <param name="emitter"></param>
        public static void AddEmitter(Emitter emitter)
        {
            mEmitters.Add(emitter);
        }

        /// <summary>
        /// An optimization function to get rid of all currently active emitters.
        /// This function can clean up very efficiently if called by the engine upon
        /// a level switch, preventing available update bandwidth from being used.
        /// </summary>
        public static void Flush()
        {
            for (int i = mEmitters.Count - 1; i >= 0; i--)
            {
                mEmitters[i].KillAllEmissions();
                mEmitters.RemoveAt(i);
            }
            Ralnevan.RenderQueue.FlushParticles();
        }

        /// <summary>
        /// A method meant to remove individual emitters.  Rarely used at the moment,
        /// but available in case someone is super into sparx.
        /// </summary>
        /// <param name="emitter"></param>
        public static void RemoveEmitter(Emitter emitter)
        {
            if (mEmitters != null)
                mEmitters.Remove(emitter);
        }

        public static void RegisterAutoJiggly(Particle particle)
        {
            mAutoJigglies.Add(particle);
        }

        /// <summary>
        /// Writes the given emitter, along with its emission type, modifiers and
        /// forces, to an XML file.  Failures are silently ignored.
        /// </summary>
        /// <param name="fileName">The file to write to.</param>
        /// <param name="rootEmitter">The top-level emitter of the effect.</param>
        public static void SaveParticleEffect(string fileName, Emitter rootEmitter)
        {
            try
            {
                using (FileStream stream = File.Open(fileName, FileMode.Create))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveFileStruct));
                    serializer.Serialize(stream, GetSerializable(rootEmitter));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads a particle effect previously written by SaveParticleEffect.
        /// The file name is relative to the title location.
        /// </summary>
        /// <param name="fileName">The file to read from.</param>
        /// <returns>The rebuilt root emitter.</returns>
        public static Emitter LoadParticleEffect(string fileName)
        {
            string fullPath = Path.Combine(StorageContainer.TitleLocation, fileName);
            if (File.Exists(fullPath))
            {
                SaveFileStruct saveFile;
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ProhibitDtd = true;
                settings.XmlResolver = null;
                using (FileStream stream = File.Open(fullPath, FileMode.Open, FileAccess.Read))
                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveFileStruct));
                    saveFile = (SaveFileStruct)serializer.Deserialize(reader);
                }
                return CreateRoot(saveFile);
            }
            else
            {
                throw new FileNotFoundException("Load file find failure");
            }
        }

        private static Emitter CreateRoot(SaveFileStruct saveFile)
        {
            return CreateParticleEntity(saveFile) as Emitter;
        }

        /// <summary>
        /// Rebuilds an emitter, particle, modifier or force (recursively) from
        /// its serialized form.
        /// </summary>
        private static SparxEntity CreateParticleEntity(SaveFileStruct saveFile)
        {
            SparxEntity entity = null;
            switch (saveFile.CommonAttributes.Type)
            {
                case SaveFileStruct.EntityType.Emitter:
                    {
                        Emitter emitter = new Emitter(saveFile.CommonAttributes.Name, Vector3.Zero,
                            saveFile.EmitterAttributes.MinTrajectory, saveFile.EmitterAttributes.MaxTrajectory,
                            saveFile.EmitterAttributes.MinMuzzleVelocity, saveFile.EmitterAttributes.MaxMuzzleVelocity,
                            saveFile.EmitterAttributes.Immortal, saveFile.EmitterAttributes.LifeSpan,
                            saveFile.EmitterAttributes.SpawnRate);
                        entity = emitter;
                        emitter.RegularEmissionType = (Emission)CreateParticleEntity(saveFile.EmitterAttributes.RegularEmissionType);
                        emitter.MinSpawnRadius = saveFile.EmitterAttributes.MinSpawnRadius;
                        emitter.MaxSpawnRadius = saveFile.EmitterAttributes.MaxSpawnRadius;
                        emitter.DisplaceInX = saveFile.EmitterAttributes.DisplaceAxes.X != 0f;
                        emitter.DisplaceInY = saveFile.EmitterAttributes.DisplaceAxes.Y != 0f;
                        emitter.DisplaceInZ = saveFile.EmitterAttributes.DisplaceAxes.Z != 0f;
                        emitter.BlendMode = saveFile.EmitterAttributes.BlendMode;
                        emitter.DieAfter = saveFile.EmitterAttributes.DieAfter;
                        emitter.EmissionCap = saveFile.EmitterAttributes.EmissionCap;
                        foreach (SaveFileStruct modifier in saveFile.EmitterAttributes.Modifiers)
                            emitter.SubscribeToModifier((Modifier)CreateParticleEntity(modifier));
                        foreach (SaveFileStruct force in saveFile.EmitterAttributes.Forces)
                            emitter.SubscribeToForce((Force)CreateParticleEntity(force));
                        foreach (SaveFileStruct force in saveFile.EmitterAttributes.EmissionsForces)
                            emitter.SubscribeEmissionsToForce((Force)CreateParticleEntity(force));
                        break;
                    }
                case SaveFileStruct.EntityType.Particle:
                    {
                        Particle particle = new Particle(Vector3.Zero, saveFile.ParticleAttributes.LifeSpan, null,
                            saveFile.ParticleAttributes.Width, saveFile.ParticleAttributes.Height, 0f);
                        entity = particle;
                        particle.Name = saveFile.CommonAttributes.Name;
                        particle.ParticleSprite.UVUpperLeft = saveFile.ParticleAttributes.UVUpperLeft;
                        particle.ParticleSprite.UVLowerRight = saveFile.ParticleAttributes.UVLowerRight;
                        particle.Immortal = saveFile.ParticleAttributes.Immortal;
                        foreach (SaveFileStruct modifier in saveFile.ParticleAttributes.Modifiers)
                            particle.SubscribeToModifier((Modifier)CreateParticleEntity(modifier));
                        break;
                    }
                case SaveFileStruct.EntityType.Modifier:
                    entity = new Modifier(saveFile.CommonAttributes.Name, saveFile.ModifierAttributes.Interval,
                        saveFile.ModifierAttributes.Delay, saveFile.ModifierAttributes.InitialTint,
                        saveFile.ModifierAttributes.FinalTint, saveFile.ModifierAttributes.InitialScale,
                        saveFile.ModifierAttributes.FinalScale, saveFile.ModifierAttributes.InitialOpacity,
                        saveFile.ModifierAttributes.FinalOpacity, saveFile.ModifierAttributes.InitialAngularVelocity,
                        saveFile.ModifierAttributes.FinalAngularVelocity);
                    break;
                case SaveFileStruct.EntityType.Current:
                    entity = new Current(saveFile.CommonAttributes.Name, saveFile.ForceAttributes.LifeSpan,
                        saveFile.ForceAttributes.Delay, saveFile.ForceAttributes.DirectionOrDisplacement,
                        saveFile.ForceAttributes.Magnitude);
                    break;
                case SaveFileStruct.EntityType.Directional:
                    entity = new Directional(saveFile.CommonAttributes.Name, saveFile.ForceAttributes.LifeSpan,
                        saveFile.ForceAttributes.Delay, saveFile.ForceAttributes.DirectionOrDisplacement,
                        saveFile.ForceAttributes.Magnitude);
                    break;
                case SaveFileStruct.EntityType.Gravitational:
                    entity = new Gravitational(saveFile.CommonAttributes.Name, saveFile.ForceAttributes.LifeSpan,
                        saveFile.ForceAttributes.Delay, null, saveFile.ForceAttributes.DirectionOrDisplacement,
                        saveFile.ForceAttributes.Magnitude);
                    break;
                case SaveFileStruct.EntityType.Vortex:
                    entity = new Vortex(saveFile.CommonAttributes.Name, saveFile.ForceAttributes.LifeSpan,
                        saveFile.ForceAttributes.Delay, null, saveFile.ForceAttributes.DirectionOrDisplacement,
                        saveFile.ForceAttributes.Magnitude, saveFile.ForceAttributes.Clockwise);
                    break;
                case SaveFileStruct.EntityType.Spin:
                    entity = new Spin(saveFile.CommonAttributes.Name, saveFile.ForceAttributes.LifeSpan,
                        saveFile.ForceAttributes.Delay, null, saveFile.ForceAttributes.DirectionOrDisplacement,
                        saveFile.ForceAttributes.Magnitude, saveFile.ForceAttributes.Clockwise);
                    break;
            }
            return entity;
        }

        private static SaveFileStruct GetSerializable(Emitter rootEmitter)
        {
            return SerializeEmitter(rootEmitter);
        }

        private static SaveFileStruct SerializeEmitter(Emitter emitter)
        {
            SaveFileStruct saveFile = new SaveFileStruct();
            saveFile.CommonAttributes = new SerializableCommon();
            saveFile.EmitterAttributes = new SerializableEmitter();
            saveFile.ParticleAttributes = null;
            saveFile.ModifierAttributes = null;
            saveFile.ForceAttributes = null;

            saveFile.CommonAttributes.Name = emitter.Name;
            saveFile.CommonAttributes.Type = SaveFileStruct.EntityType.Emitter;

            saveFile.EmitterAttributes.LifeSpan = emitter.LifeExpectancy;
            saveFile.EmitterAttributes.Immortal = emitter.Immortal;
            saveFile.EmitterAttributes.MinTrajectory = emitter.MinTrajectory;
            saveFile.EmitterAttributes.MaxTrajectory = emitter.MaxTrajectory;
            saveFile.EmitterAttributes.MinMuzzleVelocity = emitter.MinMuzzleVelocity;
            saveFile.EmitterAttributes.MaxMuzzleVelocity = emitter.MaxMuzzleVelocity;
            saveFile.EmitterAttributes.MinSpawnRadius = emitter.MinSpawnRadius;
            saveFile.EmitterAttributes.MaxSpawnRadius = emitter.MaxSpawnRadius;
            saveFile.EmitterAttributes.DisplaceAxes = new Vector3(
                emitter.DisplaceInX ? 1f : 0f,
                emitter.DisplaceInY ? 1f : 0f,
                emitter.DisplaceInZ ? 1f : 0f);
            saveFile.EmitterAttributes.SpawnRate = emitter.SpawnRate;
            saveFile.EmitterAttributes.EmissionCap = emitter.EmissionCap;
            saveFile.EmitterAttributes.DieAfter = emitter.DieAfter;
            saveFile.EmitterAttributes.BlendMode = emitter.BlendMode;

            saveFile.EmitterAttributes.EmissionsForces = new List<SaveFileStruct>();
            foreach (Force force in emitter.EmissionForces)
                saveFile.EmitterAttributes.EmissionsForces.Add(SerializeForce(force));

            SaveFileStruct emissionType = new SaveFileStruct();
            Emitter childEmitter = emitter.RegularEmissionType as Emitter;
            Particle childParticle = emitter.RegularEmissionType as Particle;
            if (childEmitter != null)
                emissionType = SerializeEmitter(childEmitter);
            if (childParticle != null)
                emissionType = SerializeParticle(childParticle);
            saveFile.EmitterAttributes.RegularEmissionType = emissionType;

            saveFile.EmitterAttributes.Modifiers = new List<SaveFileStruct>();
            foreach (Modifier modifier in emitter.Modifiers)
                saveFile.EmitterAttributes.Modifiers.Add(SerializeModifier(modifier));

            saveFile.EmitterAttributes.Forces = new List<SaveFileStruct>();
            foreach (Force force in emitter.Forces)
                saveFile.EmitterAttributes.Forces.Add(SerializeForce(force));

            return saveFile;
        }

        private static SaveFileStruct SerializeParticle(Particle particle)
        {
            SaveFileStruct saveFile = new SaveFileStruct();
            saveFile.CommonAttributes = new SerializableCommon();
            saveFile.EmitterAttributes = null;
            saveFile.ParticleAttributes = new SerializableParticle();
            saveFile.ModifierAttributes = null;
            saveFile.ForceAttributes = null;

            saveFile.CommonAttributes.Name = particle.Name;
            saveFile.CommonAttributes.Type = SaveFileStruct.EntityType.Particle;

            saveFile.ParticleAttributes.LifeSpan = particle.LifeExpectancy;
            saveFile.ParticleAttributes.Immortal = particle.Immortal;
            saveFile.ParticleAttributes.UVUpperLeft = particle.ParticleSprite.UVUpperLeft;
            saveFile.ParticleAttributes.UVLowerRight = particle.ParticleSprite.UVLowerRight;
            saveFile.ParticleAttributes.Width = particle.Width;
            saveFile.ParticleAttributes.Height = particle.Height;

            saveFile.ParticleAttributes.Modifiers = new List<SaveFileStruct>();
            foreach (Modifier modifier in particle.Modifiers)
                saveFile.ParticleAttributes.Modifiers.Add(SerializeModifier(modifier));

            return saveFile;
        }

        private static SaveFileStruct SerializeModifier(Modifier modifier)
        {
            SaveFileStruct saveFile = new SaveFileStruct();
            saveFile.CommonAttributes = new SerializableCommon();
            saveFile.EmitterAttributes = null;
            saveFile.ParticleAttributes = null;
            saveFile.ModifierAttributes = new SerializableModifier();
            saveFile.ForceAttributes = null;

            saveFile.CommonAttributes.Name = modifier.Name;
            saveFile.CommonAttributes.Type = SaveFileStruct.EntityType.Modifier;

            saveFile.ModifierAttributes.Interval = modifier.Interval;
            saveFile.ModifierAttributes.Delay = modifier.Delay;
            saveFile.ModifierAttributes.InitialAngularVelocity = modifier.InitialAngularVelocity;
            saveFile.ModifierAttributes.FinalAngularVelocity = modifier.FinalAngularVelocity;
            saveFile.ModifierAttributes.InitialOpacity = modifier.InitialOpacity;
            saveFile.ModifierAttributes.FinalOpacity = modifier.FinalOpacity;
            saveFile.ModifierAttributes.InitialScale = modifier.InitialScale;
            saveFile.ModifierAttributes.FinalScale = modifier.FinalScale;
            saveFile.ModifierAttributes.InitialTint = modifier.InitialTint;
            saveFile.ModifierAttributes.FinalTint = modifier.FinalTint;

            return saveFile;
        }

        private static SaveFileStruct SerializeForce(Force force)
        {
            SaveFileStruct saveFile = new SaveFileStruct();
            saveFile.CommonAttributes = new SerializableCommon();
            saveFile.EmitterAttributes = null;
            saveFile.ParticleAttributes = null;
            saveFile.ModifierAttributes = null;
            saveFile.ForceAttributes = new SerializableForce();

            saveFile.CommonAttributes.Name = force.Name;
            saveFile.ForceAttributes.LifeSpan = force.LifeExpectancy;
            saveFile.ForceAttributes.Delay = force.Delay;
            saveFile.ForceAttributes.Magnitude = force.Magnitude;

            if (force is Current)
            {
                saveFile.CommonAttributes.Type = SaveFileStruct.EntityType.Current;
                saveFile.ForceAttributes.DirectionOrDisplacement = ((Current)force).Direction;
            }
            else if (force is Directional)
            {
                saveFile.CommonAttributes.Type = SaveFileStruct.EntityType.Directional;
                saveFile.ForceAttributes.DirectionOrDisplacement = ((Directional)force).Direction;
            }
            else if (force is Gravitational)
            {
                saveFile.CommonAttributes.Type = SaveFileStruct.EntityType.Gravitational;
                saveFile.ForceAttributes.DirectionOrDisplacement = ((Gravitational)force).CentralDisplacement;
            }
            else if (force is Vortex)
            {
                saveFile.CommonAttributes.Type = SaveFileStruct.EntityType.Vortex;
                saveFile.ForceAttributes.Clockwise = ((Vortex)force).Clockwise;
                saveFile.ForceAttributes.DirectionOrDisplacement = ((Vortex)force).CentralDisplacement;
            }
            else if (force is Spin)
            {
                saveFile.CommonAttributes.Type = SaveFileStruct.EntityType.Spin;
                saveFile.ForceAttributes.Clockwise = ((Spin)force).Clockwise;
                saveFile.ForceAttributes.DirectionOrDisplacement = ((Spin)force).CentralDisplacement;
            }

            return saveFile;
        }

        /// <summary>
        /// Should be called once a frame.  Updates every active emitter (unless paused),
        /// removes dead emitters, and refreshes the particle and emitter statistics.
        /// </summary>
        public static void Update()
        {
            // While paused, the statistics stay as the last update left them.
            int particleCount = mPaused ? mParticleCount : 0;
            int emitterCount = mPaused ? mEmitterCount : 0;
            bool starving = mPaused && mStarving;

            if (!mPaused)
            {
                mGlobalRotation = Ralnevan.TotalSeconds;
                mGlobalRotation %= Math.PI * 2.0;

                for (int i = mEmitters.Count - 1; i >= 0; i--)
                {
                    mEmitters[i].Update();
                    particleCount += mEmitters[i].ParticleCount;
                    emitterCount += mEmitters[i].EmitterCount;
                    starving |= mEmitters[i].Starved;
                    if (!mEmitters[i].Alive)
                        mEmitters.RemoveAt(i);
                }

                for (int i = mAutoJigglies.Count - 1; i >= 0; i--)
                {
                    if (mAutoJigglies[i].Alive)
                        mAutoJigglies[i].DepthJiggle();
                    else
                        mAutoJigglies.RemoveAt(i);
                }
            }

            mStarving = starving;
            if (mVerbose && !mStarved)
                Debug.Assert(!mStarving, "One or more particle systems is starving.  Consider increasing particle " +
                    "budget or decreasing the amount of particles in use.");
            mStarved |= mStarving;

            mParticleCount = particleCount;
            mEmitterCount = emitterCount;
        }
    }
}
