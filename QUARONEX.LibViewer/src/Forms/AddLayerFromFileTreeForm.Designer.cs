namespace QUARONEX.LibViewer.Forms {
	partial class AddLayerFromFileTreeForm {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddLayerFromFileTreeForm));
			this.textBoxDirectory = new System.Windows.Forms.TextBox();
			this.fileTreeUserControl1 = new QUARONEX.LibViewer.Controls.FileTreeUserControl();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addAsLayerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addAllLayersFromFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showLayerInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.button_Open = new System.Windows.Forms.Button();
			this.button_Save = new System.Windows.Forms.Button();
			this.buttonRefresh = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxFilter = new System.Windows.Forms.ComboBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.button_browse = new System.Windows.Forms.Button();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxDirectory
			// 
			resources.ApplyResources(this.textBoxDirectory, "textBoxDirectory");
			this.textBoxDirectory.Name = "textBoxDirectory";
			this.textBoxDirectory.TextChanged += new System.EventHandler(this.textBoxDirectory_TextChanged);
			this.textBoxDirectory.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxDirectory_KeyDown);
			// 
			// fileTreeUserControl1
			// 
			this.fileTreeUserControl1.AllowDirectoryDrag = true;
			this.fileTreeUserControl1.AllowDirectorySelection = false;
			this.fileTreeUserControl1.AllowFileDrag = true;
			this.fileTreeUserControl1.AllowMultiSelection = false;
			resources.ApplyResources(this.fileTreeUserControl1, "fileTreeUserControl1");
			this.fileTreeUserControl1.DirectoriesOnly = false;
			this.fileTreeUserControl1.Directory = null;
			this.fileTreeUserControl1.Filter = null;
			this.fileTreeUserControl1.GetPathIconFunc = null;
			this.fileTreeUserControl1.Name = "fileTreeUserControl1";
			this.fileTreeUserControl1.SelectedPathClick += new System.Windows.Forms.MouseEventHandler(this.fileTreeUserControl1_SelectedPathClick);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.addAsLayerToolStripMenuItem,
			this.addAllLayersFromFolderToolStripMenuItem,
			this.showLayerInfoToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			// 
			// addAsLayerToolStripMenuItem
			// 
			this.addAsLayerToolStripMenuItem.Name = "addAsLayerToolStripMenuItem";
			resources.ApplyResources(this.addAsLayerToolStripMenuItem, "addAsLayerToolStripMenuItem");
			this.addAsLayerToolStripMenuItem.Click += new System.EventHandler(this.addAsLayerToolStripMenuItem_Click);
			// 
			// addAllLayersFromFolderToolStripMenuItem
			// 
			this.addAllLayersFromFolderToolStripMenuItem.Name = "addAllLayersFromFolderToolStripMenuItem";
			resources.ApplyResources(this.addAllLayersFromFolderToolStripMenuItem, "addAllLayersFromFolderToolStripMenuItem");
			this.addAllLayersFromFolderToolStripMenuItem.Click += new System.EventHandler(this.addAllLayersFromFolderToolStripMenuItem_Click);
			// 
			// showLayerInfoToolStripMenuItem
			// 
			this.showLayerInfoToolStripMenuItem.Name = "showLayerInfoToolStripMenuItem";
			resources.ApplyResources(this.showLayerInfoToolStripMenuItem, "showLayerInfoToolStripMenuItem");
			this.showLayerInfoToolStripMenuItem.Click += new System.EventHandler(this.showLayerInfoToolStripMenuItem_Click);
			// 
			// button_Open
			// 
			resources.ApplyResources(this.button_Open, "button_Open");
			this.button_Open.Image = ResLibViewerImages.Folder;
			this.button_Open.Name = "button_Open";
			this.toolTip1.SetToolTip(this.button_Open, resources.GetString("button_Open.ToolTip"));
			this.button_Open.UseVisualStyleBackColor = true;
			this.button_Open.Click += new System.EventHandler(this.button_Open_Click);
			// 
			// button_Save
			// 
			resources.ApplyResources(this.button_Save, "button_Save");
			this.button_Save.Image = ResLibViewerImages.Save;
			this.button_Save.Name = "button_Save";
			this.toolTip1.SetToolTip(this.button_Save, resources.GetString("button_Save.ToolTip"));
			this.button_Save.UseVisualStyleBackColor = true;
			this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
			// 
			// buttonRefresh
			// 
			resources.ApplyResources(this.buttonRefresh, "buttonRefresh");
			this.buttonRefresh.Image = ResLibViewerImages.refresh;
			this.buttonRefresh.Name = "buttonRefresh";
			this.toolTip1.SetToolTip(this.buttonRefresh, resources.GetString("buttonRefresh.ToolTip"));
			this.buttonRefresh.UseVisualStyleBackColor = true;
			this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// comboBoxFilter
			// 
			resources.ApplyResources(this.comboBoxFilter, "comboBoxFilter");
			this.comboBoxFilter.FormattingEnabled = true;
			this.comboBoxFilter.Name = "comboBoxFilter";
			this.comboBoxFilter.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilter_SelectedIndexChanged);
			this.comboBoxFilter.TextChanged += new System.EventHandler(this.comboBoxFilter_TextChanged);
			this.comboBoxFilter.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBoxFilter_KeyDown);
			// 
			// button_browse
			// 
			resources.ApplyResources(this.button_browse, "button_browse");
			this.button_browse.Name = "button_browse";
			this.toolTip1.SetToolTip(this.button_browse, resources.GetString("button_browse.ToolTip"));
			this.button_browse.UseVisualStyleBackColor = true;
			this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
			// 
			// AddLayerFromFileTreeForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.fileTreeUserControl1);
			this.Controls.Add(this.button_Open);
			this.Controls.Add(this.button_Save);
			this.Controls.Add(this.button_browse);
			this.Controls.Add(this.textBoxDirectory);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonRefresh);
			this.Controls.Add(this.comboBoxFilter);
			this.Controls.Add(this.label2);
			this.Name = "AddLayerFromFileTreeForm";
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.TextBox textBoxDirectory;
		private QUARONEX.LibViewer.Controls.FileTreeUserControl fileTreeUserControl1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem addAsLayerToolStripMenuItem;
		private System.Windows.Forms.Button button_Open;
		private System.Windows.Forms.Button button_Save;
		private System.Windows.Forms.Button buttonRefresh;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxFilter;
		private System.Windows.Forms.ToolStripMenuItem addAllLayersFromFolderToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem showLayerInfoToolStripMenuItem;
		private System.Windows.Forms.Button button_browse;
		internal System.Windows.Forms.ToolTip toolTip1;
	}
}
