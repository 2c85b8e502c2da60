/*
 * Steps forward through view history. In a 3D ViewerControl it moves to the session's next saved
 * view; in any other map control it moves to the next extent held by the manager. GetStatus checks
 * the same source, so the command is enabled only when a next step exists.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibViewer.View3D.Controls;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class NextExtentCommand : BaseNextLastExtentCommand {
   public NextExtentCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.nextExtent,
      ResLibViewerImages.ZoomForward, arrangeable, _button, _menuItem) {
   }

   public override void OnClick(object? sender, EventArgs e) {
      if (main.GetActiveMapControl() is ViewerControl vc) {
         vc.Session.Views.nextSavedView();
      }
      else {
         main.GotoNextExtent();
      }
   }

   public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled) {
      base.GetStatus(out licensed, out available, out visible, out enabled);
      // This check can only turn an enabled state off; history never enables the command by
      // itself.
      if (enabled) {
         if (main.GetActiveMapControl() is ViewerControl vc) {
            enabled = vc.Session.Views.HasNextSavedView;
         }
         else {
            enabled = main.HasNextExtent;
         }
      }
   }

   /// <summary>
   /// Insert is the first default key, and no second key is assigned.
   /// </summary>
   public override Keys DefaultKey1 => Keys.Insert;
   public override Keys DefaultKey2 => Keys.None;
}
