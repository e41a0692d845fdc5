/*
 * Plays the game's part: Initialize sets up the engine, queues a COLLADA model and starts a
 * fountain of sparks; each frame Update and Draw hand on to the engine. After about three seconds
 * of frames it saves the fountain, loads it back, prints what Sparx counts and exits.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using EvdeFen.Particles;

namespace EvdeFen.Example
{
    public class ExampleGame : Game
    {
        private GraphicsDeviceManager mGraphics;
        private string mModelFile;
        private Emitter mFountain;

        public ExampleGame(string modelFile)
        {
            mGraphics = new GraphicsDeviceManager(this);
            mModelFile = modelFile;
        }

        protected override void Initialize()
        {
            Ralnevan.Initialize(this, mGraphics, Content, MathHelper.PiOver4, 1f, 1000f,
                                new Vector3(0, -60, 30), Vector3.Zero, 5000);

            Ralnevan.AddRenderable(new ColladaModel(mModelFile));

            mFountain = new Emitter("Fountain", Vector3.Zero, new Vector3(-0.2f, -0.2f, 1), new Vector3(0.2f, 0.2f, 1),
                                    20, 30, true, 0, 0.05f);
            Particle spark = new Particle(Vector3.Zero, 2, "Spark", 2, 2, 0);
            spark.SubscribeToModifier(new Modifier("Cooling", 2, 0, Color.White, new Color(255, 96, 0, 255),
                                                   1, 0.5f, 1, 0, 0, 3));
            mFountain.RegularEmissionType = spark;
            mFountain.SubscribeEmissionsToForce(new Directional("Gravity", 10, 0, new Vector3(0, 0, -1), 20));
            Sparx.AddEmitter(mFountain);
        }

        protected override void Update(GameTime gameTime)
        {
            Ralnevan.Update(gameTime);

            if (gameTime.TotalGameTime.TotalSeconds >= 3)
            {
                string effectFile = Path.Combine(StorageContainer.TitleLocation, "Fountain.xml");
                Sparx.SaveParticleEffect(effectFile, mFountain);
                Emitter loaded = Sparx.LoadParticleEffect(effectFile);

                Console.WriteLine("Particles: " + Sparx.ParticleCount + ", emitters: " + Sparx.EmitterCount);
                Console.WriteLine("Saved " + effectFile + " and loaded it back as " + loaded.Name);
                Exit();
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            Ralnevan.RenderToScreen(true);
        }
    }
}
