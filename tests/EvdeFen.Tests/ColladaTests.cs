/*
 * Runs the COLLADA path against the XNA stubs: a one-quad document is written to a temporary
 * folder, loaded as a ColladaModel, drawn through Ralnevan and Engine, and its vertex and index
 * data read back. Other tests build a Material from the effect element alone to check color
 * parsing and the surface-sampler chain, flip its map switches, and wrap it in a Shader to check
 * the technique and the effect parameters. Effect and Quad both carry a {0} slot for the diffuse
 * element, so each goes through string.Format before use.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace EvdeFen.Tests
{
    public class ColladaTests
    {
        /// <summary>
        /// Its texture chain runs from sampler samp to surface surf to image img, so the material
        /// test expects a texture naming samp to reach the texture keyed img.
        /// </summary>
        private const string Effect =
            "<effect id='fx'><profile_COMMON>" +
            "<newparam sid='surf'><surface type='2D'><init_from>img</init_from></surface></newparam>" +
            "<newparam sid='samp'><sampler2D><source>surf</source></sampler2D></newparam>" +
            "<technique sid='common'><lambert>" +
            "<emission><color>0 0.5 0 1</color></emission><ambient><color>0.2 0.4 0.6</color></ambient>" +
            "<diffuse>{0}</diffuse></lambert></technique></profile_COMMON></effect>";

        /// <summary>
        /// Each corner in p is a vertex, normal, texcoord index triple, giving triangles 0,1,2 and
        /// 0,2,3 with one shared normal; symbol sym binds to mat, then to fx, which pulls quad.png.
        /// </summary>
        private const string Quad =
            "<COLLADA xmlns='http://www.collada.org/2005/11/COLLADASchema' version='1.4.1'>" +
            "<library_images><image id='img'><init_from>quad.png</init_from></image></library_images>" +
            "<library_effects>" + Effect + "</library_effects>" +
            "<library_materials><material id='mat'><instance_effect url='#fx'/></material></library_materials>" +
            "<library_geometries><geometry id='g'><mesh>" +
            "<source id='pos'><float_array id='pa' count='12'>0 0 0 1 0 0 1 1 0 0 1 0</float_array>" +
            "<technique_common><accessor source='#pa' count='4' stride='3'/></technique_common></source>" +
            "<source id='nrm'><float_array id='na' count='3'>0 0 1</float_array>" +
            "<technique_common><accessor source='#na' count='1' stride='3'/></technique_common></source>" +
            "<source id='uv'><float_array id='ua' count='8'>0 0 1 0 1 0.25 0 0.25</float_array>" +
            "<technique_common><accessor source='#ua' count='4' stride='2'/></technique_common></source>" +
            "<vertices id='v'><input semantic='POSITION' source='#pos'/></vertices>" +
            "<triangles material='sym' count='2'><input semantic='VERTEX' source='#v' offset='0'/>" +
            "<input semantic='NORMAL' source='#nrm' offset='1'/><input semantic='TEXCOORD' source='#uv' offset='2' set='0'/>" +
            "<p>0 0 0 1 0 1 2 0 2 0 0 0 2 0 2 3 0 3</p></triangles></mesh></geometry></library_geometries>" +
            "<library_visual_scenes><visual_scene id='s'><node><instance_geometry url='#g'><bind_material><technique_common>" +
            "<instance_material symbol='sym' target='#mat'/></technique_common></bind_material></instance_geometry></node>" +
            "</visual_scene></library_visual_scenes></COLLADA>";

        /// <summary>
        /// Returns the path of quad.dae with diffuse textured through samp; withImage false leaves
        /// out quad.png, and the three image bytes are arbitrary since Texture2D.FromFile here only
        /// reads the file.
        /// </summary>
        private static string WriteQuad(bool withImage)
        {
            string folder = Directory.CreateTempSubdirectory("evdefen").FullName;
            File.WriteAllText(Path.Combine(folder, "quad.dae"), string.Format(Quad, "<texture texture='samp' texcoord='uv'/>"));
            if (withImage)
                File.WriteAllBytes(Path.Combine(folder, "quad.png"), new byte[] { 1, 2, 3 });
            return Path.Combine(folder, "quad.dae");
        }

        private static Material MaterialFrom(string diffuse, Dictionary<string, Texture> textures)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(string.Format(Effect, diffuse));
            return new Material(document.DocumentElement, textures);
        }

        [Fact]
        public void ColladaModelLoadsAndDrawsATexturedQuad()
        {
            Engine.Start();
            ColladaModel model = new ColladaModel(WriteQuad(true));
            model.Position = new Vector3(5, 0, 0);
            Ralnevan.AddRenderable(model);

            float[] vertices = Engine.Draw();

            // Four corners of 11 floats (position, UV, normal, tangent): the shared edge is reused.
            Assert.Equal(4 * 11, vertices.Length);
            // Vertex 2 spans floats 22 to 32: position (1,1,0), UV (1,0.75) from the source's
            // (1,0.25) with V turned to 1 − 0.25, normal (0,0,1), tangent (1,0,0).
            Assert.Equal(new[] { 1f, 1f, 0f, 1f, 0.75f, 0f, 0f, 1f, 1f, 0f, 0f }, vertices[22..33]);
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, Engine.DrawnIndices<int>());
            // The world matrix is expected to equal Ralnevan.Basis times the model's Transform,
            // read after Position moved to (5,0,0).
            Engine.Near(Ralnevan.Basis * model.Transform, Ralnevan.WorldMatrix);

            // The bound buffers are kept before removal so the test can check that disposing the
            // model disposes these same two.
            VertexBuffer drawn = Engine.Device.Vertices[0].VertexBuffer;
            IndexBuffer indices = Engine.Device.Indices;
            Ralnevan.RemoveRenderable(model);
            Assert.Null(Engine.Draw());
            model.Dispose();
            Assert.True(drawn.IsDisposed && indices.IsDisposed);
        }

        [Fact]
        public void ColladaModelWithAMissingImageThrows()
        {
            Engine.Start();
            // FileNotFoundException is what File.ReadAllBytes in Texture2D.FromFile throws for the
            // missing quad.png.
            Assert.Throws<FileNotFoundException>(() => new ColladaModel(WriteQuad(false)));
        }

        [Fact]
        public void MaterialReadsColorsAndFollowsTheTextureChain()
        {
            Engine.Start();
            Texture2D image = Texture2D.FromFile(Engine.Device, WriteQuad(true));
            Dictionary<string, Texture> textures = new Dictionary<string, Texture> { { "img", image } };

            Material plain = MaterialFrom("<color>1 0.5 0 1</color>", textures);
            // Channels scale by 255: 0.2, 0.4 and 0.6 give 51, 102 and 153, with alpha 255 when
            // the fourth value is absent; emission 0.5 gives 127.5, expected as 127.
            Assert.Equal(new Color(51, 102, 153, 255), plain.AmbientColor);
            Assert.Equal(new Color(0, 127, 0, 255), plain.IncandescenceColor);
            Assert.Equal(new Color(255, 127, 0, 255), plain.DiffuseColor);
            Assert.Null(plain.DiffuseMap);

            // With a color and a texture both in diffuse, the map is expected to be the img
            // texture and DiffuseColor black.
            Material textured = MaterialFrom("<color>1 1 1 1</color><texture texture='samp'/>", textures);
            Assert.Same(image, textured.DiffuseMap);
            Assert.Equal(Color.Black, textured.DiffuseColor);

            // A texture naming a sampler the effect lacks leaves DiffuseMap null rather than
            // throwing.
            Assert.Null(MaterialFrom("<texture texture='unknown'/>", textures).DiffuseMap);

            // Disposing the material disposes the dictionary's image as well.
            textured.Dispose();
            Assert.True(image.IsDisposed);
        }

        [Fact]
        public void MaterialSwitchesAndUsageSettings()
        {
            Engine.Start();
            Texture2D map = Texture2D.FromFile(Engine.Device, WriteQuad(true));

            // The fourth argument is the diffuse map and the fifth the normal map; a map switched
            // off leaves Enabled Maps but stays under Data Loaded.
            Material both = new Material(null, null, null, map, map);
            Assert.Equal("Enabled Maps:   Diffuse - Normal\nData Loaded:   DiffuseMap - NormalMap:", both.UsageSettings);
            both.SetNormalMapEnabled(false);
            Assert.Equal("Enabled Maps:   Diffuse\nData Loaded:   DiffuseMap - NormalMap:", both.UsageSettings);
            Assert.True(both.UseDiffuseMap);
            Assert.False(both.UseNormalMap);
            both.SetDiffuseMapEnabled(false);
            Assert.False(both.UseDiffuseMap);

            // With both switches off a default material lists nothing on either line, and its
            // DiffuseColor is expected to be Material.Invisible.
            Material none = new Material();
            none.SetDiffuseMapEnabled(false);
            none.SetNormalMapEnabled(false);
            Assert.Equal("Enabled Maps:\nData Loaded:", none.UsageSettings);
            Assert.Equal(Material.Invisible, none.DiffuseColor);
        }

        /// <summary>
        /// Exists only to read the protected mXNAEffect.
        /// </summary>
        private class ShaderProbe : Shader
        {
            public ShaderProbe(Material material) : base(ref material) { }
            public Effect Effect { get { return mXNAEffect; } }
        }

        [Fact]
        public void ShaderPicksItsTechniqueFromTheMapsAndFeedsTheMaterial()
        {
            Engine.Start();
            Texture2D map = Texture2D.FromFile(Engine.Device, WriteQuad(true));
            // The first color is expected in xAmbientColor and the second in xDiffuseColor, as
            // channels over 255, e.g. 40 gives about 0.157.
            Material material = new Material(new Color(10, 20, 30, 255), new Color(40, 50, 60, 255), null, map, null);
            ShaderProbe shader = new ShaderProbe(material);

            Assert.Single(shader.EffectPasses);
            Assert.Equal("TexturedLambert", shader.Effect.CurrentTechnique.Name);
            Vector4 diffuse = shader.Effect.Parameters["xDiffuseColor"].GetValueVector4();
            Engine.Near(new Vector3(40 / 255f, 50 / 255f, 60 / 255f), new Vector3(diffuse.X, diffuse.Y, diffuse.Z));
            Vector4 ambient = shader.Effect.Parameters["xAmbientColor"].GetValueVector4();
            Engine.Near(new Vector3(10 / 255f, 20 / 255f, 30 / 255f), new Vector3(ambient.X, ambient.Y, ambient.Z));
            Engine.Near(Ralnevan.ViewProjectionMatrix, shader.Effect.Parameters["xViewProjMat"].GetValueMatrix());

            // Adding a normal map after the shader exists is expected to switch it to
            // DiffuseNormal, still with one pass.
            material.NormalMap = map;
            Assert.Single(shader.EffectPasses);
            Assert.Equal("DiffuseNormal", shader.Effect.CurrentTechnique.Name);
        }
    }
}
