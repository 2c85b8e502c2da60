/*
 * Opens a print layout viewer for the current map. When the project has no embedded print project,
 * a fresh viewer is created and the open-project dialog is offered on tab 1. Otherwise the viewer
 * loads the embedded layout project stored beside the project file and resets it.
 */
#region Using Directives

using System;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class NewPrintLayoutCommand : ButtonBaseCommand {
   public NewPrintLayoutCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.Open_Layout,
      ResLibViewerImages.Print, arrangeable, _button, _menuItem, false, "Printing") {
   }

   public override void OnClick(object? sender, EventArgs e) {
      if (main.Project == null || !main.Project.ContainerHasEmbeddedPrintProject) {
         // A null viewer stops the command before any layout manager is touched.
         if (main.CreateLayoutViewer(null, false) == null) { return; }
         if (main.GetLayoutManager() is LayoutViewerManager lvm) {
            // If no project gets opened, the newly created form and manager are disposed, so no
            // empty layout window is left.
            if (!lvm.OpenRecentProject(main.AppConfig.IsExtensionEnabled("AddData"), true, 1)) {
               lvm.Form!.Dispose();
               lvm.Dispose();
            }
         }
      }
      else {
         // The embedded layout project is addressed as layoutproject under the project's FilePath.
         _ = main.CreateLayoutViewer(main.Project.FilePath + "\\layoutproject", true);
         main.GetLayoutManager().ResetProject(true);
      }
   }

   /// <summary>
   /// Overridden with an empty body, so nothing runs after a click at this level.
   /// </summary>
   protected override void AfterClicked(object? sender, EventArgs e) { }

   public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled) {
      base.GetStatus(out licensed, out available, out visible, out enabled);
      // The base enabled value is overwritten here: only the AddData extension and at least one
      // MapControl among the map controls matter.
      enabled = main.AppConfig.IsExtensionEnabled("AddData") && main.MapControls.OfType<MapControl>().Any();
   }
}
