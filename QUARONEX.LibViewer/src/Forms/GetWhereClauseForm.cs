/*
 * Modal dialog for entering a where clause to filter a layer's feature table. OK checks the
 * expression by running it through the table's Select. Only when that does not throw is
 * WhereClause set and the dialog closed with OK. A thrown error is logged and the dialog stays
 * open for another try. The builder form can replace the text. Open and Save use a .WhereClause
 * file when Ctrl is held. Otherwise they use the layer's SelectWhereClauses list.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    public class GetWhereClauseForm : Form
    {
        /// <summary>
        /// Supplies the feature table used for checking and the list behind Open and Save.
        /// </summary>
        private readonly FeatureLayer layer;

        private System.ComponentModel.IContainer components;
        private Button button_ok;
        private TextBox textBox_query;
        private Label label1;
        private Button btnShowHelp;
        private Button button_wizard;
        private Button button_Open;
        private Button button_Save;
        private ToolTip toolTip1;

        public GetWhereClauseForm(FeatureLayer layer, string defaultWhereClause, string title = null, string helpTopic = null)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            if (!string.IsNullOrWhiteSpace(title))
            {
                this.Text = title;
            }
            this.layer = layer;
            textBox_query.Text = defaultWhereClause;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
        }

        /// <summary>
        /// Stays null unless OK's check passed.
        /// </summary>
        public string WhereClause { get; private set; }

        private void button_ok_Click(object sender, EventArgs e)
        {
            try
            {
                // The Select call acts as the check: if it throws, the following lines are
                // skipped, so WhereClause keeps its old value and the dialog does not close.
                layer.FeatureTable.Select(textBox_query.Text);
                WhereClause = textBox_query.Text;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

        private void button_wizard_Click(object sender, EventArgs e)
        {
            var form = new WhereClauseBuilderForm(layer, textBox_query.Text);
            // A Cancel from the builder leaves the current text untouched.
            if (form.ShowDialogEx() == DialogResult.OK)
                textBox_query.Text = form.WhereClause;
        }

        private void button_Open_Click(object sender, EventArgs e)
        {
            try
            {
                // The test is for Ctrl alone: with Ctrl+Shift, ModifierKeys is not equal to
                // Keys.Control, so the list branch runs instead.
                if (ModifierKeys == Keys.Control)
                {
                    var filename = GuiHelpers.BrowseFile("WhereClause|*.WhereClause", 0, null, "WhereClauses");
                    if (!string.IsNullOrEmpty(filename))
                    {
                        var sr = new System.IO.StreamReader(filename);
                        // Only the first line of the chosen file becomes the query.
                        textBox_query.Text = sr.ReadLine();
                        sr.Close();
                        sr.Dispose();
                    }
                }
                else
                {
                    // label1's text serves as the caption of the list dialog.
                    var form = new SelectStringFromListForm(label1.Text, layer.SelectWhereClauses);
                    if (form.ShowDialogEx() == DialogResult.OK && !string.IsNullOrEmpty(form.SelectedObject))
                        textBox_query.Text = form.SelectedObject;
                }
            }
            catch (Exception ex)
            {
                LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

        private void button_Save_Click(object sender, EventArgs e)
        {
            try
            {
                if (ModifierKeys == Keys.Control)
                {
                    var filename = GuiHelpers.BrowseSaveFile("WhereClause|*.WhereClause", "WhereClause", null, "WhereClauses", null, true, true, null);
                    if (!string.IsNullOrEmpty(filename))
                    {
                        var sw = new System.IO.StreamWriter(filename);
                        // The whole box text is written, while Open reads back only its first
                        // line.
                        sw.Write(textBox_query.Text);
                        sw.Close();
                        sw.Dispose();
                    }
                }
                else
                {
                    // Running Select before Add keeps an expression that throws out of the layer's
                    // list, because the exception skips the Add.
                    layer.FeatureTable.Select(textBox_query.Text);
                    layer.SelectWhereClauses.Add(textBox_query.Text);
                }
            }
            catch (Exception ex)
            {
                // Errors from the file and list paths are only logged, and the dialog stays open.
                LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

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
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(GetWhereClauseForm));
            button_ok = new Button();
            textBox_query = new TextBox();
            label1 = new Label();
            btnShowHelp = new Button();
            button_wizard = new Button();
            button_Open = new Button();
            button_Save = new Button();
            toolTip1 = new ToolTip(components);
            SuspendLayout();
            // 
            // button_ok
            // 
            resources.ApplyResources(button_ok, "button_ok");
            button_ok.Name = "button_ok";
            button_ok.UseVisualStyleBackColor = true;
            button_ok.Click += new EventHandler(button_ok_Click);
            // 
            // textBox_query
            // 
            resources.ApplyResources(textBox_query, "textBox_query");
            textBox_query.Name = "textBox_query";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_wizard
            // 
            resources.ApplyResources(button_wizard, "button_wizard");
            button_wizard.Name = "button_wizard";
            button_wizard.UseVisualStyleBackColor = true;
            button_wizard.Click += new EventHandler(button_wizard_Click);
            // 
            // button_Open
            // 
            resources.ApplyResources(button_Open, "button_Open");
            button_Open.Image = ResLibViewerImages.Folder;
            button_Open.Name = "button_Open";
            toolTip1.SetToolTip(button_Open, resources.GetString("button_Open.ToolTip"));
            button_Open.UseVisualStyleBackColor = true;
            button_Open.Click += new EventHandler(button_Open_Click);
            // 
            // button_Save
            // 
            resources.ApplyResources(button_Save, "button_Save");
            button_Save.Image = ResLibViewerImages.Save;
            button_Save.Name = "button_Save";
            toolTip1.SetToolTip(button_Save, resources.GetString("button_Save.ToolTip"));
            button_Save.UseVisualStyleBackColor = true;
            button_Save.Click += new EventHandler(button_Save_Click);
            // 
            // GetWhereClauseForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(button_Open);
            Controls.Add(button_Save);
            Controls.Add(button_wizard);
            Controls.Add(btnShowHelp);
            Controls.Add(label1);
            Controls.Add(textBox_query);
            Controls.Add(button_ok);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GetWhereClauseForm";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
