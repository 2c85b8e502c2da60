/*
 * Draws a quad at a point on 2D maps. The point is reprojected on spatial-reference changes and
 * cleared if the transform fails.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.GraphicElements
{
    public class WorldQuadElement : BaseElement
    {
        public DPoint point;
        public Symbology Symbology;
        public float size;

        public WorldQuadElement(string name, DPoint point, Symbology symbology, float size)
            : base(name)
        {
            this.point = point;
            Symbology = symbology;
            this.size = size;
        }

        public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            // A null point, including one cleared after a failed reprojection, draws nothing.
            if (point != null)
            {
                renderer.DrawQuad(point, mapInfo, Symbology, size, 1);
            }
        }

        public override void OnSpatRefChanged(ISpatRef oldSpatRef, ISpatRef newSpatRef)
        {
            // Keeps the point unchanged when the references are equal or cannot be transformed.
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
                        // Clearing the point hides the quad rather than leaving it at stale
                        // coordinates.
                        point = null;
                    }
                }
            }
        }
    }
}
