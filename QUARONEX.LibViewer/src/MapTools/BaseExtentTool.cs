/*
 * Lets the user drag a rectangle on a map, or just click, and reports either the extent or the
 * clicked pixel to a subclass. A left press sets the start corner, snapped when any snap option is
 * enabled, and adds a rectangle element and an area label to the manager's or the pressed
 * control's graphic elements. Moves redraw the rectangle to the current corner, squared while Alt
 * is held by default. Release calls extentFinished when both sides reach the minimum size and
 * pointFinished otherwise, then removes the elements from both collections. active and dragging
 * are protected so subclasses can read whether a press is under way and whether it has moved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.Drawing.Vector;

namespace QUARONEX.LibViewer.MapTools
{
    public abstract class BaseExtentTool : BaseTool
    {
        private readonly bool Snapping;
        private readonly SnappingOption allowVertexSnap;
        private readonly SnappingOption allowEdgeSnap;
        private readonly SnappingOption allowHelpLineSnap;

        /// <summary>
        /// null follows FeatureEditingSettings.ShowMeasurement, while true or false overrides it.
        /// </summary>
        private bool? overrideShowMeasurement;
        /// <summary>
        /// Its geometry is null between drags and holds a DEnvelope while dragging; it is protected
        /// for subclasses.
        /// </summary>
        protected readonly ShapeElement rectangleElement;
        private readonly LabelElement labelElement;
        /// <summary>
        /// Clamped in the constructor to at least 2 pixels.
        /// </summary>
        private int minExtentSizeInPixels;

        private SnapElementsHelper snapElementsHelper;

        /// <summary>
        /// Set on a left press and cleared on the left release; moves while it is false are
        /// ignored.
        /// </summary>
        protected bool active = false;
        protected bool dragging = false;

        /// <summary>
        /// start is the pressed corner and tmp the latest corner; the size test on release uses
        /// tmp, after any squaring.
        /// </summary>
        private DVector2 start;
        private DVector2 tmp;

        protected abstract void extentFinished(MapControl mapControl, Extent extent);
        protected abstract void pointFinished(MapControl mapControl, int mouseX, int mouseY);

        /// <summary>
        /// Reads go through the virtual getter, so a subclass override replaces the value assigned
        /// in the constructor.
        /// </summary>
        protected virtual bool AsGlobalElement { get; }

        // ---------------------------------------------------------------------

        protected BaseExtentTool(MapViewerManager _main, string name, Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, 
            bool asGlobalElement, int minExtentSizeInPixels, 
            SnappingOption allowVertexSnap, SnappingOption allowEdgeSnap, SnappingOption allowHelpLineSnap, Symbology rectangleElementSymbology,
            bool? overrideShowMeasurement,
            bool alsoWorksIn3D,
            params string[] requiredExtensions) :
            base(_main, name, icon, arrangeable, _button, _menuItem, alsoWorksIn3D, requiredExtensions)
        {
            // Values below 2, such as 0 or 1, become 2.
            this.minExtentSizeInPixels = Math.Max(2, minExtentSizeInPixels);
            this.AsGlobalElement = asGlobalElement;
            this.overrideShowMeasurement = overrideShowMeasurement;

            this.allowVertexSnap = allowVertexSnap;
            this.allowEdgeSnap = allowEdgeSnap;
            this.allowHelpLineSnap = allowHelpLineSnap;
            this.Snapping = this.allowVertexSnap != SnappingOption.Never || this.allowEdgeSnap != SnappingOption.Never || this.allowHelpLineSnap != SnappingOption.Never;
            if (this.Snapping)
            {
                this.snapElementsHelper = new SnapElementsHelper(main);
            }

            this.rectangleElement = new ShapeElement(this.GetType() + " Rectangle", null, rectangleElementSymbology);
            
            this.labelElement = new LabelElement("Measurement Label", string.Empty, null, main.FeatureEditingSettings.CombinedSketchSymbology);
        }

        protected override void ActivateInternal()
        {
            base.ActivateInternal();
            if (this.Snapping)
            {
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
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.active = true;
                // Both corners start equal, so a release without moves has zero size and goes to
                // pointFinished.
                this.start = this.tmp = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                DVector2 snapPoint;
                // Unlike the ellipse tool, snapping here is tested against the pressed map
                // control.
                if (this.Snapping && SnapPosition(mapControl, this.start, this.allowVertexSnap, this.allowEdgeSnap, this.allowHelpLineSnap, this.allowHelpLineSnap, true, this.snapElementsHelper, out snapPoint))
                {
                    this.start = this.tmp = snapPoint;
                }

                // Clears what the previous drag left, so nothing is drawn until the first move.
                this.labelElement.point = null;
                this.rectangleElement.geometry = null;

                if (this.AsGlobalElement)
                {
                    this.main.GraphicElements.Add(this.rectangleElement);        
                    this.main.GraphicElements.Add(this.labelElement);         
                }
                else
                {
                    mapControl.GraphicElements.Add(this.rectangleElement);
                    mapControl.GraphicElements.Add(this.labelElement);
                }
            }
        }

        /// <summary>
        /// While the button is held, the rectangle follows the (snapped) mouse from the pressed corner; useSquare makes
        /// it a square. The area is shown beside it when measurements are shown.
        /// </summary>
        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            // The button is not checked here; any move after a left press counts as dragging.
            if (!this.active)
                return;
            this.dragging = true;
            this.tmp = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            if (this.Snapping && SnapPosition(mapControl, this.tmp, this.allowVertexSnap, this.allowEdgeSnap, this.allowHelpLineSnap, this.allowHelpLineSnap, true, this.snapElementsHelper, out DVector2 snapPoint))
                this.tmp = snapPoint;
            if (this.useSquare)
            {
                // For example, start (0, 0) and mouse (3, -5) give a side of 5, so tmp becomes (5,
                // -5): CopySign keeps the quadrant of the mouse.
                double side = Math.Max(Math.Abs(this.tmp.X - this.start.X), Math.Abs(this.tmp.Y - this.start.Y));
                this.tmp = new DVector2(this.start.X + Math.CopySign(side, this.tmp.X - this.start.X), this.start.Y + Math.CopySign(side, this.tmp.Y - this.start.Y));
            }
            // The envelope is built from the start corner and the current corner in the manager's
            // spatial reference.
            this.rectangleElement.geometry = new DEnvelope(new Extent(new[] { this.start, this.tmp }), main.SpatialReference);
            if (this.overrideShowMeasurement == true || (this.overrideShowMeasurement == null && main.FeatureEditingSettings.ShowMeasurement))
            {
                // The area is measured in AreaUnit and the label is placed at the moving corner.
                this.labelElement.Text = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GetMetricAreaString(this.rectangleElement.geometry, main.FeatureEditingSettings.AreaUnit);
                this.labelElement.point = new DPoint(this.tmp, main.SpatialReference);
            }
            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        /// <summary>
        /// By default the shape is a square only while Alt is held; subclasses may override this.
        /// </summary>
        protected virtual bool useSquare => CurrentKeyState.IsAltPressed();

        public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseUp(mapControl, e);

            if (this.active && e.Button == MouseButtons.Left)
            {
                // A rectangle exists only after a move. Each side is compared in map units with
                // >=, so with the minimum of 2 and a cell size of 0.5, both sides must be at least
                // 1.
                if ((this.rectangleElement.geometry != null) && (Math.Abs(this.tmp.X - this.start.X) >= minExtentSizeInPixels * mapControl.MapInfo.CellSize.X) && (Math.Abs(this.tmp.Y - this.start.Y) >= minExtentSizeInPixels * mapControl.MapInfo.CellSize.Y))
                {
                    this.extentFinished(mapControl, this.rectangleElement.geometry.Extent);
                }
                else
                {
                    // Receives the pixel coordinates of the release, not the snapped map position.
                    this.pointFinished(mapControl, e.X, e.Y);
                }
                this.labelElement.point = null;
                this.rectangleElement.geometry = null;

                // ---------------------

                this.main.GraphicElements.Remove(this.labelElement);
                // Both the manager's and the control's collections are cleared whatever
                // AsGlobalElement says, so the elements go from wherever the press put them.
                this.main.GraphicElements.Remove(this.rectangleElement);

                mapControl.GraphicElements.Remove(this.labelElement);
                mapControl.GraphicElements.Remove(this.rectangleElement);

                this.main.RefreshMaps(MapRefresh.Graphics);

                // The flags are reset only after the callbacks, so extentFinished and
                // pointFinished still see active true and whether a move happened.
                this.dragging = false;
                this.active = false;
            }
        }
      
        public override Cursor MapCursor
        {
            get { return Cursors.Cross; }
        }
    }
}
