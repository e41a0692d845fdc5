#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace EvdeFen.Particles
{
    /// <summary>
    /// Gravitational forces pull all subscribed emissions towards their center
    /// emitter, accelerating them at a constant rate given by the magnitude.
    /// 
    /// Note: Usually, you will want to subscribe emitters to a gravitational well,
    /// not just an emitter itself.  However, you can, as this makes strange 
    /// behaviors for spiraling galaxies a breeze. However, ONLY direct subscribers
    /// to the force will obey it.  Trust me, it makes Shrodinger's Cat make a lot
    /// of sense when you think about it.
    /// </summary>
    public class Gravitational : Force
    {
        private Emitter mCenter;
        private Vector3 mCentralDisplacement;

        /// <summary>
        /// The emitter to pull emissions towards
        /// </summary>
        public Emitter Center { get { return mCenter; } set { mCenter = value; } }

        /// <summary>
        /// A vector related to the emitter Position3D to make a gravitational
        /// well somewhere around the emision instead of on it.  The position of the
        /// emitter may be somewhere inside the well in question without a displacement.
        /// </summary>
        public Vector3 CentralDisplacement { get { return mCentralDisplacement; } set { mCentralDisplacement = value; } }

        /// <summary>
        /// Constructor assigning class member data.
        /// </summary>
        /// <param name="name">String to identify the force during debugging.</param>
        /// <param name="lifeSpan">Duration of time the force stays in effect</param>
        /// <param name="delay">The amount of time from the emitter creation that the 
        /// force should come into effect.</param>
        /// <param name="center">The emitter to pull emissions towards.</param>
        /// <param name="centralDisplacement">A vector related to the emitter Position3D 
        /// to make a gravitational well somewhere around the emision instead of on it.
        /// The position of the emitter may beg somewhere inside the well in question
        /// without a displacement.</param>
        /// <param name="magnitude">The velocity of the world in question, in pixels per second.</param>
        public Gravitational(string name, float lifeSpan, float delay, Emitter center, Vector3 centralDisplacement, float magnitude)
            : base(name, lifeSpan, delay)
        {
            mCenter = center;
            mMagnitude = magnitude;
            mCentralDisplacement = centralDisplacement;
        }

        /// <summary>
        /// Overridden method to facilitate proper cloning.
        /// </summary>
        /// <returns>A cloned (deep cloned if necessary) force to be
        /// subscribed to by an emitter or emission.</returns>
        public override object Clone()
        {
            return new Gravitational(mName + "_clone", mLifeExpectancy, mDelay, mCenter, mCentralDisplacement, mMagnitude);
        }

        /// <summary>
        /// Called by emitters once a frame to apply changes to their
        /// subscribed emissions.  If the center it set, the force will
        /// accelerate all subscribed emissions towards it by the magnitude
        /// per second.
        /// </summary>
        /// <param name="emission"></param>
        public override void Update(Emission emission)
        {
            if (mCenter != null)
            {
                if (emission.Age > mDelay && emission.Age < mLifeExpectancy + mDelay)
                {
                    RecalculateForceVector(emission);
                    emission.Velocity3D +=
                        Vector3.Multiply(mForceVector, Ralnevan.ElapsedSeconds);
                }
            }
        }

        /// <summary>
        /// Recalculates a vector to add to the emission velocity.  The vector
        /// points from the emission towards the center emitter (plus any central
        /// displacement) and has a length equal to the magnitude; an emission
        /// on the center itself gets none.
        /// 
        /// Changes affect the protected mForceVector member, but do NOT cause
        /// the changes.  It is up to the calling method to do a 
        /// velocity accumulator calculation.
        /// </summary>
        /// <param name="emission">the emission to calculate the vector for</param>
        private void RecalculateForceVector(Emission emission)
        {
            mForceVector = mCenter.Position3D + mCentralDisplacement - emission.Position3D;
            if (mForceVector != Vector3.Zero)
                mForceVector.Normalize();
            mForceVector = Vector3.Multiply(mForceVector, mMagnitude);   
        }
    }
}
