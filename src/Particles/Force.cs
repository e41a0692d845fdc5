/*
 * Base for time-limited forces that act on emissions: each has a delay, a magnitude and a
 * precomputed force vector, and is never immortal.
 */
using Microsoft.Xna.Framework;

namespace EvdeFen.Particles
{
    public abstract class Force : SparxMortalEntity
    {
        protected float mDelay;
        protected float mMagnitude;
        protected Vector3 mForceVector;

        // Necessary virtual properties
        public float Delay { get { return mDelay; } set { mDelay = value; } }
        public virtual float Magnitude { get { return mMagnitude; } set { mMagnitude = value; } }

        public Force(string name) : this(name, 0f, 0f) { }
        public Force(string name, float lifeSpan, float delay) : base(name, lifeSpan, false)
        {
            mDelay = delay;
        }
        
        /// <summary>
        /// Emission.Update calls this once per frame for each force it has subscribed to, passing
        /// itself as the argument.
        /// </summary>
        public abstract void Update(Emission emission);
    }
}
