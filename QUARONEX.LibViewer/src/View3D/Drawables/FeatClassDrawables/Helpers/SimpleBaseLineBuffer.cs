/*
 * Base for thin line buffers drawn as line strips with the position-only effect and one flat color
 * material. Subclasses supply vertex arrays through GetVertices. Picking walks those arrays at the
 * base height and, when the buffer is extruded, again at the raised height.
 */
using System.Collections.Generic;
using System.Numerics;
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

public abstract class SimpleBaseLineBuffer : BaseLineBuffer<PositionEffect, VertexPosition>
{
    /// <summary>
    /// Built once from the symbol color; used whenever PrepareShader receives no override material.
    /// </summary>
    protected readonly MaterialShaderData material;

    protected SimpleBaseLineBuffer(DXContent content, DVector3 origin, DrawSymbolMode drawSymbolMode, float extrusionHeight, in Color4 color) : base(content.EffectPosition, origin, drawSymbolMode, extrusionHeight)
    {
        this.material = new MaterialShaderData(color);
    }

    protected override bool PrepareShader(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, QUARONEX.LibGo.Helpers.Boxed<MaterialShaderData>? overrideMaterial)
    {
        // Returning false keeps these lines out of the shadow-map viewport.
        if (view.vpType == VPType.vpShadowMap) return false;
        // The incoming mode is passed through NoShadowOrViewshed before the line-strip shaders are
        // set.
        Effect.SetShaders(context, PrimitiveTopology.LineStrip, effectMode.NoShadowOrViewshed());
        if (overrideMaterial != null) Effect.SharedParameters.Material.SetValue(context, overrideMaterial.Value);
        else Effect.SharedParameters.Material.SetValue(context, material);
        return true;
    }

    protected abstract IEnumerable<VertexPosition[]> GetVertices();

    public override bool Intersects(ViewSettings view, in Ray lray, ref float closestDist, ref Vector3 location,
        DrawSymbolMode drawSymbolMode)
    {
        var hit = false;
        var localOrigin = view.Transform.getLocalFromWorld(view.vOrigin, this.Origin);
        // Each vertex path is tested as a tube of radius 0. closestDist and location go by ref so
        // the helper can update them across paths and both passes, while hit records whether any
        // path reported a hit.
        if (this.ExtrusionHeight == 0 || (drawSymbolMode & DrawSymbolMode.Bottom) != 0)
            foreach (var path in this.GetVertices())
            {
                if (IntersectionHelpers.IntersectPathTube(view, localOrigin, path, lray, 0, ref closestDist, ref location)) hit = true;
            }
        if (this.ExtrusionHeight != 0 && (drawSymbolMode & DrawSymbolMode.Top) != 0)
        {
            // The top pass shifts the origin up by ExtrusionHeight, so the same vertices are
            // tested at the extruded height.
            localOrigin = localOrigin.AddedZ(this.ExtrusionHeight);
            foreach (var path in this.GetVertices())
            {
                if (IntersectionHelpers.IntersectPathTube(view, localOrigin, path, lray, 0, ref closestDist, ref location)) hit = true;
            }
        }

        return hit;
    }
}
