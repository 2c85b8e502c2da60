/*
 * Turns a sketched polyline into a flight line graphics layer. Activation runs the base activation
 * and then asks the viewer to confirm a DEM layer, and SetHeightsToDem reports true to the base
 * sketch tool. When the sketch ends, GeometrySketched derives a rounded value from the line's peak
 * height and metric length, builds the layer and hands it to the viewer. Any exception on that
 * path is logged instead of thrown. Delete removes the selected layers rather than reaching the
 * sketch.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Draws flight line
    /// </summary>
    public class GraphicsFlightLineTool : BaseSketchTool
    {
        /// <summary>
        /// Create map tool
        /// </summary>
        /// <param name="_main">Reference to main map viewer</param>
        public GraphicsFlightLineTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.AddFlightLine, ResLibViewerImages.FlightLine, arrangeable, _button, _menuItem, true,
                  GeometryType.Polyline, true, true, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        #region Public Methods

        /// <inheritdoc/>
        public override bool SetHeightsToDem => true;
        #endregion

        #region Protected Methods

        protected override void ActivateInternal()
        {
            // Base activation runs first, and the DEM confirmation follows it.
            base.ActivateInternal();
            main.ConfirmDemLayerSet();
        }

        /// <summary>
        /// Creates a flight line layer from the sketched line
        /// </summary>
        protected override void GeometrySketched(DGeometry geometry)
        {
            try
            {

                // Peak height is read from the sketch as drawn, before geometry is replaced by its
                // adjusted copy; a null geometry gives 0.
                var maxHeight = geometry?.MaxHeight ?? 0;
                geometry = geometry?.CreateAdjusted(geometry?.SpatRef, ZAware);

                string mapName = ResLibViewerStrings.FlightLine;
                mapName = main.SuggestLayerName(mapName);
                // A null or empty suggested name adds nothing.
                if (!string.IsNullOrEmpty(mapName))
                {
                    SpatRefHelpers.GetMetricMeasures(geometry, out _, out var length, false);
                    // Takes the larger of peak height plus 50 and length divided by the default
                    // flight time, e.g. a peak of 120 against a quotient of 40 gives 170.
                    var groundSample = Math.Max(maxHeight + 50, length.Value / FlightPoint.DefaultFlightTime);
                    // Rounds up to the next multiple of 1000: 170 gives 1000, 1450 gives 2000, and
                    // exactly 2000 stays 2000.
                    groundSample = (int)Math.Ceiling(groundSample / 1000) * 1000;
                    var layer = new FlightLineLayer(main, mapName,
                        geometry as DPolyline, groundSample, false, main.GraphicsSymbology.FlightLineSymbology.Create());
                    // Only sketches from the 3D viewer get the layer checked in the 3D node
                    // states, and that happens before the layer is added.
                    if (sketchSource == SketchSource.Viewer3D)
                    {
                        main.View3dExtension.Layer3DNodeStates.SetChecked(layer, true);
                    }
                    main.AddGraphicsLayers(layer);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        #endregion
        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete is consumed here and never passed to the base tool; every other key is.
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
