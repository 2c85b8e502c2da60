/*
 * Reads and edits EffectMode flag sets as extension methods, letting callers build a render mode
 * by chaining calls. Has and Is queries test bits, With, As and Add variants set them, and No
 * variants clear them. The bool-taking With variants for clip planes, fog, light, shadow and
 * viewsheds can only remove a feature, never add one. Every edit returns a new value and leaves
 * the input unchanged.
 */
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Helpers;

public static class EffectModeHelpers
{
    /// <summary>
    /// True only when every bit of value is set in mode, so for a value made of several bits all of
    /// them must be present.
    /// </summary>
    private static bool ContainsValue(EffectMode mode, EffectMode value) => (mode & value) == value;

    public static bool HasAlphaClip(this EffectMode mode) => ContainsValue(mode, EffectMode.AlphaClip);

    public static bool HasAlphaBlending(this EffectMode mode) => ContainsValue(mode, EffectMode.AlphaBlending);

    /// <summary>
    /// Defined as the negation of IsColored, so any mode lacking the WithColors bits counts as
    /// depth-only.
    /// </summary>
    public static bool IsDepthOnly(this EffectMode mode) => !IsColored(mode);

    public static bool IsColored(this EffectMode mode) => ContainsValue(mode, EffectMode.WithColors);

    public static bool IsWireframe(this EffectMode mode) => ContainsValue(mode, EffectMode.Wireframe);

    public static bool HasClipPlanes(this EffectMode mode) => (mode & EffectMode.ClipPlanesMask) != 0;

    /// <summary>
    /// Reads the count from the three lowest bits, giving 0 to 7; a mode whose low bits are 011
    /// yields 3.
    /// </summary>
    public static int ClipPlaneCount(this EffectMode mode) => (int)mode & 7;

    public static bool NeedsMorph(this EffectMode mode) => ContainsValue(mode, EffectMode.Morph);

    public static bool NeedsFlipTexcY(this EffectMode mode) => ContainsValue(mode, EffectMode.FlipTexcY);

    public static bool UseDirectXNormalMap(this EffectMode mode) => ContainsValue(mode, EffectMode.DirectXNormalMap);

    public static bool HasFog(this EffectMode mode) => ContainsValue(mode, EffectMode.Fog);

    public static bool HasLight(this EffectMode mode) => ContainsValue(mode, EffectMode.Light);

    public static bool IsInconsistent(this EffectMode mode) => ContainsValue(mode, EffectMode.Incons);

    public static bool HasShadow(this EffectMode mode) => ContainsValue(mode, EffectMode.Shadow);

    public static bool HasShadowCascades(this EffectMode mode) => ContainsValue(mode, EffectMode.ShadowCascades);

    public static bool HasViewsheds(this EffectMode mode) => ContainsValue(mode, EffectMode.Viewsheds);

    public static bool HasViewshedSoft(this EffectMode mode) => ContainsValue(mode, EffectMode.ViewshedSoft);

    public static bool HasViewshedNoNormalCheck(this EffectMode mode) => ContainsValue(mode, EffectMode.ViewshedNoNormalCheck);

    public static bool IsInversedFacing(this EffectMode mode) => ContainsValue(mode, EffectMode.InversedFacing);

    public static bool IsOneSided(this EffectMode mode) => ContainsValue(mode, EffectMode.OneSided);

    /// <summary>
    /// Clears every bit of ClipPlanesMask and keeps all the others.
    /// </summary>
    public static EffectMode NoClipPlanes(this EffectMode mode) => ~EffectMode.ClipPlanesMask & mode;

    public static EffectMode WithAlphaBlending(this EffectMode mode) => EffectMode.AlphaBlending | mode;

    public static EffectMode WithAlphaClip(this EffectMode mode) => EffectMode.AlphaClip | mode;

    public static EffectMode WithMorph(this EffectMode mode) => EffectMode.Morph | mode;

    public static EffectMode WithFlipTexcY(this EffectMode mode) => EffectMode.FlipTexcY | mode;

    public static EffectMode NoFog(this EffectMode mode) => ~EffectMode.Fog & mode;

    public static EffectMode NoLight(this EffectMode mode) => ~EffectMode.Light & mode;

    public static EffectMode NoShadow(this EffectMode mode) => ~EffectMode.Shadow & mode;

