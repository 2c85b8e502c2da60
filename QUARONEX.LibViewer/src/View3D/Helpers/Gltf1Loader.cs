/*
 * Turns a parsed glTF 1.0 document, whose items are keyed by string IDs, into a DrawableModel for
 * the viewer. Each kind of item (raw buffer, buffer view, accessor, image, shader, material, mesh,
 * node, scene, sampler) has a lazy cache that runs the matching Load method the first time an ID
 * is looked up, so shared items are built once. LoadModel starts the chain: a scene pulls its
 * nodes, nodes pull meshes and child nodes, and meshes pull accessors, buffer views, raw buffers,
 * materials, textures and samplers. Buffer views copy their bytes into storage registered with
 * modelData, which lets LoadModel dispose all raw buffers in its finally block. Blinn/Phong-style
 * material values are gathered as specular-glossiness and converted to metallic-roughness.
 */
using Evergine.Bindings.Draco;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Effects;
using glTFLoader.Schema;
using Newtonsoft.Json.Linq;
using Silk.NET.Maths;
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;

using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;
using Buffer = glTFLoader.Schema.Buffer;
using Image = glTFLoader.Schema.Image;
using Material = glTFLoader.Schema.Material;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Mathematics;
namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Every cache field is wired in the constructor to one Load method of this class, so reading a
/// cache indexer is what triggers loading.
/// </summary>
public class Gltf1Loader : GltfLoader {
  public const Accessor.ComponentTypeEnum COMP_TYPE_UINT = Accessor.ComponentTypeEnum.UNSIGNED_INT;
  /// <summary>
  /// Buffer ID that KHR_binary_glTF gives to the binary body of a GLB container; only this key may
  /// fall back to tempGlbBuffer.
  /// </summary>
  public const string GLB_BUFFER_NAME = "binary_glTF";
  private readonly Gltf gltf;
  /// <summary>
  /// Binary body passed in by the caller; an empty buffer turns off the GLB fallback in
  /// LoadInternalBuffer.
  /// </summary>
  private readonly Memory<byte> tempGlbBuffer;

  /// <summary>
  /// Owners of whole glTF buffers; LoadModel disposes and clears them in its finally block, so
  /// their memory is only valid while loading.
  /// </summary>
  private readonly Cache<IMemoryOwner<byte>> internalBuffers;
  private readonly Cache<DrawableModel.ModelBufferView> bufferViews;
  private readonly Cache<DrawableModel.ModelAccessor> accessors;
  private readonly Cache<TextureSource> textureSources;
  private readonly Cache<Tuple<DrawableModel.ModelMaterial, TextureCoordIndices>> materials;
  private readonly Cache<string> shaders;
  private readonly Cache<DrawableModel.ModelMesh> meshes;
  /// <summary>
  /// Nodes use the circular-safe cache so a node that is reached again through its own children
  /// yields null instead of recursing without end.
  /// </summary>
  private readonly PreventCircularCache<DrawableModel.ModelNode> nodes;
  private readonly Cache<DrawableModel.ModelNode> scenes;
  private readonly Cache<DrawableModel.ModelSampler> samplers;
  /// <summary>
  /// Used for any texture whose glTF entry names no sampler.
  /// </summary>
  private readonly DrawableModel.ModelSampler DefaultSampler;

  public Gltf1Loader(string filePath, Gltf gltf, Memory<byte> tempGlbBuffer, BlobDictionary blobDictionary)
      : base(filePath, blobDictionary) {
    this.gltf = gltf;
    this.tempGlbBuffer = tempGlbBuffer;

    this.internalBuffers = new Cache<IMemoryOwner<byte>>(this.LoadInternalBuffer);
    this.bufferViews = new Cache<DrawableModel.ModelBufferView>(this.LoadBufferView);
    this.accessors = new Cache<DrawableModel.ModelAccessor>(this.LoadAccessor);
    this.textureSources = new Cache<TextureSource>(this.LoadTextureSource);
    this.materials = new Cache<Tuple<DrawableModel.ModelMaterial, TextureCoordIndices>>(this.LoadMaterial);
    this.shaders = new Cache<string>(this.LoadShader);
    this.meshes = new Cache<DrawableModel.ModelMesh>(this.LoadMesh);
    this.nodes = new PreventCircularCache<DrawableModel.ModelNode>(this.LoadNode);
    this.scenes = new Cache<DrawableModel.ModelNode>(this.LoadScene);
    this.samplers = new Cache<DrawableModel.ModelSampler>(this.LoadSampler);
    this.DefaultSampler = DrawableModel.ModelSampler.Default;
  }

  #region "Private Load Item -Methods"

