/*
 * Holds scene-wide render settings: DPI scaling, vertical exaggeration, lighting, fog, background
 * mode, clip planes and the colour used for selection boxes. Some derived values are kept in step
 * with the settings only on request: SetLightDir turns azimuth and altitude into a light
 * direction, and CheckSkySettings reloads the sky box texture and recomputes sky and light colours
 * when background mode, altitude or background colour have changed since the last call. GPU-side
 * members depend on the content set through SetContent, and DisposeResources releases them and
 * resets the cached state so that they are rebuilt against the next content.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Mathematics;

using QUARONEX.LibGo.WinForms;

using Vortice;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;

using QUARONEX.LibGo.Numerics;
namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;
public sealed class GlobalRenderOptions
{
    /// <summary>
    /// Read from the GUI helpers once, when the options are constructed.
    /// </summary>
    public float DpiScaling = GuiHelpers.DpiScaling;
    public float Exaggeration = 1f;

    private Color3 selectedColor = Color3Ex.Cyan3;
    private GenericInstanceRenderer<VertexPosition> selectionBoxRenderer;
    private BufferedInstanceRenderer selectionBoxInstanceRenderer;

    public Color3 SelectedColor
    {
        get
        {
            return selectedColor;
        }
        set
        {
            if (selectedColor != value)
            {
                selectedColor = value;
                if (selectionBoxRenderer != null)
                {
                    // A renderer that already exists gets the new colour right away; if none
                    // exists yet, the colour is picked up when it is created.
                    selectionBoxRenderer.materialShaderData.AlbedoFactor = selectedColor;
                }
            }
        }
    }

    public BufferedInstanceRenderer SelectionBoxInstanceRenderer
    {
        get
        {
            // Created on first access from the current content's effects and box-line vertex
            // buffer, so SetContent must have been called before this is read.
            if (selectionBoxInstanceRenderer == null)
            {
                selectionBoxRenderer = new GenericInstanceRenderer<VertexPosition>(Content.EffectPosition, Content.EffectInstancedPosition, new MaterialShaderData(selectedColor), Content.VbBoxLines01, PrimitiveTopology.LineList);
                selectionBoxInstanceRenderer = new BufferedInstanceRenderer(selectionBoxRenderer, 1024);
            }

            return selectionBoxInstanceRenderer;
        }
    }

    public bool FogEnabled;
    public BackgroundMode BackgroundMode = BackgroundMode.SkyBoxTextures;
    public float FogMaxVisibility = 20000f;
    public Color3 BgColor = System.Drawing.Color.FromArgb(33, 56, 84).ToColor3();
    public double Azimuth = 225;
    public double Altitude = 45;
    public float LightAmbient = 0.2f;
    public float LightAmbientSpecularMetallicScale = 0.05f;
    public Vector3 LightDir;
    public string SkyBox = "TropicalSunnyDay";

    private SharedUsage<SkyBoxTextureResource> skyTextureUsage;
    /// <summary>
    /// Valid only after CheckSkySettings has loaded a sky resource; before that, and after
    /// DisposeResources, the usage is null.
    /// </summary>
    public ShaderResourceView<ID3D11Texture2D> SkyTextureView => skyTextureUsage.Resource.TextureView;

    /// <summary>
    /// The placeholder name differs from every name CheckSkySettings asks for, so its first call
    /// always loads a sky resource.
    /// </summary>
    string currentLoadedTexture = "notloaded";
    BackgroundMode currentMode;
    Color3 currentBgColor;
    /// <summary>
    /// Starts at float.MinValue so the first CheckSkySettings call always computes the sky colours.
    /// </summary>
    float currentAltitude = float.MinValue;

    public Color3 LightColor = Color3Ex.White3;

    public Color3 SkyTopColor;
    public Color3 SkyMiddleColor;
    public Color3 SkyBottomColor;

    public readonly List<ClipPlane> ClipPlanes = new();

    public GlobalRenderOptions()
    {
    }

    public bool IsVR { get; set; }

    private DXContent Content { get; set; }

    public void AddClipPlane(ClipPlane cplane)
    {
        // The same plane is kept at most once, as found by the list's equality test.
        if (ClipPlanes.IndexOf(cplane) == -1)
        {
            ClipPlanes.Add(cplane);
        }
    }

    public void RemoveClipPlane(ClipPlane cplane)
    {
        var index = ClipPlanes.IndexOf(cplane);
        if (index != -1)
        {
            ClipPlanes.RemoveAt(index);
        }
    }

    public void SetLightDir()
    {
        var svec = GeometryHelpers.AnglesToVector3(1.0, Altitude, Azimuth);
        var v = svec.ToVector();
        // Scaling Z by the exaggeration before normalizing tilts the light to match the stretched
        // terrain; with exaggeration 2, a vector (0.5, 0, 0.5) becomes (0.5, 0, 1) before
        // normalization.
        v = v.ScaledZ(Exaggeration);
        LightDir = Vector3.Normalize(v);
    }

    public void CheckSkySettings()
    {
        var mode = BackgroundMode;
        var alt = (float)Altitude;
        var color = BgColor;
        // Modes other than sky box textures ask for a sky resource with an empty name, so
        // switching modes also swaps the loaded resource.
        var skyBox = mode == BackgroundMode.SkyBoxTextures ? SkyBox : string.Empty;
        if (skyBox != currentLoadedTexture)
        {
            currentLoadedTexture = skyBox;
            var skyTexture = Content.GetSkyBoxResource(skyBox);
            // The new resource is taken before the old usage is released, and the stored name is
            // updated even if loading then throws.
            MiscHelpers.Dispose(ref skyTextureUsage);
            skyTextureUsage = skyTexture;
        }

        // Colours are recomputed only when one of the three inputs changed, so this method can be
        // called every frame.
        if (alt != currentAltitude || mode != currentMode || color != currentBgColor)
        {
            var skyEffect = Content.EffectSkyDome;
            currentAltitude = alt;
            currentMode = mode;
            currentBgColor = color;
            if (currentMode == BackgroundMode.ColorGradient)
            {
                SkyMiddleColor = skyEffect.ColorGradientMiddle;
                SkyTopColor = skyEffect.ColorGradientTop;
                SkyBottomColor = skyEffect.ColorGradientBottom;
            }
            else if (currentMode == BackgroundMode.ConstantColor)
            {
                SkyMiddleColor = SkyTopColor = SkyBottomColor = currentBgColor;
            }
            else
            {
                SkyMiddleColor = SkyTopColor = SkyBottomColor = Color3Ex.White3;
            }

            Color3 dawnMiddleColor;
            Color3 dawnTopColor;
            Color3 dawnBottomColor;
            if (currentAltitude is >= 0 and <= 10)
            {
                // Gradient from transparency to full color from 10 deg to 0 deg
                var colorFactor = (float)((10f - currentAltitude) / 10f);
                dawnMiddleColor = Color3.Lerp(Color3Ex.White3, skyEffect.DuskDawnMiddleColor, colorFactor);
                dawnTopColor = Color3.Lerp(Color3Ex.White3, skyEffect.DuskDawnTopColor, colorFactor);
                dawnBottomColor = Color3.Lerp(Color3Ex.White3, skyEffect.DuskDawnBottomColor, colorFactor);
            }
            else if (currentAltitude is >= -5 and < 0)
            {
                // At -2.5 degrees the factor is 0.5, halfway from dusk to night; at -5 it is 1,
                // the full night colours.
                var colorFactor = (float)(-currentAltitude / 5);
                dawnMiddleColor = Color3.Lerp(skyEffect.DuskDawnMiddleColor, skyEffect.NightMiddleColor, colorFactor);
                dawnTopColor = Color3.Lerp(skyEffect.DuskDawnTopColor, skyEffect.NightTopColor, colorFactor);
                dawnBottomColor = Color3.Lerp(skyEffect.DuskDawnBottomColor, skyEffect.NightBottomColor, colorFactor);
            }
            else if (currentAltitude < -5)
            {
                dawnMiddleColor = skyEffect.NightMiddleColor;
                dawnTopColor = skyEffect.NightTopColor;
                dawnBottomColor = skyEffect.NightBottomColor;
            }
            else
            {
                // At daylight
                dawnBottomColor = dawnTopColor = dawnMiddleColor = Color3Ex.White3;
            }

            // Set also texture brightness
            LightColor = dawnMiddleColor;
            // The base sky colours are tinted by the time-of-day colours; in daylight the tint is
            // white and leaves them unchanged.
            SkyMiddleColor = SkyMiddleColor.Multiplied(dawnMiddleColor);
            SkyTopColor = SkyTopColor.Multiplied(dawnTopColor);
            SkyBottomColor = SkyBottomColor.Multiplied(dawnBottomColor);
        }
    }

    public void SetContent(DXContent content)
    {
        // Old resources are released first because they belong to the previous content.
        DisposeResources();
        Content = content;
    }

    public void DisposeResources()
    {
        // The name and the renderer are reset so that the next use loads fresh resources instead
        // of using released ones.
        Content = null;
        MiscHelpers.Dispose(ref skyTextureUsage);
        currentLoadedTexture = "notloaded";
        MiscHelpers.Dispose(ref selectionBoxInstanceRenderer);
        selectionBoxRenderer = null;
    }
}
