namespace QUARONEX.LibViewer.Forms;

partial class CompareAttributesForm
{
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompareAttributesForm));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.buttonZoomPan = new System.Windows.Forms.Button();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.buttonIncreaseWidth = new System.Windows.Forms.Button();
            this.buttonDecreaseWidth = new System.Windows.Forms.Button();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.checkBoxGetSelection = new System.Windows.Forms.CheckBox();
            this.checkBoxCompareGeometries = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.flowLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // flowLayoutPanel2
            // 
            resources.ApplyResources(this.flowLayoutPanel2, "flowLayoutPanel2");
            this.flowLayoutPanel2.Controls.Add(this.btnShowHelp);
            this.flowLayoutPanel2.Controls.Add(this.buttonZoomPan);
            this.flowLayoutPanel2.Controls.Add(this.buttonRefresh);
            this.flowLayoutPanel2.Controls.Add(this.buttonIncreaseWidth);
            this.flowLayoutPanel2.Controls.Add(this.buttonDecreaseWidth);
            this.flowLayoutPanel2.Controls.Add(this.buttonUpdate);
            this.flowLayoutPanel2.Controls.Add(this.checkBoxGetSelection);
            this.flowLayoutPanel2.Controls.Add(this.checkBoxCompareGeometries);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // buttonZoomPan
            // 
            resources.ApplyResources(this.buttonZoomPan, "buttonZoomPan");
            this.buttonZoomPan.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonZoomPan.FlatAppearance.BorderSize = 0;
            this.buttonZoomPan.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonZoomPan.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonZoomPan.Image = global::QUARONEX.LibViewer.ResLibViewerImages.zoom_selection;
            this.buttonZoomPan.Name = "buttonZoomPan";
            this.buttonZoomPan.TabStop = false;
            this.toolTip1.SetToolTip(this.buttonZoomPan, resources.GetString("buttonZoomPan.ToolTip"));
            this.buttonZoomPan.UseVisualStyleBackColor = false;
            this.buttonZoomPan.Click += new System.EventHandler(this.buttonZoomPan_Click);
            // 
            // buttonRefresh
            // 
            resources.ApplyResources(this.buttonRefresh, "buttonRefresh");
            this.buttonRefresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonRefresh.FlatAppearance.BorderSize = 0;
            this.buttonRefresh.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonRefresh.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonRefresh.Image = global::QUARONEX.LibViewer.ResLibViewerImages.cmd_reload_data;
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.TabStop = false;
            this.toolTip1.SetToolTip(this.buttonRefresh, resources.GetString("buttonRefresh.ToolTip"));
            this.buttonRefresh.UseVisualStyleBackColor = false;
            this.buttonRefresh.Click += new System.EventHandler(this.toolStripButtonRefresh_Click);
            // 
            // buttonIncreaseWidth
            // 
            resources.ApplyResources(this.buttonIncreaseWidth, "buttonIncreaseWidth");
            this.buttonIncreaseWidth.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonIncreaseWidth.FlatAppearance.BorderSize = 0;
            this.buttonIncreaseWidth.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonIncreaseWidth.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonIncreaseWidth.Image = global::QUARONEX.LibViewer.ResLibViewerImages.IncreaseWidth;
            this.buttonIncreaseWidth.Name = "buttonIncreaseWidth";
            this.buttonIncreaseWidth.TabStop = false;
            this.toolTip1.SetToolTip(this.buttonIncreaseWidth, resources.GetString("buttonIncreaseWidth.ToolTip"));
            this.buttonIncreaseWidth.UseVisualStyleBackColor = false;
            this.buttonIncreaseWidth.Click += new System.EventHandler(this.toolStripButtonWider_Click);
            // 
            // buttonDecreaseWidth
            // 
            resources.ApplyResources(this.buttonDecreaseWidth, "buttonDecreaseWidth");
            this.buttonDecreaseWidth.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonDecreaseWidth.FlatAppearance.BorderSize = 0;
            this.buttonDecreaseWidth.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonDecreaseWidth.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonDecreaseWidth.Image = global::QUARONEX.LibViewer.ResLibViewerImages.DecreaseWidth;
            this.buttonDecreaseWidth.Name = "buttonDecreaseWidth";
            this.buttonDecreaseWidth.TabStop = false;
            this.toolTip1.SetToolTip(this.buttonDecreaseWidth, resources.GetString("buttonDecreaseWidth.ToolTip"));
            this.buttonDecreaseWidth.UseVisualStyleBackColor = false;
            this.buttonDecreaseWidth.Click += new System.EventHandler(this.toolStripButtonSmaller_Click);
            // 
            // buttonUpdate
            // 
            resources.ApplyResources(this.buttonUpdate, "buttonUpdate");
            this.buttonUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonUpdate.FlatAppearance.BorderSize = 0;
            this.buttonUpdate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonUpdate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonUpdate.Image = global::QUARONEX.LibViewer.ResLibViewerImages.refresh;
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.TabStop = false;
            this.toolTip1.SetToolTip(this.buttonUpdate, resources.GetString("buttonUpdate.ToolTip"));
            this.buttonUpdate.UseVisualStyleBackColor = false;
            this.buttonUpdate.Click += new System.EventHandler(this.toolStripButtonFill_Click);
            // 
            // checkBoxGetSelection
            // 
            resources.ApplyResources(this.checkBoxGetSelection, "checkBoxGetSelection");
            this.checkBoxGetSelection.Name = "checkBoxGetSelection";
            this.checkBoxGetSelection.UseVisualStyleBackColor = true;
            this.checkBoxGetSelection.CheckedChanged += new System.EventHandler(this.checkBoxGetSelection_CheckedChanged);
            // 
            // checkBoxCompareGeometries
            // 
            resources.ApplyResources(this.checkBoxCompareGeometries, "checkBoxCompareGeometries");
            this.checkBoxCompareGeometries.Name = "checkBoxCompareGeometries";
            this.checkBoxCompareGeometries.UseVisualStyleBackColor = true;
            this.checkBoxCompareGeometries.CheckedChanged += new System.EventHandler(this.checkBoxCompareGeometries_CheckedChanged);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // CompareAttributesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CompareAttributesForm";
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

    #endregion

    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Button buttonUpdate;
    private System.Windows.Forms.Button buttonIncreaseWidth;
    private System.Windows.Forms.Button buttonDecreaseWidth;
    private System.Windows.Forms.Button buttonRefresh;
    private System.Windows.Forms.CheckBox checkBoxGetSelection;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    public System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.Button buttonZoomPan;
    private System.Windows.Forms.CheckBox checkBoxCompareGeometries;
}
