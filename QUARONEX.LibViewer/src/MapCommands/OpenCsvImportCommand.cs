/*
 * Shows the CSV point data form for the map manager on top of the main window. The command passes
 * no required extension to its base and does nothing else itself.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;

using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class OpenCsvImportCommand : ButtonBaseCommand {
   public OpenCsvImportCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, 
      ResLibViewerStrings.Open_CSV_Pointdata, ResLibViewerImages.keyboard_command, arrangeable, _button, _menuItem, true) {
   }

   public override void OnClick(object? sender, EventArgs e) {
      GuiHelpers.ShowOnTopOf(new OpenCsvForm(main), main.Form);
   }
}
