using QUARONEX.LibGo.Vector;
using System.IO;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Represents a zoom-out tool for zooming out with clicks or selection of rectangles.
    /// </summary>
    public class ZoomOutTool : BaseTool
    {
        private System.Windows.Forms.Cursor mapCursor;

        /// <summary>
        /// Returns the cursor of the ZoomOutTool.
        /// </summary>
        public override System.Windows.Forms.Cursor MapCursor
        {
            get
            {
                // Created lazily on first access and kept for the life of the tool.
                if (mapCursor == null)
                {
                    mapCursor = new System.Windows.Forms.Cursor(
                        new MemoryStream(ResLibViewerCursors.ZoomOutCursor));
                }
                return mapCursor;
            }
        }

        /// <summary>
        /// Define a CTOR
        /// </summary>
        /// <param name="_main">A MapViewerManager.</param>
        /// <param name="arrangeable">Is true, if the tool element can be arranged in toolbars or context menus.</param>
        /// <param name="_button">A button the tool should react to.</param>
        /// <param name="_menuItem">A menuItem the tool should react to.</param>
        public ZoomOutTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.ZoomOut, ResLibViewerImages.ZoomOut, arrangeable, _button, _menuItem, false)
        {
            Category = ResLibViewerStrings.Map_Viewing_Controls;
        }

        /// <summary>
        /// Delegates to the base class and handles MouseUp events.
        /// </summary>
        /// <param name="mapControl">The map control the mouse event occurs on.</param>
        /// <param name="e">The MouseEventArgs.</param>
        public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseUp(mapControl, e);
            // Only left clicks zoom out; the first argument false selects zooming out by the
            // configured factor around the click.
            if (e.Button == MouseButtons.Left)
            {
                var zoomExtent = ZoomExtent(false, main.OtherSettings.ZoomFactor, mapControl.MapInfo, e.X, e.Y);
                main.SetMapExtent(zoomExtent, mapControl);
            }
        }
    }
}
