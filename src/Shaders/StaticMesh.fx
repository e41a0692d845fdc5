// Static COLLADA meshes, one technique for each set of material maps that Shader picks: Blank (no
// map), TexturedLambert (a diffuse map) and DiffuseNormal (diffuse and normal maps). Each lights
// the surface with the ambient colour plus Lambert diffuse from the directional light.

float4x4 xWorldMat;
float4x4 xViewProjMat;
float3 xLightDir;
float4 xAmbientColor;
float4 xDiffuseColor;
texture xDiffuseMap;
texture xNormalMap;

sampler DiffuseSampler = sampler_state
{
    texture = <xDiffuseMap>;
    magfilter = LINEAR;
    minfilter = LINEAR;
    mipfilter = LINEAR;
};

sampler NormalSampler = sampler_state
{
    texture = <xNormalMap>;
    magfilter = LINEAR;
    minfilter = LINEAR;
    mipfilter = LINEAR;
};

// The layout of ColladaVertex without blend data.
struct MeshVertex
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
    float3 Normal : NORMAL0;
    float3 Tangent : TANGENT0;
};

struct MeshPixel
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
    float3 Normal : TEXCOORD1;
    float3 Tangent : TEXCOORD2;
};

MeshPixel MeshVS(MeshVertex input)
{
    MeshPixel output;
    output.Position = mul(mul(input.Position, xWorldMat), xViewProjMat);
    output.TexCoord = input.TexCoord;
    output.Normal = mul(input.Normal, (float3x3)xWorldMat);
    output.Tangent = mul(input.Tangent, (float3x3)xWorldMat);
    return output;
}

// A material with a diffuse map has a black diffuse colour, so the map stands for it.
float4 Lambert(float3 normal, float4 diffuse)
{
    float light = saturate(dot(normalize(normal), xLightDir));
    return float4((xAmbientColor + diffuse * light).rgb, diffuse.a);
}

float4 BlankPS(MeshPixel input) : COLOR0
{
    return Lambert(input.Normal, xDiffuseColor);
}

float4 TexturedLambertPS(MeshPixel input) : COLOR0
{
    return Lambert(input.Normal, xDiffuseColor + tex2D(DiffuseSampler, input.TexCoord));
}

float4 DiffuseNormalPS(MeshPixel input) : COLOR0
{
    float3 normal = normalize(input.Normal);
    float3 tangent = normalize(input.Tangent);
    float3 binormal = cross(normal, tangent);
    float3 bump = tex2D(NormalSampler, input.TexCoord).xyz * 2 - 1;
    float3 bent = bump.x * tangent + bump.y * binormal + bump.z * normal;
    return Lambert(bent, xDiffuseColor + tex2D(DiffuseSampler, input.TexCoord));
}

technique Blank
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 MeshVS();
        PixelShader = compile ps_2_0 BlankPS();
    }
}

technique TexturedLambert
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 MeshVS();
        PixelShader = compile ps_2_0 TexturedLambertPS();
    }
}

technique DiffuseNormal
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 MeshVS();
        PixelShader = compile ps_2_0 DiffuseNormalPS();
    }
}
