/*
 * Turns one ModelPrimitives set into GPU-ready state for drawing. The constructor first loads the
 * material's constants, textures and samplers. It then picks an effect based on which vertex
 * attributes and textures are present, and asks that effect for input layouts. Next it reshapes
 * the data: attributes are copied when their index data differ, polygon lists and triangle fans
 * become triangle lists, and line loops become line strips through newly built index buffers.
 * Every stream and the indices are then uploaded through VertexBufferBindingEx and
 * IndexBufferBindingEx, all sharing the caller's bufferBytesLoaded counter. Dispose releases the
 * accessor resources behind the bindings.
 */
using System;
using Vortice.Direct3D11;
using QUARONEX.LibGo.Xml;
using Vortice.Direct3D;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

public sealed class ModelPrimitivesResource:
    IDisposable
{
    public readonly ModelEffect Effect;
    public readonly ModelPrimitives Primitives;
    public readonly PrimitiveTopology PrimitiveTopology;
    /// <summary>
    /// VertexCount is the position element count after any copying below, not the source count.
    /// IndexCount is zero when there is no index buffer.
    /// </summary>
    public readonly int VertexCount;
    public readonly int IndexCount;
    public readonly ID3D11InputLayout InputLayout;
    public readonly ID3D11InputLayout InputLayoutInstanced;
    /// <summary>
    /// Any of these bindings may be empty (null Attribute and Buffer) when its attribute is absent.
    /// The texture-coordinate bindings may alias one another after the fallback at the end of the
    /// constructor.
    /// </summary>
    public VertexBufferBindingEx PositionsBinding;
    public VertexBufferBindingEx ColorTexCoordsBinding;
    public VertexBufferBindingEx OcRoMeTexCoordsBinding;
    public VertexBufferBindingEx NormalTexCoordsBinding;
    public VertexBufferBindingEx ColorsBinding;
    public VertexBufferBindingEx NormalsBinding;
    public VertexBufferBindingEx TangentsBinding;
    public IndexBufferBindingEx IndexBinding;
    public MaterialShaderData Material;
    public bool DoubleSided;
    public readonly ShaderResourceView<ID3D11Texture2D> AlbedoTextureView;
    public readonly ID3D11SamplerState AlbedoSamplerState;
    public readonly ShaderResourceView<ID3D11Texture2D> EmissiveTextureView;
    public readonly ID3D11SamplerState EmissiveSamplerState;
    public readonly ShaderResourceView<ID3D11Texture2D> OcRoMeTextureView;
    public readonly ID3D11SamplerState OcRoMeSamplerState;
    public readonly ShaderResourceView<ID3D11Texture2D> NormalTextureView;
    public readonly ID3D11SamplerState NormalSamplerState;

    /// <summary>
    /// bufferBytesLoaded is passed by reference to every buffer upload, so a single counter can
    /// total bytes across many resources.
    /// </summary>
    public ModelPrimitivesResource(
        ModelPrimitives primitives,
        ResourceCache cache,
        ImportErrorLogger errorLogger,
        ref long bufferBytesLoaded)
    {
        // Straight copies and generated index data are registered with this list, whose using
        // block closes when the constructor returns.
        using (SimpleDisposablesList disposablesList = new())
        {
            DXContent content = cache.Content;
            ID3D11Device device = content.Device;

            Primitives = primitives;
            DoubleSided = primitives.Material.DoubleSided;
            // Fills the material constants and the four texture and sampler pairs directly into
            // readonly fields; these out arguments are allowed only because this is the
            // constructor.
            primitives.Material.LoadResource(
                cache,
                errorLogger,
                out Material, 
                out AlbedoTextureView, out AlbedoSamplerState,
                out EmissiveTextureView, out EmissiveSamplerState,
                out OcRoMeTextureView, out OcRoMeSamplerState,
                out NormalTextureView, out NormalSamplerState);

            bool hasVertexColors = primitives.Colors != null;
            bool hasVertexNormals = primitives.Normals != null;
            bool hasVertexTangents = primitives.Tangents != null;
            // Texture coordinates count only when a texture that reads them exists. Color
            // coordinates need an albedo or emissive texture, and the other two sets each need
            // their own texture.
            bool hasColorMapCoordinates =
                primitives.ColorTexCoords != null &&
                (primitives.Material.AlbedoTexture != null ||
                 primitives.Material.EmissiveTexture != null);
            bool hasNormalMapCoordinates =
                primitives.NormalTexCoords != null &&
                primitives.Material.NormalTexture != null;
            bool hasOcRoMeMapCoordinates =
                primitives.OcRoMeTexCoords != null &&
                primitives.Material.OcRoMeTexture != null;

            // There are two mirrored trees that differ only in the VertColor suffix. A normal map
            // wins first and is then refined by normals and tangents. Otherwise normals select a
            // lit effect, ranked ORM first, then color texture, then plain. Without normals, only
            // color coordinates decide between the unlit effects. Example: colors, normals and
            // color coordinates with no ORM or normal map give EffectModelLitColTexVertColor.
            if (hasVertexColors)
            {
                if (hasNormalMapCoordinates)
                {
                    if (hasVertexNormals)
                    {
                        if (hasVertexTangents)
                        {
                            Effect = content.EffectModelLitColTexOrmTexNormTexTangentVertColor;
                        }
                        else
                        {
                            Effect = content.EffectModelLitColTexOrmTexNormTexTDDVertColor;
                        }
                    }
                    else
                    {
                        Effect = content.EffectModelLitColTexOrmTexNormTexObjectSpaceVertColor;
                    }
                }
                else if (hasVertexNormals)
                {
                    if (hasOcRoMeMapCoordinates)
                    {
                        Effect = content.EffectModelLitColTexOrmTexVertColor;
                    }
                    else if (hasColorMapCoordinates)
                    {
                        Effect = content.EffectModelLitColTexVertColor;
                    }
                    else
                    {
                        Effect = content.EffectModelLitVertColor;
                    }
                }
                else if (hasColorMapCoordinates)
                {
                    Effect = content.EffectModelUnlitColTexVertColor;
                }
                else
                {
                    Effect = content.EffectModelUnlitVertColor;
                }
            }
            else
            {
                if (hasNormalMapCoordinates)
                {
                    if (hasVertexNormals)
                    {
                        if (hasVertexTangents)
                        {
                            Effect = content.EffectModelLitColTexOrmTexNormTexTangent;
                        }
                        else
                        {
                            Effect = content.EffectModelLitColTexOrmTexNormTexTDD;
                        }
                    }
                    else
                    {
                        Effect = content.EffectModelLitColTexOrmTexNormTexObjectSpace;
                    }
                }
                else if (hasVertexNormals)
                {
                    if (hasOcRoMeMapCoordinates)
                    {
                        Effect = content.EffectModelLitColTexOrmTex;
                    }
                    else if (hasColorMapCoordinates)
                    {
                        Effect = content.EffectModelLitColTex;
                    }
                    else
                    {
                        Effect = content.EffectModelLit;
                    }
                }
                else if (hasColorMapCoordinates)
                {
                    Effect = content.EffectModelUnlitColTex;
                }
                else
                {
                    Effect = content.EffectModelUnlit;
                }
            }
            // The layouts are built from the primitives as given, before any of the copying below.
            Effect.GetInputLayout(device, primitives, out InputLayout, out InputLayoutInstanced);

            ModelPrimitivesAttribute positions = primitives.Positions;
            ModelPrimitivesAttribute colorTexCoords = primitives.ColorTexCoords;
            ModelPrimitivesAttribute ormTexCoords = primitives.OcRoMeTexCoords;
            ModelPrimitivesAttribute normTexCoords = primitives.NormalTexCoords;
            ModelPrimitivesAttribute colors = primitives.Colors;
            ModelPrimitivesAttribute normals = primitives.Normals;
            ModelPrimitivesAttribute tangents = primitives.Tangents;
            ModelPrimitivesIndices indices;
            // When all attributes share one index list, those indices drive the draw directly.
            // Otherwise each attribute is replaced by a straight copy and indices is cleared, so
            // drawing is non-indexed unless a conversion below builds new indices.
            if (primitives.HasSameIndexData())
            {
                indices = positions.Indices;
            }
            else
            {
                indices = null;
                {
                    positions = positions.CreateStraightCopy(disposablesList);
                    colorTexCoords = colorTexCoords?.CreateStraightCopy(disposablesList);
                    // Reference checks let attributes that are the same object share a single
                    // copy, so shared texture coordinates are not copied twice.
                    if (ormTexCoords != null)
                    {
                        if (primitives.OcRoMeTexCoords == primitives.ColorTexCoords)
                        {
                            ormTexCoords = colorTexCoords;
                        }
                        else
                        {
                            ormTexCoords = ormTexCoords.CreateStraightCopy(disposablesList);
                        }
                    }
                    if (normTexCoords != null)
                    {
                        if (primitives.NormalTexCoords == primitives.ColorTexCoords)
                        {
                            normTexCoords = colorTexCoords;
                        }
                        else if (primitives.NormalTexCoords == primitives.OcRoMeTexCoords)
                        {
                            normTexCoords = ormTexCoords;
                        }
                        else
                        {
                            normTexCoords = normTexCoords.CreateStraightCopy(disposablesList);
                        }
                    }
                    colors = colors?.CreateStraightCopy(disposablesList);
                    normals = normals?.CreateStraightCopy(disposablesList);
                    tangents = tangents?.CreateStraightCopy(disposablesList);
                }
            }

            // Each polygon is fanned from its first corner. A 4-vertex polygon starting at n gives
            // triangles (n, n+1, n+2) and (n, n+2, n+3), and n then advances by the vertex count.
            if (Primitives.PrimitiveType == PrimitiveType.PolyList)
            {
                PrimitiveTopology = PrimitiveTopology.TriangleList;
                // PolyInfo's TriangleCount is the sum of vertCount - 2, so the new buffer holds
                // exactly three indices per triangle.
                int triangleCount = primitives.PolyInfo.TriangleCount;
                int indexCount = 3 * triangleCount;
                ModelPrimitivesIndices primitivesIndices = ModelPrimitivesIndices.CreateIndices(
                    disposablesList,
                    indexCount,
                    positions.Accessor.Count);
                int[] vertCounts = primitives.PolyInfo.VertCountPerPoly;
                using (var indicesSpan = primitivesIndices.CreatePinnedSpan())
                {
                    using (var positionIndicesSpan = positions.CreatePinnedIndicesSpan())
                    {
                        int indicesIndex = 0;
                        int n = 0;
                        foreach (int vertCount in vertCounts)
                        {
                            for (int i = 2; i < vertCount; i++)
                            {
                                indicesSpan.SetIndex(indicesIndex++, positionIndicesSpan[n]);
                                indicesSpan.SetIndex(indicesIndex++, positionIndicesSpan[n + i - 1]);
                                indicesSpan.SetIndex(indicesIndex++, positionIndicesSpan[n + i]);
                            }
                            n += vertCount;
                        }
                    }
                }
                indices = primitivesIndices;
            }
            else if (Primitives.PrimitiveType == PrimitiveType.TriangleFan)
            {
                PrimitiveTopology = PrimitiveTopology.TriangleList;
                // A fan of k indices gives k - 2 triangles that all share the first index. For k =
                // 5 that is 3 triangles and 9 indices, taken from positions (0,1,2), (0,2,3) and
                // (0,3,4).
                int numIndicesBefore = positions.GetIndexCount();
                int triangleCount = numIndicesBefore - 2;
                int indexCount = 3 * triangleCount;
                ModelPrimitivesIndices primitivesIndices = ModelPrimitivesIndices.CreateIndices(
                    disposablesList,
                    indexCount,
                    positions.Accessor.Count);
                using (var indicesSpan = primitivesIndices.CreatePinnedSpan())
                {
                    using (var positionIndicesSpan = positions.CreatePinnedIndicesSpan())
                    {
                        int indicesIndex = 0;
                        int e = 2 + triangleCount;
                        int indexBefore = positionIndicesSpan[0];
                        for (int i = 2; i < e; i++)
                        {
                            indicesSpan.SetIndex(indicesIndex++, indexBefore);
                            indicesSpan.SetIndex(indicesIndex++, positionIndicesSpan[i - 1]);
                            indicesSpan.SetIndex(indicesIndex++, positionIndicesSpan[i]);
                        }
                    }
                }
                indices = primitivesIndices;
            }
            else if (Primitives.PrimitiveType == PrimitiveType.LineLoop)
            {
                // A loop is closed by repeating its first index at the end of a strip, so 4
                // indices become 5.
                PrimitiveTopology = PrimitiveTopology.LineStrip;
                int numIndices = positions.GetIndexCount();
                int indexCount = numIndices + 1;
                ModelPrimitivesIndices primitivesIndices = ModelPrimitivesIndices.CreateIndices(
                    disposablesList,
                    indexCount,
                    positions.Accessor.Count);
                using (var indicesSpan = primitivesIndices.CreatePinnedSpan())
                {
                    using (var positionIndicesSpan = positions.CreatePinnedIndicesSpan())
                    {
                        for (int i = 0; i < numIndices; i++)
                        {
                            indicesSpan.SetIndex(i, positionIndicesSpan[i]);
                        }
                        // When there are no indices, the single extra slot gets 0.
                        indicesSpan.SetIndex(numIndices, numIndices > 0 ? positionIndicesSpan[0] : 0);
                    }
                }
                indices = primitivesIndices;
            }
            else
            {
                // The remaining types are converted by numeric value, so each such PrimitiveType
                // member must share its value with the matching PrimitiveTopology member.
                PrimitiveTopology = (Vortice.Direct3D.PrimitiveTopology)primitives.PrimitiveType;
            }
            PositionsBinding = new VertexBufferBindingEx(device, positions, ref bufferBytesLoaded);
            ColorsBinding = new VertexBufferBindingEx(device, colors, ref bufferBytesLoaded);
            NormalsBinding = new VertexBufferBindingEx(
                device,
                normals,
                ref bufferBytesLoaded);
            // Tangents are bound only when normals are, matching the effect choice above, which
            // picks a tangent effect only under hasVertexNormals.
            TangentsBinding = new VertexBufferBindingEx(
                device,
                (normals != null ? tangents : null),
                ref bufferBytesLoaded);
            ColorTexCoordsBinding = new VertexBufferBindingEx(device, colorTexCoords, ref bufferBytesLoaded);
            OcRoMeTexCoordsBinding = new VertexBufferBindingEx(device, ormTexCoords, ref bufferBytesLoaded);
            NormalTexCoordsBinding = new VertexBufferBindingEx(device, normTexCoords, ref bufferBytesLoaded);
            // A missing texture-coordinate stream borrows a present one: ORM borrows from normal,
            // then color borrows from ORM. With only normal coordinates, all three bindings end up
            // sharing that one buffer.
            if (NormalTexCoordsBinding.Attribute != null && OcRoMeTexCoordsBinding.Attribute == null)
            {
                OcRoMeTexCoordsBinding = NormalTexCoordsBinding;
            }
            if (OcRoMeTexCoordsBinding.Attribute != null && ColorTexCoordsBinding.Attribute == null)
            {
                ColorTexCoordsBinding = OcRoMeTexCoordsBinding;
            }
            if (indices != null)
            {
                // Direct3D 11 index buffers take only 16-bit or 32-bit indices, so 8-bit data is
                // widened first.
                if (indices.Accessor.ElementSizeInBytes == 1)
                {
                    indices = indices.Convert8BitTo16Bit(disposablesList);
                }
                // Index buffers are read without a stride, so interleaved or padded index data is
                // packed into a tight copy.
                if (indices.Accessor.ElementSizeInBytes != indices.Accessor.ByteStride)
                {
                    indices = indices.CreateCompactCopy(disposablesList);
                }
                IndexBinding = new IndexBufferBindingEx(device, indices, ref bufferBytesLoaded);
            }
            else
            {
                // default leaves Indices null, and Dispose skips it through its null check.
                IndexBinding = default;
            }
            VertexCount = positions.Accessor.Count;
            IndexCount = (indices != null ? indices.Accessor.Count : 0);
        }
    }

    /// <summary>
    /// Releases the accessor resource of each binding; empty bindings are passed over by the
    /// null-conditional checks.
    /// </summary>
    public void Dispose()
    {
        PositionsBinding.Attribute?.Accessor.DisposeResource();
        ColorTexCoordsBinding.Attribute?.Accessor.DisposeResource();
        OcRoMeTexCoordsBinding.Attribute?.Accessor.DisposeResource();
        NormalTexCoordsBinding.Attribute?.Accessor.DisposeResource();
        ColorsBinding.Attribute?.Accessor.DisposeResource();
        NormalsBinding.Attribute?.Accessor.DisposeResource();
        TangentsBinding.Attribute?.Accessor.DisposeResource();
        IndexBinding.Indices?.Accessor.DisposeResource();
    }
}
