using System;
using System.Xml.Serialization;

namespace EvdeFen.Particles
{
    //This struct contains attributes that need to be saved for all entity types.
    public class SerializableCommon
    {
        /// <summary>
        /// The name of this entity.
        /// </summary>
        public string Name;

        /// <summary>
        /// The type of this entity.
        /// </summary>
        public SaveFileStruct.EntityType Type;
    }
}