  /// <summary>
  /// A URI is tried first; when it is missing or the base loader returns null, only the GLB body
  /// can still serve, and only for the key binary_glTF. Any other case ends in
  /// NotSupportedException.
  /// </summary>
  private IMemoryOwner<byte> LoadInternalBuffer(string key) {
    Buffer buffer = gltf.Buffers[key];
    if (!string.IsNullOrEmpty(buffer.Uri)) {
      var b = this.LoadBufferFromUri(buffer.Uri, buffer.ByteLength);
      if (b != null) {
        return b;
      }
    }
    if (tempGlbBuffer.Length > 0 && key == GLB_BUFFER_NAME) {
      // The GLB body must hold at least the declared ByteLength; a longer body is accepted as is.
      if(tempGlbBuffer.Length<buffer.ByteLength)
        throw new Exception("The Buffer Length is shorter than expected.");
      return DummyMemoryOwner.CreateUnsafe(tempGlbBuffer);
    }
    throw new NotSupportedException();
  }

  /// <summary>
  /// Copies the view's range out of its buffer into a new ModelBufferView registered with
  /// modelData, so the bytes outlive the raw buffers that LoadModel disposes. Example: ByteOffset
  /// 1024 and ByteLength 256 copy bytes 1024 to 1279; a range past the buffer end makes Slice
  /// throw.
  /// </summary>
  private DrawableModel.ModelBufferView LoadBufferView(string key) {
    Bufferview bufferView = this.gltf.BufferViews[key];
    Memory<byte> internalBuffer = this.internalBuffers[bufferView.Buffer].Memory;
    var item = this.modelData.RegisterDisposable(new DrawableModel.ModelBufferView(bufferView.ByteLength));
    var dst = item.GetSpan();
    var src = internalBuffer.Span;
    src.Slice(bufferView.ByteOffset, bufferView.ByteLength).CopyTo(dst);
    return item;
  }

  /// <summary>
  /// Returns null for an accessor with no buffer view. The format comes from the component and
  /// element types, and ByteOffset is kept relative to the shared, cached buffer view.
  /// </summary>
  private DrawableModel.ModelAccessor LoadAccessor(string key) {
    Accessor accessor = this.gltf.Accessors[key];
    if (accessor.BufferView != null) {
      Format format = GetFormat(accessor.ComponentType, accessor.Type);
      return new DrawableModel.ModelAccessor(this.bufferViews[accessor.BufferView], accessor.ByteOffset, format, accessor.Count);
    }
    return null;
  }

  /// <summary>
  /// A URI is tried first, then the KHR_binary_glTF extension, whose buffer view bytes are decoded
  /// as UTF-8 text; null when neither yields a shader.
  /// </summary>
  private string LoadShader(string key) {
    Shader shader = this.gltf.Shaders[key];
    object item;
    if (!string.IsNullOrEmpty(shader.Uri)) {
      var b = this.LoadShaderFromUri(shader.Uri);
      if (b != null) {
        return b;
      }
    }
    if (shader.Extensions.TryGetValue("KHR_binary_glTF", out item)) {
      string bufferViewKey = ((JObject)item)["bufferView"].Value<string>();
      var bufferView = this.bufferViews[bufferViewKey];
      return Encoding.UTF8.GetString(bufferView.GetSpan());
    }
    return null;
  }

  /// <summary>
  /// Same order as shaders: URI first, then the embedded KHR_binary_glTF buffer view; null when
  /// neither applies.
  /// </summary>
  private TextureSource LoadTextureSource(string key) {
    Image image = this.gltf.Images[key];
    object item;
    if (!string.IsNullOrEmpty(image.Uri)) {
      var b = this.LoadTextureSourceFromUri(image.Uri);
      if (b != null) {
        return b;
      }
    }
    if (image.Extensions.TryGetValue("KHR_binary_glTF", out item)) {
      JObject jObject = (JObject)item;
      string bufferViewKey = jObject["bufferView"].Value<string>();
      string mimeType = jObject["mimeType"].Value<string>();
      // Only the DDS MIME type switches decoders; every other MIME type is handed to WIC.
      DxTexFormat sourceFormat = DxTexFormat.WIC; // https://docs.microsoft.com/en-us/windows/win32/wic/-wic-guids-clsids
      if (mimeType == MIMEDDS) {
        sourceFormat = DxTexFormat.DDS;
      }

      var item2 = bufferViews[bufferViewKey];
      // The texture source keeps the cached buffer view and is registered with modelData for
      // disposal.
      return this.modelData.RegisterDisposable(new ModelBufferTextureSource(item2, sourceFormat));
    }
    return null;
  }

