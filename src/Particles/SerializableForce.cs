using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace EvdeFen.Particles
{
    //This struct contains attributes that need to be saved for all Forces.
    public class SerializableForce
    {
        /// <summary>
        /// Represents the lifespan of the force. This is how long the force will take effect on an emission for.
        /// </summary>
        public float LifeSpan;

        /// <summary>
        /// Represents the amount of time after which the force will take effect on an emission.
        /// </summary>
        public float Delay;

        /// <summary>
        /// The Magnitude of this force. The magnitude will always be positive, and to indicate force, 
        /// use a negative direction or displacement vector to simulate lifting forces like wind.
        /// </summary>
        public float Magnitude;

        /// <summary>
        /// Direction is used for forces with a set direction that are applied in all directions(such as wind).
        /// Displacement vector is used for forces with a set direction that are applied according to their position in the 3 dimensional
        /// coordinate space(Such as gravity or friction(again, gravity is a bad example as it's invariable of the object's mass)).
        /// </summary>
        public Vector3 DirectionOrDisplacement;

        /// <summary>
        /// Used only by the Spin force. Dictates which way the force will be.
        /// </summary>
        public bool Clockwise;
    };
}
