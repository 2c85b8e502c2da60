/*
 * Adds a map viewer command under the Satellite Orbit Propagation category whose click places a
 * new day/night border layer on the map. Each click creates and adds a separate layer instance.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
using QUARONEX.LibViewer.Extensions.SatOrbProp;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Layer;

namespace QUARONEX.LibViewer.MapCommands
{
    public class AddDayNightLayerCommand : ButtonBaseCommand
    {
        public AddDayNightLayerCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerExtSatOrbPropStrings.Add_Day_Night_Layer, ResLibViewerExtSatOrbPropImages.DayNight, arrangeable, _button, _menuItem, false, SatOrbPropExtensionLoader.Name, "AddData")
        { Category = ResLibViewerExtSatOrbPropStrings.Satellite_Orbit_Propagation; }

        public override void OnClick(object sender, EventArgs e)
        {
            // No check for an existing day/night layer is made, so repeated clicks stack
            // additional layers.
            main.AddGraphicsLayers(new DayNightBorderLayer(main, ResLibViewerExtSatOrbPropStrings.Day_Night));
        }
    }
}
