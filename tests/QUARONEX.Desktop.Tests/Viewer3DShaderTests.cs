/*
 * Creates a Direct3D 11 device, loads the viewer's shared shader parameters on it, draws one
 * triangle that covers an 8 x 8 render target, then copies the target to a staging texture and
 * reads the centre pixel on the CPU. The shared constant buffers are filled and bound before the
 * draw, because the draw reads whatever is bound at that moment. The read-back needs the staging
 * copy, because the render target itself has no CPU access.
 */
using System.Numerics;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;

/// <summary>
/// The 3D viewer's shaders: SharedShaderParameters loads every shader group of ResView3DEffects on a
/// Direct3D 11 device (Wine's wined3d here, feature level 11_1), and PositionEffect draws a triangle in the material
/// colour through them.
/// </summary>
public class Viewer3DShaderTests
{
    [Fact]
    public unsafe void ShaderGroupsLoadAndPositionEffectDrawsTheMaterialColour()
    {
        // Level 11_1 is asked for first and 11_0 is accepted after it; the out device is used only
        // after result reports success.
        var result = D3D11.D3D11CreateDevice(null, DriverType.Hardware, DeviceCreationFlags.BgraSupport,
            [FeatureLevel.Level_11_1, FeatureLevel.Level_11_0], out ID3D11Device device);
        Assert.True(result.Success, "no Direct3D 11 device: " + result);
        string folder = Directory.CreateTempSubdirectory("view3d").FullName;
        using var shared = new SharedShaderParameters(device, new View3DSessionConfig(folder, folder, false));
        // StandardVsColTex lists None, ClipPlanes6, FlipTexcY and both: the mask is their OR.
        Assert.Equal(EffectMode.ClipPlanes6 | EffectMode.FlipTexcY, shared.ShaderGroups.StandardVsColTex.ValidFlagsMask);

        // An 8 x 8 RGBA target with one mip level and one array slice, bindable only as a render
        // target.
        using var target = device.CreateTexture2D(new Texture2DDescription(Format.R8G8B8A8_UNorm, 8, 8, 1, 1, BindFlags.RenderTarget));
        using var rtv = device.CreateRenderTargetView(target);
        var context = device.ImmediateContext;
        using var effect = new PositionEffect(device, shared);
        context.OMSetRenderTargets(rtv);
        context.RSSetViewport(0, 0, 8, 8);
        // Opaque black first, so a pixel the draw missed would read 0, 0, 0, 255 and fail the
        // final assert.
        context.ClearRenderTargetView(rtv, new Color4(0, 0, 0, 1));
        // Identity ViewProj and an identity world matrix leave the vertex positions below as
        // given.
        shared.CommonData.SetValue(context, new CommonShaderData { ViewProj = Matrix4x4.Identity });
        shared.SetWorldMatrixToIdentity(context);
        shared.Material.SetValue(context, new MaterialShaderData(new Color3(0.2f, 0.6f, 1f)));
        // The values are written into the buffers first and the buffers bound after, so the draw
        // sees this view, world and material.
        shared.SetConstantBufferBindings(context);
        effect.SetShaders(context, PrimitiveTopology.TriangleList, EffectMode.DoubleSided);
        // The legs reach 3, so the triangle covers the whole -1..1 square and every pixel of the
        // target. Its corners run counter-clockwise on screen, which Direct3D's default rasterizer
        // state would cull; DoubleSided is passed for this draw.
        effect.DrawUserPrimitives(context, [new VertexPosition(-1, -1, 0.5f), new VertexPosition(3, -1, 0.5f), new VertexPosition(-1, 3, 0.5f)]);

        // The target's description is reused so size and format match, which CopyResource
        // requires; only usage, bindings and CPU access change.
        var desc = target.Description;
        desc.Usage = ResourceUsage.Staging;
        desc.BindFlags = BindFlags.None;
        desc.CPUAccessFlags = CpuAccessFlags.Read;
        using var staging = device.CreateTexture2D(desc);
        context.CopyResource(staging, target);
        var map = context.Map(staging, 0, MapMode.Read);
        // Rows may be padded, so row 4 starts at 4 × RowPitch; 4 × 4 skips four 4-byte pixels to
        // reach column 4.
        byte* pixel = (byte*)map.DataPointer + 4 * map.RowPitch + 4 * 4;
        // 0.2, 0.6, 1 of 255 (opacity 1): 51, 153, 255, 255.
        byte[] rgba = [pixel[0], pixel[1], pixel[2], pixel[3]];
        // The four bytes are copied out before Unmap, after which DataPointer may not be read.
        context.Unmap(staging, 0);
        Assert.Equal(new[] { 51, 153, 255, 255 }, rgba.Select(b => (int)b).ToArray());
        device.Dispose();
    }
}
