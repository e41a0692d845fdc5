/*
 * Holds what Ralnevan draws each frame: the COLLADA models, and the particles sorted by the blend
 * mode of the emitter that spawned them. Render draws the models first, then the quads that callers
 * queued on QuadRenderer as one batch of their own, then, while Sparx is visible, each blend mode's
 * particles as one batch of quads with that mode's blending set on the device.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using EvdeFen.Particles;

namespace EvdeFen
{
    public class RenderQueue
    {
        /// <summary>
        /// Additive adds the particle's colour to what is behind it; AlphaBlend is the standard
        /// source-alpha blending that RenderToScreen sets.
        /// </summary>
        public enum BlendMode
        {
            Additive,
            AlphaBlend
        }

        private List<ColladaModel> mModels;
        private Dictionary<BlendMode, List<Particle>> mParticles;

        public RenderQueue()
        {
            mModels = new List<ColladaModel>();
            mParticles = new Dictionary<BlendMode, List<Particle>>();
            mParticles.Add(BlendMode.Additive, new List<Particle>());
            mParticles.Add(BlendMode.AlphaBlend, new List<Particle>());
        }

        public void Add(ColladaModel model)
        {
            mModels.Add(model);
        }

        public void Add(Particle particle, BlendMode blendMode)
        {
            mParticles[blendMode].Add(particle);
        }

        public void Remove(ColladaModel model)
        {
            mModels.Remove(model);
        }

        /// <summary>
        /// A particle that isn't queued is no error: a dead particle asks to be removed on every
        /// frame that it is still updated.
        /// </summary>
        public void Remove(Particle particle)
        {
            foreach (List<Particle> particles in mParticles.Values)
                particles.Remove(particle);
        }

        public void Flush()
        {
            mModels.Clear();
            FlushParticles();
        }

        public void FlushParticles()
        {
            foreach (List<Particle> particles in mParticles.Values)
                particles.Clear();
        }

        public void Render()
        {
            for (int i = 0; i < mModels.Count; i++)
                mModels[i].Render();

            QuadRenderer.RenderAllNow();

            if (!Sparx.Visible)
                return;

            foreach (KeyValuePair<BlendMode, List<Particle>> pair in mParticles)
            {
                if (pair.Value.Count == 0)
                    continue;

                RenderState renderState = Ralnevan.Graphics.GraphicsDevice.RenderState;
                renderState.SourceBlend = Blend.SourceAlpha;
                renderState.DestinationBlend = (pair.Key == BlendMode.Additive) ? Blend.One : Blend.InverseSourceAlpha;

                for (int i = 0; i < pair.Value.Count; i++)
                    pair.Value[i].Render();

                QuadRenderer.RenderAllNow();
            }
        }
    }
}
