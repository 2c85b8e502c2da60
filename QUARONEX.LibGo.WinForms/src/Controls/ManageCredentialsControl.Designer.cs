using System;
using System.ComponentModel;
using QUARONEX.LibGo.Helpers;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls;

partial class ManageCredentialsControl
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
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageCredentialsControl));
        this.listBox1 = new System.Windows.Forms.ListBox();
        this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
        this.buttonRename = new System.Windows.Forms.Button();
        this.buttonNew = new System.Windows.Forms.Button();
        this.buttonImport = new System.Windows.Forms.Button();
        this.buttonExport = new System.Windows.Forms.Button();
        this.buttonEdit = new System.Windows.Forms.Button();
        this.buttonClone = new System.Windows.Forms.Button();
        this.buttonRemove = new System.Windows.Forms.Button();
        this.panel1 = new System.Windows.Forms.Panel();
        this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
        this.panel1.SuspendLayout();
        this.flowLayoutPanel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // listBox1
        // 
        resources.ApplyResources(this.listBox1, "listBox1");
        this.listBox1.FormattingEnabled = true;
        this.listBox1.Name = "listBox1";
        this.listBox1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
        this.listBox1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseDoubleClick);
        // 
        // buttonRename
        // 
        resources.ApplyResources(this.buttonRename, "buttonRename");
        this.buttonRename.Image = ResLibGoWinFormsImages.RenameFile;
        this.buttonRename.Name = "buttonRename";
        this.toolTip1.SetToolTip(this.buttonRename, resources.GetString("buttonRename.ToolTip"));
        this.buttonRename.UseVisualStyleBackColor = true;
        this.buttonRename.Click += new System.EventHandler(this.buttonRename_Click);
        // 
        // buttonNew
        // 
        resources.ApplyResources(this.buttonNew, "buttonNew");
        this.buttonNew.Image = ResLibGoWinFormsImages.AddFile;
        this.buttonNew.Name = "buttonNew";
        this.toolTip1.SetToolTip(this.buttonNew, resources.GetString("buttonNew.ToolTip"));
        this.buttonNew.UseVisualStyleBackColor = true;
        this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
        // 
        // buttonImport
        // 
        resources.ApplyResources(this.buttonImport, "buttonImport");
        this.buttonImport.Image = ResLibGoWinFormsImages.import;
        this.buttonImport.Name = "buttonImport";
        this.toolTip1.SetToolTip(this.buttonImport, resources.GetString("buttonImport.ToolTip"));
        this.buttonImport.UseVisualStyleBackColor = true;
        this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
        // 
        // buttonExport
        // 
        resources.ApplyResources(this.buttonExport, "buttonExport");
        this.buttonExport.Image = ResLibGoWinFormsImages.export;
        this.buttonExport.Name = "buttonExport";
        this.toolTip1.SetToolTip(this.buttonExport, resources.GetString("buttonExport.ToolTip"));
        this.buttonExport.UseVisualStyleBackColor = true;
        this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
        // 
        // buttonEdit
        // 
        resources.ApplyResources(this.buttonEdit, "buttonEdit");
        this.buttonEdit.Image = ResLibGoWinFormsImages.EditFile;
        this.buttonEdit.Name = "buttonEdit";
        this.toolTip1.SetToolTip(this.buttonEdit, resources.GetString("buttonEdit.ToolTip"));
        this.buttonEdit.UseVisualStyleBackColor = true;
        this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
        // 
        // buttonClone
        // 
        resources.ApplyResources(this.buttonClone, "buttonClone");
        this.buttonClone.Image = ResLibGoWinFormsImages.CopyFile;
        this.buttonClone.Name = "buttonClone";
        this.toolTip1.SetToolTip(this.buttonClone, resources.GetString("buttonClone.ToolTip"));
        this.buttonClone.UseVisualStyleBackColor = true;
        this.buttonClone.Click += new System.EventHandler(this.buttonClone_Click);
        // 
        // buttonRemove
        // 
        resources.ApplyResources(this.buttonRemove, "buttonRemove");
        this.buttonRemove.Image = ResLibGoWinFormsImages.close;
        this.buttonRemove.Name = "buttonRemove";
        this.toolTip1.SetToolTip(this.buttonRemove, resources.GetString("buttonRemove.ToolTip"));
        this.buttonRemove.UseVisualStyleBackColor = true;
        this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.flowLayoutPanel1);
        this.panel1.Controls.Add(this.listBox1);
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Name = "panel1";
        // 
        // flowLayoutPanel1
        // 
        resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
        this.flowLayoutPanel1.Controls.Add(this.buttonNew);
        this.flowLayoutPanel1.Controls.Add(this.buttonRename);
        this.flowLayoutPanel1.Controls.Add(this.buttonEdit);
        this.flowLayoutPanel1.Controls.Add(this.buttonClone);
        this.flowLayoutPanel1.Controls.Add(this.buttonRemove);
        this.flowLayoutPanel1.Controls.Add(this.buttonExport);
        this.flowLayoutPanel1.Controls.Add(this.buttonImport);
        this.flowLayoutPanel1.Name = "flowLayoutPanel1";
        // 
        // ManageCredentialsControl
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.panel1);
        this.Name = "ManageCredentialsControl";
        this.panel1.ResumeLayout(false);
        this.flowLayoutPanel1.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    #endregion

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public event Action<(string Id, ConnectionStringEntry config)>? ConnectionSelected;

    private System.Windows.Forms.ListBox listBox1;
    private System.Windows.Forms.Button buttonEdit;
    private System.Windows.Forms.Button buttonRemove;
    private System.Windows.Forms.Button buttonExport;
    private System.Windows.Forms.Button buttonImport;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.Button buttonNew;
    private System.Windows.Forms.Button buttonRename;
    private System.Windows.Forms.Button buttonClone;
    private Panel panel1;
    private FlowLayoutPanel flowLayoutPanel1;
}
