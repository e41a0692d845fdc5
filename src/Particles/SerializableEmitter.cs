using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen.Particles
{
    /// <summary>
    /// This class contains attributes that need to be saved for all Emitters.
    /// </summary>
    public class SerializableEmitter
    {

        /// <summary>
        /// The LifeSpan of These emissions
        /// </summary>
        public float LifeSpan;

        /// <summary>
        /// Are these emissions immortal?
        /// </summary>
        public bool Immortal;        

        /// <summary>
        /// List of all modifiers and forces that need to be restored to all the emitters that are part of this emission.
        /// </summary>
        public List<SaveFileStruct> EmissionsForces;

        /// <summary>
        /// If EmissionsForces is not needed, use this to get a Struct that describes what Emission type to create when emitting
        /// </summary>
        public SaveFileStruct RegularEmissionType;

        /// <summary>
        /// The minimum Trajectory direction.
        /// </summary>
        public Vector3 MinTrajectory;

        /// <summary>
        /// The maxmimum Trajectory direction.
        /// </summary>
        public Vector3 MaxTrajectory;

        /// <summary>
        /// The minimum muzzle velocity (the initial velocity at emission).
        /// </summary>
        public float MinMuzzleVelocity;

        /// <summary>
        /// The maximum muzzle velocity (the initial velocity at emission).
        /// </summary>
        public float MaxMuzzleVelocity;

        /// <summary>
        /// The minimum spawn radius.
        /// </summary>
        public float MinSpawnRadius;

        /// <summary>
        /// the maximum spawn radius.
        /// </summary>
        public float MaxSpawnRadius;

        /// <summary>
        /// The axes the spawn radius should offset in.
        /// </summary>
        public Vector3 DisplaceAxes;

        /// <summary>
        /// The speed in milliseconds at which to emit. 0 = manual emitting.
        /// </summary>
        public float SpawnRate;

        /// <summary>
        /// The emitter will be dead after this many emissions. 
        /// </summary>
        public int DieAfter;

        /// <summary>
        /// Use this to always maintain an average number of alive emissions.
        /// </summary>
        public int EmissionCap;

        /// <summary>
        /// The blend mode for all particles spawned by this emitter.
        /// </summary>
        public RenderQueue.BlendMode BlendMode;

        /// <summary>
        /// All the modifiers that affect all the emissions from this emitter.
        /// </summary>
        public List<SaveFileStruct> Modifiers;

        /// <summary>
        /// All the forces that affect this emitter and ALL the emissions from it.
        /// </summary>
        public List<SaveFileStruct> Forces;
    }
}
