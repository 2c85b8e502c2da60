/*
 * Shows the polygon-to-raster form on top of the main window. It needs the PolygonToRaster
 * extension, has no icon and cannot take a keyboard shortcut.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class PolygonToRasterCommand : ButtonBaseCommand {
   public PolygonToRasterCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.Polygon_to_Raster,
      null, true, _button, _menuItem, true, "PolygonToRaster") {
   }

   public override void OnClick(object? sender, EventArgs e) {
      GuiHelpers.ShowOnTopOf(new PolygonToRasterForm(main), main.Form);
   }

   public override bool AllowKeyShortCut => false;
}
