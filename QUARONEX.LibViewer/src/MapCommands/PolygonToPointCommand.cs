/*
 * Shows the polygon-to-point conversion form over the main window. It needs the GeometryConversion
 * extension, has no icon and allows no keyboard shortcut.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class PolygonToPointCommand : ButtonBaseCommand {
   public PolygonToPointCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.Polygon_to_Point, null, true,
      _button, _menuItem, true, "GeometryConversion") {
   }

   public override void OnClick(object? sender, EventArgs e) {
      GuiHelpers.ShowOnTopOf(new PolygonToPointForm(main), main.Form);
   }

   public override bool AllowKeyShortCut => false;
}
