/*
 * Maps an elapsed time t to a color, a scale and an angular velocity, each moving from an initial
 * to a final value. Before Delay the initial values hold. Over the next Interval they change
 * linearly, and after that the final values hold. Color, Scale and AngularVelocity only read the
 * fields, so they can be called in any order. The properties and Clone are the only writers apart
 * from the constructor.
 */
namespace EvdeFen.Particles
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class Modifier : SparxEntity
    {
        /// <summary>
        /// Time taken to go from the initial to the final values once the delay has passed; zero
        /// makes every evaluation after the delay return the final value.
        /// </summary>
        private float mInterval;

        /// <summary>
        /// Time before which every evaluation returns the initial values unchanged.
        /// </summary>
        private float mDelay;

        private Color mITint;

        private Color mFTint;

        private float mIScale;

        private float mFScale;

        private float mIOpacity;

        private float mFOpacity;

        private float mIAngularVelocity;

        private float mFAngularVelocity;

        public float Interval
        {
            get
            {
                return mInterval;
            }
            set
            {
                mInterval = value;
            }
        }

        public float Delay
        {
            get
            {
                return mDelay;
            }
            set
            {
                mDelay = value;
            }
        }

        public Color InitialTint
        {
            get
            {
                return mITint;
            }
            set
            {
                mITint = value;
            }
        }

        public Color FinalTint
        {
            get
            {
                return mFTint;
            }
            set
            {
                mFTint = value;
            }
        }

        public float InitialScale
        {
            get
            {
                return mIScale;
            }
            set
            {
                mIScale = value;
            }
        }

        public float FinalScale
        {
            get
            {
                return mFScale;
            }
            set
            {
                mFScale = value;
            }
        }

        public float InitialOpacity
        {
            get
            {
                return mIOpacity;
            }
            set
            {
                mIOpacity = value;
            }
        }

        public float FinalOpacity
        {
            get
            {
                return mFOpacity;
            }
            set
            {
                // Only this setter limits final opacity to 0..1; the constructor and Clone assign
                // the field directly.
                mFOpacity = MathHelper.Clamp(value, 0, 1);
            }
        }

        public float InitialAngularVelocity
        {
            get
            {
                return mIAngularVelocity;
            }
            set
            {
                mIAngularVelocity = value;
            }
        }

        public float FinalAngularVelocity
        {
            get
            {
                return mFAngularVelocity;
            }
            set
            {
                mFAngularVelocity = value;
            }
        }

        /// <summary>
        /// Stores each argument straight into its field with no range checks, so an fOpacity
        /// outside 0..1 is kept as given.
        /// </summary>
        public Modifier(
                    string name
            , float interval
            , float delay
            , Color iTint
            , Color fTint
            , float iScale
            , float fScale
            , float iOpacity
            , float fOpacity
            , float iAngularVelocity
            , float fAngularVelocity
        )
        {
            mName = name;
            mInterval = interval;
            mITint = iTint;
            mFTint = fTint;
            mIScale = iScale;
            mFScale = fScale;
            mIOpacity = iOpacity;
            mFOpacity = fOpacity;
            mIAngularVelocity = iAngularVelocity;
            mFAngularVelocity = fAngularVelocity;
            mDelay = delay;
        }

        /// <summary>
        /// Builds the copy through the private constructor and copies every field, appending
        /// "_clone" to the name so the copy has a different name.
        /// </summary>
        public override object Clone()
        {
            Modifier modifier = new Modifier();
            modifier.mName = this.mName + "_clone";
            modifier.mITint = this.mITint;
            modifier.mFTint = this.mFTint;
            modifier.mIScale = this.mIScale;
            modifier.mFScale = this.mFScale;
            modifier.mIOpacity = this.mIOpacity;
            modifier.mFOpacity = this.mFOpacity;
            modifier.mIAngularVelocity = this.mIAngularVelocity;
            modifier.mFAngularVelocity = this.mFAngularVelocity;
            modifier.mInterval = this.mInterval;
            modifier.mDelay = this.mDelay;
            return modifier;
        }

        /// <summary>
        /// With delay 1 and interval 2, t 0.5 gives the initial tint and t 4 the final tint. At t 2
        /// the fraction is (2 - 1) / 2 = 0.5, giving the midpoint of tint and opacity.
        /// </summary>
        public Color Color(float t)
        {
            if(t<mDelay)
                return new Color(mITint.R, mITint.G, mITint.B, (byte)(255 * mIOpacity));

            // Fraction of the interval elapsed since the delay ended; it is 0 at t equal to Delay
            // and 1 at Delay plus Interval.
            float t1 = (t - mDelay) / mInterval;

            if(t1>1||mInterval==0)
                return new Color(mFTint.R, mFTint.G, mFTint.B, (byte)(255 * mFOpacity));

            // Interpolates RGB in the 0..1 float space of ToVector3 and uses interpolated opacity
            // as alpha.
            return new Color(new Vector4(
                              mITint.ToVector3() + Vector3.Multiply(mFTint.ToVector3() - mITint.ToVector3(), t1),
                                           mIOpacity+(mFOpacity-mIOpacity)*t1));
        }

        /// <summary>
        /// With delay 1, interval 2, initial scale 1 and final scale 3, t 2 gives s 0.5 and returns
        /// 1 * 0.5 + 3 * 0.5 = 2.
        /// </summary>
        public float Scale(float t)
        {
            if(t<mDelay)
                return mIScale;
            
            float s = (t - mDelay) / mInterval;

            if(s>1||mInterval==0)
                return mFScale;

            return (mIScale) * (1 - s) + mFScale * s;
        }

        /// <summary>
        /// Follows the same three phases as Scale, blending the two angular velocities by the
        /// elapsed fraction.
        /// </summary>
        public float AngularVelocity(float t)
        {
            if(t<mDelay)
                return mIAngularVelocity;
            
            float s = (t - mDelay) / mInterval;

            if(s>1||mInterval==0)
                return mFAngularVelocity;
            
            return mIAngularVelocity * (1 - s) + mFAngularVelocity * s;
        }

        /// <summary>
        /// Leaves every field at its default; Clone then fills each one.
        /// </summary>
        private Modifier()
        {
        }
    }

}
