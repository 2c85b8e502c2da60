/*
 * Splits the features of a chosen feature layer into one new vector file per distinct value of a
 * chosen attribute column, all written below an output folder. The input layer is picked through a
 * tree dialog, and SetInputLayer then fills the column combo box. The start handler makes two
 * passes over the same features. The first pass collects the distinct values and their target
 * paths, and stops if any target file exists. The second pass copies each row's attributes and
 * geometry into a per-value table. The tables are then saved and disposed, warnings are shown, and
 * the new files can be added to the map.
 */
using System.Collections.Generic;
using System.Data;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Forms
{
    // ReSharper disable once InconsistentNaming
    public partial class FeatureClassSplitByAttributeForm : Form
    {
        /// <summary>
        /// Source of settings (default format, close-on-success), the layer group for the picker,
        /// and the call that loads the new files onto the map.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Stays null until a layer is picked; it is set only through SetInputLayer, and the start
        /// handler refuses to run while it is null.
        /// </summary>
        private FeatureLayer inputLayer;


        public FeatureClassSplitByAttributeForm(MapViewerManager main)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.main = main;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            //Input checks
            DataColumn labelAttributeField = comboBox_NameField.SelectedItem as DataColumn;
            // These three inputs are the only checks; the output folder need not exist yet because
            // it is created later.
            if (inputLayer == null || string.IsNullOrEmpty(textBox_folder.Text) || labelAttributeField == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }

            //Initializing
            // add final backslash so we can just add the to the save file path in the next steps
            string folderPath = textBox_folder.Text.FolderNameWithFinalBSlash();
            
            int totalNumber;
            IEnumerable<FeatureRow> inputFeatures;


            // totalNumber must count exactly what inputFeatures enumerates, because it is the
            // divisor for the progress fraction.
            if (checkBox_selected.Checked)
            {
                inputFeatures = inputLayer.SelectedFeatures;
                totalNumber = inputLayer.SelectedFeatures.Count;
            }
            else
            {
                inputFeatures = inputLayer;
                totalNumber = inputLayer.FeatureCount;
            }

            List<string> allNameValues = new List<string>();
            List<string> allFilePaths = new List<string>();
            // Uses the default vector format when the loader can create it (KML is added as an
            // extra known extension), otherwise "shp". For example, a default of "gpkg" that
            // CanCreate(".gpkg") accepts gives ".gpkg".
            string fileExtension = "." + (FeatureTableLoader.GetSupportedFileExtensions(new[] { new KnownFileExtension(".kml", "KML", true) }).CanCreate("." + main.OtherSettings.DefaultVectorFormat)
                ? main.OtherSettings.DefaultVectorFormat
                : "shp");

            // The input file's own extension wins when it can be created; Path.GetExtension
            // already includes the leading dot.
            if (!string.IsNullOrEmpty(inputLayer.FilePath))
            {
                string tmpExtension = Path.GetExtension(inputLayer.FilePath);
                if (FeatureTableLoader.GetSupportedFileExtensions(new[] { new KnownFileExtension(".kml", "KML", true) }).CanCreate(tmpExtension))
                {
                    fileExtension = tmpExtension;
                }
            }

            // collect the distinct name values and the file path for each of them
            foreach (FeatureRow row in inputFeatures)
            {
                //Get Attribute for computation:
                string nameValue = "[NULL]";
                // Rows with a null value all fall into a single "[NULL]" group.
                if (!row.IsNull(labelAttributeField))
                    nameValue = row[labelAttributeField].ToString().CleanFileName(true);

                // Values are deduplicated case-insensitively. The first spelling met names the
                // file, so "Forest" followed by "forest" gives one file ending in "_Forest".
                // allNameValues and allFilePaths stay parallel, and the table loop below pairs
                // them by index.
                if (!allNameValues.Contains(nameValue.ToLower()))
                {
                    allNameValues.Add(nameValue.ToLower());
                    //then also get the "real" NameValue String from the Attibute, so Case is the same as written in the Source-Attribute-Field
                    string fileName = Path.GetFileNameWithoutExtension(inputLayer.Name.CleanFileName(true)) + "_" + nameValue + fileExtension;

                    // With separate directories checked, each value gets a subfolder named after
                    // it, for example folder\Forest\layer_Forest.shp.
                    string savePath = checkBoxCreateSeparateDirectories.Checked ? Path.Combine(folderPath, nameValue, fileName) : Path.Combine(folderPath, fileName);
                    //if the file already exists, return with error
                    if (File.Exists(savePath))
                    {
                        // The check aborts before any table is created, so nothing has been
                        // written yet.
                        MessageBoxEx.Show(ResLibViewerStrings.File_already_exists_please_choose_another_filename, Text, MessageBoxExButtons.OK,
                            MessageBoxExIcon.Warning);
                        return;
                    }
                    else
                    {
                        allFilePaths.Add(savePath);
                    }
                }
            }


            // create serparate FeatureTables for all different name values. the feature tables are stored with the name value as the key.
            // for each different table a new filepath is used, the file paths have already been checked
            UniqueList<string> alreadyDoneWarnings = new UniqueList<string>();
            // Keyed by the lowercased value; each entry holds the new table and the mappings from
            // source column (A) to target column (B).
            Dictionary<string, Tuple<FeatureTable, DataColumnMapping[]>> tables = new Dictionary<string, Tuple<FeatureTable, DataColumnMapping[]>>();
            for (int i = 0; i < allNameValues.Count; i++)
            {
                string nameValue = allNameValues[i];
                string path = allFilePaths[i];
                DataColumnMapping[] newCols;
                // Warnings from the copy (e.g. column changes) collect in alreadyDoneWarnings
                // alongside the truncation warnings added later.
                FeatureTable tmp = inputLayer.FeatureTable.CreateEmptyFeatureTableCopy(path,
                    inputLayer.ShapeType,
                    inputLayer.ZAware,
                    inputLayer.FeatureTable.SrcSpatRef,
                    inputLayer.FeatureTable.DestSpatRef,
                    null,
                    ref alreadyDoneWarnings,
                    out newCols);
                // Editing must be started so rows can be attached; StopEditing below ends it and
                // saves.
                tmp.StartEditing();
                tables.Add(nameValue, new Tuple<FeatureTable, DataColumnMapping[]>(tmp, newCols));
            }

            Cursor = Cursors.WaitCursor;
            try
            {
                // pb is null when the process info offers no progress bar, so every progress call
                // is guarded.
                using (ProcessInfo.Create(out var pi, Text))
                using (var pb = pi.Pbc?.Create(Text))
                {
                    //Start computation:
                    if (!Directory.Exists(folderPath))
                        Directory.CreateDirectory(folderPath);

                    // A double so that i / totalNumber is a fractional division and not an integer
                    // one.
                    double i = 0.0;

                    // The key must be derived exactly as in the first pass, lowercasing included;
                    // otherwise the dictionary lookup below would throw KeyNotFoundException.
                    foreach (FeatureRow row in inputFeatures)
                    {
                        //Get Attribute for computation:
                        string nameValue = "[NULL]";
                        if (!row.IsNull(labelAttributeField))
                            nameValue = row[labelAttributeField].ToString().CleanFileName(true);
                        nameValue = nameValue.ToLower();

                        if (pb != null)
                            pb.SetProgress((i++) / totalNumber);
                        FeatureRow newRow = tables[nameValue].Item1.CreateAndAttachNewFeature();
                        newRow.BeginEdit();
                        foreach (DataColumnMapping cols in tables[nameValue].Item2)
                        {
                            // Strings longer than a positive target MaxLength are cut (DataColumn
                            // uses -1 for unlimited). A 14-character value into MaxLength 10 keeps
                            // the first 10 characters and records a warning naming the source
                            // column.
                            if (cols.B.DataType == typeof(string) && !row.IsNull(cols.A) && cols.B.MaxLength > 0 && row[cols.A].ToString().Length > cols.B.MaxLength)
                            {
                                newRow[cols.B] = row[cols.A].ToString().Substring(0, cols.B.MaxLength);
                                alreadyDoneWarnings.Add(String.Format(ResLibGoStrings.Value_in_field__0__too_long__truncating_, cols.A.ColumnName));
                            }
                            else
                            {
                                newRow[cols.B] = row[cols.A];
                            }
                        }
                        newRow.EndEdit();
                        newRow.Geometry = row.Geometry;
                    }

                }

                // StopEditing with true saves each table before it is disposed.
                foreach (Tuple<FeatureTable, DataColumnMapping[]> table in tables.Values)
                {
                    table.Item1.StopEditing(ProcessInfo.NoDialog, true);
                    table.Item1.Dispose();
                }

                // All collected warnings are joined, one per line, into one message box.
                if (alreadyDoneWarnings.Count > 0)
                {
                    var message = "";
                    foreach (string warning in alreadyDoneWarnings)
                    {
                        message += warning + "\r\n";
                    }
                    MessageBoxEx.Show(message, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                }

                // allFilePaths is empty only when the first pass saw no features.
                if (allFilePaths.Count > 0)
                {
                    if (MessageBoxEx.Show(ResLibViewerStrings.Add_new_Layer_to_Map, Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
                    {
                        main.AddLayersFromFile(MapViewerManager.LoadLayerMode.VectorFile, allFilePaths.ToArray());
                    }
                }
                else
                {
                    MessageBoxEx.Show(ResLibViewerStrings.No_features_found, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                }

                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();
            }
            catch (Exception exc)
            {
                // Errors are only logged; the finally block still restores the cursor.
                GlobalLog.LogError(exc);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void button_SelectInput_Click(object sender, EventArgs e)
        {
            // Only layers of these four geometry types are offered in the picker.
            var layers = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new TypedFeatureLayerClassifier(new List<GeometryType>()
            {
                GeometryType.Polyline,
                GeometryType.MultiPoint,
                GeometryType.MultiPolygon,
                GeometryType.Point
            }));
            // The current layer is passed so the dialog can start from it.
            var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, layers, inputLayer);
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                // A selection that is not a FeatureLayer becomes null and clears the form.
                SetInputLayer(form.SelectedObject as FeatureLayer);
            }
        }
        /// <summary>
        /// Clears the text and the column list first, so passing null leaves both empty.
        /// </summary>
        private void SetInputLayer(FeatureLayer layer)
        {
            inputLayer = layer;
            textBox_InputLayer.Text = null;
            comboBox_NameField.DataSource = null;
            if (inputLayer != null)
            {
                textBox_InputLayer.Text = inputLayer.NameInTOC;
                // The columns are copied into an array so it can be bound as the combo box
                // DataSource.
                DataColumn[] allColumns = new DataColumn[inputLayer.FeatureTable.Columns.Count];
                layer.FeatureTable.Columns.CopyTo(allColumns, 0);
                comboBox_NameField.DataSource = allColumns;
                comboBox_NameField.DisplayMember = nameof(DataColumn.ColumnName);
                // predefine Name, if exists
                var newlabelAttributeField = allColumns.FindColumn("Name");
                // Preselects the column FindColumn matches to "Name", else the first column.
                if (newlabelAttributeField != null)
                    comboBox_NameField.SelectedItem = newlabelAttributeField;
                else
                    comboBox_NameField.SelectedIndex = 0;
            }
        }
        private void button_BbrowseOutput_Click(object sender, EventArgs e)
        {
            // Only a non-blank result replaces the folder, so cancelling the browse keeps the
            // previous path.
            string tmp = BrowseHelpers.BrowseFolder(main, GuiHelpers.VectorOutputRestoreKey, true);
            if (!string.IsNullOrWhiteSpace(tmp))
            {
                textBox_folder.Text = tmp;
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
