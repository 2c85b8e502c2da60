/*
 * Reads a PLY file into memory in one pass over its elements and builds a single-node Model from
 * it. Vertex, face and edge items go into accumulators. A material element with exactly one item
 * becomes shader factors through a specular-glossiness to metallic-roughness conversion. Vertex
 * attributes become accessors registered with one shared ModelData, which holds every buffer
 * created here. Faces give one primitive set, or one set per texture when several texture files
 * are listed, and edges give a line list. All the sets go into one mesh with Z as the up axis.
 */
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Effects;
using Vortice.DXGI;
using Vortice.Mathematics;
using static QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelMaterial;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Loads a ply model. It loads it completely into memory.
/// </summary>
public static class PlyLoader
{
    /// <summary>
    /// Read by ToIndices for every load. When true and the vertex count is below 65535, index
    /// buffers hold 16-bit values, which halves their size.
    /// </summary>
    public static bool ConvertIndicesTo16BitIfPossible = true;

    /// <summary>
    /// Loads a ply file into a single model node. Faces referencing multiple textures
    /// are split into separate primitives, one per texture.
    /// </summary>
    public static Model LoadModel(string filePath)
    {
        // Read the whole file
        PlyVertexData? plyVertices = null;
        // Each of these stays null when the file has no element of that name, and later steps
        // branch on that.
        PlyFaceData?   plyFaces    = null;
        PlyEdgeData?   plyEdges    = null;
        PlyFile        ply;
        // Plain white factors, replaced only when a material element with exactly one item is
        // found.
        var            materialData = new MaterialShaderData(Color3Ex.White3);
        using (var fs = FS.OpenFile(filePath))
        {
            ply = PlyFile.Open(fs.Stream);
            // The stream is sequential, so each branch must consume every item of its element;
            // otherwise the next element would start reading mid-data.
            foreach (var element in ply.EnumerateElements())
            {
                if ("vertex".Equals(element.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Each ReadItem loads the next item's property values, and AccumulateCurrent
                    // copies them into the growing arrays.
                    plyVertices = new PlyVertexData(element, element.ElementCount);
                    for (int v = 0; v < plyVertices.VertexCount; v++)
                    {
                        element.ReadItem();
                        plyVertices.AccumulateCurrent();
                    }
                }
                else if ("face".Equals(element.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The texture count is passed so that faces can later be grouped by the
                    // texture they reference.
                    plyFaces = new PlyFaceData(element, (int)element.ElementCount, ply.TextureFiles.Count);
                    for (var v = 0L; v < element.ElementCount; ++v)
                    {
                        element.ReadItem();
                        plyFaces.AccumulateCurrent();
                    }
                }
                else if ("edge".Equals(element.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    plyEdges = new PlyEdgeData(element);
                    for (int v = 0; v < plyEdges.EdgeCount; v++)
                    {
                        element.ReadItem();
                        plyEdges.AccumulateCurrent();
                    }
                }
                else if ("material".Equals(element.Name, StringComparison.InvariantCultureIgnoreCase) && element.ElementCount == 1)
                {
                    // Note, that the implementation of ply are quite spread. So we fall back
                    // to using specular glossiness and convert.
                    element.ReadItem();
                    var specularMaterial = new PbrConversion.SpecularGlossiness(Color3Ex.White3);
                    // Byte channels are scaled to 0..1, so 128 gives about 0.502. If a lookup
                    // yields nothing or a property of another type, the as-cast gives null and the
                    // fallback after ?? applies.
                    specularMaterial.opacity = ((element["diffuse_alpha"] as PlyProperty<byte>)?.Current / 255.0f) ?? 1f;
                    specularMaterial.diffuse = new Color3(
                        ((element["diffuse_red"] as PlyProperty<byte>)?.Current / 255.0f) ?? 1f,
                        ((element["diffuse_green"] as PlyProperty<byte>)?.Current / 255.0f) ?? 1f,
                        ((element["diffuse_blue"] as PlyProperty<byte>)?.Current / 255.0f) ?? 1f);
                    // The coefficient scales the colour, and its default of 1 leaves it unchanged.
                    specularMaterial.diffuse = specularMaterial.diffuse.Multiplied(
                        ((element["diffuse_coeff"] as PlyProperty<float>)?.Current) ?? 1f);
                    // Missing specular channels default to 0, so a file without them gives a black
                    // specular term.
                    specularMaterial.specular = new Color3(
                        ((element["specular_red"] as PlyProperty<byte>)?.Current / 255.0f) ?? 0f,
                        ((element["specular_green"] as PlyProperty<byte>)?.Current / 255.0f) ?? 0f,
                        ((element["specular_blue"] as PlyProperty<byte>)?.Current / 255.0f) ?? 0f);
                    specularMaterial.specular = specularMaterial.specular.Multiplied(
                        ((element["specular_coeff"] as PlyProperty<float>)?.Current) ?? 1f);
                    // Shininess is turned into glossiness before the conversion, and a missing
                    // specular_power counts as 0.
                    specularMaterial.glossiness =
                        PbrConversion.ShininessToGlossiness(
                            ((element["specular_power"] as PlyProperty<float>)?.Current) ?? 0);
                    // The converted factors go into the one MaterialShaderData that every face and
                    // edge primitive below uses.
                    var metallic = PbrConversion.ConvertToMetallicRoughness(specularMaterial);
                    materialData.AlbedoFactor    = metallic.baseColor;
                    materialData.OpacityFactor   = metallic.opacity;
                    materialData.MetallicFactor  = metallic.metallic;
                    materialData.RoughnessFactor = metallic.roughness;
                }
                else
                {
                    // unhandled, just read past it
                    element.ReadAllItems();
                }
            }
        }

        string modelName = Path.GetFileNameWithoutExtension(filePath);
        // Texture paths in the file are resolved against this directory.
        string modelDir  = Path.GetDirectoryName(filePath)!;

        // To the model data
        List<ModelPrimitives> modelMeshes = new List<ModelPrimitives>();
        var                   modelData   = new ModelData();
        // A vertex element is required: plyVertices is dereferenced here without a null check.
        var primPositions   = ToAccessor(modelData, plyVertices!.Positions, Format.R32G32B32_Float);
        // The list overload of ToAccessor returns null for an attribute the file lacks, so
        // optional attributes flow on as null accessors.
        var primTexCoords   = ToAccessor(modelData, plyVertices.Texcoord, Format.R32G32_Float);
        var primNormals     = ToAccessor(modelData, plyVertices.Normals, Format.R32G32B32_Float);
        var primColorBytes  = ToAccessor(modelData, plyVertices.ByteColors,
            Format.R8G8B8A8_UNorm);
        // Four float colour components select an RGBA float format, and any other count selects
        // RGB.
        var primColorFloats = ToAccessor(modelData, plyVertices.FloatColors,
            plyVertices.FloatColors != null && plyVertices.FloatColors.PropertyCount == 4 ? Format.R32G32B32A32_Float : Format.R32G32B32_Float);
        // Byte colours win when the file has both byte and float colours.
        var primColors = primColorBytes ?? primColorFloats;


        if (plyFaces != null && plyFaces.Indices.Count > 0)
        {
            // With zero or one texture file, all faces form one set with texIndex 0.
            // CreateFacePrimitives loads an image only when that index is inside the texture list,
            // so zero textures means no image.
            if (ply.TextureFiles.Count <= 1)
            {
                modelMeshes.Add(CreateFacePrimitives(ply, modelDir, 0, modelData, materialData,
                    plyVertices!.VertexCount, plyFaces.OnlyTriangles,
                    plyFaces.IndexCountPerFace,
                    plyFaces.Indices.Buffer, plyFaces.Indices.Count,
                    plyFaces.TextureCoords?.Buffer,
                    primPositions, primTexCoords, primColors, primNormals));
            }
            else
            {
                // Returns one group per texture index. Group i is drawn with texture file i, which
                // is why the loop index is passed as texIndex.
                var texturedFaces = plyFaces.SplitPerTextures(plyVertices!.VertexCount);
                for (var i = 0; i < texturedFaces.Length; ++i)
                {
                    var perTexture = texturedFaces[i];
                    // Textures no face refers to produce no primitives.
                    if (perTexture.Indices.Length == 0) continue;

                    modelMeshes.Add(CreateFacePrimitives(ply, modelDir, i, modelData, materialData,
                        plyVertices!.VertexCount, plyFaces.OnlyTriangles,
                        perTexture.IndexCountPerFace,
                        perTexture.Indices, perTexture.Indices.Length,
                        perTexture.TextureCoords,
                        primPositions, primTexCoords, primColors, primNormals));
                }
            }
        }

        if (plyEdges != null)
        {
            // Edges index the same position accessor as faces, so they share vertex data.
            var primIndices = ToIndices(modelData, plyEdges.Indices.Array, plyEdges.Indices.Count, plyVertices!.VertexCount);
            bool useVertexFormat = true;
            ModelPrimitivesAttribute? vertexColorAttrib = null;
            // Per-vertex colours take precedence over per-edge colours.
            if (primColors != null)
                vertexColorAttrib = new ModelPrimitivesAttribute(primColors, ModelSemantic.Color, primIndices);
            else if(plyEdges.ByteColorsPerEdge != null || plyEdges.FloatColorsPerEdge != null)
            {
                // Per-edge colours do not line up with the vertex indices, so the non-vertex
                // layout is used together with its own index list.
                useVertexFormat = false;
                // we don't use the indices list here.. we need the default index for vertices instead and live with the doubling of the values
                int[] indices = new int[2 * plyEdges.EdgeCount];
                // Both ends of edge e point to colour entry e: edges 0 and 1 give indices 0,0,1,1.
                for (int v = 0; v < indices.Length; ++v)
                    indices[v] = v / 2;
                // The vertex count passed here equals EdgeCount, because that many colour entries
                // exist, and it decides between 16-bit and 32-bit indices.
                var primEdgeIndices = ToIndices(modelData, indices, indices.Length, indices.Length / 2);

                if (plyEdges.ByteColorsPerEdge != null)
                    vertexColorAttrib = new ModelPrimitivesAttribute(
                        ToAccessor(modelData, plyEdges.ByteColorsPerEdge.Array, plyEdges.ByteColorsPerEdge.PropertyCount, plyEdges.ByteColorsPerEdge.Count, Format.R8G8B8A8_UNorm),
                                   ModelSemantic.Color, primEdgeIndices);
                else
                    vertexColorAttrib = new ModelPrimitivesAttribute(
                        ToAccessor(modelData, plyEdges.FloatColorsPerEdge!.Array, plyEdges.FloatColorsPerEdge.PropertyCount, plyEdges.FloatColorsPerEdge.Count, 
                                   plyEdges.FloatColorsPerEdge.PropertyCount == 4 ? Format.R32G32B32A32_Float : Format.R32G32B32_Float),
                                   ModelSemantic.Color, primEdgeIndices);
            }

            // we use no textures, but colored vertices instead
            var edgePrimitives =
                new ModelPrimitives(PrimitiveType.LineList, 
                    null, 
                    new ModelPrimitivesAttribute(primPositions, ModelSemantic.Position, primIndices),
                    null, 
                    null,
                    null,
                    vertexColorAttrib,
                    primNormals == null ? null : new ModelPrimitivesAttribute(primNormals, ModelSemantic.Normal, primIndices), 
                    null, 
                    useVertexFormat, 
                    new ModelMaterial(materialData, true, EffectMode.FlipTexcY | EffectMode.AlphaClip ));
            // Edges reuse the material factors but get no texture.
            modelMeshes.Add(edgePrimitives);
        }

        var plyModel = new ModelNode(new ModelMesh(modelMeshes), null);
        // The model is marked Z-up with a scale of 1 and keeps the file name and path.
        var model    = new Model(modelData, plyModel, Layer.ModelUpAxis.Z, 1.0, modelName, filePath);
        return model;
    }

    /// <summary>
    /// Creates a ModelPrimitives, typically one ore multiple triangles or quad lists.
    /// The difference to edges is, that they need the material to be known.
    /// </summary>
    static ModelPrimitives CreateFacePrimitives(
        PlyFile ply, string folder,
        int texIndex,
        ModelData modelData,
        in  MaterialShaderData materialData,
        int vertexCount,
        bool onlyTriangles, int[] vertCountPerPoly,
        int[] indexData, int indexCount, float[]? perFaceTexCoords,
        ModelAccessor positions,
        ModelAccessor? texcoords,
        ModelAccessor? colors,
        ModelAccessor? normals
        )
    {
        ModelImage? texColor    = null;
        // Groups whose index has no texture file are drawn untextured.
        if (texIndex < ply.TextureFiles.Count)
        {
            var  relativeTexture  = ply.TextureFiles[texIndex];
            var  absoluteTexture  = Path.Combine(folder, relativeTexture);
            // Textures are loaded as sRGB with four channels, and the alpha clip threshold is
            // taken from the material data.
            var  tdim        = new TextureOptions(0, TextureFlags.ForceSRGB | TextureFlags.ForceRGBA, materialData.AlphaClipOff);
            texColor = modelData.CreateModelImage(modelData.CreateFileTextureSource(absoluteTexture), tdim);
        }

        var material = new ModelMaterial(materialData, true, EffectMode.FlipTexcY | EffectMode.AlphaClip, 
            texColor, null, null, null, null);
        PrimitiveType primType    = PrimitiveType.TriangleList;
        PolyInfo?     primPolyInfo = null;
        // Mixed or non-triangle faces need PolyInfo built from the per-face vertex counts, and it
        // also picks the primitive type through the out parameter.
        if (!onlyTriangles)
        {
            primPolyInfo = PolyInfo.CreatePolyInfo(vertCountPerPoly, out primType);
        }

        var indices = ToIndices(modelData, indexData, indexCount, vertexCount);

        // Nullable because it is passed on as a tri-state layout flag; only true and false are set
        // here.
        bool? useVertexFormat = true;
        ModelPrimitivesAttribute? texcoordAttrib = null;
        // Per-vertex texture coordinates are preferred over per-face-corner coordinates.
        if (texcoords != null)
            texcoordAttrib = new ModelPrimitivesAttribute(texcoords, ModelSemantic.TexCoord, indices);
        else if (perFaceTexCoords != null)
        {
            // Per-corner coordinates hold two floats per index and are not indexed. For 3
            // triangles there are 9 indices, so 18 floats become 9 entries, and useVertexFormat is
            // switched off.
            texcoordAttrib = new ModelPrimitivesAttribute(
                ToAccessor(modelData, perFaceTexCoords, 2, 2 * indexCount, Format.R32G32_Float), 
                ModelSemantic.TexCoord);
            useVertexFormat = false;
        }

        // Vertex colours are attached only when there are no texture coordinates, so textured
        // faces show the texture instead.
        return new ModelPrimitives(primType, primPolyInfo,
            new ModelPrimitivesAttribute(positions, ModelSemantic.Position, indices),
            texcoordAttrib,
            null,
            null,
            (colors != null && texcoordAttrib == null) ? new ModelPrimitivesAttribute(colors, ModelSemantic.Color, indices) : null,
            normals != null ? new ModelPrimitivesAttribute(normals, ModelSemantic.Normal, indices) : null,
            null, useVertexFormat, material);
    }

    /// <summary>
    /// Builds a colour accumulator from red, green and blue properties of type T in that order,
    /// which matches the RGBA formats used above. It returns null if any of the three is missing or
    /// of another type. An existing alpha is appended; when forceAlpha is set and alpha is absent,
    /// a dummy filled with defaultAlpha is used, so a byte RGB file then yields four properties.
    /// </summary>
    internal static PlyAccumulateProperties<T>? createColorAccumulator<T>(PlyElement element, bool forceAlpha, T defaultAlpha)
    {
        var alpha = element["alpha"] as PlyProperty<T>;
        var red   = element["red"] as PlyProperty<T>;
        if (red != null)
        {
            var green = element["green"] as PlyProperty<T>;
            if (green != null)
            {
                var blue = element["blue"] as PlyProperty<T>;
                if (blue != null)
                {
                    var l = new List<PlyProperty<T>>();
                    l.Add(red);
                    l.Add(green);
                    l.Add(blue);
                    if (forceAlpha && alpha == null)
                    {
                        alpha = PlyProperty<T>.CreateDummy("dummyAlpha", defaultAlpha);
                    }

                    if (alpha != null)
                    {
                        l.Add(alpha);
                    }

                    return new PlyAccumulateProperties<T>(element.ElementCount, l.ToArray());
                }
            }
        }

        return null;
    }

    /// <summary>
    /// For 1000 vertices the indices become R16_UInt, while for 70000 the int array is used
    /// directly as R32_UInt. Only the first count values of data are used in either branch.
    /// </summary>
    static ModelPrimitivesIndices ToIndices(IDisposablesList disposablesList, int[] data,int count, int vertexCount)
    {
        ModelAccessor acc;
        if (ConvertIndicesTo16BitIfPossible && vertexCount < 65535)
        {
            // The ushort cast keeps an index unchanged only while it is below 65536, and the
            // vertex-count check above is what keeps the indices in that range.
            ushort[] ishort = new ushort[count];
            for (int i = 0; i < ishort.Length; ++i)
                ishort[i] = (ushort)data[i];
            acc = ModelAccessor.CreateFromManaged<ushort>(disposablesList, ishort,
                Format.R16_UInt, count);
        }
        else
        {
            acc = ModelAccessor.CreateFromManaged<Int32>(disposablesList, data,
                Format.R32_UInt, count);
        }

        return new ModelPrimitivesIndices(acc);
    }
    
    /// <summary>
    /// Creates a model accessor from accumulated properties. Allows null
    /// </summary>
    static ModelAccessor? ToAccessor<T>(ModelData modelData, PlyAccumulateProperties<T>? list, Format format) where T: unmanaged
    {
        // Passes null on for attributes the file does not have.
        if (list == null) return null;
        return ToAccessor(modelData, list.Array, list.PropertyCount, list.Count, format);
    }

    /// <summary>
    /// Creates a model accessor from an array
    /// </summary>
    static ModelAccessor ToAccessor<T>(ModelData modelData, T[] data, int propCount, int count, Format format) where T: unmanaged
    {
        // The buffer view is registered with modelData, which holds it for as long as the model
        // does. The element count divides total scalars by components per element: 300 floats with
        // 3 components give 100 positions.
        return new ModelAccessor(
            modelData.RegisterDisposable(ModelBufferView.CreateFromManaged(data, propCount, count)),
            0, format, count / propCount);
    }
}
