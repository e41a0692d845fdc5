/*
 * Loads a COLLADA 1.4 model (.dae): its images as textures, a Material for each of its effects,
 * and each mesh's <triangles> as a group of a vertex buffer, an index buffer, a vertex declaration
 * and a Shader. Render, called by the render queue, draws every group with the model's transform
 * on top of the engine's basis, which turns the file's Y-up into the engine's Z-up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen
{
    public class ColladaModel : RalnevanObject, IDisposable
    {
        private List<Material> mMaterials;
        private List<TriangleGroup> mGroups;

        public ColladaModel(string fileName)
        {
            mMaterials = new List<Material>();
            mGroups = new List<TriangleGroup>();

            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));

            // Image paths are relative to the .dae's folder; a missing image file throws.
            Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
            foreach (XmlNode image in document.GetElementsByTagName("image"))
            {
                string path = Path.Combine(folder, XmlHelper.GetChildNode(image, "init_from").InnerText);
                textures.Add(XmlHelper.GetXmlAttribute(image, "id"), Texture2D.FromFile(Ralnevan.Graphics.GraphicsDevice, path));
            }

            Dictionary<string, XmlNode> effects = IndexById(document, "effect");
            Dictionary<string, Material> materials = new Dictionary<string, Material>();
            foreach (XmlNode materialNode in document.GetElementsByTagName("material"))
            {
                string effectUrl = XmlHelper.GetXmlAttribute(XmlHelper.GetChildNode(materialNode, "instance_effect"), "url");
                Material material = new Material(effects[effectUrl.Substring(1)], textures);
                materials.Add(XmlHelper.GetXmlAttribute(materialNode, "id"), material);
                mMaterials.Add(material);
            }

            // The visual scene binds each <triangles> element's material symbol to a material.
            Dictionary<string, string> symbols = new Dictionary<string, string>();
            foreach (XmlNode instance in document.GetElementsByTagName("instance_material"))
                symbols[XmlHelper.GetXmlAttribute(instance, "symbol")] = XmlHelper.GetXmlAttribute(instance, "target").Substring(1);

            Dictionary<string, XmlNode> sources = IndexById(document, "source");
            Dictionary<string, XmlNode> vertices = IndexById(document, "vertices");
            foreach (XmlNode triangles in document.GetElementsByTagName("triangles"))
            {
                Material material = materials[symbols[XmlHelper.GetXmlAttribute(triangles, "material")]];
                mGroups.Add(LoadTriangles(triangles, sources, vertices, material));
            }
        }

        internal void Render()
        {
            GraphicsDevice device = Ralnevan.Graphics.GraphicsDevice;
            Ralnevan.WorldMatrix = Ralnevan.Basis * mTransform;

            for (int g = 0; g < mGroups.Count; g++)
            {
                TriangleGroup group = mGroups[g];
                device.VertexDeclaration = group.VertexDeclaration;
                device.Vertices[0].SetSource(group.VertexBuffer, 0, group.VertexSize);
                device.Indices = group.IndexBuffer;

                // Reading the passes feeds the shader's parameters and picks its technique.
                List<EffectPass> passes = group.Shader.EffectPasses;
                group.Shader.Begin();
                for (int i = 0; i < passes.Count; i++)
                {
                    passes[i].Begin();
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, group.VertexCount, 0, group.TriangleCount);
                    passes[i].End();
                }
                group.Shader.End();
            }
        }

        /// <summary>
        /// Releases the materials (with their textures), the shaders and the buffers.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < mMaterials.Count; i++)
                mMaterials[i].Dispose();

            for (int g = 0; g < mGroups.Count; g++)
            {
                mGroups[g].Shader.Dispose();
                mGroups[g].VertexBuffer.Dispose();
                mGroups[g].IndexBuffer.Dispose();
                mGroups[g].VertexDeclaration.Dispose();
            }
        }

        private static Dictionary<string, XmlNode> IndexById(XmlDocument document, string tagName)
        {
            Dictionary<string, XmlNode> nodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode node in document.GetElementsByTagName(tagName))
            {
                string id = XmlHelper.GetXmlAttribute(node, "id");
                if (id != null)
                    nodes[id] = node;
            }
            return nodes;
        }

        /// <summary>
        /// Reads the corners of a <triangles> element into vertices, reusing the index of an
        /// earlier corner that is nearly equal, and builds the group's buffers and shader.
        /// </summary>
        private static TriangleGroup LoadTriangles(XmlNode triangles, Dictionary<string, XmlNode> sources,
                                                   Dictionary<string, XmlNode> vertices, Material material)
        {
            // Each input by semantic: its source's numbers, the accessor's stride and its offset
            // in a corner of <p>. VERTEX stands for the POSITION source of <vertices>.
            Dictionary<string, Input> inputs = new Dictionary<string, Input>();
            int cornerSize = 0;
            foreach (XmlNode node in triangles.ChildNodes)
            {
                if (node.Name != "input")
                    continue;

                string semantic = XmlHelper.GetXmlAttribute(node, "semantic");
                string sourceId = XmlHelper.GetXmlAttribute(node, "source").Substring(1);
                if (semantic == "VERTEX")
                {
                    foreach (XmlNode vertexInput in vertices[sourceId].ChildNodes)
                    {
                        if (XmlHelper.GetXmlAttribute(vertexInput, "semantic") == "POSITION")
                            sourceId = XmlHelper.GetXmlAttribute(vertexInput, "source").Substring(1);
                    }
                    semantic = "POSITION";
                }

                Input input = new Input();
                input.Offset = int.Parse(XmlHelper.GetXmlAttribute(node, "offset"));
                cornerSize = Math.Max(cornerSize, input.Offset + 1);
                if (inputs.ContainsKey(semantic))
                    continue;

                XmlNode source = sources[sourceId];
                XmlNode accessor = XmlHelper.GetChildNode(XmlHelper.GetChildNode(source, "technique_common"), "accessor");
                input.Data = StringHelper.ConvertStringToFloatArray(XmlHelper.GetChildNode(source, "float_array").InnerText);
                input.Stride = int.Parse(XmlHelper.GetXmlAttribute(accessor, "stride"));
                inputs.Add(semantic, input);
            }

            float[] p = StringHelper.ConvertStringToFloatArray(XmlHelper.GetChildNode(triangles, "p").InnerText);
            int cornerCount = p.Length / cornerSize;

            List<ColladaVertex> groupVertices = new List<ColladaVertex>();
            List<int> indices = new List<int>();
            for (int first = 0; first + 2 < cornerCount; first += 3)
            {
                Vector3[] positions = new Vector3[3];
                Vector2[] uvs = new Vector2[3];
                for (int i = 0; i < 3; i++)
                {
                    positions[i] = inputs["POSITION"].ReadVector3(p, first + i, cornerSize);
                    // V is turned to 1 - V, as Direct3D reads textures from the top.
                    Vector3 uvw = inputs["TEXCOORD"].ReadVector3(p, first + i, cornerSize);
                    uvs[i] = new Vector2(uvw.X, 1 - uvw.Y);
                }

                Vector3 triangleTangent = TriangleTangent(positions, uvs);
                for (int i = 0; i < 3; i++)
                {
                    Vector3? normal = null;
                    if (inputs.ContainsKey("NORMAL"))
                        normal = inputs["NORMAL"].ReadVector3(p, first + i, cornerSize);
                    Vector3 tangent = triangleTangent;
                    if (inputs.ContainsKey("TEXTANGENT"))
                        tangent = inputs["TEXTANGENT"].ReadVector3(p, first + i, cornerSize);

                    ColladaVertex vertex = new ColladaVertex(positions[i], normal, uvs[i], tangent, null, null);
                    int index = groupVertices.FindIndex(delegate(ColladaVertex other) { return ColladaVertex.NearlyEquals(other, vertex); });
                    if (index == -1)
                    {
                        index = groupVertices.Count;
                        groupVertices.Add(vertex);
                    }
                    indices.Add(index);
                }
            }

            GraphicsDevice device = Ralnevan.Graphics.GraphicsDevice;
            TriangleGroup group = new TriangleGroup();
            group.VertexBuffer = ColladaVertex.GenerateVertexBuffer(groupVertices);
            group.VertexBuffer.SetData<float>(ColladaVertex.GetRawArray(groupVertices));
            group.IndexBuffer = new IndexBuffer(device, typeof(int), indices.Count, ResourceUsage.WriteOnly, ResourceManagementMode.Automatic);
            group.IndexBuffer.SetData<int>(indices.ToArray());
            group.VertexDeclaration = ColladaVertex.GenerateVertexDeclaration(groupVertices);
            group.VertexSize = groupVertices[0].SizeInBytes;
            group.VertexCount = groupVertices.Count;
            group.TriangleCount = indices.Count / 3;
            group.Shader = new Shader(ref material);
            return group;
        }

        /// <summary>
        /// The direction in which U grows across the triangle, for a file that has no TEXTANGENT.
        /// </summary>
        private static Vector3 TriangleTangent(Vector3[] positions, Vector2[] uvs)
        {
            Vector3 edge1 = positions[1] - positions[0];
            Vector3 edge2 = positions[2] - positions[0];
            float du1 = uvs[1].X - uvs[0].X, dv1 = uvs[1].Y - uvs[0].Y;
            float du2 = uvs[2].X - uvs[0].X, dv2 = uvs[2].Y - uvs[0].Y;

            Vector3 tangent = edge1 * dv2 - edge2 * dv1;
            if (du1 * dv2 - du2 * dv1 < 0)
                tangent = -tangent;

            return (tangent == Vector3.Zero) ? Vector3.UnitX : Vector3.Normalize(tangent);
        }

        private class Input
        {
            public float[] Data;
            public int Stride;
            public int Offset;

            /// <summary>
            /// The first three numbers of this input's element at the given corner; a two-number
            /// element (a UV) leaves Z at zero.
            /// </summary>
            public Vector3 ReadVector3(float[] p, int corner, int cornerSize)
            {
                int at = (int)p[corner * cornerSize + Offset] * Stride;
                return new Vector3(Data[at], Data[at + 1], (Stride > 2) ? Data[at + 2] : 0);
            }
        }

        private class TriangleGroup
        {
            public VertexBuffer VertexBuffer;
            public IndexBuffer IndexBuffer;
            public VertexDeclaration VertexDeclaration;
            public Shader Shader;
            public int VertexSize;
            public int VertexCount;
            public int TriangleCount;
        }
    }
}
