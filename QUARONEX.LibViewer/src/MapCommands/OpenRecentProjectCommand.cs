/*
 * Opens the open-project dialog on the tab stored in OtherSettings.OpenProjectsTab, cast to an int
 * index. The dialog's return value is ignored.
 */
#region Using Directives

using System;
using System.Windows.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class OpenRecentProjectCommand : ButtonBaseCommand {
   public OpenRecentProjectCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, 
      ResLibViewerStrings.Open_Project, ResLibViewerImages.Folder, arrangeable, _button, _menuItem, true) {
   }

   public override void OnClick(object? sender, EventArgs e) {
      main.OpenRecentProject(true, (int)main.OtherSettings.OpenProjectsTab);
   }
}
