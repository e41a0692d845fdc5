/*
 * Holds an object's world transform; Position reads and writes just its translation, so setting it
 * keeps any rotation and scale.
 */
using Microsoft.Xna.Framework;

namespace EvdeFen
{
    public class RalnevanObject
    {
        protected Matrix mTransform = Matrix.Identity;
        public Matrix Transform
        {
            get { return mTransform; }
            set { mTransform = value; }
        }
        public Vector3 Position
        {
            get { return mTransform.Translation; }
            set { mTransform.Translation = value; }
        }
        
    }
}
