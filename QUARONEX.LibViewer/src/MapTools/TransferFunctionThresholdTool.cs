using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibViewer.HistogramViewer;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Represents a tool by which the img-to-display value conversion transfer function of
    /// histogram viewer can be modified (non-linearity for enhanced display, noise removal, etc.)
    /// </summary>
    public class TransferFunctionThresholdTool : BaseTool
    {
        /// <summary>
        /// Kept with its concrete type because the base only stores the general manager.
        /// </summary>
        private readonly HistogramViewerManager histogramViewerManager;

        /// <summary>
        /// Define a CTOR
        /// </summary>
        /// <param name="_main">A HistogramViewerManager.</param>
        /// <param name="_button">A ToolStripItem button.</param>
        /// <param name="_menuItem">A ToolStripMenuItem.</param>
        public TransferFunctionThresholdTool(HistogramViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, null, null, false, _button, _menuItem, false) 
        {
            histogramViewerManager = _main;
        }
        
        /// <summary>
        /// Returns the cursor of the TransferFunctionThresholdTool
        /// </summary>
        public override Cursor MapCursor
        {
            get
            {
                return Cursors.Cross;
            }
        }


        /// <summary>
        /// A click sets the threshold and pushes an undo entry, while dragging updates the curve
        /// without one.
        /// </summary>
        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseDown(mapControl, e);

            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    var position = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                    set(mapControl, position, true);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged instead of thrown so a bad position cannot break mouse
                // handling.
                GlobalLog.LogError(ex);
            }

        }

        /// <summary>
        /// Event handler for  mouse moves
        /// </summary>
        /// <param name="mapControl">The map control where the mouse event occurs.</param>
        /// <param name="e">The MouseEventArgs.</param>
        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
        {

            base.OnMouseMove(mapControl, e);

            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    var position = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                    set(mapControl, position, false);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Sets the transfer function according to the cursor's position.
        /// </summary>
        /// <param name="mapControl">The map control.</param>
        /// <param name="pos">The cursor position.</param>
        /// <param name="createUndo">Is true, if the undo stack should be updated.</param>
        private void set(MapControl mapControl, QUARONEX.LibGo.Vector.DVector2 pos, bool createUndo)
        {        
            var histViewCon = histogramViewerManager.GetHistogramViewerControl(mapControl);
            histViewCon.TransferFunction.Clear();
            var newTFPointMin = new QUARONEX.LibGo.Vector.DVector2(pos.X, 0);
            var newTFPointMax = new QUARONEX.LibGo.Vector.DVector2(pos.X + QUARONEX.LibGo.Vector.CoordinatePrecision.DefaultProjectedPrecision.PointsDuplicateTol * 2, 1);
            histViewCon.TransferFunction.AddPoint(newTFPointMin);
            histViewCon.TransferFunction.AddPoint(newTFPointMax);
            histViewCon.UpdateFunction(createUndo);
        }
    }
}
