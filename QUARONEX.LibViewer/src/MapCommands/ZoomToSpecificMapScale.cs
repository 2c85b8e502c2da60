/*
 * Sets the map scale of the active map control, or the first linked one, to the SpecificMapScale
 * value from the other settings. No keyboard shortcut is assigned by default.
 */
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class ZoomToSpecificMapScale : ButtonBaseCommand
    {
        public ZoomToSpecificMapScale(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.Zoom_to_specific_map_scale, ResLibViewerImages.zoom_region, arrangeable, _button, _menuItem, false)
        {
            Category = ResLibViewerStrings.Map_Viewing_Controls;
        }
        public override void OnClick(object sender, EventArgs e)
        {
            var mc = main.GetActiveOrFirstLinkedMapControl();

            // The current scale is rounded to a whole number before comparing. With a setting of
            // 2500, a scale of 2500.4 rounds to 2500 and is left alone, while 2500.6 rounds to
            // 2501 and is reset. A null control does nothing.
            if (mc != null && main.OtherSettings.SpecificMapScale != Math.Round(mc.MapScale,0))
            {
                mc.MapScale = main.OtherSettings.SpecificMapScale;
            }
        }

        public override Keys DefaultKey1 => Keys.None;
    }
}
