/*
 * Sketches a rectangle as a multipolygon. The first two sketch steps fix one edge, and while the
 * next position is chosen the two opposite corners are computed from it, so the preview is always
 * a rectangle. A sketched geometry that is a DMultiPolygon is passed with the current sketch mode
 * to OnRectangleFinished.
 */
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
            // With the edge fixed, the two computed corners are added only to draw the preview.
            // They are then removed, so the sketch keeps just the two edge steps.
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
        /// Adds the two far corners over the edge from the first to the second step: that edge is
        /// moved sideways by the distance of the step's position from it, measured along the edge's
        /// normal. Each new corner keeps the height of the corner it was moved from.
        /// </summary>
        private void addRectanglePoints(SketchStep step)
        {
            DVector3 first = this.sketch[0].BestSnapPosition;
            DVector3 second = this.sketch[1].BestSnapPosition;
            DVector2 edge = second.getVec2() - first.getVec2();
            DVector2 normal = DVector2.Normalize(new DVector2(-edge.Y, edge.X));
            // Example: first (0, 0), second (4, 0), mouse (10, 3) give edge (4, 0), normal (0, 1)
            // and dot 3. The offset is (0, 3), so the corners become (4, 3) and (0, 3).
            DVector2 offset = normal * DVector2.Dot(step.BestSnapPosition.getVec2() - second.getVec2(), normal);
            this.sketch.AddStep(new SketchStep(new DVector3(second.getVec2() + offset, second.Z), step.SketchSource));
            this.sketch.AddStep(new SketchStep(new DVector3(first.getVec2() + offset, first.Z), step.SketchSource));
        }

        /// <summary>
        /// Tracing along existing geometry is switched off for this tool.
        /// </summary>
        protected override bool isTracingAllowed { get { return false; } }

        /// <summary>
        /// Adding constraints does nothing here.
        /// </summary>
        protected override void OnAddConstraint(MapControl mapControl) { }

        protected override void GeometrySketched(DGeometry geometry)
        {
            // Sketched geometries of other types are ignored.
            if (geometry is DMultiPolygon)
            {
                var poly = geometry as DMultiPolygon;

                this.OnRectangleFinished(poly, this.CurrentMode);
            }
        }
    }
}
