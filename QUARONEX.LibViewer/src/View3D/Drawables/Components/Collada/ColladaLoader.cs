/*
 * Loads a COLLADA file into a Model. The Grendgine loader parses the XML, and lookup tables are
 * then built in dependency order: images by ID, effects converted to ModelMaterial (Blinn, Phong,
 * Lambert and Constant values mapped to metallic-roughness factors), materials pointing at the
 * effect's material, and geometries split into primitive parts whose accessors read float sources
 * through interleaved index buffers. Nodes are resolved in two passes. First a placeholder
 * ColladaNode is registered for each node ID so that instance_node URLs resolve regardless of
 * document order. Then the hierarchy is walked and the placeholders are initialized with mesh,
 * children and transform. Buffers and images created along the way are owned by one ModelData that
 * goes into the returned Model, together with the unit scale and up axis from the asset element.
 */
using Silk.NET.Maths;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Vortice.Mathematics;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using static QUARONEX.LibViewer.View3D.Helpers.PbrConversion;
using Grendgine.Collada;
using Grendgine.Collada.Collada_Core;
using Grendgine.Collada.Collada_Core.Geometry;
using Grendgine.Collada.Collada_FX.Materials;
using Grendgine.Collada.Collada_FX.Effects;
using Grendgine.Collada.Collada_Core.Parameters;
using Grendgine.Collada.Collada_Core.Scene;
using Grendgine.Collada.Collada_FX.Rendering;
using Grendgine.Collada.Collada_FX.Metal;
using Grendgine.Collada.Types;
using Grendgine.Collada.Collada_Core.Data_Flow;
using Grendgine.Collada.Collada_FX.Texturing;
using Grendgine.Collada.Enums;
using Grendgine.Collada.Collada_FX.Technique_Common;
using Grendgine.Collada.Collada_FX.Profiles.COMMON;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada;

public static partial class ColladaLoader
{

    /// <summary>
    /// The tables are filled in a fixed order because each one needs the one before it: effects
    /// read images, materials read effects, and nodes read geometries and materials. Throws when no
    /// visual scene yields a node with a mesh or children.
    /// </summary>
    public static Model LoadModel(string filePath)
    {
        // Image paths in the document are resolved relative to this folder in LoadImage.
        string folder = Path.GetDirectoryName(filePath);

        // Collects the buffer views and images created while loading, through RegisterDisposable
        // and CreateModelImage, and is handed to the Model at the end.
        ModelData modelData = new ModelData();

        Grendgine_Collada doc;
        // The stream is disposed as soon as parsing ends; everything later reads only the parsed
        // document object.
        using (var streamHandle = FS.OpenFile(filePath))
        {
            doc = Grendgine_Collada_Loader.Grendgine_Load_Stream(streamHandle.Stream);
        }

        // Images
        Dictionary<string, ColladaImage> images = new Dictionary<string, ColladaImage>();
        // When IDs repeat, the first image with that ID wins. Images that LoadImage rejects are
        // left out, so texture references to them resolve to null in DetermineTexture.
        if (doc.Library_Images != null)
        {
            foreach (var lib_images in doc.Library_Images)
            {
                if (lib_images.Image != null)
                {
                    foreach (var image in lib_images.Image)
                    {
                        if (image.ID != null && !images.ContainsKey(image.ID))
                        {
                            var material = LoadImage(image, folder);
                            if (material != null)
                            {
                                images.Add(image.ID, material);
                            }
                        }
                    }
                }
            }
        }

        // Effects are keyed by effect ID. An effect with no recognised profile_COMMON technique
        // yields null and is skipped, so materials instancing it are dropped as well.
        Dictionary<string, ModelMaterial> effects = new Dictionary<string, ModelMaterial>();
        if (doc.Library_Effects != null)
        {
            foreach (var lib_effects in doc.Library_Effects)
            {
                if (lib_effects.Effect != null)
                {
                    foreach (var effect in lib_effects.Effect)
                    {
                        if (effect.ID != null && !effects.ContainsKey(effect.ID))
                        {
                            var material = LoadEffect(modelData, effect, images);
                            if (material != null)
                            {
                                effects.Add(effect.ID, material);
                            }
                        }
                    }
                }
            }
        }

        // A material maps to the very ModelMaterial object of the effect it instances, so two
        // materials using one effect share one material object.
        Dictionary<string, ModelMaterial> materials = new Dictionary<string, ModelMaterial>();
        if (doc.Library_Materials != null)
        {
            foreach (var lib_materials in doc.Library_Materials)
            {
                if (lib_materials.Material != null)
                {
                    foreach (var material in lib_materials.Material)
                    {
                        if (material.ID != null && !materials.ContainsKey(material.ID))
                        {
                            var modelMaterial = LoadMaterial(material, effects);
                            if (modelMaterial != null)
                            {
                                materials.Add(material.ID, modelMaterial);
                            }
                        }
                    }
                }
            }
        }

        // Each geometry ID maps to an array of parts, one per primitive element. Geometries
        // without sources, vertices or usable primitives are absent, so an instance_geometry
        // pointing at them adds nothing to its node.
        Dictionary<string, ColladaGeometryPartNode[]> geometries = new Dictionary<string, ColladaGeometryPartNode[]>();
        if (doc.Library_Geometries?.Geometry != null)
        {
            foreach (var geometry in doc.Library_Geometries.Geometry)
            {
                if (geometry.ID != null && !geometries.ContainsKey(geometry.ID))
                {
                    var mergedGeometry = LoadGeometry(modelData, geometry);
                    if (mergedGeometry != null)
                    {
                        geometries.Add(geometry.ID, mergedGeometry);
                    }
                }
            }
        }

        // The first pass covers library_nodes and all visual scenes, not only the chosen one. This
        // lets an instance_node URL find its target before that target has been initialized.
        Dictionary<string, ColladaNode> nodesDict = new Dictionary<string, ColladaNode>();
        if (doc.Library_Nodes != null)
        {
            LoadSubNodesDict(doc.Library_Nodes.Node, nodesDict);
        }
        if (doc.Library_Visual_Scene?.Visual_Scene != null)
        {
            foreach (var scene in doc.Library_Visual_Scene.Visual_Scene)
            {
                LoadSubNodesDict(scene.Node, nodesDict);
            }
        }
        // Library nodes are initialized before the scenes. The returned list is not kept here; the
        // initialized placeholders stay in nodesDict, where instance_node lookups pick them up.
        if (doc.Library_Nodes != null)
        {
            LoadAndInitializeSubNodes(doc.Library_Nodes.Node, null, geometries, materials, nodesDict);
        }

        // With no scene element, initialSceneId stays null and every visual scene contributes its
        // nodes. With a URL such as "#Scene", only the visual scene whose ID is "Scene" is loaded.
        string initialSceneId = null;
        if (doc.Scene?.Visual_Scene != null)
        {
            initialSceneId = urlToID(doc.Scene.Visual_Scene.URL);
        }

        List<ColladaNode> loadedNodes = new List<ColladaNode>();
        if (doc.Library_Visual_Scene?.Visual_Scene != null)
        {
            foreach (var scene in doc.Library_Visual_Scene.Visual_Scene)
            {
                if (initialSceneId == null || scene.ID == initialSceneId)
                {
                    var visualSceneNodes = LoadAndInitializeSubNodes(scene.Node, null, geometries, materials, nodesDict);
                    if (visualSceneNodes != null)
                    {
                        loadedNodes.AddRange(visualSceneNodes);
                    }
                }
            }
        }
        // With one top-level node, its ModelNode is the root. With several, a new ModelNode wraps
        // them as children, with null for the other two arguments.
        if (loadedNodes.Count > 0)
        {
            ModelNode rootNode;
            if (loadedNodes.Count == 1)
            {
                rootNode = loadedNodes[0].GetModelNode();
            }
            else
            {
                rootNode = new ModelNode(null, loadedNodes.Select(n => n.GetModelNode()).ToList(), null);
            }

            string name = Path.GetFileNameWithoutExtension(filePath);
            // The unit is the meter value from the asset element, for example 0.01 for a file
            // authored in centimeters. A missing unit, or a meter value of zero, leaves the scale
            // at 1.
            double units = 1;
            if (doc.Asset?.Unit != null && doc.Asset.Unit.Meter != 0)
            {
                units = doc.Asset.Unit.Meter;
            }
            // Z is kept unless the asset names Y_UP or X_UP, compared case-insensitively. Any
            // other text, including Z_UP, leaves Z.
            Layer.ModelUpAxis upAxis = Layer.ModelUpAxis.Z;
            if (doc.Asset != null && !string.IsNullOrEmpty(doc.Asset.Up_Axis))
            {
                if ("Y_UP".Equals(doc.Asset.Up_Axis, StringComparison.InvariantCultureIgnoreCase))
                {
                    upAxis = Layer.ModelUpAxis.Y;
                }
                else if ("X_UP".Equals(doc.Asset.Up_Axis, StringComparison.InvariantCultureIgnoreCase))
                {
                    upAxis = Layer.ModelUpAxis.X;
                }
            }

            return new Model(modelData, rootNode, upAxis, units, name, filePath, null);
        }
        else
        {
            throw new Exception("Could not load anything in the scene!");
        }
    }

