/*
 * Base for tube-shaped line buffers drawn as triangle strips with the position-and-normal effect.
 * The constructor turns the line symbol into a material and two effect-mode masks. PrepareShader
 * combines those masks with the mode of the current pass. Intersects ray-tests the meshes that
 * subclasses expose through GetMeshes at the base height and, when extruded, at the raised height.
 */
using System.Collections.Generic;
using System.Numerics;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;

public abstract class TubeBaseLineBuffer : BaseLineBuffer<PositionNormalEffect, VertexPositionNormal>
{
    protected readonly MaterialShaderData material;
    /// <summary>
    /// Modes added to every draw; alpha blending is added when the symbol color is not fully
    /// opaque.
    /// </summary>
    protected readonly EffectMode additionalEffect;
    /// <summary>
    /// Mask applied last to the effect mode, limiting lighting and shadow/viewshed to what the
    /// symbol's Shading and CastAndReceiveShadows settings allow.
    /// </summary>
    protected readonly EffectMode effectModeFilter;

    protected TubeBaseLineBuffer(DXContent content, DVector3 origin, DrawSymbolMode drawSymbolMode, float extrusionHeight, LineSymbol3D lineSymbol3D) : base(content.EffectPositionNormal, origin, drawSymbolMode, extrusionHeight)
    {
        var color = lineSymbol3D.Color.ToColor4();
        // The material is filled from the symbol: color and alpha give albedo and opacity, and
        // roughness and metallic come straight from the symbol. Emission, normal-map scale,
        // occlusion and alpha clip are set to zero.
        this.material.AlbedoFactor = color.ToColor3();
        this.material.OpacityFactor = color.A;
        this.material.EmissiveFactor = new Color3(0);
        this.material.AlphaClipOff = 0;
        this.material.NormalMapScale = 0;
        this.material.OcclusionFactor = 0;
        this.material.RoughnessFactor = lineSymbol3D.Roughness;
        this.material.MetallicFactor = lineSymbol3D.Metallic;
        this.additionalEffect = EffectMode.None;
        // For example, alpha 0.5 gives opacity 0.5 and turns on alpha blending, while alpha 1
        // leaves additionalEffect at None.
        if (this.material.OpacityFactor < 1) this.additionalEffect |= EffectMode.AlphaBlending;
        this.effectModeFilter = EffectMode.Everything.WithLight(lineSymbol3D.Shading).WithShadowOrViewshed(lineSymbol3D.CastAndReceiveShadows);
    }

    protected override bool PrepareShader(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, QUARONEX.LibGo.Helpers.Boxed<MaterialShaderData>? overrideMaterial)
    {
        // In the shadow-map viewport the tube is skipped unless the symbol's filter keeps shadows.
        if (view.vpType == VPType.vpShadowMap && !EffectModeHelpers.HasShadow(this.effectModeFilter)) return false;
        // The incoming mode is made double-sided and the extra modes are added. The symbol filter
        // is applied last, so it can remove anything the other two steps turn on.
        Effect.SetShaders(context, PrimitiveTopology.TriangleStrip, (effectMode.AsDoubleSidedInconsistent() | this.additionalEffect) & this.effectModeFilter);
        if (overrideMaterial != null) Effect.SharedParameters.Material.SetValue(context, overrideMaterial.Value);
        else Effect.SharedParameters.Material.SetValue(context, this.material);
        return true;
    }

    protected abstract IEnumerable<BaseSimpleMesh> GetMeshes();

    public override bool Intersects(ViewSettings view, in Ray lray, ref float closestDist, ref Vector3 location,
        DrawSymbolMode drawSymbolMode)
    {
        var hit = false;
        var localOrigin = view.Transform.getLocalFromWorld(view.vOrigin, this.Origin);
        // Only the position moves into the buffer's local space and the direction is kept, so a
        // distance along localRay equals the same distance along lray.
        var localRay = new Ray(lray.Position - localOrigin, lray.Direction);
        if (this.ExtrusionHeight == 0 || (drawSymbolMode & DrawSymbolMode.Bottom) != 0) foreach (var mesh in this.GetMeshes())
            {
                // A mesh counts only if it is nearer than the best hit so far, which can come from
                // earlier meshes, the bottom pass or the caller through the ref closestDist.
                if (mesh.IntersectsRay(localRay, out var dist) && dist < closestDist)
                {
                    hit = true;
                    closestDist = dist;
                }
            }
        if (this.ExtrusionHeight != 0 && (drawSymbolMode & DrawSymbolMode.Top) != 0)
        {
            // The second pass tests the same meshes as if lifted by ExtrusionHeight, by moving the
            // ray's start down relative to them by that amount.
            localOrigin = localOrigin.AddedZ(this.ExtrusionHeight);
            localRay = new Ray(lray.Position - localOrigin, lray.Direction);
            foreach (var mesh in this.GetMeshes())
            {
                if (mesh.IntersectsRay(localRay, out var dist) && dist < closestDist)
                {
                    hit = true;
                    closestDist = dist;
                }
            }
        }
        // Location comes from the original ray and the nearest distance. For example, a ray at
        // (12,0,5) heading (0,0,-1) with closestDist 5 gives (12,0,0); location is left untouched
        // when nothing was hit.
        if (hit) location = lray.Position + closestDist * lray.Direction;
        return hit;
    }
}
