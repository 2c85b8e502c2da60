/*
 * Creates a polygon status layer stored at a vector file path chosen by the user. The file gets
 * Comment, User and Time text columns. Polygons are drawn by unique value on Comment, with a green
 * symbol for "OK", at 60 transparency. The layer is flagged as a status layer before being added
 * to the map.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using System.Data;
using System.Windows.Forms;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Command for creating a status layer.
    /// </summary>
    public class CreateStatusLayerCommand : ButtonBaseCommand
    {
        public CreateStatusLayerCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_Status_Layer, ResLibViewerImages.newStatusLayer, arrangeable, _button, _menuItem, false, GlobalLicensing.ModuleNameCaseSensitive.StatusLayer)
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        /// <summary>
        /// This method is called when the command is executed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnClick(object sender, EventArgs e)
        {
            // The suggested file name is "Bookmarks_" followed by the current date and time
            // string.
            var path = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey,
                "Bookmarks_" + MiscHelpers.getDateTimeString(DateTime.Now));

            // A null or empty path means the dialog was cancelled, and nothing is created.
            if (!string.IsNullOrEmpty(path))
            {
                // All three columns are text columns; Comment is created with 254 and User and
                // Time with 50 as their length argument.
                var cols = new List<DataColumn>();
                cols.Add(DataTableHelpers.CreateColumn("Comment", typeof(string), null, true, 254));
                cols.Add(DataTableHelpers.CreateColumn("User", typeof(string), null, true, 50));
                cols.Add(DataTableHelpers.CreateColumn("Time", typeof(string), null, true, 50));

                var loader = FeatureTableLoader.CreateLoader(path);
                // The map's spatial reference is passed as both reference arguments of the new
                // polygon table.
                var dt = loader.CreateNew(GeometryType.Polygon, false, cols, main.SpatialReference, main.SpatialReference);
                var layer = FeatureLayer.CreateFromTable(dt, main, ResLibViewerStrings.Status_Layer);
                // Features are symbolized by the value of their Comment field.
                layer.RendererType = FeatureRendererType.UniqueValue;
                layer.UniqueRendererFields = "Comment";
                var sym = new SymbologyWithName(Symbology.GetDefaultPolygonSymbology("StatusSymbology", System.Drawing.Color.ForestGreen), "OK", true);
                // Only the comment value "OK" gets a symbol defined here, drawn in forest green.
                layer.UniqueValueSymbols.AddOrUpdate("OK", sym);
                layer.LayerTransparency = 60;
                // The status flag is set before the property visibility and the icon are
                // refreshed, so both updates see the layer as a status layer.
                layer.IsStatusLayer = true;
                layer.UpdatePropertyVisibility();
                layer.UpdateIcon();
                // Adds the layer, passing false as the first argument to AddLayers.
                main.AddLayers(false, layer);
            }
        }
    }
}
