/*
 * Collects pairs of raster file (pixel) coordinates and map coordinates for one raster layer,
 * shows them as grid rows and numbered map markers, and hands the resulting custom transformation
 * to the layer. Pairs arrive from the map tool, cell edits, the clipboard, XML, a feature layer, a
 * 1A file or the raster's GCPs. Each path changes the two parallel point lists in
 * CustomTransformationSettings and then calls ResetTransformation (rebuild grid and type list) or
 * UpdateTransformation (refresh values only). Grid row i and list index i always describe the same
 * pair, so deleting a row deletes its pair. The form adds two graphic elements to the map manager
 * when built and removes them on closing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using MetaData = QUARONEX.LibGo.Data.Raster.MetaData;

namespace QUARONEX.LibViewer.Forms
{
    public partial class GeoReferencingForm : Form, IGeoReferencingForm
    {
        private readonly MapViewerManager main;
        private readonly RasterLayer layer;
        /// <summary>
        /// Numbered small-cross markers, one per to-point; updateRows clears and rebuilds them, so
        /// index i matches grid row i.
        /// </summary>
        private readonly GroupElement mapPoints = new GroupElement("GeoReferencing Points");
        private readonly GeoReferencingTool geoReferencingTool;
        public CustomTransformationSettings CustomTransformationSettings { get; }
        /// <summary>
        /// Big cross on the to-point of the selected row; DrawSelectedPoint sets its geometry to
        /// null when no valid row is selected.
        /// </summary>
        private readonly ShapeElement selMapPoint;
        /// <summary>
        /// Localized item for each enum value. The combo box is filled with these same instances,
        /// so the reference comparisons in comboBox_transformationType_SelectedIndexChanged and the
        /// Items.Contains lookup in updateTransformationTypes match them.
        /// </summary>
        private readonly Dictionary<PointCoordTansformType, LocVal<PointCoordTansformType>> pointCoordTansformTypes = new Dictionary<PointCoordTansformType, LocVal<PointCoordTansformType>>();
        /// <summary>
        /// Kept in a field so that loadRows can detach and reattach the very same delegate around
        /// its Rows.Clear.
        /// </summary>
        private readonly DataGridViewRowsRemovedEventHandler dataGridViewRowsRemovedEventHandler;

        public GeoReferencingForm(RasterLayer layer)
        {
            // InitializeComponent must run first, since the lines below use the designer-created
            // grid, buttons and combo box.
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.main = layer.Main;
            this.layer = layer;
            this.selMapPoint = new ShapeElement("Selected Ref Point", null, main.ViewingSettings.BigCrossSymbology);
            this.CustomTransformationSettings = new CustomTransformationSettings();
            // The tool reports each drawn line through LineChanged. lineTool_LineChanged reads its
            // first point as the raster position and its second as the target map position.
            this.geoReferencingTool = new GeoReferencingTool(layer.Main, this.toolStripButton1, null, this);
            this.geoReferencingTool.LineChanged += lineTool_LineChanged;
            this.dataGridViewRowsRemovedEventHandler = dataGridView1_RowsRemoved;
            this.dataGridView1.RowsRemoved += dataGridViewRowsRemovedEventHandler;
            main.GraphicElements.Add(this.mapPoints);
            main.GraphicElements.Add(this.selMapPoint);
            // The 1A button is enabled when the layer has a file path for which has1Afile is true,
            // or when the full raster info carries GCPs; the click handler tries these two sources
            // in that order.
            toolStripButton_Load1ATransform.Enabled = (layer.FilePath != null && MetaData.A1Helpers.has1Afile(layer.FilePath)) || layer.RasterLevels.FullRasterInfo.Gcps != null;
            this.comboBox_transformationType.DisplayMember = "Name";
            this.comboBox_transformationType.ValueMember = "Value";
            foreach (LocVal<PointCoordTansformType> val in LocalizedEnums.Default.GetEnumLocalization<PointCoordTansformType>().GetLocVals())
            {
                pointCoordTansformTypes.Add(val.Value, val);
            }
            // Only Automatic is offered at first; updateTransformationTypes builds the full list
            // on the first reset, based on the number of pairs.
            comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.Automatic]);
            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cleanup happens on closing so that the final graphics-only refresh draws the map
            // without the markers.
            this.geoReferencingTool.Dispose();
            main.GraphicElements.Remove(this.mapPoints);
            main.GraphicElements.Remove(this.selMapPoint);
            main.RefreshMaps(MapRefresh.Graphics);
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Unsubscribed only after the base close, so the tool raises no further pairs into a
            // closed form.
            this.geoReferencingTool.LineChanged -= lineTool_LineChanged;
        }

        /// <summary>
        /// Replaces all pairs and the type with those of the given transformation. The selection is
        /// cleared first so that updateTransformationTypes finds no earlier choice to restore.
        /// Otherwise an earlier choice that is no longer offered would fall back to Automatic and
        /// overwrite the type just loaded.
        /// </summary>
        public void LoadCustomTransformation(CustomTransformation customTransformation)
        {
            comboBox_transformationType.SelectedItem = null;
            this.CustomTransformationSettings.Load(main.SpatialReference, customTransformation);
            ResetTransformation();
            comboBox_transformationType.SelectedItem = pointCoordTansformTypes[CustomTransformationSettings.PointCoordTansformType];
        }

        /// <summary>
        /// Keeps the existing rows and only rewrites their values, so it is used after a cell edit,
        /// where clearing the grid would disturb the editing row.
        /// </summary>
        public void UpdateTransformation()
        {
            // Changed is called before GetTransformation so that the transformation handed to the
            // layer reflects the current lists and type.
            this.CustomTransformationSettings.Changed();
            updateRows();
            this.layer.SetEnteredCustomTransformation(CustomTransformationSettings.GetTransformation(this.layer));
            this.main.RefreshMaps(this.layer.UsedDrawPhasesEx);
        }

        /// <summary>
        /// Same as UpdateTransformation, but loadRows also rebuilds the type choices and all rows.
        /// Used whenever pairs are added, removed or replaced.
        /// </summary>
        public void ResetTransformation()
        {
            this.CustomTransformationSettings.Changed();
            loadRows();
            this.layer.SetEnteredCustomTransformation(CustomTransformationSettings.GetTransformation(this.layer));
            this.main.RefreshMaps(this.layer.UsedDrawPhasesEx);
        }

        /// <summary>
        /// Brings the grid to one row per entered pair (rows beyond are left to the RowsRemoved handler) and fills in
        /// the coordinates and the residual (distance of the transformed from-point to the to-point; empty while the
        /// chosen type cannot be fitted), and redraws the to-points on the map.
        /// </summary>
        private void updateRows()
        {
            var settings = CustomTransformationSettings;
            ICoordTransform forward = null;
            try
            {
                // A null settings transformation leaves forward null, which simply blanks every
                // residual.
                forward = settings.GetTransformation(layer)?.CreateForwardTransform();
            }
            catch (ArgumentException)
            {
                // Too few pairs for the chosen type: no residuals.
            }
            // Only grows the grid; rows are never removed here, so the RowsRemoved handler is not
            // triggered from this method.
            while (dataGridView1.RowCount < settings.EnteredFromPoints.Count)
            {
                dataGridView1.Rows.Add();
            }
            mapPoints.Elements.Clear();
            for (int i = 0; i < settings.EnteredFromPoints.Count; i++)
            {
                DVector2 from = settings.EnteredFromPoints[i], to = settings.EnteredToPoints[i];
                DataGridViewRow row = dataGridView1.Rows[i];
                row.Cells[fromX.Index].Value = from.X;
                row.Cells[fromY.Index].Value = from.Y;
                row.Cells[toX.Index].Value = to.X;
                row.Cells[toY.Index].Value = to.Y;
                // Example: the from-point transforms to (10, 5) and the to-point is (13, 9), so
                // the difference is (3, 4) and the residual is 5. A failed TryTransform also
                // leaves the cell empty.
                row.Cells[Residual.Index].Value = forward != null && forward.TryTransform(from, out DVector2 transformed)
                    ? (transformed - to).Length() : null;
                // Labels are 1-based so that marker "1" matches the first grid row.
                mapPoints.Elements.Add(new ShapeElement((i + 1).ToString(), new DPoint(to, main.SpatialReference), main.ViewingSettings.SmallCrossSymbology));
            }
        }

        /// <summary>
        /// An edited coordinate replaces that coordinate of the pair; text that is no number is put back by the update.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var settings = CustomTransformationSettings;
            // The row index is checked against the list count because edits of rows outside the
            // lists must not touch the settings. TryParse uses the current culture.
            if (e.RowIndex >= 0 && e.RowIndex < settings.EnteredFromPoints.Count
                && double.TryParse(Convert.ToString(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value), out double value))
            {
                DVector2 from = settings.EnteredFromPoints[e.RowIndex], to = settings.EnteredToPoints[e.RowIndex];
                if (e.ColumnIndex == fromX.Index) from.X = value;
                else if (e.ColumnIndex == fromY.Index) from.Y = value;
                else if (e.ColumnIndex == toX.Index) to.X = value;
                else if (e.ColumnIndex == toY.Index) to.Y = value;
                settings.EnteredFromPoints[e.RowIndex] = from;
                settings.EnteredToPoints[e.RowIndex] = to;
            }
            // Runs even when parsing failed, so the cell shows the stored value again.
            UpdateTransformation();
        }

        void loadRows()
        {
            // The row count and the single selected row are remembered so that the selection can
            // be restored after the grid is rebuilt.
            int prevCount = dataGridView1.RowCount;
            int prevSel = dataGridView1.SelectedRows.Count == 1 ? dataGridView1.SelectedRows[0].Index : -1;
            updateTransformationTypes();
            // Detached because Rows.Clear raises RowsRemoved, whose handler would delete pairs
            // from the settings and recurse into ResetTransformation.
            dataGridView1.RowsRemoved -= dataGridViewRowsRemovedEventHandler;
            dataGridView1.Rows.Clear();
            updateRows();
            dataGridView1.RowsRemoved += dataGridViewRowsRemovedEventHandler;

            // This sets the same item the settings hold, so SelectedIndexChanged finds no
            // difference and does not reset again.
            comboBox_transformationType.SelectedItem = pointCoordTansformTypes[this.CustomTransformationSettings.PointCoordTansformType];
            // With an unchanged count, the earlier selection is kept. When rows grew (a pair was
            // just added), the last row is selected, which moves the big cross to the new point.
            // After a removal, the grid's own default selection applies.
            if (prevCount == dataGridView1.RowCount && prevSel > -1)
            {
                dataGridView1.Rows[prevSel].Selected = true;
            }
            else if (prevCount < dataGridView1.RowCount)
            {
                dataGridView1.Rows[dataGridView1.RowCount - 1].Selected = true;
            }
        }

        void updateTransformationTypes()
        {
            // Read before Items.Clear, which drops the selection.
            LocVal<PointCoordTansformType> sel = (LocVal<PointCoordTansformType>)comboBox_transformationType.SelectedItem;

            comboBox_transformationType.Items.Clear();
            comboBox_transformationType.Items.Add(this.pointCoordTansformTypes[PointCoordTansformType.Automatic]);

            // Rotation and OffsetScale are offered only for exactly two pairs. Three pairs offer
            // only Automatic. Example: five pairs give Automatic, Affine, Bilinear,
            // FivePointTransform and All.
            if (this.CustomTransformationSettings.EnteredFromPoints.Count == 2)
            {
                comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.Rotation]);
                comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.OffsetScale]);
            }

            if (this.CustomTransformationSettings.EnteredFromPoints.Count > 3)
            {
                comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.Affine]);
                comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.Bilinear]);
            }
            if (this.CustomTransformationSettings.EnteredFromPoints.Count > 4)
            {
                comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.FivePointTransform]);
            }
            if (this.CustomTransformationSettings.EnteredFromPoints.Count > 5)
            {
                comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.SixPointTransform]);
            }
            if (this.CustomTransformationSettings.EnteredFromPoints.Count > 3)
            {
                comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.All]);
            }
            // A null earlier selection is left for the caller to set. An earlier choice no longer
            // offered falls back to Automatic. That raises SelectedIndexChanged, which stores
            // Automatic in the settings and runs ResetTransformation again when the stored type
            // differed.
            if (sel != null)
            {
                if (comboBox_transformationType.Items.Contains(sel))
                {
                    comboBox_transformationType.SelectedItem = sel;
                }
                else
                {
                    comboBox_transformationType.SelectedItem = pointCoordTansformTypes[PointCoordTansformType.Automatic];
                }
            }
        }

        /// <summary>
        /// Only points[0] and points[1] are read. The first point is converted from map to original
        /// raster pixel coordinates; the second stays in map coordinates.
        /// </summary>
        void lineTool_LineChanged(object sender, DVector2[] points)
        {
            DVector2 ptrasP = this.layer.ProjectedLevels.MapToOrigDPixel(points[0]);
            this.CustomTransformationSettings.EnteredFromPoints.Add(ptrasP);
            this.CustomTransformationSettings.EnteredToPoints.Add(points[1]);
            ResetTransformation();
        }

        /// <summary>
        /// Keeps the lists aligned when the user deletes a row. Only the pair at e.RowIndex is
        /// removed.
        /// </summary>
        void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            this.CustomTransformationSettings.EnteredFromPoints.RemoveAt(e.RowIndex);
            this.CustomTransformationSettings.EnteredToPoints.RemoveAt(e.RowIndex);
            ResetTransformation();
        }

        void dataGridView1_RowHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // The marker count equals the number of to-points, so this check keeps the list index
            // within range.
            if (this.dataGridView1.SelectedRows.Count > 0 && this.dataGridView1.SelectedRows[0].Index < this.mapPoints.Elements.Count)
            {
                var pos = this.CustomTransformationSettings.EnteredToPoints[this.dataGridView1.SelectedRows[0].Index];
                this.main.CenterMapAt(pos);
            }
        }

        /// <summary>
        /// e.RowIndex must be a valid row, since Rows[index] throws otherwise. Selecting the row
        /// raises RowStateChanged, which redraws the big cross.
        /// </summary>
        public void SetSelectedPoint(int index)
        {
            this.dataGridView1.ClearSelection();
            this.dataGridView1.Rows[index].Selected = true;
        }

        /// <summary>
        /// Returns -1 unless exactly one whole row is selected.
        /// </summary>
        public int GetSelectedPoint()
        {
            if (this.dataGridView1.SelectedRows.Count == 1)
            {
                return this.dataGridView1.SelectedRows[0].Index;
            }
            return -1;
        }

        /// <summary>
        /// Moves only the from-point of the selected pair to the raster pixel under mapPos; the
        /// to-point is kept. Nothing happens unless exactly one row is selected.
        /// </summary>
        public void SetSelectedFileCoordinate(DVector2 mapPos)
        {
            if (this.dataGridView1.SelectedRows.Count == 1)
            {
                int row = this.dataGridView1.SelectedRows[0].Index;
                if (row > -1)
                {
                    DVector2 fileCoordinate = this.layer.ProjectedLevels.MapToOrigDPixel(mapPos);
                    this.CustomTransformationSettings.EnteredFromPoints[row] = fileCoordinate;
                    ResetTransformation();
                }
            }
        }

        void DrawSelectedPoint()
        {
            // Cleared first so that a stale cross disappears when the selection is empty or points
            // past the list, for example while rows are being rebuilt.
            this.selMapPoint.geometry = null;
            if (this.dataGridView1.SelectedRows.Count > 0 && this.dataGridView1.SelectedRows[0].Index < this.CustomTransformationSettings.EnteredToPoints.Count)
            {
                var pos = this.CustomTransformationSettings.EnteredToPoints[this.dataGridView1.SelectedRows[0].Index];
                this.selMapPoint.geometry = new DPoint(pos, main.SpatialReference);
            }
            main.RefreshMaps(MapRefresh.Graphics);
        }

        /// <summary>
        /// Fires for every row state change, not only selection changes, so each one causes a
        /// graphics refresh.
        /// </summary>
        void dataGridView1_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            DrawSelectedPoint();
        }

        void toolStripButton_fitDisplay_Click(object sender, EventArgs e)
        {
            FitToDisplay();
        }

        /// <summary>
        /// After confirmation, removes all pairs and places the raster centred in the active map
        /// view. It keeps the raster's cell aspect ratio and sets a corner-to-corner transformation
        /// directly on the layer, so the grid stays empty. It returns without change when the user
        /// declines or no map control exists.
        /// </summary>
        public void FitToDisplay()
        {
            if (this.CustomTransformationSettings.EnteredFromPoints.Count != 0 &&
                MessageBoxEx.Show(string.Format(ResLibGoStrings.Delete__0___, ResLibGoStrings.Points), ResLibGoStrings.Delete, MessageBoxExButtons.YesNo, MessageBoxExIcon.Warning) == MessageBoxExResult.No)
            {
                return;
            }
            MapControl mc = this.main.GetActiveOrFirstLinkedMapControl();
            if (mc == null)
            {
                return;
            }
            // Paired with ResumeDrawing in finally, so drawing resumes even when an exception
            // escapes.
            main.SuspendDrawing();
            try
            {
                this.CustomTransformationSettings.Clear();
                loadRows();
                RasterInformation ri = layer.RasterLevels.FullRasterInfo;
                var displayExt = mc.MapInfo.Extent;
                displayExt.Expand(0.9, 0.9, true);
                double ratioScreen = displayExt.Width / displayExt.Height;
                Extent re = ri.Extent;
                double ratioRaster = re.Width / re.Height;
                DVector2 mapPixelSize = default(DVector2);
                // The fit is limited by height when the view is wider than the raster. Example:
                // the adjusted view is 900×450 (ratio 2), the raster has ratio 1 and is 1000×1000
                // cells with cell size (1, 1). Then Y = 450/1000 = 0.45 and X = 0.45, so the
                // raster spans the centre ±225 in both axes.
                if (ratioScreen > ratioRaster)
                {
                    mapPixelSize.Y = displayExt.Height / ri.Height;
                    mapPixelSize.X = ri.CellSize.X * mapPixelSize.Y / ri.CellSize.Y;
                }
                else
                {
                    mapPixelSize.X = displayExt.Width / ri.Width;
                    mapPixelSize.Y = ri.CellSize.Y * mapPixelSize.X / ri.CellSize.X;
                }
                re.Min.X = displayExt.Center.X - ri.Width * .5 * mapPixelSize.X;
                re.Max.X = displayExt.Center.X + ri.Width * .5 * mapPixelSize.X;
                re.Min.Y = displayExt.Center.Y - ri.Height * .5 * mapPixelSize.Y;
                re.Max.Y = displayExt.Center.Y + ri.Height * .5 * mapPixelSize.Y;
                // The four corners of the raster's own extent become from-points, and the matching
                // corners of the fitted extent re become to-points.
                var fileCorners = ri.Extent.getCorners();
                var mapCorners = re.getCorners();

                layer.SetEnteredCustomTransformation(new CustomTransformation(null, null, fileCorners, mapCorners, false, this.main.SpatialReference, PointCoordTansformType.Automatic));
                main.RefreshMaps(layer.UsedDrawPhasesEx);
            }
            finally
            {
                main.ResumeDrawing();
            }
        }

        void toolStripButton_reset_Click(object sender, EventArgs e)
        {
            // The question is only asked when pairs exist; an empty list is reset without asking.
            if (this.CustomTransformationSettings.EnteredFromPoints.Count != 0 &&
                MessageBoxEx.Show(string.Format(ResLibGoStrings.Delete__0___, ResLibGoStrings.Points), ResLibGoStrings.Delete, MessageBoxExButtons.YesNo, MessageBoxExIcon.Warning) == MessageBoxExResult.No)
            {
                return;
            }
            main.SuspendDrawing();
            try
            {
                // The layer then receives the transformation built from the now empty settings.
                this.CustomTransformationSettings.Clear();
                ResetTransformation();
            }
            finally
            {
                main.ResumeDrawing();
            }
        }

        /// <summary>
        /// Copies the full raster of layer.ProjectedLevels to a chosen file and adds that file as a
        /// new layer. Nothing happens if the save dialog returns null.
        /// </summary>
        void toolStripButton_permanent_Click(object sender, EventArgs e)
        {
            string httpFilePath = BrowseHelpers.BrowseSaveRaster(this.main, GuiHelpers.RasterOutputRestoreKey, "GeoReferenced", this.layer);
            if (httpFilePath != null)
            {
                using (ProcessInfo.Create(out ProcessInfo process2, this.toolStripButton_permanent.Text, (CancellationValue)true))
                {
                    DataRaster tdr = QUARONEX.LibGo.Data.Raster.RasterCreator.CreateCopy(process2, layer.ProjectedLevels.GetFullRaster(), httpFilePath, RasterCreationOptions.Default);
                    // On cancel, the partial raster is discarded and its files are deleted, so no
                    // half-written file is added as a layer.
                    if (process2.Canceled)
                    {
                        tdr.Discard();
                        FileHelpers.DeleteRasterFiles(httpFilePath);
                        return;
                    }
                    // The copy is closed and reopened from the file before its per-band unique
                    // value colors are set from the source raster; bands whose source has no
                    // colors are skipped.
                    if (tdr.CanSetUniqueValueColors)
                    {
                        tdr.Dispose();
                        tdr = RasterCreator.OpenRasterFromFile(httpFilePath, true);
                        for (int i = 0; i < tdr.BandCount; ++i)
                        {
                            UniqueValueColors uniqueValueColors = layer.RasterLevels.GetFullRaster().GetUniqueValueColors(i);
                            if (uniqueValueColors != null)
                            {
                                tdr.SetUniqueValueColors(i, uniqueValueColors);
                            }
                        }
                    }
                    tdr.Dispose();
                }
                main.AddLayerFromFile(httpFilePath);
            }
        }

        /// <summary>
        /// A successfully read 1A file is preferred over the raster's GCPs. If neither source is
        /// available, nothing changes.
        /// </summary>
        void toolStripButton_Load1ATransform_Click(object sender, EventArgs e)
        {
            DVector2[] res;
            if (MetaData.A1Helpers.read1Afile(this.layer.FilePath, out res, this.layer.Main.SpatialReference))
            {
                main.SuspendDrawing();
                try
                {
                    this.dataGridView1.Rows.Clear();
                    this.CustomTransformationSettings.Clear();
                    // The four map points from the 1A file are paired in order with the raster
                    // corners (0,0), (W,0), (W,H) and (0,H), so res must hold at least four
                    // points.
                    this.CustomTransformationSettings.EnteredFromPoints.Add(new DVector2(0.0, 0.0));
                    this.CustomTransformationSettings.EnteredToPoints.Add(res[0]);
                    this.CustomTransformationSettings.EnteredFromPoints.Add(new DVector2(layer.RasterWidth, 0.0));
                    this.CustomTransformationSettings.EnteredToPoints.Add(res[1]);
                    this.CustomTransformationSettings.EnteredFromPoints.Add(new DVector2(layer.RasterWidth, layer.RasterHeight));
                    this.CustomTransformationSettings.EnteredToPoints.Add(res[2]);
                    this.CustomTransformationSettings.EnteredFromPoints.Add(new DVector2(0.0, layer.RasterHeight));
                    this.CustomTransformationSettings.EnteredToPoints.Add(res[3]);
                    ResetTransformation();
                }
                finally
                {
                    main.ResumeDrawing();
                }
            }
            else if (layer.RasterLevels.FullRasterInfo.Gcps != null)
            {
                main.SuspendDrawing();
                try
                {
                    this.dataGridView1.Rows.Clear();
                    this.CustomTransformationSettings.Clear();
                    // The transformer is null when GetReprojectionTransformIfNeededAndPossible
                    // returns none; each GCP map coordinate is then used unchanged.
                    var transformer = layer.RasterLevels.FullRasterInfo.Gcps.SpatRef.GetReprojectionTransformIfNeededAndPossible(main.SpatialReference);
                    foreach (RasterGCP gcp in layer.RasterLevels.FullRasterInfo.Gcps)
                    {
                        this.CustomTransformationSettings.EnteredFromPoints.Add(gcp.FileCoordinate);
                        if (transformer != null)
                        {
                            this.CustomTransformationSettings.EnteredToPoints.Add(transformer.Transform(gcp.MapCoordinate.getVec2()));
                        }
                        else
                        {
                            this.CustomTransformationSettings.EnteredToPoints.Add(gcp.MapCoordinate.getVec2());
                        }
                    }
                    if (transformer != null)
                        transformer.Dispose();
                    ResetTransformation();
                }
                finally
                {
                    main.ResumeDrawing();
                }
            }
        }


        void comboBox_transformationType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Residuals are hidden for Automatic, Rotation, OffsetScale and All, and shown for the
            // other types and for no selection.
            this.Residual.Visible = comboBox_transformationType.SelectedItem != this.pointCoordTansformTypes[PointCoordTansformType.Automatic] &&
                                    comboBox_transformationType.SelectedItem != this.pointCoordTansformTypes[PointCoordTansformType.Rotation] &&
                                    comboBox_transformationType.SelectedItem != this.pointCoordTansformTypes[PointCoordTansformType.OffsetScale] &&
                                   comboBox_transformationType.SelectedItem != this.pointCoordTansformTypes[PointCoordTansformType.All];
            // Only a real change of type resets. This stops the assignments in loadRows, which set
            // the type already stored, from recursing.
            if (comboBox_transformationType.SelectedItem != null &&
                ((LocVal<PointCoordTansformType>)comboBox_transformationType.SelectedItem).Value != this.CustomTransformationSettings.PointCoordTansformType)
            {
                this.CustomTransformationSettings.PointCoordTansformType = ((LocVal<PointCoordTansformType>)comboBox_transformationType.SelectedItem).Value;
                ResetTransformation();
            }
        }

        /// <summary>
        /// Expects lines of exactly four tab-separated numbers (fromX, fromY, toX, toY), the layout
        /// the copy button writes; other lines are skipped. double.Parse uses the current culture
        /// and accepts a trailing carriage return as white space. All lines are parsed into a local
        /// list before any pair is added, so one bad number adds nothing and the exception is only
        /// logged.
        /// </summary>
        private void toolStripButtonPasteFromClipboard_Click(object sender, EventArgs e)
        {
            try
            {
                List<DVector2[]> lines = new List<DVector2[]>();
                string txt = Clipboard.GetText();
                foreach (string line in txt.Split('\n'))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length == 4)
                    {
                        lines.Add(new DVector2[2] { new DVector2(double.Parse(parts[0]), double.Parse(parts[1])), new DVector2(double.Parse(parts[2]), double.Parse(parts[3])) });
                    }
                }
                foreach (DVector2[] pair in lines)
                {
                    this.CustomTransformationSettings.EnteredFromPoints.Add(pair[0]);
                    this.CustomTransformationSettings.EnteredToPoints.Add(pair[1]);
                }
                ResetTransformation();
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void toolStripButtonCopyToClipboard_Click(object sender, EventArgs e)
        {
            // Numbers use the "R" round-trip format, so pasting them back yields the same doubles.
            // Lines are joined with "\n" and have no trailing newline.
            string res = "";
            for (int i = 0; i < CustomTransformationSettings.EnteredFromPoints.Count; i++)
            {
                res += CustomTransformationSettings.EnteredFromPoints[i].X.ToString("R") + "\t" + CustomTransformationSettings.EnteredFromPoints[i].Y.ToString("R") + "\t" + CustomTransformationSettings.EnteredToPoints[i].X.ToString("R") + "\t" + CustomTransformationSettings.EnteredToPoints[i].Y.ToString("R");
                if (i < CustomTransformationSettings.EnteredFromPoints.Count - 1)
                {
                    res += "\n";
                }
            }
            // The clipboard is cleared even with no pairs, so copying an empty list leaves it
            // empty rather than holding older text.
            Clipboard.Clear();
            if (!string.IsNullOrEmpty(res))
            {
                Clipboard.SetText(res, TextDataFormat.Text);
            }
        }

        private void toolStripButtonImportFromXml_Click(object sender, EventArgs e)
        {
            try
            {
                string path = GuiHelpers.BrowseFile("XML|*.xml", 1, layer.Main.OtherSettings.DefaultDataDirectory, "RasterTransformationXmls");
                if (!string.IsNullOrEmpty(path))
                {
                    // The first CustomTransformation node is imported and loaded through
                    // LoadCustomTransformation, replacing all current pairs. Collected import
                    // errors are logged afterwards; exceptions are logged instead of shown.
                    var xmlDoc = XmlHelper.LoadFromFile(path, out var exportImportSettings);
                    ImportErrorLogger importErrorLogger = new ImportErrorLogger();
                    var node = xmlDoc.GetFirstNode("CustomTransformation");
                    this.LoadCustomTransformation(CustomTransformation.ImportFromXml(exportImportSettings, node, importErrorLogger));
                    importErrorLogger.GlobalLogErrorIfAny();
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void toolStripButtonExportToXml_Click(object sender, EventArgs e)
        {
            try
            {
                string path = GuiHelpers.BrowseSaveFile("XML|*.xml", "xml", layer.Main.OtherSettings.DefaultDataDirectory, "RasterTransformationXmls", null);
                if (!string.IsNullOrEmpty(path))
                {
                    // Export settings are built from the target file's directory, and the
                    // transformation is written under a CustomTransformation node of a new
                    // document.
                    var exportImportSettings = new ExportImportSettings(System.IO.Path.GetDirectoryName(path));
                    var xmlDoc = XmlHelper.CreateEmptyDoc();
                    var node = xmlDoc.createNode(xmlDoc, "CustomTransformation");
                    this.CustomTransformationSettings.GetTransformation(this.layer).ExportToXml(exportImportSettings, node);
                    xmlDoc.Save(path);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void toolStripButtonImportFromFeatureLayer_Click(object sender, EventArgs e)
        {
            // The two chosen fields must hold double file coordinates; each point feature's own
            // geometry supplies the map coordinate.
            SelectFeatureLayerAndTwoFieldsForm dialog = new SelectFeatureLayerAndTwoFieldsForm(this.main, new PointFeatureLayerClassifier(), ResLibViewerStrings.XFileCoordinate, typeof(double), ResLibViewerStrings.YFileCoordinate, typeof(double),
                                                                                 true, this.toolStripButtonImportFromFeatureLayer.Text, GetType().FullName, false, false, "m_fileX", "m_fileY");
            if (dialog.ShowDialog() == DialogResult.OK && dialog.FeatureLayer != null && !string.IsNullOrEmpty(dialog.FieldName1) && !string.IsNullOrEmpty(dialog.FieldName2))
            {
                try
                {
                    IEnumerable<FeatureRow> rows = dialog.FeatureLayer;
                    // When the dialog reports SelectedFeatures, only the layer's selected features
                    // are used; otherwise every feature is used.
                    if (dialog.SelectedFeatures)
                    {
                        rows = dialog.FeatureLayer.SelectedFeatures;
                    }
                    foreach (FeatureRow selectedRow in rows)
                    {
                        DPoint point = selectedRow.Geometry as DPoint;
                        // Features without point geometry or with a null value in either field are
                        // skipped. A field value that is not a boxed double throws at the cast
                        // below; pairs added before that point remain in the lists, and the
                        // exception is logged.
                        if (point != null && !selectedRow.IsNull(dialog.FieldName1) && !selectedRow.IsNull(dialog.FieldName2))
                        {
                            this.CustomTransformationSettings.EnteredFromPoints.Add(new DVector2((double)selectedRow[dialog.FieldName1], (double)selectedRow[dialog.FieldName2]));
                            this.CustomTransformationSettings.EnteredToPoints.Add(point.Vec2);
                        }
                    }
                    ResetTransformation();
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
            }
        }
    }
}
