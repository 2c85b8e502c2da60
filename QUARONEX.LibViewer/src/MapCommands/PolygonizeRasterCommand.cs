/*
 * Shows the raster polygonization form on top of the main window. It needs the
 * RasterPolygonization extension, has no icon and cannot take a keyboard shortcut.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class PolygonizeRasterCommand : ButtonBaseCommand {
   public PolygonizeRasterCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.Polygonize_Raster,
      null, true, _button, _menuItem, true, "RasterPolygonization") {
   }

   public override void OnClick(object? sender, EventArgs e) {
      GuiHelpers.ShowOnTopOf(new PolygonizeRasterForm(main), main.Form);
   }

   public override bool AllowKeyShortCut => false;
}
