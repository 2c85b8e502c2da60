/*
 * Places a multimedia entry at a sketched point. The user enters one or more lines in a dialog,
 * and the lines are joined with semicolons and stored as the layer's content. The layer's name is
 * that same joined text, shortened to the bare file name when it names an existing file. In the 3D
 * viewer the layer takes absolute heights from the point's Z and is checked in the 3D node states
 * before being added. Errors are logged.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Controls;
using System;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Draws Multimedia
    /// </summary>
    public class GraphicsMultimediaTool : BaseSketchTool
    {
        /// <summary>
        /// Create map tool
        /// </summary>
        /// <param name="_main">Reference to main map viewer</param>
        public GraphicsMultimediaTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.add_multimedia, ResLibViewerImages.multimedia, arrangeable, _button, _menuItem, true,
                  GeometryType.Point, true, true, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        /// <summary>
        /// Adds multimedia at the sketched point
        /// </summary>
        protected override void GeometrySketched(DGeometry geometry)
        {

            var dialog = new GetMultiUrlForm("");
            // Anything but OK leaves the map unchanged.
            if (GuiHelpers.ShowDialogEx(dialog) == DialogResult.OK)
            {
                try
                {
                    // Each CR LF line break becomes a semicolon, e.g. two lines a and b give a;b.
                    string url = dialog.MultiLineText.Replace("\r\n", ";");

                    // A single existing path such as C:\media\clip.mp4 names the layer clip.mp4;
                    // text that is no existing file stays as the name unchanged.
                    if (File.Exists(url))
                    {
                        url = Path.GetFileName(url);
                    }
                    var layer = new MultimediaLayer(main, url, dialog.MultiLineText.Replace("\r\n", ";"),geometry as DPoint, main.GraphicsSymbology.MultimediaSymbology.Create());
                    // The active control decides this, not the sketch source. Relative heights are
                    // switched off so Height holds the sketched Z directly.
                    if (main.GetActiveMapControl() is ViewerControl)
                    {
                        layer.RelativeHeights = false;
                        // The direct cast throws for a non-null geometry that is not a DPoint, and
                        // the catch logs it.
                        layer.Height          = ((DPoint)geometry).Z;
                        main.View3dExtension?.Layer3DNodeStates.SetChecked(layer, true);
                    }

                    main.AddGraphicsLayers(layer);
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
            }
        }
        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete is consumed here and removes the selected layers instead of reaching the
                // base tool.
                e.Handled = true;
                main.LayerSelection.RemoveSelected(true);
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }
    }
}
