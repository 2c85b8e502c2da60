/*
 * A dialog that writes a copy of one map layer with its heights converted between height
 * references. The browse handlers fill the text boxes and set inputLayer, and that field decides
 * both which save dialog the output browse opens and which output path the run takes. On run,
 * button_Reproject_Click checks only the boxes the radio buttons make relevant. It then holds
 * main's lock, builds one height algorithm from the two radio pairs and writes either a new raster
 * or an exported feature table. The algorithm is disposed afterwards, and on success the user may
 * add the result to the map.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// This dialog rewrites the heights of a single-band raster or a Z-aware feature layer into a
    /// new file, using one of four ellipsoid/geoid combinations.
    /// </summary>
    public class ChangeVerticalCoordinateSystemForm : Form
    {
        /// <summary>
        /// The map manager passed in at construction. It supplies the layer tree, the map's spatial
        /// reference, the processing lock, the close-on-success setting and the call that adds the
        /// finished file to the map.
        /// </summary>
        MapViewerManager main;

        /// <summary>
        /// This stays null until a layer is chosen, and the reproject button refuses to run while
        /// it is null.
        /// </summary>
        DataLayer inputLayer = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_Reproject;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Holds the input reference as WKT. It is filled when a layer is picked or from the input
        /// reference picker, and it is parsed only in ellipsoid-to-ellipsoid mode.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_inputWKT;
        /// <summary>
        /// Read-only and showing the chosen layer's name. Its name without extension is offered as
        /// the raster output name.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_sourcefile;
        private System.Windows.Forms.Button button_browseInput;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.RadioButton radioButtonInputGeoid;
        private System.Windows.Forms.Button button_BrowseInputGeoid;
        private System.Windows.Forms.TextBox textBoxInputGeoid;
        /// <summary>
        /// This radio button and radioButtonTargetEllipsoid start checked in InitializeComponent,
        /// so a new dialog opens in ellipsoid-to-ellipsoid mode.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonInputEllipsoid;
        private System.Windows.Forms.Label label69;
        private System.Windows.Forms.RadioButton radioButtonTargetGeoid;
        private System.Windows.Forms.Button button_BrowseTargetGeoid;
        private System.Windows.Forms.TextBox textBoxTargetGeoid;
        private System.Windows.Forms.RadioButton radioButtonTargetEllipsoid;
        private System.Windows.Forms.Button button_BrowseTargetSpatRef;
        private System.Windows.Forms.Button button_browseOutput;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// Holds the target reference as WKT. In both modes with an ellipsoid target it is parsed,
        /// and its spheroid name becomes the stored vertical system label.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_targetWKT;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// The output path. The same text is used as the write target and later as the file added
        /// to the map.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_targetfile;
        private System.Windows.Forms.Button buttonBrowseInputSpatRef;

        public ChangeVerticalCoordinateSystemForm(MapViewerManager main)
        {
            this.InitializeComponent();
            this.FixDpiScalingIssues();
            // Stored after InitializeComponent. No handler can run before the constructor returns,
            // so every handler sees it set.
            this.main = main;

            // The geoid boxes are preset only when this grid file exists. Otherwise they stay
            // empty until browsed.
            string geoidFile = System.IO.Path.Combine(SpatRefSelection.GetInitialDatumShiftGridsDirectory(), "us_nga_egm96_15.tif");
            // The check runs once, when the dialog is built. A grid file that appears later is not
            // picked up until the dialog is opened again.
            if (System.IO.File.Exists(geoidFile))
            {
                textBoxInputGeoid.Text = geoidFile;
                // Both boxes get the same grid. In geoid-to-geoid mode the defaults are identical
                // until one of them is browsed.
                textBoxTargetGeoid.Text = geoidFile;
            }
            // Ties the help button to the topic for this form type.
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }
        
        private void button_browseInput_Click(object sender, EventArgs e)
        {
            try
            {
                // Only single-band rasters and Z-aware feature layers can be picked.
                RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
                      new PredicateLayerClassifier(l => (l is RasterLayer rl && rl.BandCount == 1) || (l as FeatureLayer)?.ZAware == true), null);

                SelectFromTreeForm f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, inputLayer);
                if (f.ShowDialogEx() == DialogResult.OK)
                {
                    // Both boxes are cleared first. A selection that is not a DataLayer leaves
                    // them empty, with inputLayer null.
                    textBox_inputWKT.Text = string.Empty;
                    textBox_sourcefile.Text = string.Empty;
                    inputLayer = f.SelectedObject as DataLayer;
                    if (inputLayer != null )
                    {
                        textBox_sourcefile.Text = inputLayer.Name;
                        // The text shown here becomes the input reference in
                        // ellipsoid-to-ellipsoid mode unless the user replaces it through
                        // buttonBrowseInputSpatRef.
                        textBox_inputWKT.Text = (inputLayer is RasterLayer) ? inputLayer.SpatialReference.GetSpatRefWkt() : main.SpatialReference.GetSpatRefWkt();
                    }
                }
            }
            catch (Exception ex)
            {
                // If reading the WKT throws, inputLayer and the name stay set while the WKT box
                // remains empty. The run check then rejects that state in input ellipsoid mode.
                ex.LogError();
            }
        }

        private void button_browseOutput_Click(object sender, EventArgs e)
        {
            string path;
            // Anything that is not a raster, including no selection yet, gets the vector save
            // dialog.
            if (inputLayer is RasterLayer)
            {
                // The suggested file name is taken from the shown layer name.
                path = BrowseHelpers.BrowseSaveRaster(main, GuiHelpers.RasterOutputRestoreKey, "VertSysChanged",
                    new string[] { System.IO.Path.GetFileNameWithoutExtension(textBox_sourcefile.Text) });
            }
            else
            {
                // For anything that is not a raster, the layer itself is handed over in a
                // one-element array. With no layer picked yet, that element is null.
                path = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "VertSysChanged",
                    new BaseLayer[] { inputLayer });
            }

            // An empty result leaves whatever path was already in the box.
            if (!string.IsNullOrEmpty(path))
            {
                textBox_targetfile.Text = path;
            }
        }

        private void button_BrowseTargetSpatRef_Click(object sender, EventArgs e)
        {
            var sr = SelectSpatialReferenceForm.SelectSpatialReference(null, main);
            if (sr != null)
            {
                try
                {
                    // Promotion to 3D is best effort. If it throws, the selected reference is kept
                    // as chosen.
                    sr = sr.CreatePromotedTo3D();
                }
                catch
                {
                }

                // The WKT of the promoted reference, or of the original if promotion failed,
                // replaces the box text and is parsed again on run.
                textBox_targetWKT.Text = sr.GetSpatRefWkt();
            }
        }

        private void button_BrowseInputGeoid_Click(object sender, EventArgs e)
        {
            // Filter index 0 preselects the raster entry, with "All" as the fallback.
            string path = GuiHelpers.BrowseFile("Raster|" +
                QUARONEX.LibGo.Data.Raster.RasterCreator.GetSupportedFileExtensions().GetOpenFileFilter() 
                + "|" + ResLibViewerStrings.All + "|*.*", 0, SpatRefSelection.GetInitialDatumShiftGridsDirectory(), "GeoidFiles", null);
            // An empty result leaves the current grid path, including the constructor's default.
            if (!string.IsNullOrEmpty(path))
            {
                textBoxInputGeoid.Text = path;
            }
        }
        
        private void button_BrowseTargetGeoid_Click(object sender, EventArgs e)
        {
            string path = GuiHelpers.BrowseFile("Raster|" +
                QUARONEX.LibGo.Data.Raster.RasterCreator.GetSupportedFileExtensions().GetOpenFileFilter()
                + "|" + ResLibViewerStrings.All + "|*.*", 0, SpatRefSelection.GetInitialDatumShiftGridsDirectory(), "GeoidFiles", null);
            if (!string.IsNullOrEmpty(path))
            {
                textBoxTargetGeoid.Text = path;
            }
        }

        /// <summary>
        /// Steps run in a fixed order: validate, take main's lock, open the process scope, build
        /// the algorithm, write the output, dispose the algorithm, offer to add the layer, maybe
        /// close, and finally release the lock.
        /// </summary>
        private void button_Reproject_Click(object sender, EventArgs e)
        {
            // Only the fields belonging to the checked radio buttons are required. A WKT that is
            // present but unparsable fails later and is only logged.
            if ((inputLayer == null) || string.IsNullOrWhiteSpace(textBox_targetfile.Text))
            {
                // Every validation failure shows the same message and returns before EnterLock, so
                // none of them needs an ExitLock.
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
                return;
            }
            // These checks use IsNullOrEmpty, so a box holding only spaces passes here and is left
            // to the parse or the algorithm.
            if ((radioButtonInputEllipsoid.Checked) && string.IsNullOrEmpty(textBox_inputWKT.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
                return;
            }
            if ((radioButtonInputGeoid.Checked) && string.IsNullOrEmpty(textBoxInputGeoid.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
                return;
            }
            if ((radioButtonTargetEllipsoid.Checked) && string.IsNullOrEmpty(textBox_targetWKT.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
                return;
            }
            if ((radioButtonTargetGeoid.Checked) && string.IsNullOrEmpty(textBoxTargetGeoid.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
                return;
            }
            // Every EnterLock is paired with the ExitLock in the finally, on every exit path after
            // validation.
            main.EnterLock();
            try
            {
                // The process scope ends here, before the add-layer prompt is shown.
                using (ProcessInfo.Create(out var process, this.Text, true))
                {
                    // Each of the four branches assigns this, so it is definitely set when the
                    // EGM96 test reads it.
                    string verticalCoordinateSystem;
                    // Starts as null so that the finally can tell whether an algorithm was built.
                    IRecalculateHeight algorithm = null;
                    try
                    {
                        // Heights are located in the raster's own reference system. Feature layers
                        // use the map's reference system, matching what the input WKT box shows
                        // for them.
                        ISpatRef spatRefIn = (inputLayer is RasterLayer rl)
                                    ? rl.RasterInfo.SpatRef : main.SpatialReference;
                        // Each split panel holds its own radio pair, so exactly one input and one
                        // target option is checked. The final else therefore covers only geoid to
                        // geoid.
                        if (radioButtonInputEllipsoid.Checked && radioButtonTargetEllipsoid.Checked)
                        {
                            ISpatRef spatRefInput = SpatRefHelpers.CreateFromWkt(textBox_inputWKT.Text, true);
                            ISpatRef spatRefTarget = SpatRefHelpers.CreateFromWkt(textBox_targetWKT.Text, true);
                            // The output is labelled with the target ellipsoid's spheroid name
                            // rather than a grid name.
                            verticalCoordinateSystem = spatRefTarget.GetSpheroidName();

                            // Takes three references: spatRefIn locates the heights, spatRefInput
                            // is the source ellipsoid and spatRefTarget is the target ellipsoid.
                            algorithm = new EllipsoidToEllipsoid(spatRefIn, spatRefInput, spatRefTarget);
                        }
                        else if (radioButtonInputEllipsoid.Checked && radioButtonTargetGeoid.Checked)
                        {
                            verticalCoordinateSystem = System.IO.Path.GetFileNameWithoutExtension(textBoxTargetGeoid.Text);
                            // Only spatRefIn and the target grid path go to this algorithm. The
                            // input WKT text is not read in this branch.
                            algorithm = new EllipsoidToGeoid(spatRefIn, textBoxTargetGeoid.Text);
                        }
                        else if (radioButtonInputGeoid.Checked && radioButtonTargetEllipsoid.Checked)
                        {
                            ISpatRef spatRefTarget = SpatRefHelpers.CreateFromWkt(textBox_targetWKT.Text, true);
                            verticalCoordinateSystem = spatRefTarget.GetSpheroidName();

                            // Heights above the input grid are taken to the ellipsoid of the
                            // parsed target reference.
                            algorithm = new GeoidToDifferentEllipsoid(spatRefIn, textBoxInputGeoid.Text, spatRefTarget);
                        }
                        else // geoid to geoid
                        {
                            // The label is the target grid's file name with its folder and
                            // extension dropped.
                            verticalCoordinateSystem = System.IO.Path.GetFileNameWithoutExtension(textBoxTargetGeoid.Text);
                            algorithm = new GeoidToGeoid(spatRefIn, textBoxInputGeoid.Text, textBoxTargetGeoid.Text);
                        }
                        // Any name containing "egm96", in any case, is stored as "EGM96". For
                        // example, the default file name "us_nga_egm96_15" becomes "EGM96".
                        if (verticalCoordinateSystem.ContainsNoCase("egm96"))
                        {
                            verticalCoordinateSystem = "EGM96";
                        }
                        
                        if (inputLayer is RasterLayer raster)
                        {
                            // The helper writes to the path in textBox_targetfile and returns the
                            // opened target, which this using then owns.
                            using (var target = RecalculateHeightHelpers.RecalculateHeight(process, raster.RasterLevels.GetFullRaster(), 
                                 textBox_targetfile.Text, algorithm, RasterCreationOptions.Default))
                            {
                                // The metadata is written while the target is still open, before
                                // the using disposes it.
                                target.RasterReaderWriter.SetMetaDataItem("VERTICALCOORDINATESYSTEM", null,
                                    verticalCoordinateSystem);
                            }
                        }
                        else if ((inputLayer is FeatureLayer f))
                        {
                            // The transform wraps the algorithm. It is disposed at the end of this
                            // block, before the algorithm is disposed in the finally below.
                            using (ICoordTransform3D ct = new RecalculateHeigtCoordinateTransform(algorithm, spatRefIn, false))
                            {
                                // The export is done by this call. The returned object is only
                                // disposed, so the using body stays empty.
                                using (FeatureTableHelpers.ExportFeatureTable(process, textBox_targetfile.Text, null,
                                    f.FeatureTable, f, spatRefIn, f.ShapeType, zAware: true,
                                    coordTransform3D: ct))
                                {
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The algorithm is null if the choice above threw before it was built.
                        // Otherwise it is disposed on success, failure or cancel.
                        algorithm?.Dispose();
                    }
                }
                // This is reached only when processing finished without an exception. A cancel or
                // an error skips both the add prompt and closing the form.
                if (MessageBoxEx.Show(ResLibViewerStrings.Add_Layer_to_map, this.Text,
                    MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
                {
                    // The path added is the text in the output box, so it must still match the
                    // file just written.
                    main.AddLayerFromFile(textBox_targetfile.Text);
                }
                // The form closes only after success and only when the setting asks for it.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    // Only runs after a finished write. After a cancel or an error the dialog
                    // stays open with its inputs for another attempt.
                    Close();
                }
            }
            catch (OperationCanceledException)
            {
                // do nothing
            }
            catch (Exception ex)
            {
                // Parse errors, algorithm construction errors and write errors all end here. They
                // are logged only, and the dialog stays open.
                ex.LogError();
            }
            finally
            {
                // Runs after both catches, so the lock taken before the try is released on
                // success, cancel and error alike.
                main.ExitLock();
            }
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            // Reports Cancel to a caller that opened the dialog modally before the form is closed.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// This handler fires on both check and uncheck, so it also follows changes to the
        /// ellipsoid partner. One handler keeps both control sets in step.
        /// </summary>
        private void radioButtonInputGeoid_CheckedChanged(object sender, EventArgs e)
        {
            // The chained assignment gives the grid box and its browse button the same enabled
            // state.
            textBoxInputGeoid.Enabled = button_BrowseInputGeoid.Enabled = radioButtonInputGeoid.Checked;
            // The WKT box and the input reference browse button follow the ellipsoid button, so
            // each pair of controls is enabled only when its option is chosen.
            textBox_inputWKT.Enabled = buttonBrowseInputSpatRef.Enabled = radioButtonInputEllipsoid.Checked;
        }

        /// <summary>
        /// This handler fires on both check and uncheck, so it also follows changes to the
        /// ellipsoid partner. One handler keeps both control sets in step.
        /// </summary>
        private void radioButtonTargetGeoid_CheckedChanged(object sender, EventArgs e)
        {
            textBoxTargetGeoid.Enabled = button_BrowseTargetGeoid.Enabled = radioButtonTargetGeoid.Checked;
            textBox_targetWKT.Enabled = button_BrowseTargetSpatRef.Enabled = radioButtonTargetEllipsoid.Checked;
        }

        private void buttonBrowseInputSpatRef_Click(object sender, EventArgs e)
        {
            // Same flow as the target picker, but the result fills the input WKT box that
            // ellipsoid-to-ellipsoid mode parses.
            var sr = SelectSpatialReferenceForm.SelectSpatialReference(null, main);
            if (sr != null)
            {
                try
                {
                    // Promotion to 3D is best effort. If it throws, the selected reference is kept
                    // as chosen.
                    sr = sr.CreatePromotedTo3D();
                }
                catch
                {
                }

                // Overwrites the WKT filled in when the layer was chosen.
                textBox_inputWKT.Text = sr.GetSpatRefWkt();
            }
        }
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer container when there is one; the controls themselves are
            // disposed by base.Dispose.
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the controls and takes their texts and positions from the form's resources. The
        /// input controls go into Panel1 and the target controls into Panel2, which makes each
        /// radio pair its own exclusive group. It also connects every click and check-changed
        /// handler used above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeVerticalCoordinateSystemForm));
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_Reproject = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_inputWKT = new System.Windows.Forms.TextBox();
            this.textBox_sourcefile = new System.Windows.Forms.TextBox();
            this.button_browseInput = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.buttonBrowseInputSpatRef = new System.Windows.Forms.Button();
            this.radioButtonInputGeoid = new System.Windows.Forms.RadioButton();
            this.button_BrowseInputGeoid = new System.Windows.Forms.Button();
            this.textBoxInputGeoid = new System.Windows.Forms.TextBox();
            this.radioButtonInputEllipsoid = new System.Windows.Forms.RadioButton();
            this.label69 = new System.Windows.Forms.Label();
            this.radioButtonTargetGeoid = new System.Windows.Forms.RadioButton();
            this.button_BrowseTargetGeoid = new System.Windows.Forms.Button();
            this.textBoxTargetGeoid = new System.Windows.Forms.TextBox();
            this.radioButtonTargetEllipsoid = new System.Windows.Forms.RadioButton();
            this.button_BrowseTargetSpatRef = new System.Windows.Forms.Button();
            this.button_browseOutput = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox_targetWKT = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_targetfile = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_Reproject
            // 
            resources.ApplyResources(this.button_Reproject, "button_Reproject");
            this.button_Reproject.Name = "button_Reproject";
            this.button_Reproject.UseVisualStyleBackColor = true;
            this.button_Reproject.Click += new System.EventHandler(this.button_Reproject_Click);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox_inputWKT
            // 
            this.textBox_inputWKT.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBox_inputWKT, "textBox_inputWKT");
            this.textBox_inputWKT.Name = "textBox_inputWKT";
            // 
            // textBox_sourcefile
            // 
            this.textBox_sourcefile.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBox_sourcefile, "textBox_sourcefile");
            this.textBox_sourcefile.Name = "textBox_sourcefile";
            this.textBox_sourcefile.ReadOnly = true;
            // 
            // button_browseInput
            // 
            this.button_browseInput.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_browseInput, "button_browseInput");
            this.button_browseInput.Name = "button_browseInput";
            this.button_browseInput.UseVisualStyleBackColor = true;
            this.button_browseInput.Click += new System.EventHandler(this.button_browseInput_Click);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.buttonBrowseInputSpatRef);
            this.splitContainer1.Panel1.Controls.Add(this.radioButtonInputGeoid);
            this.splitContainer1.Panel1.Controls.Add(this.button_BrowseInputGeoid);
            this.splitContainer1.Panel1.Controls.Add(this.textBoxInputGeoid);
            this.splitContainer1.Panel1.Controls.Add(this.radioButtonInputEllipsoid);
            this.splitContainer1.Panel1.Controls.Add(this.label69);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.textBox_inputWKT);
            this.splitContainer1.Panel1.Controls.Add(this.textBox_sourcefile);
            this.splitContainer1.Panel1.Controls.Add(this.button_browseInput);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.radioButtonTargetGeoid);
            this.splitContainer1.Panel2.Controls.Add(this.button_BrowseTargetGeoid);
            this.splitContainer1.Panel2.Controls.Add(this.textBoxTargetGeoid);
            this.splitContainer1.Panel2.Controls.Add(this.radioButtonTargetEllipsoid);
            this.splitContainer1.Panel2.Controls.Add(this.button_BrowseTargetSpatRef);
            this.splitContainer1.Panel2.Controls.Add(this.button_browseOutput);
            this.splitContainer1.Panel2.Controls.Add(this.label5);
            this.splitContainer1.Panel2.Controls.Add(this.textBox_targetWKT);
            this.splitContainer1.Panel2.Controls.Add(this.label4);
            this.splitContainer1.Panel2.Controls.Add(this.textBox_targetfile);
            this.splitContainer1.TabStop = false;
            // 
            // buttonBrowseInputSpatRef
            // 
            resources.ApplyResources(this.buttonBrowseInputSpatRef, "buttonBrowseInputSpatRef");
            this.buttonBrowseInputSpatRef.Name = "buttonBrowseInputSpatRef";
            this.buttonBrowseInputSpatRef.UseVisualStyleBackColor = true;
            this.buttonBrowseInputSpatRef.Click += new System.EventHandler(this.buttonBrowseInputSpatRef_Click);
            // 
            // radioButtonInputGeoid
            // 
            resources.ApplyResources(this.radioButtonInputGeoid, "radioButtonInputGeoid");
            this.radioButtonInputGeoid.Name = "radioButtonInputGeoid";
            this.radioButtonInputGeoid.UseVisualStyleBackColor = true;
            this.radioButtonInputGeoid.CheckedChanged += new System.EventHandler(this.radioButtonInputGeoid_CheckedChanged);
            // 
            // button_BrowseInputGeoid
            // 
            resources.ApplyResources(this.button_BrowseInputGeoid, "button_BrowseInputGeoid");
            this.button_BrowseInputGeoid.Name = "button_BrowseInputGeoid";
            this.button_BrowseInputGeoid.UseVisualStyleBackColor = true;
            this.button_BrowseInputGeoid.Click += new System.EventHandler(this.button_BrowseInputGeoid_Click);
            // 
            // textBoxInputGeoid
            // 
            resources.ApplyResources(this.textBoxInputGeoid, "textBoxInputGeoid");
            this.textBoxInputGeoid.Name = "textBoxInputGeoid";
            // 
            // radioButtonInputEllipsoid
            // 
            this.radioButtonInputEllipsoid.Checked = true;
            resources.ApplyResources(this.radioButtonInputEllipsoid, "radioButtonInputEllipsoid");
            this.radioButtonInputEllipsoid.Name = "radioButtonInputEllipsoid";
            this.radioButtonInputEllipsoid.TabStop = true;
            this.radioButtonInputEllipsoid.UseVisualStyleBackColor = true;
            // 
            // label69
            // 
            resources.ApplyResources(this.label69, "label69");
            this.label69.Name = "label69";
            // 
            // radioButtonTargetGeoid
            // 
            resources.ApplyResources(this.radioButtonTargetGeoid, "radioButtonTargetGeoid");
            this.radioButtonTargetGeoid.Name = "radioButtonTargetGeoid";
            this.radioButtonTargetGeoid.UseVisualStyleBackColor = true;
            this.radioButtonTargetGeoid.CheckedChanged += new System.EventHandler(this.radioButtonTargetGeoid_CheckedChanged);
            // 
            // button_BrowseTargetGeoid
            // 
            resources.ApplyResources(this.button_BrowseTargetGeoid, "button_BrowseTargetGeoid");
            this.button_BrowseTargetGeoid.Name = "button_BrowseTargetGeoid";
            this.button_BrowseTargetGeoid.UseVisualStyleBackColor = true;
            this.button_BrowseTargetGeoid.Click += new System.EventHandler(this.button_BrowseTargetGeoid_Click);
            // 
            // textBoxTargetGeoid
            // 
            resources.ApplyResources(this.textBoxTargetGeoid, "textBoxTargetGeoid");
            this.textBoxTargetGeoid.Name = "textBoxTargetGeoid";
            // 
            // radioButtonTargetEllipsoid
            // 
            this.radioButtonTargetEllipsoid.Checked = true;
            resources.ApplyResources(this.radioButtonTargetEllipsoid, "radioButtonTargetEllipsoid");
            this.radioButtonTargetEllipsoid.Name = "radioButtonTargetEllipsoid";
            this.radioButtonTargetEllipsoid.TabStop = true;
            this.radioButtonTargetEllipsoid.UseVisualStyleBackColor = true;
            // 
            // button_BrowseTargetSpatRef
            // 
            resources.ApplyResources(this.button_BrowseTargetSpatRef, "button_BrowseTargetSpatRef");
            this.button_BrowseTargetSpatRef.Name = "button_BrowseTargetSpatRef";
            this.button_BrowseTargetSpatRef.UseVisualStyleBackColor = true;
            this.button_BrowseTargetSpatRef.Click += new System.EventHandler(this.button_BrowseTargetSpatRef_Click);
            // 
            // button_browseOutput
            // 
            resources.ApplyResources(this.button_browseOutput, "button_browseOutput");
            this.button_browseOutput.Name = "button_browseOutput";
            this.button_browseOutput.UseVisualStyleBackColor = true;
            this.button_browseOutput.Click += new System.EventHandler(this.button_browseOutput_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // textBox_targetWKT
            // 
            resources.ApplyResources(this.textBox_targetWKT, "textBox_targetWKT");
            this.textBox_targetWKT.Name = "textBox_targetWKT";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBox_targetfile
            // 
            resources.ApplyResources(this.textBox_targetfile, "textBox_targetfile");
            this.textBox_targetfile.Name = "textBox_targetfile";
            // 
            // ChangeVerticalCoordinateSystemForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_Reproject);
            this.Controls.Add(this.btnShowHelp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "ChangeVerticalCoordinateSystemForm";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

    }
}