  /// <summary>
  /// Collects common-material values into a specular-glossiness description, loads the albedo and
  /// emissive textures it names, and converts the result to metallic-roughness factors. Returns the
  /// material with the texture coordinate sets it uses; with no values at all, the black defaults
  /// are still converted.
  /// </summary>
  private Tuple<DrawableModel.ModelMaterial, TextureCoordIndices> LoadMaterial(string key) {
    Material material = this.gltf.Materials[key];

    TextureCoordIndices texCoordIndices = new TextureCoordIndices();
    DrawableModel.ModelImage albedoImage = null;
    DrawableModel.ModelSampler albedoSampler = null;
    DrawableModel.ModelImage emissiveImage = null;
    DrawableModel.ModelSampler emissiveSampler = null;

    // Both start black, so a color that the values never set adds nothing.
    var mtrlData = new MaterialShaderData(Color3Ex.Black3);
    var gltfMaterial = new PbrConversion.SpecularGlossiness(Color3Ex.Black3);
    gltfMaterial.specular = Color3Ex.Black3;
    var backfaceCulling = true;
    var transparent = false;

    var kvs = material.Values;
    // Plain material values win; the KHR_materials_common values are read only when the material
    // has none.
    if (kvs == null && material.Extensions.TryGetValue("KHR_materials_common", out var t) && t is JObject jo) {
      kvs = jo["values"].ToObject<Dictionary<string, object>>();
    }
    if (kvs != null) {
      string albedoTexName = null;
      string emissiveTexName = null;

      // Keys are handled in dictionary order, so when both "tex" and "diffuse" appear, the later
      // one decides the diffuse color and texture.
      foreach (var kv in kvs) {
        switch (kv.Key) {
          case "tex":
          case "diffuse": { // "diffuse" is for KHR_blinn, and is deprecated
            // A string names a texture; the diffuse factor is set to white so the texture color
            // passes through unscaled.
            if (kv.Value is string s) {
              albedoTexName = s;
              gltfMaterial.diffuse = Color3Ex.White3;
            }
            else if (kv.Value is JArray json && json.Count >= 3) {
              gltfMaterial.diffuse = new Color3(json[0].Value<float>(), json[1].Value<float>(), json[2].Value<float>());
              // A fourth component scales opacity: [0.8, 0.2, 0.2, 0.5] gives diffuse (0.8, 0.2,
              // 0.2) and halves the opacity.
              if (json.Count >= 4) {
                gltfMaterial.opacity *= json[3].Value<float>();
              }
            }
            break;
          }
          case "shininess": {
            // Convert.ToSingle accepts boxed numbers and numeric strings; the invariant culture
            // keeps "." as the decimal separator.
            gltfMaterial.glossiness = PbrConversion.ShininessToGlossiness(Convert.ToSingle(kv.Value, CultureInfo.InvariantCulture));
            break;
          }
          case "specular": {
            if (kv.Value is JArray json && json.Count >= 3) {
              // A specular array with fewer than three entries is ignored and the black default
              // stays.
              gltfMaterial.specular = new Color3(json[0].Value<float>(), json[1].Value<float>(), json[2].Value<float>());
            }
            break;
          }
          case "emission": {
            if (kv.Value is string s) {
              emissiveTexName = s;
              // A texture name turns the emissive factor white so the emissive texture shows at
              // full strength.
              mtrlData.EmissiveFactor = Color3Ex.White3;
            }
            else if (kv.Value is JArray json && json.Count >= 3) {
              mtrlData.EmissiveFactor = new Color3(json[0].Value<float>(), json[1].Value<float>(), json[2].Value<float>());
            }
            break;
          }
          case "doubleSided": {
            if (kv.Value is bool b)
              backfaceCulling = b;
            break;
          }
          case "transparent": {
            if (kv.Value is bool b)
              transparent = b;
            break;
          }
          case "transparency": {
            // Multiplies with any alpha taken from diffuse: transparency 0.5 with a diffuse alpha
            // of 0.5 leaves a quarter of the starting opacity.
            gltfMaterial.opacity *= Convert.ToSingle(kv.Value, CultureInfo.InvariantCulture);
            break;
          }
        }
      }

      if (albedoTexName != null) {
        Texture gltfTex = this.gltf.Textures[albedoTexName];

        // The image goes through the shared texture store with the source and options as inputs;
        // each glTF image has one cached texture source.
        albedoImage = this.textures.Get(
            this.textureSources[gltfTex.Source],
            new TextureOptions(0,
                               QUARONEX.LibGo.Data.DirectXTex.TextureFlags.SeparateAlphaChannel |
                               QUARONEX.LibGo.Data.DirectXTex.TextureFlags.PreMultipliedAlphaPNG |
                               QUARONEX.LibGo.Data.DirectXTex.TextureFlags.PreMultipliedAlphaDDS,
                                0.1f));

        // glTF 1 textures name no coordinate set, so set 0 is always used.
        texCoordIndices.AlbedoTexCoordIndex = 0;

        albedoSampler = !string.IsNullOrEmpty(gltfTex.Sampler)
            ? this.samplers[gltfTex.Sampler]
            : this.DefaultSampler;
      }

      if (emissiveTexName != null) {
        Texture gltfTex = this.gltf.Textures[emissiveTexName];

        emissiveImage = this.textures.Get(
            this.textureSources[gltfTex.Source],
            new TextureOptions(0,
                               QUARONEX.LibGo.Data.DirectXTex.TextureFlags.SeparateAlphaChannel |
                               QUARONEX.LibGo.Data.DirectXTex.TextureFlags.PreMultipliedAlphaPNG |
                               QUARONEX.LibGo.Data.DirectXTex.TextureFlags.PreMultipliedAlphaDDS,
                               0.1f));

        texCoordIndices.EmissiveTexCoordIndex = 0;

        emissiveSampler = !string.IsNullOrEmpty(gltfTex.Sampler)
            ? this.samplers[gltfTex.Sampler]
            : this.DefaultSampler;
      }
    }

    // Convert to MetallicRoughness
    PbrConversion.MetallicRoughness metallicRoughness = PbrConversion.ConvertToMetallicRoughness(gltfMaterial);

    // Set in material
    mtrlData.AlbedoFactor = metallicRoughness.baseColor;
    mtrlData.OpacityFactor = metallicRoughness.opacity;
    mtrlData.MetallicFactor = metallicRoughness.metallic;
    mtrlData.RoughnessFactor = metallicRoughness.roughness;
    // Opaque materials still use alpha clipping with this threshold, so texels below it are cut.
    mtrlData.AlphaClipOff = 0.1f;
    EffectMode mode;
    // Only an explicit "transparent": true selects alpha blending; every other material is
    // clipped.
    if (transparent) {
      mode = EffectMode.AlphaBlending;
    }
    else {
      mode = EffectMode.AlphaClip;
    }
    var material2 = new DrawableModel.ModelMaterial(in mtrlData, backfaceCulling, mode, albedoImage, albedoSampler, emissiveImage, emissiveSampler, null, null, null, null);
    return Tuple.Create(material2, texCoordIndices);
  }

