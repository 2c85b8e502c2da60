/*
 * Exports a feature layer's rows, all or only the selected ones, to a file, or as a plain table
 * when built with noGeometry. The constructor picks a default format and output path, takes the
 * layer's source spatial reference and builds the starting column list. The other handlers change
 * the path, spatial reference, column set and geometry type by writing into the form's fields.
 * button_start_Click reads those fields, deletes any existing target, orders the columns, runs the
 * export and can write symbology beside the file. setGeometryType runs again whenever the path may
 * change, since the geometry choice depends on the extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Data;
using QUARONEX;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    public partial class ExportFeatureClassForm : System.Windows.Forms.Form
    {
        public const string ExportFeatureTableHelpTopic = " ExportFeatureTable";
        public const string ExportTableHelpTopic = "ExportTable";

        private readonly FeatureLayer layer;
        private readonly bool noGeometry;
        private ISpatRef spatialReference;
        /// <summary>
        /// Set only when Start runs with a non-empty path, so callers read it after a
        /// DialogResult.OK.
        /// </summary>
        public string filepath;
        /// <summary>
        /// Columns to write; starts as every exportable column and is replaced by the field picker
        /// or narrowed by the hidden-column button.
        /// </summary>
        private List<DataColumn> exportColumns;
        /// <summary>
        /// Stays empty in table mode; geometry mode adds KML to the loader's supported formats.
        /// </summary>
        private readonly KnownFileExtension[] knownFileExtensions = {};
        /// <summary>
        /// Stored without the leading dot; the dot is added wherever it is used.
        /// </summary>
        private readonly string defaultExt;

        public ExportFeatureClassForm(FeatureLayer layer, bool noGeometry = false)
        {
            InitializeComponent();
            // Runs after InitializeComponent because it works on controls that must already exist.
            this.FixDpiScalingIssues();

            this.layer = layer;
            this.noGeometry = noGeometry;

            if (noGeometry)
            {
                // In table mode the configured format is kept only if it is gpkg; any other
                // default, such as "shp", falls back to "dbf".
                defaultExt = this.layer.Main.OtherSettings.DefaultVectorFormat.Equals("gpkg", StringComparison.OrdinalIgnoreCase) 
                    ? this.layer.Main.OtherSettings.DefaultVectorFormat : "dbf";
                this.panel1.Visible = false;
                // Shrinks the form by the hidden panel's height so no empty gap is left.
                Height -= panel1.Height;
                Text = ResLibViewerStrings.Export_Table;
            }
            else
            {
                knownFileExtensions = new [] { new KnownFileExtension(".kml", "KML", true) };
                // The configured format is used if the loader, with KML added, can create it;
                // otherwise shapefile.
                defaultExt = FeatureTableLoader.GetSupportedFileExtensions(knownFileExtensions).CanCreate("." + this.layer.Main.OtherSettings.DefaultVectorFormat) 
                    ? this.layer.Main.OtherSettings.DefaultVectorFormat : "shp";
            }
            // Starting path is the cleaned layer name plus "_Export" in the last used vector
            // output directory, passed through getFreeFilePath.
            textBox_file.Text = QUARONEX.LibGo.Helpers.FileHelpers.getFreeFilePath(
                GuiHelpers.GetInitialDirectory(GuiHelpers.VectorOutputRestoreKey, this.layer.Main.OtherSettings.DefaultDataDirectory),
                QUARONEX.LibGo.Helpers.FileHelpers.CleanFileName(this.layer.Name, true) + "_Export",
                "." + defaultExt, false);

            spatialReference = layer.FeatureTable.SrcSpatRef;
            textBox_SpatRef.Text = SpatRefHelpers.GetSpatRefWkt(spatialReference);

            if (!this.layer.FeatureTable.ZAware)
            {
                // Without Z the checkbox adds Z instead of dropping it, matching how
                // button_start_Click toggles hasZ.
                checkBox_dropZ.Text = ResLibViewerStrings.Make_Z_Aware;
            }

            // Selected-only starts checked only when the layer already has a selection.
            checkBox_selected.Checked = this.layer.SelectedFeatures.Count > 0;
            setGeometryType();
            exportColumns = getExportableColumns(this.layer.FeatureTable, false);

            // Custom order needs the layer's AttributeOrder, so the option is off without one.
            checkBox_customOrder.Enabled = this.layer.AttributeOrder != null;
            buttonDeactivateHidden.Enabled = this.layer.FeatureTable.ColumnHelpers.Any(c => c.HiddenColumnHelper is AlwaysHiddenColumnHelper);

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, noGeometry ? ExportTableHelpTopic : ExportFeatureTableHelpTopic);
        }

        /// <summary>
        /// Skips the temporary FID column and any column that CreateColumnCopy returns null for;
        /// with visibleOnly, always-hidden columns are skipped as well.
        /// </summary>
        private static List<DataColumn> getExportableColumns(FeatureTable featureTable, bool visibleOnly)
        {
            var columns = new List<DataColumn>();
            var copiedNames = new List<string>();
            foreach (DataColumn c in featureTable.Columns)
            {
                if (featureTable.IsTempFidColumn(c.Ordinal) 
                    || FeatureTableHelpers.CreateColumnCopy(c, copiedNames, true, true, null) == null) continue;
                if (visibleOnly && featureTable.GetColumnHelper(c)?.HiddenColumnHelper?.AlwaysHidden == true) continue;
                columns.Add(c);
            }
            return columns;
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            string filter;
            if (noGeometry)
            {
                // Table mode offers a fixed list of formats instead of asking the loader.
                filter = "DBF|*.dbf|CSV|*.csv|GeoPackage|*.gpkg|Excel|*.xlsx";
            }
            else
            {
                filter = FeatureTableLoader.GetSupportedFileExtensions(knownFileExtensions).GetCreateFileFilter();
            }

            var dataPath = BrowseHelpers.BrowseSaveVector(filter, defaultExt,layer.Main,
                GuiHelpers.VectorOutputRestoreKey, "Export", new BaseLayer[] { layer });

            // An empty result keeps the current path.
            if (!string.IsNullOrEmpty(dataPath))
            {
                textBox_file.Text = dataPath;
            }
            // Rechecked because the chosen extension decides whether a shapefile geometry type
            // must be picked.
            setGeometryType();
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, Text,
                    MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }
            filepath = textBox_file.Text;

            try
            {
                // Shapefiles go through DeleteShapeFile; other targets are deleted as a single
                // file.
                if (textBox_file.Text.EndsWith(".shp", StringComparison.InvariantCultureIgnoreCase))
                {
                    QUARONEX.LibGo.Helpers.FileHelpers.DeleteShapeFile(textBox_file.Text);
                }
                else
                {
                    QUARONEX.LibGo.Helpers.FileHelpers.DeleteFile(textBox_file.Text);
                }

                IEnumerable<FeatureRow> rows = layer;
                if (checkBox_selected.Checked) rows = layer.SelectedFeatures;

                var hasZ = layer.FeatureTable.ZAware;
                // The checkbox flips the table's Z setting: a Z-aware table exports without Z, and
                // a table without Z gains it.
                if (checkBox_dropZ.Checked) hasZ = !hasZ;
                var shapeType = layer.ShapeType;
                // Table mode writes no geometry, whatever the shape controls say.
                if (noGeometry)
                {
                    shapeType = GeometryType.Unknown;
                    hasZ = false;
                }
                else if (comboBox_ShapeType.Enabled)
                {
                    // The combo is enabled only for a .shp target of unknown or mixed geometry.
                    shapeType = (GeometryType)comboBox_ShapeType.SelectedValue;
                }

                var columns = exportColumns;
                // AttributeOrder maps a column ordinal to its display slot. With ordinals 0, 1, 2
                // and order [2, 0, 1], the slots hold columns 1, 2, 0, which becomes the export
                // order. Slots left null, for deselected columns or the temporary FID, are
                // skipped.
                if (checkBox_customOrder.Checked && layer.AttributeOrder != null)
                {
                    columns = new List<DataColumn>();
                    var attributeOrder = new DataColumn[layer.AttributeOrder.Length];
                    foreach (DataColumn c in exportColumns)
                        if (!layer.FeatureTable.IsTempFidColumn(c.Ordinal)) attributeOrder[layer.AttributeOrder[c.Ordinal]] = c;
                    for (var i = 0; i < attributeOrder.Length; i++) if (attributeOrder[i] != null) columns.Add(attributeOrder[i]);
                }

                using (ProcessInfo.Create(out ProcessInfo pi, Text))
                {
                    try
                    {
                        // The returned object is disposed at once, so only the written file
                        // remains.
                        FeatureTableHelpers.ExportFeatureTable(pi, filepath, layer.FeatureTable,
                            rows, spatialReference, shapeType, hasZ, columns).Dispose();
                    }
                    catch (Exception ex)
                    {
                        // Errors go to the process log, and the early return keeps the dialog open
                        // and skips the symbology export.
                        pi.LogError(ex);
                        return;
                    }
                }

                // The symbology file shares the export path, with the extension changed to .sym.
                if (checkBox_ExportSymbology.Checked) layer.ExportSymbology(Path.ChangeExtension(filepath, ".sym"));
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // Catches failures in deleting the old file or preparing the export; the dialog
                // stays open.
                GlobalLog.LogError(ex);
            }
        }

        private void button_selSpatRef_Click(object sender, EventArgs e)
        {
            spatialReference = SelectSpatialReferenceForm.SelectSpatialReference(spatialReference, layer.Main);
            textBox_SpatRef.Text = SpatRefHelpers.GetSpatRefWkt(spatialReference);
        }

        private void button_mapSpatRef_Click(object sender, EventArgs e)
        {
            spatialReference = layer.Main.SpatialReference;
            // Switches the export to the map's spatial reference rather than the layer's source
            // one.
            textBox_SpatRef.Text = SpatRefHelpers.GetSpatRefWkt(spatialReference);
        }

        private void checkBox_selected_CheckedChanged(object sender, EventArgs e)
        {
            // Only warns; the box stays checked, and exporting then uses the empty selection.
            if (checkBox_selected.Checked && layer.SelectedFeatures.Count == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_in_this_Layer, Text,
                    MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// A shapefile holds one geometry type, so a layer of unknown or mixed geometry exported to one picks the
        /// type in the combo; otherwise the combo is off and the layer's own type is written.
        /// </summary>
        private void setGeometryType()
        {
            // Needed only for shapefile output of a layer whose type is Unknown or
            // GeometryCollection, and never in table mode.
            bool choose = !noGeometry
                && (layer.ShapeType == GeometryType.Unknown || layer.ShapeType == GeometryType.GeometryCollection)
                && textBox_file.Text.EndsWith(".shp", StringComparison.InvariantCultureIgnoreCase);
            // The data source is set once; later calls only switch Enabled, so an earlier choice
            // is kept.
            if (choose && comboBox_ShapeType.DataSource == null)
            {
                comboBox_ShapeType.DisplayMember = "Name";
                comboBox_ShapeType.ValueMember = "Value";
                comboBox_ShapeType.DataSource = QUARONEX.LibGo.PropertyBag.Localization.LocalizedEnums.Default.GetEnumLocalization<GeometryType>()
                    .GetSomeLocVals(GeometryType.Point, GeometryType.MultiPoint, GeometryType.Polyline, GeometryType.MultiPolygon);
            }
            comboBox_ShapeType.Enabled = choose;
        }

        private void textBox_file_Leave(object sender, EventArgs e)
        {
            // Covers paths typed by hand, which do not pass through the browse handler.
            setGeometryType();
        }

         private void button_fields_Click(object sender, EventArgs e)
        {
            // The picker lists every exportable column with the current set preselected, and OK
            // replaces that set in the order SelectedObjects returns.
            var availableFields = getExportableColumns(layer.FeatureTable, false);
            var form = new MultiSelectFromTreeForm(ResLibViewerStrings.Select_Fields, ResLibViewerStrings.Fields_,
                availableFields, exportColumns, "ColumnName");
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK) 
                exportColumns = new List<DataColumn>(form.SelectedObjects.Cast<DataColumn>());
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Only narrows the current set; removed columns come back through the field picker.
            exportColumns = exportColumns.Where(c => !(layer.FeatureTable.GetColumnHelper(c)?.HiddenColumnHelper is AlwaysHiddenColumnHelper)).ToList();
        }
    }
}
