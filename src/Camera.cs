/*
 * Keeps a camera position, an up vector and one of three aim modes (a fixed point, a direction, or
 * an object to follow), and turns them into the shared view matrix on Ralnevan. Setting any aim
 * mode through its property clears the other two, so Update, which checks them in the order point,
 * direction, object, normally finds just one. Initialize builds a view at once; SetToScreenSpace
 * changes the projection and the camera state but leaves the view to the next Update, which must
 * also run each frame when following an object.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen
{
    public class Camera
    {
        //PROTECTED
        protected Vector3 mPosition;
        /// <summary>
        /// At most one of these three aim fields is meant to be set; the property setters keep this
        /// by nulling the other two.
        /// </summary>
        protected Nullable<Vector3> mTargetPoint;
        protected Nullable<Vector3> mDirection;
        protected RalnevanObject mTargetObject;

        protected Vector3 mUpVector;
        /// <summary>
        /// Normalized copy of mDirection, filled only by the Forward setter and returned by the
        /// getter while mDirection is set.
        /// </summary>
        protected Vector3 mForwardVector;

        public Vector3 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }
        public float X
        {
            get { return mPosition.X; }
            set { mPosition.X = value; }
        }
        public float Y
        {
            get { return mPosition.Y; }
            set { mPosition.Y = value; }
        }
        public float Z
        {
            get { return mPosition.Z; }
            set { mPosition.Z = value; }
        }
        public Vector3 TargetPoint
        {
            // Only valid while a point is the aim; after TargetObject or Forward clears it, this
            // cast throws InvalidOperationException.
            get { return (Vector3)mTargetPoint; }
            set 
            { 
                mTargetPoint = value;
                mDirection = null;
                mTargetObject = null;
            }
        }
        public RalnevanObject TargetObject
        {
            get { return mTargetObject; }
            set
            {
                mTargetObject = value;
                mTargetPoint = null;
                mDirection = null;
            }
        }
        public Vector3 Up
        {
            get { return mUpVector; }
            set
            {
                mUpVector = value;
                mUpVector.Normalize ();
            }
        }
        public Vector3 Forward
        {
            get
            {
                // Direction mode returns its stored unit vector, while point and object modes
                // compute one from the current position, so their result follows camera moves;
                // with no aim set the result is Vector3.Zero.
                if (mDirection != null) return mForwardVector;
                else if (mTargetPoint != null) return Vector3.Normalize ((Vector3)mTargetPoint - mPosition);
                else if (mTargetObject != null) return Vector3.Normalize (mTargetObject.Position - mPosition);
                return Vector3.Zero;
            }
            set
            {
                mDirection = value;
                mForwardVector = Vector3.Normalize (value);
                mTargetObject = null;
                mTargetPoint = null;
            }
        }

        //FUNCTIONS
        public void SetToScreenSpace()
        {
            // A pixel-sized orthographic volume: on an 800x600 back buffer X spans 0 to 800 and Y
            // spans -600 to 0, with depth 0 to 1.
            Ralnevan.ProjectionMatrix = Matrix.CreateOrthographicOffCenter (0, Ralnevan.Graphics.PreferredBackBufferWidth, -Ralnevan.Graphics.PreferredBackBufferHeight, 0, 0, 1);
            mPosition = new Vector3 (0, 0, 0);
            // With up at -Y and forward at +Z the view flips Y, so world Y grows downward like
            // screen pixels: the point (800, 600) lands in the lower right corner.
            mUpVector = new Vector3 (0, -1, 0);
            Forward = new Vector3 (0, 0, 1);
        }


        public Camera ()
        {
            // Z is up by default, so Initialize and Update build a Z-up view until Up is changed.
            mUpVector = Vector3.UnitZ;
        }

        public void Initialize (Vector3 position, Vector3 target)
        {
            mPosition = position;
            TargetPoint = target;
            
            // Built right away so the view is valid before the first Update.
            Ralnevan.ViewMatrix = Matrix.CreateLookAt (mPosition, (Vector3)mTargetPoint, mUpVector);
        }

        public void Update ()
        {
            Vector3 look;
            if (mTargetPoint.HasValue)
            {
                look = mTargetPoint.Value;
            }
            else if (mDirection.HasValue)
            {
                // The direction is added to the position to form a look-at point, so only its
                // direction matters, not its length.
                look = mPosition + mDirection.Value;
            }
            else if (mTargetObject != null)
            {
                look = mTargetObject.Position;
            }
            else
            {
                //nothing to look at yet: the view stays as it is
                return;
            }

            Ralnevan.ViewMatrix = Matrix.CreateLookAt (mPosition, look, mUpVector);
        }
    }
}