    /// <summary>
    /// The element text of init_from is preferred over its Ref. A relative path is combined with
    /// the model's folder, while a rooted path is kept as is by Path.Combine. Returns null when
    /// there is no init_from or the path is empty.
    /// </summary>
    private static ColladaImage LoadImage(Grendgine_Collada_Image image, string folder)
    {
        if (image.Init_From != null)
        {
            string path = image.Init_From.Value_As_String ?? image.Init_From.Ref;
            if (!string.IsNullOrEmpty(path))
            {
                path = Path.Combine(folder, path);
                path = path.GetFullPath();
                return new ColladaImage(path);
            }
        }
        return null;
    }

    /// <summary>
    /// A node with an ID reuses the placeholder from LoadSubNodesDict, so the scene hierarchy and
    /// instance_node references end up sharing one object. A node without an ID, or with an ID not
    /// in the table, gets a fresh unnamed node. Work is skipped when the node is already
    /// initialized, so a node reached a second time is built only once. Returns null when the node
    /// has neither a mesh nor children; such nodes are left out of their parent's child list.
    /// </summary>
    private static ColladaNode LoadAndInitializeColladaNode(Grendgine_Collada_Node node, Dictionary<string, ColladaGeometryPartNode[]> geometries, Dictionary<string, ModelMaterial> materials, Dictionary<string, ColladaNode> nodesDict)
    {
        ColladaNode res;
        if (string.IsNullOrEmpty(node.ID) || !nodesDict.TryGetValue(node.ID, out res))
        {
            res = new ColladaNode(null);
        }

        if (!res.Initialized)
        {
            ModelMesh mesh = LoadGeometries(node, geometries, materials);
            // Recurses into the nested nodes and resolves this node's instance_node references in
            // the same call.
            var childNodes = LoadAndInitializeSubNodes(node.node, node.Instance_Node, geometries, materials, nodesDict);

            DInstanceMatrix dInstance;
            Matrix4X4<double> matrix;
            // The node's transform is read from its OtherElements into both outputs before
            // Initialize receives them by reference.
            LoadMatrix(node.OtherElements, out dInstance, out matrix);

            if ((mesh != null) || (childNodes != null))
            {
                res.Initialize(mesh, childNodes, in dInstance, in matrix);
            }
        }

        return res.Initialized ? res : null;
    }

    /// <summary>
    /// All instance_geometry elements of a node are merged into one ModelMesh, each contributing
    /// its parts with the materials bound for that instance. URLs naming unknown geometries are
    /// skipped. Returns null when no part was collected.
    /// </summary>
    private static ModelMesh LoadGeometries(Grendgine_Collada_Node node, Dictionary<string, ColladaGeometryPartNode[]> geometries, Dictionary<string, ModelMaterial> materials)
    {
        List<ModelPrimitives> mergedGeometry = new List<ModelPrimitives>();
        if (node.Instance_Geometry != null)
        {
            foreach (var instanceGeo in node.Instance_Geometry)
            {
                if (geometries.TryGetValue(urlToID(instanceGeo.URL), out ColladaGeometryPartNode[] geoInstances))
                {
                    var instanceMaterials = GetInstanceMaterialBindings(instanceGeo.Bind_Material, materials);
                    LoadGeometryPartNodes(geoInstances, instanceMaterials, in mergedGeometry);
                }
            }
        }
        return mergedGeometry.Count > 0 ? new ModelMesh(mergedGeometry) : null;
    }

