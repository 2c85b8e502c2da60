/*
 * A Windows Forms dialog for georeferencing a vector feature layer by entering pairs of points: a
 * from-point in the layer's source coordinates and a to-point in the map's spatial reference. The
 * pairs live in two parallel lists in CustomTransformationSettings, and the grid mirrors them row
 * by row. Most changes end in ResetTransformation or UpdateTransformation, which rebuild the
 * transformation, hand it to the layer and redraw. Pairs come from the GeoReferencingTool's
 * LineChanged event, grid edits, clipboard text or an XML file, and FitToDisplay can instead give
 * the layer a four-corner mapping. The transformation types offered depend on the number of pairs,
 * and closing the form removes its map graphics and the layer cache.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibViewer;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using Brushes = System.Drawing.Brushes;
using QUARONEX.LibGo.Xml;
using System.Xml;
using Microsoft.Extensions.Logging;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms;

public partial class VectorGeoReferencingForm : Form, IGeoReferencingForm
{
    /// <summary>
    /// Map viewer manager taken from the layer; it owns the graphic element list and the map
    /// refreshes used throughout.
    /// </summary>
    private readonly MapViewerManager main;
    private readonly FeatureLayer layer;

    private readonly GeoReferencingTool geoReferencingTool;

    /// <summary>
    /// One small cross per entered to-point, labelled with its 1-based row number and rebuilt by
    /// updateRows; added to the map in the constructor and removed in OnFormClosing.
    /// </summary>
    private readonly GroupElement mapPoints = new GroupElement("GeoReferencing Points");
    /// <summary>
    /// Big cross at the selected row's to-point; its geometry is null while no row with a pair is
    /// selected.
    /// </summary>
    private readonly ShapeElement selMapPoint;

    /// <summary>
    /// Kept in a field so loadRows can detach and reattach the same delegate; otherwise clearing
    /// the grid would reach dataGridView1_RowsRemoved, which deletes pairs from the settings and
    /// resets again.
    /// </summary>
    private readonly DataGridViewRowsRemovedEventHandler dataGridViewRowsRemovedEventHandler;

    /// <summary>
    /// Shared state read and written by every handler: the entered from/to lists, which must stay
    /// equal in length, and the chosen transformation type.
    /// </summary>
    public CustomTransformationSettings CustomTransformationSettings { get; }

    /// <summary>
    /// Maps each enum value to its localized item; the combo holds these same instances, so
    /// Contains and the != tests in the SelectedIndexChanged handler match by reference.
    /// </summary>
    private readonly Dictionary<PointCoordTansformType, LocVal<PointCoordTansformType>> pointCoordTansformTypes = [];

    public VectorGeoReferencingForm(FeatureLayer layer)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);

        main = layer.Main;
        this.layer = layer;
        selMapPoint = new ShapeElement("Selected Ref Point", null, main.ViewingSettings.BigCrossSymbology);
        CustomTransformationSettings = new CustomTransformationSettings();
        // The tool reports each drawn line through LineChanged; its first point becomes the
        // from-point and its second the to-point.
        geoReferencingTool = new GeoReferencingTool(layer.Main, toolStripButton1, null, this);
        geoReferencingTool.LineChanged += lineTool_LineChanged;
        dataGridViewRowsRemovedEventHandler = dataGridView1_RowsRemoved;
        dataGridView1.RowsRemoved += dataGridViewRowsRemovedEventHandler;
        main.GraphicElements.Add(mapPoints);
        main.GraphicElements.Add(selMapPoint);

        comboBox_transformationType.DisplayMember = "Name";
        comboBox_transformationType.ValueMember = "Value";
        // Every localized value is stored, but the combo starts with only Automatic;
        // updateTransformationTypes adds the others once enough pairs exist.
        foreach (LocVal<PointCoordTansformType> val in LocalizedEnums.Default.GetEnumLocalization<PointCoordTansformType>().GetLocVals())
        {
            pointCoordTansformTypes.Add(val.Value, val);
        }
         comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.Automatic]);

        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    /// <summary>
    /// Disposes the tool, takes the markers off the map and drops the layer cache, then refreshes
    /// the layer's draw phases plus graphics so the markers vanish from the map.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        geoReferencingTool.Dispose();
        main.GraphicElements.Remove(mapPoints);
        main.GraphicElements.Remove(selMapPoint);

        layer.RemoveLayerCache();
        main.RefreshMaps(layer.UsedDrawPhases | MapRefresh.Graphics);

        base.OnFormClosing(e);
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        base.OnFormClosed(e);
        // Unsubscribed only after the base close has run.
        geoReferencingTool.LineChanged -= lineTool_LineChanged;
    }

    public void LoadCustomTransformation(CustomTransformation customTransformation)
    {
        comboBox_transformationType.SelectedItem = null;
        CustomTransformationSettings.Load(main.SpatialReference, customTransformation);
        ResetTransformation();
        comboBox_transformationType.SelectedItem = pointCoordTansformTypes[CustomTransformationSettings.PointCoordTansformType];
    }

    /// <summary>
    /// Keeps the existing rows and rewrites their values; used after a cell edit, so the grid is
    /// not cleared while it is being edited. The layer gets the transformation built with the
    /// table's TransToDest.
    /// </summary>
    public void UpdateTransformation()
    {
        CustomTransformationSettings.Changed();
        updateRows();
        layer.SetEnteredCustomTransformation(CustomTransformationSettings.GetTransformation(layer.FeatureTable.TransToDest));
        main.RefreshMaps(layer.UsedDrawPhasesEx);
    }

    /// <summary>
    /// Rebuilds the grid through loadRows, which also refreshes the offered types and the row
    /// selection, then gives the layer the new transformation and redraws.
    /// </summary>
    public void ResetTransformation()
    {
        CustomTransformationSettings.Changed();
        loadRows();
        layer.SetEnteredCustomTransformation(CustomTransformationSettings.GetTransformation(layer.FeatureTable.TransToDest));
        main.RefreshMaps(layer.UsedDrawPhasesEx);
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
            // Null when the settings yield no transformation; either way no residuals are shown.
            forward = settings.GetTransformation(layer.FeatureTable.TransToDest)?.CreateForwardTransform();
        }
        catch (ArgumentException)
        {
            // Too few pairs for the chosen type: no residuals.
        }
        // Rows are only added here; surplus rows are removed by loadRows clearing the grid or by
        // the user deleting them.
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
            // Example: from (10,20) transforms to (105,198) and the to-point is (100,200); the
            // difference is (5,-2), so the cell shows √29 ≈ 5.39. The cell is null when
            // TryTransform fails.
            row.Cells[Residual.Index].Value = forward != null && forward.TryTransform(from, out DVector2 transformed)
                ? (transformed - to).Length() : null;
            // Markers use the map's spatial reference because to-points are map coordinates.
            mapPoints.Elements.Add(new ShapeElement((i + 1).ToString(), new DPoint(to, main.SpatialReference), main.ViewingSettings.SmallCrossSymbology));
        }
    }

    /// <summary>
    /// An edited coordinate replaces that coordinate of the pair; text that is no number is put back by the update.
    /// </summary>
    private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
        var settings = CustomTransformationSettings;
        // The row must hold a pair; the cell text is parsed with double.TryParse under the current
        // culture.
        if (e.RowIndex >= 0 && e.RowIndex < settings.EnteredFromPoints.Count
            && double.TryParse(Convert.ToString(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value), out double value))
        {
            DVector2 from = settings.EnteredFromPoints[e.RowIndex], to = settings.EnteredToPoints[e.RowIndex];
            if (e.ColumnIndex == fromX.Index) from.X = value;
            else if (e.ColumnIndex == fromY.Index) from.Y = value;
            else if (e.ColumnIndex == toX.Index) to.X = value;
            else if (e.ColumnIndex == toY.Index) to.Y = value;
            // Both halves are written back at the same index, so the two lists stay in step; the
            // unchanged half is stored as read.
            settings.EnteredFromPoints[e.RowIndex] = from;
            settings.EnteredToPoints[e.RowIndex] = to;
        }
        // Runs even when parsing failed, so updateRows writes the stored number back over the
        // rejected text.
        UpdateTransformation();
    }

    /// <summary>
    /// Drops the entered pairs (after asking when there are some) and places the layer, scaled alike in both axes,
    /// into 90 % of the active map's display, centred, as a four-corner mapping.
    /// </summary>
    public void FitToDisplay()
    {
        if (CustomTransformationSettings.EnteredFromPoints.Count != 0 &&
            MessageBoxEx.Show(string.Format(QUARONEX.LibGo.ResLibGoStrings.Delete__0___, QUARONEX.LibGo.ResLibGoStrings.Points), QUARONEX.LibGo.ResLibGoStrings.Delete, MessageBoxExButtons.YesNo, MessageBoxExIcon.Warning) == MessageBoxExResult.No)
        {
            return;
        }
        MapControl mc = main.GetActiveOrFirstLinkedMapControl();
        Extent layerExt = layer.FeatureTable.FullExtent;
        if (mc == null || layerExt.Width <= 0 || layerExt.Height <= 0)
        {
            return;
        }
        main.SuspendDrawing();
        try
        {
            // The confirmed pairs are dropped before the grid is rebuilt, so the grid ends up
            // empty.
            CustomTransformationSettings.Clear();
            loadRows();
            var displayExt = mc.MapInfo.Extent;
            displayExt.Expand(0.9, 0.9, true);
            // Example: the shrunken display is 1000×500 and the layer is 200×50; the scales are 5
            // and 10, the minimum 5 is used, and the layer maps onto a centred 1000×250 rectangle.
            double scale = Math.Min(displayExt.Width / layerExt.Width, displayExt.Height / layerExt.Height);
            Extent mapExt = layerExt;
            mapExt.Min.X = displayExt.Center.X - layerExt.Width * .5 * scale;
            mapExt.Max.X = displayExt.Center.X + layerExt.Width * .5 * scale;
            mapExt.Min.Y = displayExt.Center.Y - layerExt.Height * .5 * scale;
            mapExt.Max.Y = displayExt.Center.Y + layerExt.Height * .5 * scale;
            var fromCorners = layerExt.getCorners();
            // Corners are taken from the table's extent and converted with TransToSrc, so they are
            // in the same coordinates as from-points entered elsewhere.
            if (layer.FeatureTable.TransToSrc != null)
            {
                fromCorners = fromCorners.Select(layer.FeatureTable.TransToSrc.Transform).ToArray();
            }
            // The mapping goes to the layer directly and is not stored in the settings, so the
            // grid stays empty.
            layer.SetEnteredCustomTransformation(new CustomTransformation(null, null, fromCorners, mapExt.getCorners(), true, main.SpatialReference, PointCoordTansformType.Automatic));
            main.RefreshMaps(layer.UsedDrawPhasesEx);
        }
        finally
        {
            // In finally, so an exception cannot leave map drawing suspended.
            main.ResumeDrawing();
        }
    }

    /// <summary>
    /// Rebuilds the grid from the settings, syncs the type combo, and then restores the row
    /// selection.
    /// </summary>
    private void loadRows()
    {
        int origRows = dataGridView1.RowCount;
        // Remembered only when exactly one row is selected.
        int selectedItem = dataGridView1.SelectedRows.Count == 1 ? dataGridView1.SelectedRows[0].Index : -1;
        dataGridView1.RowsRemoved -= dataGridViewRowsRemovedEventHandler;
        dataGridView1.Rows.Clear();
        updateRows();
        dataGridView1.RowsRemoved += dataGridViewRowsRemovedEventHandler;

        comboBox_transformationType.SelectedItem = pointCoordTansformTypes[CustomTransformationSettings.PointCoordTansformType];
        updateTransformationTypes();

        // With an unchanged row count, the same row is selected again. With more rows, as after
        // drawing a new pair, the last row is selected. With fewer rows, no row is selected here.
        if (origRows == dataGridView1.RowCount && selectedItem > -1)
        {
            dataGridView1.Rows[selectedItem].Selected = true;
        }
        else if (origRows < dataGridView1.RowCount)
        {
            dataGridView1.Rows[dataGridView1.RowCount - 1].Selected = true;
        }
    }

    /// <summary>
    /// Offers only the types the current pair count supports. Exactly 2 pairs add Rotation and
    /// OffsetScale; 4 or more add Affine, Bilinear and All; 5 or more add FivePointTransform; 6 or
    /// more add SixPointTransform. For example, 3 pairs offer only Automatic.
    /// </summary>
    private void updateTransformationTypes()
    {
        object selType = comboBox_transformationType.SelectedItem;
        comboBox_transformationType.Items.Clear();
        comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.Automatic]);
        if (CustomTransformationSettings.EnteredFromPoints.Count == 2)
        {
            comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.Rotation]);
            comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.OffsetScale]);
        }
        if (CustomTransformationSettings.EnteredFromPoints.Count > 3)
        {
            comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.Affine]);
            comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.Bilinear]);
        }
        if (CustomTransformationSettings.EnteredFromPoints.Count > 4)
            comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.FivePointTransform]);
        if (CustomTransformationSettings.EnteredFromPoints.Count > 5)
            comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.SixPointTransform]);
        if (CustomTransformationSettings.EnteredFromPoints.Count > 3)
            comboBox_transformationType.Items.Add(pointCoordTansformTypes[PointCoordTansformType.All]);
        // A previous choice that is still offered is kept; otherwise the combo falls back to
        // Automatic, which the SelectedIndexChanged handler stores in the settings when it
        // differs.
        if (selType != null)
        {
            if (comboBox_transformationType.Items.Contains(selType))
            {
                comboBox_transformationType.SelectedItem = (LocVal<PointCoordTansformType>)selType;
            }
            else
            {
                comboBox_transformationType.SelectedItem = pointCoordTansformTypes[PointCoordTansformType.Automatic];
            }
        }
    }

    private void lineTool_LineChanged(object sender, DVector2[] points)
    {
        // The drawn start point is in map coordinates; TransToSrc, when present, turns it into the
        // layer's source coordinates. The end point stays in map coordinates as the to-point.
        DVector2 srcPoint = points[0];
        if (layer.FeatureTable.TransToSrc != null)
        {
            srcPoint = layer.FeatureTable.TransToSrc.Transform(srcPoint);
        }
        CustomTransformationSettings.EnteredFromPoints.Add(srcPoint);
        CustomTransformationSettings.EnteredToPoints.Add(points[1]);
        // Resetting rebuilds the rows, and loadRows then selects the new last row.
        ResetTransformation();
    }

    private void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
        // Removes the deleted row's pair from both lists at the grid's index, so rows and pairs
        // stay aligned.
        CustomTransformationSettings.EnteredFromPoints.RemoveAt(e.RowIndex);
        CustomTransformationSettings.EnteredToPoints.RemoveAt(e.RowIndex);
        ResetTransformation();
    }

    private void dataGridView1_RowHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        // Checked against the marker count so that a row without a pair is ignored.
        if (dataGridView1.SelectedRows.Count > 0
         && dataGridView1.SelectedRows[0].Index < mapPoints.Elements.Count)
        {
            DVector2 selDisplayPos = CustomTransformationSettings.EnteredToPoints[dataGridView1.SelectedRows[0].Index];
            main.CenterMapAt(selDisplayPos);
        }
    }

    public void SetSelectedPoint(int index)
    {
        dataGridView1.ClearSelection();
        dataGridView1.Rows[index].Selected = true;
    }

    /// <summary>
    /// Returns -1 unless exactly one row is selected.
    /// </summary>
    public int GetSelectedPoint()
    {
        if (dataGridView1.SelectedRows.Count == 1)
        {
            return dataGridView1.SelectedRows[0].Index;
        }
        return -1;
    }

    /// <summary>
    /// Replaces only the from-point of the single selected pair, converting the map position to
    /// source coordinates as lineTool_LineChanged does; the to-point is unchanged.
    /// </summary>
    public void SetSelectedFileCoordinate(DVector2 mapPos)
    {
        if (dataGridView1.SelectedRows.Count == 1)
        {
            int index = dataGridView1.SelectedRows[0].Index;
            if (index > -1)
            {
                if (layer.FeatureTable.TransToSrc != null)
                {
                    mapPos = layer.FeatureTable.TransToSrc.Transform(mapPos);
                }
                CustomTransformationSettings.EnteredFromPoints[index] = mapPos;
                ResetTransformation();
            }
        }
    }

    private void DrawSelectedPoint()
    {
        selMapPoint.geometry = null;
        // The index check ignores a selected row that has no pair.
        if (dataGridView1.SelectedRows.Count > 0
         && dataGridView1.SelectedRows[0].Index < CustomTransformationSettings.EnteredToPoints.Count)
        {
            DVector2 selDisplayPos = CustomTransformationSettings.EnteredToPoints[dataGridView1.SelectedRows[0].Index];
            selMapPoint.geometry = new DPoint(selDisplayPos, main.SpatialReference);
        }
        // Only graphics are refreshed; the layer itself does not need redrawing.
        main.RefreshMaps(MapRefresh.Graphics);
    }

    private void dataGridView1_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
    {
        // Fires on selection changes as well as on other row state changes, so the selection
        // marker follows the grid.
        DrawSelectedPoint();
    }

    private void toolStripButton_reset_Click(object sender, EventArgs e)
    {
        // Asks only when pairs exist; answering No keeps them.
        if (CustomTransformationSettings.EnteredFromPoints.Count > 0
         && MessageBoxEx.Show(string.Format
            (QUARONEX.LibGo.ResLibGoStrings.Delete__0___, QUARONEX.LibGo.ResLibGoStrings.Points), QUARONEX.LibGo.ResLibGoStrings.Delete, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.No)
        {
            return;
        }
        main.SuspendDrawing();
        try
        {
            CustomTransformationSettings.Clear();
            ResetTransformation();
        }
        finally
        {
            main.ResumeDrawing();
        }
    }

    private void toolStripButton_permanent_Click(object sender, EventArgs e)
    {
        // A null path means the save dialog was cancelled.
        string path = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "GeoReferenced", layer);
        if (path == null)
        {
            return;
        }

        try
        {
            using (ProcessInfo.Create(out ProcessInfo pi, Text, false, null, null, LogLevel.Trace, null))
            using (pi.Pbc?.Create(Text, ProgressStyle.Percent))
            {
                try
                {
                    // The returned object is disposed at once; on failure the error goes to the
                    // process log and the layer is not added.
                    FeatureTableHelpers.ExportFeatureTable(pi, path, layer.FeatureTable).Dispose();
                }
                catch (Exception ex)
                {
                    pi.LogError(ex);
                    return;
                }
            }

            main.AddLayerFromFile(path);
        }
        catch (Exception ex)
        {
            // Catches other failures, such as those from adding the exported file as a layer.
            GlobalLog.LogError(ex);
        }
    }

    private void comboBox_transformationType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The Residual column is hidden for Automatic, Rotation, OffsetScale and All, matched by
        // reference to the dictionary items.
        Residual.Visible = comboBox_transformationType.SelectedItem != pointCoordTansformTypes[PointCoordTansformType.Automatic]
                        && comboBox_transformationType.SelectedItem != pointCoordTansformTypes[PointCoordTansformType.Rotation]
                        && comboBox_transformationType.SelectedItem != pointCoordTansformTypes[PointCoordTansformType.OffsetScale]
                        && comboBox_transformationType.SelectedItem != pointCoordTansformTypes[PointCoordTansformType.All];
        // The settings change only when the type differs, so loadRows setting the combo to the
        // stored type does not trigger another reset.
        if (comboBox_transformationType.SelectedItem != null
         && ((LocVal<PointCoordTansformType>)comboBox_transformationType.SelectedItem).Value != CustomTransformationSettings.PointCoordTansformType)
        {
            CustomTransformationSettings.PointCoordTansformType = ((LocVal<PointCoordTansformType>)comboBox_transformationType.SelectedItem).Value;
            ResetTransformation();
        }
    }

    private void toolStripButton_fitDisplay_Click(object sender, EventArgs e)
    {
        FitToDisplay();
    }

    private void toolStripButtonPasteFromClipboard_Click(object sender, EventArgs e)
    {
        try
        {
            List<DVector2[]> lst = [];

            // Each line must hold exactly four tab-separated numbers: from X, from Y, to X, to Y.
            // A carriage return left by CRLF text sits at the end of the fourth field, which
            // double.Parse accepts as trailing white space.
            string[] rows = Clipboard.GetText().Split('\n');
            foreach (string row in rows)
            {
                string[] vals = row.Split('\t');
                if (vals.Length == 4)
                {
                    DVector2[] p = new DVector2[2];
                    p[0] = new DVector2(double.Parse(vals[0]), double.Parse(vals[1]));
                    p[1] = new DVector2(double.Parse(vals[2]), double.Parse(vals[3]));
                    lst.Add(p);
                }
            }
            // Pairs are added only after every line has parsed, so a bad number throws before any
            // pair is stored. Pasted from-points are taken as source coordinates with no
            // TransToSrc step.
            foreach (DVector2[] p in lst)
            {
                CustomTransformationSettings.EnteredFromPoints.Add(p[0]);
                CustomTransformationSettings.EnteredToPoints.Add(p[1]);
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
        string ret = "";
        for (int i = 0; i < CustomTransformationSettings.EnteredFromPoints.Count; ++i)
        {
            // Uses the same layout the paste handler reads. The "R" format writes round-trip
            // numbers in the current culture, and lines are joined with "\n" with none after the
            // last.
            ret += CustomTransformationSettings.EnteredFromPoints[i].X.ToString("R") + "\t"
                 + CustomTransformationSettings.EnteredFromPoints[i].Y.ToString("R") + "\t"
                 + CustomTransformationSettings.EnteredToPoints[i].X.ToString("R") + "\t"
                 + CustomTransformationSettings.EnteredToPoints[i].Y.ToString("R");
            if (i < CustomTransformationSettings.EnteredFromPoints.Count - 1)
            {
                ret += "\n";
            }
        }
        // The clipboard is cleared even when there are no pairs, leaving it empty.
        Clipboard.Clear();
        if (!string.IsNullOrEmpty(ret))
        {
            Clipboard.SetText(ret);
        }
    }

    private void toolStripButtonImportFromXml_Click(object sender, EventArgs e)
    {
        try
        {
            string path = GuiHelpers.BrowseFile("XML|*.xml", 1,
                layer.Main.OtherSettings.DefaultDataDirectory, "VectorTransformationXmls", null);
            if (!string.IsNullOrEmpty(path))
            {
                XmlDocument doc = XmlHelper.LoadFromFile(path, out ExportImportSettings settings);
                ImportErrorLogger importErrorLogger = new ImportErrorLogger();
                // Only the first CustomTransformation node is read; it goes through
                // LoadCustomTransformation like any other load, and collected import problems are
                // logged afterwards.
                XmlNode customTransformationNode = XmlHelper.GetFirstNode(doc, "CustomTransformation");
                CustomTransformation customTransformation = CustomTransformation.ImportFromXml(settings, customTransformationNode, importErrorLogger);
                LoadCustomTransformation(customTransformation);
                importErrorLogger.GlobalLogErrorIfAny(null);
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
            string path = GuiHelpers.BrowseSaveFile("XML|*.xml", "xml",
                layer.Main.OtherSettings.DefaultDataDirectory, "VectorTransformationXmls", null, true, true, null);
            if (!string.IsNullOrEmpty(path))
            {
                ExportImportSettings settings = new ExportImportSettings(Path.GetDirectoryName(path));
                XmlDocument doc = XmlHelper.CreateEmptyDoc();
                XmlNode node = XmlHelper.createNode(doc, doc, "CustomTransformation");
                // The transformation is built from the current settings with the table's
                // TransToDest, just as for the layer, and written under a single root node.
                CustomTransformationSettings.GetTransformation(layer.FeatureTable.TransToDest).ExportToXml(settings, node);
                doc.Save(path);
            }
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private IContainer components;
    private DoubleBufferedDataGridView dataGridView1;
    private ToolStripEx toolStrip1;
    private ToolStripButton toolStripButton1;
    private Button btnShowHelp;
    private ToolStripButton toolStripButton_reset;
    private ToolStripButton toolStripButton_permanent;
    private ToolStripSeparator toolStripSeparator1;
    private Panel panel1;
    private ComboBox comboBox_transformationType;
    private Label label1;
    private ToolStripButton toolStripButton_fitDisplay;
    private DataGridViewTextBoxColumn fromX;
    private DataGridViewTextBoxColumn fromY;
    private DataGridViewTextBoxColumn toX;
    private DataGridViewTextBoxColumn toY;
    private DataGridViewTextBoxColumn Residual;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripButton toolStripButtonPasteFromClipboard;
    private ToolStripButton toolStripButtonCopyToClipboard;
    private ToolStripSeparator toolStripSeparator4;
    private ToolStripButton toolStripButtonImportFromXml;
    private ToolStripButton toolStripButtonExportToXml;

    /// <summary>
    /// The grid forbids the add-row, multi-selection and column sorting, so row index always equals
    /// list index, and Residual is read-only. RowsRemoved is wired in the constructor rather than
    /// here. Right-aligned toolbar items are laid out from the right edge in collection order.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(VectorGeoReferencingForm));
        DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
        btnShowHelp = new Button();
        panel1 = new Panel();
        toolStrip1 = new ToolStripEx();
        toolStripButton1 = new ToolStripButton();
        toolStripSeparator2 = new ToolStripSeparator();
        toolStripButton_permanent = new ToolStripButton();
        toolStripSeparator1 = new ToolStripSeparator();
        toolStripButton_reset = new ToolStripButton();
        toolStripButton_fitDisplay = new ToolStripButton();
        toolStripSeparator3 = new ToolStripSeparator();
        toolStripButtonPasteFromClipboard = new ToolStripButton();
        toolStripButtonCopyToClipboard = new ToolStripButton();
        toolStripSeparator4 = new ToolStripSeparator();
        toolStripButtonImportFromXml = new ToolStripButton();
        toolStripButtonExportToXml = new ToolStripButton();
        comboBox_transformationType = new ComboBox();
        label1 = new Label();
        dataGridView1 = new DoubleBufferedDataGridView();
        fromX = new DataGridViewTextBoxColumn();
        fromY = new DataGridViewTextBoxColumn();
        toX = new DataGridViewTextBoxColumn();
        toY = new DataGridViewTextBoxColumn();
        Residual = new DataGridViewTextBoxColumn();
        panel1.SuspendLayout();
        toolStrip1.SuspendLayout();
        ((ISupportInitialize)dataGridView1).BeginInit();
        SuspendLayout();
        // 
        // btnShowHelp
        // 
        resources.ApplyResources(btnShowHelp, "btnShowHelp");
        btnShowHelp.BackColor = Color.Transparent;
        btnShowHelp.Cursor = Cursors.Hand;
        btnShowHelp.FlatAppearance.BorderSize = 0;
        btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
        btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
        btnShowHelp.Image = ResLibViewerImages.help_unselected;
        btnShowHelp.Name = "btnShowHelp";
        btnShowHelp.TabStop = false;
        btnShowHelp.UseVisualStyleBackColor = true;
        // 
        // panel1
        // 
        resources.ApplyResources(panel1, "panel1");
        panel1.Controls.Add(btnShowHelp);
        panel1.Controls.Add(toolStrip1);
        panel1.Name = "panel1";
        // 
        // toolStrip1
        // 
        resources.ApplyResources(toolStrip1, "toolStrip1");
        toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
        toolStrip1.ImageScalingSize = new Size(24, 24);
        toolStrip1.Items.AddRange([toolStripButton1, toolStripSeparator2, toolStripButton_permanent, toolStripSeparator1, toolStripButton_reset, toolStripButton_fitDisplay, toolStripSeparator3, toolStripButtonPasteFromClipboard, toolStripButtonCopyToClipboard, toolStripSeparator4, toolStripButtonImportFromXml, toolStripButtonExportToXml]);
        toolStrip1.Name = "toolStrip1";
        // 
        // toolStripButton1
        // 
        toolStripButton1.Alignment = ToolStripItemAlignment.Right;
        toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
        toolStripButton1.Image = ResLibViewerImages.georeference_point;
        resources.ApplyResources(toolStripButton1, "toolStripButton1");
        toolStripButton1.Margin = new Padding(1, 1, 1, 2);
        toolStripButton1.Name = "toolStripButton1";
        toolStripButton1.Padding = new Padding(5, 0, 5, 0);
        // 
        // toolStripSeparator2
        // 
        toolStripSeparator2.Alignment = ToolStripItemAlignment.Right;
        toolStripSeparator2.Margin = new Padding(1, 1, 1, 2);
        toolStripSeparator2.Name = "toolStripSeparator2";
        resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
        // 
        // toolStripButton_permanent
        // 
        toolStripButton_permanent.Alignment = ToolStripItemAlignment.Right;
        toolStripButton_permanent.DisplayStyle = ToolStripItemDisplayStyle.Image;
        toolStripButton_permanent.Image = ResLibViewerImages.layer_export;
        resources.ApplyResources(toolStripButton_permanent, "toolStripButton_permanent");
        toolStripButton_permanent.Margin = new Padding(1, 1, 1, 2);
        toolStripButton_permanent.Name = "toolStripButton_permanent";
        toolStripButton_permanent.Click += toolStripButton_permanent_Click;
        // 
        // toolStripSeparator1
        // 
        toolStripSeparator1.Alignment = ToolStripItemAlignment.Right;
        toolStripSeparator1.Margin = new Padding(1, 1, 1, 2);
        toolStripSeparator1.Name = "toolStripSeparator1";
        resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
        // 
        // toolStripButton_reset
        // 
        toolStripButton_reset.Alignment = ToolStripItemAlignment.Right;
        toolStripButton_reset.DisplayStyle = ToolStripItemDisplayStyle.Image;
        toolStripButton_reset.Image = ResLibViewerImages.refresh;
        resources.ApplyResources(toolStripButton_reset, "toolStripButton_reset");
        toolStripButton_reset.Margin = new Padding(1, 1, 1, 2);
        toolStripButton_reset.Name = "toolStripButton_reset";
        toolStripButton_reset.Click += toolStripButton_reset_Click;
        // 
        // toolStripButton_fitDisplay
        // 
        toolStripButton_fitDisplay.Alignment = ToolStripItemAlignment.Right;
        toolStripButton_fitDisplay.DisplayStyle = ToolStripItemDisplayStyle.Image;
        toolStripButton_fitDisplay.Image = ResLibViewerImages.fittodisplay;
        resources.ApplyResources(toolStripButton_fitDisplay, "toolStripButton_fitDisplay");
        toolStripButton_fitDisplay.Margin = new Padding(1, 1, 1, 2);
        toolStripButton_fitDisplay.Name = "toolStripButton_fitDisplay";
        toolStripButton_fitDisplay.Click += toolStripButton_fitDisplay_Click;
        // 
        // toolStripSeparator3
        // 
        toolStripSeparator3.Alignment = ToolStripItemAlignment.Right;
        toolStripSeparator3.Margin = new Padding(1, 1, 1, 2);
        toolStripSeparator3.Name = "toolStripSeparator3";
        resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
        // 
        // toolStripButtonPasteFromClipboard
        // 
        toolStripButtonPasteFromClipboard.Alignment = ToolStripItemAlignment.Right;
        toolStripButtonPasteFromClipboard.DisplayStyle = ToolStripItemDisplayStyle.Image;
        toolStripButtonPasteFromClipboard.Image = ResLibViewerImages.pastefromclipboard;
        resources.ApplyResources(toolStripButtonPasteFromClipboard, "toolStripButtonPasteFromClipboard");
        toolStripButtonPasteFromClipboard.Margin = new Padding(1, 1, 1, 2);
        toolStripButtonPasteFromClipboard.Name = "toolStripButtonPasteFromClipboard";
        toolStripButtonPasteFromClipboard.Click += toolStripButtonPasteFromClipboard_Click;
        // 
        // toolStripButtonCopyToClipboard
        // 
        toolStripButtonCopyToClipboard.Alignment = ToolStripItemAlignment.Right;
        toolStripButtonCopyToClipboard.DisplayStyle = ToolStripItemDisplayStyle.Image;
        toolStripButtonCopyToClipboard.Image = ResLibViewerImages.copytoclipboard;
        resources.ApplyResources(toolStripButtonCopyToClipboard, "toolStripButtonCopyToClipboard");
        toolStripButtonCopyToClipboard.Margin = new Padding(1, 1, 1, 2);
        toolStripButtonCopyToClipboard.Name = "toolStripButtonCopyToClipboard";
        toolStripButtonCopyToClipboard.Click += toolStripButtonCopyToClipboard_Click;
        // 
        // toolStripSeparator4
        // 
        toolStripSeparator4.Alignment = ToolStripItemAlignment.Right;
        toolStripSeparator4.Margin = new Padding(1, 1, 1, 2);
        toolStripSeparator4.Name = "toolStripSeparator4";
        resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
        // 
        // toolStripButtonImportFromXml
        // 
        toolStripButtonImportFromXml.Alignment = ToolStripItemAlignment.Right;
        toolStripButtonImportFromXml.DisplayStyle = ToolStripItemDisplayStyle.Image;
        toolStripButtonImportFromXml.Image = ResLibViewerImages.import;
        resources.ApplyResources(toolStripButtonImportFromXml, "toolStripButtonImportFromXml");
        toolStripButtonImportFromXml.Margin = new Padding(1, 1, 1, 2);
        toolStripButtonImportFromXml.Name = "toolStripButtonImportFromXml";
        toolStripButtonImportFromXml.Click += toolStripButtonImportFromXml_Click;
        // 
        // toolStripButtonExportToXml
        // 
        toolStripButtonExportToXml.Alignment = ToolStripItemAlignment.Right;
        toolStripButtonExportToXml.DisplayStyle = ToolStripItemDisplayStyle.Image;
        toolStripButtonExportToXml.Image = ResLibViewerImages.export;
        resources.ApplyResources(toolStripButtonExportToXml, "toolStripButtonExportToXml");
        toolStripButtonExportToXml.Margin = new Padding(1, 1, 1, 2);
        toolStripButtonExportToXml.Name = "toolStripButtonExportToXml";
        toolStripButtonExportToXml.Click += toolStripButtonExportToXml_Click;
        // 
        // comboBox_transformationType
        // 
        resources.ApplyResources(comboBox_transformationType, "comboBox_transformationType");
        comboBox_transformationType.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBox_transformationType.FormattingEnabled = true;
        comboBox_transformationType.Name = "comboBox_transformationType";
        comboBox_transformationType.SelectedIndexChanged += comboBox_transformationType_SelectedIndexChanged;
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // dataGridView1
        // 
        dataGridView1.AllowUserToAddRows = false;
        dataGridView1.AllowUserToResizeColumns = false;
        dataGridView1.AllowUserToResizeRows = false;
        dataGridViewCellStyle1.BackColor = Color.WhiteSmoke;
        dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
        resources.ApplyResources(dataGridView1, "dataGridView1");
        dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dataGridView1.BackgroundColor = SystemColors.ControlLight;
        dataGridView1.BorderStyle = BorderStyle.Fixed3D;
        dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        dataGridView1.Columns.AddRange([fromX, fromY, toX, toY, Residual]);
        dataGridView1.MultiSelect = false;
        dataGridView1.Name = "dataGridView1";
        dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
        dataGridView1.CellEndEdit += dataGridView1_CellEndEdit;
        dataGridView1.RowHeaderMouseDoubleClick += dataGridView1_RowHeaderMouseDoubleClick;
        dataGridView1.RowStateChanged += dataGridView1_RowStateChanged;
        // 
        // fromX
        // 
        resources.ApplyResources(fromX, "fromX");
        fromX.Name = "fromX";
        fromX.SortMode = DataGridViewColumnSortMode.NotSortable;
        // 
        // fromY
        // 
        resources.ApplyResources(fromY, "fromY");
        fromY.Name = "fromY";
        fromY.SortMode = DataGridViewColumnSortMode.NotSortable;
        // 
        // toX
        // 
        resources.ApplyResources(toX, "toX");
        toX.Name = "toX";
        toX.SortMode = DataGridViewColumnSortMode.NotSortable;
        // 
        // toY
        // 
        resources.ApplyResources(toY, "toY");
        toY.Name = "toY";
        toY.SortMode = DataGridViewColumnSortMode.NotSortable;
        // 
        // Residual
        // 
        resources.ApplyResources(Residual, "Residual");
        Residual.Name = "Residual";
        Residual.ReadOnly = true;
        Residual.SortMode = DataGridViewColumnSortMode.NotSortable;
        // 
        // $this
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(label1);
        Controls.Add(comboBox_transformationType);
        Controls.Add(dataGridView1);
        Controls.Add(panel1);
        KeyPreview = true;
        Name = "VectorGeoReferencingForm";
        ShowIcon = false;
        panel1.ResumeLayout(false);
        panel1.PerformLayout();
        toolStrip1.ResumeLayout(false);
        toolStrip1.PerformLayout();
        ((ISupportInitialize)dataGridView1).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
