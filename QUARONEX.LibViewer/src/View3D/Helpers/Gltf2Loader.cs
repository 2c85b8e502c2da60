/*
 * Builds a renderable Model from an already parsed glTF 2.0 document, loading each indexed glTF
 * object only when something first asks for it. LoadModel picks a scene, and the scene pulls in
 * nodes. Nodes pull in meshes, and meshes pull in materials and accessors. Accessors pull in
 * buffer views, which copy bytes out of buffers that come from a URI or from the binary chunk of a
 * .glb file. Materials pull in texture sources and samplers and pack occlusion, roughness and
 * metallic into one texture, while Draco-compressed primitives are decoded and copied into new
 * buffer views. Every object is cached by its glTF index, so shared references resolve to one
 * model object, and LoadModel disposes the raw buffers when it finishes.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Buffers.Binary;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Evergine.Bindings.Draco;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Effects;
using glTF2Loader.Schema;
using Newtonsoft.Json.Linq;
using Silk.NET.Maths;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;
using Accessor = glTF2Loader.Schema.Accessor;
using Buffer = glTF2Loader.Schema.Buffer;
using BufferView = glTF2Loader.Schema.BufferView;
using Image = glTF2Loader.Schema.Image;
using Material = glTF2Loader.Schema.Material;
using MeshPrimitive = glTF2Loader.Schema.MeshPrimitive;
using Node = glTF2Loader.Schema.Node;
using Scene = glTF2Loader.Schema.Scene;
using Texture = glTF2Loader.Schema.Texture;
using BoundingBox = Vortice.Mathematics.BoundingBox;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Each private cache field wraps one Load method of this class. Indexing a cache runs the loader
/// on first access and returns the stored result afterwards, so the order of loading follows the
/// references between glTF objects rather than the order of the arrays.
/// </summary>
public class Gltf2Loader : GltfLoader
{
    /// <summary>
    /// This is the source of every definition that the Load methods read. They index its arrays
    /// directly, so an index outside an array throws instead of being skipped.
    /// </summary>
    private readonly Gltf gltf;
    /// <summary>
    /// This holds the binary chunk of a .glb file. An empty memory means LoadInternalBuffer has no
    /// chunk to fall back on.
    /// </summary>
    private readonly Memory<byte> tempGlbBuffer;
    /// <summary>
    /// This is the only cache that LoadModel enumerates, disposes and clears. Everything built
    /// later has copied its bytes out of these owners.
    /// </summary>
    private readonly Cache<IMemoryOwner<byte>> internalBuffers;
    private readonly Cache<ModelBufferView> bufferViews;
    private readonly Cache<ModelAccessor> accessors;
    private readonly CacheTextureSources textureSources;
    /// <summary>
    /// The material is kept together with its texture-coordinate indices because LoadMesh needs
    /// both to decide which TEXCOORD attribute feeds each texture slot.
    /// </summary>
    private readonly Cache<Tuple<ModelMaterial, TextureCoordIndices>> materials;
    private readonly Cache<ModelMesh> meshes;
    /// <summary>
    /// Nodes use the cycle-guarding cache because a node's children are resolved through this same
    /// cache while that node is still loading.
    /// </summary>
    private readonly PreventCircularCache<ModelNode> nodes;
    /// <summary>
    /// A scene with no drawable nodes is stored as null, and a later lookup returns that null
    /// without rebuilding the scene.
    /// </summary>
    private readonly Cache<ModelNode> scenes;
    private readonly Cache<ModelSampler> samplers;
    /// <summary>
    /// This sampler is used for any glTF texture that names no sampler.
    /// </summary>
    private readonly ModelSampler DefaultSampler;

    /// <summary>
    /// Only wires each cache to its loader method. No glTF data is read until LoadModel starts the
    /// chain of lookups.
    /// </summary>
    public Gltf2Loader(string filePath, Gltf gltf, Memory<byte> tempGlbBuffer, BlobDictionary blobDictionary) : base(filePath, blobDictionary)
    {
        this.gltf = gltf;
        this.tempGlbBuffer = tempGlbBuffer;

        // These caches are created in dependency order, but the order has no effect, because
        // nothing runs until a cache is first indexed.
        internalBuffers = new Cache<IMemoryOwner<byte>>(LoadInternalBuffer);
        bufferViews = new Cache<ModelBufferView>(LoadBufferView);
        accessors = new Cache<ModelAccessor>(LoadAccessor);
        textureSources = new CacheTextureSources(LoadTextureSource);
        materials = new Cache<Tuple<ModelMaterial, TextureCoordIndices>>(LoadMaterial);
        meshes = new Cache<ModelMesh>(LoadMesh);
        nodes = new PreventCircularCache<ModelNode>(LoadNode);
        scenes = new Cache<ModelNode>(LoadScene);
        samplers = new Cache<ModelSampler>(LoadSampler);
        DefaultSampler = ModelSampler.Default;
    }

    // ----------------------------------------------------------------------------------
    // @@@ Loaders
    // ----------------------------------------------------------------------------------

    private IMemoryOwner<byte> LoadInternalBuffer(int index)
    {
        // The buffer is resolved from its URI when one is given. Otherwise, or when the URI yields
        // nothing, it comes from the GLB chunk.
        Buffer bufferDef = gltf.Buffers[index];

        if (!string.IsNullOrEmpty(bufferDef.Uri))
        {
            // LoadBufferFromUri belongs to the base loader and receives the declared byteLength. A
            // null result lets the GLB fallback below be tried.
            var fromUri = LoadBufferFromUri(bufferDef.Uri, bufferDef.ByteLength);
            if (fromUri != null) return fromUri;
        }
        // For a plain .gltf file the chunk is empty, so a buffer without a usable URI ends at the
        // NotSupportedException below.
        if (tempGlbBuffer.Length > 0)
        {
            // A buffer with no URI, or with the GLB placeholder URI, is read from the binary chunk
            // of a .glb file; a URI that failed to load also falls through to here.
            if (string.IsNullOrEmpty(bufferDef.Uri) || bufferDef.Uri == GLBURI)
            {
                // Extra trailing bytes in the chunk are allowed; only a chunk shorter than the
                // declared length is rejected.
                if (tempGlbBuffer.Length < bufferDef.ByteLength)
                {
                    throw new Exception("The Buffer Length is shorter than expected.");
                }
                // The GLB binary chunk is wrapped without copying, so its lifetime stays with the
                // caller; disposing this owner must not free tempGlbBuffer.
                return DummyMemoryOwner.CreateUnsafe(tempGlbBuffer);
            }
        }

        // Reached when there is neither a loadable URI nor a GLB chunk to fall back on.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Copies one buffer view's byte range into a ModelBufferView that modelData registers and so
    /// owns for the model's lifetime. For example, byteOffset 64 and byteLength 1200 copy bytes 64
    /// to 1263 of the buffer. A range that runs past the end of the buffer makes Slice throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    private ModelBufferView LoadBufferView(int index)
    {
        BufferView bufferViewDef = gltf.BufferViews[index];

        // Indexing internalBuffers loads the whole buffer the first time any view of it is used.
        // Later views of the same buffer reuse that owner.
        Memory<byte> buffer = internalBuffers[bufferViewDef.Buffer].Memory;
        // A missing byteStride is stored as -1, meaning the elements are tightly packed.
        var bufferView = modelData.RegisterDisposable(new ModelBufferView(bufferViewDef.ByteLength, bufferViewDef.ByteStride ?? -1));
        // The span covers exactly byteLength bytes, so the copy below fills it completely.
        var span = bufferView.GetSpan();
        // The view's bytes are copied into its own storage, which is what lets LoadModel dispose
        // the source buffers once the model is built.
        buffer.Span.Slice(bufferViewDef.ByteOffset, bufferViewDef.ByteLength).CopyTo(span);
        return bufferView;

    }

    /// <summary>
    /// Wraps an accessor definition as a ModelAccessor that carries its buffer view, byte offset,
    /// element format and element count. The last argument is -1 here, whereas LoadMesh passes the
    /// element size when it builds an index accessor from Draco data.
    /// </summary>
    private ModelAccessor LoadAccessor(int index)
    {
        // The accessor's normalized flag and its min and max are not read here. LoadMesh reads min
        // and max separately for POSITION bounds.
        Accessor accessorDef = gltf.Accessors[index];

        ModelBufferView bufferView = null;
        // An accessor without a buffer view is expected to get its data from Draco in LoadMesh,
        // which fills BufferView later.
        if (accessorDef.BufferView != null)
        {
            // Several accessors that share one buffer view get the same cached ModelBufferView.
            // Each accessor tells its elements apart by its own byte offset.
            bufferView = bufferViews[(int)accessorDef.BufferView];
        }

        // GetFormat throws NotSupportedException for combinations it does not list, such as
        // UNSIGNED_SHORT VEC3 or any matrix type. That exception makes the whole model fail to
        // load.
        var format = GetFormat(accessorDef.ComponentType, accessorDef.Type);
        
        return new ModelAccessor(
            bufferView,
            accessorDef.ByteOffset,
            format,
            accessorDef.Count,
            -1);
    }

    /// <summary>
    /// Produces the image data behind a glTF image. An embedded buffer view is tried first and a
    /// URI second. The result is cached per image index, so textures that share an image share one
    /// source.
    /// </summary>
    private TextureSource LoadTextureSource(int index)
    {
        Image imageDef = gltf.Images[index];

        // The embedded bytes are the buffer view's own copy, so this source stays valid after
        // LoadModel disposes the internal buffers.
        if (imageDef.BufferView != null)
        {
            // Only JPEG is named explicitly; every other MIME type, PNG included, is left as
            // Unknown for the decoder to detect.
            var format = DxTexFormat.WIC;
            if (imageDef.MimeType != null)
            {
                if(imageDef.MimeType.Value == Image.MimeTypeEnum.image_jpeg)
                {
                    format = DxTexFormat.JPG;
                }
            }
            // Embedded images are preferred over a URI when both are given.
            return modelData.RegisterDisposable(new ModelBufferTextureSource(bufferViews[(int)imageDef.BufferView], format));
        }
        if (!string.IsNullOrEmpty(imageDef.Uri))
        {
            // LoadTextureSourceFromUri belongs to the base loader. A null result falls through to
            // the exception below.
            var fromUri = LoadTextureSourceFromUri(imageDef.Uri);
            if (fromUri != null) return fromUri;
        }

        // Reached for an image that has neither a buffer view nor a URI that loads.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Translates a glTF material into shader factors, texture slots and samplers. It returns the
    /// material together with the texCoord set of each slot. Texture indices start at -1, which
    /// means that slot has no texture, and each index at 0 or above is resolved against
    /// gltf.Textures further down.
    /// </summary>
    private Tuple<ModelMaterial, TextureCoordIndices> LoadMaterial(int index)
    {
        Material materialDef = gltf.Materials[index];

        // These coordinate-set numbers are returned alongside the material. LoadMesh matches them
        // against the TEXCOORD_n suffixes of each primitive.
        TextureCoordIndices texCoordIndices = new TextureCoordIndices();
        
        int baseColorIndex = -1;
        int emissiveIndex = -1;
        int aoIndex = -1;
        int metallicRoughnessIndex = -1;
        int normalIndex = -1;

        // This is filled by one of three branches: metallic-roughness, the specular-glossiness
        // extension converted to metallic-roughness, or a plain white fallback. Emissive,
        // occlusion, normal and alpha fields are then set after the branch for every material.
        MaterialShaderData materialData;

        // When a material has both pbrMetallicRoughness and the specular-glossiness extension,
        // only pbrMetallicRoughness is used.
        if (materialDef.PbrMetallicRoughness != null)
        {
            if (materialDef.PbrMetallicRoughness.BaseColorTexture != null)
            {
                baseColorIndex = materialDef.PbrMetallicRoughness.BaseColorTexture.Index;
                texCoordIndices.AlbedoTexCoordIndex = materialDef.PbrMetallicRoughness.BaseColorTexture.TexCoord;
            }
            if (materialDef.PbrMetallicRoughness.MetallicRoughnessTexture != null)
            {
                metallicRoughnessIndex = materialDef.PbrMetallicRoughness.MetallicRoughnessTexture.Index;
                texCoordIndices.RoMeTexCoordIndex = materialDef.PbrMetallicRoughness.MetallicRoughnessTexture.TexCoord;
            }

            // Defaults of white and fully opaque apply when baseColorFactor is missing or has
            // fewer than three entries.
            materialData.AlbedoFactor = Color3Ex.White3;
            materialData.OpacityFactor = 1;
            if (materialDef.PbrMetallicRoughness.BaseColorFactor != null)
            {
                var baseColorFactor = materialDef.PbrMetallicRoughness.BaseColorFactor;
                // RGBA gives both colour and opacity; RGB alone leaves the opacity at 1.
                if (baseColorFactor.Length >= 4) // Quad
                {
                    materialData.AlbedoFactor = new Color3((float)baseColorFactor[0], (float)baseColorFactor[1], (float)baseColorFactor[2]);
                    materialData.OpacityFactor = (float)baseColorFactor[3];
                }
                else if(baseColorFactor.Length == 3) // Triple
                {
                    materialData.AlbedoFactor = new Color3((float)baseColorFactor[0], (float)baseColorFactor[1], (float)baseColorFactor[2]);
                }
            }
            // The metallic and roughness factors are taken as the schema object provides them,
            // with no clamping here.
            materialData.MetallicFactor = materialDef.PbrMetallicRoughness.MetallicFactor;
            materialData.RoughnessFactor = materialDef.PbrMetallicRoughness.RoughnessFactor;
        }
        else if (materialDef.Extensions != null && materialDef.Extensions.TryGetValue("KHR_materials_pbrSpecularGlossiness", out object pbrSGObj))
        {
            if (pbrSGObj is JObject pbrSGJObject)
            {
                // Any factor missing from the extension keeps whatever value SpecularGlossiness
                // starts with.
                PbrConversion.SpecularGlossiness pbrSpecularGlossiness = new PbrConversion.SpecularGlossiness();

                JArray diffuseFactorArray = pbrSGJObject["diffuseFactor"] as JArray;
                if(diffuseFactorArray != null && diffuseFactorArray.Count >= 3)
                {
                    pbrSpecularGlossiness.diffuse = new Color3(diffuseFactorArray[0].Value<float>(), diffuseFactorArray[1].Value<float>(), diffuseFactorArray[2].Value<float>());
                    if (diffuseFactorArray.Count >= 4)
                    {
                        pbrSpecularGlossiness.opacity = diffuseFactorArray[3].Value<float>();
                    }
                }
                JToken diffuseTextureToken = pbrSGJObject["diffuseTexture"];
                if (diffuseTextureToken != null)
                {
                    // The texture index is read without a fallback, unlike texCoord on the next
                    // line.
                    baseColorIndex = diffuseTextureToken["index"].Value<int>();
                    // A diffuseTexture with no "texCoord" key uses coordinate set 0.
                    texCoordIndices.AlbedoTexCoordIndex = diffuseTextureToken["texCoord"]?.Value<int>() ?? 0;
                }
                JToken glossinessFactorToken = pbrSGJObject["glossinessFactor"];
                if(glossinessFactorToken != null)
                {
                    float glossinessFactor = glossinessFactorToken.Value<float>();
                    pbrSpecularGlossiness.glossiness = glossinessFactor;
                }
                JArray specularFactorArray = pbrSGJObject["specularFactor"] as JArray;
                if (specularFactorArray != null && specularFactorArray.Count >= 3)
                {
                    pbrSpecularGlossiness.specular = new Color3(specularFactorArray[0].Value<float>(), specularFactorArray[1].Value<float>(), specularFactorArray[2].Value<float>());
                }
                
                // Only the presence of a specular-glossiness texture is checked; the texture is
                // never sampled and only lowers the glossiness factor, e.g. 1.0 becomes 0.6.
                if(pbrSGJObject["specularGlossinessTexture"] != null)
                {
                    pbrSpecularGlossiness.glossiness *= 0.6f;
                }
                // The converted base colour, opacity, roughness and metallic replace the
                // spec-gloss values. From here on the material is treated like any
                // metallic-roughness material.
                var pbrMR = PbrConversion.ConvertToMetallicRoughness(pbrSpecularGlossiness);

                materialData.AlbedoFactor = pbrMR.baseColor;
                materialData.OpacityFactor = pbrMR.opacity;
                materialData.RoughnessFactor = pbrMR.roughness;
                materialData.MetallicFactor = pbrMR.metallic;
            }
            else
            {
                // An extension value that is not a JSON object falls back to a plain white
                // material.
                materialData = new MaterialShaderData(Color3Ex.White3);
            }
        }
        else
        {
            materialData = new MaterialShaderData(Color3Ex.White3);
        }

        // Only the presence of the key is checked, and it applies whichever PBR branch ran above.
        // LoadMesh reads IsUnlit to drop normals and tangents.
        if (materialDef.Extensions != null && materialDef.Extensions.TryGetValue("KHR_materials_unlit", out _))
        {
            texCoordIndices.IsUnlit = true;
        }

        if (materialDef.EmissiveFactor != null)
        {
            var emissiveFactor = materialDef.EmissiveFactor;
            // Assumes at least three entries; a shorter emissiveFactor emissiveFactor throws
            // IndexOutOfRangeException.
            materialData.EmissiveFactor = new Color3((float)emissiveFactor[0], (float)emissiveFactor[1], (float)emissiveFactor[2]);
        }
        else
        {
            // Black here gives no emission from the factor.
            materialData.EmissiveFactor = Color3Ex.Black3;
        }
        if (materialDef.EmissiveTexture != null)
        {
            emissiveIndex = materialDef.EmissiveTexture.Index;
            texCoordIndices.EmissiveTexCoordIndex = materialDef.EmissiveTexture.TexCoord;
        }
        if (materialDef.OcclusionTexture != null)
        {
            aoIndex = materialDef.OcclusionTexture.Index;
            texCoordIndices.OcTexCoordIndex = materialDef.OcclusionTexture.TexCoord;
            // The glTF occlusion strength becomes the shader's OcclusionFactor. The texture itself
            // is packed into the combined map further down.
            materialData.OcclusionFactor = materialDef.OcclusionTexture.Strength;
        }
        else
        {
            materialData.OcclusionFactor = 1;
        }
        if (materialDef.NormalTexture != null)
        {
            normalIndex = materialDef.NormalTexture.Index;
            texCoordIndices.NormalTexCoordIndex = materialDef.NormalTexture.TexCoord;
            // The glTF normal scale becomes NormalMapScale, so any non-zero scale keeps the normal
            // map active.
            materialData.NormalMapScale = materialDef.NormalTexture.Scale;
        }
        else
        {
            // A scale of 0 marks the material as having no normal map.
            materialData.NormalMapScale = 0;
        }
        // The cutoff is stored for every alpha mode, but it is passed on to texture loading only
        // for MASK below.
        materialData.AlphaClipOff = materialDef.AlphaCutoff;
        

        // OPAQUE adds no flag, so an opaque material ends with EffectMode.None.
        EffectMode mode = EffectMode.None;

        switch (materialDef.AlphaMode)
        {
            case Material.AlphaModeEnum.MASK:
                mode |= EffectMode.AlphaClip;
                break;
            case Material.AlphaModeEnum.BLEND:
                mode |= EffectMode.AlphaBlending;
                break;
        }

        ModelImage baseColor = null;
        ModelSampler baseSampler = null;
        if (baseColorIndex >= 0)
        {
            // The base colour is sRGB; opaque materials ignore texture alpha, while masked ones
            // keep alpha through the mip chain and get the cutoff for alpha-aware mip generation.
            TextureFlags textureFlags = TextureFlags.ForceSRGB | TextureFlags.ForceNonPreMultipliedAlpha;
            float alphaClipOff = 0;
            if (materialDef.AlphaMode == Material.AlphaModeEnum.OPAQUE)
            {
                textureFlags |= TextureFlags.IgnoreAlpha;
            }
            else if (materialDef.AlphaMode == Material.AlphaModeEnum.MASK)
            {
                textureFlags |= TextureFlags.AlphaClip;
                alphaClipOff = materialData.AlphaClipOff;
            }
            // Source is read with .Value, so a texture entry without a source throws
            // InvalidOperationException here.
            var texture = gltf.Textures[baseColorIndex];
            // The texture source is shared through textureSources. The TextureOptions passed with
            // it carry the per-use flags, so the same image can be requested as base colour here
            // and with other flags for another slot.
            baseColor = textures.Get(textureSources.Get(texture.Source.Value), new TextureOptions(0, textureFlags, alphaClipOff));
            // Samplers are cached by index, so materials that share a glTF sampler share one
            // ModelSampler.
            baseSampler = texture.Sampler != null ? samplers[(int)texture.Sampler] : DefaultSampler;
        }
        ModelImage emissive = null;
        ModelSampler emissiveSampler = null;
        if (emissiveIndex >= 0)
        {
            // The emissive texture is only used when it has no base colour to share coordinates
            // with, or uses the same texCoord set, because a primitive binds a single coordinate
            // set for both.
            if (baseColor == null
                || texCoordIndices.EmissiveTexCoordIndex == texCoordIndices.AlbedoTexCoordIndex)
            {
                var texture = gltf.Textures[emissiveIndex];
                // Unlike the base colour, the emissive texture never gets IgnoreAlpha or
                // AlphaClip, whatever the alpha mode.
                emissive = textures.Get(textureSources.Get(texture.Source.Value), new TextureOptions(0, TextureFlags.ForceSRGB | TextureFlags.ForceNonPreMultipliedAlpha, 0));
                emissiveSampler = texture.Sampler != null ? samplers[(int)texture.Sampler] : DefaultSampler;
            }
        }
        ModelImage ocroMemap = null;
        ModelSampler ocroSampler = null;
        // Either map alone is enough to build the packed texture. The three branches below decide
        // what fills each channel.
        if (aoIndex >= 0 || metallicRoughnessIndex >= 0)
        {
            TextureSource source = null;
            // Occlusion, roughness and metallic go into one texture with AO in R and roughness and
            // metallic in G and B; this needs both maps to use the same texCoord set.
            if (aoIndex >= 0
                && metallicRoughnessIndex >= 0
                && texCoordIndices.OcTexCoordIndex == texCoordIndices.RoMeTexCoordIndex)
            {
                Texture mrTexture = gltf.Textures[metallicRoughnessIndex];
                Texture aoTexture = gltf.Textures[aoIndex];

                // The metallic-roughness image supplies green and blue in every packed case that
                // uses it.
                var mrSource = textureSources.Get(mrTexture.Source.Value);
                // When both maps point to the same image it is used as-is, because that image
                // already carries AO in R.
                if (aoTexture.Source.Value == mrTexture.Source.Value)
                {
                    source = mrSource;
                }
                else
                {
                    var aoSource = textureSources.Get(aoTexture.Source.Value);

                    source = new CombinedTextureSource([
                        new CombinedTextureComponent(aoSource, TextureChannel.Red),
                        new CombinedTextureComponent(mrSource, TextureChannel.Green),
                        new CombinedTextureComponent(mrSource, TextureChannel.Blue)
                        ]);
                }
                // The packed texture takes its sampler from the metallic-roughness texture. The
                // occlusion texture's sampler is not consulted in this case.
                ocroSampler = mrTexture.Sampler != null ? samplers[(int)mrTexture.Sampler] : DefaultSampler;
            }
            else if(metallicRoughnessIndex >= 0)
            {
                // This branch also runs when both maps exist but use different texCoord sets. In
                // that case the occlusion map is dropped and red is filled with 1.0.
                Texture mrTexture = gltf.Textures[metallicRoughnessIndex];

                var mrSource = textureSources.Get(mrTexture.Source.Value);

                // Red is a constant 1.0 in place of the missing occlusion map.
                source = new CombinedTextureSource([
                    new CombinedTextureComponent(1.0),
                    new CombinedTextureComponent(mrSource, TextureChannel.Green),
                    new CombinedTextureComponent(mrSource, TextureChannel.Blue)
                    ]);
                ocroSampler = mrTexture.Sampler != null ? samplers[(int)mrTexture.Sampler] : DefaultSampler;
            }
            else if(aoIndex >= 0)
            {
                Texture aoTexture = gltf.Textures[aoIndex];

                var aoSource = textureSources.Get(aoTexture.Source.Value);

                // Green and blue are constant 1.0 in place of the missing roughness and metallic
                // map.
                source = new CombinedTextureSource([
                    new CombinedTextureComponent(aoSource, TextureChannel.Red),
                    new CombinedTextureComponent(1.0),
                    new CombinedTextureComponent(1.0)
                    ]);
                ocroSampler = aoTexture.Sampler != null ? samplers[(int)aoTexture.Sampler] : DefaultSampler;
            }

            // The packed map holds linear data, so no sRGB flag is set.
            ocroMemap = textures.Get(source, new TextureOptions(0, TextureFlags.ForceNonPreMultipliedAlpha, 0));
        }
        ModelImage normal = null;
        ModelSampler normalSampler = null;
        // A normal map keeps its own sampler and texCoord set, separate from the packed map.
        if (normalIndex >= 0)
        {
            var texture = gltf.Textures[normalIndex];
            // The NormalMap flag marks this texture for normal-map handling. LoadMesh may later
            // turn compression off on these options.
            normal = textures.Get(textureSources.Get(texture.Source.Value), new TextureOptions(0, TextureFlags.ForceNonPreMultipliedAlpha | TextureFlags.NormalMap, 0));
            normalSampler = texture.Sampler != null ? samplers[(int)texture.Sampler] : DefaultSampler;
        }

        // The returned pair is cached, so LoadMesh and any other primitive that uses this material
        // index receive the same ModelMaterial instance.
        return Tuple.Create(new ModelMaterial(in materialData, materialDef.DoubleSided, mode,
            baseColor, baseSampler,
            emissive, emissiveSampler,
            ocroMemap, ocroSampler,
            normal, normalSampler), texCoordIndices);
    }

    /// <summary>
    /// Builds one ModelPrimitives for each glTF primitive. Each one gets indices, the attributes
    /// sorted by semantic, the material and optional bounds. When a primitive carries the Draco
    /// extension, its compressed buffer view is decoded once, and any accessor that has no buffer
    /// view of its own is filled from the decoded mesh.
    /// </summary>
    private unsafe ModelMesh LoadMesh(int index)
    {
        Mesh meshDef = gltf.Meshes[index];

        // The list capacity equals the primitive count, and every primitive either adds exactly
        // one entry or throws.
        List<ModelPrimitives> lmpDef = new List<ModelPrimitives>(meshDef.Primitives.Length);
        for (int i = 0; i < meshDef.Primitives.Length; i++)
        {
            MeshPrimitive primitiveDef = meshDef.Primitives[i];

            // -1 marks a primitive without Draco compression. For such a primitive every accessor
            // must already have a buffer view.
            int dracoBufferView = -1;
            JObject dracoAttributesObj = null;

            // For Draco-compressed primitives the extension gives the compressed buffer view and
            // maps each glTF attribute name to a Draco attribute id.
            if (primitiveDef.Extensions != null && primitiveDef.Extensions.TryGetValue("KHR_draco_mesh_compression", out object dracoObj))
            {
                if (dracoObj is JObject dracoJObject)
                {
                    // The explicit int conversion throws if the extension has no bufferView entry.
                    dracoBufferView = (int)dracoJObject["bufferView"];
                    dracoAttributesObj = dracoJObject["attributes"] as JObject;
                }
            }
            
            DracoMesh dracoMesh = null;
            

            // The decoded Draco mesh is released per primitive, even on failure, after its data
            // has been copied into model buffer views.
            try
            {
                if (dracoBufferView != -1)
                {
                    // The compressed bytes are read from the cached buffer view copy. Draco
                    // decompresses them into a native mesh that is released in the finally block.
                    dracoMesh = new DracoMesh(bufferViews[dracoBufferView].GetSpan());
                }

                
                ModelPrimitivesIndices indices = null;
                ModelPrimitivesAttribute position = null;
                ModelPrimitivesAttribute normal = null;
                ModelPrimitivesAttribute tangent = null;
                ModelPrimitivesAttribute color = null;
                ModelPrimitivesAttribute texCoord = null;
                ModelPrimitivesAttribute texCoordOcRo = null;
                ModelPrimitivesAttribute texCoordNormal = null;
                // A primitive without a material gets a new default ModelMaterial with AlphaClip
                // mode and empty coordinate indices. This default does not go through the
                // materials cache.
                var materialData = primitiveDef.Material != null ? materials[(int)primitiveDef.Material] 
                    : Tuple.Create(new ModelMaterial(false, EffectMode.AlphaClip), new TextureCoordIndices());
                // This stays null unless the POSITION accessor declares a three-component min and
                // max.
                Boxed<BoundingBox> boundingBox = null;

                if (primitiveDef.Indices != null) //Load Indices
                {
                    // The cached accessor is read first. Its BufferView decides whether Draco data
                    // is needed.
                    var accessor = accessors[(int)primitiveDef.Indices];
                    // Only accessors without their own buffer view are filled from Draco; a fresh
                    // accessor is created here, so the cached one stays unchanged.
                    if (accessor.BufferView == null && dracoMesh != null)
                    {
                        var mesh = dracoMesh.Mesh;
                        var indicesData = mesh.GetIndices();
                        using (var dracoData = new DracoData(indicesData))
                        {
                            // The index width follows the decoded data type, not the component
                            // type declared on the glTF accessor.
                            var attributeType = dracoData.Data.dataType;
                            int attributeComponentSize = (int)Draco.GetSize(attributeType);
                            Format format;
                            switch (attributeComponentSize)
                            {
                                case 1:
                                    // One-byte indices are given the R8_UNorm format.
                                    format = Format.R8_UNorm;
                                    break;
                                case 2:
                                    format = Format.R16_UInt;
                                    break;
                                case 4:
                                    format = Format.R32_UInt;
                                    break;
                                default: throw new Exception($"DracoMesh Indices Format {attributeType} is not supported");
                            }
                            // The count is taken from the decoded size, e.g. 600 bytes of 2-byte
                            // indices gives 300 indices.
                            int count = (int)dracoData.Data.dataSize / attributeComponentSize;
                            // The new view's stride equals the component size, so the indices are
                            // tightly packed.
                            ModelBufferView bufferView =
                                modelData.RegisterDisposable(new ModelBufferView((int)dracoData.Data.dataSize,
                                    attributeComponentSize));
                            var span = bufferView.GetSpan();
                            var data = new Span<byte>((void*)dracoData.Data.data, (int)dracoData.Data.dataSize);
                            data.CopyTo(span);
                            accessor = new ModelAccessor(bufferView, 0, format, count, attributeComponentSize);
                        }
                    }
                    // For the Draco case this wraps the new local accessor. For every other case
                    // it wraps the cached one.
                    indices = new ModelPrimitivesIndices(accessor);
                }

                //Load Attributes
                foreach (var attribute in primitiveDef.Attributes)
                {
                    // attribute.Value is the accessor index and attribute.Key is the glTF
                    // attribute name, such as POSITION or TEXCOORD_0.
                    ModelAccessor attributeAccessor = accessors[attribute.Value];
                    // This sets BufferView on the cached accessor, so any other primitive that
                    // shares this accessor reuses the decoded data.
                    if (attributeAccessor.BufferView == null && dracoMesh != null)
                    {
                        var mesh = dracoMesh.Mesh;
                        // Throws if the Draco attributes map has no entry for this glTF attribute
                        // name.
                        int dracoId = (int)dracoAttributesObj[attribute.Key];
                        // The id comes from the extension's attributes map, which is how the glTF
                        // attribute name is matched to data inside the compressed mesh.
                        var att = mesh.GetAttributeByUniqueId((uint)dracoId);
                        var attributeData = Draco.GetData(mesh, att);
                        using (var dracoData = new DracoData(attributeData))
                        {
                            //Check type size
                            int attributeNumComponents = att.numComponents;

                            // The decoded data must match the accessor layout exactly, e.g. VEC3
                            // float is 3 × 4 = 12 bytes per element, and Count × stride must equal
                            // the decoded size.
                            if (attributeAccessor.ElementSizeInBytes != 
                                attributeNumComponents 
                                * (long)Draco.GetSize(dracoData.Data.dataType))
                            {
                                throw new System.Exception($"DracoMesh Attribute {attribute.Value} Data has unexpected DataType {dracoData.Data.dataType} for Accessor ElementSizeInBytes {attributeAccessor.ElementSizeInBytes}");
                            }

                            if (attributeAccessor.Count * attributeAccessor.ByteStride != (long)dracoData.Data.dataSize)
                            {
                                throw new System.Exception($"DracoMesh Attribute {attribute.Value} Data has unexpected DataSize {dracoData.Data.dataSize} for Accessor Count {attributeAccessor.Count}, ByteStride {attributeAccessor.ByteStride}, Format {attributeAccessor.Format}");
                            }

                            // The new view's stride is the accessor's element size. This matches
                            // the size check above, so the copy fills the view exactly.
                            attributeAccessor.BufferView = modelData.RegisterDisposable(new ModelBufferView((int)dracoData.Data.dataSize,
                                attributeAccessor.ElementSizeInBytes));
                            var span = attributeAccessor.BufferView.GetSpan();
                            var data = new Span<byte>((void*)dracoData.Data.data, (int)dracoData.Data.dataSize);
                            data.CopyTo(span);
                        }
                    }
                    // "TEXCOORD_n" gives set n; a missing or unparsable suffix counts as set 0.
                    if (attribute.Key.StartsWith("TEXCOORD"))
                    {
                        int texCoordIndex = 0;
                        // Only the text after the first underscore is parsed. For example,
                        // TEXCOORD_1 gives set 1 and TEXCOORD alone gives set 0.
                        int dash = attribute.Key.IndexOf('_');
                        if (dash > 0)
                        {
                            if (!int.TryParse(attribute.Key.AsSpan(dash + 1), out texCoordIndex))
                            { texCoordIndex = 0; }
                        }

                        // An attribute is created for every TEXCOORD set, but it is used only if a
                        // texture slot below asks for its set number.
                        var attr = new ModelPrimitivesAttribute(attributeAccessor, ModelSemantic.TexCoord, indices);
                        // The same coordinate attribute can serve several texture slots when their
                        // texCoord indices match.
                        if ((materialData.Item1.AlbedoTexture != null && materialData.Item2.AlbedoTexCoordIndex == texCoordIndex)
                            || (materialData.Item1.EmissiveTexture != null && materialData.Item2.EmissiveTexCoordIndex == texCoordIndex))
                        {
                            // When two sets both match, the one reached later in the attribute
                            // enumeration replaces the earlier one.
                            texCoord = attr;
                        }
                        if (materialData.Item1.OcRoMeTexture != null)
                        {
                            if (materialData.Item2.OcTexCoordIndex == texCoordIndex
                                || materialData.Item2.RoMeTexCoordIndex == texCoordIndex)
                            {
                                // The packed map matches on either its occlusion set or its
                                // roughness-metallic set. The two sets are equal whenever both
                                // maps were packed from real textures.
                                texCoordOcRo = attr;
                            }
                        }
                        if (materialData.Item1.NormalTexture != null && materialData.Item2.NormalTexCoordIndex == texCoordIndex)
                        {
                            texCoordNormal = attr;
                        }
                    }
                    else
                    {
                        // Any other attribute name, such as JOINTS_0, WEIGHTS_0 or COLOR_1,
                        // matches no case and is ignored.
                        switch (attribute.Key)
                        {
                            case "POSITION":
                                position = new ModelPrimitivesAttribute(attributeAccessor, ModelSemantic.Position, indices);
                                //BoundingBox
                                var posDef = gltf.Accessors[attribute.Value];
                                if (posDef.Min == null || posDef.Max == null
                                    || posDef.Min.Length != 3 || posDef.Max.Length != 3)
                                {
                                    // Without a three-component min and max the position is kept
                                    // but the bounding box is left unset; continue moves on to the
                                    // next attribute.
                                    continue;
                                }
                                // For example, min (-1, 0, -1) and max (1, 2, 1) give a box 2
                                // wide, 2 tall and 2 deep that rests on y = 0.
                                BoundingBox bounds = new BoundingBox(
                                    new System.Numerics.Vector3((float)posDef.Min[0], (float)posDef.Min[1], (float)posDef.Min[2]),
                                    new System.Numerics.Vector3((float)posDef.Max[0], (float)posDef.Max[1], (float)posDef.Max[2]));
                                boundingBox = new Boxed<BoundingBox>(ref bounds);
                                break;
                            // COLOR and COLOR_0 both feed the single colour slot. When both are
                            // present, the later one in the enumeration is kept.
                            case "COLOR":
                            case "COLOR_0":
                                color = new ModelPrimitivesAttribute(attributeAccessor, ModelSemantic.Color, indices);
                                break;
                            case "NORMAL":
                                normal = new ModelPrimitivesAttribute(attributeAccessor, ModelSemantic.Normal, indices);
                                break;
                            case "TANGENT":
                                tangent = new ModelPrimitivesAttribute(attributeAccessor, ModelSemantic.Tangent, indices);
                                break;
                        }
                    }
                }

                // GetPrimitiveType throws NotSupportedException for any mode it does not map,
                // which stops the whole mesh.
                PrimitiveType primitiveType = GetPrimitiveType(primitiveDef.Mode);

                // Unlit materials drop normals and tangents; tangents are also dropped without
                // normals, since they are useless alone.
                if (materialData.Item2.IsUnlit)
                {
                    normal = null;
                    tangent = null;
                }
                if(tangent != null && normal == null)
                {
                    tangent = null;
                }
                // Normal-map compression is turned off when the primitive has no vertex normals;
                // this changes the shared material and so affects every primitive that uses it.
                if (normal == null && texCoordNormal != null)
                {
                    if (materialData.Item1.NormalTexture != null)
                    {
                        // The options object is replaced on the shared normal texture itself, so
                        // the change holds for every later use of that material.
                        materialData.Item1.NormalTexture.TextureOptions = 
                            materialData.Item1.NormalTexture.TextureOptions.WithCompression(false);
                    }
                }

                // Indices are passed to each attribute above rather than here.
                lmpDef.Add(new ModelPrimitives(primitiveType, null, position, texCoord, texCoordOcRo, texCoordNormal, color, normal, tangent, true, materialData.Item1, boundingBox));

            }
            finally
            {
                // The decoded mesh is released once its index and attribute data have been copied.
                // An exception before then still releases it here.
                dracoMesh?.Dispose();
            }
        }

        // A mesh whose primitive list is empty is still returned as a ModelMesh.
        return new ModelMesh(lmpDef);
    }

    /// <summary>
    /// Resolves one node: its mesh, its children through the cycle-guarding cache, and its local
    /// transform with an inverse. It returns null when the node has no mesh and no drawable
    /// children, and the parent or scene then skips that null.
    /// </summary>
    private ModelNode LoadNode(int index)
    {
        Node nodeDef = gltf.Nodes[index];

        // A node whose mesh and children all resolve to nothing returns null and is left out of
        // the tree.
        ModelMesh mesh = nodeDef.Mesh != null ? meshes[(int)nodeDef.Mesh] : null;
        List<ModelNode> children = null;
        if (nodeDef.Children != null && nodeDef.Children.Length > 0)
        {
            children = new List<ModelNode>();
            for (int i = 0; i < nodeDef.Children.Length; i++)
            {
                // Child loads recurse through this same cache. A child that is currently being
                // loaded higher up the chain comes back as null.
                var child = nodes[nodeDef.Children[i]];
                if (child != null)
                {
                    children.Add(child);
                }
            }
            // A node whose children are all empty is treated as having no children.
            if (children.Count == 0) { children = null; }
        }

        if (mesh != null || children != null)
        {
            DInstanceMatrix modelTransform = default;
            // The glTF matrix is converted to a double-precision Matrix4X4 before any TRS check.
            modelTransform.Matrix = Matrix4X4DEx.Create(nodeDef.Matrix);
            // An identity matrix means TRS is used instead, composed as scale, then rotation, then
            // translation in Silk.NET's row-vector order.
            if (modelTransform.Matrix.IsIdentity)
            {
                // For example, with scale 2 and translation (1, 0, 0), the point (1, 0, 0) becomes
                // (2, 0, 0) after scaling and then (3, 0, 0) after translation. When the TRS
                // values are at their identity defaults, the matrix stays identity.
                modelTransform.Matrix *= Matrix4X4.CreateScale(nodeDef.Scale[0], nodeDef.Scale[1], nodeDef.Scale[2]);
                // The quaternion is built as (x, y, z, w), which matches the element order of the
                // glTF rotation array.
                modelTransform.Matrix *= Matrix4X4.CreateFromQuaternion(new Quaternion<double>(nodeDef.Rotation[0], nodeDef.Rotation[1], nodeDef.Rotation[2], nodeDef.Rotation[3]));
                modelTransform.Matrix *= Matrix4X4.CreateTranslation(nodeDef.Translation[0], nodeDef.Translation[1], nodeDef.Translation[2]);
            }
            Matrix4X4<double> inverseTransform;
            // The inverse-transpose of the upper 3x3 is kept for transforming normals; identity
            // skips the inversion.
            if (modelTransform.Matrix.IsIdentity)
            {
                inverseTransform = Matrix4X4<double>.Identity;
                modelTransform.MatrixInverseTranspose = Matrix3X3<double>.Identity;
            }
            else
            {
                Matrix4X4.Invert(modelTransform.Matrix, out inverseTransform);
                // Building a Matrix3X3 from the 4x4 inverse keeps its upper-left 3x3 part.
                // Translation does not affect normals, so it is dropped here.
                var transform3x3 = new Matrix3X3<double>(inverseTransform);
                modelTransform.MatrixInverseTranspose = Matrix3X3.Transpose(transform3x3);
            }
            
            // The node stores both the forward transform and its inverse. Name is copied from glTF
            // and may be null.
            var node = new ModelNode(mesh, children, in modelTransform, in inverseTransform, null)
            {
                Name = nodeDef.Name
            };
            return node;
        }
        return null;
    }


    /// <summary>
    /// Wraps the drawable root nodes of one scene under a transform-less ModelNode. Roots that
    /// resolve to null are skipped.
    /// </summary>
    private ModelNode LoadScene(int index)
    {
        Scene sceneDef = gltf.Scenes[index];

        List<ModelNode> children = new List<ModelNode>();
        // A node listed in more than one scene, or reached again through other nodes, resolves to
        // the same cached ModelNode.
        foreach(int j in sceneDef.Nodes)
        {
            var child = nodes[j];
            if (child != null)
            {
                children.Add(child);
            }
        }

        // A scene with no drawable nodes returns null so LoadModel can try the next one.
        if (children.Count > 0)
        {
            // The scene root has no mesh. Its children keep their own transforms from LoadNode.
            var node = new ModelNode(null, children)
            {
                Name = sceneDef.Name
            };
            return node;
        }
        return null;
    }

    /// <summary>
    /// Converts a glTF sampler into a D3D11 SamplerDescription. The filter is assembled from three
    /// bits for minification, magnification and mip selection. For example, MinFilter
    /// NEAREST_MIPMAP_LINEAR with MagFilter LINEAR sets the magnification and mip bits and gives
    /// MinPointMagMipLinear.
    /// </summary>
    private ModelSampler LoadSampler(int index)
    {
        Sampler samplerDef = gltf.Samplers[index];

        // https://docs.microsoft.com/en-us/windows/win32/api/d3d11/ne-d3d11-d3d11_filter

        Filter filter = 0;

        // Each glTF filter part adds its own linear bit; the D3D11 filter values combine this way,
        // so all three bits together equal MinMagMipLinear.
        if (samplerDef.MinFilter == null || samplerDef.MinFilter == Sampler.MinFilterEnum.LINEAR || samplerDef.MinFilter == Sampler.MinFilterEnum.LINEAR_MIPMAP_NEAREST || samplerDef.MinFilter == Sampler.MinFilterEnum.LINEAR_MIPMAP_LINEAR)
        {
            // A missing MinFilter counts as linear, so a sampler that has no filters at all ends
            // up with all three bits set.
            filter |= Filter.MinLinearMagMipPoint;
        }
        if (samplerDef.MagFilter == null || samplerDef.MagFilter == Sampler.MagFilterEnum.LINEAR)
        {
            // A missing MagFilter also counts as linear.
            filter |= Filter.MinPointMagLinearMipPoint;
        }
        // Mipmapping is linear when MinFilter is missing or plain LINEAR, not only for the
        // *_MIPMAP_LINEAR values.
        if (samplerDef.MinFilter == null || samplerDef.MinFilter == Sampler.MinFilterEnum.LINEAR || samplerDef.MinFilter == Sampler.MinFilterEnum.NEAREST_MIPMAP_LINEAR || samplerDef.MinFilter == Sampler.MinFilterEnum.LINEAR_MIPMAP_LINEAR)
        {
            filter |= Filter.MinMagPointMipLinear;
        }

        // Full trilinear filtering is upgraded to anisotropic, which is limited by MaxAnisotropy
        // below.
        if (filter == Filter.MinMagMipLinear)
        {
            filter = Filter.Anisotropic;
        }

        // REPEAT and a missing wrap mode both keep the default Wrap.
        TextureAddressMode wrapS = TextureAddressMode.Wrap;

        switch (samplerDef.WrapS)
        {
            case Sampler.WrapSEnum.CLAMP_TO_EDGE:
                wrapS = TextureAddressMode.Clamp;
                break;
            case Sampler.WrapSEnum.MIRRORED_REPEAT:
                wrapS = TextureAddressMode.Mirror;
                break;
        }

        TextureAddressMode wrapT = TextureAddressMode.Wrap;

        switch (samplerDef.WrapT)
        {
            case Sampler.WrapTEnum.CLAMP_TO_EDGE:
                wrapT = TextureAddressMode.Clamp;
                break;
            case Sampler.WrapTEnum.MIRRORED_REPEAT:
                wrapT = TextureAddressMode.Mirror;
                break;
        }

        // The W address mode has no glTF equivalent and is fixed to Clamp. The LOD range is left
        // unbounded, and the negative mip bias makes sampling pick slightly sharper mips.
        SamplerDescription description = new SamplerDescription()
        {
            Filter = filter,
            AddressU = wrapS,
            AddressV = wrapT,
            AddressW = TextureAddressMode.Clamp,

            MinLOD = float.MinValue,
            MaxLOD = float.MaxValue,
            MipLODBias = -0.5f,

            MaxAnisotropy = 8,
            ComparisonFunc = ComparisonFunction.Never,
            BorderColor = default
        };

        // Each glTF sampler index produces one ModelSampler, which the samplers cache then shares
        // between materials.
        return new ModelSampler(description);
    }

    public override Model LoadModel()
    {
        try
        {
            ModelNode scene;
            // Uses the default scene if one is set; otherwise the first scene with drawable
            // content.
            if (gltf.Scene != null)
            {
                // A default scene that turns out to have no drawable nodes resolves to null and
                // leads to the exception below. The other scenes are not tried in that case.
                scene = scenes[(int)gltf.Scene];
            }
            else
            {
                scene = null;
                // Scenes are tried in array order, and each one that is tried is cached, including
                // the ones that come back null.
                for (int i = 0; i < gltf.Scenes.Length; i++)
                {
                    var candidate = scenes[i];
                    if (candidate != null)
                    {
                        scene = candidate;
                        break;
                    }
                }
            }
            
            if (scene == null)
            {
                // This is also thrown when the document has no scenes at all.
                throw new Exception("Scene has no meshes defined.");
            }

            string copyright = gltf.Asset?.Copyright;
            string[] copyrights = null;
            if(copyright != null)
            {
                copyrights = CopyrightsHelper.SplitCopyrights(copyright);
            }

            // glTF is Y-up, with a unit scale of 1.
            return new Model(modelData, scene, ModelUpAxis.Y, 1, Path.GetFileNameWithoutExtension(filePath), filePath, null, checkOrder:true, copyrights:copyrights);
        }
        finally
        {
            // Internal buffers are released even when loading throws; buffer views already copied
            // their bytes out, so nothing built from them depends on these owners afterwards.
            foreach (var memoryOwner in internalBuffers)
            {
                // Each owner loaded during this call is disposed. For the GLB chunk this is the
                // non-owning wrapper created in LoadInternalBuffer.
                memoryOwner.Dispose();
            }
            // Clearing the cache means a second enumeration does not dispose the same owners
            // again.
            internalBuffers.Clear();
        }
    }

    // ----------------------------------------------------------------------------------
    // @@@ I/O Functions
    // ----------------------------------------------------------------------------------

    private static PrimitiveType GetPrimitiveType(MeshPrimitive.ModeEnum mode)
    {
        // Maps each of the seven glTF draw modes to the matching PrimitiveType.
        switch (mode)
        {
            case MeshPrimitive.ModeEnum.POINTS:
                return PrimitiveType.PointList;
            case MeshPrimitive.ModeEnum.LINES:
                return PrimitiveType.LineList;
            case MeshPrimitive.ModeEnum.LINE_STRIP:
                return PrimitiveType.LineStrip;
            case MeshPrimitive.ModeEnum.LINE_LOOP:
                return PrimitiveType.LineLoop;
            case MeshPrimitive.ModeEnum.TRIANGLES:
                return PrimitiveType.TriangleList;
            case MeshPrimitive.ModeEnum.TRIANGLE_STRIP:
                return PrimitiveType.TriangleStrip;
            case MeshPrimitive.ModeEnum.TRIANGLE_FAN:
                return PrimitiveType.TriangleFan;
        }

        // Reached only for a mode value outside the seven cases above.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Picks the DXGI format for an accessor element. Byte components become normalized formats,
    /// while short and int components become integer formats. Three-component vectors are listed
    /// only for 32-bit components. For example, UNSIGNED_SHORT VEC2 texture coordinates become
    /// R16G16_UInt, because the accessor's normalized flag is not an input here.
    /// </summary>
    private static Format GetFormat(Accessor.ComponentTypeEnum compType, Accessor.TypeEnum type)
    {
        switch (compType)
        {
            case Accessor.ComponentTypeEnum.BYTE:
                switch (type)
                {
                    case Accessor.TypeEnum.SCALAR:
                        return Format.R8_SNorm;
                    case Accessor.TypeEnum.VEC2:
                        return Format.R8G8_SNorm;
                    case Accessor.TypeEnum.VEC4:
                        return Format.R8G8B8A8_SNorm;
                }
                break;
            case Accessor.ComponentTypeEnum.UNSIGNED_BYTE:
                switch (type)
                {
                    case Accessor.TypeEnum.SCALAR:
                        return Format.R8_UNorm;
                    case Accessor.TypeEnum.VEC2:
                        return Format.R8G8_UNorm;
                    case Accessor.TypeEnum.VEC4:
                        return Format.R8G8B8A8_UNorm;
                }
                break;
            case Accessor.ComponentTypeEnum.SHORT:
                switch (type)
                {
                    case Accessor.TypeEnum.SCALAR:
                        return Format.R16_SInt;
                    case Accessor.TypeEnum.VEC2:
                        return Format.R16G16_SInt;
                    case Accessor.TypeEnum.VEC4:
                        return Format.R16G16B16A16_SInt;
                }
                break;
            case Accessor.ComponentTypeEnum.UNSIGNED_SHORT:
                switch (type)
                {
                    case Accessor.TypeEnum.SCALAR:
                        return Format.R16_UInt;
                    case Accessor.TypeEnum.VEC2:
                        return Format.R16G16_UInt;
                    case Accessor.TypeEnum.VEC4:
                        return Format.R16G16B16A16_UInt;
                }
                break;
            case Accessor.ComponentTypeEnum.UNSIGNED_INT:
                switch (type)
                {
                    case Accessor.TypeEnum.SCALAR:
                        return Format.R32_UInt;
                    case Accessor.TypeEnum.VEC2:
                        return Format.R32G32_UInt;
                    case Accessor.TypeEnum.VEC3:
                        return Format.R32G32B32_UInt;
                    case Accessor.TypeEnum.VEC4:
                        return Format.R32G32B32A32_UInt;
                }
                break;
            case Accessor.ComponentTypeEnum.FLOAT:
                switch (type)
                {
                    case Accessor.TypeEnum.SCALAR:
                        return Format.R32_Float;
                    case Accessor.TypeEnum.VEC2:
                        return Format.R32G32_Float;
                    case Accessor.TypeEnum.VEC3:
                        return Format.R32G32B32_Float;
                    case Accessor.TypeEnum.VEC4:
                        return Format.R32G32B32A32_Float;
                }
                break;
        }

        // Reached for matrix types, for 8-bit and 16-bit VEC3, for signed-byte SCALAR, VEC2 and
        // VEC4 are covered, and for any component type not listed above.
        throw new NotSupportedException();
    }

    // ----------------------------------------------------------------------------------
    // @@@ Cache
    // ----------------------------------------------------------------------------------

    private sealed class Cache<T> : IEnumerable<T>
    {
        /// <summary>
        /// Memoizes loadItemFunc by index, and null results are memoized too. A loader that throws
        /// stores nothing, so the next access runs it again.
        /// </summary>
        private readonly Func<int, T> loadItemFunc;
        private readonly Dictionary<int, T> dict = new Dictionary<int, T>();

        public Cache(Func<int, T> loadItemFunc)
        {
            this.loadItemFunc = loadItemFunc;
        }

        public T this[int index]
        {
            get
            {
                if (!dict.TryGetValue(index, out T value))
                {
                    value = loadItemFunc(index);
                    dict.Add(index, value);
                }
                return value;
            }
        }

        /// <summary>
        /// Only items that have already been loaded are enumerated, in dictionary order. This lets
        /// LoadModel dispose just the buffers that were actually used.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => dict.Values.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => dict.Values.GetEnumerator();

        public void Clear() => dict.Clear();
    }

    /// <summary>
    /// Works like Cache but exposes Get instead of an indexer and cannot be enumerated, so the
    /// texture sources are never walked by this class.
    /// </summary>
    private sealed class CacheTextureSources
    {
        private readonly Func<int, TextureSource> loadItemFunc;
        private readonly Dictionary<int, TextureSource> dict = new Dictionary<int, TextureSource>();

        public CacheTextureSources(Func<int, TextureSource> loadItemFunc)
        {
            this.loadItemFunc = loadItemFunc;
        }

        public TextureSource Get(int index)
        {
            if (!dict.TryGetValue(index, out var value))
            {
                value = loadItemFunc(index);
                dict.Add(index, value);
            }
            return value;
        }
    }

    /// <summary>
    /// Memoizes node loads by index while guarding against a node that reaches itself through its
    /// own children.
    /// </summary>
    private sealed class PreventCircularCache<T>
    {
        private readonly Func<int, T> loadItemFunc;
        private readonly Dictionary<int, T> dict = new Dictionary<int, T>();

        public PreventCircularCache(Func<int, T> loadItemFunc)
        {
            this.loadItemFunc = loadItemFunc;
        }

        public T this[int index]
        {
            get
            {
                if (!dict.TryGetValue(index, out T value))
                {
                    // A null placeholder is stored before loading, so a node that reaches itself
                    // again through its children gets null instead of recursing forever; LoadNode
                    // skips null children.
                    dict.Add(index, default(T));
                    value = loadItemFunc(index);
                    dict[index] = value;
                }
                // While an index is still loading, every nested request for it returns the
                // placeholder default instead of the finished node.
                return value;
            }
        }
    }

    /// <summary>
    /// Holds one native Draco mesh decoded from compressed bytes. LoadMesh creates it per primitive
    /// and disposes it once the needed data has been copied out.
    /// </summary>
    public class DracoMesh : IDisposable
    {
        /// <summary>
        /// Index data and attribute data are read from this handle through the Draco bindings.
        /// </summary>
        public readonly Draco.Mesh Mesh;

        private int disposed;

        public unsafe DracoMesh(Span<byte> span)
        {
            fixed (byte* ptr = &span.GetPinnableReference())
            {
                // The span is only pinned during decompression, so Draco must not keep the pointer
                // afterwards.
                Mesh = Draco.Decompress((IntPtr) ptr, (uint) span.Length);
            }
        }

        public void Dispose()
        {
            // Interlocked.Exchange makes Dispose release the native object at most once.
            if (Interlocked.Exchange(ref disposed, 1) == 0)
            {
                Draco.Release(Mesh);
            }
        }
    }

    /// <summary>
    /// Holds one native Draco data block, either indices or an attribute. LoadMesh reads it inside
    /// a using block, copies its bytes, and lets Dispose release it.
    /// </summary>
    public class DracoData : IDisposable
    {
        public readonly Draco.Data Data;

        private int disposed;

        public DracoData(in Draco.Data data)
        {
            // The struct is copied into the field, and its data pointer stays valid until Dispose
            // releases it.
            Data = data;
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref disposed, 1) == 0)
            {
                Draco.Release(Data);
            }
        }
    }
}
