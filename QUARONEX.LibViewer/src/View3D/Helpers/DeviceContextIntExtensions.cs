// Int overloads of the ID3D11DeviceContext calls the 3D viewer makes with int counts, slots and strides: Vortice 3.8.3 takes uint (the API the code was written for took int).
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Thin wrappers that cast each int argument to uint and forward to the library method of the same
/// name. Counts, slots, offsets and subresource indices must be non-negative, since an unchecked
/// cast turns -1 into 4294967295.
/// </summary>
public static class DeviceContextIntExtensions
{
    public static void Draw(this ID3D11DeviceContext context, int vertexCount, int startVertexLocation)
        => context.Draw((uint)vertexCount, (uint)startVertexLocation);

    /// <summary>
    /// baseVertexLocation is passed through as an int because Direct3D 11 lets it be negative,
    /// offsetting every index read from the index buffer.
    /// </summary>
    public static void DrawIndexed(this ID3D11DeviceContext context, int indexCount, int startIndexLocation, int baseVertexLocation)
        => context.DrawIndexed((uint)indexCount, (uint)startIndexLocation, baseVertexLocation);

    public static void DrawInstanced(this ID3D11DeviceContext context, int vertexCountPerInstance, int instanceCount, int startVertexLocation, int startInstanceLocation)
        => context.DrawInstanced((uint)vertexCountPerInstance, (uint)instanceCount, (uint)startVertexLocation, (uint)startInstanceLocation);

    public static void DrawIndexedInstanced(this ID3D11DeviceContext context, int indexCountPerInstance, int instanceCount, int startIndexLocation, int baseVertexLocation, int startInstanceLocation)
        => context.DrawIndexedInstanced((uint)indexCountPerInstance, (uint)instanceCount, (uint)startIndexLocation, baseVertexLocation, (uint)startInstanceLocation);

    /// <summary>
    /// Binds one vertex buffer: stride is the byte size of one vertex, and offset, defaulting to 0,
    /// is the byte position of the first one.
    /// </summary>
    public static void IASetVertexBuffer(this ID3D11DeviceContext context, int slot, ID3D11Buffer buffer, int stride, int offset = 0)
        => context.IASetVertexBuffer((uint)slot, buffer, (uint)stride, (uint)offset);

    /// <summary>
    /// Slot is the shader register the view binds to for the vertex stage; PSSetShaderResource does
    /// the same for the pixel stage.
    /// </summary>
    public static void VSSetShaderResource(this ID3D11DeviceContext context, int slot, ID3D11ShaderResourceView shaderResourceView)
        => context.VSSetShaderResource((uint)slot, shaderResourceView);

    public static void PSSetShaderResource(this ID3D11DeviceContext context, int slot, ID3D11ShaderResourceView shaderResourceView)
        => context.PSSetShaderResource((uint)slot, shaderResourceView);

    public static void PSSetSampler(this ID3D11DeviceContext context, int slot, ID3D11SamplerState sampler)
        => context.PSSetSampler((uint)slot, sampler);

    /// <summary>
    /// Copies the whole source subresource to position dstX, dstY, dstZ of the destination, as no
    /// source box is passed.
    /// </summary>
    public static void CopySubresourceRegion(this ID3D11DeviceContext context, ID3D11Resource dstResource, int dstSubresource, int dstX, int dstY, int dstZ, ID3D11Resource srcResource, int srcSubresource)
        => context.CopySubresourceRegion(dstResource, (uint)dstSubresource, (uint)dstX, (uint)dstY, (uint)dstZ, srcResource, (uint)srcSubresource);

    /// <summary>
    /// Resolves a multisampled source subresource into a single-sample destination in the given
    /// format.
    /// </summary>
    public static void ResolveSubresource(this ID3D11DeviceContext context, ID3D11Resource dstResource, int dstSubresource, ID3D11Resource srcResource, int srcSubresource, Format format)
        => context.ResolveSubresource(dstResource, (uint)dstSubresource, srcResource, (uint)srcSubresource, format);
}
