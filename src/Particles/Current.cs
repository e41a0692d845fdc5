/*
 * Implements a force that eases an emission's velocity toward a fixed target velocity, whose
 * direction is mDirection and whose length is mMagnitude. Setting either property recomputes the
 * cached mForceVector, which Update reads every frame.
 */
using System;
using Microsoft.Xna.Framework;

namespace EvdeFen.Particles
{
    public class Current : Force
    {
        #region Properties

        private Vector3 mDirection;
        public Vector3 Direction
        {
            get
            {
                return mDirection;
            }
            set
            {
                mDirection = value;
                ReCalculateForceVector();
            }
        }

        public override float Magnitude
        {
            get
            {
                return mMagnitude;
            }
            set
            {
                mMagnitude = value;
                ReCalculateForceVector();
            }
        }

        #endregion

        #region Constructor

        public Current(string name, float lifeSpan, float delay, Vector3 direction, float magnitude) : base(name, lifeSpan, delay)
        {
            this.mDirection = direction;
            this.mMagnitude = magnitude;
            ReCalculateForceVector();
        }

        #endregion

        #region Functions

        public override object Clone()
        {
            return new Current(mName + "_clone", mLifeExpectancy, mDelay, mDirection, mMagnitude);
        }

        public override void Update(Emission emission)
        {
            // Acts only while the emission's age lies strictly between mDelay and mDelay plus
            // mLifeExpectancy; a null emission is ignored.
            if(emission != null && emission.Age > mDelay && emission.Age < mLifeExpectancy + mDelay)
            {
                // Closes a fraction of the gap each frame: with a target of (0, 0, 10), zero
                // velocity and 0.1 seconds elapsed, velocity becomes (0, 0, 1), then (0, 0, 1.9)
                // on the next frame.
                Vector3 fToBeApplied = mForceVector - emission.Velocity3D;
                emission.Velocity3D += Vector3.Multiply(fToBeApplied, Ralnevan.ElapsedSeconds);
            }
        }

        private void ReCalculateForceVector()
        {
            mForceVector = mDirection;
            // A zero direction is left unnormalized, so it yields a zero target that slows the
            // emission to rest.
            if(mForceVector != Vector3.Zero) mForceVector.Normalize();
            mForceVector = Vector3.Multiply(mForceVector, mMagnitude);
        }

        #endregion        
    }
}
