/*
 * Starts an empty project after offering to save the current one. Ctrl+N is its default key.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class NewProjectCommand : ButtonBaseCommand {
   public NewProjectCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.newProject,
      ResLibViewerImages.EmptyMap, arrangeable, _button, _menuItem, true, "AddData") {
   }

   public override void OnClick(object? sender, EventArgs e) {
      try {
         // A true result from AskSave ends the command before any viewer is closed.
         if (main.AskSave()) { return; }

         main.CloseAllMapViewers();

         // In single-viewer mode no viewer is added after all are closed. Exceptions from any step
         // are logged.
         if (!main.IsSingleMapViewer) {
            _ = main.AddNewMapViewer();
         }
      }
      catch (Exception exc) {
         GlobalLog.LogError(exc);
      }
   }

   public override Keys DefaultKey1 => Keys.Control | Keys.N;
}
