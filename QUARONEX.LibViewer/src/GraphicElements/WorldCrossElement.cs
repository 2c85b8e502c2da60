/*
 * Draws a cross at a point on 2D maps and, when the point has Z values, in the 3D view. On a
 * spatial-reference change the point is replaced by a reprojected copy. If that fails, it is set
 * to null, which stops all drawing.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;

using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;
using QUARONEX.LibGo.Drawing;
using System.Numerics;

namespace QUARONEX.LibViewer.GraphicElements
{
    public class WorldCrossElement : BaseElement
    {
        public DPoint point;
        public Symbology Symbology;
        public float size;

        public WorldCrossElement(string name, DPoint point, Symbology symbology, float size)
            : base(name)
        {
            this.point = point;
            Symbology = symbology;
            this.size = size;
        }

        public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            if (point != null)
            {
                renderer.DrawCross(point, mapInfo, Symbology, size, 1);
            }
        }

        public override void DrawGraphics3D(ViewSettings view,
           ID3D11DeviceContext context)
        {
            // The 3D view needs a height, so 2D-only points are skipped there.
            if (point != null && point.IsZAware)
            {
                var t = view.Transform;
                var origin = view.vOrigin;
                // Converts world coordinates into the view's local frame relative to its origin.
                var xPoint = t.getLocalFromWorld(in origin, point.Vec3);
                // Half of size, scaled by the view's pixel factor at the point's local position.
                var factor = 0.5f * size * view.GetToPixelFactor(xPoint);
                // The cross color is the main color of the line pen.
                var msd = new MaterialShaderData(Symbology.LinePen.GetMainColor().ToColor4());
                view.Content.DrawPoint(view, context, PointType.Cross,
                    view.EffectMode.NoShadowOrViewshed(), xPoint, factor, in msd);
            }
        }

        public override void OnSpatRefChanged(ISpatRef oldSpatRef, ISpatRef newSpatRef)
        {
            // Skips reprojection when the references are equal or no transform is available.
            if (point != null && !oldSpatRef.IsEqualOrCannotTransform(newSpatRef))
            {
                using (IReprojectionTransform trans = oldSpatRef.GetReprojectionTransform(newSpatRef))
                {
                    try
                    {
                        point = point.CreateTransformedPoint(trans);
                    }
                    catch
                    {
                        // Any failure clears the point, so both draw methods skip it from then on.
                        point = null;
                    }
                }
            }
        }
    }
}
