using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.HistogramViewer;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Represents a tool by which the img-to-display value conversion transfer function of
    /// histogram viewer can be modified (non-linearity for enhanced display, noise removal, etc.)
    /// </summary>
    public class TransferFunctionTool :
        BaseTool
    {
        /// <summary>
        /// Index of the curve point being dragged, or -1 when none.
        /// </summary>
        private int movingIx = -1;
        /// <summary>
        /// Index of the point a context menu acts on; it is reset to -1 after each action.
        /// </summary>
        private int editingIx = -1;
        /// <summary>
        /// Hit tolerance in screen pixels on each axis.
        /// </summary>
        private const int tol = 5;

        private readonly double targetRange;               // measurement dimension of numeric data to be mapped
        private readonly double targetMin;                // input values are assumed to lie in 0-1 range

        private readonly HistogramViewerManager histogramViewerManager;
        private HistogramViewerControl histForCurrentContextMenu;

        /// <summary>
        /// Define a CTOR
        /// </summary>
        /// <param name="_main">A HistogramViewerManager.</param>
        /// <param name="_button">A ToolStripItem button.</param>
        /// <param name="_menuItem">A ToolStripMenuItem.</param>
        /// <param name="targetRange">The target range.</param>
        /// <param name="targetMin">The minimum value. Input values are assumed to lie in 0-1 range.</param>
        public TransferFunctionTool(
            HistogramViewerManager _main,
            ToolStripItem _button,
            ToolStripMenuItem _menuItem, double targetRange, double targetMin)
            : base(_main, null, null, false, _button, _menuItem, false)
        {
            histogramViewerManager = _main;
            this.targetRange = targetRange;
            this.targetMin = targetMin;
        }

        /// <summary>
        /// Returns the cursor of the TransferFunctionTool
        /// </summary>
        public override Cursor MapCursor
        {
            get
            {
                return Cursors.Cross;
            }
        }

        /// <summary>
        /// Returns the first point lying within tol pixels of p in both X and Y, or -1; p is in
        /// pixels, not map units.
        /// </summary>
        private int findPoint(BandTransferFunctionSettings transferFunction, DVector2 p, RasterInformation mapInfo)
        {
            for (int iTF = 0; iTF < transferFunction.points.Count; iTF++)
            {
                var pixUL = mapInfo.MapToDPixel(transferFunction.points[iTF]);
                if (Math.Abs(pixUL.X - p.X) < tol && Math.Abs(pixUL.Y - p.Y) < tol)
                {
                    return iTF;
                }
            }

            return -1;
        }

        /// <summary>
        /// Picks an existing transfer function point or adds a new one at the clicked position.
        /// </summary>
        /// <param name="mapControl">The map control.</param>
        /// <param name="e">The MouseEventArgs.</param>
        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseDown(mapControl, e);
            movingIx = -1;
            if (e.Button == MouseButtons.Left)
            {
                var histViewCon = histogramViewerManager.GetHistogramViewerControl(mapControl);
                movingIx = findPoint(histViewCon.TransferFunction, new DVector2(e.X, e.Y), mapControl.MapInfo);
                if (movingIx == -1)    // point doesn't exist yet
                {
                    // AddPoint returns the index of the inserted point, so a new point can be
                    // dragged right away.
                    movingIx = histViewCon.TransferFunction.AddPoint(mapControl.MapInfo.PixelToMap(e.X, e.Y));
                }
                histViewCon.UpdateFunction(true);
            }
        }

        private void OnRemovePoint(Object sender, EventArgs e)
        {
            // Runs from the context menu against the control it was opened on, which may no longer
            // be the one under the cursor.
            histForCurrentContextMenu.TransferFunction.RemoveAt(editingIx);
            histForCurrentContextMenu.UpdateFunction(true);
            editingIx = -1;            // do not remove it again
        }

        private void OnEnterCoordinate(Object sender, EventArgs e)
        {
            var p = histForCurrentContextMenu.TransferFunction.points[editingIx];
            // Stored Y values lie in 0-1; the dialog shows them in target units. For example, with
            // range 255 and min 0, 0.5 is shown as 127.5.
            p.Y = p.Y * targetRange + targetMin;
            var dlg = new GetDVector2Form(ResLibGoStrings.Enter_Coordinate, p, null);
            if (dlg.ShowDialogEx(main.Form) == DialogResult.OK)
            {
                p = dlg.Vector;
                // Converts back to the 0-1 range; a targetRange of 0 would divide by zero.
                p.Y = (p.Y - targetMin) / targetRange;
                histForCurrentContextMenu.TransferFunction.MovePoint(editingIx, p);
                histForCurrentContextMenu.UpdateFunction(true);
            }
            editingIx = -1;            // do not remove it when clicking Cancel
        }

        /// <summary>
        /// MouseUp event
        /// </summary>
        /// <param name="mapControl">The map control.</param>
        /// <param name="e">The MouseEventArgs.</param>
        public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseUp(mapControl, e);
            if (e.Button == MouseButtons.Left)
            {
                movingIx = -1;
            }
            else if (e.Button == MouseButtons.Right)
            {
                var histViewCon = histogramViewerManager.GetHistogramViewerControl(mapControl);
                editingIx = findPoint(histViewCon.TransferFunction, new DVector2(e.X, e.Y), mapControl.MapInfo);
                if (editingIx != -1)
                {
                    var contextMenu = new LargeIconContextMenuStrip();
                    histForCurrentContextMenu = histViewCon;
                    // Delete is offered only while more than one point remains, so the curve is
                    // never left empty.
                    if (histViewCon.TransferFunction.points.Count > 1)
                        contextMenu.Items.Add(ResLibGoStrings.Delete, null, OnRemovePoint);
                    contextMenu.Items.Add(ResLibGoStrings.Enter_Coordinate, null, OnEnterCoordinate);
                    contextMenu.Show(mapControl, e.Location);
                }
            }
        }
    }
}
