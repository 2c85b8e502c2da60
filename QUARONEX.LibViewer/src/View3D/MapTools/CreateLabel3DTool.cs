using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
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
    /// Adds a 3D text label: a label graphic at the clicked position with its height (the hit in
    /// the 3D viewer, the terrain or default height in the map), shown in the 3D viewer.
    /// </summary>
    public class CreateLabel3DTool : BaseSketchTool
    {
        public CreateLabel3DTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings._3D_Label, ResLibViewerImages.TextAdd, arrangeable, _button, _menuItem, true,
                  GeometryType.Point, true, true, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, ModuleView3D.Name)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        /// <summary>
        /// Asks for the text and creates a label layer at the sketched point, checked in the 3D
        /// viewer; a cancelled prompt creates nothing.
        /// </summary>
        protected override void GeometrySketched(DGeometry geometry)
        {
            string text = GuiHelpers.GetUserString(ResLibViewerStrings.Text, "");
            if (text != null)
            {
                try
                {
                    var layer = new TextLayer(main, text, geometry as DPoint, main.GraphicsSymbology.LabelSymbology.Create()) { IsZAware = true, RelativeHeights = true };
                    main.View3dExtension?.Layer3DNodeStates.SetChecked(layer, true);
                    main.AddGraphicsLayers(layer);
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
            }
        }
    }
}
