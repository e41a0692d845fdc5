/*
 * Moves emissions in circles about a center emitter in the XY plane by changing their position
 * directly each frame, not their velocity. It acts only while the emission's age lies within a
 * window set by the delay and life span, and does nothing without a center.
 */
using Microsoft.Xna.Framework;

namespace EvdeFen.Particles
{
    
    public class Spin : Force
    {
        /// <summary>
        /// Anchor of the circle; Emitter.Update fills it in when it is still null. Clone keeps the
        /// same center.
        /// </summary>
        private Emitter mCenter = null;
        private Vector3 mCentralDisplacement;
        private bool mClockwise;

        public Emitter Center
        {
            get { return mCenter; }
            set { mCenter = value; }
        }

        public Vector3 CentralDisplacement
        {
            get { return mCentralDisplacement; }
            set { mCentralDisplacement = value; }
        }

        public bool Clockwise
        {
            get { return mClockwise; }
            set { mClockwise = value; }
        }

        public Spin(string name, float lifeSpan, float delay,
            Emitter center, Vector3 centralDisplacement, 
            float magnitude, bool clockwise)
            : base(name, lifeSpan, delay)
        {
            mCenter = center;
            mMagnitude = magnitude;
            mCentralDisplacement = centralDisplacement;
            mClockwise = clockwise;
        }

        public override object  Clone()
        {
            return new Spin(mName + "_clone", mLifeExpectancy, mDelay, mCenter, mCentralDisplacement,
                mMagnitude, mClockwise);
        }

        public override void  Update(Emission  emission)
        {
            // Active only while age is strictly between mDelay and mDelay + mLifeExpectancy; for
            // example, delay 1 and life 2 give ages 1 to 3, exclusive.
            if (mCenter != null && emission.Age > mDelay && emission.Age < mLifeExpectancy + mDelay)
            {
                RecalculateDisplacementVector(emission, Ralnevan.ElapsedSeconds);

                emission.Position3D += Vector3.Multiply(mForceVector, Ralnevan.ElapsedSeconds);
            }
        }

        /// <summary>
        /// The velocity that, over dT, carries the emission along its circle about the center in
        /// the XY plane by mMagnitude * dT radians, in the same sense as Vortex, keeping its
        /// distance; a frame of no time moves nothing.
        /// </summary>
        private void RecalculateDisplacementVector(Emission emission, float dT)
        {
            mForceVector = Vector3.Zero;
            if (dT == 0)
                return;

            Vector3 radius = emission.Position3D - (mCenter.Position3D + mCentralDisplacement);
            double angle = (mClockwise ? -mMagnitude : mMagnitude) * dT;
            float cos = (float)System.Math.Cos(angle);
            float sin = (float)System.Math.Sin(angle);
            // Standard 2D rotation of the XY part, leaving Z. Example: radius (1, 0, 0), magnitude
            // π/2, dT 1, counterclockwise gives turned (0, 1, 0) and a force vector (-1, 1, 0),
            // which in one second moves the emission to (0, 1, 0) relative to the center.
            Vector3 turned = new Vector3(radius.X * cos - radius.Y * sin, radius.X * sin + radius.Y * cos, radius.Z);

            mForceVector = Vector3.Multiply(turned - radius, 1f / dT);
        }
    }
}
