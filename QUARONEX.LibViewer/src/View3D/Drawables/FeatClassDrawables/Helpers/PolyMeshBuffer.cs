/*
 * Draws and hit-tests a polygon mesh made of an optional top surface and optional side walls, both
 * stored relative to a world Origin. Every call first turns Origin into a float offset from the
 * view origin. When LocalExtrusionHeight is not zero the top surface is used twice, at the base
 * and raised by that height, while the sides use the base offset only. The constructor derives
 * each set's effect filter from its material and records whether any set needs alpha blending.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using System;
using System.Numerics;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers
{
    public class PolyMeshBuffer: IRenderItem, IDisposable
    {
        public readonly DVector3 Origin;
        public readonly float LocalExtrusionHeight;
        public readonly ModelPrimitives? TopPrimitives;
        /// <summary>
        /// Left at its default when TopPrimitives is null; it is only read after a null check.
        /// </summary>
        public readonly EffectMode TopEffectModeFilter;
        public readonly ModelPrimitives? SidePrimitives;
        public readonly EffectMode SideEffectModeFilter;
        public readonly bool HasHalfTransparencies;

        public PolyMeshBuffer(in DVector3 origin, float localExtrusionHeight, Material3D topMaterial,
                              ModelPrimitives? topPrimitives, Material3D sideMaterial, ModelPrimitives? sidePrimitives)
        {
            Origin = origin;
            LocalExtrusionHeight = localExtrusionHeight;
            TopPrimitives = topPrimitives;
            SidePrimitives = sidePrimitives;
            HasHalfTransparencies = false;
            if (TopPrimitives != null)
            {
                // Or-assignment, so a single set needing alpha blending is enough to set the flag.
                HasHalfTransparencies |= TopPrimitives.NeedsAlphaBlending();
                // Starts from every effect and narrows it by the material's shading and shadow
                // casting; RenderItem masks the requested mode with it.
                TopEffectModeFilter = EffectMode.Everything.WithLight(topMaterial.Shading).
                                WithShadowOrViewshed(topMaterial.CastAndReceiveShadows);
            }
            if (SidePrimitives != null)
            {
                HasHalfTransparencies |= SidePrimitives.NeedsAlphaBlending();
                SideEffectModeFilter = EffectMode.Everything.WithLight(sideMaterial.Shading).
                                WithShadowOrViewshed(sideMaterial.CastAndReceiveShadows);
            }
        }

        /// <summary>
        /// Releases the primitives' resources only; the materials given to the constructor are not
        /// touched.
        /// </summary>
        public void Dispose()
        {
            TopPrimitives?.DisposeResources();
            SidePrimitives?.DisposeResources();
        }

        public void RenderItem(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode)
        {
            // Float offset of Origin from the view origin, so vertices stay small in single
            // precision.
            var vec = view.Transform.getLocalFromWorld(view.vOrigin, Origin);

            // In a shadow-map pass the top is skipped unless its filter keeps shadows.
            bool top = TopPrimitives != null &&
                        (view.vpType != VPType.vpShadowMap || TopEffectModeFilter.HasShadow());
            if (top)
            {
                // The lower copy of the top draws first: with h = −5 it sits at vec − 5, and the
                // copy at vec follows after the sides.
                if (LocalExtrusionHeight < 0)
                {
                    var lv = vec.AddedZ(LocalExtrusionHeight);
                    InstanceMatrix.Translation(lv, out var me);
                    view.Content.SharedShaderParameters.WorldMatrix.SetValue(context, me);
                }
                else
                {
                    InstanceMatrix.Translation(vec, out var me);
                    view.Content.SharedShaderParameters.WorldMatrix.SetValue(context, me);
                }
                // The caller's mode is ANDed with the filter, so an effect the material turned off
                // stays off.
                TopPrimitives!.Draw(view, context, effectMode & TopEffectModeFilter);
            }
            // The sides get the same shadow-pass rule and always sit at the base offset vec.
            if (SidePrimitives != null &&
                (view.vpType != VPType.vpShadowMap || SideEffectModeFilter.HasShadow()))
            {
                InstanceMatrix.Translation(vec, out var me);
                view.Content.SharedShaderParameters.WorldMatrix.SetValue(context, me);
                SidePrimitives?.Draw(view, context, effectMode & SideEffectModeFilter);
            }
            // Second, upper copy of the top: with h = 5 it goes to vec + 5; with h < 0 it goes to
            // vec. With h = 0 only one copy is drawn.
            if (top && LocalExtrusionHeight != 0)
            {
                if (LocalExtrusionHeight > 0)
                {
                    var lv = vec.AddedZ(LocalExtrusionHeight);
                    InstanceMatrix.Translation(lv, out var me);
                    view.Content.SharedShaderParameters.WorldMatrix.SetValue(context, me);
                }
                else
                {
                    InstanceMatrix.Translation(vec, out var me);
                    view.Content.SharedShaderParameters.WorldMatrix.SetValue(context, me);
                }
                TopPrimitives!.Draw(view, context, effectMode & TopEffectModeFilter);
            }
        }

        /// <summary>
        /// Uses the same positions as RenderItem, with the raised copy at vec + h, and returns true
        /// on the first set that touches the frustum; no shadow-pass filter applies here.
        /// </summary>
        public bool IntersectsFrustum(ViewSettings activeView, in Ray centerRay, in BoundingFrustumEx frustum)
        {
            var vec = activeView.Transform.getLocalFromWorld(activeView.vOrigin, Origin);
            var worldTransform = Matrix4x4.CreateTranslation(vec);
            if (TopPrimitives != null && TopPrimitives.IntersectsFrustum(frustum, centerRay, worldTransform))
                return true;
            if (SidePrimitives != null && SidePrimitives.IntersectsFrustum(frustum, centerRay, worldTransform))
                return true;
            if (TopPrimitives != null && LocalExtrusionHeight != 0)
            {
                vec = vec.AddedZ(LocalExtrusionHeight);
                worldTransform = Matrix4x4.CreateTranslation(vec);
                return TopPrimitives.IntersectsFrustum(frustum, centerRay, worldTransform);
            }
            return false;
        }

        public bool Intersects(ViewSettings view, in DRay ray, out float tmpDist)
        {
            // The ray is brought into the frame local to Origin instead of moving the meshes.
            Ray iRay = view.Transform.getLocalFromWorld(Origin, ray);
            // tmpDist starts at float.MaxValue and goes by ref to each set's test, so every test
            // sees the distance left by the one before.
            tmpDist = float.MaxValue;
            bool intersected = false;
            if (TopPrimitives != null)
                intersected |= TopPrimitives.Intersects(iRay, ref tmpDist);
            if (SidePrimitives != null)
                intersected |= SidePrimitives.Intersects(iRay, ref tmpDist);
            if (TopPrimitives != null && LocalExtrusionHeight != 0)
            {
                // Lowering the ray by h is the same as raising the top surface by h, so the second
                // copy is tested without another transform.
                var pos = iRay.Position.SubtractedZ(LocalExtrusionHeight);
                iRay = new Ray(ref pos, ref iRay.Direction);
                intersected |= TopPrimitives.Intersects(iRay, ref tmpDist);
            }
            return intersected;
        }
    }
}
