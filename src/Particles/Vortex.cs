/*
 * Pushes emissions sideways around a center emitter in the XY plane by adding a fixed-size
 * acceleration to their velocity each frame. It acts only while the emission's age lies strictly
 * between the delay and delay plus life span, and the push has the same strength at any distance.
 */
using Microsoft.Xna.Framework;

namespace EvdeFen.Particles
{
    
    public class Vortex : Force
    {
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

        public Vortex(string name, float lifeSpan, float delay,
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
            return new Vortex(mName + "_clone", mLifeExpectancy, mDelay, mCenter, mCentralDisplacement,
                mMagnitude, mClockwise);
        }

        public override void  Update(Emission  emission)
        {
            if (mCenter != null && emission.Age > mDelay && emission.Age < mLifeExpectancy + mDelay)
            {
                RecalculateForceVector(emission);

                // Scaled by elapsed seconds, so velocity grows by the magnitude per second spent
                // in the window.
                emission.Velocity3D += Vector3.Multiply(mForceVector, Ralnevan.ElapsedSeconds);
            }
        }

        /// <summary>
        /// A force of the magnitude at right angles, in the XY plane, to the line from the center
        /// to the emission: clockwise as seen from +Z (turning +Y toward +X), or the other way.
        /// </summary>
        private void RecalculateForceVector(Emission emission)
        {
            // Swapping X and Y and negating one gives the perpendicular. For example, radius (2,
            // 0, 5) counterclockwise gives (0, 2, 0), normalized to (0, 1, 0) and scaled by
            // magnitude 3 to (0, 3, 0).
            Vector3 radius = emission.Position3D - (mCenter.Position3D + mCentralDisplacement);
            if (mClockwise)
                mForceVector = new Vector3(radius.Y, -radius.X, 0);
            else
                mForceVector = new Vector3(-radius.Y, radius.X, 0);

            // An emission on the center's Z axis has no perpendicular, so the zero vector is kept
            // and no force applies.
            if (mForceVector != Vector3.Zero)
                mForceVector.Normalize();
            mForceVector = Vector3.Multiply(mForceVector, mMagnitude);
        }
    }
}
