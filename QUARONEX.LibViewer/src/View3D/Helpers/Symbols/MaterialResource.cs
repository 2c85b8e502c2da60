/*
 * Builds a renderable ModelMaterial from a Material3D description and loads its textures through a
 * resource cache. The static CreateMaterial picks each shader factor: if the matching texture path
 * is set, it uses the material's factor, otherwise the plain color or value. It then builds up to
 * four texture sources: albedo with opacity in alpha, emissive, normal map, and a packed
 * occlusion/roughness/metallic image. The constructor calls CreateMaterial, loads the resources,
 * and reports any load failures through the cache's content. It then reads the texture size into
 * Width and Height. Dispose releases the four textures unless the instance was wrapped as a usage.
 */
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using System;
using System.Diagnostics;
using Vortice.Direct3D11;
using ImportErrorLogger = QUARONEX.LibGo.Xml.ImportErrorLogger;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols;

public class MaterialResource : IDisposableEx
{
    /// <summary>
    /// Shared by all instances: when true, debug tracking records Environment.StackTrace for each
    /// tracked object, otherwise null is passed.
    /// </summary>
    public static bool CollectStackTrace = true;

    public readonly Material3D Material3D;

    public readonly ModelMaterial ModelMaterial;
    public readonly int Width;
    public readonly int Height;

    /// <summary>
    /// Calls to these two methods are removed by the compiler unless ENABLE_DEBUG_CHECKS is
    /// defined.
    /// </summary>
    [Conditional("ENABLE_DEBUG_CHECKS")]
    private void trackInstance()
    {
        UndisposedObjectTracker.TrackObject(this, CollectStackTrace ? Environment.StackTrace : null);
    }

    [Conditional("ENABLE_DEBUG_CHECKS")]
    private void stopTracking()
    {
        UndisposedObjectTracker.StopTracking(this);
    }
    /// <summary>
    /// Set by whatever wraps this object as a shared usage; Dispose reads it to refuse direct
    /// disposal.
    /// </summary>
    bool IDisposableEx.UsageWrapped { get; set; }

    public MaterialResource(ResourceCache resourceCache, Material3D material3D)
    {
        Material3D = material3D;
        ModelMaterial = CreateMaterial(material3D);

        //do it directly to be able to highlight exactly what won't load
        var errorLogger = new ImportErrorLogger();
        try
        {
            // All out results are discarded; an exception here is caught below and logged, so the
            // constructor still completes with whatever loaded.
            ModelMaterial.LoadResource(resourceCache, errorLogger, out _,
                out _, out _,
                out _, out _,
                out _, out _,
                 out _, out _);

        }
        catch (Exception ex)
        {
            errorLogger.LogException(ex, "Could not create Model Material.");
        }

        // The returned text is non-empty only when something was logged, and only then is the user
        // shown a loading error.
        var errStr = errorLogger.GlobalLogWarningIfAny();
        if (!String.IsNullOrEmpty(errStr))
            resourceCache.Content.ShowResourceLoadingError(errStr);

        //size
        ModelMaterial.GetTextureSize(out Width, out Height);
    }

    public void Dispose()
    {
        // A wrapped instance only logs an error and returns without releasing any texture.
        if (((IDisposableEx)this).UsageWrapped)
        {
            GlobalLog.LogError(LoggingStackTrace.Create(), "This resource was wrapped as a usage and should not be disposed directly.");
            return;
        }

        // Each texture may be null because CreateMaterial creates only the ones whose source paths
        // are set.
        ModelMaterial.AlbedoTexture?.DisposeResource();
        ModelMaterial.EmissiveTexture?.DisposeResource();
        ModelMaterial.NormalTexture?.DisposeResource();
        ModelMaterial.OcRoMeTexture?.DisposeResource();


    }

