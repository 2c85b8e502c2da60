namespace QUARONEX.LibViewer.Forms
{
    partial class EnterExpressionForm
    {
        private System.ComponentModel.IContainer? components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnterExpressionForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.textBox_expression = new System.Windows.Forms.TextBox();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.listBox_variables = new System.Windows.Forms.ListBox();
            this.buttonGetFormattedValues = new System.Windows.Forms.Button();
            this.buttonGetUnqiueValues = new System.Windows.Forms.Button();
            this.listBoxUniqueValues = new System.Windows.Forms.ListBox();
            this.listView_Operators = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedListView();
            this.label1 = new System.Windows.Forms.Label();
            this.button_OK = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_Open = new System.Windows.Forms.Button();
            this.button_Save = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.button_cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.textBox_expression);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            // 
            // textBox_expression
            // 
            this.textBox_expression.AcceptsTab = true;
            resources.ApplyResources(this.textBox_expression, "textBox_expression");
            this.textBox_expression.Name = "textBox_expression";
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.splitContainer3);
            this.splitContainer2.Panel2.Controls.Add(this.listView_Operators);
            // 
            // splitContainer3
            // 
            resources.ApplyResources(this.splitContainer3, "splitContainer3");
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Panel1.Controls.Add(this.listBox_variables);
            this.splitContainer3.Panel2.Controls.Add(this.buttonGetFormattedValues);
            this.splitContainer3.Panel2.Controls.Add(this.buttonGetUnqiueValues);
            this.splitContainer3.Panel2.Controls.Add(this.listBoxUniqueValues);
            // 
            // listBox_variables
            // 
            resources.ApplyResources(this.listBox_variables, "listBox_variables");
            this.listBox_variables.FormattingEnabled = true;
            this.listBox_variables.Name = "listBox_variables";
            this.listBox_variables.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBox_variables_MouseDoubleClick);
            // 
            // buttonGetFormattedValues
            // 
            this.buttonGetFormattedValues.Image = ResLibViewerImages.formattedtable;
            resources.ApplyResources(this.buttonGetFormattedValues, "buttonGetFormattedValues");
            this.buttonGetFormattedValues.Name = "buttonGetFormattedValues";
            this.toolTip1.SetToolTip(this.buttonGetFormattedValues, resources.GetString("buttonGetFormattedValues.ToolTip"));
            this.buttonGetFormattedValues.UseVisualStyleBackColor = true;
            this.buttonGetFormattedValues.Click += new System.EventHandler(this.buttonGetFormattedValues_Click);
            // 
            // buttonGetUnqiueValues
            // 
            this.buttonGetUnqiueValues.Image = ResLibViewerImages.table;
            resources.ApplyResources(this.buttonGetUnqiueValues, "buttonGetUnqiueValues");
            this.buttonGetUnqiueValues.Name = "buttonGetUnqiueValues";
            this.toolTip1.SetToolTip(this.buttonGetUnqiueValues, resources.GetString("buttonGetUnqiueValues.ToolTip"));
            this.buttonGetUnqiueValues.UseVisualStyleBackColor = true;
            this.buttonGetUnqiueValues.Click += new System.EventHandler(this.buttonGetUnqiueValues_Click);
            // 
            // listBoxUniqueValues
            // 
            resources.ApplyResources(this.listBoxUniqueValues, "listBoxUniqueValues");
            this.listBoxUniqueValues.FormattingEnabled = true;
            this.listBoxUniqueValues.Name = "listBoxUniqueValues";
            this.listBoxUniqueValues.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBoxUniqueValues_MouseDoubleClick);
            // 
            // listView_Operators
            // 
            resources.ApplyResources(this.listView_Operators, "listView_Operators");
            this.listView_Operators.FullRowSelect = true;
            this.listView_Operators.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_Operators.MultiSelect = false;
            this.listView_Operators.Name = "listView_Operators";
            this.listView_Operators.ShowItemToolTips = true;
            this.listView_Operators.TileSize = new System.Drawing.Size(146, 16);
            this.listView_Operators.UseCompatibleStateImageBehavior = false;
            this.listView_Operators.View = System.Windows.Forms.View.Tile;
            this.listView_Operators.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_Operators_MouseDoubleClick);
            this.listView_Operators.Resize += new System.EventHandler(this.listView_Operators_Resize);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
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
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 500000000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // EnterExpressionForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_Open);
            this.Controls.Add(this.button_Save);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterExpressionForm";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox textBox_expression;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.ListBox listBox_variables;
        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedListView listView_Operators;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.Button button_Open;
        private System.Windows.Forms.Button button_Save;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.Button buttonGetUnqiueValues;
        private System.Windows.Forms.ListBox listBoxUniqueValues;
        private System.Windows.Forms.Button buttonGetFormattedValues;
        private System.Windows.Forms.Button button_cancel;
    }
}
