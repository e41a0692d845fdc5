/*
 * A force that pushes emissions along a fixed direction, scaled to its magnitude, during a window
 * of each emission's own age.
 */
using System;
using Microsoft.Xna.Framework;

namespace EvdeFen.Particles
{
    public class Directional : Force
    {
        private Vector3 mDirection;

        // Necessary properties
        public Vector3 Direction { get { return mDirection; } set { mDirection = value; ReCalculateForceVector(); } }
        public override float Magnitude { get { return mMagnitude; } set { mMagnitude = value; ReCalculateForceVector(); } }

        public Directional(string name, float lifeSpan, float delay, Vector3 direction, float magnitude) : base(name, lifeSpan, delay)
        {
            mDirection = direction;
            mMagnitude = magnitude;
            ReCalculateForceVector();
        }

        public override object Clone()
        {
            return new Directional(mName + "_clone", this.mLifeExpectancy, this.mDelay, this.mDirection, this.mMagnitude);
        }

        public override void Update(Emission emission)
        {
            // Acts only while delay < emission age < delay + life expectancy; with delay 1 and
            // life 2 it pushes between ages 1 and 3, adding the force vector times the frame
            // seconds to the velocity each frame.
            if (emission != null && emission.Age > mDelay && emission.Age < mLifeExpectancy + mDelay)
                emission.Velocity3D += Vector3.Multiply(mForceVector, Ralnevan.ElapsedSeconds);
        }

        private void ReCalculateForceVector()
        {
            // The direction is normalized so only its heading counts; a zero direction skips
            // Normalize, which would divide by zero, and gives a zero force.
            mForceVector = mDirection;

            if (mForceVector != Vector3.Zero)
                mForceVector.Normalize();

            mForceVector = Vector3.Multiply(mForceVector, mMagnitude);
        }
    }
}
