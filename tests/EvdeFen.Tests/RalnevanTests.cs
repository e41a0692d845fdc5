/*
 * Checks Ralnevan's camera, timing and projection state. Engine.Start runs Initialize with a π/4
 * field of view, planes 1 to 1000, and the camera at (0, −100, 50) looking at the origin with Z
 * up. Each test then changes one setting, calls Update where the view must be rebuilt, and
 * compares matrices to four decimal places.
 */
using System;
using Microsoft.Xna.Framework;
using EvdeFen.Particles;
using Xunit;

namespace EvdeFen.Tests
{
    public class RalnevanTests
    {
        [Fact]
        public void InitializeBuildsProjectionViewLightAndStartsSparx()
        {
            Engine.Start();

            // 800 by 600 is the back buffer size that the aspect ratio is taken from.
            Engine.Near(Matrix.CreatePerspectiveFieldOfView(Engine.FieldOfView, 800 / 600f, 1f, 1000f), Ralnevan.ProjectionMatrix);
            Engine.Near(Matrix.CreateLookAt(Engine.CameraPosition, Vector3.Zero, Vector3.UnitZ), Ralnevan.ViewMatrix);
            Engine.Near(Vector3.Normalize(new Vector3(1, 1, 10)), Ralnevan.DirectionalLight);
            // With no pixel shader version passed, the device's default capability gives shader
            // model 2.
            Assert.Equal(2, Ralnevan.ShaderModel);
            // A null budget means no limit, stored as int.MaxValue.
            Assert.Equal(int.MaxValue, Sparx.ParticleBudget);

            Engine.Start(500);
            Assert.Equal(500, Sparx.ParticleBudget);
        }

        [Fact]
        public void ShaderModelFollowsThePixelShaderVersion()
        {
            Engine.Start(null, new Version(1, 4));
            Assert.Equal(1, Ralnevan.ShaderModel);

            // Version 0.0 makes Start throw exactly System.Exception, which Assert.Throws requires
            // as the precise type.
            Assert.Throws<Exception>(() => Engine.Start(null, new Version(0, 0)));
        }

        [Fact]
        public void UpdateKeepsFrameTimeRunningTotalAndCameraView()
        {
            Engine.Start();
            float before = Ralnevan.TotalMilliseconds;

            Ralnevan.Update(0.25f);
            Assert.Equal(0.25f, Ralnevan.ElapsedSeconds);

            Ralnevan.Camera.Position = new Vector3(30, -40, 10);
            // The GameTime overload reads the fourth argument, the elapsed game time of 500 ms, as
            // the frame length.
            Ralnevan.Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.FromMilliseconds(500)));
            Assert.Equal(0.5f, Ralnevan.ElapsedSeconds);
            // The total adds both frames: 250 + 500 = 750 ms.
            Assert.Equal(before + 750f, Ralnevan.TotalMilliseconds, 2);
            // A camera moved between frames shows up in the view after the next Update.
            Engine.Near(Matrix.CreateLookAt(new Vector3(30, -40, 10), Vector3.Zero, Vector3.UnitZ), Ralnevan.ViewMatrix);
        }

        [Fact]
        public void ProjectionSettersRebuildProjectionAndViewProjection()
        {
            Engine.Start();

            Ralnevan.FieldOfView = 1f;
            Ralnevan.NearPlane = 2f;
            Ralnevan.FarPlane = 500f;
            Ralnevan.AspectRatio = 2f;

            Matrix projection = Matrix.CreatePerspectiveFieldOfView(1f, 2f, 2f, 500f);
            Engine.Near(projection, Ralnevan.ProjectionMatrix);
            // Each setter rebuilds the projection at once, with no Update needed. The product is
            // view then projection, the order XNA's row vectors use.
            Engine.Near(Ralnevan.ViewMatrix * projection, Ralnevan.ViewProjectionMatrix);

            Matrix view = Matrix.CreateLookAt(new Vector3(5, 5, 5), Vector3.Zero, Vector3.UnitZ);
            Ralnevan.ViewMatrix = view;
            // Assigning the view directly also refreshes its inverse and the view projection.
            Engine.Near(Matrix.Identity, view * Ralnevan.InvViewMatrix);
            Engine.Near(view * projection, Ralnevan.ViewProjectionMatrix);
        }

        [Fact]
        public void CameraFollowsTargetObjectAndDirection()
        {
            Engine.Start();
            Engine.Near(Vector3.Normalize(-Engine.CameraPosition), Ralnevan.Camera.Forward);
            RalnevanObject target = new RalnevanObject();
            target.Position = new Vector3(10, 20, 0);

            Ralnevan.Camera.TargetObject = target;
            Ralnevan.Update(0.1f);
            // With a target set, each Update aims the view at the target's position and sets
            // Forward to match.
            Engine.Near(Matrix.CreateLookAt(Engine.CameraPosition, target.Position, Vector3.UnitZ), Ralnevan.ViewMatrix);
            Engine.Near(Vector3.Normalize(target.Position - Engine.CameraPosition), Ralnevan.Camera.Forward);

            target.Position = new Vector3(-5, 0, 3);
            Ralnevan.Update(0.1f);
            Engine.Near(Matrix.CreateLookAt(Engine.CameraPosition, target.Position, Vector3.UnitZ), Ralnevan.ViewMatrix);

            Ralnevan.Camera.Forward = new Vector3(0, 2, 0);
            Ralnevan.Update(0.1f);
            // A forward direction set later takes over from the target. Its length of 2 makes no
            // difference, since the look point is one unit along +Y.
            Engine.Near(Matrix.CreateLookAt(Engine.CameraPosition, Engine.CameraPosition + Vector3.UnitY, Vector3.UnitZ), Ralnevan.ViewMatrix);

            // A new camera with nothing to look at leaves the view as it was.
            Matrix view = Ralnevan.ViewMatrix;
            Ralnevan.Camera = new Camera();
            Ralnevan.Update(0.1f);
            Engine.Near(view, Ralnevan.ViewMatrix);
        }

        [Fact]
        public void SetToScreenSpaceProjectsOverTheBackBuffer()
        {
            Engine.Start();

            Ralnevan.Camera.SetToScreenSpace();
            Ralnevan.Update(0.1f);

            // Screen space is an orthographic box over the 800 by 600 buffer, with y from −600 to
            // 0 and depth 0 to 1. It is viewed from the origin along +Z with −Y as up.
            Engine.Near(Matrix.CreateOrthographicOffCenter(0, 800, -600, 0, 0, 1), Ralnevan.ProjectionMatrix);
            Engine.Near(Matrix.CreateLookAt(Vector3.Zero, Vector3.UnitZ, -Vector3.UnitY), Ralnevan.ViewMatrix);
        }
    }
}
