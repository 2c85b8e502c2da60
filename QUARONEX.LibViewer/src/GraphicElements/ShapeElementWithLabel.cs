/*
 * Draws the shape through the base element and then, when the symbology has labels switched on,
 * writes the element's name at each label point of the geometry, converted from map coordinates to
 * device pixels. 3D drawing is left to the base.
 */
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.GraphicElements
{
	public class ShapeElementWithLabel : ShapeElement
	{
		public ShapeElementWithLabel(string name, DGeometry geometry, Symbology symbology)
			: base(name, geometry, symbology)
		{
		}

		public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates, DrawMapInfo mapInfo, Renderer renderer)
		{
			base.DrawGraphics(layerNodeStates, mapInfo, renderer);
			// This runs after the base call, so labels are issued after the shape; a null geometry
			// gets no labels, though the base call has already run.
			if (geometry != null && Symbology.ShowLabel)
				foreach (DVector2 labelPoint in geometry.LabelPoints)
					renderer.DrawLabel(Name, (float)mapInfo.MapToDPixelX(labelPoint.X), (float)mapInfo.MapToDPixelY(labelPoint.Y), mapInfo, Symbology, 1f);
		}

		public override void DrawGraphics3D(View3D.Helpers.Rendering.ViewSettings view, Vortice.Direct3D11.ID3D11DeviceContext context)
		{
			base.DrawGraphics3D(view, context);
		}
	}
}