  /// <summary>
  /// Builds one ModelPrimitives per glTF primitive, sharing the optional index accessor with every
  /// attribute of that primitive.
  /// </summary>
  private DrawableModel.ModelMesh LoadMesh(string key) {
    Mesh mesh = this.gltf.Meshes[key];

    var primitivesList = new List<DrawableModel.ModelPrimitives>(mesh.Primitives.Length);

    for (int i = 0; i < mesh.Primitives.Length; ++i) {
      Primitive primitive = mesh.Primitives[i];

      DrawableModel.ModelPrimitivesIndices indices = null;
      if (primitive.Indices != null) {
        var indicesAccessor = this.accessors[primitive.Indices];
        indices = new DrawableModel.ModelPrimitivesIndices(indicesAccessor);
      }

      DrawableModel.ModelPrimitivesAttribute positions = null;
      DrawableModel.ModelPrimitivesAttribute texCoords = null;
      DrawableModel.ModelPrimitivesAttribute colors = null;
      DrawableModel.ModelPrimitivesAttribute normals = null;

      // A primitive without a material gets a fresh default material each time; it is not cached.
      var materialTexCoordIndices =
          primitive.Material != null
          ? this.materials[primitive.Material]
          : Tuple.Create(
              new DrawableModel.ModelMaterial(true, EffectMode.AlphaClip),
              new TextureCoordIndices());

      Boxed<BoundingBox> nativeBBox = null;

      foreach (var kv in primitive.Attributes) {
        DrawableModel.ModelAccessor accessor = this.accessors[kv.Value];
        // The set number follows the underscore: TEXCOORD_1 gives 1, while a bare TEXCOORD or an
        // unparseable suffix gives 0.
        if (kv.Key.StartsWith("TEXCOORD")) {
          int texCoordIndex = 0;

          int sep = kv.Key.IndexOf('_');
          if (sep > 0 && !int.TryParse(kv.Key.AsSpan(sep + 1), out texCoordIndex)) {
            texCoordIndex = 0;
          }

          // Coordinates are kept only when a texture of the material reads that set. Materials
          // from LoadMaterial always use set 0, so only TEXCOORD_0 or a bare TEXCOORD survives,
          // and of these the later one wins.
          if ((materialTexCoordIndices.Item1.AlbedoTexture != null &&
                  materialTexCoordIndices.Item2.AlbedoTexCoordIndex == texCoordIndex)
              || (materialTexCoordIndices.Item1.EmissiveTexture != null &&
                  materialTexCoordIndices.Item2.EmissiveTexCoordIndex == texCoordIndex))
            texCoords = new DrawableModel.ModelPrimitivesAttribute(accessor, DrawableModel.ModelSemantic.TexCoord, indices);
        }
        else {
          switch (kv.Key) {
            case "POSITION": {
              positions = new DrawableModel.ModelPrimitivesAttribute(accessor, DrawableModel.ModelSemantic.Position, indices);
              Accessor accessor2 = this.gltf.Accessors[kv.Value];
              // The raw schema accessor is read again because the model accessor has no min/max;
              // the box is set only when both hold exactly three values.
              if (accessor2.Min != null && accessor2.Max != null && accessor2.Min.Length == 3 && accessor2.Max.Length == 3) {
                BoundingBox bbox = new BoundingBox(new Vector3(accessor2.Min), new Vector3(accessor2.Max));
                nativeBBox = new Boxed<BoundingBox>(ref bbox);
              }
              break;
            }
            case "COLOR":
            case "COLOR_0": {
              colors = new DrawableModel.ModelPrimitivesAttribute(accessor, DrawableModel.ModelSemantic.Color, indices);
              break;
            }
            case "NORMAL": {
              normals = new DrawableModel.ModelPrimitivesAttribute(accessor, DrawableModel.ModelSemantic.Normal, indices);
              break;
            }
          }
        }
      }
      // Unknown primitive modes throw NotSupportedException.
      DrawableModel.PrimitiveType type = GetPrimitiveType(primitive.Mode);

      // Only positions, one texture coordinate set, colors and normals are passed on; other
      // attributes are dropped.
      primitivesList.Add(new DrawableModel.ModelPrimitives(type, null, positions, texCoords, null, null, colors, normals, null, true, materialTexCoordIndices.Item1, nativeBBox));
    }

    return new DrawableModel.ModelMesh(primitivesList);
  }

