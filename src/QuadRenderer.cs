/*
 * Batches textured, rotated, colored quads that callers queue during a frame and draws them all at
 * once through the Billboard technique of the embedded Sprite.fx effect. RenderOnNextFrame only
 * records a Quad; RenderAllNow flattens every queued quad into one vertex and one index buffer,
 * uploads them, draws each run of neighbouring quads that share a texture with one call, and
 * empties the queue. The nested Quad class defines the 48-byte vertex layout and expands a quad
 * into four vertices that carry the same center, rotation and color, differing only in corner
 * offset and UV, so the final corner positions are not computed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen
{
    public static class QuadRenderer
    {
        private static Effect mSpriteEffect;
        private static VertexBuffer mVertexBuffer;
        private static IndexBuffer mIndexBuffer;
        private static VertexDeclaration mVertDec;
        /// <summary>
        /// Quads waiting for the next RenderAllNow, drawn in insertion order and cleared after each
        /// draw.
        /// </summary>
        private static List<Quad> mQuads;

        public static VertexDeclaration VertexDeclaration { get { return mVertDec; } }

        /// <summary>
        /// Runs on first use of the class, so the graphics device on Ralnevan must already exist by
        /// then.
        /// </summary>
        static QuadRenderer ()
        {
            mSpriteEffect = Shader.LoadEmbeddedFXFile ("Sprite.fx");
            mVertDec = new VertexDeclaration (Ralnevan.Graphics.GraphicsDevice, Quad.VertexElements);
            mQuads = new List<Quad> ();
        }

        public static void RenderOnNextFrame (ref Texture2D texture, Vector3 position, float width, float height, float rotation, Color color)
        {
            RenderOnNextFrame (ref texture, Vector2.Zero, Vector2.One, position, width, height, rotation, color);
        }

        public static void RenderOnNextFrame (ref Texture2D texture, Vector2 uvUpperLeft, Vector2 uvLowerRight, Vector3 position, float width, float height, float rotation, Color color) 
        {
            // Halved because template corners sit at ±1: a width of 10 becomes 5, putting corners
            // 5 units either side of the center for a full width of 10.
            width *= .5f;
            height *= .5f;

            // The Quad keeps the texture reference, so the texture must stay alive until
            // RenderAllNow draws it.
            mQuads.Add (new Quad (ref texture, uvUpperLeft, uvLowerRight, position, width, height, rotation, color));
        }

        internal static void RenderAllNow()
        {
            // Nothing queued: return early, leaving the previous buffers untouched.
            if (mQuads.Count == 0)
                return;

            Ralnevan.Graphics.GraphicsDevice.VertexDeclaration = mVertDec;

            //compile the vertice array.
            float[] verts = new float[mQuads.Count * Quad.SizeInBytesAllVerts() / sizeof (float)];
            // Each quad adds 4 vertices of 12 floats and 6 indices, so 3 quads give 144 floats and
            // 18 indices; 16-bit indices hold the highest vertex number 4n-1 only while n is at
            // most 16384 quads.
            ushort[] inds = new ushort[mQuads.Count * 6];

            int quadOffset = 0;
            int vertexCounter = 0;
            int indCounter = 0;
            for (int i=0; i<mQuads.Count; i++)
            {
                float[] raw_v = mQuads[i].GetRawVertexArray ();
                for (int v=0; v<raw_v.Length; v++)
                {
                    verts[vertexCounter++] = raw_v[v];
                }

                // quadOffset shifts the template indices by 4 per quad: the third quad (offset 2)
                // gets 8, 9, 10, 10, 11, 8.
                ushort[] raw_i = Quad.GetRawIndexArray (quadOffset);
                for (int v = 0; v < raw_i.Length; v++)
                {
                    inds[indCounter++] = raw_i[v];
                }

                quadOffset++;
            }

            //release the last batch's buffers before making this batch's
            if (mVertexBuffer != null)
                mVertexBuffer.Dispose ();
            if (mIndexBuffer != null)
                mIndexBuffer.Dispose ();

            // Fresh buffers sized exactly to this frame's quads, made after the previous ones were
            // disposed just above.
            mVertexBuffer = new VertexBuffer (Ralnevan.Graphics.GraphicsDevice, Quad.SizeInBytesAllVerts () * mQuads.Count, ResourceUsage.WriteOnly, ResourceManagementMode.Automatic);
            mVertexBuffer.SetData<float> (verts);

            mIndexBuffer = new IndexBuffer( Ralnevan.Graphics.GraphicsDevice, typeof(ushort), inds.Length, ResourceUsage.WriteOnly, ResourceManagementMode.Automatic);
            mIndexBuffer.SetData<ushort> (inds);


            //set globals
            mSpriteEffect.Parameters["xViewMat"].SetValue (Ralnevan.ViewMatrix);
            // View and projection come from Ralnevan's shared matrices, so a camera must set them
            // before this call.
            mSpriteEffect.Parameters["xProjMat"].SetValue (Ralnevan.ProjectionMatrix);
            // Billboard must be a technique in Sprite.fx, and xViewMat, xProjMat and xTexture must
            // be parameters in it.
            mSpriteEffect.CurrentTechnique = mSpriteEffect.Techniques["Billboard"];
            mSpriteEffect.CommitChanges ();
            mSpriteEffect.Begin ();

            List<EffectPass> passes = new List<EffectPass> ();
            for (int i = 0; i < mSpriteEffect.CurrentTechnique.Passes.Count; i++)
                passes.Add (mSpriteEffect.CurrentTechnique.Passes[i]);

            for (int i = 0; i < passes.Count; i++)
            {
                passes[i].Begin ();
                // The stride is one vertex, 48 bytes, matching the VertexElements layout.
                Ralnevan.Graphics.GraphicsDevice.Vertices[0].SetSource (mVertexBuffer, 0, Quad.SizeInBytesOneVert());
                Ralnevan.Graphics.GraphicsDevice.Indices = mIndexBuffer;

                //each run of quads that share a texture is drawn with that texture
                int count;
                // Walks the queue in runs: with textures A, A, B, A it draws first=0 count=2, then
                // first=2 count=1, then first=3 count=1, three calls in all.
                for (int first = 0; first < mQuads.Count; first += count)
                {
                    count = 1;
                    // Only adjacent quads are merged, so queuing quads grouped by texture gives
                    // fewer draw calls.
                    while (first + count < mQuads.Count && mQuads[first + count].Texture == mQuads[first].Texture)
                        count++;

                    mSpriteEffect.Parameters["xTexture"].SetValue (mQuads[first].Texture);
                    mSpriteEffect.CommitChanges ();
                    // For a run, vertices start at first*4 and span count*4, indices start at
                    // first*6, and there are two triangles per quad; the index buffer already
                    // holds absolute vertex numbers, so the base vertex stays 0.
                    Ralnevan.Graphics.GraphicsDevice.DrawIndexedPrimitives (PrimitiveType.TriangleList, 0, first * 4, count * 4, first * 6, count * 2);
                }
                passes[i].End ();
            }

            mSpriteEffect.End ();

            // Emptied so each queued quad is drawn in exactly one frame; callers must queue again
            // every frame.
            mQuads.Clear ();
        }

        /// <summary>
        /// One queued sprite: its texture, UV rectangle, center, rotation, half-extents and color.
        /// </summary>
        private class Quad
        {
            public Texture2D Texture;
            public Vector2 UVUpperLeft;
            public Vector2 UVLowerRight;

            public Vector3 Position;
            public float Rotation;
            public float Width;
            public float Height;
            public Color Color;

            public Quad (ref Texture2D texture, Vector2 uvUpperLeft, Vector2 uvLowerRight, Vector3 position, float width, float height, float rotation, Color color)
            {
                Texture = texture;
                UVUpperLeft = uvUpperLeft;
                UVLowerRight = uvLowerRight;
                Position = position;
                Rotation = rotation;
                Width = width;
                Height = height;
                Color = color;

                // The shared corner template is built lazily by the first Quad; GetRawVertexArray
                // and the static GetRawIndexArray depend on it, and RenderAllNow reaches them only
                // after its empty-queue return.
                if (mVerts == null)
                {
                    // Corners run counter-clockwise from lower left as seen with Y up; each
                    // corner's UV of 0 or 1 is later mapped onto the quad's UV rectangle.
                    mVerts = new VertexPositionTexture[]
                    {
                        new VertexPositionTexture (new Vector3 (-1, -1, 0), new Vector2 (0, 1)),
                        new VertexPositionTexture (new Vector3 (1, -1, 0), new Vector2 (1, 1)),
                        new VertexPositionTexture (new Vector3 (1, 1, 0), new Vector2 (1, 0)),
                        new VertexPositionTexture (new Vector3 (-1, 1, 0), new Vector2 (0, 0))
                    };
                    // Two triangles, 0-1-2 and 2-3-0, cover the square.
                    mInds = new ushort[] { 0, 1, 2, 2, 3, 0 };
                }
            }


            //Static
            static private VertexPositionTexture[] mVerts;
            static private ushort[] mInds;
            /// <summary>
            /// One 48-byte vertex: center at 0, rotation at 12 tagged Normal, corner offset at 16
            /// tagged PointSize, UV at 24 and color at 32; the offsets must match the float order
            /// in GetRawVertexArray and the semantics what Sprite.fx reads.
            /// </summary>
            static public VertexElement[] VertexElements
            {
                get
                {
                    return new VertexElement[]
                    {
                        new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                        new VertexElement(0, 12, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
                        new VertexElement(0, 16, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.PointSize, 0),
                        new VertexElement(0, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                        new VertexElement(0, 32, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Color, 0)
                    };
                }
            }

            static public int SizeInBytesAllVerts() { return SizeInBytesOneVert() * 4; }
            /// <summary>
            /// Twelve floats per vertex (3 center, 1 rotation, 2 offset, 2 UV, 4 color) make 48
            /// bytes, so a quad is 192.
            /// </summary>
            static public int SizeInBytesOneVert() { return 12  * sizeof (float); }
            public float[] GetRawVertexArray ()
            {
                int stepSize = 12;
                float[] verts = new float[stepSize * mVerts.Length];

                for (int i=0; i<mVerts.Length; i++)
                {
                    int offset = 0;
                    verts[i*stepSize + offset++] = Position.X;
                    verts[i * stepSize + offset++] = Position.Y;
                    verts[i * stepSize + offset++] = Position.Z;
                    verts[i * stepSize + offset++] = Rotation;
                    // Half-extent times template corner: with Width 5 and corner X of -1 the
                    // offset is -5.
                    verts[i * stepSize + offset++] = Width * mVerts[i].Position.X;
                    verts[i * stepSize + offset++] = Height * mVerts[i].Position.Y;
                    // Template UV 0 picks the upper-left value and 1 the lower-right, so the
                    // corner (-1,-1) with UV (0,1) gets (UVUpperLeft.X, UVLowerRight.Y).
                    verts[i * stepSize + offset++] = mVerts[i].TextureCoordinate.X == 0 ? UVUpperLeft.X : UVLowerRight.X;
                    verts[i * stepSize + offset++] = mVerts[i].TextureCoordinate.Y == 0 ? UVUpperLeft.Y : UVLowerRight.Y;
                    // Color bytes become 0 to 1 floats: 255 gives 1 and 128 about 0.502.
                    verts[i * stepSize + offset++] = Color.R / 255f;
                    verts[i * stepSize + offset++] = Color.G / 255f;
                    verts[i * stepSize + offset++] = Color.B / 255f;
                    verts[i * stepSize + offset++] = Color.A / 255f;
                }

                return verts;
            }
            static public ushort[] GetRawIndexArray (int quadOffset)
            {
                int indOffset = quadOffset * mVerts.Length;
                ushort[] inds = new ushort[6];
                inds[0] = (ushort)(mInds[0] + indOffset);
                inds[1] = (ushort)(mInds[1] + indOffset);
                inds[2] = (ushort)(mInds[2] + indOffset);
                inds[3] = (ushort)(mInds[3] + indOffset);
                inds[4] = (ushort)(mInds[4] + indOffset);
                inds[5] = (ushort)(mInds[5] + indOffset);

                return inds;
            }
        }
    }
}
