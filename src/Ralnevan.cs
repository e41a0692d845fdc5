/*
 * Holds the engine's global state in one static class: graphics and content handles, camera and
 * projection matrices, a directional light, frame timing and the render queue. Initialize must run
 * once before everything else, because it stores the graphics device manager, picks the shader
 * model, builds the projection and basis, and starts the camera and the Sparx particle system.
 * Each frame, Update records the elapsed time that particle entities read through ElapsedSeconds,
 * then updates the camera and Sparx. RenderToScreen sets a fixed render state and draws the queued
 * models and particles. The view and projection setters keep the cached inverse-view and
 * view-projection matrices in step.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using EvdeFen.Particles;

namespace EvdeFen
{
    public static class Ralnevan
    {
        private static GraphicsDeviceManager mGraphics;
        private static ContentManager mContent;
        private static ResourceContentManager mResContent;

        /// <summary>
        /// Built once in Initialize and only exposed for reading.
        /// </summary>
        private static Matrix mBasis;
        private static Matrix mWorldMatrix;
        private static Matrix mViewMatrix;
        private static Matrix mInvViewMatrix;
        private static Matrix mProjectionMatrix;
        /// <summary>
        /// A derived cache that only the ViewMatrix and ProjectionMatrix setters write, so
        /// assigning the view or projection fields directly would leave it stale.
        /// </summary>
        private static Matrix mViewProjectionMatrix;
        private static float mFieldOfView;
        private static float mAspectRatio;
        private static float mNearPlane;
        private static float mFarPlane;

        private static Camera mCamera;
        private static RenderQueue mRenderQueue;

        private static Vector3 mDirectionalLight;

        private static float mTotalMilliseconds;
        private static float mDT;

        private static int mShaderModel;

        #region Getters and Setters

        public static GraphicsDeviceManager Graphics { get { return mGraphics; } }
        public static ContentManager Content { get { return mContent; } }
        public static ResourceContentManager ResourceContent { get { return mResContent; } }

        public static Matrix Basis { get { return mBasis; } }
        public static Matrix WorldMatrix { get { return mWorldMatrix; } set { mWorldMatrix = value; } }
        public static Matrix ViewMatrix { 
            get { return mViewMatrix; } 
            set { 
                mViewMatrix = value;
                mInvViewMatrix = Matrix.Invert(mViewMatrix);
                // XNA uses row vectors, so the view comes before the projection in the product.
                mViewProjectionMatrix = mViewMatrix * mProjectionMatrix;
            } 
        }
        public static Matrix InvViewMatrix { get { return mInvViewMatrix; } }
        public static Matrix ViewProjectionMatrix { get { return mViewProjectionMatrix; } }
        
        public static Matrix ProjectionMatrix { 
            get { return mProjectionMatrix; } 
            set { 
                mProjectionMatrix = value;
                mViewProjectionMatrix = mViewMatrix * mProjectionMatrix;
            } 
        }
        
        /// <summary>
        /// Each of these four setters rebuilds the projection, and through the ProjectionMatrix
        /// setter the view-projection as well.
        /// </summary>
        public static float AspectRatio { get { return mAspectRatio; } set { mAspectRatio = value; RecalculateProjectionMatrix(); } }
        public static float NearPlane { get { return mNearPlane; } set { mNearPlane = value; RecalculateProjectionMatrix(); } }
        public static float FarPlane { get { return mFarPlane; } set { mFarPlane = value;  RecalculateProjectionMatrix();  } }
        public static float FieldOfView { get { return mFieldOfView; } set { mFieldOfView = value; RecalculateProjectionMatrix(); } }

        public static Camera Camera { get { return mCamera; } set { mCamera = value; } }

        /// <summary>
        /// Stored normalized, so only the direction that is given matters.
        /// </summary>
        public static Vector3 DirectionalLight { get { return mDirectionalLight; } set { mDirectionalLight = value; mDirectionalLight.Normalize(); } }


        public static float TotalMilliseconds { get { return mTotalMilliseconds; } }
        public static float TotalSeconds { get { return mTotalMilliseconds / 1000f; } }

        public static float ElapsedSeconds { get { return mDT; } }


        public static int ShaderModel { get { return mShaderModel; } }

        /// <summary>
        /// Both read the preferred back-buffer size from the manager that Initialize stores.
        /// </summary>
        public static int ScreenWidth { get { return mGraphics.PreferredBackBufferWidth; } }
        public static int ScreenHeight { get { return mGraphics.PreferredBackBufferHeight; } }

        internal static RenderQueue RenderQueue { get { return mRenderQueue; } }
        #endregion
        /// <summary>
        /// The camera and render queue are created before Initialize, so other code can use them
        /// before it runs.
        /// </summary>
        static Ralnevan()
        {
            mCamera = new Camera();
            mRenderQueue = new RenderQueue();
        }

        #region Engine Methods
        public static void Initialize(Game game, GraphicsDeviceManager graphics, ContentManager content,
                                      float fieldOfView, float nearPlane, float farPlane,
                                      Vector3 cameraPosition, Vector3 cameraTarget,
                                      int? particleBudget)
        {
            mGraphics = graphics;
            mContent = content;
            mResContent = new ResourceContentManager(game.Services, Resources.ResourceManager);

            // Takes the highest pixel shader major version that is at least 1, capped at 2; a
            // device below 1 makes Initialize throw before the projection and camera are set up.
            if (mGraphics.GraphicsDevice.GraphicsDeviceCapabilities.PixelShaderVersion.Major >= 2)
                mShaderModel = 2;
            else if (mGraphics.GraphicsDevice.GraphicsDeviceCapabilities.PixelShaderVersion.Major >= 1)
                mShaderModel = 1;
            else
                throw new Exception("Graphics Device does not seem to support Pixel Shader model 1.0");

            // Example: a 1280 by 720 back buffer gives 1280 / 720, about 1.78.
            mAspectRatio = (float)mGraphics.PreferredBackBufferWidth / mGraphics.PreferredBackBufferHeight;
            mFieldOfView = fieldOfView;
            mNearPlane = nearPlane;
            mFarPlane = farPlane;
            // The fields are assigned directly above and the projection is built once here, rather
            // than four times through the property setters.
            RecalculateProjectionMatrix();


            Vector3 zUp = Vector3.UnitY;
            Vector3 yDown = Vector3.UnitX;
            Vector3 xRight = Vector3.UnitZ;

            // The rows are UnitX, UnitZ and -UnitY, in that order, with no translation.
            mBasis = new Matrix(yDown.X, yDown.Y, yDown.Z, 0,
                                xRight.X, xRight.Y, xRight.Z, 0,
                                -zUp.X, -zUp.Y, -zUp.Z, 0,
                                0, 0, 0, 1);
            mWorldMatrix = Matrix.Identity;

            // This goes through the setter, so (1, 1, 10) is stored divided by its length of about
            // 10.1, roughly (0.099, 0.099, 0.990).
            DirectionalLight = new Vector3(1, 1, 10);

            mCamera.Initialize(cameraPosition, cameraTarget);

            // A null particleBudget passes int.MaxValue to Sparx.Initialize.
            Sparx.Initialize((particleBudget.HasValue ? particleBudget.Value : int.MaxValue), false);
        }

        public static void Update(float dT)
        {
            // Stored first so that ElapsedSeconds, which mortal entities and emissions read in
            // their Update, holds this frame's time during the calls below.
            mDT = dT;
            // Example: a 0.016-second frame adds 16 to the running total in milliseconds.
            mTotalMilliseconds += dT * 1000f;

            mCamera.Update();

            Sparx.Update();
        }

        // Calls the Ralnevan.Update(float dT)
        // Purely a helper method when using XNA GameTime structure and would like to pass it along.
        public static void Update(GameTime gameTime)
        {
            Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }   

        public static void RenderToScreen(bool clearBuffer)
        {
            // Clears color to white, depth to 1 and stencil to 0.
            if (clearBuffer)
                mGraphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.White, 1, 0);
            
            // The full state is set on every call so the queue starts from it whatever earlier
            // drawing changed: no culling, depth test and write on, standard source-alpha
            // blending, and an alpha test that drops fully transparent pixels.
            Graphics.GraphicsDevice.RenderState.CullMode = CullMode.None;
            Graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            Graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            Graphics.GraphicsDevice.RenderState.AlphaBlendOperation = BlendFunction.Add;
            Graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            Graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            Graphics.GraphicsDevice.RenderState.SeparateAlphaBlendEnabled = false;
            Graphics.GraphicsDevice.RenderState.AlphaTestEnable = true;
            Graphics.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.Greater;
            Graphics.GraphicsDevice.RenderState.ReferenceAlpha = 0;
            // Sampler 0 mirrors coordinates outside 0 to 1 and filters linearly.
            Graphics.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Mirror;
            Graphics.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Mirror;
            Graphics.GraphicsDevice.SamplerStates[0].MagFilter = TextureFilter.Linear;
            Graphics.GraphicsDevice.SamplerStates[0].MinFilter = TextureFilter.Linear;
            Graphics.GraphicsDevice.SamplerStates[0].MipFilter = TextureFilter.Linear;
            Graphics.GraphicsDevice.SamplerStates[0].MipMapLevelOfDetailBias = 0;
            Graphics.GraphicsDevice.SamplerStates[0].MaxMipLevel = 0;

            mRenderQueue.Render();
        }

        public static void AddRenderable(ColladaModel model)
        {
            mRenderQueue.Add(model);
        }

        /// <summary>
        /// Particles are queued with a blend mode; models need none.
        /// </summary>
        public static void AddRenderable(Particle particle, RenderQueue.BlendMode blendMode)
        {
            mRenderQueue.Add(particle, blendMode);
        }

        public static void RemoveRenderable(ColladaModel model)
        {
            mRenderQueue.Remove(model);
        }

        public static void RemoveRenderable(Particle particle)
        {
            mRenderQueue.Remove(particle);
        }

        public static void FlushRenderables()
        {
            mRenderQueue.Flush();
        }
        #endregion

        /// <summary>
        /// Goes through the ProjectionMatrix setter so the view-projection cache is rebuilt too.
        /// </summary>
        private static void RecalculateProjectionMatrix()
        {
            ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(mFieldOfView, mAspectRatio, mNearPlane, mFarPlane);
        }
    }
}
