/*
 * Describes a particle's image as a UV rectangle on one shared sprite sheet. Every constructor
 * first makes sure the static sheet texture and the table of named rectangles exist, loading them
 * on first use. It then either looks a name up in that table or takes explicit corners.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen.Particles
{
    public class ParticleSprite
    {
        /// <summary>
        /// Shared by all sprites; stays null until a constructor finds the embedded resource set.
        /// </summary>
        public static Texture2D SpriteSheet;

        /// <summary>
        /// Each entry holds the upper-left U and V in X and Y and the lower-right U and V in Z and
        /// W, as fractions of the sheet.
        /// </summary>
        private static Dictionary<string, Vector4> mImageCoords;
        private Vector2 mUVUpperLeft;
        private Vector2 mUVLowerRight;

        public static Dictionary<string, Vector4> ImageCoords { get { return mImageCoords; } }
        public Vector2 UVUpperLeft { get { return mUVUpperLeft; } set { mUVUpperLeft = value; } }
        public Vector2 UVLowerRight { get { return mUVLowerRight; } set { mUVLowerRight = value; } }


        public ParticleSprite() : this("CrispDot") { }

        public ParticleSprite(string imageName)
        {
            PopulateImages();

            // An unknown name makes the dictionary throw KeyNotFoundException.
            mUVUpperLeft = new Vector2(mImageCoords[imageName].X, mImageCoords[imageName].Y);
            mUVLowerRight = new Vector2(mImageCoords[imageName].Z, mImageCoords[imageName].W);
        }

        public ParticleSprite(Vector2 uvUpperLeft, Vector2 uvLowerRight)
        {
            PopulateImages();

            mUVUpperLeft = uvUpperLeft;
            mUVLowerRight = uvLowerRight;
        }

        private static void PopulateImages()
        {
            if (SpriteSheet == null)
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                foreach (var resourceName in assembly.GetManifestResourceNames())
                {
                    // The sheet loads only when the assembly embeds this resource set; otherwise
                    // SpriteSheet stays null and each later construction tries again.
                    if (resourceName == "EvdeFen.Resources.resources")
                    {
                        SpriteSheet = Ralnevan.ResourceContent.Load<Texture2D>("ParticleSpritesSTD");
                    }
                }
            }            

            if (mImageCoords == null)
            {
                // Filled only once, so later calls skip this block and keep any rectangles added
                // through ImageCoords.
                mImageCoords = new Dictionary<string, Vector4>();

                mImageCoords.Add("CrispDot", new Vector4(0f, 0f, 0.1f, 0.1f));
                mImageCoords.Add("FuzzyGreyDot", new Vector4(0.1f, 0.05f, 0.15f, 0.1f));
                mImageCoords.Add("Blast1", new Vector4(0.2f, 0.1f, 0.3f, 0.2f));
                mImageCoords.Add("FuzzyBlast", new Vector4(0.1f, 0, 0.15f, 0.05f));
                mImageCoords.Add("Spark", new Vector4(0.1f, 0.1f, 0.2f, 0.2f));
                mImageCoords.Add("Squiggle", new Vector4(0.15f, 0, 0.2f, 0.1f));
                mImageCoords.Add("Star", new Vector4(0, 0.1f, 0.1f, 0.2f));
                mImageCoords.Add("Puff", new Vector4(0.2f, 0, 0.3f, 0.1f));
                mImageCoords.Add("Meteorite", new Vector4(0.0f, 0.2f, 0.2f, 0.4f));
            }
        }
    }
}