  /// <summary>
  /// Returns null when a node has neither a mesh nor a non-null child, so empty branches are pruned
  /// from the tree. The result carries the node's transform in double precision together with its
  /// inverse and the normal matrix.
  /// </summary>
  private DrawableModel.ModelNode LoadNode(string key) {
    Node node = this.gltf.Nodes[key];

    DrawableModel.ModelMesh instance = null;
    if (node.Meshes != null && node.Meshes.Length > 0) {
      // A single mesh is shared through the cache; several meshes are merged into a new mesh
      // holding all their primitives.
      if (node.Meshes.Length == 1) {
        instance = this.meshes[node.Meshes[0]];
      }
      else {
        var primitivesToJoin = new List<DrawableModel.ModelPrimitives>();
        foreach (var meshKey in node.Meshes) {
          var mesh = this.meshes[meshKey];
          primitivesToJoin.AddRange(mesh);
        }
        instance = new DrawableModel.ModelMesh(primitivesToJoin);
      }
    }

    List<DrawableModel.ModelNode> chList = null;
    if (node.Children != null && node.Children.Length > 0) {
      chList = new List<DrawableModel.ModelNode>();
      for (int i = 0; i < node.Children.Length; ++i) {
        DrawableModel.ModelNode child = this.nodes[node.Children[i]];
        // Null children are pruned or circular nodes; dropping them keeps the list free of nulls.
        if (child != null) {
          chList.Add(child);
        }
      }
      if (chList.Count == 0) {
        chList = null;
      }
    }

    if (instance != null || chList != null) {
      Matrix4x4 matrix = Matrix4x4Ex.Create(node.Matrix);
      DInstanceMatrix dInstanceMatrix = default;
      dInstanceMatrix.Matrix = Matrix4x4Extensions.ToDouble(ref matrix);
      // A glTF 1 node gives either a matrix or translation, rotation and scale, and the matrix
      // defaults to identity, so an identity matrix means the TRS values apply. With the
      // row-vector convention of these matrices, the product scales first, then rotates, then
      // translates.
      if (dInstanceMatrix.Matrix.IsIdentity) {
        dInstanceMatrix.Matrix *= Matrix4X4.CreateScale<double>(node.Scale[0], node.Scale[1], node.Scale[2]);
        dInstanceMatrix.Matrix *= Matrix4X4.CreateFromQuaternion(new Quaternion<double>(node.Rotation[0], node.Rotation[1], node.Rotation[2], node.Rotation[3]));
        dInstanceMatrix.Matrix *= Matrix4X4.CreateTranslation<double>(node.Translation[0], node.Translation[1], node.Translation[2]);
      }

      Matrix4X4<double> matrixInverse;
      // Identity skips the inversion; otherwise the transpose of the inverse's upper 3x3 is stored
      // for transforming normals.
      if (dInstanceMatrix.Matrix.IsIdentity) {
        matrixInverse = Matrix4X4<double>.Identity;
        dInstanceMatrix.MatrixInverseTranspose = Matrix3X3<double>.Identity;
      }
      else {
        Matrix4X4.Invert(dInstanceMatrix.Matrix, out matrixInverse);
        dInstanceMatrix.MatrixInverseTranspose = Matrix3X3.Transpose(new Matrix3X3<double>(matrixInverse));
      }

      return new DrawableModel.ModelNode(instance, chList, in dInstanceMatrix, in matrixInverse, null) { Name = node.Name };
    }
    return null;
  }

