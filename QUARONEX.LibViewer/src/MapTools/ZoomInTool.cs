using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System.IO;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Represents a zoom-in tool by which the user can zoom-in by clicking or by panning a rectangle.
    /// </summary>
    public class ZoomInTool : BaseExtentTool
    {
        /// <summary>
        /// Initializes a new instance of the ZoomInTool.
        /// </summary>
        /// <param name="_main">A MapViewerManager.</param>
        /// <param name="arrangeable">Is true, if the tool element can be arranged in toolbars or context menus.</param>
        /// <param name="_button">A ToolStripItem button associated with the element of the main object.</param>
        /// <param name="_menuItem">A ToolStripMenuItem associated with the main form.</param>
        public ZoomInTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.ZoomIn, ResLibViewerImages.ZoomIn, arrangeable, _button, _menuItem, false, 5,
            SnappingOption.Never, SnappingOption.Never, SnappingOption.Never, _main.ViewingSettings.DragRectangleSymbology, false, false)
        {
            Category = ResLibViewerStrings.Map_Viewing_Controls;
        }

        private System.Windows.Forms.Cursor mapCursor;

        /// <summary>
        /// Returns the cursor of the ZoomInTool.
        /// </summary>
        public override System.Windows.Forms.Cursor MapCursor
        {
            get
            {
                // The cursor is built once, on first use, from resource bytes and then reused.
                if (mapCursor == null)
                {
                    mapCursor = new System.Windows.Forms.Cursor(
                        new MemoryStream(ResLibViewerCursors.ZoomInCursor));
                }
                return mapCursor;
            }
        }

        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            main.SetMapExtent(extent, mapControl);
        }

        /// <summary>
        /// A single click zooms in by the configured factor around the clicked pixel, while a
        /// dragged rectangle sets the extent directly.
        /// </summary>
        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
        {
            var zoomExtent = ZoomExtent(true, main.OtherSettings.ZoomFactor, mapControl.MapInfo, mouseX, mouseY);
            main.SetMapExtent(zoomExtent, mapControl);
        }
    }
}
