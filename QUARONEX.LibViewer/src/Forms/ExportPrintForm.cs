/*
 * Dialog that gathers the settings for printing a map layout to a file: target path, output DPI
 * and an optional layer to georeference raster output against. The constructor builds the
 * save-file filter list, then seeds the path helper, the DPI box and the layer list from the
 * manager's settings. Start validates the input, fills PrintToFileSettings, writes the chosen
 * directory, DPI and extension back as defaults and closes with OK. Editing the path enables or
 * disables the georeference checkbox, and that checkbox in turn drives the layer list, so the two
 * handlers form a chain.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering.Printing;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public class ExportPrintForm : Form
    {
        private SaveFileBrowseHelper saveFileBrowseHelper;
        /// <summary>
        /// Supplies the settings read in the constructor and written back by Start, and also the
        /// project name and the layer list.
        /// </summary>
        private MapViewerManager main;   

        private IContainer components;
        private Button button_browse;
        private Label label2;
        private TextBox textBox_file;
        private Button button_start;
        private Label label1;
        private TextBox textBox_cellsize;
        private Button btnShowHelp;
        private Button button_cancel;
        private CheckBox checkBoxApplyGeoReference;
        private ComboBox comboBoxMapControlLayer;

        /// <summary>
        /// Replaced by a new instance on each Start click; it holds a complete result only when the
        /// dialog closes with OK.
        /// </summary>
        public PrintToFileSettings PrintToFileSettings { get; private set; }


        public ExportPrintForm(MapViewerManager main)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.main = main;
            
            // Last extension saved by Start, without its dot, used to preselect the matching
            // filter.
            var filter = main.OtherSettings.LayoutExportDefaultExtension;
            string extensions = "PDF(*.pdf)|*.pdf";
            // XPS appears only when supported, so PDF is always the first entry and the remaining
            // formats follow it.
            if (MapPrintHelpers.HasXpsSupport)
            {
                extensions += "|XPS(*.xps)|*.xps";
            }

            extensions += "|GeoTIFF (*.tif)|*.tif|ERDAS Image(*.img)|*.img|PNG(*.png)|*.png|JPEG(*.jpg)|*.jpg|EMF(*.emf)|*.emf";

            // Without a project, the suggested file name falls back to "PrintExport".
            saveFileBrowseHelper = new SaveFileBrowseHelper(textBox_file, "MapExport",
                main.OtherSettings.DefaultDataDirectory, main.Project == null ? "PrintExport" : main.Project.Name,
                filter,
                extensions);

            // Formatted with the current culture, the same culture float.Parse uses in Start, so
            // the stored value parses back unchanged.
            textBox_cellsize.Text = this.main.OtherSettings.LayoutExportDpi.ToString();
            // When there are no layers the list is empty and SelectedItem stays null.
            comboBoxMapControlLayer.DataSource = main.EnumerateLayers<MapControlLayer>().ToArray();
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        void button_browse_Click(object sender, EventArgs e)
        {            
            saveFileBrowseHelper.Browse();
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, this.Text);
                return;
            }
            PrintToFileSettings = new PrintToFileSettings();
            try
            {
                // Parsing follows the current culture. Empty or malformed text shows a message and
                // returns before anything is stored as a default.
                PrintToFileSettings.Dpi = float.Parse(textBox_cellsize.Text);
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_,
                                  this.Text);
                return;
            }
            
            PrintToFileSettings.FileOrFolderPath = textBox_file.Text;
            // The extension keeps its dot: "map.tif" gives ".tif", and a path without an extension
            // gives an empty string.
            PrintToFileSettings.FileExtension = Path.GetExtension(PrintToFileSettings.FileOrFolderPath);
            // Both Enabled and Checked are required, so ReferenceMapControlLayer stays null for
            // non-raster files. It is also null when the layer list is empty.
            if (checkBoxApplyGeoReference.Enabled && checkBoxApplyGeoReference.Checked)
            {
                PrintToFileSettings.ReferenceMapControlLayer = comboBoxMapControlLayer.SelectedItem as MapControlLayer;
            }

            // Defaults are saved only after the input has passed validation, so a cancelled or
            // rejected entry never overwrites them.
            saveFileBrowseHelper.StoreDirectory();
            main.OtherSettings.LayoutExportDpi = PrintToFileSettings.Dpi;
            // The extension is stored without its dot (".tif" becomes "tif"). The constructor
            // passes it back as the preselected filter next time.
            main.OtherSettings.LayoutExportDefaultExtension = PrintToFileSettings.FileExtension.TrimStart('.');
            // DialogResult is set before Close so a modal caller sees OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Cancel leaves DialogResult other than OK, so callers should not use
            // PrintToFileSettings.
            Close();
        }

        private void checkBoxApplyGeoReference_CheckedChanged(object sender, EventArgs e)
        {
            // Enabling the checkbox does not raise CheckedChanged, so the layer list stays
            // disabled until the user ticks the box. Unchecking it in textBox_file_TextChanged
            // raises this handler only if it was ticked, and that disables the list again.
            comboBoxMapControlLayer.Enabled = checkBoxApplyGeoReference.Enabled && checkBoxApplyGeoReference.Checked;
        }

        private void textBox_file_TextChanged(object sender, EventArgs e)
        {
            // Georeferencing is offered only for raster targets: an empty path or a .pdf, .xps or
            // .emf ending disables it. The check is case-insensitive, so "MAP.PDF" counts as PDF.
            checkBoxApplyGeoReference.Enabled = !string.IsNullOrEmpty(textBox_file.Text) && !textBox_file.Text.EndsWith(".pdf", StringComparison.InvariantCultureIgnoreCase)
                                                        && !textBox_file.Text.EndsWith(".xps", StringComparison.InvariantCultureIgnoreCase)
                                                        && !textBox_file.Text.EndsWith(".emf", StringComparison.InvariantCultureIgnoreCase);            
            // A disabled box is also unchecked, so a stale tick cannot carry over to a vector
            // format.
            if (!checkBoxApplyGeoReference.Enabled)
            {
                checkBoxApplyGeoReference.Checked = false;
            }
        }

        /// <summary>
        /// The base class disposes the child controls; this override also releases the designer
        /// component container when it exists.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, sizes and positions come from the form's resources, applied per control by name.
        /// Here only the event handlers and the help button's look are set directly in code.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportPrintForm));
            this.button_browse = new Button();
            this.label2 = new Label();
            this.textBox_file = new TextBox();
            this.button_start = new Button();
            this.label1 = new Label();
            this.textBox_cellsize = new TextBox();
            this.btnShowHelp = new Button();
            this.button_cancel = new Button();
            this.checkBoxApplyGeoReference = new CheckBox();
            this.comboBoxMapControlLayer = new ComboBox();
            this.SuspendLayout();
            // 
            // button_browse
            // 
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new EventHandler(this.button_browse_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBox_file
            // 
            resources.ApplyResources(this.textBox_file, "textBox_file");
            this.textBox_file.Name = "textBox_file";
            this.textBox_file.TextChanged += new EventHandler(this.textBox_file_TextChanged);
            // 
            // button_start
            // 
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new EventHandler(this.button_start_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox_cellsize
            // 
            resources.ApplyResources(this.textBox_cellsize, "textBox_cellsize");
            this.textBox_cellsize.Name = "textBox_cellsize";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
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
            this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
            // 
            // checkBoxApplyGeoReference
            // 
            resources.ApplyResources(this.checkBoxApplyGeoReference, "checkBoxApplyGeoReference");
            this.checkBoxApplyGeoReference.Name = "checkBoxApplyGeoReference";
            this.checkBoxApplyGeoReference.UseVisualStyleBackColor = true;
            this.checkBoxApplyGeoReference.CheckedChanged += new EventHandler(this.checkBoxApplyGeoReference_CheckedChanged);
            // 
            // comboBoxMapControlLayer
            // 
            this.comboBoxMapControlLayer.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxMapControlLayer, "comboBoxMapControlLayer");
            this.comboBoxMapControlLayer.FormattingEnabled = true;
            this.comboBoxMapControlLayer.Name = "comboBoxMapControlLayer";
            // 
            // ExportPrintForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxMapControlLayer);
            this.Controls.Add(this.checkBoxApplyGeoReference);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_cellsize);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.button_start);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportPrintForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
