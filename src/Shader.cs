/*
 * Wraps an XNA effect compiled at run time from an .fx file embedded in the assembly, and chooses
 * its technique from a Material. The constructor starts with the Blank technique and loads
 * StaticMesh.fx when a material is given. Each read of EffectPasses pushes the current world,
 * view-projection, light and material values into the effect, picks a technique from the
 * material's diffuse and normal map flags, and returns that technique's passes. Begin and End
 * forward to the effect, Dispose releases it, and the static loader is also used by QuadRenderer.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen
{
    public class Shader : IDisposable
    {
        /// <summary>
        /// These strings must match technique names declared in the loaded effect, since
        /// GenerateEffectPasses looks techniques up by them.
        /// </summary>
        public class StaticTechniques
        {
            public const string Blank = "Blank";
            public const string TexturedLambert = "TexturedLambert";
            public const string DiffuseNormal = "DiffuseNormal";
        }
        
        protected string mTechniqueName;
        protected Effect mXNAEffect;
        protected Material mMaterial;

        /// <summary>
        /// Not a plain getter: every read re-sets effect parameters and may switch the technique,
        /// so read it after the shared world matrix for the current draw is set.
        /// </summary>
        public List<EffectPass> EffectPasses { get { return GenerateEffectPasses (); } }

        public Shader (ref Material materialRef)
        {
            mMaterial = materialRef;
            // Blank matches no case in PickEffect's switch, so the effect file comes from the
            // material check there.
            mTechniqueName = StaticTechniques.Blank;
            PickEffect ();
        }

        public void Begin ()
        {
            mXNAEffect.Begin ();
        }
        public void End ()
        {
            mXNAEffect.End ();
        }

        public virtual void Dispose ()
        {
            if (mXNAEffect != null)
                mXNAEffect.Dispose ();
        }

        static public Effect LoadEmbeddedFXFile (string fileName)
        {
            // Embedded resource names join namespace, folder and file with dots; the compare below
            // ignores case, so Sprite.fx also finds sprite.FX.
            string path = "EvdeFen.Shaders." + fileName;
            Stream stream = null;
            Assembly assembly = Assembly.GetExecutingAssembly ();

            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (name.ToLower () == path.ToLower ())
                {
                    stream = assembly.GetManifestResourceStream (name);

                    if (stream != null)
                    {
                        //compile the file
                        CompiledEffect fx;
                        // The using disposes the stream once compiling ends, whether or not
                        // compiling succeeds.
                        using (stream)
                            fx = Effect.CompileEffectFromFile (stream, null, null, CompilerOptions.None, TargetPlatform.Windows);
                        if (!fx.Success)
                        {
                            string err = "The fx file " + name + " contains the following errors and cannot be compiled: \n";
                            err += fx.ErrorsAndWarnings + "\n";

                            // A compile failure throws, with the compiler's errors and warnings in
                            // the message.
                            throw new InvalidProgramException (err);
                        }


                        // Each loaded effect gets its own new pool, so no parameters are shared
                        // with other effects through it.
                        EffectPool pool = new EffectPool ();
                        return new Effect (Ralnevan.Graphics.GraphicsDevice, fx.GetEffectCode (), CompilerOptions.None, pool);
                    }
                }
            }

            // Reached when no resource name matches, or a match yields no stream.
            throw new FileLoadException ("Could not load the embedded fx file " + path);
        }


        private void PickEffect ()
        {
            string effectFile = "";

            // Only TexturedLambert selects a file directly; any other name falls through to the
            // material check.
            switch (mTechniqueName)
            {
                case StaticTechniques.TexturedLambert:
                    effectFile = "StaticMesh.fx";
                    break;
            }

            if (effectFile == "") //if we havent picked the effect yet
            {
                if (mMaterial != null)
                {
                    effectFile = "StaticMesh.fx";
                }
            }

            mXNAEffect = LoadEmbeddedFXFile (effectFile);
        }

        private List<EffectPass> GenerateEffectPasses ()
        {
            bool useDiffuse = mMaterial.UseDiffuseMap;
            bool useNormal = mMaterial.UseNormalMap;

            mXNAEffect.Parameters["xWorldMat"].SetValue (Ralnevan.WorldMatrix);
            mXNAEffect.Parameters["xViewProjMat"].SetValue (Ralnevan.ViewProjectionMatrix);
            mXNAEffect.Parameters["xLightDir"].SetValue (Ralnevan.DirectionalLight);
            mXNAEffect.Parameters["xAmbientColor"].SetValue (mMaterial.AmbientColor.ToVector4 ());
            mXNAEffect.Parameters["xDiffuseColor"].SetValue(mMaterial.DiffuseColor.ToVector4 ());

            // Maps are bound only when their flag is set, so a disabled map leaves the parameter
            // with whatever texture it last held.
            if (useDiffuse)
                mXNAEffect.Parameters["xDiffuseMap"].SetValue (mMaterial.DiffuseMap);

            if (useNormal)
                mXNAEffect.Parameters["xNormalMap"].SetValue (mMaterial.NormalMap);
            

            // Diffuse only gives TexturedLambert, diffuse plus normal gives DiffuseNormal, and
            // normal only or neither falls back to Blank with a debug assertion.
            if (useDiffuse && !useNormal)
            {
                mTechniqueName = StaticTechniques.TexturedLambert;
            }
            else if (useDiffuse && useNormal)
            {
                mTechniqueName = StaticTechniques.DiffuseNormal;
            }
            else
            {
                mTechniqueName = StaticTechniques.Blank;
                Debug.Assert (false, "Unsupported material options!\n" + mMaterial.UsageSettings);
            }

            // Setting the technique and committing applies the parameters written above before the
            // passes are returned.
            mXNAEffect.CurrentTechnique = mXNAEffect.Techniques[mTechniqueName];
            mXNAEffect.CommitChanges ();

            List<EffectPass> ret = new List<EffectPass>();
            // The passes are copied into a new list on every call.
            for (int i = 0; i < mXNAEffect.CurrentTechnique.Passes.Count; i++)
                ret.Add (mXNAEffect.CurrentTechnique.Passes[i]);

            return ret;
        }


    }
}
