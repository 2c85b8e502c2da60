namespace QUARONEX.LibViewer.Forms;

partial class OpenFeatureClassForm
{
	private System.ComponentModel.IContainer components = null;

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenFeatureClassForm));
		this.button_Load = new System.Windows.Forms.Button();
		this.label2 = new System.Windows.Forms.Label();
		this.textBox_query = new System.Windows.Forms.TextBox();
		this.label1 = new System.Windows.Forms.Label();
		this.txtConnection = new System.Windows.Forms.TextBox();
		this.button_cancel = new System.Windows.Forms.Button();
		this.button_OpenFolder = new System.Windows.Forms.Button();
		this.btnShowHelp = new System.Windows.Forms.Button();
		this.button_browse = new System.Windows.Forms.Button();
		this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
		this.buttonSaveConnection = new System.Windows.Forms.Button();
		this.button_Open = new System.Windows.Forms.Button();
		this.buttonReset = new System.Windows.Forms.Button();
		this.extentControl1 = new QUARONEX.LibViewer.Controls.ExtentControl();
		this.label3 = new System.Windows.Forms.Label();
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.groupBox1.SuspendLayout();
		this.SuspendLayout();
		// 
		// button_Load
		// 
		resources.ApplyResources(this.button_Load, "button_Load");
		this.button_Load.Name = "button_Load";
		this.button_Load.UseVisualStyleBackColor = true;
		this.button_Load.Click += new System.EventHandler(this.button_Load_Click);
		// 
		// label2
		// 
		resources.ApplyResources(this.label2, "label2");
		this.label2.Name = "label2";
		// 
		// textBox_query
		// 
		resources.ApplyResources(this.textBox_query, "textBox_query");
		this.textBox_query.Name = "textBox_query";
		// 
		// label1
		// 
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// 
		// txtConnection
		// 
		resources.ApplyResources(this.txtConnection, "txtConnection");
		this.txtConnection.Name = "txtConnection";
		// 
		// button_cancel
		// 
		resources.ApplyResources(this.button_cancel, "button_cancel");
		this.button_cancel.Name = "button_cancel";
		this.button_cancel.UseVisualStyleBackColor = true;
		this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
		// 
		// button_OpenFolder
		// 
		resources.ApplyResources(this.button_OpenFolder, "button_OpenFolder");
		this.button_OpenFolder.Image = ResLibViewerImages.Folder;
		this.button_OpenFolder.Name = "button_OpenFolder";
		this.toolTip1.SetToolTip(this.button_OpenFolder, resources.GetString("button_OpenFolder.ToolTip"));
		this.button_OpenFolder.UseVisualStyleBackColor = true;
		this.button_OpenFolder.Click += new System.EventHandler(this.button_Open_Click);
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
		// button_browse
		// 
		resources.ApplyResources(this.button_browse, "button_browse");
		this.button_browse.Image = ResLibViewerImages.@file;
		this.button_browse.Name = "button_browse";
		this.toolTip1.SetToolTip(this.button_browse, resources.GetString("button_browse.ToolTip"));
		this.button_browse.UseVisualStyleBackColor = true;
		this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
		// 
		// buttonSaveConnection
		// 
		resources.ApplyResources(this.buttonSaveConnection, "buttonSaveConnection");
		this.buttonSaveConnection.Image = ResLibViewerImages.Save;
		this.buttonSaveConnection.Name = "buttonSaveConnection";
		this.toolTip1.SetToolTip(this.buttonSaveConnection, resources.GetString("buttonSaveConnection.ToolTip"));
		this.buttonSaveConnection.UseVisualStyleBackColor = true;
		this.buttonSaveConnection.Click += new System.EventHandler(this.buttonSaveConnection_Click);
		// 
		// button_Open
		// 
		resources.ApplyResources(this.button_Open, "button_Open");
		this.button_Open.Image = ResLibViewerImages.ConnectionStore;
		this.button_Open.Name = "button_Open";
		this.toolTip1.SetToolTip(this.button_Open, resources.GetString("button_Open.ToolTip"));
		this.button_Open.UseVisualStyleBackColor = true;
		this.button_Open.Click += new System.EventHandler(this.buttonOpenConnection_Click);
		// 
		// buttonReset
		// 
		resources.ApplyResources(this.buttonReset, "buttonReset");
		this.buttonReset.Image = ResLibViewerImages.delete;
		this.buttonReset.Name = "buttonReset";
		this.toolTip1.SetToolTip(this.buttonReset, resources.GetString("buttonReset.ToolTip"));
		this.buttonReset.UseVisualStyleBackColor = true;
		this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
		// 
		// extentControl1
		// 
		this.extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		resources.ApplyResources(this.extentControl1, "extentControl1");
		this.extentControl1.Name = "extentControl1";
		// 
		// label3
		// 
		resources.ApplyResources(this.label3, "label3");
		this.label3.Name = "label3";
		// 
		// groupBox1
		// 
		this.groupBox1.Controls.Add(this.label3);
		this.groupBox1.Controls.Add(this.extentControl1);
		this.groupBox1.Controls.Add(this.textBox_query);
		this.groupBox1.Controls.Add(this.label2);
		resources.ApplyResources(this.groupBox1, "groupBox1");
		this.groupBox1.Name = "groupBox1";
		this.groupBox1.TabStop = false;
		// 
		// OpenFeatureClassForm
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.groupBox1);
		this.Controls.Add(this.button_Open);
		this.Controls.Add(this.buttonSaveConnection);
		this.Controls.Add(this.button_OpenFolder);
		this.Controls.Add(this.button_cancel);
		this.Controls.Add(this.btnShowHelp);
		this.Controls.Add(this.button_browse);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.txtConnection);
		this.Controls.Add(this.button_Load);
		this.Controls.Add(this.buttonReset);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "OpenFeatureClassForm";
		this.ShowIcon = false;
		this.groupBox1.ResumeLayout(false);
		this.groupBox1.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private System.Windows.Forms.Button button_Load;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.TextBox textBox_query;
	private System.Windows.Forms.Button button_browse;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.TextBox txtConnection;
	private System.Windows.Forms.Button btnShowHelp;
	private System.Windows.Forms.Button button_cancel;
	private System.Windows.Forms.Button button_OpenFolder;
	private System.Windows.Forms.ToolTip toolTip1;
	private QUARONEX.LibViewer.Controls.ExtentControl extentControl1;
	private System.Windows.Forms.Button buttonSaveConnection;
	private System.Windows.Forms.Button button_Open;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Button buttonReset;
	private System.Windows.Forms.GroupBox groupBox1;
}
