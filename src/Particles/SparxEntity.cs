/*
 * Base for every named particle-system object: it holds a changeable name and makes each subclass
 * produce its own copy through Clone.
 */
using System;
using Microsoft.Xna.Framework;

namespace EvdeFen.Particles
{
    public abstract class SparxEntity : ICloneable
    {
        protected string mName;

        public string Name { get { return mName; } set { mName = value; } }

        public SparxEntity() : this("") { }

        public SparxEntity(string name)
        {
            mName = name;
        }

        public abstract object Clone();
    }
}
