/*
 * Zooms to the full extent of whichever map control is active, using the Home key by default. A 3D
 * viewer control zooms through its View3DForm, and a 2D MapControl goes through
 * main.ZoomToFullExtent. Any other control, or none, leaves the view unchanged.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.View3D.Controls;
using System;
using System.Windows.Forms;
namespace QUARONEX.LibViewer.MapCommands
{
 public  class ZoomToFullExtentCommand : ButtonBaseCommand
    {
        public ZoomToFullExtentCommand(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.Zoom_to_Full_Extent, ResLibViewerImages.FullExtent,
                arrangeable, _button, _menuItem, false)
        {
            Category = ResLibViewerStrings.Map_Viewing_Controls;
        }

        public override void OnClick(object sender, EventArgs e)
        {
            var mc = main.GetActiveMapControl();

            // The 3D viewer case is tested first and returns, so the 2D path runs only for
            // MapControl instances.
            if (mc is ViewerControl vc)
            {
                vc.Session.View3DForm.ZoomToFullExtent();
                return;
            }

            if (mc is MapControl mapControl)
                main.ZoomToFullExtent(mapControl);
        }
        public override Keys DefaultKey1 => Keys.Home;
    }
}
