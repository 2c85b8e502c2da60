/*
 * Shows the overlap count form on top of the main window. The command has no icon, needs the
 * ZonalStatistics extension and cannot be bound to a keyboard shortcut.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class OverlapCountCommand : ButtonBaseCommand {
   public OverlapCountCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.Count_Overlaps, null, true,
      _button, _menuItem, true, "ZonalStatistics") {
   }

   public override void OnClick(object? sender, EventArgs e) {
      GuiHelpers.ShowOnTopOf(new OverlapCountForm(main), main.Form);
   }

   public override bool AllowKeyShortCut => false;
}
