/*
 * Renders the geometry in the 3D view as one vertical line at its first point, colored with the
 * main color of the point symbol. Nothing is drawn when the geometry is null, and 2D drawing is
 * inherited unchanged.
 */
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;

using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;

using System.Linq;

namespace QUARONEX.LibViewer.GraphicElements
{
    public class VerticalLineShapeElement : ShapeElement
    {
        public VerticalLineShapeElement(string name, DGeometry geometry, Symbology symbology)
            : base(name, geometry, symbology)
        {
        }

        public override void DrawGraphics3D(View3D.Helpers.Rendering.ViewSettings view, Vortice.Direct3D11.ID3D11DeviceContext context)
        {
            if (geometry != null)
            {
                MaterialShaderData material = new MaterialShaderData(Symbology.PointSymbol.GetMainColor().ToColor3());
                // Only the first of AllPoints is used, and First() throws
                // InvalidOperationException if the geometry has no points.
                view.Content.DrawVerticalLine(view, context, geometry.AllPoints.First(), in material);
            }
        }
    }
}
