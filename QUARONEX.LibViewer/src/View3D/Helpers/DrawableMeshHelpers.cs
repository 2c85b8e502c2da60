/*
 * Uploads vertex data into GPU buffers and pairs them with an effect, a primitive topology and a
 * sidedness mode, so each mesh can be drawn through the shared IDrawableMesh calls. The
 * non-indexed meshes build their buffers with VertexBuffer.New on the effect's device, while the
 * indexed mesh takes buffers built elsewhere. A caller binds shaders with SetShaders, which merges
 * the requested mode with the mesh's own sidedness, and then calls Draw, which passes the stored
 * buffers to the effect. Dispose releases the buffers and leaves the effect alone.
 */
using System;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Effects;

namespace QUARONEX.LibViewer.View3D.Helpers;


public static class DrawableMeshHelpers
{
    /// <summary>
    /// The array converts implicitly to a ReadOnlySpan, so this ends in the same span constructor
    /// as the overload below.
    /// </summary>
    public static DrawableMesh<TV, TE> Create<TV, TE>(TE effect, PrimitiveTopology primitiveTopology, EffectMode sidedness, TV[] vertices)
        where TV : unmanaged, IVertex
        where TE : EffectBase<TV>, IStandardEffect
        => new DrawableMesh<TV, TE>(effect, primitiveTopology, sidedness, vertices);

    public static DrawableMesh<TV, TE> Create<TV, TE>(TE effect, PrimitiveTopology primitiveTopology, EffectMode sidedness, ReadOnlySpan<TV> vertices)
        where TV : unmanaged, IVertex
        where TE : EffectBase<TV>, IStandardEffect
        => new DrawableMesh<TV, TE>(effect, primitiveTopology, sidedness, vertices);

    /// <summary>
    /// Each inner array becomes its own vertex buffer; an empty outer array yields a mesh with no
    /// buffers, whose Draw does nothing and whose size is zero.
    /// </summary>
    public static MultiDrawableMesh<TV, TE> Create<TV, TE>(TE effect, PrimitiveTopology primitiveTopology, EffectMode sidedness, TV[][] vertices)
        where TV : unmanaged, IVertex
        where TE : EffectBase<TV>, IStandardEffect
        => new MultiDrawableMesh<TV, TE>(effect, primitiveTopology, sidedness, vertices);
}


public sealed class MultiDrawableMesh<TV, TE> : IDrawableMesh
    where TV : unmanaged, IVertex
    where TE : EffectBase<TV>, IStandardEffect
{
    public readonly TE Effect;
    public readonly PrimitiveTopology PrimitiveTopology;
    public readonly EffectMode Sidedness;

    /// <summary>
    /// Holds one buffer per input array, in input order, and Draw issues them in that order.
    /// </summary>
    public readonly VertexBuffer<TV>[] VertexBuffers;
    /// <summary>
    /// Summed once in the constructor rather than on each query.
    /// </summary>
    private readonly int resourceSizeInBytes;

    public MultiDrawableMesh(TE effect, PrimitiveTopology primitiveTopology, EffectMode sidedness, TV[][] vertices)
    {
        Effect = effect;
        PrimitiveTopology = primitiveTopology;
        Sidedness = sidedness;

        this.VertexBuffers = new VertexBuffer<TV>[vertices.Length];
        for (int i = 0; i < this.VertexBuffers.Length; i++)
        {
            this.VertexBuffers[i] = VertexBuffer.New<TV>(effect.Device, vertices[i]);
            // A buffer's bytes are its element size times its element count; for example, two
            // buffers of 100 vertices at 32 bytes each add up to 6400.
            this.resourceSizeInBytes += this.VertexBuffers[i].ElementSize * this.VertexBuffers[i].ElementCount;
        }
    }

    public int ResourceSizeInBytes => this.resourceSizeInBytes;

    /// <summary>
    /// Sidedness is OR-ed into whatever mode the caller passes, so the mesh's own face setting is
    /// applied alongside the requested mode.
    /// </summary>
    public void SetShaders(ID3D11DeviceContext context, EffectMode mode) => Effect.SetShaders(context, PrimitiveTopology, mode | Sidedness);

    /// <summary>
    /// Binds no shaders itself: every buffer is drawn with whatever SetShaders last bound, so all
    /// parts share one effect state.
    /// </summary>
    public void Draw(ID3D11DeviceContext context)
    {
        foreach (var vertexBuffer in this.VertexBuffers)
        {
            this.Effect.Draw(context, vertexBuffer);
        }
    }

    /// <summary>
    /// Only the buffers are released; the effect is not disposed here.
    /// </summary>
    public void Dispose()
    {
        foreach (var vertexBuffer in this.VertexBuffers)
        {
            vertexBuffer.Dispose();
        }
    }
}


