// Billboards for QuadRenderer. Each vertex carries its quad's centre, the quad's rotation, the
// corner's offset from the centre, its texture coordinates and its colour: the offset, turned by
// the rotation, is added to the centre in view space, so the quad always faces the camera.

float4x4 xViewMat;
float4x4 xProjMat;
texture xTexture;

sampler TextureSampler = sampler_state
{
    texture = <xTexture>;
    magfilter = LINEAR;
    minfilter = LINEAR;
    mipfilter = LINEAR;
    AddressU = mirror;
    AddressV = mirror;
};

struct BillboardVertex
{
    float3 Center : POSITION0;
    float Rotation : NORMAL0;
    float2 Corner : PSIZE0;
    float2 TexCoord : TEXCOORD0;
    float4 Color : COLOR0;
};

struct BillboardPixel
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
    float4 Color : COLOR0;
};

BillboardPixel BillboardVS(BillboardVertex input)
{
    BillboardPixel output;

    float s, c;
    sincos(input.Rotation, s, c);
    float2 corner = float2(input.Corner.x * c - input.Corner.y * s,
                           input.Corner.x * s + input.Corner.y * c);

    float4 viewPosition = mul(float4(input.Center, 1), xViewMat);
    viewPosition.xy += corner;

    output.Position = mul(viewPosition, xProjMat);
    output.TexCoord = input.TexCoord;
    output.Color = input.Color;
    return output;
}

float4 BillboardPS(BillboardPixel input) : COLOR0
{
    return tex2D(TextureSampler, input.TexCoord) * input.Color;
}

technique Billboard
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 BillboardVS();
        PixelShader = compile ps_2_0 BillboardPS();
    }
}
