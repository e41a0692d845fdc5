// A stand-in for the XNA Framework's Effect: it lists the techniques (with their passes) and the
// top-level parameters that its .fx text declares, and draws nothing. An unknown name gives null.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : GraphicsResource
    {
        private EffectParameterCollection mParameters = new EffectParameterCollection();
        private EffectTechniqueCollection mTechniques = new EffectTechniqueCollection();
        private EffectTechnique mCurrentTechnique;

        /// <summary>
        /// Unlike XNA, which loads compiled bytecode, this reads the bytes as UTF-8 .fx text and
        /// finds techniques and passes by pattern, so a technique nested more than one brace level
        /// deep goes unlisted.
        /// </summary>
        public Effect(GraphicsDevice graphicsDevice, byte[] effectCode, CompilerOptions options, EffectPool pool)
        {
            string source = StripComments(Encoding.UTF8.GetString(effectCode));
            foreach (Match technique in Regex.Matches(source, @"\btechnique\s+(\w+)\s*\{((?:[^{}]|\{[^{}]*\})*)\}"))
            {
                List<EffectPass> passes = new List<EffectPass>();
                foreach (Match pass in Regex.Matches(technique.Groups[2].Value, @"\bpass\s+\w+"))
                    passes.Add(new EffectPass());
                mTechniques.Add(new EffectTechnique(technique.Groups[1].Value, new EffectPassCollection(passes)));
            }
            mCurrentTechnique = mTechniques.Count > 0 ? mTechniques.First : null;

            // The statements outside every block: a declaration such as "float4x4 xWorldMat;" or
            // "sampler s = sampler_state { ... };" is a parameter; structs, functions and
            // techniques are not.
            foreach (string statement in TopLevelStatements(source))
            {
                Match declaration = Regex.Match(statement, @"^\s*(?:(?:uniform|shared|static|const)\s+)*(\w+)\s+(\w+)\s*(?:[:=][^()]*)?$");
                string type = declaration.Groups[1].Value;
                if (declaration.Success && type != "struct" && type != "technique" && type != "technique10")
                    mParameters.Add(new EffectParameter(declaration.Groups[2].Value));
            }
        }

        public EffectParameterCollection Parameters { get { return mParameters; } }
        public EffectTechniqueCollection Techniques { get { return mTechniques; } }
        public EffectTechnique CurrentTechnique { get { return mCurrentTechnique; } set { mCurrentTechnique = value; } }

        /// <summary>
        /// Compiles nothing: success only means the comment-free text has a technique block, and
        /// the code returned is the source text itself.
        /// </summary>
        public static CompiledEffect CompileEffectFromFile(Stream stream, CompilerMacro[] preprocessorDefines, CompilerIncludeHandler includeHandler, CompilerOptions options, TargetPlatform platform)
        {
            string source = new StreamReader(stream).ReadToEnd();
            bool hasTechnique = Regex.IsMatch(StripComments(source), @"\btechnique\s+\w+\s*\{");
            return new CompiledEffect(Encoding.UTF8.GetBytes(source), hasTechnique,
                                      hasTechnique ? "" : "The effect declares no technique.");
        }

        /// <summary>
        /// All three do nothing here, where XNA applies parameters and device state.
        /// </summary>
        public void CommitChanges() { }
        public void Begin() { }
        public void End() { }

        private static string StripComments(string source)
        {
            return Regex.Replace(source, @"//[^\n]*|/\*.*?\*/", "", RegexOptions.Singleline);
        }

        private static List<string> TopLevelStatements(string source)
        {
            List<string> statements = new List<string>();
            StringBuilder current = new StringBuilder();
            int depth = 0;
            foreach (char c in source)
            {
                if (c == '{')
                    depth++;
                else if (c == '}')
                    depth--;
                if (depth == 0 && (c == ';' || c == '}'))
                {
                    statements.Add(current.ToString());
                    current.Clear();
                }
                else if (depth == 0 && c != '{')
                    current.Append(c);
            }
            return statements;
        }
    }
}
