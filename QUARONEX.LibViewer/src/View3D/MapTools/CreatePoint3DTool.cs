using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Modules;
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.MapTools
{
    /// <summary>
    /// Draws a 3D point: a point graphic at the clicked position with its height (the hit in the
    /// 3D viewer, the terrain or default height in the map), shown in the 3D viewer.
    /// </summary>
    public class CreatePoint3DTool : BaseSketchTool
    {
        public CreatePoint3DTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings._3D_Point, ResLibViewerImages.GraphicsPointTool, arrangeable, _button, _menuItem, true,
                  GeometryType.Point, true, true, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, ModuleView3D.Name)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        /// <summary>
        /// Creates a point layer from the sketched point and checks it in the 3D viewer.
        /// </summary>
        protected override void GeometrySketched(DGeometry geometry)
        {
            try
            {
                // A null or empty suggested name means no layer is added.
                string mapName = main.SuggestLayerName(ResLibViewerStrings._3D_Point);
                if (!string.IsNullOrEmpty(mapName))
                {
                    var layer = new PointLayer(main, mapName, geometry as DPoint, main.GraphicsSymbology.PointSymbology.Create()) { IsZAware = true, RelativeHeights = true };
                    main.View3dExtension?.Layer3DNodeStates.SetChecked(layer, true);
                    main.AddGraphicsLayers(layer);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
    }
}
