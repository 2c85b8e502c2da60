/*
 * A modal dialog that gathers settings for printing a batch of features to files: output format,
 * one file per page or one multipage file, output path, DPI, naming column and optional
 * georeference layer. The constructor restores choices kept in static fields from the last
 * confirmed run. The format handler then limits the page mode and georeference options. Start
 * validates the input, builds PrintToFileSettings, saves the choices back to the statics and the
 * DPI to the viewer settings, and closes with OK. The caller then reads PrintToFileSettings and
 * NameColumn.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Rendering.Printing;

namespace QUARONEX.LibViewer.Forms;

public class BatchPrintToFileForm : Form
{

	#region MEMBER VARIABLES

	private const string PDF = "PDF";
	private const string TIF = "TIF";
	private const string JPG = "JPG";
	private const string PNG = "PNG";
	private const string EMF = "EMF";
	private const string XPS = "XPS";

	/// <summary>
	/// These statics outlive each dialog instance, so choices carry over to the next opening within
	/// the process; they are only written after Start passes validation.
	/// </summary>
	static string format = PDF;
	static bool multiPage;
	static bool applyGeoreference;
	static string path;
	static string nameGivingField = "Name";


	private readonly MapViewerManager main;

	#endregion

	#region CONSTRUCTORS

	public BatchPrintToFileForm(MapViewerManager main, BatchPrintFeatures batchPrintObjects)
	{
		this.InitializeComponent();
		this.FixDpiScalingIssues();
		this.main = main;

		this.textBox_dpi.Text = this.main.OtherSettings.LayoutExportDpi.ToString();

		this.comboBox_Format.Items.Add(PDF);
		this.comboBox_Format.Items.Add(TIF);
		this.comboBox_Format.Items.Add(JPG);
		this.comboBox_Format.Items.Add(PNG);
		this.comboBox_Format.Items.Add(EMF);
		if (MapPrintHelpers.HasXpsSupport)
		{
			this.comboBox_Format.Items.Add(XPS);
		}

		// Setting the format fires the format handler, which may force single-page mode, and both
		// handlers clear the output box, so the remembered path must be assigned last.
		this.radioButton_multipage.Checked = multiPage;
		this.comboBox_Format.SelectedItem = format;
		this.textBox_output.Text = path;
		if (batchPrintObjects != null)
		{
			// The columns are copied into an array so the combo box binds to a plain array of
			// DataColumn objects, with ColumnName shown as the text.
			var columns = new DataColumn[batchPrintObjects.PrintFeatureLayer.FeatureTable.Columns.Count];
			batchPrintObjects.PrintFeatureLayer.FeatureTable.Columns.CopyTo(columns, 0);
			this.comboBox_NameField.DataSource = columns;

			this.comboBox_NameField.DisplayMember = nameof(DataColumn.ColumnName);

			// The column used last time is preselected when present, otherwise the first column.
			var defaultColumn = columns.FindColumn(nameGivingField);
			if (defaultColumn != null)
			{
				this.comboBox_NameField.SelectedItem = defaultColumn;
			}
			else
			{
				this.comboBox_NameField.SelectedIndex = 0;
			}
		}
		else
		{
			// Without batch features there is no naming column, so NameColumn stays null and Start
			// falls back to "Name".
			this.label3.Visible = this.comboBox_NameField.Visible = false;
		}

		// Enabled was already set by the format handler, so a remembered georeference choice is
		// only restored for TIF, JPG or PNG.
		if (this.checkBoxApplyGeoReference.Enabled)
		{
			this.checkBoxApplyGeoReference.Checked = applyGeoreference;
		}
		this.comboBoxMapControlLayer.DataSource = main.EnumerateLayers<MapControlLayer>().ToArray();

		HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
	}

	#endregion

	#region FORM AND COMPONENT EVENTS

	private void radioButton_CheckedChanged(object sender, System.EventArgs e)
	{
		// The output box is cleared because its meaning changes: a folder in single-page mode, a
		// file in multipage mode.
		this.comboBox_NameField.Enabled = this.radioButton_singlePage.Checked;
		this.textBox_output.Text = "";
	}

	private void comboBox_Format_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// Only PDF and XPS can hold several pages; any other format forces single-page output.
		if (this.comboBox_Format.Text == PDF || 
			this.comboBox_Format.Text == XPS)
		{
			this.radioButton_multipage.Enabled = true;
		}
		else
		{
			this.radioButton_singlePage.Checked = true;
			this.radioButton_multipage.Enabled = false;
		}

		// Georeferencing is offered only for TIF, JPG and PNG.
		this.checkBoxApplyGeoReference.Enabled = this.comboBox_Format.Text != EMF && 
			this.comboBox_Format.Text != PDF &&
			this.comboBox_Format.Text != XPS;
		if (!this.checkBoxApplyGeoReference.Enabled)
		{
			this.checkBoxApplyGeoReference.Checked = false;
		}
		this.textBox_output.Text = "";
	}

	private void button_BbrowseOutput_Click(object sender, System.EventArgs e)
	{
		if (this.radioButton_singlePage.Checked)
		{
			var result = GuiHelpers.BrowseDirectory(this.textBox_output.Text, "PrintOutput");
			if (!String.IsNullOrEmpty(result))
			{
				this.textBox_output.Text = result;
			}
		}
		else
		{
			// For format "PDF" the filter is "PDF|*.pdf" and the default extension is "pdf".
			var result = GuiHelpers.BrowseSaveFile($"{this.comboBox_Format.Text}|*." + this.comboBox_Format.Text.ToLower(),
				this.comboBox_Format.Text.ToLower(), null, "PrintOutput", "BatchPrint");

			if (!String.IsNullOrEmpty(result))
			{
				this.textBox_output.Text = result;
			}
		}
	}

	private void button_cancel_Click(object sender, EventArgs e)
	{
		this.Close();
	}

	private void button_start_Click(object sender, System.EventArgs e)
	{
		if (String.IsNullOrEmpty(this.textBox_output.Text))
		{
			MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
			return;
		}

		this.PrintToFileSettings = new PrintToFileSettings();
		try
		{
			// Any parse failure, including an empty box, shows a warning and keeps the dialog
			// open.
			this.PrintToFileSettings.Dpi = float.Parse(this.textBox_dpi.Text);
		}
		catch
		{
			MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
			return;
		}

		path = this.textBox_output.Text;
		this.PrintToFileSettings.FileOrFolderPath = this.textBox_output.Text;
		this.PrintToFileSettings.SinglePageFiles = this.radioButton_singlePage.Checked;
		if (this.PrintToFileSettings.SinglePageFiles)
		{
			multiPage = false;
			// The extension is built from the format in single-page mode, for example "TIF" gives
			// ".tif".
			this.PrintToFileSettings.FileExtension = "." + this.comboBox_Format.Text.ToLower();
		}
		else
		{
			multiPage = true;
			// In multipage mode the extension comes from the chosen file, for example "out.pdf"
			// gives ".pdf".
			this.PrintToFileSettings.FileExtension = Path.GetExtension(this.PrintToFileSettings.FileOrFolderPath);
		}
		format = this.comboBox_Format.Text;

		if (this.checkBoxApplyGeoReference.Enabled && this.checkBoxApplyGeoReference.Checked)
		{
			// When georeferencing is off, ReferenceMapControlLayer is left unset.
			this.PrintToFileSettings.ReferenceMapControlLayer = comboBoxMapControlLayer.SelectedItem as MapControlLayer;
			applyGeoreference = true;
		}
		else
		{
			applyGeoreference = false;
		}

		this.NameColumn = comboBox_NameField.SelectedItem as DataColumn;
		nameGivingField = NameColumn?.ColumnName ?? "Name";

		this.main.OtherSettings.LayoutExportDpi = this.PrintToFileSettings.Dpi;

		// OK tells the caller to read PrintToFileSettings and NameColumn; Cancel only closes.
		this.DialogResult = DialogResult.OK;
		this.Close();
	}

	#endregion
	/// <summary>
	/// This is null when the dialog was opened without batch features.
	/// </summary>
	public DataColumn NameColumn;

	public PrintToFileSettings PrintToFileSettings { get; private set; }

    private void checkBoxApplyGeoReference_CheckedChanged(object sender, EventArgs e)
    {
		// The layer choice is usable only while georeferencing is both allowed and checked.
		this.comboBoxMapControlLayer.Enabled = this.checkBoxApplyGeoReference.Enabled && this.checkBoxApplyGeoReference.Checked;
    }

	#region Windows Form Designer generated code

	private System.ComponentModel.IContainer components;
	private ComboBox comboBox_Format;
	private Label label1;
	private RadioButton radioButton_singlePage;
	private RadioButton radioButton_multipage;
	private Label label3;
	private ComboBox comboBox_NameField;
	private Label label2;
	private Button button_BbrowseOutput;
	private TextBox textBox_output;
	private TextBox textBox_dpi;
	private Label label4;
	private Button button_cancel;
	private Button button_start;
	private Button btnShowHelp;
	private ComboBox comboBoxMapControlLayer;
	private CheckBox checkBoxApplyGeoReference;

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Single-page starts checked, and the handlers are wired here, so the property sets in the
	/// constructor already trigger them.
	/// </summary>
	private void InitializeComponent()
	{
		var resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchPrintToFileForm));
		this.comboBox_Format = new ComboBox();
		this.label1 = new Label();
		this.radioButton_singlePage = new RadioButton();
		this.radioButton_multipage = new RadioButton();
		this.label3 = new Label();
		this.comboBox_NameField = new ComboBox();
		this.label2 = new Label();
		this.button_BbrowseOutput = new Button();
		this.textBox_output = new TextBox();
		this.textBox_dpi = new TextBox();
		this.label4 = new Label();
		this.button_cancel = new Button();
		this.button_start = new Button();
		this.btnShowHelp = new Button();
		this.comboBoxMapControlLayer = new ComboBox();
		this.checkBoxApplyGeoReference = new CheckBox();
		this.SuspendLayout();
		// 
		// comboBox_Format
		// 
		this.comboBox_Format.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboBox_Format.FormattingEnabled = true;
		resources.ApplyResources(this.comboBox_Format, "comboBox_Format");
		this.comboBox_Format.Name = "comboBox_Format";
		this.comboBox_Format.SelectedIndexChanged += new System.EventHandler(this.comboBox_Format_SelectedIndexChanged);
		// 
		// label1
		// 
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// 
		// radioButton_singlePage
		// 
		this.radioButton_singlePage.Checked = true;
		resources.ApplyResources(this.radioButton_singlePage, "radioButton_singlePage");
		this.radioButton_singlePage.Name = "radioButton_singlePage";
		this.radioButton_singlePage.TabStop = true;
		this.radioButton_singlePage.UseVisualStyleBackColor = true;
		this.radioButton_singlePage.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
		// 
		// radioButton_multipage
		// 
		resources.ApplyResources(this.radioButton_multipage, "radioButton_multipage");
		this.radioButton_multipage.Name = "radioButton_multipage";
		this.radioButton_multipage.UseVisualStyleBackColor = true;
		this.radioButton_multipage.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
		// 
		// label3
		// 
		resources.ApplyResources(this.label3, "label3");
		this.label3.Name = "label3";
		// 
		// comboBox_NameField
		// 
		this.comboBox_NameField.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboBox_NameField.FormattingEnabled = true;
		resources.ApplyResources(this.comboBox_NameField, "comboBox_NameField");
		this.comboBox_NameField.Name = "comboBox_NameField";
		// 
		// label2
		// 
		resources.ApplyResources(this.label2, "label2");
		this.label2.Name = "label2";
		// 
		// button_BbrowseOutput
		// 
		resources.ApplyResources(this.button_BbrowseOutput, "button_BbrowseOutput");
		this.button_BbrowseOutput.Name = "button_BbrowseOutput";
		this.button_BbrowseOutput.UseVisualStyleBackColor = true;
		this.button_BbrowseOutput.Click += new System.EventHandler(this.button_BbrowseOutput_Click);
		// 
		// textBox_output
		// 
		resources.ApplyResources(this.textBox_output, "textBox_output");
		this.textBox_output.Name = "textBox_output";
		// 
		// textBox_dpi
		// 
		resources.ApplyResources(this.textBox_dpi, "textBox_dpi");
		this.textBox_dpi.Name = "textBox_dpi";
		// 
		// label4
		// 
		resources.ApplyResources(this.label4, "label4");
		this.label4.Name = "label4";
		// 
		// button_cancel
		// 
		resources.ApplyResources(this.button_cancel, "button_cancel");
		this.button_cancel.Name = "button_cancel";
		this.button_cancel.UseVisualStyleBackColor = true;
		this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
		// 
		// button_start
		// 
		resources.ApplyResources(this.button_start, "button_start");
		this.button_start.Name = "button_start";
		this.button_start.UseVisualStyleBackColor = true;
		this.button_start.Click += new System.EventHandler(this.button_start_Click);
		// 
		// btnShowHelp
		// 
		resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
		this.btnShowHelp.Cursor = Cursors.Hand;
		this.btnShowHelp.FlatAppearance.BorderSize = 0;
		this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
		this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
		this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
		this.btnShowHelp.Name = "btnShowHelp";
		this.btnShowHelp.TabStop = false;
		this.btnShowHelp.UseVisualStyleBackColor = false;
		// 
		// comboBoxMapControlLayer
		// 
		this.comboBoxMapControlLayer.DropDownStyle = ComboBoxStyle.DropDownList;
		resources.ApplyResources(this.comboBoxMapControlLayer, "comboBoxMapControlLayer");
		this.comboBoxMapControlLayer.FormattingEnabled = true;
		this.comboBoxMapControlLayer.Name = "comboBoxMapControlLayer";
		// 
		// checkBoxApplyGeoReference
		// 
		resources.ApplyResources(this.checkBoxApplyGeoReference, "checkBoxApplyGeoReference");
		this.checkBoxApplyGeoReference.Name = "checkBoxApplyGeoReference";
		this.checkBoxApplyGeoReference.UseVisualStyleBackColor = true;
		this.checkBoxApplyGeoReference.CheckedChanged += new System.EventHandler(this.checkBoxApplyGeoReference_CheckedChanged);
		// 
		// BatchPrintToFileForm
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = AutoScaleMode.Dpi;
		this.Controls.Add(this.comboBoxMapControlLayer);
		this.Controls.Add(this.checkBoxApplyGeoReference);
		this.Controls.Add(this.btnShowHelp);
		this.Controls.Add(this.button_cancel);
		this.Controls.Add(this.button_start);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.textBox_dpi);
		this.Controls.Add(this.button_BbrowseOutput);
		this.Controls.Add(this.textBox_output);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.comboBox_NameField);
		this.Controls.Add(this.radioButton_multipage);
		this.Controls.Add(this.radioButton_singlePage);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.comboBox_Format);
		this.FormBorderStyle = FormBorderStyle.FixedSingle;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "BatchPrintToFileForm";
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	#endregion

}
