/*
 * Sketches an elevation profile line from left clicks in 2D or ray hits in 3D. Vertices are stored
 * in mapPoints and mirrored into one sketch graphic element, and the profile form receives the
 * line's points. Activation opens the form and adds the sketch and snap elements; deactivation
 * closes the form and resets all sketch state. Mouse moves briefly add a rubber-band vertex at the
 * cursor. A double-click saves the vertices as a new polyline graphics layer. The started flag
 * marks a sketch in progress, so the first vertex after a finish or reset starts a new line.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using MapControl = QUARONEX.LibViewer.MapControl;

namespace QUARONEX.LibViewer.MapTools {
    public class ProfileTool : BaseTool {
        /// <summary>
        /// Set to null before Close in DeactivateInternal, so that OnFormClosing, when the form
        /// calls it, sees null and does not deactivate a second time.
        /// </summary>
        private ProfileForm form_Profile;

        /// <summary>
        /// In 2D each vertex gets its height from the manager; in 3D it takes the intersection
        /// point as it is.
        /// </summary>
        private readonly List<DVector3> mapPoints = new List<DVector3>();

        /// <summary>
        /// One element is reused for the whole life of the tool. Update only swaps its geometry
        /// between a line, a point and null.
        /// </summary>
        private readonly ShapeElement lineElement;

        private readonly SnapElementsHelper snapElementsHelper;

        bool started = false;

        public ProfileTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.CreateProfile, ResLibViewerImages.ElevationProfile, arrangeable,
                _button, _menuItem, true, "DEMProfile") {

            lineElement = new ShapeElement("ProfileLine", null, main.FeatureEditingSettings.CombinedSketchSymbology);
            snapElementsHelper = new SnapElementsHelper(_main);
        }

        public override Cursor MapCursor => Cursors.Cross;

        protected override void ActivateInternal() {
            base.ActivateInternal();
            this.form_Profile = new ProfileForm(this, main);
            // Called before the form is shown and before any vertices exist.
            main.ConfirmDemLayerSet();
            GuiHelpers.ShowOnTopOf(form_Profile, main.Form);
            main.GraphicElements.Add(lineElement);
            snapElementsHelper.AddElements();
        }

        protected override void DeactivateInternal() {
            // The reference is cleared before Close, which keeps the form's closing callback from
            // calling Deactivate again.
            if (form_Profile != null && !form_Profile.IsDisposed) {
                ProfileForm x = form_Profile;
                form_Profile = null;
                x.Close();
            }
            base.DeactivateInternal();
            // Clears the vertices, the sketch geometry and the started flag, so the next
            // activation begins empty.
            mapPoints.Clear();
            main.GraphicElements.Remove(lineElement);
            lineElement.geometry = null;
            started = false;
            snapElementsHelper.RemoveElements();
            RefreshGraphics();
        }

        /// <summary>
        /// Wird vom ProfileFrom beim schließen aufgerufen.
        /// </summary>
        public void OnFormClosing() {
            // When deactivation has already cleared the reference, this does nothing, which stops
            // the close and deactivate calls from bouncing back and forth.
            if (form_Profile != null) {
                form_Profile = null;
                Deactivate();
            }
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e) {
            base.OnMouseDown(mapControl, e);
            if (e.Button == MouseButtons.Left) {
                DVector2 point = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                SnapPosition(mapControl, point,
                    SnappingOption.Always, SnappingOption.Always,
                    SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed,
                    true, snapElementsHelper,
                    out DVector2 snapPos, null);

                // Heights come from the manager at the snapped 2D position; the point passed to
                // AddPoint already carries them.
                double height = main.GetPointHeight(snapPos, 0.0);

                AddPoint(mapControl.MapInfo, new DVector3(ref snapPos, height), SketchSource.Viewer2D);
            } else if (e.Button == MouseButtons.Right) {
                RemoveLastPoint();
            }
        }

        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e) {
            // Drawing stays suspended during the temporary update and resumes in finally even on
            // failure.
            this.main.SuspendDrawing();
            try {
                DVector2 point = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                SnapPosition(mapControl, point,
                    SnappingOption.Always, SnappingOption.Always,
                    SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed,
                    true, snapElementsHelper, out DVector2 snapPos, null);
                // Rubber band: a cursor vertex with height 0 is added, drawn, then removed, so
                // mapPoints holds only the clicked vertices. Two clicked points are drawn as three
                // and go back to two.
                if (started) {
                    double height = 0;
                    DVector3 tmp = new DVector3(ref snapPos, height);
                    mapPoints.Add(tmp);
                    Update(this.form_Profile.UpdateImmediately);
                    mapPoints.RemoveAt(mapPoints.Count - 1);
                }
            } finally {
                this.main.ResumeDrawing();
            }
        }

        public override void OnMouseDoubleClick(MapControl mapControl, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left && mapPoints.Count > 1) {
                // The second click of a double-click already added a vertex through OnMouseDown;
                // that duplicate is dropped before finishing. The Count > 1 guard needs at least
                // two vertices.
                mapPoints.RemoveAt(mapPoints.Count - 1);
                FinishAddingPoints(false);
            }
        }

        /// <summary>
        /// Wird von außen aufgerufen.
        /// </summary>
        public void AddPoint(DrawMapInfo mapInfo, DVector3 point, SketchSource sketchSource) {
            // The first vertex after a finish or reset clears whatever points remain.
            if (!started) {
                mapPoints.Clear();
                started = true;
            }
            mapPoints.Add(point);
            Update(true);
        }

        /// <summary>
        /// Wird von außen aufgerufen.
        /// </summary>
        public void RemoveLastPoint() {
            if (started && mapPoints.Count > 0) {
                mapPoints.RemoveAt(mapPoints.Count - 1);
                // Removing the only vertex ends the sketch, so the next AddPoint starts a new
                // line.
                if (mapPoints.Count == 0) {
                    started = false;
                }
                Update(true);
            }
        }

        /// <summary>
        /// The form argument decides whether the profile form is refreshed; the sketch element is
        /// always updated and repainted.
        /// </summary>
        private void Update(bool form) {
            // Two or more vertices make a line; one makes a point marker; none clears the
            // geometry. With fewer than two, the form receives an empty point list.
            if (mapPoints.Count > 1) {
                DLine geometry = new DLine(mapPoints, main.SpatialReference, true);
                lineElement.geometry = geometry;
                if (form_Profile != null && form) {
                    form_Profile.RefreshForm(geometry.Points);
                }
            } else {
                if (mapPoints.Count == 1) {
                    lineElement.geometry = new DPoint(mapPoints[0], main.SpatialReference);
                } else {
                    lineElement.geometry = null;
                }
                if (form_Profile != null && form) {
                    form_Profile.RefreshForm(ImmutableArray.Create<DVector2>());
                }
            }
            RefreshGraphics();
        }

        /// <summary>
        /// view3D is true only from the 3D double-click, which also switches the new layer on as a
        /// texture in the 3D viewer when an extension and session exist.
        /// </summary>
        public void FinishAddingPoints(bool view3D) {
            if (started && mapPoints.Count > 1) {
                string name = ResLibViewerStrings.Profileline;
                name = main.SuggestLayerName(name);
                // When no name is suggested, no layer is added, but the sketch is still reset
                // below.
                if (!string.IsNullOrEmpty(name)) {
                    PolylineLayer layer = new PolylineLayer(main, name,
                        new DPolyline(new DLine(mapPoints, main.SpatialReference, false)), main.GraphicsSymbology.LineSymbology.Create());
                    main.AddGraphicsLayers(layer);
                    if (view3D) {
                        main.View3dExtension?.Session?.Viewer.SetCheckedTexture(layer, true);
                    }
                }
            }
            // Resets even when nothing was saved, so a double-click with fewer than two vertices
            // also discards the sketch.
            started = false;
            lineElement.geometry = null;
            mapPoints.Clear();
        }

        protected void RefreshGraphics() {
            main.RefreshMaps(MapRefresh.Graphics);
        }

        public override void OnMainButtonDown(ViewerControl viewer, in DRay ray, in Point? mousePos) {
            // Only a hit from the ray intersection adds a vertex, and it uses the 3D intersection
            // point with its own height, not a DEM lookup.
            if (viewer.Session.UserInput.getObjectAt(IntersectMode.Normal, ray, out var isec) != null) {
                AddPoint(null, isec.isec, SketchSource.Viewer3D);
            }
        }

        public override void OnMainButtonDoubleClick(ViewerControl viewer) {
            FinishAddingPoints(true);
        }

        public override void OnSecondaryButtonUp(ViewerControl viewer) {
            RemoveLastPoint();
        }
    }
}
