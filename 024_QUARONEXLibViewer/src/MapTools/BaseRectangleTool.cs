using System.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using System.Windows.Forms;
using QUARONEX.LibViewer.GraphicElements;


namespace QUARONEX.LibViewer.MapTools
{
    public abstract partial class BaseRectangleTool : BaseSketchTool
    {
        protected DVector2 firstAxis;

        #region Event Handling

        protected abstract void OnRectangleFinished(DMultiPolygon poly, SketchToolMode mode);

        #endregion

        #region Constructor

        protected BaseRectangleTool(MapViewerManager _main, string name, Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem,
            SnappingOption allowVertexSnap, SnappingOption allowEdgeSnap, SnappingOption allowHelpLineSnap, bool? overrideShowMeasurement, params string[] requiredExtensions) :
            base(_main, name, icon, arrangeable, _button, _menuItem, false, GeometryType.MultiPolygon, false, false, true, allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, overrideShowMeasurement, requiredExtensions)
        {

        }

        #endregion

        protected override void AddTemporaryMouseMovePoint(DrawMapInfo mapInfo, SketchStep step)
        {
            // With two fixed steps the rectangle is built from them plus the cursor; the points it
            // adds are removed again so the preview never becomes a committed step.
            if (this.sketch.StepCount == 2)
            {
                addRectanglePoints(step);
                updateShapeElement();
                this.sketch.RemoveLastStep();
                this.sketch.RemoveLastStep();
            }
            else
            {
                base.AddTemporaryMouseMovePoint(mapInfo, step);
            }
        }

        /// <summary>
        /// Tracing is turned off for rectangles, and the empty OnAddConstraint adds no constraints.
        /// </summary>
        protected override bool isTracingAllowed { get { return false; } }

        protected override void OnAddConstraint(MapControl mapControl) { }

        protected override void GeometrySketched(DGeometry geometry)
        {
            // Only multipolygon results reach OnRectangleFinished; other geometry types are
            // ignored.
            if (geometry is DMultiPolygon)
            {
                var poly = geometry as DMultiPolygon;

                this.OnRectangleFinished(poly, this.CurrentMode);
            }
        }
    }
}
