/*
 * Runs a dialog where the user picks a geometry type, a target file, an optional spatial reference
 * and a grid of attribute fields, then creates an empty feature table from them. Grid rows hold a
 * name string, a FeatureFieldType value and, for strings only, a length kept as text. The grid can
 * be edited by hand, filled from another open feature layer's columns, and reordered or trimmed
 * with the arrow and remove buttons. Pressing OK checks every row, adds optional geometry-info
 * columns, and asks FeatureTableLoader to create the file. The FeatureTable property is then set
 * and the dialog closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    public partial class CreateShapefileForm : Form
    {
        /// <summary>
        /// Also used to build the layer tree for copying fields and to supply
        /// DataLayerSpatialReference when the table is created.
        /// </summary>
        private readonly MapViewerManager main; // for bringing up the datum selection form, and for browsing
        /// <summary>
        /// Stays null until the user picks one with button_selSpatRef, and is passed as it is to
        /// CreateNew.
        /// </summary>
        private ISpatRef spatRef; // the selected spatial reference
        /// <summary>
        /// Set only by a successful OK click; after Cancel, or when an error is caught, it keeps
        /// its previous value.
        /// </summary>
        public FeatureTable FeatureTable { get; private set; } // the created table        
        /// <summary>
        /// Field types that buttonCopyFields_Click will accept; a source column whose type maps to
        /// none of these is not offered for copying.
        /// </summary>
        private static readonly FeatureFieldType[] allowedFieldTypes = [
            FeatureFieldType.String,
            FeatureFieldType.Integer,
            FeatureFieldType.Double,
            FeatureFieldType.Float,
            FeatureFieldType.Boolean,
            FeatureFieldType.DateTime, // DateOnly, TimeOnly
            FeatureFieldType.ShortInteger, FeatureFieldType.ShortInteger,
            FeatureFieldType.ShortInteger, FeatureFieldType.Integer,
            FeatureFieldType.LongInteger, FeatureFieldType.LongInteger,
            FeatureFieldType.LongInteger,
        ];

        /// <summary>
        /// Makes the length cell read-only unless the same row's type cell holds
        /// FeatureFieldType.String, so only text fields carry a length.
        /// </summary>
        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // see comment below: this sorts out changing the column length

            if (e.ColumnIndex == colFieldLength.Index)
            {
                // The type cell is read from the same row as the cell being edited, because the
                // column index in e refers to the length column.
                var cell = dataGridView1.Rows[e.RowIndex].Cells[this.colFieldType.Index];
                var val = cell.Value as FeatureFieldType?;
                if ((val == null) || ((FeatureFieldType)val != FeatureFieldType.String))
                {
                    e.Cancel = true; // cell not editable unless it's a string
                }
            }
        }

        /// <summary>
        /// After the type cell is edited, this keeps the length cell consistent with the chosen
        /// type.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == this.colFieldType.Index)
            {
#pragma warning disable JFL0013 // Simplify readability by using pattern matching expressions
                var row = dataGridView1.Rows[e.RowIndex];
                var cell = row.Cells[this.colFieldType.Index];
                var val = cell.Value as FeatureFieldType?;
                if ((val == null) || ((FeatureFieldType)val != FeatureFieldType.String))
#pragma warning restore JFL0013 // Simplify readability by using pattern matching expressions
                {
                    // field length is unecessary for non-string fields - better to make it null 
                    // in case we come backfrom string to a non-string type

                    row.Cells[colFieldLength.Index].Value = null;
                }
                else
                {
                    // if it's a string and nothing has been entered, put in a default

                    if (row.Cells[colFieldLength.Index].Value == null)
                    {
                        // Stored as a string, not an int, because btnOk_Click reads the length
                        // with "as string" before parsing it; an int here would fail that cast and
                        // be reported as a missing length.
                        row.Cells[colFieldLength.Index].Value = "254";
                    }
                }
            }
        }

        /// <summary>
        /// InitializeComponent must run before anything else touches the controls; this overload
        /// leaves the shape type combo without a data source.
        /// </summary>
        public CreateShapefileForm(MapViewerManager main)
        {
            InitializeComponent();

            this.main = main;
        }

        /// <summary>
        /// Starts with the given geometry type and Z setting chosen.
        /// </summary>
        public CreateShapefileForm(GeometryType shapeType, bool zAware, MapViewerManager main) : this(main)
        {
            // DisplayMember and ValueMember are set before DataSource, so the list shows localized
            // names and SelectedValue returns the GeometryType itself.
            cbShapeType.DisplayMember = "Name";
            cbShapeType.ValueMember = "Value";
            // Only four geometry types are offered: Point, MultiPoint, Polyline and Polygon.
            cbShapeType.DataSource = QUARONEX.LibGo.PropertyBag.Localization.LocalizedEnums.Default.GetEnumLocalization<GeometryType>()
                .GetSomeLocVals(GeometryType.Point, GeometryType.MultiPoint, GeometryType.Polyline, GeometryType.Polygon);
            // Selecting the value here can raise SelectedIndexChanged, which sets the enabled
            // state of the Z, geo-info and spatial reference controls.
            cbShapeType.SelectedValue = shapeType;
            chkZAware.Checked = zAware;
        }

        /// <summary>
        /// Checks the grid row by row and stops at the first problem, which is shown in a warning
        /// box while the dialog stays open. Exceptions from creating the table are logged and also
        /// leave the dialog open.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                var zAware = chkZAware.Checked;

                // if the filename doesn't have a valid extension, append the default one

                var shapeType = (GeometryType)cbShapeType.SelectedValue;
                var filename = txtFile.Text;
                // An extension is appended only when the name has none. For example "roads"
                // becomes "roads.shp", while "roads.gpkg" is left alone.
                if (String.IsNullOrEmpty(System.IO.Path.GetExtension(filename)) && !filename.EndsWith(".shp", StringComparison.InvariantCultureIgnoreCase))
                {
                    filename += ".shp";
                }

                // create special column names object

                var specialColumnNames = LibGo.Data.Feature.SpecialColumns.SpecialColumnNames.CreateDefault(LibGo.Data.Feature.SpecialColumns.SpecialColumnNamesDefaultsType.GeoPackage);

                // set up the field descriptions

                string? errMsg = null;
                // Reserved names are held in upper case. Comparing them against the upper-cased
                // field name makes "fid" or "Shape" clash as well.
                var reservedFieldNames = new UniqueList<string> { "FID", "OID", "SHAPE" };
                // Keyed by the upper-cased name, so "Name" and "NAME" count as duplicates.
                var cols = new Dictionary<string, DataColumn>();
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    // The grid's empty new-row placeholder is skipped, so an untouched grid
                    // produces no attribute columns and the table is created with geometry only.
                    if (!row.IsNewRow)
                    {
                        var name = row.Cells[this.colFieldName.Index].Value as string;
                        if (DataTableHelpers.ContainsInvalidFieldNameChars(name))
                        {
                            errMsg = ResLibViewerStrings.Invalid_field_name + ": " + name;
                            break;
                        }
                        var type = row.Cells[this.colFieldType.Index].Value as FeatureFieldType?;
                        DataColumn? col = null;
                        if (!String.IsNullOrEmpty(name) && type.HasValue)
                        {
                            if (type.Value == FeatureFieldType.String)
                            {
                                int length;
                                // Any whole number above -2 is accepted, so -1 and 0 pass. Text
                                // such as "abc", an empty cell, or a value that is not a string
                                // all give the length error.
                                if (int.TryParse(row.Cells[this.colFieldLength.Index].Value as string, out length) && (length > -2))
                                {
                                    col = DataTableHelpers.CreateColumn(name, typeof(string), null, true, length);
                                }
                                else
                                {
                                    errMsg = ResLibViewerStrings.You_need_to_specify_the_text_field_length;
                                }
                            }
                            else
                            {
                                col = DataTableHelpers.CreateColumn(name, type.Value.GetDataType(), null, true);
                            }

                            if (col != null)
                            {
                                // The column was already built with the original casing; only the
                                // duplicate and reserved checks use the upper-cased form.
                                var normalised = name.ToUpper();
                                if (reservedFieldNames.Contains(normalised))
                                {
                                    errMsg = String.Format(ResLibViewerStrings.This_fieldname_0_is_reserved, name);
                                }
                                else
                                {
                                    if (!cols.TryAdd(normalised, col))
                                    {
                                        errMsg = String.Format(ResLibViewerStrings.This_fieldname_0_is_used_more_than_once, name);
                                    }
                                }
                            }
                        }
                        else
                        {
                            errMsg = ResLibViewerStrings.You_need_to_specify_all_the_field_names_and_types;
                        }

                        // The first error ends the loop, so later rows are not checked and only
                        // one message is shown.
                        if (errMsg != null)
                        {
                            break;
                        }
                    }
                }
                if (errMsg != null)
                {
                    MessageBoxEx.Show(errMsg, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }

                // Attribute columns come from the dictionary's values, and any geometry-info
                // columns go after them.
                var columns = new List<DataColumn>(cols.Values);
                if (chkCreateGeoInfoFields.Checked)
                {
                    // add in the spatial columns if asked

                    var missing = specialColumnNames.GetMissingGeometryColumns(columns, shapeType, zAware, true);
                    // A null or empty result from GetMissingGeometryColumns adds nothing.
                    if ((missing != null) && (missing.Count > 0))
                    {
                        columns.AddRange(missing);
                    }
                }

                // use spatial reference from Map Viewer's DataLayerSpatialReference

                this.FeatureTable = FeatureTableLoader.CreateLoader(filename, null, null, specialColumnNames).CreateNew(shapeType, zAware, columns, spatRef, main.DataLayerSpatialReference);
                // Setting DialogResult before Close lets a caller using ShowDialog see OK and then
                // read FeatureTable.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// All three dependent controls are switched back on first, so moving away from MultiPatch
        /// or None restores them before the switch disables any for the new type.
        /// </summary>
        private void cbShapeType_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.button_selSpatRef.Enabled = true;
            this.chkCreateGeoInfoFields.Enabled = true;
            this.chkZAware.Enabled = true;

            switch ((GeometryType)cbShapeType.SelectedValue)
            {
                case GeometryType.MultiPatch:

                    chkZAware.Enabled = false;
                    chkCreateGeoInfoFields.Enabled = false;

                    break;

                case GeometryType.None:
                    // For a table with no geometry, the file name is changed to a non-shape
                    // format: "a.shp" becomes "a.dbf", and anything else, such as "a.txt", becomes
                    // "a.gpkg". Changing the text also runs txtFile_TextChanged.
                    if (!String.IsNullOrWhiteSpace(txtFile.Text))
                    {
                        if (txtFile.Text.EndsWith(".shp", StringComparison.InvariantCultureIgnoreCase))
                        {
                            txtFile.Text = Path.ChangeExtension(txtFile.Text, "dbf");
                        }
                        else
                        {
                            txtFile.Text = Path.ChangeExtension(txtFile.Text, "gpkg");
                        }
                    }
                    button_selSpatRef.Enabled = false;
                    chkCreateGeoInfoFields.Enabled = false;
                    chkZAware.Enabled = false;
                    break;
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Only the name without its extension is offered as the suggestion; an empty result,
            // as from cancelling, leaves the text box unchanged.
            var filename = Helpers.BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, PathEx.GetFileNameWithoutExtension(txtFile.Text));
            if (!String.IsNullOrEmpty(filename))
            {
                txtFile.Text = filename;
            }
        }

        private void button_selSpatRef_Click(object sender, EventArgs e)
        {
            spatRef = SelectSpatialReferenceForm.SelectSpatialReference(null, main);
            // The box is read-only and shows the chosen reference as WKT.
            textBox_SpatRef.Text = spatRef.GetSpatRefWkt();
        }

        /// <summary>
        /// Names end up limited to 10 characters for .shp and .dbf targets and 255 otherwise.
        /// MaxInputLength only limits typing, so names already in the grid or added by copying are
        /// not cut short.
        /// </summary>
        private void txtFile_TextChanged(object sender, EventArgs e)
        {
            // make sure the user can't add any fields with invalid field names for that filetype

            if (((txtFile.Text != null) && txtFile.Text.EndsWith(".shp", StringComparison.OrdinalIgnoreCase)) || ((txtFile.Text != null) && txtFile.Text.EndsWith(".dbf", StringComparison.OrdinalIgnoreCase)))
            {
                colFieldName.MaxInputLength = 10;
            }
            else
            {
                colFieldName.MaxInputLength = 255;
            }
        }

        /// <summary>
        /// Lets the user pick an open feature layer, then a subset of its columns, and appends one
        /// grid row per chosen column.
        /// </summary>
        private void buttonCopyFields_Click(object sender, EventArgs e)
        {
            // choose an open layer from which to copy the fields

            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new FeatureLayerClassifier(), null);
            var selectLayer = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, null);
            if (GuiHelpers.ShowDialogEx(selectLayer) == DialogResult.OK)
            {
                // populate list of data columns we can copy

                var dataColumns = new List<Tuple<string, DataColumn>>();
                // The tree is built with FeatureLayerClassifier, and the selected object is cast
                // to FeatureLayer to reach its table.
                var table = ((FeatureLayer)selectLayer.SelectedObject).FeatureTable;
                foreach (DataColumn col in table.Columns)
                {
                    // if the column type can be stored in the field grid and it's not already being used

                    if (!table.IsPrimaryKey(col.Ordinal) && !this.dataGridView1.Rows.Cast<DataGridViewRow>().Any(r =>
                        String.Equals(col.ColumnName, r.Cells[this.colFieldName.Index].Value as string, StringComparison.OrdinalIgnoreCase)) &&
                        allowedFieldTypes.Contains(col.DataType.GetFieldType()))
                    {
                        dataColumns.Add(new Tuple<string, DataColumn>(col.GetColumnNameAndType(), col));
                    }
                }

                // show available data columns in a multi select form

                var selectColumns = new MultiSelectFromTreeForm(ResLibViewerStrings.Select_Fields_to_be_copied, ResLibViewerStrings.Fields_, dataColumns, null, "Item1");
                if (GuiHelpers.ShowDialogEx(selectColumns) == DialogResult.OK)
                {
                    foreach (var col in selectColumns.SelectedObjects.Cast<Tuple<string, DataColumn>>())
                    {
                        // The length goes in as text from MaxLength for string columns, matching
                        // how btnOk_Click parses it, and is null for every other type.
                        this.dataGridView1.Rows.Add([col.Item2.ColumnName,
                            col.Item2.DataType.GetFieldType(),
                            (col.Item2.DataType == typeof(string)) ? col.Item2.MaxLength.ToString() : null]);
                    }
                }
            }
        }

        /// <summary>
        /// If committing the current edit fails, EndEdit returns false and nothing is removed. The
        /// new-row placeholder can never be removed.
        /// </summary>
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            // remove the selected row(s)

            if (this.dataGridView1.EndEdit())
            {
                foreach (DataGridViewRow row in this.dataGridView1.SelectedRows)
                {
                    if (!row.IsNewRow)
                    {
                        this.dataGridView1.Rows.Remove(row);
                    }
                }
            }
        }

        /// <summary>
        /// Rows are handled from the top down, and list collects each row's final index so the
        /// selection can be restored afterwards. A row stays put if it is first or if the row above
        /// is a selected row that could not move. For example, with rows 0 and 1 selected, neither
        /// moves; with rows 2 and 3 selected, they become rows 1 and 2.
        /// </summary>
        private void buttonUp_Click(object sender, EventArgs e)
        {
            // moves the selected row or rows up the list one row

            if (this.dataGridView1.EndEdit())
            {
                var list = new List<int>();
                foreach (var row in this.dataGridView1.SelectedRows.OfType<DataGridViewRow>().OrderBy(p => p.Index))
                {
                    if (!row.IsNewRow && (row.Index > 0) && !list.Contains(row.Index - 1))
                    {
                        // the row above is not being moved, so we can move this one up

                        var newIndex = row.Index - 1;
                        // Moving is done by inserting a copy of the three cell values above the
                        // row and then removing the original. Only cell values move with it, so
                        // the copy is a new row object.
                        this.dataGridView1.Rows.Insert(newIndex, [row.Cells[0].Value, row.Cells[1].Value, row.Cells[2].Value]);
                        this.dataGridView1.Rows.Remove(row);
                        list.Add(newIndex);
                    }
                    else
                    {
                        // we can't move that row up, so just save it's position for reselection later

                        list.Add(row.Index);
                    }
                }

                // Selection is rebuilt from the saved indices, because the moved rows are new
                // objects.
                this.dataGridView1.ClearSelection();
                list.ForEach(p => this.dataGridView1.Rows[p].Selected = true);
            }
        }

        /// <summary>
        /// The mirror of buttonUp_Click, handled from the bottom up so that a row that is blocked
        /// stops the selected rows above it.
        /// </summary>
        private void buttonDown_Click(object sender, EventArgs e)
        {
            // moves the selected row or rows down the list by one row

            if (this.dataGridView1.EndEdit())
            {
                var list = new List<int>();
                foreach (var row in this.dataGridView1.SelectedRows.OfType<DataGridViewRow>().OrderByDescending(p => p.Index))
                {
                    // RowCount includes the new-row placeholder at the end. With four data rows
                    // RowCount is 5, so only indices 0 to 2 can move down, since index 3 is the
                    // last data row.
                    if (!row.IsNewRow && (row.Index < this.dataGridView1.RowCount - 2) && !list.Contains(row.Index + 1))
                    {
                        // we're not at the end of the grid, so we can move the row down one

                        var newIndex = row.Index + 1;
                        // The copy is inserted two places below the row, because the original is
                        // still in place; removing the original then leaves the copy exactly one
                        // place lower. For example, row 2 is copied to index 4, and after removal
                        // it sits at 3.
                        this.dataGridView1.Rows.Insert(newIndex + 1, [row.Cells[0].Value, row.Cells[1].Value, row.Cells[2].Value]);
                        this.dataGridView1.Rows.Remove(row);
                        list.Add(newIndex);
                    }
                    else
                    {
                        // we can't move it, so just save its position for repositning later

                        list.Add(row.Index);
                    }
                }

                this.dataGridView1.ClearSelection();
                list.ForEach(p => this.dataGridView1.Rows[p].Selected = true);
            }
        }
    }
}