  /// <summary>
  /// Gathers the scene's non-null root nodes under a parent node; returns null when none remain so
  /// LoadModel can try another scene.
  /// </summary>
  private DrawableModel.ModelNode LoadScene(string key) {
    Scene scene = this.gltf.Scenes[key];

    var chList = new List<DrawableModel.ModelNode>();
    foreach (var nodeKey in scene.Nodes) {
      var item = this.nodes[nodeKey];
      if (item != null) {
        chList.Add(item);
      }
    }

    if (chList.Count > 0) {
      // CESIUM_RTC gives a center that all positions are relative to; the parent node translates
      // by it and stores the opposite translation as its inverse.
      if (this.gltf.Extensions != null && this.gltf.Extensions.TryGetValue("CESIUM_RTC", out object extRTC)) {
        /* "CESIUM_RTC": {
            "center": [
                         1216959.5095458908,
                       - 4736293.153507842,
                         4081645.726302071
                       ]
           }*/
        if (extRTC is JObject RTCObj) {
          // A missing or malformed center array throws here; the warning is logged and the scene
          // falls back to the node without the offset.
          try {
            JArray centerNode = (JArray)RTCObj["center"];
            DVector3 center = new DVector3(centerNode[0].Value<double>(), centerNode[1].Value<double>(), centerNode[2].Value<double>());
            DInstanceMatrix.Translation(center, out var translation);
            Silk.NET.Maths.Matrix4X4<double> matrixInverse = Silk.NET.Maths.Matrix4X4.CreateTranslation(-center.ToVec3D());
            return new DrawableModel.ModelNode(null, chList, in translation, in matrixInverse, null) { Name = scene.Name };
          }
          catch (Exception e) {
            GlobalLog.LogWarning(e, "Could not load CESIUM_RTC.");
          }
        }
      }

      return new DrawableModel.ModelNode(null, chList, null) { Name = scene.Name };
    }

    return null;
  }

  /// <summary>
  /// Maps the glTF sampler to a Direct3D 11 sampler description. The filter is built by OR-ing a
  /// min bit, a mag bit and a mip bit; note that plain LINEAR minification also sets the linear mip
  /// bit.
  /// </summary>
  private DrawableModel.ModelSampler LoadSampler(string key) {
    Sampler sampler = this.gltf.Samplers[key];

    Filter filter = 0;

    switch (sampler.MinFilter) {
      case Sampler.MinFilterEnum.LINEAR:
      case Sampler.MinFilterEnum.LINEAR_MIPMAP_NEAREST:
      case Sampler.MinFilterEnum.LINEAR_MIPMAP_LINEAR: {
          filter |= Filter.MinLinearMagMipPoint;
          break;
        }
    }

    if (sampler.MagFilter == Sampler.MagFilterEnum.LINEAR) {
      filter |= Filter.MinPointMagLinearMipPoint;
    }

    switch (sampler.MinFilter) {
      case Sampler.MinFilterEnum.LINEAR:
      case Sampler.MinFilterEnum.NEAREST_MIPMAP_LINEAR:
      case Sampler.MinFilterEnum.LINEAR_MIPMAP_LINEAR: {
          filter |= Filter.MinMagPointMipLinear;
          break;
        }
    }

    // When both mag and mip are linear, the result becomes anisotropic. Example:
    // LINEAR_MIPMAP_LINEAR with mag LINEAR gives MinMagMipLinear, and NEAREST_MIPMAP_LINEAR with
    // mag LINEAR gives MinPointMagMipLinear; both become Anisotropic.
    if (filter == (Filter.MinPointMagMipLinear) || filter == (Filter.MinMagMipLinear)) {
      filter = Filter.Anisotropic;
    }

    // REPEAT and any value not listed keep Wrap.
    TextureAddressMode addrU = TextureAddressMode.Wrap;
    switch (sampler.WrapS) {
      case Sampler.WrapSEnum.REPEAT: {
          break;
        }
      case Sampler.WrapSEnum.CLAMP_TO_EDGE: {
          addrU = TextureAddressMode.Clamp;
          break;
        }
      case Sampler.WrapSEnum.MIRRORED_REPEAT: {
          addrU = TextureAddressMode.Mirror;
          break;
        }
    }

    TextureAddressMode addrV = TextureAddressMode.Wrap;
    switch (sampler.WrapT) {
      case Sampler.WrapTEnum.REPEAT: {
          break;
        }
      case Sampler.WrapTEnum.CLAMP_TO_EDGE: {
          addrV = TextureAddressMode.Clamp;
          break;
        }
      case Sampler.WrapTEnum.MIRRORED_REPEAT: {
          addrV = TextureAddressMode.Mirror;
          break;
        }
    }

    // The LOD range is unbounded, mip selection is biased half a level sharper, and the third axis
    // is clamped because the textures are 2D.
    var def = new SamplerDescription() {
      Filter = filter,
      AddressU = addrU,
      AddressV = addrV,
      AddressW = TextureAddressMode.Clamp,
      MinLOD = float.MinValue,
      MaxLOD = float.MaxValue,
      MipLODBias = -0.5f,
      MaxAnisotropy = 8,
      ComparisonFunc = ComparisonFunction.Never,
      BorderColor = default(Vortice.Mathematics.Color4),
    };
    return new DrawableModel.ModelSampler(def);
  }

