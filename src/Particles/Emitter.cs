/*
 * Each frame, clones a template emission (a particle or another emitter) at a timed interval,
 * gives each clone a randomised velocity and spawn offset, subscribes it to shared forces and
 * updates it as a child. Children form a tree: nested emitters spawn their own children, and
 * particle and emitter counts are summed back up the tree on every Update. Scripted emissions are
 * released alongside these, once the emitter's age reaches their time. An emitter whose own life
 * has ended stays alive without spawning until its regular children have all died. It then marks
 * itself dead, and that is what lets a parent emitter's Update remove it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen.Particles
{
    
    public class Emitter : Emission, System.ICloneable
    {
        /// <summary>
        /// Spawned children still being updated; dead ones are removed at the end of each Update.
        /// </summary>
        protected System.Collections.Generic.List<Emission> mRegularEmissions;
        /// <summary>
        /// Forces that each newly spawned child subscribes to; the same Force objects are shared by
        /// all those children.
        /// </summary>
        protected System.Collections.Generic.List<Force> mMyEmissionsForces;
        /// <summary>
        /// Template cloned for every timed spawn; its position and velocity act as offsets added to
        /// the emitter's.
        /// </summary>
        protected Emission mRegularEmissionType;
        protected float mRotation;
        protected Vector3 mMinTrajectory;
        protected Vector3 mMaxTrajectory;
        protected float mMinMuzzleVelocity;
        protected float mMaxMuzzleVelocity;
        protected float mMinSpawnRadius;
        protected float mMaxSpawnRadius;
        protected Vector3 mDisplaceAxes;
        /// <summary>
        /// Seconds between spawns, not spawns per second: Update adds elapsed seconds to
        /// mSpawnCounter and subtracts this once per spawn attempt.
        /// </summary>
        protected float mSpawnRate;
        /// <summary>
        /// Pending scripted emissions, keyed by the emitter age at which they are released. Update
        /// moves them to mActiveScriptedEmissions and drops the key.
        /// </summary>
        protected System.Collections.Generic.Dictionary<float, System.Collections.Generic.List<Emission>> mScriptedEmissions;
        protected System.Collections.Generic.List<Emission> mActiveScriptedEmissions;
        /// <summary>
        /// Time bank for spawning; it carries a negative remainder into the next frame, so the
        /// interval holds across frames.
        /// </summary>
        protected float mSpawnCounter = 0;
        protected float mTimeOfBirth = -1;
        protected bool mPaused = false;
        protected bool mOn = true;
        protected bool mStarved = false;
        protected bool mSuicidal = false;
        /// <summary>
        /// -1 means no cap. Otherwise spawning is allowed only while this emitter plus its counted
        /// particles and emitters stay within it.
        /// </summary>
        protected int mEmissionCap = -1;
        /// <summary>
        /// -1 means no limit; otherwise it is compared with mSpawnCount, the number of spawn
        /// attempts made so far.
        /// </summary>
        protected int mDieAfter = -1;
        protected int mSpawnCount = 0;
        protected int mParticleCount = 0; // particles owned by this emitter
        protected int mEmitterCount = 0;
        protected RenderQueue.BlendMode mBlendMode = RenderQueue.BlendMode.Additive;
        
        public float SpawnRate
        {
            get { return mSpawnRate; }
            // Values of zero or less are ignored, since the spawn loop in Update only ends by
            // subtracting this from a positive counter.
            set { if (value > 0)mSpawnRate = value; }
        }

        public override int ParticleCount
        {
            get { return mParticleCount; }
        }

        public override int EmitterCount
        {
            // Counts this emitter itself plus every emitter beneath it.
            get { return 1 + mEmitterCount; }
        }

        internal System.Collections.Generic.List<Emission> RegularEmissions
        {
            get { return mRegularEmissions; }
        }
       
        public bool Starved
        {
            get { return mStarved; }
        }

        public bool Pause
        {
            get { return mPaused; }
            set { mPaused = value; }
        }

        public bool Active
        {
            get { return mOn; }
            set { mOn = value; }
        }

        public Emission RegularEmissionType { 
            get { return mRegularEmissionType; } 
            set { mRegularEmissionType = value; } 
        }

        public Vector3 MinTrajectory
        {
            get { return mMinTrajectory; }
            set { mMinTrajectory = value; }
        }

        public Vector3 MaxTrajectory
        {
            get { return mMaxTrajectory; }
            set { mMaxTrajectory = value; }
        }

        public float MinSpawnRadius
        {
            get { return mMinSpawnRadius; }
            set { mMinSpawnRadius = value; }
        }

        public float MaxSpawnRadius
        {
            get { return mMaxSpawnRadius; }
            set { mMaxSpawnRadius = value; }
        }

        /// <summary>
        /// Each flag is a 1 or 0 multiplier on one axis of the random spawn offset; turning off Z
        /// keeps offsets in the XY plane.
        /// </summary>
        public bool DisplaceInX
        {
            get { return mDisplaceAxes.X == 1; }
            set { mDisplaceAxes.X = (value) ? 1 : 0; }
        }

        public bool DisplaceInY
        {
            get { return mDisplaceAxes.Y == 1; }
            set { mDisplaceAxes.Y = (value) ? 1 : 0; }
        }

        public bool DisplaceInZ
        {
            get { return mDisplaceAxes.Z == 1; }
            set { mDisplaceAxes.Z = (value) ? 1 : 0; }
        }

        public float MinMuzzleVelocity
        {
            get { return mMinMuzzleVelocity; }
            set { mMinMuzzleVelocity = value; }
        }

        public float MaxMuzzleVelocity
        {
            get { return mMaxMuzzleVelocity; }
            set { mMaxMuzzleVelocity = value; }
        }

        public RenderQueue.BlendMode BlendMode
        {
            get { return mBlendMode; }
            set { mBlendMode = value; }
        }
        
        public int EmissionCap
        {
            get { return mEmissionCap; }
            set { mEmissionCap = value; }
        }

        public int DieAfter
        {
            get { return mDieAfter; }
            set { mDieAfter = value; }
        }

        public bool Suicidal
        { get { return mSuicidal; } }

        public System.Collections.Generic.List<Force> Forces
        {
            get { return mMyForces; }
        }

        public System.Collections.Generic.List<Force> EmissionForces
        {
            get { return mMyEmissionsForces; }
        }

        public override Microsoft.Xna.Framework.Matrix Transform
        {
            get { return mTransform; }
            // Setting any of these three pushes the new value to the current regular children;
            // scripted emissions are not updated here.
            set { 
                mTransform = value;
                UpdateChildTransforms();
            }
        }

        public override float RenderScale
        {
            get { return mRenderScale; }
            set { 
                mRenderScale = value;
                UpdateChildTransforms();
            }
        }

        public override float RenderRotation
        {
            get { return mRenderRotation; }
            set { 
                mRenderRotation = value;
                UpdateChildTransforms();
            }
        }

        public Emitter(string name,
            Vector3 position, Vector3 minTrajectory, Vector3 maxTrajectory,
            float minMuzzleVelocity, float maxMuzzleVelocity,
            bool immortal, float lifeSpan, float spawnRate) 
            : base (name, position, immortal, lifeSpan)
        {
            mMinTrajectory = minTrajectory;
            mMaxTrajectory = maxTrajectory;
            mMinMuzzleVelocity = minMuzzleVelocity;
            mMaxMuzzleVelocity = maxMuzzleVelocity;
            // A zero radius range means children start exactly at the emitter's position plus the
            // template's offset.
            mMinSpawnRadius = 0;
            mMaxSpawnRadius = 0;
            mDisplaceAxes = Vector3.One;

            mActiveScriptedEmissions = new System.Collections.Generic.List<Emission>();
            mRegularEmissions = new System.Collections.Generic.List<Emission>();
            mScriptedEmissions = new System.Collections.Generic.Dictionary<float, System.Collections.Generic.List<Emission>>();
            mMyEmissionsForces = new System.Collections.Generic.List<Force>();

            mSpawnRate = spawnRate;
        }

        /// <summary>
        /// Several emissions may share a time; they are grouped under one key and released
        /// together.
        /// </summary>
        public void AddScriptedEmission(Emission emission, float time)
        {
            if (!mScriptedEmissions.ContainsKey(time))
                mScriptedEmissions.Add(time, new System.Collections.Generic.List<Emission>());
            mScriptedEmissions[time].Add(emission);
        }

        /// <summary>
        /// Affects only children spawned afterwards, because subscription happens at spawn time in
        /// Update.
        /// </summary>
        public virtual void SubscribeEmissionsToForce(Force force)
        {
            if (!mMyEmissionsForces.Contains(force))
                mMyEmissionsForces.Add(force);
        }

        /// <summary>
        /// Likewise affects only later spawns; children already spawned are not unsubscribed here.
        /// </summary>
        public virtual void UnsubscribeEmissionsFromForce(Force force)
        {
            if (mMyEmissionsForces.Contains(force))
                mMyEmissionsForces.Remove(force);
        }

        public bool SubscribesEmissionsToForce(Force force)
        {
            return mMyEmissionsForces.Contains(force);
        }

        /// <summary>
        /// Only marks regular children dead. They leave the list at the end of the next unpaused
        /// Update, and scripted emissions are untouched.
        /// </summary>
        public void KillAllEmissions()
        {
            for (int i = 0; i < mRegularEmissions.Count; i++)
            {
                mRegularEmissions[i].Alive = false;
            }
        }

        /// <summary>
        /// Clone builds its copy on this constructor and sets the fields itself.
        /// </summary>
        private Emitter()
        {
        }

        public void UpdateChildTransforms()
        {
            for (int r = 0; r < mRegularEmissions.Count; r++)
            {
                mRegularEmissions[r].Transform = mTransform;
                mRegularEmissions[r].RenderScale = mRenderScale;
                mRegularEmissions[r].RenderRotation = mRenderRotation;
            }
        }

        /// <summary>
        /// Copies settings and deep-clones the force lists, the template and the scripted schedule,
        /// but starts with no children and no active scripted emissions. mMyModifiers is assigned
        /// as is rather than cloned. Fields not copied keep their initial values, so the clone's
        /// spawn counter, spawn count and suicidal flag start fresh. Each clone's name gains a
        /// further _clone suffix.
        /// </summary>
        public override object Clone()
        {
            Emitter clone = new Emitter();

            clone.mName = mName + "_clone";
            clone.mPosition = new Microsoft.Xna.Framework.Vector3(
                    mPosition.X,
                    mPosition.Y,
                    mPosition.Z);
            clone.mVelocity = new Microsoft.Xna.Framework.Vector3(
                    mVelocity.X,
                    mVelocity.Y,
                    mVelocity.Z);

            clone.mAge = mAge;
            clone.mLifeExpectancy = mLifeExpectancy;
            clone.mDieAfter = mDieAfter;
            clone.mEmissionCap = mEmissionCap;
            
            clone.mMyModifiers = mMyModifiers;
            
            if (mMyForces != null)
            {
                clone.mMyForces = new System.Collections.Generic.List<Force>();
                int length = mMyForces.Count;
                for (int i = 0; i < length; i++)
                    clone.mMyForces.Add((Force)mMyForces[i].Clone());
            }
            
            if (mMyEmissionsForces != null)
            {
                clone.mMyEmissionsForces = new System.Collections.Generic.List<Force>();
                int length = mMyEmissionsForces.Count;
                for (int i = 0; i < length; i++)
                    clone.mMyEmissionsForces.Add((Force)mMyEmissionsForces[i].Clone());
            }
            
            
            clone.Alive = mAlive;
            clone.mImmortal = mImmortal;
            
            clone.mSpawnRate = mSpawnRate;
            clone.mRegularEmissions = new System.Collections.Generic.List<Emission>();
            clone.mMinTrajectory = mMinTrajectory;
            clone.mMaxTrajectory = mMaxTrajectory;
            clone.mMinMuzzleVelocity = mMinMuzzleVelocity;
            clone.mMaxMuzzleVelocity = mMaxMuzzleVelocity;
            clone.mMinSpawnRadius = mMinSpawnRadius;
            clone.mMaxSpawnRadius = mMaxSpawnRadius;
            clone.mDisplaceAxes = mDisplaceAxes;

            // A template whose Name equals this emitter's is not cloned, which leaves the clone
            // with a null template, so it spawns no regular children.
            if (mRegularEmissionType != null && mRegularEmissionType.Name != Name)
                clone.mRegularEmissionType = (Emission)mRegularEmissionType.Clone();

            clone.mScriptedEmissions = new System.Collections.Generic.Dictionary<float, System.Collections.Generic.List<Emission>>();
            foreach (float time in mScriptedEmissions.Keys)
                foreach (Emission emission in mScriptedEmissions[time])
                    clone.AddScriptedEmission((Emission)emission.Clone(), time);

            clone.mActiveScriptedEmissions = new System.Collections.Generic.List<Emission>();

            clone.mAlive = mAlive;
            clone.mPaused = mPaused;
            clone.mOn = mOn;
            clone.mStarved = false;
            clone.BlendMode = mBlendMode;
            clone.mTransform = mTransform;
            clone.mRenderScale = mRenderScale;
            clone.mRenderRotation = mRenderRotation;

            return clone;
        }

        public override void Update()
        {
            // Recorded once, on the first Update; -1 marks an emitter that has not updated yet.
            if (mTimeOfBirth == -1) mTimeOfBirth = Ralnevan.ElapsedSeconds;

            // A paused emitter does nothing this frame: no spawning, no child updates and no
            // removal of dead children.
            if (!mPaused)
            {
                int particleCount = 0;
                int emitterCount = 0;
                base.Update();

                // Scripted emissions whose time has come join the active ones and leave the schedule.
                foreach (float time in new System.Collections.Generic.List<float>(mScriptedEmissions.Keys))
                {
                    // Iterating a copy of the keys is what allows mScriptedEmissions.Remove below
                    // without breaking the enumeration.
                    if (mAge < time)
                        continue;
                    foreach (Emission emission in mScriptedEmissions[time])
                    {
                        mActiveScriptedEmissions.Add(emission);
                        // Scripted particles are handed to the renderer here. Scripted emitters
                        // are not, and their particles are registered when they spawn them in
                        // their own Update.
                        if (emission is Particle)
                            Ralnevan.AddRenderable((Particle)emission, mBlendMode);
                    }
                    mScriptedEmissions.Remove(time);
                }

                bool stillAlive = false;
                // Scans regular children only and stops at the first live one.
                for (int em = 0; em < mRegularEmissions.Count; em++)
                {
                    stillAlive = stillAlive || mRegularEmissions[em].Alive;
                    if (stillAlive)
                    { break; }
                }

                // Own life is over but children still live: revive, stop spawning and mark
                // suicidal, so the emitter lasts only as long as its children.
                if (!mAlive && stillAlive)
                {
                    mOn = false;
                    mAlive = true;
                    mSuicidal = true;
                }

                // A suicidal emitter with no live regular children dies for good. If it was
                // revived above this frame, stillAlive is true and this does not fire.
                if (mSuicidal && stillAlive == false)
                {
                    mAlive = false;
                }

                // Checked once per Update before spawning, so every spawn within one frame happens
                // before the limit takes effect. For example, DieAfter 5 with 3 spawns per frame
                // ends after 6 (0, then 3, then 6).
                if (mDieAfter != -1 && mSpawnCount >= mDieAfter)
                {
                    mOn = false;
                    mSuicidal = true;
                }

                if (mOn)
                {
                    // Example with SpawnRate 0.1 and a 0.25 s frame: the counter goes 0.25, 0.15,
                    // 0.05, -0.05, so three spawn attempts run and -0.05 carries over.
                    mSpawnCounter += Ralnevan.ElapsedSeconds;

                    while (mSpawnCounter > 0 && !Suicidal)
                    {
                        // Starved tracks whether the global particle total is over budget and is
                        // re-evaluated for every attempt.
                        mStarved = Sparx.ParticleCount > Sparx.ParticleBudget;
                        // The cap counts this emitter itself, so a cap of 10 with no child
                        // emitters allows spawning while particles number 9 or fewer.
                        if (!mStarved && (mEmissionCap == -1 || EmitterCount + ParticleCount <= mEmissionCap))
                        {
                            mSpawnCount++;

                            float mv;
                            // Reversed bounds fall back to the minimum instead of interpolating
                            // backwards.
                            if (mMinMuzzleVelocity > mMaxMuzzleVelocity)
                                mv = mMinMuzzleVelocity;
                            else
                                mv = mMinMuzzleVelocity + Sparx.RandomFloat * (mMaxMuzzleVelocity - mMinMuzzleVelocity);

                            // Each axis is drawn independently between the trajectory bounds. Only
                            // the direction is kept, since it is normalized and rescaled to mv
                            // below.
                            Vector3 newVelocity = new Vector3(
                                                    mMinTrajectory.X + Sparx.RandomFloat * (mMaxTrajectory.X - mMinTrajectory.X),
                                                    mMinTrajectory.Y + Sparx.RandomFloat * (mMaxTrajectory.Y - mMinTrajectory.Y),
                                                    mMinTrajectory.Z + Sparx.RandomFloat * (mMaxTrajectory.Z - mMinTrajectory.Z));

                            // A zero direction cannot be normalized, as it would divide by zero,
                            // so it becomes +Z with zero speed: a still spawn.
                            if (newVelocity == Vector3.Zero)
                            {
                                newVelocity = Vector3.UnitZ;
                                mv = 0;
                            }

                            Vector3.Normalize(ref newVelocity, out newVelocity);
                            Vector3.Multiply(ref newVelocity, mv, out newVelocity);

                            Emission newEmission = null;
                            // The template's kind picks the branch. Any other type spawns nothing,
                            // but the attempt still uses its interval and counts in mSpawnCount.
                            if (mRegularEmissionType as Emitter != null)
                            {
                                Emitter emitter = (Emitter)mRegularEmissionType.Clone();
                                // Template position and velocity are offsets: a template at (0, 1,
                                // 0) on an emitter at (5, 0, 0) spawns at (5, 1, 0).
                                emitter.Position3D += mPosition;
                                emitter.Velocity3D += newVelocity;
                                emitter.Transform = mTransform;
                                emitter.RenderScale = mRenderScale;
                                emitter.RenderRotation = mRenderRotation;
                                newEmission = emitter;

                                mRegularEmissions.Add(emitter);
                                // Provisional counts so the cap check sees this frame's spawns;
                                // the recount after the child updates overwrites them.
                                mEmitterCount += emitter.EmitterCount;
                             }
                            else if(mRegularEmissionType as Particle != null)
                            {
                                Particle particle = (Particle)mRegularEmissionType.Clone();
                                particle.Position3D += mPosition;
                                particle.Velocity3D += newVelocity;
                                particle.Transform = mTransform;
                                particle.RenderScale = mRenderScale;
                                particle.RenderRotation = mRenderRotation;
                                newEmission = particle;
                                
                                mRegularEmissions.Add(particle);
                                mParticleCount += particle.ParticleCount;
                                // Only particles are registered for rendering here, with this
                                // emitter's blend mode.
                                Ralnevan.AddRenderable(particle, mBlendMode);
                            }

                            // The radius is the minimum unless the range increases, in which case
                            // it is a random value between the bounds.
                            float spawnRadius = mMinSpawnRadius;
                            if (mMinSpawnRadius < mMaxSpawnRadius)
                                spawnRadius += Sparx.RandomFloat * (mMaxSpawnRadius - mMinSpawnRadius);
                            if (spawnRadius > 0 && newEmission != null)
                            {

                                // A random direction restricted to the enabled axes, normalized
                                // and scaled so the offset has length exactly spawnRadius.
                                Vector3 spawnVector = new Vector3(
                                    (Sparx.RandomFloat * 2 - 1) * mDisplaceAxes.X,
                                    (Sparx.RandomFloat * 2 - 1) * mDisplaceAxes.Y,
                                    (Sparx.RandomFloat * 2 - 1) * mDisplaceAxes.Z);

                                Vector3.Normalize(ref spawnVector, out spawnVector);
                                Vector3.Multiply(ref spawnVector, spawnRadius, out spawnVector);

                                newEmission.Position3D += spawnVector;
                            }

                            if (newEmission != null)
                            {
                                // The same Force instances go to every child. A central force
                                // without a center is bound to this emitter at the first spawn,
                                // and that binding then holds for every child sharing the force.
                                for (int i = 0; i < mMyEmissionsForces.Count; i++)
                                {
                                    Force force = mMyEmissionsForces[i];
                                    newEmission.SubscribeToForce(force);

                                    Gravitational grav = force as Gravitational;
                                    Vortex vortex = force as Vortex;
                                    Spin spin = force as Spin;
                                    if (grav != null && grav.Center == null) grav.Center = this;
                                    if (vortex != null && vortex.Center == null) vortex.Center = this;
                                    if (spin != null && spin.Center == null) spin.Center = this;
                                }
                            }
                        }

                        // Runs even when starvation or the cap blocked the spawn, so blocked
                        // spawns are dropped, not deferred.
                        mSpawnCounter -= mSpawnRate;
                    }
                }

                // Counts are rebuilt from scratch after every child updates, including children
                // that died this frame, which are removed only afterwards.
                for (int em = 0; em < mRegularEmissions.Count; em++)
                {
                    mRegularEmissions[em].Update();
                    particleCount += mRegularEmissions[em].ParticleCount;
                    emitterCount += mRegularEmissions[em].EmitterCount;
                }

                for (int em = 0; em < mActiveScriptedEmissions.Count; em++)
                {
                    mActiveScriptedEmissions[em].Update();
                    particleCount += mActiveScriptedEmissions[em].ParticleCount;
                    emitterCount += mActiveScriptedEmissions[em].EmitterCount;
                }

                mParticleCount = particleCount;
                mEmitterCount = emitterCount;


                // Walks backwards so RemoveAt does not shift entries not yet visited.
                for (int em = mRegularEmissions.Count - 1; em >= 0; em--)
                {
                    if (mRegularEmissions[em].Alive == false)
                        mRegularEmissions.RemoveAt(em);
                }

                for (int em = mActiveScriptedEmissions.Count - 1; em >= 0; em--)
                {
                    if (mActiveScriptedEmissions[em].Alive == false)
                        mActiveScriptedEmissions.RemoveAt(em);
                }
            }
        }
    }
}
