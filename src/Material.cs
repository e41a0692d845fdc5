/*
 * Holds the surface settings of a rendered model: ambient, diffuse, specular and emissive colors,
 * a specular power, and optional diffuse and normal textures that can be switched off without
 * being dropped. Values come either from code or from a COLLADA effect node, whose parameter chain
 * is followed to find the diffuse texture in a dictionary of loaded textures. Colors that are
 * never set stay fully transparent black. Dispose releases whatever textures the material holds.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EvdeFen
{
    public class Material : IDisposable
    {
        protected string mName = "";

        /// <summary>
        /// Invisible, with all channels zero, is the default for every color that neither a
        /// constructor nor the effect node sets.
        /// </summary>
        protected Color mDiffuseColor = Invisible;
        protected Color mAmbientColor = Invisible;
        protected Color mSpecularColor = Invisible;
        protected Color mIncandescenceColor = Invisible;
        protected float mSpecularPower = 0.0f;

        protected Texture mDiffuseMap = null;
        protected Texture mNormalMap = null;

        /// <summary>
        /// These switches are separate from the textures themselves; UseDiffuseMap and UseNormalMap
        /// need both a true switch and a loaded texture.
        /// </summary>
        protected bool mDiffuseMapEnabled = true;
        protected bool mNormalMapEnabled = true;


        public static readonly Color Invisible = new Color(0, 0, 0, 0);

        public string UsageSettings
        {
            get
            {
                string retStr = "Enabled Maps:   ";

                if (mDiffuseMapEnabled)
                    retStr += "Diffuse - ";
                if (mNormalMapEnabled)
                    retStr += "Normal - ";

                // Every listed entry ends in a three-character separator that this cut removes;
                // with nothing listed it removes the three spaces after the label instead, so
                // "Enabled Maps:   Diffuse - " becomes "Enabled Maps:   Diffuse".
                retStr = retStr.Substring(0, retStr.Length - 3);

                retStr += "\nData Loaded:   ";

                if (mDiffuseMap != null)
                    retStr += "DiffuseMap - ";
                if (mNormalMap != null)
                    retStr += "NormalMap: - ";

                retStr = retStr.Substring(0, retStr.Length - 3);

                return retStr;
            }

        }

        #region Getters & Setters

        public float SpecularPower
        {
            get { return mSpecularPower; }
            set { mSpecularPower = value; }
        }

        public Color AmbientColor
        {
            get { return mAmbientColor; }
            set { mAmbientColor = value; }
        }

        public Color DiffuseColor
        {
            get { return mDiffuseColor; }
            set { mDiffuseColor = value; }
        }

        public Color SpecularColor
        {
            get { return mSpecularColor; }
            set { mSpecularColor = value; }
        }

        public Color IncandescenceColor
        {
            get { return mIncandescenceColor; }
            set { mIncandescenceColor = value; }
        }

        public Texture DiffuseMap
        {
            get { return mDiffuseMap; }
            set { mDiffuseMap = value; }
        }

        public Texture NormalMap
        {
            get { return mNormalMap; }
            set { mNormalMap = value; }
        }

        public bool UseDiffuseMap
        {
            get { return mDiffuseMapEnabled && mDiffuseMap != null; }
        }

        public bool UseNormalMap
        {
            get { return mNormalMapEnabled && mNormalMap != null; }
        }

        #endregion

        public Material()
        {

        }

        /// <summary>
        /// Null arguments leave the field defaults in place, so passing all nulls gives the same
        /// result as the empty constructor.
        /// </summary>
        public Material(Color? ambientColor, Color? diffuseColor, Color? specularColor, Texture diffuseMap, Texture normalMap)
        {
            // Do not assing to anything unless it has a value, the class properties are initilized (see above) to good defaults
            if (ambientColor.HasValue)
                mAmbientColor = ambientColor.Value;
            if (diffuseColor.HasValue)
                mDiffuseColor = diffuseColor.Value;
            if (specularColor.HasValue)
                mSpecularColor = specularColor.Value;

            if (diffuseMap != null)
                mDiffuseMap = diffuseMap;
            if (normalMap != null)
                mNormalMap = normalMap;

        }


        /// <summary>
        /// Reads the effect in two passes: first it maps each parameter's sid to the name in its
        /// surface init_from or sampler2D source, then it reads the colors and the diffuse texture
        /// from the first child of the technique. The node must have a profile_COMMON child that
        /// contains a technique.
        /// </summary>
        internal Material(XmlNode effectNode, Dictionary<string, Texture> textures)
        {
            mName = XmlHelper.GetXmlAttribute(effectNode, "id");

            Dictionary<string, string> referenceChain = new Dictionary<string, string>();

            XmlNode profile = XmlHelper.GetChildNode(effectNode, "profile_COMMON");
            XmlNodeList profileChildren = profile.ChildNodes;

            foreach (XmlNode child in profileChildren)
            {
                string sid = XmlHelper.GetXmlAttribute(child, "sid");
                string initFrom = null;

                // Check for Surface Child Node with child node 'init_from'
                XmlNode surfaceOrSampler = XmlHelper.GetChildNode(child, "surface");
                if (surfaceOrSampler != null)
                {
                    XmlNode initText = XmlHelper.GetChildNode(surfaceOrSampler, "init_from");
                    initFrom = initText.InnerText;
                }

                // Check for sampler2d child node with child node 'source'
                surfaceOrSampler = XmlHelper.GetChildNode(child, "sampler2D");
                // This check runs after the surface check, so a parameter that has both keeps the
                // sampler2D source.
                if (surfaceOrSampler != null)
                {
                    XmlNode initText = XmlHelper.GetChildNode(surfaceOrSampler, "source");
                    initFrom = initText.InnerText;
                }

                if (initFrom != null)
                {
                    // Only parameters with a surface or sampler2D are recorded; a repeated sid
                    // makes Add throw ArgumentException.
                    referenceChain.Add(sid, initFrom);
                }
            }

            XmlNode technique = XmlHelper.GetChildNode(profile, "technique");
            XmlNode shader = technique.ChildNodes[0]; // For some reason the technique has a default that is the surface Desc that has the parameters we want


            XmlNodeList techChildren = shader.ChildNodes;


            foreach (XmlNode child in techChildren)
            {
                XmlNode color = XmlHelper.GetChildNode(child, "color");
                XmlNode texture = XmlHelper.GetChildNode(child, "texture");

                // Only the ambient, emission and diffuse children of this shader element are read;
                // any other child, such as specular, is ignored.
                switch (child.Name)
                {
                    case "ambient":
                        if (color != null)
                        {
                            float[] setColor = StringHelper.ConvertStringToFloatArray(color.InnerText);
                            mAmbientColor = ColorFromFloatArray(setColor);
                        }
                        break;
                    case "emission":
                        if (color != null)
                        {
                            float[] setColor = StringHelper.ConvertStringToFloatArray(color.InnerText);
                            mIncandescenceColor = ColorFromFloatArray(setColor);
                        }
                        break;
                    case "diffuse":
                        if (color != null)
                        {
                            float[] setColor = StringHelper.ConvertStringToFloatArray(color.InnerText);
                            mDiffuseColor = ColorFromFloatArray(setColor);
                        }
                        if (texture != null)
                        {
                            string key = XmlHelper.GetXmlAttribute(texture, "texture");
                            // Example: a texture attribute "samp" whose sampler sources "surf",
                            // whose surface in turn inits from "img", resolves to "img", which is
                            // the key looked up in textures.
                            string finalKey = FindTextureKeyFromReferenceChain(key, referenceChain);
                            // A key with no chain entry stays unresolved and no map is set; a
                            // resolved key that is missing from textures throws
                            // KeyNotFoundException.
                            if (key != finalKey)
                                mDiffuseMap = textures[finalKey];

                            // This runs whenever a texture element is present and overrides any
                            // diffuse color read just before it in the same element.
                            mDiffuseColor = Color.Black;
                        }
                        break;
                }
            }
        }

        public void SetDiffuseMapEnabled(bool state)
        {
            mDiffuseMapEnabled = state;
        }

        public void SetNormalMapEnabled(bool state)
        {
            mNormalMapEnabled = state;
        }

        /// <summary>
        /// Disposes the textures even when they came from the textures dictionary passed to the
        /// constructor, so the material acts as their owner.
        /// </summary>
        public void Dispose()
        {
            if (mDiffuseMap != null) mDiffuseMap.Dispose();
            if (mNormalMap != null) mNormalMap.Dispose();
        }

        /// <summary>
        /// Scales components in the 0 to 1 range to bytes by truncation, so 0.5 gives 127; it needs
        /// at least three values, and alpha stays 255 unless a fourth value is given.
        /// </summary>
        private Color ColorFromFloatArray(float[] setColor)
        {
            byte r, g, b;
            byte a = 255;

            r = (byte)(setColor[0] * 255);
            g = (byte)(setColor[1] * 255);
            b = (byte)(setColor[2] * 255);

            if (setColor.Length == 4)
                a = (byte)(setColor[3] * 255);

            return new Color(r, g, b, a);
        }


        private string FindTextureKeyFromReferenceChain(string startKey, Dictionary<string, string> referenceChain)
        {
            // Follows sid links until it reaches a key with no entry and returns that last name; a
            // starting key with no entry comes back unchanged.
            string key = startKey;

            while (referenceChain.ContainsKey(key))
            {
                key = referenceChain[key];
            }

            return key;
        }
    }
}