public sealed class DrawableMesh<TV, TE> : IDrawableMesh
    where TV : unmanaged, IVertex
    where TE : EffectBase<TV>, IStandardEffect
{
    public readonly TE Effect;
    public readonly PrimitiveTopology PrimitiveTopology;
    public readonly EffectMode Sidedness;

    public readonly VertexBuffer<TV> VertexBuffer;

    public DrawableMesh(TE effect, PrimitiveTopology primitiveTopology, EffectMode sidedness, ReadOnlySpan<TV> vertices)
    {
        Effect = effect;
        PrimitiveTopology = primitiveTopology;
        Sidedness = sidedness;

        // The full name is needed because inside this class VertexBuffer names the field, not the
        // helper type that provides New.
        this.VertexBuffer = QUARONEX.LibViewer.View3D.Helpers.VertexBuffer.New<TV>(effect.Device, vertices);
    }

    public int ResourceSizeInBytes => this.VertexBuffer.ElementSize * this.VertexBuffer.ElementCount;

    public void SetShaders(ID3D11DeviceContext context, EffectMode mode) => Effect.SetShaders(context, PrimitiveTopology, mode | Sidedness);

    public void Draw(ID3D11DeviceContext context) => Effect.Draw(context, this.VertexBuffer);

    public void Dispose()
    {
        this.VertexBuffer.Dispose();
    }
}


/// <summary>
/// Basic drawable mesh implementation
/// </summary>
/// <typeparam name="TV">Vertex type</typeparam>
/// <typeparam name="TI">Index type</typeparam>
public class IndexedDrawableMesh<TV, TI, TE> : IDrawableMesh
    where TV : unmanaged, IVertex
    where TI : unmanaged
    where TE : EffectBase<TV>, IStandardEffect
{
    public readonly TE Effect;
    public readonly PrimitiveTopology PrimitiveTopology;
    public readonly EffectMode Sidedness;

    public readonly VertexBuffer<TV> VertexBuffer;
    public readonly IndexBuffer<TI> IndexBuffer;

    /// <summary>
    /// The buffers are stored without copying, yet Dispose releases both, so disposing this mesh
    /// also ends them for any other holder of the same buffers.
    /// </summary>
    public IndexedDrawableMesh(TE effect, PrimitiveTopology primitiveTopology, EffectMode sidedness, VertexBuffer<TV> vertexBuffer, IndexBuffer<TI> indexBuffer)
    {
        Effect = effect;
        PrimitiveTopology = primitiveTopology;
        Sidedness = sidedness;

        this.VertexBuffer = vertexBuffer;
        this.IndexBuffer = indexBuffer;
    }

    /// <summary>
    /// Counts both buffers; for example, 24 vertices of 32 bytes and 36 indices of 2 bytes give 768
    /// + 72 = 840.
    /// </summary>
    public int ResourceSizeInBytes => this.VertexBuffer.ElementSize * this.VertexBuffer.ElementCount + this.IndexBuffer.ElementSize * this.IndexBuffer.ElementCount;

    public void SetShaders(ID3D11DeviceContext context, EffectMode mode) => Effect.SetShaders(context, PrimitiveTopology, mode | Sidedness);

    public void Draw(ID3D11DeviceContext context) => Effect.DrawIndexed(context, this.VertexBuffer, this.IndexBuffer);

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases the buffers only when disposing is true; overrides can extend the cleanup.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.VertexBuffer.Dispose();
            this.IndexBuffer.Dispose();
        }
    }
}


/// <summary>
/// Drawable mesh allowing transform and lighting effect
/// </summary>
/// <typeparam name="TV">Vertex type satisfying <see cref="IVertexPosition"/></typeparam>
/// <typeparam name="TI">Index type</typeparam>
public class StandardEffectIndexedDrawableMesh<TV, TI>(
    StandardEffect<TV> effect,
    PrimitiveTopology primitiveTopology,
    EffectMode sidedness,
    VertexBuffer<TV> vertexBuffer,
    IndexBuffer<TI> indexBuffer
  ) : IndexedDrawableMesh<TV, TI, StandardEffect<TV>>(effect, primitiveTopology, sidedness, vertexBuffer, indexBuffer)
    where TV : unmanaged, IVertexPosition
    where TI : unmanaged;
