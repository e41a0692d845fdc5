// A stand-in for the XNA Framework's graphics enumerations: the values that EvdeFen uses.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Only some of XNA's members; a member without a number counts up from the one before it.
    /// </summary>
    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2 }
    public enum CullMode { None = 1, Clockwise }
    public enum BlendFunction { Add = 1 }
    public enum Blend { One = 2, SourceAlpha = 5, InverseSourceAlpha }
    public enum CompareFunction { Greater = 5 }
    public enum TextureAddressMode { Mirror = 2, Clamp }
    public enum TextureFilter { Linear = 2 }
    public enum PrimitiveType { TriangleList = 4 }
    public enum ResourceUsage { WriteOnly = 8 }
    public enum ResourceManagementMode { Automatic = 1 }
    public enum CompilerOptions { None = 0 }
    public enum TargetPlatform { Windows = 1 }
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4 }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, BlendWeight, BlendIndices, Normal, PointSize, TextureCoordinate, Tangent, Color = 10 }
}
