using Microsoft.Xna.Framework;

namespace EvdeFen.Particles
{
    
    public class Spin : Force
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
            Spin spin = new Spin(mName + "_clone", mAge, mDelay, mCenter, mCentralDisplacement,
                mMagnitude, mClockwise);

            return spin;
        }

        public override void  Update(Emission  emission)
        {
            if (mCenter != null && emission.Age > mDelay && emission.Age < mLifeExpectancy + mDelay)
            {
                RecalculateDisplacementVector(emission, Ralnevan.ElapsedSeconds);

                emission.Position3D += Vector3.Multiply(mForceVector, Ralnevan.ElapsedSeconds);
            }
        }

        private void RecalculateDisplacementVector(Emission newCenter, float dT)
        {
        }
    }
}
