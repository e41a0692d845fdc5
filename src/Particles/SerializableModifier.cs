using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen.Particles
{
    //This struct contains attributes that need to be saved for all Modifiers
    public class SerializableModifier
    {        
        /// <summary>
        /// Interval(measured in seconds) Represents the amount of time it takes for the modifier to take effect on a given emission.
        /// For example, if Interval is set to 1.5 seconds, the modifier will change the emission's properties every 1.5 seconds.
        /// </summary>
        public float Interval;

        /// <summary>
        /// Delay(measured in seconds) Represents the amount of time after which the modifier begins to take effect on a particle after it's been emitted.
        /// </summary>
        public float Delay;

        /// <summary>
        /// Initial Tint: The initial tint of the particle.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Color InitialTint;

        /// <summary>
        /// Final Tint: The final tint of the particle.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Color FinalTint;
        
        /// <summary>
        /// The Initial Scale of the particle.
        /// </summary>
        public float InitialScale;

        /// <summary>
        /// The final scale modifier applied to the particle.
        /// </summary>
        public float FinalScale;

        /// <summary>
        /// The initial opacity of the particle
        /// </summary>
        public float InitialOpacity;

        /// <summary>
        /// The final opacity of the particle
        /// </summary>
        public float FinalOpacity;

        /// <summary>
        /// The initial angular velocity of the particle.
        /// </summary>
        public float InitialAngularVelocity;

        /// <summary>
        /// The final angular velocity of the particle.
        /// </summary>
        public float FinalAngularVelocity;
    }
}
