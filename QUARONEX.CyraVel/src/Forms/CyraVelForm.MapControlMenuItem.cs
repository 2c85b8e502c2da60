/*
 * Menu item standing for one map control: its caption tracks the control's viewer name, and
 * clicking it brings the window hosting that control to the front.
 */
using System;
using System.Web;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using QUARONEX.LibViewer;
using QUARONEX.CyraVel.Helpers;


namespace QUARONEX.CyraVel.Forms
{
   public partial class CyraVelForm : Form
   {
      private class MapControlMenuItem :ToolStripMenuItem
      {
         private readonly IMapControl mapControl;

         public MapControlMenuItem(IMapControl mapControl)
         {
            this.mapControl = mapControl;
         }

         /// <summary>
         /// Only the getter is overridden, so the caption is read from the viewer name each time it
         /// is shown.
         /// </summary>
         public override string Text
         {
            get
            {
               return mapControl.MapViewerName;
            }
         }

         protected override void OnClick(EventArgs e)
         {
            var frm = mapControl.FindForm();
            var dockWindow = frm as DockableWindow;
            // A dockable host is shown again through the main window's dock panel, any other form
            // is just activated, and a control with no form is ignored.
            if (dockWindow != null)
            {
               dockWindow.Show(mapControl.Main.DockPanel, mapControl.Main.Form);
            }
            else if (frm != null)
            {
               frm.Activate();
            }
         }

      }

      #region Delegates

      internal delegate void showMessageDelegate(string msg, int timeMs);

      #endregion
   }
}
