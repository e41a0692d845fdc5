/*
 * Gives particle entities an age and a life expectancy in seconds. Each Update adds the engine's
 * frame time to the age and marks the entity dead once the age passes its expectancy, unless the
 * entity is immortal.
 */
namespace EvdeFen.Particles
{
    public class SparxMortalEntity : SparxEntity
    {
        protected float mLifeExpectancy;
        protected float mAge;
        protected bool mAlive;
        protected bool mImmortal;

        public virtual float LifeExpectancy { get { return mLifeExpectancy; } set { mLifeExpectancy = value; } }
        public virtual float Age { get { return mAge; } set { mAge = value; } }
        public bool Alive { get { return mAlive; } set { mAlive = value; } }
        public bool Immortal { get { return mImmortal; } set { mImmortal = value; } }

        public SparxMortalEntity(string name, float lifeSpan, bool immortal) : base(name)
        {
            mLifeExpectancy = lifeSpan;
            mAge = 0;
            mImmortal = immortal;
            mAlive = true;
        }

        // Empty constructor for subclasses that want to call it's own virtual inherited methods (like Clone())
        protected SparxMortalEntity() {}

        /// <summary>
        /// Age grows by Ralnevan.ElapsedSeconds, so Ralnevan.Update must run first each frame; with a life
        /// of 2 and 0.5-second frames, Alive turns false on the fifth call, when age 2.5 exceeds 2.
        /// </summary>
        public virtual void Update()
        {
            mAge += Ralnevan.ElapsedSeconds;
            if (!mImmortal && mAge > mLifeExpectancy)
                mAlive = false;
        }

        /// <summary>
        /// The copy keeps the name, lifespan and immortality but starts again at age zero and
        /// alive.
        /// </summary>
        public override object Clone()
        {
            return new SparxMortalEntity(mName, mLifeExpectancy, mImmortal);
        }
    }
}