  #endregion "Private Load Item -Methods"

  /// <summary>
  /// Uses the scene named by the document's default scene; without one, it takes the first scene in
  /// key order that has content. Throws when no node results, and always releases the raw buffers,
  /// even on failure.
  /// </summary>
  public override DrawableModel.Model LoadModel() {
    try {
      DrawableModel.ModelNode node = null;

      if (this.gltf.Scene != null) {
        // A named default scene without content yields null and leads to the exception below; the
        // other scenes are not tried.
        node = this.scenes[this.gltf.Scene];
      }
      else {
        foreach (var sceneKey in this.gltf.Scenes.Keys) {
          var item = scenes[sceneKey];
          if (item != null) {
            node = item;
            break;
          }
        }
      }

      if (node == null)
        throw new Exception("Scene has no meshes defined.");

      string copyrights = gltf.Asset?.Copyright;
      string[] copyrightsArr = null;
      if (copyrights != null) {
        copyrightsArr = QUARONEX.LibGo.Helpers.CopyrightsHelper.SplitCopyrights(copyrights);
      }

      // glTF is Y-up, so the model is tagged with a Y up axis and a unit scale, and is named after
      // the file name without its extension.
      return new DrawableModel.Model(this.modelData, node, QUARONEX.LibViewer.Layer.ModelUpAxis.Y, 1d, Path.GetFileNameWithoutExtension(this.filePath), this.filePath, null, false, copyrightsArr);
    }
    finally {
      // Only buffers that were actually loaded are enumerated; the buffer views already hold
      // copies of the bytes they need.
      foreach (var item in this.internalBuffers) {
        item.Dispose();
      }
      this.internalBuffers.Clear();
    }
  }

  #region "Private Static Methods"

  /// <summary>
  /// Maps the glTF draw mode one to one onto the model's primitive type.
  /// </summary>
  private static DrawableModel.PrimitiveType GetPrimitiveType(Primitive.ModeEnum mode) {
    switch (mode) {
      case glTFLoader.Schema.Primitive.ModeEnum.POINTS: {
          return DrawableModel.PrimitiveType.PointList;
        }
      case glTFLoader.Schema.Primitive.ModeEnum.LINES: {
          return DrawableModel.PrimitiveType.LineList;
        }
      case glTFLoader.Schema.Primitive.ModeEnum.LINE_STRIP: {
          return DrawableModel.PrimitiveType.LineStrip;
        }
      case glTFLoader.Schema.Primitive.ModeEnum.LINE_LOOP: {
          return DrawableModel.PrimitiveType.LineLoop;
        }
      case glTFLoader.Schema.Primitive.ModeEnum.TRIANGLES: {
          return DrawableModel.PrimitiveType.TriangleList;
        }
      case glTFLoader.Schema.Primitive.ModeEnum.TRIANGLE_STRIP: {
          return DrawableModel.PrimitiveType.TriangleStrip;
        }
      case glTFLoader.Schema.Primitive.ModeEnum.TRIANGLE_FAN: {
          return DrawableModel.PrimitiveType.TriangleFan;
        }
    }
    throw new NotSupportedException();
  }

