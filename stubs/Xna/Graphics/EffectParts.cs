// A stand-in for the parts of the XNA Framework's Effect: parameters that keep the value set on them,
// techniques with their passes, the compiled effect and the pool. Passes draw nothing.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class EffectParameter
    {
        private string mName;
        /// <summary>
        /// Kept only here, never sent to a shader as in XNA.
        /// </summary>
        private object mValue;

        internal EffectParameter(string name) { mName = name; }

        public string Name { get { return mName; } }

        public void SetValue(Matrix value) { mValue = value; }
        public void SetValue(Vector3 value) { mValue = value; }
        public void SetValue(Vector4 value) { mValue = value; }
        public void SetValue(Texture value) { mValue = value; }

        public Matrix GetValueMatrix() { return (Matrix)mValue; }
        public Vector4 GetValueVector4() { return (Vector4)mValue; }
        public Texture2D GetValueTexture2D() { return (Texture2D)mValue; }
    }

    public class EffectParameterCollection
    {
        private Dictionary<string, EffectParameter> mParameters = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name] { get { EffectParameter p; mParameters.TryGetValue(name, out p); return p; } }

        internal void Add(EffectParameter parameter) { mParameters[parameter.Name] = parameter; }
    }

    public class EffectPass
    {
        /// <summary>
        /// Both do nothing in this stub; XNA's passes set their shaders and states on the device.
        /// </summary>
        public void Begin() { }
        public void End() { }
    }

    public class EffectPassCollection
    {
        private List<EffectPass> mPasses;

        internal EffectPassCollection(List<EffectPass> passes) { mPasses = passes; }

        public int Count { get { return mPasses.Count; } }
        public EffectPass this[int index] { get { return mPasses[index]; } }
    }

    public class EffectTechnique
    {
        private string mName;
        private EffectPassCollection mPasses;

        internal EffectTechnique(string name, EffectPassCollection passes) { mName = name; mPasses = passes; }

        public string Name { get { return mName; } }
        public EffectPassCollection Passes { get { return mPasses; } }
    }

    public class EffectTechniqueCollection
    {
        private List<EffectTechnique> mTechniques = new List<EffectTechnique>();

        public EffectTechnique this[string name] { get { return mTechniques.Find(t => t.Name == name); } }

        internal int Count { get { return mTechniques.Count; } }
        internal EffectTechnique First { get { return mTechniques[0]; } }

        internal void Add(EffectTechnique technique) { mTechniques.Add(technique); }
    }

    public class CompiledEffect
    {
        private byte[] mEffectCode;
        private bool mSuccess;
        private string mErrorsAndWarnings;

        internal CompiledEffect(byte[] effectCode, bool success, string errorsAndWarnings)
        {
            mEffectCode = effectCode;
            mSuccess = success;
            mErrorsAndWarnings = errorsAndWarnings;
        }

        public bool Success { get { return mSuccess; } }
        public string ErrorsAndWarnings { get { return mErrorsAndWarnings; } }
        public byte[] GetEffectCode() { return mEffectCode; }
    }

    /// <summary>
    /// Holds nothing here, while XNA's pool shares parameters among the effects made with it.
    /// </summary>
    public class EffectPool
    {
    }

    public struct CompilerMacro
    {
    }

    public abstract class CompilerIncludeHandler
    {
    }
}
