/*
 * Holds one vertex of an imported mesh as a set of optional components and turns a list of such
 * vertices into what the XNA graphics device needs: a flat float array, a vertex element layout, a
 * declaration and a sized buffer. Every list-level method reads its layout from the first vertex,
 * so all vertices in one list must carry the same components. GetRawArray writes floats in the
 * order position, blend weights, blend indices, UV, normal, tangent. The element offsets in
 * DynamicallyGenerateVertexElements assume that same order, so the two must change together.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen
{
    class ColladaVertex
    {
        #region Fields
        /// <summary>
        /// Each component is optional. Null means the vertex lacks it, which drops it from
        /// SizeInBytes and the raw array and decides which layout is chosen.
        /// </summary>
        Vector3? mPosition;
        Vector3? mNormal;
        Vector2? mUV;
        Vector3? mTangent;
        Vector3? mBlendWeights;
        Vector3? mBlendIndices;
        #endregion

        #region Static Methods
        /// <summary>
        /// Position must match exactly: two nulls count as equal, one null does not. UV, normal and
        /// tangent are compared only when both vertices have them, within 0.001 per UV axis and 0.1
        /// in vector distance for normals and tangents. Blend weights and indices are not compared.
        /// Example: UVs (0.5, 0.5) and (0.5005, 0.5) differ by 0.0005 and still count as equal.
        /// </summary>
        public static bool NearlyEquals(ColladaVertex a, ColladaVertex b)
        {
            if (a.mPosition != b.mPosition) return false;
            if (a.mUV != null && b.mUV != null)
                if (Math.Abs(a.mUV.Value.X - b.mUV.Value.X) > 0.001f ||
                    Math.Abs(a.mUV.Value.Y - b.mUV.Value.Y) > 0.001f) return false;
            if (a.mNormal != null && b.mNormal != null)
                if ((a.mNormal.Value - b.mNormal.Value).Length() > 0.1f) return false;
            if (a.mTangent != null && b.mTangent != null)
                if ((a.mTangent.Value - b.mTangent.Value).Length() > 0.1f) return false;
            return true;
        }
        /// <summary>
        /// Size is the first vertex's stride times the count; for example, 100 vertices with all
        /// six components take 68 * 100 = 6800 bytes. An empty list throws on vertices[0].
        /// </summary>
        public static VertexBuffer GenerateVertexBuffer(List<ColladaVertex> vertices)
        {
            VertexBuffer returnVal = new VertexBuffer(
                Ralnevan.Graphics.GraphicsDevice, 
                vertices[0].SizeInBytes * vertices.Count,
                ResourceUsage.WriteOnly,
                ResourceManagementMode.Automatic);
            return returnVal;
        }
        public static float[] GetRawArray(List<ColladaVertex> vertices)
        {
            // Stride in floats, taken from the first vertex: 17 with all components, or 11 without
            // the blend pair.
            int floatsPerVertex = vertices[0].SizeInBytes / 4;
            float[] returnVal = new float[floatsPerVertex * vertices.Count];
            for (int i = 0; i < vertices.Count; i++)
            {
                ColladaVertex v = vertices[i];
                // currIdx walks the slots inside one vertex, so absent components close up instead
                // of leaving gaps.
                int currIdx = 0;
                if (v.mPosition != null)
                {
                    returnVal[i * floatsPerVertex + currIdx++] = v.mPosition.Value.X;
                    returnVal[i * floatsPerVertex + currIdx++] = v.mPosition.Value.Y;
                    returnVal[i * floatsPerVertex + currIdx++] = v.mPosition.Value.Z;
                }
                if (v.mBlendWeights != null)
                {
                    returnVal[i * floatsPerVertex + currIdx++] = v.mBlendWeights.Value.X;
                    returnVal[i * floatsPerVertex + currIdx++] = v.mBlendWeights.Value.Y;
                    returnVal[i * floatsPerVertex + currIdx++] = v.mBlendWeights.Value.Z;
                }
                if (v.mBlendIndices != null)
                {
                    returnVal[i * floatsPerVertex + currIdx++] = v.mBlendIndices.Value.X;
                    returnVal[i * floatsPerVertex + currIdx++] = v.mBlendIndices.Value.Y;
                    returnVal[i * floatsPerVertex + currIdx++] = v.mBlendIndices.Value.Z;
                }
                // With no blend data, UV lands right after position, at float 3 (byte 12), which
                // matches the second layout's offsets.
                if (v.mUV != null)
                {
                    returnVal[i * floatsPerVertex + currIdx++] = v.mUV.Value.X;
                    returnVal[i * floatsPerVertex + currIdx++] = v.mUV.Value.Y;
                }
                if (v.mNormal != null)
                {
                    returnVal[i * floatsPerVertex + currIdx++] = v.mNormal.Value.X;
                    returnVal[i * floatsPerVertex + currIdx++] = v.mNormal.Value.Y;
                    returnVal[i * floatsPerVertex + currIdx++] = v.mNormal.Value.Z;
                }
                if (v.mTangent != null)
                {
                    returnVal[i * floatsPerVertex + currIdx++] = v.mTangent.Value.X;
                    returnVal[i * floatsPerVertex + currIdx++] = v.mTangent.Value.Y;
                    returnVal[i * floatsPerVertex + currIdx++] = v.mTangent.Value.Z;
                }
            }
            return returnVal;
        }
        public static VertexElement[] GenerateVertexElements(List<ColladaVertex> vertices)
        {
            return DynamicallyGenerateVertexElements(vertices);
        }
        public static VertexDeclaration GenerateVertexDeclaration(List<ColladaVertex> vertices)
        {
            return new VertexDeclaration(Ralnevan.Graphics.GraphicsDevice, 
                DynamicallyGenerateVertexElements(vertices));
        }
        /// <summary>
        /// Picks a fixed layout from the components of the first vertex, and recognises only two
        /// sets: all six, or all but the blend pair. Any other set fails the debug assertion and
        /// yields null, which GenerateVertexDeclaration passes straight on.
        /// </summary>
        private static VertexElement[] DynamicallyGenerateVertexElements(List<ColladaVertex> vertices)
        {
            VertexElement[] returnVal = null;
            ColladaVertex v = vertices[0];
            if (v.mPosition != null && v.mNormal != null && v.mUV != null && v.mTangent != null &&
                v.mBlendWeights != null && v.mBlendIndices != null)
            {
                // Offsets are running byte totals: 12 bytes per Vector3 and 8 for the Vector2. UV
                // starts at 36 and ends at 44, where the normal begins, giving a 68-byte stride.
                VertexElement[] ve = {
                    new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                    new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.BlendWeight, 0),
                    new VertexElement(0, 24, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.BlendIndices, 0),
                    new VertexElement(0, 36, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                    new VertexElement(0, 44, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
                    new VertexElement(0, 56, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Tangent, 0)
                };
                returnVal = ve;
            }
            else if (v.mPosition != null && v.mNormal != null && v.mUV != null && v.mTangent != null &&
                v.mBlendWeights == null && v.mBlendIndices == null)
            {
                // Same order without blend data: position at bytes 0-11, UV 12-19, normal 20-31,
                // tangent 32-43, 44 bytes in all.
                VertexElement[] ve = {
                    new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                    new VertexElement(0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                    new VertexElement(0, 20, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
                    new VertexElement(0, 32, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Tangent, 0),
                };
                returnVal = ve;
            }
            else
            {
                System.Diagnostics.Debug.Assert(false, "Unsupported Vertex Delcaration Type in DynamicallyGenerateVertexElements!");
                return null;
            }
            return returnVal;
        }
        #endregion

        #region Constructors
        public ColladaVertex(Vector3? position, Vector3? normal, Vector2? uv, Vector3? tangent,
            Vector3? blendWeights, Vector3? blendIndices)
        {
            mPosition = position;
            mNormal = normal;
            mUV = uv;
            mTangent = tangent;
            mBlendWeights = blendWeights;
            mBlendIndices = blendIndices;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Four bytes per float times the floats of the present components; for example, position,
        /// UV, normal and tangent give 4 * (3 + 2 + 3 + 3) = 44.
        /// </summary>
        public int SizeInBytes
        {
            get
            {
                return 4 * ((mPosition != null ? 3 : 0) + 
                    (mNormal != null ? 3 : 0) + 
                    (mUV != null ? 2 : 0) + 
                    (mTangent != null ? 3 : 0) +
                    (mBlendWeights != null ? 3 : 0) +
                    (mBlendIndices != null ? 3 : 0));
            }
        }
        #endregion
    }
}
