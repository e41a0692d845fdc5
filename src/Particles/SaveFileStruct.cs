/*
 * Holds one saved entity of any kind in a single XML-serializable record. CommonAttributes gives
 * the name and entity kind, and only the attribute slot matching that kind is meaningful. Lists of
 * these records inside the emitter slot let one record nest the modifiers, forces and emission
 * types of a whole effect.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen.Particles
{
    public struct SaveFileStruct
    {
        /// <summary>
        /// Current through Spin name force kinds, all read from ForceAttributes.
        /// </summary>
        public enum EntityType
        {
            Emitter,
            Particle, 
            Modifier, 
            Current,
            Directional,
            Gravitational,
            Vortex,
            Spin
        };
        public SerializableCommon CommonAttributes;

        //Only relevant for an Emission
        //Primary source of information for emissions.
        public SerializableEmitter EmitterAttributes;

        //Only relevant for a Particle
                //this SaveFileStruct should only be used to get information for this particle's
                //trajectory and still should not be trusted.
        public SerializableParticle ParticleAttributes;
                //This SaveFileStruct is useful for getting primary location information, but it contains 
                //a lot of information that would have to be overwritten when the individual particles are being loaded.

        //Used for both Particles and Emissions
        public SerializableModifier ModifierAttributes;

        //Used for both Particles and Emissions
        public SerializableForce ForceAttributes;                
};
}
