// A stand-in for the XNA Framework's graphics enumerations: the values that EvdeFen uses.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
    public enum CullMode { None = 1, Clockwise, CounterClockwise }
    public enum BlendFunction { Add = 1 }
    public enum Blend { Zero = 1, One, SourceAlpha = 5, InverseSourceAlpha }
    public enum CompareFunction { Greater = 5 }
    public enum TextureAddressMode { Wrap = 1, Mirror, Clamp }
    public enum TextureFilter { None, Point, Linear }
    public enum PrimitiveType { TriangleList = 4 }
    public enum ResourceUsage { None = 0, WriteOnly = 8 }
    public enum ResourceManagementMode { Manual, Automatic }
    public enum CompilerOptions { None = 0 }
    public enum TargetPlatform { Unknown, Windows }
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4 }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, BlendWeight, BlendIndices, Normal, PointSize, TextureCoordinate, Tangent, Color = 10 }
}