    public static ModelMaterial CreateMaterial(Material3D material)
    {
        // Always true here and passed unchanged to the ModelMaterial constructor.
        bool usePerEdgeNormals = true;

        //material data
        var materialData = new MaterialShaderData();

        // Example: AlbedoTexture empty gives AlbedoColor as the factor; a set path gives
        // AlbedoFactor instead.
        materialData.AlbedoFactor = String.IsNullOrEmpty(material.AlbedoTexture) ? material.AlbedoColor.ToColor3() : material.AlbedoFactor.ToColor3();
        materialData.OpacityFactor = String.IsNullOrEmpty(material.OpacityTexture) ? material.Opacity : material.OpacityFactor;

        materialData.EmissiveFactor = String.IsNullOrEmpty(material.EmissiveTexture) ? material.EmissiveColor.ToColor3() : material.EmissiveFactor.ToColor3();
        // Falls back to 0.02 when there is no opacity texture or the ClipOff bit is not set in
        // AlphaMode; otherwise the material's threshold is used.
        materialData.AlphaClipOff = String.IsNullOrEmpty(material.OpacityTexture) || (material.AlphaMode & TextureAlphaMode.ClipOff) == 0 ? 0.02f : material.AlphaClipOff;

        materialData.OcclusionFactor = String.IsNullOrEmpty(material.OcclusionTexture) ? 1 : material.OcclusionFactor;
        materialData.RoughnessFactor = String.IsNullOrEmpty(material.RoughnessTexture) ? material.Roughness : material.RoughnessFactor;
        materialData.MetallicFactor = String.IsNullOrEmpty(material.MetallicTexture) ? material.Metallic : material.MetallicFactor;

        materialData.NormalMapScale = String.IsNullOrEmpty(material.NormalMapTexture) ? 1 : material.NormalMapScale;

        // Further flags for alpha clipping and blending are ORed onto this starting mode below.
        var effectMode = material.NormalMapConvention == NormalMapConvention.DirectX ? EffectMode.DirectXNormalMap : EffectMode.None;

        ModelImage? albedoTexture = null, emissiveTexture = null, normalMap = null, ocRoMeTexture = null;
        ModelSampler? albedoSampler = null, emissiveSampler = null, normalMapSampler = null, ocRoMeSampler = null;

        //opacity
        if (!String.IsNullOrEmpty(material.AlbedoTexture) || !String.IsNullOrEmpty(material.OpacityTexture))
        {
            // Builds a single albedo image whose alpha channel carries opacity, whether opacity
            // comes from its own file or not.
            var textureFlags = TextureFlags.Nothing;

            float alphaClipOff = 0;

            TextureSource imageSource;
            if (!String.IsNullOrEmpty(material.OpacityTexture))
            {
                // Off adds no alpha flags; ClipOff uses the material's threshold; both blend modes
                // enable clip and blending with threshold 0. Any other value adds nothing.
                switch (material.AlphaMode)
                {
                    case TextureAlphaMode.Off:
                        break;
                    case TextureAlphaMode.ClipOff:
                        effectMode |= EffectMode.AlphaClip;
                        alphaClipOff = material.AlphaClipOff;
                        textureFlags |= TextureFlags.AlphaClip;
                        break;
                    case TextureAlphaMode.Blend:
                    case TextureAlphaMode.BlendAndClipOff:
                        effectMode |= EffectMode.AlphaClip | EffectMode.AlphaBlending;
                        alphaClipOff = 0;
                        textureFlags |= TextureFlags.AlphaFull;
                        break;
                }

                var opacitySource = new FileTextureSource(material.OpacityTexture);
                if (!String.IsNullOrEmpty(material.AlbedoTexture))
                {
                    var albedoSource = new FileTextureSource(material.AlbedoTexture);
                    // Opacity stored in the albedo file's own alpha channel lets the file be used
                    // directly; otherwise RGB is taken from the albedo file and alpha from the
                    // chosen channel of the opacity file.
                    if (material.OpacityTexture == material.AlbedoTexture && material.OpacityChannel == TextureChannel.Alpha)
                        imageSource = albedoSource;
                    else
                        imageSource = new CombinedTextureSource(
                            new CombinedTextureComponent(albedoSource, TextureChannel.Red),
                            new CombinedTextureComponent(albedoSource, TextureChannel.Green),
                            new CombinedTextureComponent(albedoSource, TextureChannel.Blue),
                            new CombinedTextureComponent(opacitySource, material.OpacityChannel)
                        );
                }
                else
                    imageSource = new CombinedTextureSource(
                        new CombinedTextureComponent(1),
                        new CombinedTextureComponent(1),
                        new CombinedTextureComponent(1),
                        new CombinedTextureComponent(opacitySource, material.OpacityChannel)
                    );
            }
            else
            {
                // Albedo only: JPEG files are used as they are, while for other files alpha is
                // forced to 1, so any alpha the file contains is ignored.
                var albedoSource = new FileTextureSource(material.AlbedoTexture);
                if (material.AlbedoTexture.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ||
                    material.AlbedoTexture.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
                    imageSource = albedoSource;
                else
                    imageSource = new CombinedTextureSource(
                        new CombinedTextureComponent(albedoSource, TextureChannel.Red),
                        new CombinedTextureComponent(albedoSource, TextureChannel.Green),
                        new CombinedTextureComponent(albedoSource, TextureChannel.Blue),
                        new CombinedTextureComponent(1)
                    );
            }

            // alphaClipOff stays 0 unless the ClipOff case set it.
            var options = new TextureOptions(0, textureFlags, alphaClipOff);
            albedoTexture = new ModelImage(imageSource, options);

            albedoSampler = ModelSampler.Default;
        }

        // A constant opacity below 1 also enables blending without any opacity texture, e.g.
        // Opacity 0.5 with no texture.
        if (materialData.OpacityFactor < 1)
            effectMode |= EffectMode.AlphaBlending;

        //emissive
        if (!String.IsNullOrEmpty(material.EmissiveTexture))
        {
            var options = new TextureOptions(0, TextureFlags.Nothing);
            emissiveTexture = new ModelImage(new FileTextureSource(material.EmissiveTexture), options);

            emissiveSampler = ModelSampler.Default;
        }

        //normal map
        if (material.Shading && !String.IsNullOrEmpty(material.NormalMapTexture))
        {
            // Normal maps are only created for shaded materials.
            var options = new TextureOptions(0, TextureFlags.NormalMap);
            normalMap = new ModelImage(new FileTextureSource(material.NormalMapTexture), options);

            normalMapSampler = ModelSampler.Default;
        }

        //ocRoMe
        if (material.Shading &&
            (!String.IsNullOrEmpty(material.OcclusionTexture) || !String.IsNullOrEmpty(material.RoughnessTexture) ||
             !String.IsNullOrEmpty(material.MetallicTexture)))
        {
            // Occlusion, roughness and metallic are packed into the red, green and blue channels
            // of one image.
            var options = new TextureOptions(0, TextureFlags.Uniform);

            // If all three paths match and the channels already sit in R, G and B, the file is
            // used directly. The surrounding check guarantees at least one path is set, so equal
            // paths are non-empty here.
            if (material.OcclusionTexture == material.RoughnessTexture && material.OcclusionTexture == material.MetallicTexture &&
                material.OcclusionChannel == TextureChannel.Red && material.RoughnessChannel == TextureChannel.Green && material.MetallicChannel == TextureChannel.Blue)
            {
                ocRoMeTexture = new ModelImage(new FileTextureSource(material.OcclusionTexture!), options);
            }
            else
            {
                // A missing map becomes the constant 1 in its channel.
                ocRoMeTexture = new ModelImage(new CombinedTextureSource(
                    String.IsNullOrEmpty(material.OcclusionTexture) ? new CombinedTextureComponent(1) : new CombinedTextureComponent(new FileTextureSource(material.OcclusionTexture), material.OcclusionChannel),
                    String.IsNullOrEmpty(material.RoughnessTexture) ? new CombinedTextureComponent(1) : new CombinedTextureComponent(new FileTextureSource(material.RoughnessTexture), material.RoughnessChannel),
                    String.IsNullOrEmpty(material.MetallicTexture) ? new CombinedTextureComponent(1) : new CombinedTextureComponent(new FileTextureSource(material.MetallicTexture), material.MetallicChannel)
                ), options);
            }

            ocRoMeSampler = ModelSampler.Default;
        }

        //final
        return new ModelMaterial(in materialData, usePerEdgeNormals, effectMode,
            albedoTexture, albedoSampler, emissiveTexture, emissiveSampler,
            ocRoMeTexture, ocRoMeSampler, normalMap, normalMapSampler);
    }

}
