/*
 * Base for anything the particle system moves: it adds a position, a velocity, render transform
 * settings and lists of subscribed modifiers and forces to a mortal entity. Each Update ages the
 * emission, moves it by its current velocity over the frame, then lets each subscribed force
 * change that velocity. Subclasses supply the particle and emitter counts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace EvdeFen.Particles
{
    public abstract class Emission : SparxMortalEntity
    {
        protected Vector3 mPosition;
        protected Vector3 mVelocity;

        /// <summary>
        /// Only the public constructor creates both lists; subclasses that use the protected
        /// constructor must create them before subscribing or updating.
        /// </summary>
        protected List<Modifier> mMyModifiers;
        protected List<Force> mMyForces;
        protected bool mVisible;

        protected Matrix mTransform;
        protected float mRenderScale;
        protected float mRenderRotation;

        public abstract int ParticleCount { get; }
        public abstract int EmitterCount { get; }

        public bool Visible { get { return mVisible; } set { mVisible = value; } }
        #region Getters & Setters
        /// <summary>
        /// The 2D setters keep the current Z, so 2D callers never change depth.
        /// </summary>
        public Vector2 Position2D { get { return new Vector2(mPosition.X, mPosition.Y); } set { mPosition = new Vector3(value.X, value.Y, mPosition.Z); } }
        public Vector3 Position3D { get { return this.mPosition; } set { this.mPosition = value; } }
        public Vector2 Velocity2D { get { return new Vector2(mVelocity.X, mVelocity.Y); } set { mVelocity = new Vector3(value.X, value.Y, mVelocity.Z); } }
        public Vector3 Velocity3D { get { return this.mVelocity; } set { this.mVelocity = new Vector3(value.X, value.Y, value.Z); } }
        public float X { get { return mPosition.X; } set { mPosition.X = value; } }
        public float Y { get { return mPosition.Y; } set { mPosition.Y = value; } }
        public float Z { get { return mPosition.Z; } set { mPosition.Z = value; } }
        public float DX { get { return mVelocity.X; } set { mVelocity.X = value; } }
        public float DY { get { return mVelocity.Y; } set { mVelocity.Y = value; } }
        public float DZ { get { return mVelocity.Z; } set { mVelocity.Z = value; } }

        public List<Modifier> Modifiers { get { return mMyModifiers; } }

        public virtual Matrix Transform { get { return mTransform; } set { mTransform = value; } }
        public virtual float RenderScale { get { return mRenderScale; } set { mRenderScale = value; } }
        public virtual float RenderRotation { get { return mRenderRotation; } set { mRenderRotation = value; } }
        #endregion

        public Emission(string name, Vector3 position, bool immortal, float lifeSpan)
            : base(name, lifeSpan, immortal)
        {
            mPosition = position;
            mVelocity = Vector3.Zero;

            mMyModifiers = new List<Modifier>();
            mMyForces = new List<Force>();

            mTransform = Matrix.Identity;
            mRenderScale = 1;
            mRenderRotation = 0;
        }

        // Empty constructor for subclasses that want to call it's own virtual inherited methods (like Clone())
        protected Emission() : base() { }

        /// <summary>
        /// Duplicate subscriptions are ignored, so each force acts at most once per Update.
        /// </summary>
        public virtual void SubscribeToModifier(Modifier modifier)
        {
            if (!mMyModifiers.Contains(modifier))
                mMyModifiers.Add(modifier);
        }

        public virtual void UnsubscribeFromModifier(Modifier modifier)
        {
            if (mMyModifiers.Contains(modifier))
                mMyModifiers.Remove(modifier);
        }

        public virtual void SubscribeToForce(Force force)
        {
            if (!mMyForces.Contains(force))
                mMyForces.Add(force);
        }

        public virtual void UnsubscribeFromForce(Force force)
        {
            if (mMyForces.Contains(force))
                mMyForces.Remove(force);
        }

        /// <summary>
        /// Position moves before the forces run, so a velocity change made this frame shows in the
        /// position only on the next Update; nothing here checks Alive before moving.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Example: a velocity of (2, 0, 0) over a 0.1-second frame moves the position by (0.2,
            // 0, 0).
            mPosition += (this.mVelocity * Ralnevan.ElapsedSeconds);

            for (int i = 0; i < mMyForces.Count; ++i)
            {
                mMyForces[i].Update(this);
            }
        }
    }
}
