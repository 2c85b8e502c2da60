/*
 * Shows the points-to-line conversion form over the main window. Like the other shown conversion
 * commands, it needs the GeometryConversion extension and takes no keyboard shortcut.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class PointsToLineCommand : ButtonBaseCommand {
   public PointsToLineCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.Convert_Points_to_Line, null, true,
      _button, _menuItem, true, "GeometryConversion") {
   }

   public override void OnClick(object? sender, EventArgs e) {
      GuiHelpers.ShowOnTopOf(new PointsToLineForm(main), main.Form);
   }

   public override bool AllowKeyShortCut => false;
}
