/*
 * A Windows Forms dialog that cuts one or more feature layers to the polygons of a chosen clipping
 * layer and writes each cut to a new vector file. The two selection handlers fill the shared
 * fields clippingLayer and inputLayers, which the start handler then reads. The start handler
 * checks the input, builds a map from cleaned file names to multipolygons, and stops if any target
 * file already exists. It then writes one file per input layer and clip polygon, holding every
 * input feature's attributes and its intersected geometry. GetFilePath gives the same path for the
 * existence check and the write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms {
public class FeatureClassClippingForm : Form {
    private readonly MapViewerManager main;
    /// <summary>
    /// Set only by setFeatureLayer, to a FeatureLayer or GraphicsElementLayer. Picking null or
    /// another layer type clears the text box but leaves the previous value here.
    /// </summary>
    private BaseLayer clippingLayer;
    /// <summary>
    /// Replaced as a whole by button_SelectInput_Click, and null until the first selection.
    /// </summary>
    private FeatureLayer[] inputLayers;


#region Init, Close and dispose

    public FeatureClassClippingForm(MapViewerManager main) {
        InitializeComponent();

        GuiHelpers.FixDpiScalingIssues(this);

        this.main = main;

        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    #endregion

    #region Private methods


    /// <summary>
    /// Resets the name combo and text box first, so the name field and the selected-clip-features
    /// box are enabled only for feature layers. For a feature layer, the combo lists its columns,
    /// with a column named "Name" preselected if FindColumn finds one, otherwise the first column.
    /// </summary>
    private void setFeatureLayer(BaseLayer layer) {
        comboBox_NameField.DataSource = null;
        textBox_SelectedLayer.Text = null;
        checkBox_selectedClipFeatures.Enabled = comboBox_NameField.Enabled = layer is FeatureLayer;

        FeatureLayer vectorLayer = layer as FeatureLayer;
        if(vectorLayer != null) {
            clippingLayer = layer;
            textBox_SelectedLayer.Text = layer.NameInTOC;

            // The columns are copied into an array because a ComboBox DataSource needs an IList,
            // which DataColumnCollection is not.
            var cols = new DataColumn[vectorLayer.FeatureTable.Columns.Count];
            vectorLayer.FeatureTable.Columns.CopyTo(cols, 0);

            comboBox_NameField.DataSource = cols;
            comboBox_NameField.DisplayMember = nameof(DataColumn.ColumnName);

            var col = DataTableHelpers.FindColumn(cols, "Name");
            if(col != null) {
                comboBox_NameField.SelectedItem = col;
            } else
                comboBox_NameField.SelectedIndex = 0;

        } else if(layer is GraphicsElementLayer) {
            clippingLayer = layer;
            textBox_SelectedLayer.Text = layer.NameInTOC;
        }

        Refresh();

    }


    private void button_start_Click(object sender, EventArgs e) {
        DataColumn clipField = comboBox_NameField.SelectedItem as DataColumn;

        // A name field is required only for a feature clip layer. A graphics layer is named after
        // the layer itself.
        if(clippingLayer == null || inputLayers == null || inputLayers.Length == 0 || string.IsNullOrEmpty(textBox_folder.Text) ||
            (clipField == null && clippingLayer is FeatureLayer)) {
            MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            return;                                                        }
    
        // Output names are compared ignoring case because the layer name becomes the file name.
        // For example, "Roads" and "roads" would write the same file.
        var outFields = new UniqueList<string>(StringComparer.OrdinalIgnoreCase);
        foreach(var l in inputLayers) {
            var outFCName = FileHelpers.CleanFileName(l.Name, true)!;
            if(outFields.Contains(outFCName)) {
                MessageBoxEx.Show(ResLibViewerStrings.Layer_names_are_not_unique_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                return;
            }
            outFields.Add(outFCName);
        }

        // The key is the cleaned file name, compared ignoring case, so Add throws for "Park A" and
        // "park a". The catch below turns that into the not-unique message.
        var clipToFileMapping = new Dictionary<string, DMultiPolygon>(StringComparer.InvariantCultureIgnoreCase);

        FeatureLayer fLayer = clippingLayer as FeatureLayer;
       

        if(fLayer != null) {
           //Check Clip layer if each feature has unique name, to create directory or files with the same name, overwriting one each other
            IEnumerable<FeatureRow> source;
            if(checkBox_selectedClipFeatures.Checked) {  
                 source = fLayer.SelectedFeatures;
            } else {
                 source = fLayer;
            }

            try {
                foreach(var f in source) {
                    // Only multipolygon features become clip areas; features with any other
                    // geometry are skipped without notice.
                    if(f.Geometry is DMultiPolygon) {
                        // A null name value is thrown so that it ends in the same catch and
                        // message as a duplicate key from Add.
                        if(f.IsNull(clipField))
                            throw new Exception();
                        var outFCName = FileHelpers.CleanFileName(f[clipField].ToString(), true)!;
                        clipToFileMapping.Add(outFCName, f.Geometry as DMultiPolygon);
                    }
                }

            }catch {
                MessageBoxEx.Show(ResLibViewerStrings.name_giving_field_values_are_not_unique_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                return;
            }

        } else if(clippingLayer is GraphicsElementLayer gel) {

            // A graphics layer yields one clip area named after the layer. If conversion returns
            // null the map stays empty, which the count check below reports.
            var mp = gel.Geometry.ToMultiPolygon(false, false);
            if(mp != null) {
                clipToFileMapping.Add(FileHelpers.CleanFileName(gel.Name, true)!, mp);
            }
        }


        if(clipToFileMapping.Count == 0) {
            MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            return;
        }
     
        //Check if any output file exists already:
        foreach(FeatureLayer inputLayer in inputLayers) {
            foreach(var kv in clipToFileMapping) {
                if(File.Exists(GetFilePath(inputLayer, kv.Key))) {
                    MessageBoxEx.Show(ResLibViewerStrings.File_already_exists_please_choose_another_filename
                              , Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                    return;
                }
            }
        }

        //start...
        var createdFiles = new List<string>();

        try {
            UniqueList<string> warnings = new UniqueList<string>();

            // The task owns an overall progress bar and a per-key bar. Pbc may be null, so both
            // bars may be null and are only called through ?.
            using(ProcessInfo.Create(out var tsk, Text)) {
                using(var pbOverall = tsk.Pbc?.Create(Text)) {
                    using(var pb = tsk.Pbc?.Create(Text)) {

                        if(!Directory.Exists(textBox_folder.Text)) {
                            Directory.CreateDirectory(textBox_folder.Text);
                        }

                        // Parsed with the current culture. Text that is not a number throws
                        // FormatException, which the general catch only logs.
                        double buffer = double.Parse(textBox_Buffer.Text);
                        //clip...
                        if(main.SpatialReference != null && main.SpatialReference.IsGeographic()) {
                            // With a geographic map reference, the buffer is divided by the X
                            // scale at the latitude of the clip layer's extent centre. For
                            // example, 100 with a scale of 50,000 becomes 0.002.
                            buffer = buffer / SpatRefHelpers.GetMeterDegreeScale(clippingLayer.GetMapExtent().Center.Y).X;
                        }

                        double cntOverall = 0;
                        foreach(FeatureLayer inputLayer in inputLayers) {
                            pbOverall?.SetStatus(Text + " " + inputLayer.Name);
                            // The post-increment reports progress before each layer is done. With
                            // four layers the bar shows 0, 0.25, 0.5 and 0.75.
                            pbOverall?.SetProgress(cntOverall++ / inputLayers.Length);
                            double cnt = 0;
                            foreach(var kv in clipToFileMapping) {
                                int cnt2 = 0;
                                pb?.SetStatus(Text + " " + kv.Key);
                                pb?.SetProgress(cnt++ / clipToFileMapping.Count);

                                string outFilepath = GetFilePath(inputLayer, kv.Key);
                                // In per-folder mode the path holds a subfolder named after the
                                // key, which must exist before the table is created.
                                if(!Directory.Exists(Path.GetDirectoryName(outFilepath))) {
                                    Directory.CreateDirectory(Path.GetDirectoryName(outFilepath));
                                }

                                //apply buffer to clipping geometry
                                DMultiPolygon clipPoly = kv.Value;
                                if(buffer != 0d) {
                                    // The buffered geometry's polygon parts replace the clip area
                                    // for this key only; the unbuffered value in the map is kept
                                    // for the next input layer.
                                    clipPoly = GeometryOperator.ComputeBuffered(clipPoly, buffer).GetPolygonComponents()!;
                                }

                                // When there is no clip polygon, no file is written for this pair
                                // and nothing is added to createdFiles.
                                if(clipPoly != null) {

                                    //new feature table
                                    using(var ft = inputLayer.FeatureTable.CreateEmptyFeatureTableCopy(outFilepath, inputLayer.ShapeType, false, inputLayer.FeatureTable.SrcSpatRef,
                                    inputLayer.FeatureTable.DestSpatRef,
                                                  null, ref warnings, out DataColumnMapping[] colMapping, false)) {

                                        // All writes happen inside one edit scope. A cancel
                                        // exception thrown inside it still leaves the edit and
                                        // table scopes through their using blocks.
                                        using(ft.Edit(true)) {
                                            //clip features...
                                            var sourceFeatures = (IEnumerable<FeatureRow>)inputLayer;
                                            if(checkBoxSelectedInputFeatures.Checked) {
                                                sourceFeatures = inputLayer.SelectedFeatures;
                                            }
                                            foreach(var f in sourceFeatures) {
                                                DGeometry clippedGeom = null;
                                                // Points are kept whole if inside the clip area.
                                                // Other geometries are intersected and converted to
                                                // the output shape type, and a null result drops the
                                                // feature.
                                                if(f.Geometry is DPoint pnt) {
                                                    if(clipPoly.IsInside(pnt.Vec2, true)) {
                                                        clippedGeom = pnt.CreateAdjusted(pnt.SpatRef, false);
                                                    }
                                                } else {
                                                    clippedGeom = DGeometry.ToGeometryType(ft.ShapeType, GeometryOperator.ComputeIntersection(clipPoly, f.Geometry, false), false, false);
                                                }

                                                if(clippedGeom != null) {
                                                    var newFeat = ft.CreateAndAttachNewFeature();

                                                    newFeat.BeginEdit();
                                                    //copy fields:
                                                    foreach(var cm in colMapping) {
                                                        // Text longer than the target column's MaxLength is
                                                        // cut. For example, with MaxLength 10, a
                                                        // 14-character value keeps its first 10 characters
                                                        // and adds a warning naming the source column.
                                                        if(cm.B.DataType == typeof(string) && !f.IsNull(cm.A) && cm.B.MaxLength > 0 && f[cm.A].ToString().Length > cm.B.MaxLength) {
                                                            newFeat[cm.B] = f[cm.A].ToString().Substring(0, cm.B.MaxLength);
                                                            warnings.Add(string.Format(ResLibGoStrings.Value_in_field__0__too_long__truncating_, cm.A.ColumnName));
                                                        } else
                                                            newFeat[cm.B] = f[cm.A];
                                                    }
                                                    // Attributes are set inside BeginEdit/EndEdit, and
                                                    // the geometry is assigned after EndEdit.
                                                    newFeat.EndEdit();

                                                    //set to store
                                                    newFeat.Geometry = clippedGeom;
                                                    cnt2++;
                                                }


                                                //check for cancel
                                                if(tsk.Canceled) {
                                                    // The file being written is recorded before
                                                    // throwing, so the cancel handler deletes it
                                                    // together with the files already finished.
                                                    createdFiles.Add(outFilepath);
                                                    throw new OperationCanceledException();
                                                }


                                            }
                                        }
                                    }

                                    // cnt2 counts features written to this file. When "discard
                                    // empty" is checked and nothing was written, the output is
                                    // removed again: in per-folder mode the file and, once empty,
                                    // its key folder, otherwise the shapefile.
                                    if(cnt2 > 0 || !checkBoxDiscardEmpty.Checked) {
                                        // The .sym file takes the output path with its extension
                                        // changed, next to the output file.
                                        if(checkBoxCreateSymFile.Checked) {
                                            inputLayer.ExportSymbology(Path.ChangeExtension(outFilepath, ".sym"));
                                        }
                                        createdFiles.Add(outFilepath);
                                    } else {
                                        if(checkBoxCreateDirectoryPerClipFeature.Checked) {
                                            FileHelpers.DeleteShapeFile(outFilepath);
                                            // The key folder is removed only once it is empty,
                                            // since other input layers may already have written
                                            // into it.
                                            if(!Directory.EnumerateFileSystemEntries(Path.GetDirectoryName(outFilepath)).Any())
                                                Directory.Delete(Path.GetDirectoryName(outFilepath), true);
                                        } else {
                                            FileHelpers.DeleteShapeFile(outFilepath);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Warnings from all tables and features are joined into one message shown after
            // writing ends.
            if(warnings.Count > 0) {
                string txt = "";
                foreach(string w in warnings) {
                    txt += w + "\r\n";
                }
                MessageBoxEx.Show(txt, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
            }

            //add new layer(s)?
            if(createdFiles.Count > 0) {
                // Adding the files to the map is offered only when at least one file was kept.
                if(MessageBoxEx.Show(ResLibViewerStrings.Add_new_Layer_to_Map, Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question)
                 == MessageBoxExResult.Yes) {
                    main.AddLayersFromFile(MapViewerManager.LoadLayerMode.VectorFile, createdFiles.ToArray());
                }
            }

            if(main.OtherSettings.CloseToolWindowsOnSuccess)
                Close();

        } catch(OperationCanceledException) {
            // On cancel in per-folder mode, each created file's whole key folder is deleted
            // recursively, including any other content in it. Otherwise only the shapefile and its
            // .sym file are removed.
            foreach(string fName in createdFiles) {
                if(checkBoxCreateDirectoryPerClipFeature.Checked) {
                    if(Directory.Exists(Path.GetDirectoryName(fName)))
                        Directory.Delete(Path.GetDirectoryName(fName), true);
                } else {
                    FileHelpers.DeleteShapeFile(fName);
                    FileHelpers.DeleteFile(Path.ChangeExtension(fName, ".sym"));
                }
            }

        } catch(Exception ex) {
            // Any other failure is only logged; files written up to that point stay on disk.
            GlobalLog.LogError(ex);
        }
    }

    /// <summary>
    /// The extension is the default vector format if creatable, else "shp", and is replaced by the
    /// input file's own extension if that is creatable. For layer "Roads" with key "North" and shp,
    /// the result is folder\Roads_North.shp, or folder\North\Roads.shp in per-folder mode.
    /// </summary>
    private string GetFilePath(FeatureLayer inputLayer, string key) {

        string fileExt = "." + (FeatureTableLoader.GetSupportedFileExtensions(new KnownFileExtension(".kml", "KML", true)).CanCreate("." + main.OtherSettings.DefaultVectorFormat) ?
                main.OtherSettings.DefaultVectorFormat : "shp");

        if(!string.IsNullOrEmpty(inputLayer.FilePath)) {
            var tmpExt = Path.GetExtension(inputLayer.FilePath);
            if(FeatureTableLoader.GetSupportedFileExtensions(new KnownFileExtension(".kml", "KML", true)).CanCreate(tmpExt))
                fileExt = tmpExt;
        }

        // GetFileNameWithoutExtension also drops a dotted suffix of the layer name, so "roads.v2"
        // becomes "roads".
        var filename = Path.GetFileNameWithoutExtension(FileHelpers.CleanFileName(inputLayer.Name, true)!) + "_" + key + fileExt;

        string folder = textBox_folder.Text;
        if(checkBoxCreateDirectoryPerClipFeature.Checked) {
            folder = Path.Combine(textBox_folder.Text, key);
            filename = Path.GetFileNameWithoutExtension(FileHelpers.CleanFileName(inputLayer.Name, true)!) + fileExt;
        }

        return Path.Combine(folder, filename);
    }

    private void button_SelectLayer_Click(object sender, EventArgs e) {

        // The tree offers polygon and rectangle layers, plus feature layers whose shape type is
        // polygon, starting from the root layer.
        var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.RootLayer, new PredicateLayerClassifier(l =>
            l is PolygonLayer or RectangleLayer || (l is FeatureLayer fl && fl.ShapeType == GeometryType.Polygon)));


        var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, clippingLayer);
        if(form.ShowDialogEx() == DialogResult.OK) {
            setFeatureLayer(form.SelectedObject as BaseLayer);
        }
    }

    private void button_SelectInput_Click(object sender, EventArgs e) {

        // The input tree lists polygon, polyline, point and multipoint feature layers under
        // main.LayerGroup. Several may be picked, from one parent, with at least one required.
        var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new TypedFeatureLayerClassifier(new List<GeometryType>() {
                    GeometryType.Polygon, GeometryType.Polyline, GeometryType.Point, GeometryType.MultiPoint }));

        var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode,
            SelectFromTreeMode.MultipleFromSingleParent, 1, int.MaxValue, inputLayers);

        if(form.ShowDialogEx() == DialogResult.OK) {
            textBox_InputLayer.Text = null;
            inputLayers = null;
            // If any picked layer is z-aware, a warning says the output will not be; the box can
            // save the user's response and reuse it.
            bool zAware = false;
            var list = new List<FeatureLayer>();
            foreach(FeatureLayer fl in form.SelectedObjects.Cast<FeatureLayer>()) {
                if(fl != null && fl.ZAware)
                    zAware = true;

                list.Add(fl);
                textBox_InputLayer.Text += fl.NameInTOC + "; ";
            }
            inputLayers = list.ToArray();

            if(zAware) {
                var mbox = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
                mbox.AllowSaveResponse = true;
                mbox.UseSavedResponse = true;
                mbox.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
                mbox.Icon = MessageBoxExIcon.Warning;
                mbox.Caption = Text;
                mbox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                mbox.ShowDialog();
            }
        }
    }



    #endregion

    #region Button events

    private void button_BbrowseOutput_Click(object sender, EventArgs e) {
        // An empty or blank choice keeps the current folder text.
        string folder = main.BrowseFolder(GuiHelpers.VectorOutputRestoreKey, true);
        if(!string.IsNullOrWhiteSpace(folder))
            textBox_folder.Text = folder;
    }

    private void button_cancel_Click(object sender, EventArgs e) {
        Close();
    }

    #endregion

    #region Dispose und InitializeComponent()

    protected override void Dispose(bool disposing) {
        // InitializeComponent never assigns components, so this check skips it and base.Dispose
        // releases the controls.
        if(disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region InitializeComponent

    /// <summary>
    /// Designer layout. The start, select-layer, select-input, browse and cancel buttons get their
    /// handlers here, while the help button is set up in the constructor.
    /// </summary>
    private void InitializeComponent() {
            var resources = new ComponentResourceManager(typeof(FeatureClassClippingForm));
            button_start = new Button();
            label1 = new Label();
            btnShowHelp = new Button();
            checkBox_selectedClipFeatures = new CheckBox();
            button_SelectLayer = new Button();
            textBox_SelectedLayer = new TextBox();
            button_SelectInputLayer = new Button();
            textBox_InputLayer = new TextBox();
            label2 = new Label();
            comboBox_NameField = new ComboBox();
            label3 = new Label();
            button_BbrowseOutput = new Button();
            label4 = new Label();
            textBox_folder = new TextBox();
            textBox_Buffer = new TextBox();
            label5 = new Label();
            label6 = new Label();
            button_cancel = new Button();
            checkBoxSelectedInputFeatures = new CheckBox();
            checkBoxCreateDirectoryPerClipFeature = new CheckBox();
            checkBoxCreateSymFile = new CheckBox();
            checkBoxDiscardEmpty = new CheckBox();
            SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(button_start, "button_start");
            button_start.Name = "button_start";
            button_start.UseVisualStyleBackColor = true;
            button_start.Click += button_start_Click;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // checkBox_selectedClipFeatures
            // 
            resources.ApplyResources(checkBox_selectedClipFeatures, "checkBox_selectedClipFeatures");
            checkBox_selectedClipFeatures.Name = "checkBox_selectedClipFeatures";
            checkBox_selectedClipFeatures.UseVisualStyleBackColor = true;
            // 
            // button_SelectLayer
            // 
            button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(button_SelectLayer, "button_SelectLayer");
            button_SelectLayer.Name = "button_SelectLayer";
            button_SelectLayer.UseVisualStyleBackColor = true;
            button_SelectLayer.Click += button_SelectLayer_Click;
            // 
            // textBox_SelectedLayer
            // 
            textBox_SelectedLayer.BackColor = Color.FromArgb(235, 240, 245);
            resources.ApplyResources(textBox_SelectedLayer, "textBox_SelectedLayer");
            textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            textBox_SelectedLayer.ReadOnly = true;
            // 
            // button_SelectInputLayer
            // 
            button_SelectInputLayer.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(button_SelectInputLayer, "button_SelectInputLayer");
            button_SelectInputLayer.Name = "button_SelectInputLayer";
            button_SelectInputLayer.UseVisualStyleBackColor = true;
            button_SelectInputLayer.Click += button_SelectInput_Click;
            // 
            // textBox_InputLayer
            // 
            textBox_InputLayer.BackColor = Color.FromArgb(235, 240, 245);
            resources.ApplyResources(textBox_InputLayer, "textBox_InputLayer");
            textBox_InputLayer.Name = "textBox_InputLayer";
            textBox_InputLayer.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // comboBox_NameField
            // 
            comboBox_NameField.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox_NameField.FormattingEnabled = true;
            resources.ApplyResources(comboBox_NameField, "comboBox_NameField");
            comboBox_NameField.Name = "comboBox_NameField";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // button_BbrowseOutput
            // 
            resources.ApplyResources(button_BbrowseOutput, "button_BbrowseOutput");
            button_BbrowseOutput.Name = "button_BbrowseOutput";
            button_BbrowseOutput.UseVisualStyleBackColor = true;
            button_BbrowseOutput.Click += button_BbrowseOutput_Click;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // textBox_folder
            // 
            resources.ApplyResources(textBox_folder, "textBox_folder");
            textBox_folder.Name = "textBox_folder";
            // 
            // textBox_Buffer
            // 
            resources.ApplyResources(textBox_Buffer, "textBox_Buffer");
            textBox_Buffer.Name = "textBox_Buffer";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            // 
            // checkBoxSelectedInputFeatures
            // 
            resources.ApplyResources(checkBoxSelectedInputFeatures, "checkBoxSelectedInputFeatures");
            checkBoxSelectedInputFeatures.Name = "checkBoxSelectedInputFeatures";
            checkBoxSelectedInputFeatures.UseVisualStyleBackColor = true;
            // 
            // checkBoxCreateDirectoryPerClipFeature
            // 
            resources.ApplyResources(checkBoxCreateDirectoryPerClipFeature, "checkBoxCreateDirectoryPerClipFeature");
            checkBoxCreateDirectoryPerClipFeature.Name = "checkBoxCreateDirectoryPerClipFeature";
            checkBoxCreateDirectoryPerClipFeature.UseVisualStyleBackColor = true;
            // 
            // checkBoxCreateSymFile
            // 
            resources.ApplyResources(checkBoxCreateSymFile, "checkBoxCreateSymFile");
            checkBoxCreateSymFile.Name = "checkBoxCreateSymFile";
            checkBoxCreateSymFile.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiscardEmpty
            // 
            resources.ApplyResources(checkBoxDiscardEmpty, "checkBoxDiscardEmpty");
            checkBoxDiscardEmpty.Name = "checkBoxDiscardEmpty";
            checkBoxDiscardEmpty.UseVisualStyleBackColor = true;
            // 
            // FeatureClassClippingForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(checkBoxDiscardEmpty);
            Controls.Add(checkBoxCreateSymFile);
            Controls.Add(checkBoxCreateDirectoryPerClipFeature);
            Controls.Add(checkBoxSelectedInputFeatures);
            Controls.Add(button_cancel);
            Controls.Add(label6);
            Controls.Add(label5);
            Controls.Add(textBox_Buffer);
            Controls.Add(button_BbrowseOutput);
            Controls.Add(label4);
            Controls.Add(textBox_folder);
            Controls.Add(label3);
            Controls.Add(comboBox_NameField);
            Controls.Add(button_SelectInputLayer);
            Controls.Add(textBox_InputLayer);
            Controls.Add(label2);
            Controls.Add(textBox_SelectedLayer);
            Controls.Add(button_SelectLayer);
            Controls.Add(checkBox_selectedClipFeatures);
            Controls.Add(btnShowHelp);
            Controls.Add(button_start);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FeatureClassClippingForm";
            ResumeLayout(false);
            PerformLayout();

    }

    #endregion
    #endregion

    #region Controls

    #region Controls variables

    /// <summary>
    /// Stays null, because InitializeComponent creates no container.
    /// </summary>
    private IContainer components;
    private Button button_start;
    private Label label1;
    private Button btnShowHelp;
    private CheckBox checkBox_selectedClipFeatures;
    private Button button_SelectLayer;
    private TextBox textBox_SelectedLayer;
    private Button button_SelectInputLayer;
    private TextBox textBox_InputLayer;
    private Label label2;
    private ComboBox comboBox_NameField;
    private Label label3;
    private Button button_BbrowseOutput;
    private Label label4;
    private TextBox textBox_folder;
    private TextBox textBox_Buffer;
    private Label label5;
    private Label label6;
    private Button button_cancel;
    private CheckBox checkBoxSelectedInputFeatures;
    private CheckBox checkBoxCreateDirectoryPerClipFeature;
    private CheckBox checkBoxCreateSymFile;
    private CheckBox checkBoxDiscardEmpty;
    #endregion

    #endregion
}
}