    /// <summary>
    /// Walks depth-first, registering children before their parent. When an ID occurs twice, only
    /// its first occurrence creates a placeholder.
    /// </summary>
    private static void LoadSubNodesDict(Grendgine_Collada_Node[] nodes, Dictionary<string, ColladaNode> nodesDict)
    {
        if (nodes != null && nodes.Length > 0)
        {
            foreach (Grendgine_Collada_Node child in nodes)
            {
                LoadSubNodesDict(child.node, nodesDict);
                if (!string.IsNullOrEmpty(child.ID) && !nodesDict.ContainsKey(child.ID))
                {
                    var colladaNode = new ColladaNode(child.ID);
                    nodesDict.Add(colladaNode.Name, colladaNode);
                }
            }
        }
    }

    /// <summary>
    /// Referenced instance nodes are added first and nested nodes after, so references come before
    /// a node's own children in the list. An unresolved reference is logged rather than thrown.
    /// Returns null both when the two arrays are null and when nothing resolved, so callers treat
    /// "no children" one way.
    /// </summary>
    private static List<ColladaNode> LoadAndInitializeSubNodes(Grendgine_Collada_Node[] nodes, Grendgine_Collada_Instance_Node[] instanceNodes, Dictionary<string, ColladaGeometryPartNode[]> geometries, Dictionary<string, ModelMaterial> materials, Dictionary<string, ColladaNode> nodesDict)
    {
        if ((nodes == null) && (instanceNodes == null))
        {
            return null;
        }
        List<ColladaNode> childNodes = new List<ColladaNode>();
        if (instanceNodes != null && instanceNodes.Length > 0)
        {
            foreach (Grendgine_Collada_Instance_Node instanceNode in instanceNodes)
            {
                ColladaNode loadedColladaNode;
                if (nodesDict.TryGetValue(urlToID(instanceNode.URL), out loadedColladaNode))
                {
                    childNodes.Add(loadedColladaNode);
                }
                else
                {
                    GlobalLog.LogError("Could not load instance node: " + instanceNode.URL);
                }
            }
        }
        if (nodes != null && nodes.Length > 0)
        {
            foreach (Grendgine_Collada_Node child in nodes)
            {
                ColladaNode childNode = LoadAndInitializeColladaNode(child, geometries, materials, nodesDict);
                if (childNode != null)
                {
                    childNodes.Add(childNode);
                }
            }
        }
        return childNodes.Count > 0 ? childNodes : null;
    }

    /// <summary>
    /// Appends to the caller's list; the in modifier stops only reassignment of the reference, not
    /// mutation of the list. A part without a material symbol, or whose symbol this instance does
    /// not bind, is added as the shared ModelPrimitives carrying the geometry's default material.
    /// </summary>
    private static void LoadGeometryPartNodes(ColladaGeometryPartNode[] geometry, Dictionary<string, ModelMaterial> instanceMaterials, in List<ModelPrimitives> geometryPartNodes)
    {
        if (geometry != null)
        {
            foreach (var part in geometry)
            {
                ModelMaterial mat = null;
                var mesh = part.Mesh;
                if (part.MaterialName != null)
                {
                    if (instanceMaterials != null)
                    {
                        if (instanceMaterials.TryGetValue(part.MaterialName, out mat))
                        {
                            // The mesh part is shared by every node that instances the geometry,
                            // so this instance gets its own part over the same data with the
                            // material it binds.
                            mesh = new ModelPrimitives(mesh.PrimitiveType, mesh.PolyInfo, mesh.Positions, mesh.ColorTexCoords, mesh.OcRoMeTexCoords, mesh.NormalTexCoords, mesh.Colors, mesh.Normals, mesh.Tangents, null, mat);
                        }
                    }
                }

                // Either the shared part or the per-instance copy made above goes into the merged
                // list.
                geometryPartNodes.Add(mesh);
            }
        }
    }

    /// <summary>
    /// Maps each instance_material symbol to a loaded material; the first binding per symbol wins.
    /// Targets that name no loaded material are ignored, so that symbol falls back to the default
    /// material. Returns null when there is no bind_material, and an empty table when nothing
    /// resolved; LoadGeometryPartNodes accepts both.
    /// </summary>
    private static Dictionary<string, ModelMaterial> GetInstanceMaterialBindings(Grendgine_Collada_Bind_Material[] bindMaterials, Dictionary<string, ModelMaterial> materials)
    {
        Dictionary<string, ModelMaterial> instanceMaterials = null;
        if (bindMaterials != null)
        {
            instanceMaterials = new Dictionary<string, ModelMaterial>();
            foreach (var bindMaterial in bindMaterials)
            {
                if (bindMaterial.Technique_Common?.Instance_Material != null)
                {
                    foreach (var instanceMaterial in bindMaterial.Technique_Common.Instance_Material)
                    {
                        if (!instanceMaterials.ContainsKey(instanceMaterial.Symbol))
                        {
                            ModelMaterial mat;
                            if (materials.TryGetValue(urlToID(instanceMaterial.Target), out mat))
                            {
                                instanceMaterials.Add(instanceMaterial.Symbol, mat);
                            }
                        }
                    }
                }
            }
        }
        return instanceMaterials;
    }

