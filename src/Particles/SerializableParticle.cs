using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen.Particles
{
    /// <summary>
    /// This class contains attributes that need to be saved for all particles.
    /// </summary>
    public class SerializableParticle
    {

        /// <summary>
        /// The LifeSpan of These emissions
        /// </summary>
        public float LifeSpan;

        /// <summary>
        /// Are these emissions immortal?
        /// </summary>
        public bool Immortal;        

        /// <summary>
        /// The upper left coordinate of the uv mapping 
        /// </summary>
        public Vector2 UVUpperLeft;

        /// <summary>
        /// The lower right coordinate of the uv mapping
        /// </summary>
        public Vector2 UVLowerRight;

        /// <summary>
        /// Defines how wide this particle is.
        /// </summary>
        public float Width;

        /// <summary>
        /// Defines how high this particle is
        /// </summary>
        public float Height;

        /// <summary>
        /// Modifiers that are all the modifiers that affect this emission individually.
        /// </summary>
        public List<SaveFileStruct> Modifiers;
    }
}
