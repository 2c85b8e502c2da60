/*
 * Measures a polyline or polygon sketched on the map and keeps a measurement window in step with
 * it. Activating the tool opens or reshows the window, and closing the window deactivates the
 * tool, which clears both the live sketch and a saved copy of the last finished sketch. Each
 * rebuild of the shape elements reads the live sketch if it has steps, otherwise the saved copy.
 * It builds a flat display geometry plus a separate 3D geometry, then passes a measure geometry
 * and an azimuth line to the window. Point heights come from the elevation lookups when they
 * succeed, otherwise from the default editing height.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System.Collections.Immutable;
using System.Resources;

namespace QUARONEX.LibViewer.MapTools
{
    public class MeasureTool : BaseSketchTool
    {
        /// <summary>
        /// Created from the embedded cursor resource on the first read of MapCursor and reused
        /// afterwards.
        /// </summary>
        private Cursor? mapCursor;

        /// <summary>
        /// Null while no window is open; updateShapeElement only passes measurements to the window
        /// while this is set.
        /// </summary>
        private MeasureForm? measure_Form;
        
        public MapViewerManager Main
        {
            get
            {
                return main;
            }
        }

        /// <summary>
        /// Keeps the steps of the last finished sketch so its measurement stays shown after the
        /// live sketch is cleared; it is emptied as soon as a new sketch has steps.
        /// </summary>
        private readonly SketchStepManager lastSketchManager;

        public readonly bool ShowAzimuthAsDip;

        //---------------------------------------------------

        public void SetShapeType(GeometryType newType)
        {
            UpdateShapeType(newType, true, true, true);
        }

        /// <summary>
        /// Always true, so GetPointHeight always tries the elevation lookups before falling back.
        /// </summary>
        public override bool SetHeightsToDem
        {
            get
            {
                return true;
            }
        }

        //---------------------------------------------------

        public MeasureTool(MapViewerManager _main, bool arrangeable, ToolStripItem? _button, ToolStripMenuItem? _menuItem, SnappingOption allowVertexSnap, SnappingOption allowEdgeSnap, SnappingOption allowHelpLineSnap, bool showAzimuthAsDip = false)
            : base(_main, ResLibViewerStrings.measure, ResLibViewerImages.Measure, arrangeable, _button, _menuItem, true, GeometryType.Polyline, true, true, true, allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, false)
        {
            // Both elements carry a 3D geometry next to their flat display geometry;
            // updateShapeElement fills both.
            lineElement.UseSeparateGeometry3D = true;
            polyElement.UseSeparateGeometry3D = true;
            ShowAzimuthAsDip = showAzimuthAsDip;
            lastSketchManager = new SketchStepManager();
        }

        protected override void ActivateInternal()
        {
            base.ActivateInternal();

            // A window the user closed is disposed and must be recreated; a window that still
            // exists is just shown again.
            if (measure_Form == null || measure_Form.IsDisposed)
            {
                measure_Form = new MeasureForm(this);
                measure_Form.ShowOnTopOf(main.Form);
            }
            else
            {
                measure_Form.Show();
            }
        }
        /// <summary>
        /// Called by the window when it closes; the null check makes a second call do nothing.
        /// </summary>
        public void OnFormClosing()
        {
            if (measure_Form != null)
            {
                // The field is cleared before Deactivate, so the Reset run by DeactivateInternal
                // rebuilds the graphics without writing to the closing window.
                measure_Form = null;
                Deactivate();
            }
        }
        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();
            // Clears the live sketch and the saved copy, so the next activation starts with
            // nothing measured.
            Reset();
        }

        //---------------------------------------------------

        public override double GetPointHeight(DVector2 pos)
        {
            if (SetHeightsToDem)
            {

                // With a map control, the approximate lookup uses that control's map info; without
                // one, the plain lookup is used; a failed lookup in either case falls through to
                // the default height.
                MapControl? mapControl = main.GetActiveOrFirstLinkedMapControl();

                if (mapControl != null)
                {
                    if (main.TryGetApproxPointHeight(pos, mapControl.MapInfo, out double height))
                    {
                        return height;
                    }
                }
                else
                {
                    if (main.TryGetPointHeight(pos, out double height))
                    {
                        return height;
                    }
                }
            }

            return main.FeatureEditingSettings.DefaultHeight;
        }

        //---------------------------------------------------

        public override void AddPoint(DrawMapInfo mapInfo, SketchStep step)
        {
            // A new point switches the window back from measuring selected features, so
            // updateShapeElement passes the sketch's measurements to it again.
            if (measure_Form != null)
            {
                measure_Form.IsShowingMeasurementOfFeatureSelection = false;
            }

            base.AddPoint(mapInfo, step);
        }

        //---------------------------------------------------

        public void UpdateMeasureGeometry()
        {
            updateShapeElement();
        }

        protected override void updateShapeElement()
        {
            // Label and both elements are emptied on every rebuild, so a sketch with too few steps
            // leaves no stale shape on the map.
            labelElement.point = null;

            lineElement.ClearGeometry();
            polyElement.ClearGeometry();

            // While the window shows a measurement of selected features, only the cleared graphics
            // are refreshed and the window's values stay as they are.
            if (measure_Form is not null && !measure_Form.IsShowingMeasurementOfFeatureSelection)
            {
                DGeometry? geo = null;
                DLine? azimuthLine = null;

                SketchStepManager? sm;
                // The live sketch has priority; once it has a step, the saved copy from the
                // previous sketch is discarded.
                if (sketch.StepCount > 0)
                {
                    sm = sketch;
                    lastSketchManager.Clear();
                }
                else
                {
                    sm = lastSketchManager;
                }

                if (ShapeType == GeometryType.Polygon && sm.StepCount > 0)
                {
                    if (sm.StepCount > 1)
                    {
                        DLine? line3D = sm.ConstructLine(true, main.SpatialReference, SketchZAware);

                        if (line3D != null)
                        {
                            // The 3D line is kept for the separate geometry, and an adjusted copy
                            // in the same spatial reference is used for display and as the polygon
                            // outline.
                            DLine? line = line3D.CreateAdjustedLine(line3D.SpatRef, false);

                            lineElement.geometry = line;
                            lineElement.SeparateGeometry3D = line3D;
                            
                            DGeometry? polyGeo = null;

                            // Any exception while cleaning leaves polyGeo null, so the measure
                            // geometry falls back to the outline line.
                            try
                            {
                                // With fewer than four points no polygon is built, and the line is
                                // measured instead.
                                if (line is not null && line.PointCount >= 4)
                                {
                                    polyGeo = GeometryOperator.CleanGeometry(new DMultiPolygon(new DSinglePolygon(line.Points, main.SpatialReference)), true)?.GetPolygonComponents();
                                }
                            }
                            catch
                            {
                                
                            }

                            geo = polyGeo ?? line;

                            // The azimuth line is built without Z and with false as the first
                            // argument, unlike the line used for the outline.
                            azimuthLine = sm.ConstructLine(false, main.SpatialReference, false);

                            if (UseFilledPolygon)
                            {
                                polyElement.geometry = polyGeo;
                                polyElement.SeparateGeometry3D = null;
                            }
                        }
                        else
                        {
                            // If no line could be built, the steps are shown as a multipoint and
                            // no measure geometry is sent.
                            lineElement.geometry = lineElement.SeparateGeometry3D = sm.ConstructMultiPoint(main.SpatialReference, SketchZAware);
                        }
                    }
                    else
                    {
                        lineElement.geometry = lineElement.SeparateGeometry3D = sm.ConstructMultiPoint(main.SpatialReference, SketchZAware);
                    }
                }
                else if (ShapeType == GeometryType.Polyline && sm.StepCount > 0)
                {
                    if (sm.StepCount > 1)
                    {
                        DLine? line3D = sm.ConstructLine(false, main.SpatialReference, SketchZAware);
                        
                        if (line3D != null)
                        {
                            DLine line = line3D.CreateAdjustedLine(line3D.SpatRef, false);
                            lineElement.geometry = line;
                            azimuthLine = line;

                            // Three length modes: direct measures the 3D line; vertical measures
                            // one upright segment; otherwise the flat path is measured at a
                            // constant height. Example: vertex heights 10, 25 and 18 give a
                            // vertical segment from the height-10 vertex up to 25, which is 15
                            // long.
                            if (measure_Form.LengthDirect)
                            {
                                geo = new DPolyline(line3D);
                                lineElement.SeparateGeometry3D = line3D;
                            }
                            else if (measure_Form.LengthVertical)
                            {
                                // The first vertex whose Z equals the minimum height is taken as
                                // the lower end.
                                DVector3 p = line3D.AllPoints3D.FirstOrDefault(t => t.Z == line3D.MinHeight);
                                DVector2 v = p.getVec2();
                                DPolyline polyline = new(new DLine([p, new DVector3(v, line3D.MaxHeight)], main.SpatialReference, true));
                                geo = polyline;
                                lineElement.SeparateGeometry3D = polyline;
                            }
                            else
                            {
                                // Every flat vertex is lifted to the maximum height, so all Z
                                // values are equal and only horizontal distance counts.
                                double max = line3D.MaxHeight;
                                List<DVector3> vec3s = new(line.PointCount);
                                foreach (var v in line.Points)
                                {
                                    vec3s.Add(new(v, max));
                                }
                                DPolyline polyline = new(new DLine(vec3s.ToImmutableArray(), main.SpatialReference, true));
                                geo = polyline;
                                lineElement.SeparateGeometry3D = polyline;
                            }
                        }
                        else
                        {
                            lineElement.geometry = lineElement.SeparateGeometry3D = sm.ConstructMultiPoint(main.SpatialReference, SketchZAware);
                        }
                    }
                    else
                    {
                        lineElement.geometry = lineElement.SeparateGeometry3D = sm.ConstructMultiPoint(main.SpatialReference, SketchZAware);
                    }
                }

                // These are called even with null values, so the window clears its measurement
                // when there is no shape.
                measure_Form.SetAzimuthLine(azimuthLine);
                measure_Form.SetMeasureGeometry(geo);
            }
            
            RefreshGraphics();
        }

        public override void FinishSketch()
        {
            snapElementsHelper.ResetSnap();

            // For a multipoint shape, finishing only resets snapping and the sketch is kept.
            if (ShapeType != GeometryType.MultiPoint)
            {
                sketchSource = SketchSource.None;

                if (sketch.StepCount > 0)
                {
                    // The sources of all steps are combined with bitwise OR; the step-count guard
                    // matters because Aggregate throws on an empty sequence.
                    sketchSource = sketch.Steps.Select(s => s.SketchSource).Aggregate((a, b) => a | b);
                }

                lastSketchManager.Clear();
                // The finished steps move into the saved copy before the live sketch is cleared,
                // so the rebuild below still measures them.
                lastSketchManager.Steps.AddRange(sketch.Steps);

                sketch.Clear();

                ResetConstraint();

                updateShapeElement();
            }
        }

        //---------------------------------------------------

        public void Reset()
        {
            snapElementsHelper.ResetSnap();
            // Both the saved copy and the live sketch are cleared, so the rebuild sends null
            // geometries to an open window.
            lastSketchManager.Clear();
            sketch.Clear();
            ResetConstraint();
            updateShapeElement();
        }

        //---------------------------------------------------
        protected override void GeometrySketched(DGeometry geometry)
        {
            //Not used here
        }

        public override Cursor MapCursor
        {
            get
            {
                return mapCursor ??= new Cursor(new MemoryStream(ResLibViewerCursors.MeasureCursor));
            }
        }
    }
}
