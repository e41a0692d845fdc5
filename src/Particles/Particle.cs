/*
 * Keeps one textured quad particle that the engine updates and draws each frame. Update folds the
 * colour, scale and angular velocity of every attached modifier at the current age into mColor,
 * mScale and mRotation, and Render reads those fields to tint, size and turn the quad. Update must
 * run before Render, since until then mScale and mColor hold their zero defaults and the quad has
 * no size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen.Particles
{
    public class Particle : Emission
    {
        #region Fields

        protected ParticleSprite mParticleSprite;
        protected float mWidth, mHeight, mScale;
        protected Color mColor;

        protected float mRotation;

        #endregion

        #region Properties

        public ParticleSprite ParticleSprite
        {
            get { return mParticleSprite; }
            set { mParticleSprite = value; }
        }

        public float Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        public float Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }

        public float Rotation
        {
            get { return mRotation; }
            set { mRotation = value; }
        }

        public override int ParticleCount
        {
            get
            {
                return 1;
            }
        }

        public override int EmitterCount
        {
            get
            {
                return 0;
            }
        }

        #endregion

        #region Constructor

        public Particle(Vector3 position, float lifeSpan, string imageName, float width, float height, float initialRotation)
            : base(imageName, position, false, lifeSpan)
        {
            // A null image name gets a default sprite instead of a named one, and the particle
            // starts at rest.
            if(imageName == null)
                this.mParticleSprite = new ParticleSprite();
            else
                this.mParticleSprite = new ParticleSprite(imageName);
            this.mWidth = width;
            this.mHeight = height;
            this.mRotation = initialRotation;
            this.mVelocity = Vector3.Zero;
        }

        private Particle() //Used exclusively for cloning. DO NOT USE
        { }

        #endregion

        #region Functions

        /// <summary>
        /// Duplicates a particle
        /// </summary>
        /// <returns>Copy of this Particle</returns>
        public override object Clone()
        {
            Particle ret = new Particle();
            ret.mName = this.mName + "_clone";
            ret.mPosition = new Vector3(mPosition.X, mPosition.Y, mPosition.Z);
            ret.mAge = this.mAge;
            ret.mLifeExpectancy = this.mLifeExpectancy;
            ret.mVelocity = new Vector3(mVelocity.X, mVelocity.Y, mVelocity.Z);
            // The modifier list is shared with the original, so adding or removing a modifier on
            // either affects both, whereas each force is cloned so the copy gets its own force
            // objects. mScale and mColor are not copied because the next Update rebuilds them.
            ret.mMyModifiers = this.mMyModifiers;
            if (mMyForces != null)
            {
                ret.mMyForces = new List<Force>();
                for (int i = 0; i < mMyForces.Count; i++)
                {
                    ret.mMyForces.Add((Force)mMyForces[i].Clone());
                }
            }
            ret.mAlive = this.mAlive;
            ret.mImmortal = this.mImmortal;
            ret.mParticleSprite = this.mParticleSprite;
            ret.mWidth = this.mWidth;
            ret.mHeight = this.mHeight;
            ret.mRotation = this.mRotation;
            ret.mTransform = this.mTransform;
            ret.mRenderScale = this.mRenderScale;
            ret.mRenderRotation = this.mRenderRotation;

            return ret;
        }

        /// <summary>
        /// Sets the layer depth from the height on the screen as Sparx.DepthYBehavior says, and
        /// stores it in Z, since the screen-space camera's depth runs from 0 to 1.
        /// </summary>
        public void DepthJiggle()
        {
            if (Sparx.DepthYBehavior == Sparx.DepthYRelationship.None)
                return;

            float depth = Y / (Sparx.DepthYRatio * Ralnevan.ScreenHeight);
            if (Sparx.DepthYBehavior == Sparx.DepthYRelationship.Inverse)
                depth = 1 - depth;

            Z = depth;
            if (depth < 0 || depth > 1)
                Sparx.FlagOutOfBounds();
        }                

        public override void Update()
        {
            base.Update();
            float time = Ralnevan.ElapsedSeconds;
            // Running products for red, green, blue and alpha, each starting at 1, so with no
            // modifiers the particle is opaque white at scale 1.
            float[] colorProduct = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
            mScale = 1.0f;
            for (int i = 0; i < mMyModifiers.Count; i++)
            {
                Modifier modifier = mMyModifiers[i];
                Color c = modifier.Color(mAge);
                // Each channel is scaled to 0..1 and multiplied in, so tints combine like filters:
                // a modifier with red 128 after one with red 255 leaves 1.0 × 0.502, which becomes
                // about 128 again when mColor is built.
                colorProduct[0] *= c.R / 255.0f;
                colorProduct[1] *= c.G / 255.0f;
                colorProduct[2] *= c.B / 255.0f;
                colorProduct[3] *= c.A / 255.0f;

                // Scale restarts at 1 every frame, so modifier scales never compound across
                // frames. Rotation is never reset: angular velocity is integrated over elapsed
                // time, so 2 radians per second over 0.5 seconds adds 1 radian.
                mScale *= modifier.Scale(mAge);
                mRotation += modifier.AngularVelocity(mAge) * time;
            }
            mColor = new Color((byte)(colorProduct[0] * 255), (byte)(colorProduct[1] * 255), (byte)(colorProduct[2] * 255), (byte)(colorProduct[3] * 255));
            // Keeps rotation under one full turn; the C# remainder keeps the sign, so a negative
            // spin stays above minus two pi.
            mRotation %= (float)(2 * Math.PI);
            if (!mAlive) Ralnevan.RemoveRenderable(this);
        }

        public void Render()
        {
            #region Screen Center

            float centerX = Sparx.ScreenTranslate.X;
            float centerY = Sparx.ScreenTranslate.Y;

            #endregion

            #region Transformation

            Vector3 screenTransform;
            // Moves the world position through mTransform, then shifts X and Y by the screen
            // translation so the quad is placed relative to that centre.
            Vector3.Transform(ref mPosition, ref mTransform, out screenTransform);

            #endregion

            #region Screen Translate

            screenTransform.X += centerX;
            screenTransform.Y += centerY;

            #endregion

            QuadRenderer.RenderOnNextFrame(ref ParticleSprite.SpriteSheet,
                                           mParticleSprite.UVUpperLeft,
                                           mParticleSprite.UVLowerRight,
                                           screenTransform,
                                           mWidth * mScale * mRenderScale,
                                           mHeight * mScale * mRenderScale, 
                                           mRotation + mRenderRotation,
                                           mColor);
        }

        #endregion
    }
}
