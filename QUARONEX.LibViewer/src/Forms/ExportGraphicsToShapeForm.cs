/*
 * Exports graphics element layers that have a geometry either as shapefiles into a folder or into
 * a GeoPackage file, chosen by the gpkg flag given to the constructor. The flag also picks the
 * browse dialog and the title suffix. Start checks the input and builds one
 * GraphicsToFeatureClasses writer. It then collects the target path of each eligible layer, asks
 * before overwriting existing shapefiles and deletes existing targets. Next it writes each
 * eligible layer with progress, disposes the writer with the process info and can load the
 * collected paths into the map. The eligibility test appears in two loops and must stay the same
 * in both so that the collected paths match the written layers.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public class ExportGraphicsToShapeForm : Form
    {
        /// <summary>
        /// Copied into a list in the constructor; its Count sets the progress step size.
        /// </summary>
        private List<GraphicsElementLayer> layers;
        /// <summary>
        /// May be null, in which case the checkbox is hidden and every layer with a geometry is
        /// exported.
        /// </summary>
        private ILayerCheckStateProvider layerNodeStates;
        private MapViewerManager main;
        /// <summary>
        /// True selects GeoPackage output: the title gets the GPKG suffix, browsing uses a save
        /// dialog filtered to *.gpkg, and no overwrite prompt or folder creation happens.
        /// </summary>
        private bool gpkg;

        private IContainer components;

        private Label label11;

        private TextBox textBox_filename;

        private Button button_browse;

        private Label label2;

        private TextBox textBox_directory;

        private Button button_start;

        private CheckBox checkBox_checkedLayers;

        private Button btnShowHelp;

        private Button button_cancel;

        public ExportGraphicsToShapeForm(MapViewerManager main, IEnumerable<GraphicsElementLayer> layers, ILayerCheckStateProvider layerNodeStates, string name, bool gpkg)
        {
            this.InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            this.layers = layers.ToList();
            this.layerNodeStates = layerNodeStates;
            this.textBox_filename.Text = name;
            this.checkBox_checkedLayers.Visible = layerNodeStates != null;
            this.gpkg = gpkg;
            if (this.gpkg)
            {
                this.Text += " " + ResLibViewerStrings.to_GPKG;
            }
            else
            {
                this.Text += " " + ResLibViewerStrings.to_Shape;
            }

            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, GetType());
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            string folder;
            if (gpkg)
            {
                // The current file name text is passed along, and the chosen path goes into the
                // directory box.
                folder = BrowseHelpers.BrowseSaveVector("GeoPackage|*.gpkg", "gpkg", main, GuiHelpers.VectorOutputRestoreKey, textBox_filename.Text);
            }
            else
            {
                folder = BrowseHelpers.BrowseFolder(main, GuiHelpers.VectorOutputRestoreKey, true, ResLibViewerStrings.Select_Output_Directory);
            }

            // An empty or whitespace result leaves the directory box as it was.
            if (!string.IsNullOrWhiteSpace(folder))
            {
                textBox_directory.Text = folder;
            }
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            // Trim is used only for this check; the untrimmed text is used afterwards.
            if (textBox_directory.Text.Trim().Length == 0 || textBox_filename.Text.Trim().Length == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            try
            {
                // checking existing files
                var dir = textBox_directory.Text;
                // These paths are deleted before writing and are the list offered for loading into
                // the map afterwards.
                var existingFiles = new UniqueList<string>();
                var gc = new GraphicsToFeatureClasses(dir, this.textBox_filename.Text, this.gpkg);
                foreach (var lay in layers)
                {
                    if (lay.Geometry != null)
                    {
                        // A layer is included when there is no state provider, when the checkbox
                        // is off, or when the provider reports the layer as checked.
                        if (this.layerNodeStates == null ||
                            !this.checkBox_checkedLayers.Checked ||
                            this.layerNodeStates.IsChecked(lay))
                        {
                            // Only folderOrFilePath of the returned value is kept.
                            existingFiles.Add(gc.GetPathAndTableFilePath(lay).folderOrFilePath);
                        }
                    }
                }

                // The first existing shapefile triggers one prompt: OK stops the search and goes
                // on, Cancel returns before anything is deleted.
                if (!gpkg)
                {
                    foreach (var shpFile in existingFiles)
                    {
                        if (System.IO.File.Exists(shpFile))
                        {
                            if (MessageBoxEx.Show(ResLibViewerStrings.Overwrite_existing_file_s, this.Text, MessageBoxExButtons.OKCancel, MessageBoxExIcon.Warning) == MessageBoxExResult.OK)
                            {
                                break;
                            }
                            else
                            {
                                return; // cancelled by user!
                            }
                        }
                    }
                }

                using (ProcessInfo.Create(out var pi, this.Text))
                {
                    using (var progress = pi.Pbc?.Create(this.Text, ProgressStyle.Standard))
                    {
                        foreach (var ex in existingFiles)
                        {
                            if (System.IO.File.Exists(ex))
                            {
                                // All deletions finish before any layer is written.
                                System.IO.File.Delete(ex);
                            }
                        }

                        // Only shapefile output needs the folder; the GeoPackage path is not
                        // created here.
                        if (!gpkg && !System.IO.Directory.Exists(dir))
                        {
                            System.IO.Directory.CreateDirectory(dir);
                        }

                        foreach (var lay in layers)
                        {
                            if (lay.Geometry != null)
                            {
                                if (this.layerNodeStates == null ||
                                    !this.checkBox_checkedLayers.Checked ||
                                    this.layerNodeStates.IsChecked(lay))
                                {
                                    gc.AddGraphicLayer(lay);
                                }
                            }
                            // Skipped layers still advance progress, so with 4 layers each step is
                            // 0.25 and the bar reaches 1.0.
                            progress?.IncrementProgress(1.0 / layers.Count);
                        }
                        // Called once, after all layers are added and while pi is still in scope.
                        gc.Dispose(pi);
                    }
                }

                if (MessageBoxEx.Show(ResLibViewerStrings.Add_new_Layer_to_Map, this.Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Information) == MessageBoxExResult.Yes)
                {
                    var files = existingFiles.ToArray();
                    // All collected paths are passed in one call.
                    this.main.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, files);
                }

                this.Close();
            }
            catch (Exception ex)
            {
                // Any failure is only logged; the form stays open and the user sees no message
                // here.
                GlobalLog.LogError(ex);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Only this path sets DialogResult; a finished export closes without setting it.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>Release all resources used by the control.</summary>
        /// <param name="disposing">True is Dispose was called, false if the destructor was called.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>Required method for Designer support - do not modify
        /// the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportGraphicsToShapeForm));
            this.label11 = new System.Windows.Forms.Label();
            this.textBox_filename = new System.Windows.Forms.TextBox();
            this.button_browse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_directory = new System.Windows.Forms.TextBox();
            this.button_start = new System.Windows.Forms.Button();
            this.checkBox_checkedLayers = new System.Windows.Forms.CheckBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // label11
            //
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            //
            // textBox_filename
            //
            resources.ApplyResources(this.textBox_filename, "textBox_filename");
            this.textBox_filename.Name = "textBox_filename";
            //
            // button_browse
            //
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // textBox_directory
            //
            resources.ApplyResources(this.textBox_directory, "textBox_directory");
            this.textBox_directory.Name = "textBox_directory";
            //
            // button_start
            //
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new System.EventHandler(this.button_start_Click);
            //
            // checkBox_checkedLayers
            //
            resources.ApplyResources(this.checkBox_checkedLayers, "checkBox_checkedLayers");
            this.checkBox_checkedLayers.Name = "checkBox_checkedLayers";
            this.checkBox_checkedLayers.UseVisualStyleBackColor = true;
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
            // button_cancel
            //
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            //
            // ExportGraphicsToShapeForm
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.checkBox_checkedLayers);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.textBox_filename);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_directory);
            this.Controls.Add(this.button_start);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportGraphicsToShapeForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