    /// <summary>
    /// Strips one leading '#' from a local reference, so "#Mat1" becomes "Mat1". Other strings are
    /// returned unchanged, so a reference to another file matches a key only if some ID equals the
    /// whole string. Null or empty input yields string.Empty, so the dictionary lookups never
    /// receive a null key, which Dictionary rejects with an exception.
    /// </summary>
    private static string urlToID(string val)
    {
        if (!string.IsNullOrEmpty(val))
        {
            if (val.StartsWith('#'))
            {
                return val.Remove(0, 1);
            }
            else
            {
                return val;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// The first profile_COMMON whose technique has a known shading model decides the material,
    /// checked in the order Blinn, Phong, Lambert, Constant. All four go to one overload whose
    /// parameter type is the Constant type; that overload tests the runtime type to read Lambert
    /// diffuse and Blinn specular values.
    /// </summary>
    private static ModelMaterial LoadEffect(ModelData modelData, Grendgine_Collada_Effect effect, Dictionary<string, ColladaImage> images)
    {
        foreach (var common in effect.Profile_COMMON)
        {
            if (common.Technique != null)
            {
                if (common.Technique.Blinn != null)
                {
                    return LoadEffect(modelData, common.Technique.Blinn, common.New_Param, images);
                }
                else if (common.Technique.Phong != null)
                {
                    return LoadEffect(modelData, common.Technique.Phong, common.New_Param, images);
                }
                else if (common.Technique.Lambert != null)
                {
                    return LoadEffect(modelData, common.Technique.Lambert, common.New_Param, images);
                }
                else if (common.Technique.Constant != null)
                {
                    return LoadEffect(modelData, common.Technique.Constant, common.New_Param, images);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// For Lambert-derived effects, diffuse, specular and shininess are gathered as
    /// specular-glossiness and converted to metallic-roughness factors. For the remaining types,
    /// albedo is black and the emission color, with its alpha as opacity, carries the appearance.
    /// The diffuse and emission textures found for the effect become the material's images.
    /// </summary>
    private static ModelMaterial LoadEffect(ModelData modelData, Grendgine_Collada_Constant effect, Grendgine_Collada_New_Param[] newParams, Dictionary<string, ColladaImage> images)
    {
        // Starts from white; the branches below overwrite the factors they set.
        var materialData = new MaterialShaderData(Color3Ex.White3);
        ColladaImage diffuseImage = null;

        // The emission texture is looked up for every technique type. Its presence changes the
        // default emissive color below.
        var emissionImage = DetermineTexture(effect.Emission, newParams, images);
        if (effect is Grendgine_Collada_Lambert lambert)
        {
            diffuseImage = DetermineTexture(lambert.Diffuse, newParams, images);

            var specgloss = new SpecularGlossiness(Color3Ex.White3);
            // The alpha of a four-component diffuse color becomes the opacity; a three-component
            // or missing color gives opacity 1.
            specgloss.diffuse = LoadColor(lambert.Diffuse, Color3Ex.White3, out specgloss.opacity);

            // The emissive default is white when an emission texture was found and black
            // otherwise. The emission alpha is read but not used.
            materialData.EmissiveFactor = LoadColor(effect.Emission, emissionImage != null ? Color3Ex.White3 : Color3Ex.Black3, out float invalid);

            if (effect is Grendgine_Collada_Blinn blinn)
            {
                specgloss.specular = LoadColor(blinn.Specular, Color3Ex.Black3, out float invalid2);
                // A missing shininess value gives glossiness 0. A present one goes through
                // ShininessToGlossiness from PbrConversion.
                if (blinn.Shininess?.Float != null)
                {
                    specgloss.glossiness = ShininessToGlossiness(blinn.Shininess.Float.Value);
                }
                else
                {
                    specgloss.glossiness = 0f;
                }
            }
            else
            {
                // Types without Blinn values get no specular and zero glossiness, so the
                // conversion sees a purely diffuse material.
                specgloss.specular = Color3Ex.Black3;
                specgloss.glossiness = 0f;
            }

            // ConvertToMetallicRoughness from PbrConversion turns the gathered values into base
            // color, opacity, roughness and metallic factors.
            var metalrough = ConvertToMetallicRoughness(specgloss);
            materialData.AlbedoFactor = metalrough.baseColor;
            materialData.OpacityFactor = metalrough.opacity;
            materialData.RoughnessFactor = metalrough.roughness;
            materialData.MetallicFactor = metalrough.metallic;
        }
        else
        {
            materialData.AlbedoFactor = Color3Ex.Black3;
            // Only the non-Lambert branch sets OpacityFactor from the emission alpha; the default
            // here is white, whether or not an emission texture exists.
            materialData.EmissiveFactor = LoadColor(effect.Emission, Color3Ex.White3, out materialData.OpacityFactor);
        }

        // The diffuse image is loaded with ForceSRGB and ForceNonPreMultipliedAlpha, the emission
        // image with ForceNonPreMultipliedAlpha only, and both take materialData.AlphaClipOff.
        // Each image gets ModelSampler.Default; a missing texture leaves both its image and its
        // sampler null.
        return new ModelMaterial(materialData, true, EffectMode.FlipTexcY | EffectMode.AlphaClip,
            diffuseImage != null ? modelData.CreateModelImage(modelData.CreateFileTextureSource(diffuseImage.FilePath), new QUARONEX.LibGo.Data.DirectXTex.TextureOptions(0, QUARONEX.LibGo.Data.DirectXTex.TextureFlags.ForceNonPreMultipliedAlpha | QUARONEX.LibGo.Data.DirectXTex.TextureFlags.ForceSRGB, materialData.AlphaClipOff)) : null,
            diffuseImage != null ? ModelSampler.Default : null,
            emissionImage != null ? modelData.CreateModelImage(modelData.CreateFileTextureSource(emissionImage.FilePath), new QUARONEX.LibGo.Data.DirectXTex.TextureOptions(0, QUARONEX.LibGo.Data.DirectXTex.TextureFlags.ForceNonPreMultipliedAlpha, materialData.AlphaClipOff)) : null,
            emissionImage != null ? ModelSampler.Default : null);
    }

    /// <summary>
    /// The texture attribute names the sID of a sampler2D newparam. The sampler's source is
    /// followed to a surface newparam and its init_from image ID; if that yields no known image,
    /// the sampler's instance_image URL is tried. Only the first matching sampler is examined. A
    /// texture attribute that names an image directly, with no matching sampler newparam, yields
    /// null.
    /// </summary>
    private static ColladaImage DetermineTexture(Grendgine_Collada_FX_Common_Color_Or_Texture_Type colorOrTexture, Grendgine_Collada_New_Param[] newParams, Dictionary<string, ColladaImage> images)
    {
        //paramater texture
        if (colorOrTexture?.Texture != null)
        {

            if (newParams != null)
            {
                string sid = colorOrTexture.Texture.Texture;
                foreach (var param in newParams)
                {
                    if (param.Sampler2D != null && sid == param.sID)
                    {
                        //surface
                        string sourceSID = param.Sampler2D.Source;
                        foreach (var surfParam in newParams)
                        {
                            if (surfParam.Surface != null && surfParam.sID == sourceSID)
                            {
                                if (surfParam.Surface.Init_From != null)
                                {
                                    string id = surfParam.Surface.Init_From.Value_As_String;
                                    if (id != null && images.TryGetValue(id, out ColladaImage image))
                                    {
                                        return image;
                                    }
                                }
                                // Only the first surface with the sampler's source sID is
                                // examined. If its image is unknown, the search falls through to
                                // instance_image.
                                break;
                            }
                        }

                        //direct image
                        if (param.Sampler2D.Instance_Image != null)
                        {
                            string id = urlToID(param.Sampler2D.Instance_Image.URL);
                            if (id != null && images.TryGetValue(id, out ColladaImage image))
                            {
                                return image;
                            }
                        }
                        // The first sampler with the wanted sID ends the search, whether or not it
                        // produced an image.
                        break;
                    }
                }
            }

        }
        return null;
    }

    /// <summary>
    /// Four floats give RGB plus alpha, so "0.8 0.2 0.2 0.5" returns (0.8, 0.2, 0.2) with opacity
    /// 0.5. Three floats give RGB with opacity 1. Any other count, or a texture-only value, returns
    /// defaultColor with opacity 1.
    /// </summary>
    private static Color3 LoadColor(Grendgine_Collada_FX_Common_Color_Or_Texture_Type colorOrTexture, Color3 defaultColor, out float opacity)
    {
        opacity = 1f;
        if (colorOrTexture?.Color != null)
        {
            var colorStrings = ParseFloats(colorOrTexture.Color);
            if (colorStrings.Length == 4)
            {
                opacity = colorStrings[3];
                return new Color3(colorStrings[0], colorStrings[1], colorStrings[2]);
            }
            else if (colorStrings.Length == 3)
            {
                return new Color3(colorStrings[0], colorStrings[1], colorStrings[2]);
            }
        }
        return defaultColor;
    }

    /// <summary>
    /// Returns the effect's material object itself rather than a copy. An unknown effect URL
    /// returns null, so the material is left out of the table.
    /// </summary>
    private static ModelMaterial LoadMaterial(Grendgine_Collada_Material mat, Dictionary<string, ModelMaterial> effects)
    {
        if (effects.TryGetValue(urlToID(mat.Instance_Effect.URL), out ModelMaterial res))
        {
            return res;
        }
        return null;
    }

    private static int[] ParseIntegers(Grendgine_Collada_Int_Array_String str)
    {
        return str.Value_As_String.ParseIntegers();
    }

    private static float[] ParseFloats(Grendgine_Collada_SID_Float_Array_String str)
    {
        return str.Value_As_String.ParseFloats();
    }

    private static float[] ParseFloats(Grendgine_Collada_Float_Array_String str)
    {
        return str.Value_As_String.ParseFloats();
    }

    /// <summary>
    /// Returns null when the mesh has no sources or no vertices element. Otherwise it builds one
    /// accessor per float source and then one part per primitive element, in the order polylist,
    /// triangles, trifans, tristrips, lines, linestrips. Each part carries its material symbol for
    /// binding per instance later.
    /// </summary>
    private static ColladaGeometryPartNode[] LoadGeometry(ModelData modelData, Grendgine_Collada_Geometry geo)
    {
        if (geo.Mesh?.Source == null)
        {
            return null;
        }
        if (geo.Mesh.Vertices == null)
        {
            return null;
        }

        // floatArrays gives the accessor per source ID, sourceCounts the element count used for
        // index range checks, and vertexInputs the inputs of the vertices element, used to expand
        // the VERTEX semantic.
        Dictionary<string, ModelAccessor> floatArrays = new Dictionary<string, ModelAccessor>();
        Dictionary<string, int> sourceCounts = new Dictionary<string, int>();
        Dictionary<string, Grendgine_Collada_Input_Unshared[]> vertexInputs = new Dictionary<string, Grendgine_Collada_Input_Unshared[]>();
        List<ColladaGeometryPartNode> meshes = new List<ColladaGeometryPartNode>();

        foreach (Grendgine_Collada_Source source in geo.Mesh.Source)
        {
            if ((source.Float_Array != null) && (source.ID != null) && !floatArrays.ContainsKey(source.ID))
            {
                float[] flarray = ParseFloats(source.Float_Array);

                // Without an accessor element, the stride is 3 and the count is the value count
                // divided by 3; for example, 12 floats give 4 elements.
                int offset = 0;
                int stride = 3;
                int length = flarray.Length / stride;
                if (source.Technique_Common?.Accessor != null)
                {
                    stride = (int) source.Technique_Common.Accessor.Stride;
                    offset = (int) source.Technique_Common.Accessor.Offset;
                    length = (int) source.Technique_Common.Accessor.Count;
                }
                // The stride picks a float format of one to four components. A source with any
                // other stride is skipped, so inputs naming it get no attribute and checkIndices
                // has no count to test against.
                Vortice.DXGI.Format format;
                if (stride == 1)
                {
                    format = Vortice.DXGI.Format.R32_Float;
                }
                else if (stride == 2)
                {
                    format = Vortice.DXGI.Format.R32G32_Float;
                }
                else if (stride == 3)
                {
                    format = Vortice.DXGI.Format.R32G32B32_Float;
                }
                else if (stride == 4)
                {
                    format = Vortice.DXGI.Format.R32G32B32A32_Float;
                }
                else
                {
                    continue;
                }

                // The product is computed in long so that a large count cannot overflow int. For
                // example, offset 0, count 4 and stride 3 need 12 values, and an array of 11
                // throws.
                if (offset < 0 || length < 0 || offset + (long)length * stride > flarray.Length)
                {
                    throw new Exception($"Source {source.ID} has offset {offset} and count {length} with stride {stride} but only {flarray.Length} values.");
                }

                // The buffer view covers the whole array with the source's element stride and is
                // registered with modelData for disposal. The accessor's offset is in bytes, so an
                // offset of 2 floats becomes 8.
                ModelBufferView sourceView = modelData.RegisterDisposable(ModelBufferView.CreateFromManaged<float>(flarray, stride));
                var acc = new ModelAccessor(sourceView, offset * sizeof(float), format, length);

                floatArrays.Add(source.ID, acc);
                sourceCounts.Add(source.ID, length);
            }
        }

        // A mesh has one vertices element; its inputs are stored under its ID, so VERTEX inputs
        // that name it are expanded into those inputs.
        if (geo.Mesh.Vertices.ID != null)
        {
            if (geo.Mesh.Vertices.Input != null)
            {
                if (!vertexInputs.ContainsKey(geo.Mesh.Vertices.ID))
                {
                    vertexInputs.Add(geo.Mesh.Vertices.ID, geo.Mesh.Vertices.Input);
                }
            }
        }

        // Every part this geometry creates starts with the same default material object.
        ModelMaterial instanceDefaultMaterial = null;
        // One default material object is shared by every part this geometry creates;
        // LoadGeometryPartNodes gives an instance that binds a material by symbol its own part
        // with that material.
        instanceDefaultMaterial = new ModelMaterial(true, EffectMode.FlipTexcY | EffectMode.AlphaClip);

        // The vertex count of a polylist is the sum of vcount, and the index stride is the number
        // of interleaved indices per vertex. For example, vcount "3 4" gives 7 vertices; 21
        // indices give stride 3, while 20 indices give stride 2 and throw because 14 differs from
        // 20.
        if (geo.Mesh.Polylist != null)
        {
            foreach (Grendgine_Collada_Polylist polylist in geo.Mesh.Polylist)
            {
                if ((polylist.Count > 0) && (polylist.P.Value_As_String != null))
                {
                    int[] vcount = ParseIntegers(polylist.VCount);
                    int[] indices = ParseIntegers(polylist.P);

                    int allvert = vcount.Sum();
                    int indexStride = (indices.Length / allvert);
                    if (indexStride * allvert != indices.Length)
                        throw new Exception($"The polylist element has {allvert} vertices but unexpected count of indices {indices.Length}");

                    // Offsets are checked before indices because checkIndices starts its walk at
                    // each input offset.
                    checkInputOffsets(indexStride, polylist.Input);
                    checkIndices(indices, indexStride, polylist.Input, vertexInputs, sourceCounts);

                    // The index array is wrapped with a stride of indexStride ints, so one element
                    // holds a vertex's indices for all inputs. GetVertexInput then selects one
                    // input's index by a byte offset into that record.
                    GetVertexInputs(modelData.RegisterDisposable(ModelBufferView.CreateFromManaged<int>(indices, indexStride)), polylist.Input, vertexInputs, floatArrays, out ModelPrimitivesAttribute positions, out ModelPrimitivesAttribute normals, out ModelPrimitivesAttribute texcoords, out ModelPrimitivesAttribute colors);

                    // CreatePolyInfo derives the polygon information and the primitive type for
                    // the part from the vcount values.
                    var poly_info = PolyInfo.CreatePolyInfo(vcount, out PrimitiveType type);

                    var mesh = new ColladaGeometryPartNode(new ModelPrimitives(type,
                        poly_info, positions, texcoords, null, null, colors, normals,
                        null, null,
                        instanceDefaultMaterial,
                        null), polylist.Material);

                    meshes.Add(mesh);
                }
            }
        }
        // Triangles have three vertices each; for example, a count of 2 with 18 indices gives
        // stride 3.
        if (geo.Mesh.Triangles != null)
        {
            foreach (Grendgine_Collada_Triangles triangles in geo.Mesh.Triangles)
            {

                if ((triangles.Count > 0) && (triangles.P.Value_As_String != null))
                {
                    int[] indices = ParseIntegers(triangles.P);

                    int allvert = 3 * triangles.Count;
                    int indexStride = (indices.Length / allvert);
                    if (indexStride * allvert != indices.Length)
                        throw new Exception($"The triangles element has {allvert} vertices but unexpected count of indices {indices.Length}");

                    checkInputOffsets(indexStride, triangles.Input);
                    checkIndices(indices, indexStride, triangles.Input, vertexInputs, sourceCounts);

                    GetVertexInputs(modelData.RegisterDisposable(ModelBufferView.CreateFromManaged<int>(indices, indexStride)), triangles.Input, vertexInputs, floatArrays, out ModelPrimitivesAttribute positions, out ModelPrimitivesAttribute normals, out ModelPrimitivesAttribute texcoords, out ModelPrimitivesAttribute colors);

                    var mesh = new ColladaGeometryPartNode(new ModelPrimitives(PrimitiveType.TriangleList, null, positions, texcoords, null, null, colors, normals, null, null, instanceDefaultMaterial, null), triangles.Material);

                    meshes.Add(mesh);
                }
            }
        }
        if (geo.Mesh.Trifans != null)
        {
            foreach (Grendgine_Collada_Trifans trifans in geo.Mesh.Trifans)
            {

                if ((trifans.Count > 0) && (trifans.P.Value_As_String != null))
                {
                    int[] indices = ParseIntegers(trifans.P);

                    // The count gives the number of fans, not triangles, so the stride comes from
                    // the largest input offset and the vertex total from the index count.
                    int indexStride = trifans.Input.Max(i => i.Offset) + 1;
                    // For example, input offsets 0 and 1 give stride 2, and 10 indices give 5
                    // vertices. With 11 indices the integer division still gives 5, and 10 differs
                    // from 11, so it throws.
                    int allvert = indices.Length / indexStride;
                    if (indexStride * allvert != indices.Length)
                        throw new Exception($"The trifans element has {allvert} vertices but unexpected count of indices {indices.Length}");

                    checkInputOffsets(indexStride, trifans.Input);
                    checkIndices(indices, indexStride, trifans.Input, vertexInputs, sourceCounts);

                    GetVertexInputs(modelData.RegisterDisposable(ModelBufferView.CreateFromManaged<int>(indices, indexStride)), trifans.Input, vertexInputs, floatArrays, out ModelPrimitivesAttribute positions, out ModelPrimitivesAttribute normals, out ModelPrimitivesAttribute texcoords, out ModelPrimitivesAttribute colors);
                    var mesh = new ColladaGeometryPartNode(new ModelPrimitives(PrimitiveType.TriangleFan, null, positions, texcoords, null, null, colors, normals, null, null, instanceDefaultMaterial, null), trifans.Material);

                    meshes.Add(mesh);
                }
            }
        }
        if (geo.Mesh.Tristrips != null)
        {
            foreach (Grendgine_Collada_Tristrips tristrips in geo.Mesh.Tristrips)
            {
                if ((tristrips.Count > 0) && (tristrips.P.Value_As_String != null))
                {
                    int[] indices = ParseIntegers(tristrips.P);

                    int indexStride = tristrips.Input.Max(i => i.Offset) + 1; //count is the number of strips
                    // As with trifans, the vertex total comes from the index count divided by the
                    // stride.
                    int allvert = indices.Length / indexStride;
                    if (indexStride * allvert != indices.Length)
                        throw new Exception($"The trifans element has {allvert} vertices but unexpected count of indices {indices.Length}");

                    checkInputOffsets(indexStride, tristrips.Input);
                    checkIndices(indices, indexStride, tristrips.Input, vertexInputs, sourceCounts);

                    GetVertexInputs(modelData.RegisterDisposable(ModelBufferView.CreateFromManaged<int>(indices, indexStride)), tristrips.Input, vertexInputs, floatArrays, out ModelPrimitivesAttribute positions, out ModelPrimitivesAttribute normals, out ModelPrimitivesAttribute texcoords, out ModelPrimitivesAttribute colors);
                    var mesh = new ColladaGeometryPartNode(new ModelPrimitives(PrimitiveType.TriangleStrip, null, positions, texcoords, null, null, colors, normals, null, null, instanceDefaultMaterial, null), tristrips.Material);

                    meshes.Add(mesh);
                }
            }
        }

        if (geo.Mesh.Lines != null)
        {
            foreach (Grendgine_Collada_Lines lines in geo.Mesh.Lines)
            {

                if ((lines.Count > 0) && (lines.P.Value_As_String != null))
                {
                    int[] indices = ParseIntegers(lines.P);

                    // Lines have two vertices each; for example, a count of 3 with 12 indices
                    // gives stride 2.
                    int allvert = lines.Count * 2;
                    int indexStride = (indices.Length / allvert);
                    if (indexStride * allvert != indices.Length)
                        throw new Exception($"The lines element has {allvert} vertices but unexpected count of indices {indices.Length}");

                    checkInputOffsets(indexStride, lines.Input);
                    checkIndices(indices, indexStride, lines.Input, vertexInputs, sourceCounts);

                    GetVertexInputs(modelData.RegisterDisposable(ModelBufferView.CreateFromManaged<int>(indices, indexStride)), lines.Input, vertexInputs, floatArrays, out ModelPrimitivesAttribute positions, out ModelPrimitivesAttribute normals, out ModelPrimitivesAttribute texcoords, out ModelPrimitivesAttribute colors);
                    var mesh = new ColladaGeometryPartNode(new ModelPrimitives(PrimitiveType.LineList, null, positions, texcoords, null, null, colors, normals, null, null, instanceDefaultMaterial, null), lines.Material);

                    meshes.Add(mesh);
                }
            }
        }


        if (geo.Mesh.Linestrips != null)
        {
            foreach (Grendgine_Collada_Linestrips linestrips in geo.Mesh.Linestrips)
            {

                if ((linestrips.Count > 0) && (linestrips.P.Value_As_String != null))
                {
                    int[] indices = ParseIntegers(linestrips.P);

                    // The count gives the number of strips, so the stride comes from the largest
                    // input offset and the vertex total from the index count.
                    int indexStride = linestrips.Input.Max(i => i.Offset) + 1;
                    // For example, offsets 0, 1 and 2 give stride 3, so 12 indices give 4
                    // vertices.
                    int allvert = indices.Length / indexStride;
                    if (indexStride * allvert != indices.Length)
                        throw new Exception($"The lines element has {allvert} vertices but unexpected count of indices {indices.Length}");

                    checkInputOffsets(indexStride, linestrips.Input);
                    checkIndices(indices, indexStride, linestrips.Input, vertexInputs, sourceCounts);

                    GetVertexInputs(modelData.RegisterDisposable(ModelBufferView.CreateFromManaged<int>(indices, indexStride)), linestrips.Input, vertexInputs, floatArrays, out ModelPrimitivesAttribute positions, out ModelPrimitivesAttribute normals, out ModelPrimitivesAttribute texcoords, out ModelPrimitivesAttribute colors);
                    var mesh = new ColladaGeometryPartNode(new ModelPrimitives(PrimitiveType.LineStrip, null, positions, texcoords, null, null, colors, normals, null, null, instanceDefaultMaterial, null), linestrips.Material);

                    meshes.Add(mesh);
                }
            }
        }

        // Returns null when no primitive element produced a part, and LoadModel then leaves the
        // geometry out of its table.
        return meshes.Count > 0 ? meshes.ToArray() : null;
    }

    /// <summary>
    /// Each offset must lie in the range 0 to indexStride - 1; for example, stride 2 with an offset
    /// of 2 throws. This keeps every per-input index inside its own vertex record.
    /// </summary>
    private static void checkInputOffsets(int indexStride, Grendgine_Collada_Input_Shared[] inputs)
    {
        foreach (var input in inputs)
        {
            if (input.Offset < 0 || input.Offset >= indexStride)
            {
                throw new Exception($"Input {input.Semantic} has invalid offset {input.Offset} for indexStride {indexStride}.");
            }
        }
    }

    /// <summary>
    /// Only the four semantics GetVertexInput consumes are checked. A VERTEX input is expanded into
    /// the vertices inputs, which share its offset. Sources without a count, because they were
    /// skipped or are unknown, are not checked.
    /// </summary>
    private static void checkIndices(int[] indices, int indexStride, Grendgine_Collada_Input_Shared[] inputs, Dictionary<string, Grendgine_Collada_Input_Unshared[]> vertexInputs, Dictionary<string, int> sourceCounts)
    {
        void checkRange(int inputOffset, Grendgine_Collada_Input_Semantic semantic, string sourceID)
        {
            if (semantic != Grendgine_Collada_Input_Semantic.POSITION && semantic != Grendgine_Collada_Input_Semantic.NORMAL
                && semantic != Grendgine_Collada_Input_Semantic.TEXCOORD && semantic != Grendgine_Collada_Input_Semantic.COLOR)
            {
                return;
            }
            if (!sourceCounts.TryGetValue(sourceID, out int count))
            {
                return;
            }
            for (int i = inputOffset; i < indices.Length; i += indexStride)
            {
                // The unsigned comparison also rejects negative indices, since -1 becomes a value
                // far above any count.
                if ((uint)indices[i] >= (uint)count)
                {
                    throw new Exception($"Input {semantic} has index {indices[i]} outside of source {sourceID} with {count} elements.");
                }
            }
        }

        foreach (var input in inputs)
        {
            var inSourceID = urlToID(input.source);
            if (input.Semantic == Grendgine_Collada_Input_Semantic.VERTEX)
            {
                if (vertexInputs.TryGetValue(inSourceID, out Grendgine_Collada_Input_Unshared[] vertInputs))
                {
                    foreach (var vert_in in vertInputs)
                    {
                        checkRange(input.Offset, vert_in.Semantic, urlToID(vert_in.source));
                    }
                }
            }
            else
            {
                checkRange(input.Offset, input.Semantic, inSourceID);
            }
        }
    }

    /// <summary>
    /// Each input is resolved into at most one of four attributes. A VERTEX input is expanded into
    /// the vertices inputs using the VERTEX input's own offset. When a semantic occurs twice, for
    /// example two TEXCOORD sets, the later input overwrites the earlier one.
    /// </summary>
    private static void GetVertexInputs(ModelBufferView indices, Grendgine_Collada_Input_Shared[] inputs
        , Dictionary<string, Grendgine_Collada_Input_Unshared[]> vertexInputs, Dictionary<string, ModelAccessor> floatArrays
        , out ModelPrimitivesAttribute positions, out ModelPrimitivesAttribute normals, out ModelPrimitivesAttribute texcoords, out ModelPrimitivesAttribute colors)
    {
        positions = null;
        normals = null;
        texcoords = null;
        colors = null;
        foreach (var input in inputs)
        {
            var inSourceID = urlToID(input.source);
            if (input.Semantic == Grendgine_Collada_Input_Semantic.VERTEX)
            {
                //per vertex index
                if (vertexInputs.TryGetValue(inSourceID, out Grendgine_Collada_Input_Unshared[] vertInputs))
                {
                    foreach (var vert_in in vertInputs)
                    {
                        GetVertexInput(indices, input, vert_in.Semantic, urlToID(vert_in.source), floatArrays, ref positions, ref normals, ref texcoords, ref colors);
                    }
                }
            }
            else
            {
                GetVertexInput(indices, input, input.Semantic, inSourceID, floatArrays, ref positions, ref normals, ref texcoords, ref colors);
            }
        }
        if (texcoords != null && colors != null)
        {
            //if texcoords are present, colors are probable to be texture mult colors
            //so either get all errors from using vertex colors moved to texcoords or ignore for now and use always texcoords (erros only for gizmos currently) 
            //e.g. Gizmo_translation_exchange.dae: texcoord and color present, but colors are 1 1 1 0...
            colors = null;
        }
    }

    [UnsafeMultiRef]
    private static void GetVertexInput(ModelBufferView indices, Grendgine_Collada_Input_Shared input, Grendgine_Collada_Input_Semantic semantic, string sourceID, Dictionary<string, ModelAccessor> floatArrays, ref ModelPrimitivesAttribute positions, ref ModelPrimitivesAttribute normals, ref ModelPrimitivesAttribute texcoords, ref ModelPrimitivesAttribute colors)
    {
        // A source not in floatArrays, for example one with an unsupported stride, yields no
        // attribute. Semantics other than the four below are ignored.
        if (floatArrays.TryGetValue(sourceID, out ModelAccessor acc))
        {
            // The index accessor starts input.Offset ints into each record, so offset 1 reads the
            // second int, 4 bytes in. It reads R32_UInt with a count taken from the view's span
            // length over its byte stride.
            ModelPrimitivesIndices modelDataindices = new ModelPrimitivesIndices(new ModelAccessor(indices, input.Offset * sizeof(int), Vortice.DXGI.Format.R32_UInt, indices.GetSpan().Length / indices.ByteStride));
            if (semantic == Grendgine_Collada_Input_Semantic.POSITION)
            {
                positions = new ModelPrimitivesAttribute(acc, ModelSemantic.Position, modelDataindices);
            }
            else if (semantic == Grendgine_Collada_Input_Semantic.NORMAL)
            {
                normals = new ModelPrimitivesAttribute(acc, ModelSemantic.Normal, modelDataindices);
            }
            else if (semantic == Grendgine_Collada_Input_Semantic.TEXCOORD)
            {
                texcoords = new ModelPrimitivesAttribute(acc, ModelSemantic.TexCoord, modelDataindices);
            }
            else if (semantic == Grendgine_Collada_Input_Semantic.COLOR)
            {
                colors = new ModelPrimitivesAttribute(acc, ModelSemantic.Color, modelDataindices);
            }
        }
    }
}
