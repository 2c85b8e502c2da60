/*
 * Lets the user drag out an ellipse on a map and passes the finished centre and radii to a
 * subclass through ellipseFinished. A left press fixes the centre, snapped when any snap option is
 * enabled, and adds one ellipse element and two radius labels. They go either to the manager's
 * graphic elements or to the pressed map control's. Moves with the left button held resize the
 * ellipse, and the left release removes the three elements again. ellipseFinished is called only
 * when both radii exceed the minimum size. The same element instances are reused for every drag,
 * so press, move and release must come in that order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.Drawing.Vector;

namespace QUARONEX.LibViewer.MapTools
{
    public abstract class BaseEllipseTool : BaseTool
    {
        /// <summary>
        /// True when at least one of the three options is not Never. snapElementsHelper is created
        /// only then, so every use of it is guarded by this flag.
        /// </summary>
        private readonly bool Snapping;
        private readonly SnappingOption allowVertexSnap;
        private readonly SnappingOption allowEdgeSnap;
        private readonly SnappingOption allowHelpLineSnap;
        private readonly SnapElementsHelper snapElementsHelper;
        private readonly EllipseElement ellipseElement;
        private readonly LabelElement labelElementRadiusX;
        private readonly LabelElement labelElementRadiusY;
        /// <summary>
        /// Minimum radius in screen pixels; it is turned into map units on release with the cell
        /// size of the released control.
        /// </summary>
        private readonly int minRadiusSizeInPixels;
        /// <summary>
        /// When true, the temporary elements go to the manager's collection and show on every map;
        /// otherwise they go only to the pressed map control.
        /// </summary>
        private readonly bool asGlobalElement;
        /// <summary>
        /// null follows FeatureEditingSettings.ShowMeasurement, while true or false overrides that
        /// setting.
        /// </summary>
        private readonly bool? overrideShowMeasurement;
        private readonly bool forceCircle;

        /// <summary>
        /// Receives the centre in the manager's spatial reference and both radii in map units,
        /// after they pass the minimum size test in OnMouseUp.
        /// </summary>
        protected abstract void ellipseFinished(MapControl mapControl, DPoint Center, double RadiusX, double RadiusY);

        // ---------------------------------------------------------------------

        protected BaseEllipseTool(MapViewerManager _main, string name, Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem,
            bool asGlobalElement, int minRadiusSizeInPixels,
            SnappingOption allowVertexSnap, SnappingOption allowEdgeSnap, SnappingOption allowHelpLineSnap, Symbology ellipseElementSymbology,
            bool forceCircle, bool? overrideShowMeasurement,
            params string[] requiredExtensions) :
            base(_main, name, icon, arrangeable, _button, _menuItem, false, requiredExtensions)
        {
            this.minRadiusSizeInPixels = minRadiusSizeInPixels;
            this.asGlobalElement = asGlobalElement;
            this.overrideShowMeasurement = overrideShowMeasurement;
            this.forceCircle = forceCircle;

            this.allowVertexSnap = allowVertexSnap;
            this.allowEdgeSnap = allowEdgeSnap;
            this.allowHelpLineSnap = allowHelpLineSnap;
            this.Snapping = this.allowVertexSnap != SnappingOption.Never || this.allowEdgeSnap != SnappingOption.Never || this.allowHelpLineSnap != SnappingOption.Never;
            if (this.Snapping)
            {
                this.snapElementsHelper = new SnapElementsHelper(main);
            }

            // The element is named after the runtime type plus a localized word, and has no centre
            // until the first left press.
            this.ellipseElement = new EllipseElement(GetType() + " " + ResLibViewerStrings.Ellipse, null, 0, 0, ellipseElementSymbology);
            
            // Both labels start empty and unplaced; they get text and a position only during moves
            // while measurements are shown.
            this.labelElementRadiusX = new LabelElement("RadiusXText", string.Empty, null, main.FeatureEditingSettings.CombinedSketchSymbology);
            this.labelElementRadiusY = new LabelElement("RadiusYText", string.Empty, null, main.FeatureEditingSettings.CombinedSketchSymbology);
        }

        // ---------------------------------------------------------------------

        protected override void ActivateInternal()
        {
            base.ActivateInternal();
            if (this.Snapping)
            {
                // Snap target elements exist only while the tool is active; DeactivateInternal
                // removes them again.
                snapElementsHelper.AddElements();
            }
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();
            if (this.Snapping)
            {
                snapElementsHelper.RemoveElements();
            }
            // Redraws the graphics on all maps once the tool is turned off.
            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseDown(mapControl, e);

            if (e.Button == MouseButtons.Left)
            {
                var tmp = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                DVector2 snapPoint;
                // Snapping is tested against the active or first linked map control, not
                // necessarily the pressed one; the help-line option is passed for two parameters.
                if (this.Snapping && SnapPosition(this.main.GetActiveOrFirstLinkedMapControl(), tmp, this.allowVertexSnap, this.allowEdgeSnap, this.allowHelpLineSnap, this.allowHelpLineSnap, true, this.snapElementsHelper, out snapPoint))
                {
                    tmp = snapPoint;
                }

                this.ellipseElement.Center = new DPoint(tmp, main.SpatialReference);
                // Resetting the radii means a press and release without any move leaves 0, which
                // fails the strict size test in OnMouseUp.
                this.ellipseElement.RadiusX = 0d;
                this.ellipseElement.RadiusY = 0d;
                
                // The collection chosen here must match the one OnMouseUp removes from; both read
                // the same readonly flag.
                if (this.asGlobalElement)
                {
                    this.main.GraphicElements.Add(this.ellipseElement);
                    this.main.GraphicElements.Add(this.labelElementRadiusX);
                    this.main.GraphicElements.Add(this.labelElementRadiusY);
                }
                else
                {
                    mapControl.GraphicElements.Add(this.ellipseElement);
                    mapControl.GraphicElements.Add(this.labelElementRadiusX);
                    mapControl.GraphicElements.Add(this.labelElementRadiusY);
                }
            }
        }

        /// <summary>
        /// While the left button is held, the radii follow the (snapped) mouse from the pressed centre; forceCircle
        /// takes the larger for both. The radii are shown beside the ellipse when measurements are shown.
        /// </summary>
        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            // Hover and other buttons are ignored, as are moves before the first press has set a
            // centre.
            if (e.Button != MouseButtons.Left || this.ellipseElement.Center == null)
                return;
            var pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            if (this.Snapping && SnapPosition(this.main.GetActiveOrFirstLinkedMapControl(), pos, this.allowVertexSnap, this.allowEdgeSnap, this.allowHelpLineSnap, this.allowHelpLineSnap, true, this.snapElementsHelper, out DVector2 snapPoint))
                pos = snapPoint;
            var center = this.ellipseElement.Center.Vec2;
            // For example, centre (100, 50) and mouse (130, 10) give radiusX 30 and radiusY 40;
            // with forceCircle both become 40.
            double radiusX = Math.Abs(pos.X - center.X), radiusY = Math.Abs(pos.Y - center.Y);
            if (this.forceCircle)
                radiusX = radiusY = Math.Max(radiusX, radiusY);
            this.ellipseElement.RadiusX = radiusX;
            this.ellipseElement.RadiusY = radiusY;
            if (this.overrideShowMeasurement == true || (this.overrideShowMeasurement == null && main.FeatureEditingSettings.ShowMeasurement))
            {
                var unit = main.FeatureEditingSettings.LengthUnit;
                // The X label shows the measured length of a line from the centre to the right end
                // of the ellipse, in LengthUnit, and sits at that end point.
                this.labelElementRadiusX.Text = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GetMetricLengthString(new DPolyline(new DLine(new List<DVector3> { new(center, 0), new(center.X + radiusX, center.Y, 0) }, main.SpatialReference, false)), unit);
                this.labelElementRadiusX.point = new DPoint(new DVector2(center.X + radiusX, center.Y), main.SpatialReference);
                // The Y label measures from the centre straight up to the top of the ellipse and
                // is placed there.
                this.labelElementRadiusY.Text = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GetMetricLengthString(new DPolyline(new DLine(new List<DVector3> { new(center, 0), new(center.X, center.Y + radiusY, 0) }, main.SpatialReference, false)), unit);
                this.labelElementRadiusY.point = new DPoint(new DVector2(center.X, center.Y + radiusY), main.SpatialReference);
            }
            // All maps are redrawn even when the elements live on only one map control.
            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseUp(mapControl, e);

            if (e.Button == MouseButtons.Left)
            {
                // Removes from the same collection OnMouseDown added to; only that collection's
                // maps are redrawn.
                if (this.asGlobalElement)
                {
                    this.main.GraphicElements.Remove(this.ellipseElement);
                    this.main.GraphicElements.Remove(this.labelElementRadiusX);
                    this.main.GraphicElements.Remove(this.labelElementRadiusY);
                    this.main.RefreshMaps(MapRefresh.Graphics);
                }
                else
                {
                    mapControl.GraphicElements.Remove(this.ellipseElement);
                    mapControl.GraphicElements.Remove(this.labelElementRadiusX);
                    mapControl.GraphicElements.Remove(this.labelElementRadiusY);
                    mapControl.RefreshMap(MapRefresh.Graphics);
                }

                // Strict test per axis in map units: with minRadiusSizeInPixels 5 and a cell size
                // of 2, each radius must exceed 10. Even a minimum of 0 rejects a click without a
                // drag.
                if ((this.ellipseElement.RadiusX > minRadiusSizeInPixels * mapControl.MapInfo.CellSize.X) &&
                    (this.ellipseElement.RadiusY > minRadiusSizeInPixels * mapControl.MapInfo.CellSize.Y))
                {
                    ellipseFinished(mapControl, this.ellipseElement.Center, this.ellipseElement.RadiusX, this.ellipseElement.RadiusY);
                }
            }
        }
      
        public override Cursor MapCursor
        {
            get { return Cursors.Cross; }
        }
    }
}
