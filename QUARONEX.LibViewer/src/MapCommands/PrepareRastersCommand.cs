/*
 * Shows the prepare rasters form on top of the main window. The command has no icon, needs the
 * PrepareRasters extension and offers no keyboard shortcut.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class PrepareRastersCommand : ButtonBaseCommand {
   public PrepareRastersCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.Prepare_Rasters, null, true, _button,
      _menuItem, true, "PrepareRasters") {
   }

   public override void OnClick(object? sender, EventArgs e) {
      GuiHelpers.ShowOnTopOf(new PrepareRastersForm(main), main.Form);
   }

   public override bool AllowKeyShortCut => false;
}
