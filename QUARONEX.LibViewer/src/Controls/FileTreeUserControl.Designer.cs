namespace QUARONEX.LibViewer.Controls;

partial class FileTreeUserControl
{
	private System.ComponentModel.IContainer? components = null;

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		treeViewAdv1 = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv();
		_nodeStateIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon();
		_nodeTextBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
		SuspendLayout();
		// 
		// treeViewAdv1
		// 
		treeViewAdv1.BackColor = System.Drawing.SystemColors.Window;
		treeViewAdv1.CurrentNode = null;
		treeViewAdv1.DefaultToolTipProvider = null;
		treeViewAdv1.Dock = System.Windows.Forms.DockStyle.Fill;
		treeViewAdv1.DragDropMarkColor = System.Drawing.Color.Black;
		treeViewAdv1.HorizontalScrollPosition = 0;
		treeViewAdv1.LineColor = System.Drawing.SystemColors.ControlDark;
		treeViewAdv1.Location = new System.Drawing.Point(0, 0);
		treeViewAdv1.Name = "treeViewAdv1";
		treeViewAdv1.NodeControls.Add(_nodeStateIcon);
		treeViewAdv1.NodeControls.Add(_nodeTextBox);
		treeViewAdv1.RowHeight = 24;
		treeViewAdv1.SelectedNode = null;
		treeViewAdv1.ShiftSelectSameParentOnly = false;
		treeViewAdv1.ShowNodeToolTips = true;
		treeViewAdv1.Size = new System.Drawing.Size(433, 419);
		treeViewAdv1.TabIndex = 0;
		treeViewAdv1.Text = "treeViewAdv1";
		treeViewAdv1.VerticalScrollPosition = 0;
		// 
		// _nodeStateIcon
		// 
		_nodeStateIcon.DataPropertyName = "NodeIcon";
		_nodeStateIcon.LeftMargin = 1;
		_nodeStateIcon.ParentColumn = null;
		_nodeStateIcon.ScaleMode = QUARONEX.LibGo.WinForms.TreeViewAdv.ImageScaleMode.Clip;
		// 
		// _nodeTextBox
		// 
		_nodeTextBox.DataPropertyName = "Name";
		_nodeTextBox.IncrementalSearchEnabled = true;
		_nodeTextBox.LeftMargin = 3;
		_nodeTextBox.ParentColumn = null;
		_nodeTextBox.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
		// 
		// FileTreeUserControl
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		Controls.Add(treeViewAdv1);
		Name = "FileTreeUserControl";
		Size = new System.Drawing.Size(433, 419);
		ResumeLayout(false);
	}

	private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv treeViewAdv1 = default!;
	private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon _nodeStateIcon = default!;
	private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox _nodeTextBox = default!;
}
