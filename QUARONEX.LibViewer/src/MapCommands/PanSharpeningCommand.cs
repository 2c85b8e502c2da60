/*
 * Shows the pan-sharpening form on top of the main window. The command has no icon, needs the
 * PanSharpening extension and offers no keyboard shortcut.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class PanSharpeningCommand : ButtonBaseCommand {
   public PanSharpeningCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.PanSharpening, null, true,
      _button, _menuItem, true, "PanSharpening") {
   }

   public override void OnClick(object? sender, EventArgs e) {
      GuiHelpers.ShowOnTopOf(new PanSharpeningForm(main), main.Form);
   }

   public override bool AllowKeyShortCut => false;
}
