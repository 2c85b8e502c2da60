/*
 * Shows the vertices of one part of a geometry in a grid, lets the user edit coordinates or delete
 * parts, and mirrors the sketch on the map as graphic elements. The constructor wraps the geometry
 * in a builder, binds an ID/X/Y(/Z) DataTable to the grid and registers four shape elements with
 * the map manager. Picking a list entry drives SetSelectedPart, which refills the table, the
 * vertex element and the count label from the builder; cell edits write back into the builder and
 * rebuild the elements. The list order built by RefreshPartList is shared with GetSelPart,
 * GetSelPartPointCount and OnMouseDown, which must all walk parts the same way. OK builds the
 * result from the builder; closing removes the elements from the map.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Collections.Immutable;
using global::System.ComponentModel;
using global::System.Data;
using global::System.Linq;
using global::System.Windows.Forms;
using global::QUARONEX.LibViewer.GraphicElements;
using global::QUARONEX.LibViewer.MapTools;
using global::QUARONEX.LibGo.Helpers;
using global::QUARONEX.LibGo.Raster;
using global::QUARONEX.LibGo.Vector;
using global::QUARONEX.LibGo.Vector.Helpers;
using global::QUARONEX.LibGo.WinForms;
using global::QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms
{
    public partial class CoordinatesForm : Form
    {
        /// <summary>
        /// Map manager whose GraphicElements list receives the sketch elements and which is
        /// refreshed and zoomed from this form.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Builder holding every edit; all displayed geometry is rebuilt from it, never from the
        /// grid directly.
        /// </summary>
        private readonly DGeometryBuilder editedGeometry;
        /// <summary>
        /// Whole built geometry; OnMouseDown hit-tests against it and SetVertexCount reads its
        /// total point count.
        /// </summary>
        private readonly ShapeElement editedGeometryElement;
        /// <summary>
        /// Filled only when the built geometry is a DMultiPolygon, otherwise null.
        /// </summary>
        private readonly ShapeElement resultingFillElement;
        /// <summary>
        /// Vertices of the selected list entry only.
        /// </summary>
        private readonly ShapeElement verticesElement;
        /// <summary>
        /// Set by cell edits and part deletion; OK produces ResultGeometry only when this is true
        /// and otherwise closes with Cancel.
        /// </summary>
        private bool changed;
        private ShapeElement selectedPoints;
        /// <summary>
        /// Assigned only by OK after changes; remains null when the dialog is cancelled or closed
        /// unchanged.
        /// </summary>
        public DGeometry ResultGeometry;
        private readonly bool editable;

        /// <summary>
        /// Throws NotSupportedException for a DGeometryCollection; the check comes before any
        /// element is added to the map, so a rejected geometry leaves GraphicElements untouched.
        /// </summary>
        public CoordinatesForm(MapViewerManager main, DGeometry geometry, bool editable = true, string title = null)
        {
            InitializeComponent();

            this.FixDpiScalingIssues();

            if (geometry is DGeometryCollection)
                throw new NotSupportedException("GeometryCollection not supported");

            this.main = main;
            this.editedGeometry = geometry.CreateBuilder();
            this.editable = editable;

            if (!string.IsNullOrWhiteSpace(title))
                this.Text = title;

            // Columns are read by position elsewhere (1 = X, 2 = Y, 3 = Z), so their order must
            // stay fixed; ID is read-only and X/Y/Z reject nulls.
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns[0].ReadOnly = true;
            table.Columns.Add("X", typeof(double));
            table.Columns[1].AllowDBNull = false;
            table.Columns.Add("Y", typeof(double));
            table.Columns[2].AllowDBNull = false;

            // Z is present only for Z-aware builders; every read of column 3 is guarded by the
            // same IsZAware check.
            if (this.editedGeometry.IsZAware)
            {
                table.Columns.Add("Z", typeof(double));
                table.Columns[3].AllowDBNull = false;
            }

            this.dataGridView1.DataSource = table;

            //auto size columns
            foreach (DataGridViewColumn col in this.dataGridView1.Columns)
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // Sorting is disabled because CellEndEdit and OnMouseDown treat the grid row index as
            // the vertex index within the part, and a re-sorted view would break that mapping.
            this.dataGridView1.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
            this.dataGridView1.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
            this.dataGridView1.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;
            if (this.editedGeometry.IsZAware)
                this.dataGridView1.Columns[3].SortMode = DataGridViewColumnSortMode.NotSortable;

            // All four elements are removed again in OnFormClosed.
            this.editedGeometryElement = new ShapeElement("EditSketch", null, main.FeatureEditingSettings.SketchLineSymbology);
            this.resultingFillElement = new ShapeElement("EditSketch Polygon", null, main.FeatureEditingSettings.SketchFillSymbology);
            this.verticesElement = new ShapeElement("Vertices", null, main.FeatureEditingSettings.VertexSymbology);
            this.selectedPoints = new ShapeElement("Selected Coordinates", null, main.FeatureEditingSettings.DeleteVertexSymbology);

            this.main.GraphicElements.Add(this.resultingFillElement);
            this.main.GraphicElements.Add(this.editedGeometryElement);
            this.main.GraphicElements.Add(this.verticesElement);
            this.main.GraphicElements.Add(this.selectedPoints);

            // Elements are built before the part list because RefreshPartList ends in
            // SetVertexCount, which reads the built geometry's PointCount.
            this.SetGeometryElements();
            this.RefreshPartList();
            this.main.RefreshMaps(MapRefresh.Graphics);

            // Read-only mode hides OK and Cancel, allows only programmatic grid edits and drops
            // the context menu, so parts cannot be deleted; map highlighting and zooming still
            // work.
            if (!this.editable)
            {
                this.button_cancel.Visible = this.button_OK.Visible = false;
                this.dataGridView1.EditMode = DataGridViewEditMode.EditProgrammatically;
                this.listBox1.ContextMenuStrip = null;
            }

            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        /// <summary>
        /// The format receives the selected entry's text, that entry's point count and the whole
        /// geometry's point count, for example ("  Inner Ring 1", 4, 13); a count of 0 blanks the
        /// label.
        /// </summary>
        private void SetVertexCount()
        {
            var ptCount = GetSelPartPointCount(listBox1.SelectedIndex);
            if (ptCount == 0)
                this.label_VertexCount.Text = string.Empty;
            else
                this.label_VertexCount.Text = string.Format(ResLibViewerStrings._01Of2Vertices, listBox1.Text, ptCount, this.editedGeometryElement.geometry.PointCount);
        }

        /// <summary>
        /// The fill is reset first so a geometry that is not a DMultiPolygon never keeps a stale
        /// fill from an earlier build.
        /// </summary>
        private void SetGeometryElements()
        {
            this.editedGeometryElement.geometry = this.editedGeometry.BuildGeometry();
            this.resultingFillElement.geometry = null;

            if (this.editedGeometryElement.geometry is DMultiPolygon)
                this.resultingFillElement.geometry = this.editedGeometryElement.geometry.GetValid();
        }

        /// <summary>
        /// Builds one entry per part: each polygon is followed by its inner rings, so two polygons,
        /// the first with two inner rings, give Polygon 1, Inner Ring 1, Inner Ring 2, Polygon 2 at
        /// indexes 0 to 3.
        /// </summary>
        private void RefreshPartList()
        {
            this.main.SuspendDrawing();
            try
            {
                this.listBox1.Items.Clear();
                // Map drawing is suspended while the list is rebuilt and the grid refilled.
                this.listBox1.SelectedIndex = -1;

                if (this.editedGeometry is DPolylineBuilder line)
                {
                    var i = 1;
                    foreach (DLineBuilder l in line.Lines)
                        this.listBox1.Items.Add($"{ResLibViewerStrings.Line} {i++}");
                }
                else if (this.editedGeometry is DMultiPolygonBuilder polygons)
                {
                    var i = 1;
                    foreach (DSinglePolygonBuilder p in polygons.Polygons)
                    {
                        this.listBox1.Items.Add($"{ResLibViewerStrings.Polygon} {i++}");
                        var j = 1;
                        foreach (DRingBuilder r in p.InRings)
                            this.listBox1.Items.Add($"  {ResLibViewerStrings.Inner_Ring} {j++}");
                    }
                }
                else if (this.editedGeometry is DMultiPointBuilder)
                    this.listBox1.Items.Add(ResLibViewerStrings.Multi_Point);
                else if (this.editedGeometry is DSinglePolygonBuilder polygon)
                {
                    this.listBox1.Items.Add(ResLibViewerStrings.Polygon);
                    var j = 1;
                    foreach (DRingBuilder r in polygon.InRings)
                        this.listBox1.Items.Add($"  {ResLibViewerStrings.Inner_Ring} {j++}");
                }
                else if (this.editedGeometry is DLineBuilder)
                    this.listBox1.Items.Add(ResLibViewerStrings.Line);
                else if (this.editedGeometry is DPointBuilder)
                    this.listBox1.Items.Add(ResLibViewerStrings.Point);

                // Selecting the first entry raises SelectedIndexChanged, which fills the grid and
                // vertex element for that part.
                this.listBox1.SelectedIndex = 0;
            }
            finally
            {
                // Drawing resumes in finally so the map is not left suspended if filling the list
                // throws; the count label is updated afterwards.
                this.main.ResumeDrawing();
                SetVertexCount();
            }
        }

        /// <summary>
        /// Removes the four sketch elements and redraws so the sketch vanishes from the map with
        /// the dialog.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            this.main.GraphicElements.Remove(this.verticesElement);
            this.main.GraphicElements.Remove(this.selectedPoints);
            this.main.GraphicElements.Remove(this.editedGeometryElement);
            this.main.GraphicElements.Remove(this.resultingFillElement);
            this.main.RefreshMaps(MapRefresh.Graphics);

            var table = this.dataGridView1.DataSource as DataTable;
            // The grid is unbound before the table is cleared and disposed, so it no longer shows
            // a disposed table.
            this.dataGridView1.DataSource = null;
            if (table != null)
            {
                table.Clear();
                table.Dispose();
            }
        }

        /// <summary>
        /// Refreshes the grid, the vertex element and the count label for one list entry, in that
        /// order.
        /// </summary>
        private void SetSelectedPart(int selPart)
        {
            SetPartTable(selPart);
            SetPartVerticesElement(selPart);
            SetVertexCount();
        }

        /// <summary>
        /// Refills the table from the builder, with the vertex index as ID starting at 0; a point
        /// builder gives one row and an entry with no matching part leaves the table empty.
        /// </summary>
        private void SetPartTable(int selPart)
        {
            var table = (DataTable)this.dataGridView1.DataSource;
            table.Rows.Clear();

            //point
            if (this.editedGeometry is DPointBuilder pnt)
            {
                if (pnt.IsZAware)
                    table.Rows.Add(new object[] { 0, pnt.X, pnt.Y, pnt.Z });
                else
                    table.Rows.Add(new object[] { 0, pnt.X, pnt.Y });
            }
            else
            {
                var part = GetSelPart(selPart);
                if (part != null)
                {
                    int i = 0;
                    if (this.editedGeometry.IsZAware)
                    {
                        foreach (DVector3 p in part.EnumeratePositions3D())
                            table.Rows.Add(new object[] { i++, p.X, p.Y, p.Z });
                    }
                    else
                    {
                        foreach (var p in part.EnumeratePositions())
                            table.Rows.Add(new object[] { i++, p.X, p.Y });
                    }
                }
            }

            this.dataGridView1.Refresh();
        }

        /// <summary>
        /// The element is cleared first so an entry with no matching part shows no vertices.
        /// </summary>
        private void SetPartVerticesElement(int selPart)
        {
            this.verticesElement.geometry = null;
            if (this.editedGeometry is DPointBuilder pnt)
            {
                BaseEditTool.SetVertexElementGeometry(this.editedGeometry.BuildGeometry(), this.verticesElement, null, null, main.FeatureEditingSettings.LengthUnit, main.FeatureEditingSettings.AreaUnit);
            }
            else
            {
                var part = GetSelPart(selPart);
                if (part != null)
                    BaseEditTool.SetVertexElementGeometry(part.BuildGeometry(), this.verticesElement, null, null, main.FeatureEditingSettings.LengthUnit, main.FeatureEditingSettings.AreaUnit);
            }

            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            int selPart = this.listBox1.SelectedIndex;
            SetSelectedPart(selPart);
        }

        /// <summary>
        /// Maps a list index to its builder part by walking parts in the RefreshPartList order; a
        /// polygon entry stands for its exterior ring. With Polygon 1 having two inner rings, index
        /// 2 gives its second inner ring and index 3 gives Polygon 2's exterior. Polylines index
        /// Lines directly, any remaining DPointCollectionBuilder is its own single part, and
        /// unmatched indexes such as -1 for polygons give null.
        /// </summary>
        private DPointCollectionBuilder GetSelPart(int selPart)
        {
            var cnt = 0;

            if (this.editedGeometry is DMultiPolygonBuilder mp)
            {
                foreach (DSinglePolygonBuilder poly in mp.Polygons)
                {
                    if (cnt == selPart)
                        return poly.ExRing;
                    cnt++;

                    foreach (DRingBuilder ring in poly.InRings)
                    {
                        if (cnt == selPart)
                            return ring;
                        cnt++;
                    }
                }
            }
            else if (this.editedGeometry is DSinglePolygonBuilder sp)
            {
                if (cnt == selPart)
                    return sp.ExRing;
                cnt++;

                foreach (DRingBuilder ring in sp.InRings)
                {
                    if (cnt == selPart)
                        return ring;
                    cnt++;
                }
            }
            else if (this.editedGeometry is DPolylineBuilder pl)
            {
                return pl.Lines[selPart];
            }
            else if (this.editedGeometry is DPointCollectionBuilder pc)
            {
                return pc;
            }

            return null;
        }

        /// <summary>
        /// Same walk as GetSelPart, but a polygon entry counts its exterior plus all inner rings:
        /// an exterior of 5 with two inner rings of 4 reports 13, while each inner ring entry
        /// reports 4. Unmatched indexes give 0.
        /// </summary>
        private int GetSelPartPointCount(int selPart)
        {
            var cnt = 0;

            if (this.editedGeometry is DMultiPolygonBuilder mp)
            {
                foreach (DSinglePolygonBuilder poly in mp.Polygons)
                {
                    if (cnt == selPart)
                    {
                        return poly.ExRing.PointCount + poly.InRings.Sum(r => r.PointCount);
                    }
                    cnt++;

                    foreach (DRingBuilder ring in poly.InRings)
                    {
                        if (cnt == selPart)
                            return ring.PointCount;
                        cnt++;
                    }
                }
            }
            else if (this.editedGeometry is DSinglePolygonBuilder sp)
            {
                if (cnt == selPart)
                    return sp.ExRing.PointCount + sp.InRings.Sum(r => r.PointCount);
                cnt++;

                foreach (DRingBuilder ring in sp.InRings)
                {
                    if (cnt == selPart)
                        return ring.PointCount;
                    cnt++;
                }
            }
            else if (this.editedGeometry is DPolylineBuilder pl)
            {
                return pl.Lines[selPart].PointCount;
            }
            else if (this.editedGeometry is DPointCollectionBuilder pc)
            {
                return pc.PointCount;
            }

            return 0;
        }

        /// <summary>
        /// Raised when a cell value cannot be committed, such as text that does not parse as a
        /// double or an empty value in a non-null column; the message is shown and the grid keeps
        /// the edit open.
        /// </summary>
        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBoxEx.Show(e.Exception.Message, ResLibViewerStrings.Error, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
        }

        /// <summary>
        /// Copies the edited row back into the selected part, reading X, Y and Z by column position
        /// from the bound table row with the same index.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var selPart = this.listBox1.SelectedIndex;
            var table = this.dataGridView1.DataSource as DataTable;
            try
            {
                //point
                if (this.editedGeometry is DPointBuilder pnt)
                {
                    pnt.X = (double)table.Rows[0][1];
                    pnt.Y = (double)table.Rows[0][2];
                    if (this.editedGeometry.IsZAware)
                        pnt.Z = (double)table.Rows[0][3];
                }
                else
                {
                    DPointCollectionBuilder part = GetSelPart(selPart);

                    //make sure that a ring is closed
                    if (part is DRingBuilder)
                    {
                        // Rings keep their first and last vertex equal: in a five-point ring,
                        // editing row 0 also updates row 4 and editing row 4 updates row 0, while
                        // rows 1 to 3 have no partner.
                        var otherRow = e.RowIndex;
                        if (e.RowIndex == 0)
                            otherRow = part.PointCount - 1;
                        if (e.RowIndex == part.PointCount - 1)
                            otherRow = 0;

                        // The edited vertex is written first, then its partner copies the
                        // builder's stored position so both rows hold identical values.
                        part.SetPosition(e.RowIndex, (double)table.Rows[e.RowIndex][1], (double)table.Rows[e.RowIndex][2]);
                        if (otherRow != e.RowIndex)
                        {
                            part.SetPosition(otherRow, part.GetPosition(e.RowIndex));
                            table.Rows[otherRow][1] = table.Rows[e.RowIndex][1];
                            table.Rows[otherRow][2] = table.Rows[e.RowIndex][2];
                        }

                        if (this.editedGeometry.IsZAware)
                        {
                            part.SetHeight(e.RowIndex, (double)table.Rows[e.RowIndex][3]);
                            if (otherRow != e.RowIndex)
                            {
                                part.SetHeight(otherRow, part.GetHeight(e.RowIndex));
                                table.Rows[otherRow][3] = table.Rows[e.RowIndex][3];
                            }
                        }
                    }
                    else
                    {
                        part.SetPosition(e.RowIndex, (double)table.Rows[e.RowIndex][1], (double)table.Rows[e.RowIndex][2]);

                        if (this.editedGeometry.IsZAware)
                            part.SetHeight(e.RowIndex, (double)table.Rows[e.RowIndex][3]);
                    }
                }
            }
            catch (Exception error)
            {
                // A failed write is logged and the part is reloaded from the builder, so the grid
                // shows what the builder actually holds.
                GlobalLog.LogError(error);
                SetSelectedPart(selPart);
            }

            this.dataGridView1.Refresh();
            // Called directly so the highlighted points follow the new coordinates of the selected
            // rows.
            dataGridView1_SelectionChanged(null, null);

            this.changed = true;
            // The sketch and vertex elements are rebuilt from the updated builder.
            SetGeometryElements();
            SetPartVerticesElement(selPart);
        }

        /// <summary>
        /// With changes, the built geometry is passed through GetValid and converted back to the
        /// builder's GeoType before being returned; a null build is returned as null. Without
        /// changes the dialog closes as Cancel.
        /// </summary>
        private void button_OK_Click(object sender, EventArgs e)
        {
            if (this.changed)
            {
                var newGeo = this.editedGeometry.BuildGeometry();
                if (newGeo != null)
                    newGeo = DGeometry.ToGeometryType(this.editedGeometry.GeoType, newGeo.GetValid(), true, true);
                this.ResultGeometry = newGeo;
                DialogResult = DialogResult.OK;
            }
            else
                DialogResult = DialogResult.Cancel;

            this.Close();
        }

        /// <summary>
        /// Only double-clicks on the ID column of a data row zoom, to that row's X/Y; header clicks
        /// have RowIndex -1.
        /// </summary>
        private void dataGridView1_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != 0)
                return;

            main.ZoomTo(new DVector2((double)this.dataGridView1.Rows[e.RowIndex].Cells[1].Value, (double)this.dataGridView1.Rows[e.RowIndex].Cells[2].Value));
        }

        /// <summary>
        /// Highlights the X/Y of every selected row as a multipoint in the map's spatial reference;
        /// Z is not used, and an empty selection clears the highlight.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            if (this.dataGridView1.SelectedRows.Count == 0)
                this.selectedPoints.geometry = null;
            else
            {
                var pts = new List<DVector2>();
                foreach (DataGridViewRow row in this.dataGridView1.SelectedRows)
                    pts.Add(new DVector2((double)row.Cells[1].Value, (double)row.Cells[2].Value));
                this.selectedPoints.geometry = new DMultiPoint(pts.ToImmutableArray(), main.SpatialReference);
            }
            main.RefreshMaps(MapRefresh.Graphics);
        }

        /// <summary>
        /// Zooms to the selected part's built geometry, or to the point itself for a point builder.
        /// </summary>
        private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            int selPart = this.listBox1.SelectedIndex;

            if (this.editedGeometry is DPointBuilder pnt)
            {
                main.ZoomTo(pnt.BuildGeometry());
            }
            else
            {
                var part = GetSelPart(selPart);
                if (part != null)
                    main.ZoomTo(part.BuildGeometry());
            }
        }

        /// <summary>
        /// Removes the selected list entry from the builder, then rebuilds the elements and the
        /// list.
        /// </summary>
        private void deletePartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var selPart = this.listBox1.SelectedIndex;

            bool lastExRing = false;

            //multipolygon, check if last exRing
            if (this.editedGeometry is DMultiPolygonBuilder mp)
            {
                // Parts are compared by reference, so this matches only the exterior ring object
                // of the sole polygon.
                var part = GetSelPart(selPart);
                if (mp.Polygons.Count == 1 && part == mp.Polygons[0].ExRing)
                    lastExRing = true;
            }
            else if (this.editedGeometry is DSinglePolygonBuilder sp)
            {
                var part = GetSelPart(selPart);
                if (part == sp.ExRing)
                    lastExRing = true;
            }

            // Fewer than two entries covers points, lines, multipoints and one-line polylines; an
            // exterior ring of a single polygon, or of the only polygon in a multipolygon, is also
            // kept. Example: one polygon with two inner rings has three entries, and deleting
            // index 0 is refused while index 1 is allowed.
            if (this.listBox1.Items.Count < 2 || lastExRing)
            {
                MessageBoxEx.Show(ResLibViewerStrings.CanNotRemovePart, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                return;
            }

            this.changed = true;
            if (this.editedGeometry is DPolylineBuilder pl)
            {
                // One list entry per line, so the list index is the Lines index.
                pl.Lines.RemoveAt(selPart);
            }
            else if (this.editedGeometry is DSinglePolygonBuilder sp)
            {
                var part = GetSelPart(selPart);
                if (part != null)
                {
                    // Only inner rings can reach this point, since the exterior was refused above.
                    foreach (DRingBuilder ring in sp.InRings)
                    {
                        if (part == ring)
                        {
                            sp.InRings.Remove(ring);
                            break;
                        }
                    }
                }
            }
            else if (this.editedGeometry is DMultiPolygonBuilder mpb)
            {
                var part = GetSelPart(selPart);
                if (part != null)
                {
                    foreach (DSinglePolygonBuilder poly in mpb.Polygons)
                    {
                        if (part == poly.ExRing)
                        {
                            // Removing an exterior drops the whole polygon with its inner rings;
                            // break leaves the loop right after the removal.
                            mpb.Polygons.Remove(poly);
                            break;
                        }

                        foreach (DRingBuilder ring in poly.InRings)
                        {
                            if (part == ring)
                            {
                                poly.InRings.Remove(ring);
                                break;
                            }
                        }
                    }
                }
            }

            SetGeometryElements();
            // Rebuilding the list selects entry 0, so the grid then shows the first part.
            RefreshPartList();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Acts on right-clicks only: finds the sketch segment or vertex near the clicked map point
        /// and selects the matching list entry and grid row. The tolerance scales the pixel snap
        /// distance by MinCellSize, e.g. 0.5 × 10 = 5.
        /// </summary>
        public void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.dataGridView1.ClearSelection();

                var tol = mapControl.MapInfo.MinCellSize * main.FeatureEditingSettings.SnapDistPixel;
                DVector2 pnt = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                var line = this.editedGeometryElement.geometry as DLine;
                if (line != null)
                {
                    var seg = line.getNearestSegment(pnt, tol, out DVector2 hitPos, out _, out double dist);
                    if (seg.HasValue)
                    {
                        var k = seg.Value;
                        // When dist is above 0.5 the row after the segment's start index is
                        // chosen, e.g. segment 3 with dist 0.7 selects row 4.
                        if (dist > .5) k++;

                        // A line has a single list entry, so index 0 keeps its rows in the grid.
                        listBox1.SelectedIndex = 0;

                        // The selection is cleared again after the part switch so only the hit row
                        // stays selected, and the grid scrolls to it.
                        this.dataGridView1.ClearSelection();
                        this.dataGridView1.Rows[k].Selected = true;
                        this.dataGridView1.FirstDisplayedScrollingRowIndex = k;
                    }
                    return;
                }

                var pline = this.editedGeometryElement.geometry as DPolyline;
                if (pline != null)
                {
                    var seg = pline.getNearestSegment(pnt, tol, out DVector2 hitPos, out _, out double dist);
                    if (seg.HasValue)
                    {
                        var id = seg.Value;
                        if (dist > .5) id.segmentId++;
                        // For a polyline the hit line's index equals its list entry index.
                        listBox1.SelectedIndex = id.exteriorId;

                        this.dataGridView1.ClearSelection();
                        this.dataGridView1.Rows[id.segmentId].Selected = true;
                        this.dataGridView1.FirstDisplayedScrollingRowIndex = id.segmentId;
                    }
                    return;
                }

                var poly = this.editedGeometryElement.geometry as DSinglePolygon;
                if (poly != null)
                {
                    var seg = poly.getNearestSegment(pnt, tol, out DVector2 hitPos, out _, out double dist);
                    if (seg.HasValue)
                    {
                        var id = seg.Value;
                        if (dist > .5) id.segmentId++;

                        // Index 0 is the polygon entry and inner ring n sits at n + 1, matching
                        // the order RefreshPartList adds them.
                        var selPart = id.interiorId + 1;
                        listBox1.SelectedIndex = selPart;

                        this.dataGridView1.ClearSelection();
                        this.dataGridView1.Rows[id.segmentId].Selected = true;
                        this.dataGridView1.FirstDisplayedScrollingRowIndex = id.segmentId;
                    }
                    return;
                }

                var mpoly = this.editedGeometryElement.geometry as DMultiPolygon;
                if (mpoly != null)
                {
                    var seg = mpoly.getNearestSegment(pnt, tol, out DVector2 hitPos, out _, out double dist);
                    if (seg.HasValue)
                    {
                        var id = seg.Value;
                        if (dist > .5) id.segmentId++;

                        // Adds one entry per preceding polygon plus its inner rings, then the
                        // inner ring offset. Example: polygon 0 has two inner rings and the hit is
                        // polygon 1's inner ring 0, so selPart = 3 + 1 = 4.
                        var selPart = 0;
                        for (var i = 0; i < id.exteriorId; i++)
                            selPart += mpoly.Polygons[i].InRings.Length + 1;
                        if (id.interiorId >= 0)
                            selPart += id.interiorId + 1;

                        listBox1.SelectedIndex = selPart;

                        this.dataGridView1.ClearSelection();
                        this.dataGridView1.Rows[id.segmentId].Selected = true;
                        this.dataGridView1.FirstDisplayedScrollingRowIndex = id.segmentId;
                    }
                    return;
                }

                var mpoint = this.editedGeometryElement.geometry as DMultiPoint;
                if (mpoint != null)
                {
                    // A multipoint has one list entry, so the nearest vertex index is the row
                    // index directly.
                    var v = mpoint.getNearestVertex(pnt, tol, out _, out _);
                    if (v.HasValue)
                        this.dataGridView1.Rows[v.Value].Selected = true;
                    return;
                }

                var node = this.editedGeometryElement.geometry as DPoint;
                // A point has one row, selected only when the click lies within the tolerance.
                if (node != null && node.HitTest(pnt, tol))
                    this.dataGridView1.Rows[0].Selected = true;
            }
        }
    }
}