    public static EffectMode NoViewshed(this EffectMode mode) => ~EffectMode.Viewsheds & mode;

    /// <summary>
    /// Clears both the viewshed and the shadow bits with one mask.
    /// </summary>
    public static EffectMode NoShadowOrViewshed(this EffectMode mode) => ~(EffectMode.Viewsheds | EffectMode.Shadow) & mode;

    public static EffectMode WithoutViewshedNormalCheck(this EffectMode mode)
    {
        // The no-normal-check bit is only added when viewsheds are present; otherwise the mode is
        // returned as is.
        if (!HasViewsheds(mode))
        {
            return mode;
        }
        return EffectMode.ViewshedNoNormalCheck | mode;
    }

    public static EffectMode NoWireframe(this EffectMode mode) => ~EffectMode.Wireframe & mode;

    public static EffectMode AsWireframe(this EffectMode mode) => EffectMode.Wireframe | mode;

    public static EffectMode AsDoubleSidedInconsistent(this EffectMode mode)
    {
        // Incons is only added when lighting is on, while DoubleSided is added either way.
        if (HasLight(mode))
        {
            mode |= EffectMode.Incons;
        }
        return mode | EffectMode.DoubleSided;
    }

    public static EffectMode AsDoubleSided(this EffectMode mode) => mode | EffectMode.DoubleSided;

    public static EffectMode AsOneSided(this EffectMode mode) => mode | EffectMode.OneSided;

    /// <summary>
    /// XOR toggles every bit of effectMode: set bits are cleared, clear bits are set, and other
    /// bits stay as they are.
    /// </summary>
    public static EffectMode Inverse(this EffectMode mode, EffectMode effectMode) => effectMode ^ mode;

    public static EffectMode SetSidedness(this EffectMode mode, bool doubleSided)
    {
        // An explicit DoubleSided or OneSided choice already in the mode is kept, and the bool is
        // only used when neither bit is set. If both are set, both stay.
        if ((mode & (EffectMode.DoubleSided | EffectMode.OneSided)) == EffectMode.None)
        {
            mode |= doubleSided ? EffectMode.DoubleSided : EffectMode.OneSided;
        }
        return mode;
    }

    public static EffectMode AddAlphaBlending(this EffectMode mode, bool enabled)
    {
        // Adds the flag only when enabled; false leaves an existing AlphaBlending bit in place
        // rather than clearing it.
        if (!enabled)
        {
            return mode;
        }
        return mode.WithAlphaBlending();
    }

    public static EffectMode AddAlphaClip(this EffectMode mode, bool enabled)
    {
        if (!enabled)
        {
            return mode;
        }
        return mode.WithAlphaClip();
    }

    public static EffectMode WithClipPlanes(this EffectMode mode, bool enabled)
    {
        // Unlike AddAlphaClip, true does not add clip planes but keeps whatever the mode already
        // has, and false strips them. The fog, light, shadow and viewshed variants below follow
        // the same rule.
        if (!enabled)
        {
            return mode.NoClipPlanes();
        }
        return mode;
    }

    public static EffectMode WithFog(this EffectMode mode, bool enabled)
    {
        if (!enabled)
        {
            return mode.NoFog();
        }
        return mode;
    }

    public static EffectMode WithLight(this EffectMode mode, bool enabled)
    {
        if (!enabled)
        {
            return mode.NoLight();
        }
        return mode;
    }

    public static EffectMode WithShadow(this EffectMode mode, bool enabled)
    {
        if (!enabled)
        {
            return mode.NoShadow();
        }
        return mode;
    }

    public static EffectMode WithViewshed(this EffectMode mode, bool enabled)
    {
        if (!enabled)
        {
            return mode.NoViewshed();
        }
        return mode;
    }

    public static EffectMode WithShadowOrViewshed(this EffectMode mode, bool enabled)
    {
        if (!enabled)
        {
            return mode.NoShadowOrViewshed();
        }
        return mode;
    }

    public static EffectMode AsWireframe(this EffectMode mode, bool asWireFrame)
    {
        // Only adds the wireframe bit; false does not clear one that is already set.
        if (!asWireFrame)
        {
            return mode;
        }
        return mode.AsWireframe();
    }
}