  /// <summary>
  /// Byte components map to normalized formats, short components to integer formats, and unsigned
  /// int and float to full 32-bit formats. VEC3 is only supported for 32-bit components; any other
  /// combination, including all matrix types, throws NotSupportedException. Example: FLOAT with
  /// VEC3 gives R32G32B32_Float.
  /// </summary>
  private static Format GetFormat(Accessor.ComponentTypeEnum compType, Accessor.TypeEnum type) {
    switch (compType) {
      case glTFLoader.Schema.Accessor.ComponentTypeEnum.BYTE: {
          switch (type) {
            case glTFLoader.Schema.Accessor.TypeEnum.SCALAR: {
                return Format.R8_SNorm;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC2: {
                return Format.R8G8_SNorm;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC4: {
                return Format.R8G8B8A8_SNorm;
              }
          }
          break;
        }
      case glTFLoader.Schema.Accessor.ComponentTypeEnum.UNSIGNED_BYTE: {
          switch (type) {
            case glTFLoader.Schema.Accessor.TypeEnum.SCALAR: {
                return Format.R8_UNorm;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC2: {
                return Format.R8G8_UNorm;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC4: {
                return Format.R8G8B8A8_UNorm;
              }
          }
          break;
        }
      case glTFLoader.Schema.Accessor.ComponentTypeEnum.SHORT: {
          switch (type) {
            case glTFLoader.Schema.Accessor.TypeEnum.SCALAR: {
                return Format.R16_SInt;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC2: {
                return Format.R16G16_SInt;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC4: {
                return Format.R16G16B16A16_SInt;
              }
          }
          break;
        }
      case glTFLoader.Schema.Accessor.ComponentTypeEnum.UNSIGNED_SHORT: {
          switch (type) {
            case glTFLoader.Schema.Accessor.TypeEnum.SCALAR: {
                return Format.R16_UInt;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC2: {
                return Format.R16G16_UInt;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC4: {
                return Format.R16G16B16A16_UInt;
              }
          }
          break;
        }
      case glTFLoader.Schema.Accessor.ComponentTypeEnum.UNSIGNED_INT: {
          switch (type) {
            case glTFLoader.Schema.Accessor.TypeEnum.SCALAR: {
                return Format.R32_UInt;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC2: {
                return Format.R32G32_UInt;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC3: {
                return Format.R32G32B32_UInt;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC4: {
                return Format.R32G32B32A32_UInt;
              }
          }
          break;
        }
      case glTFLoader.Schema.Accessor.ComponentTypeEnum.FLOAT: {
          switch (type) {
            case glTFLoader.Schema.Accessor.TypeEnum.SCALAR: {
                return Format.R32_Float;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC2: {
                return Format.R32G32_Float;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC3: {
                return Format.R32G32B32_Float;
              }
            case glTFLoader.Schema.Accessor.TypeEnum.VEC4: {
                return Format.R32G32B32A32_Float;
              }
          }
          break;
        }
    }
    throw new NotSupportedException();
  }

  #endregion "Private Static Methods"

  #region "Private Types C/PC"

  /// <summary>
  /// Memoizes one load function by string key. A null result is stored like any other value and is
  /// never retried; an exception leaves nothing stored.
  /// </summary>
  private class Cache<T> : IEnumerable<T> {
    private readonly Func<string, T> loadItemFunc;
    private readonly Dictionary<string, T> dict = new Dictionary<string, T>();

    public Cache(Func<string, T> loadItemFunc) {
      this.loadItemFunc = loadItemFunc;
    }

    public T this[string key] {
      get {
        if (!this.dict.TryGetValue(key, out var item)) {
          item = this.loadItemFunc(key);
          // If the load function asks for its own key again, Add throws on the duplicate key;
          // nodes use PreventCircularCache to avoid this.
          this.dict.Add(key, item);
        }
        return item;
      }
    }

    /// <summary>
    /// Enumerates only the items loaded so far, in dictionary order.
    /// </summary>
    public IEnumerator<T> GetEnumerator() {
      return this.dict.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return this.dict.Values.GetEnumerator();
    }

    public void Clear() {
      this.dict.Clear();
    }
  }

  /// <summary>
  /// Memoizes like Cache but stores a default placeholder before loading, so a nested request for a
  /// key that is still loading returns default. Example: node A has child B and B has child A;
  /// loading A loads B, whose request for A returns null, so B ends up without A.
  /// </summary>
  private class PreventCircularCache<T> {
    private readonly Func<string, T> loadItemFunc;
    private readonly Dictionary<string, T> dict = new Dictionary<string, T>();

    public PreventCircularCache(Func<string, T> loadItemFunc) {
      this.loadItemFunc = loadItemFunc;
    }

    public T this[string key] {
      get {
        if (!this.dict.TryGetValue(key, out var item)) {
          // If the load throws, this placeholder stays, and later requests for the key return
          // default.
          this.dict.Add(key, default);
          item = this.loadItemFunc(key);
          this.dict[key] = item;
        }
        return item;
      }
    }
  }

  #endregion "Private Types C/PC"
}
