/*
 * Runs attribute queries against one feature layer and changes that layer's selection. OK
 * evaluates the query text, optionally keeping only features already selected. It then raises
 * SelectionChanging, applies the result in add, remove or replace mode, and raises
 * SelectionChanged with the result count. Query text can come from a builder dialog, from a file
 * when Ctrl is held, or from the layer's remembered list, and Save writes back to either of those.
 * Every handler except Close catches exceptions and logs them, so a bad query never reaches the
 * caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Applies a filter query to one layer and reports the outcome through events. OK does not
    /// close the form, so several queries can be run in turn.
    /// </summary>
    public class SelectByAttributeForm : Form
    {
        /// <summary>
        /// Set once in the constructor; every query, selection change and remembered query goes to
        /// this layer.
        /// </summary>
        private readonly FeatureLayer layer;
        private System.ComponentModel.IContainer components;
        private TextBox textBox_query;
        private Label label1;
        private Button btnShowHelp;
        private Button button_wizard;
        private CheckBox checkBox_fromSelection;
        private Button button_Open;
        private Button button_Save;
        private Button button_close;
        private Button button_ok;
        private GroupBox groupBox1;
        private RadioButton radioButtonAdd;
        private RadioButton radioButtonSelect;
        private RadioButton radioButtonRemove;
        private TextBox textBoxLayer;
        private Label label4;
        private ToolTip toolTip1;

        /// <summary>
        /// The count passed is the number of features the query produced, not the layer's total
        /// selection: adding 5 matches to 3 selected features still reports 5.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;
        public delegate void SelectionChangedEventHandler(object sender, int selectionCount);

        /// <summary>
        /// Raised after the query has succeeded but before the selection is changed, so handlers
        /// still see the old selection.
        /// </summary>
        public event SelectionChangingEventHandler SelectionChanging;
        public delegate void SelectionChangingEventHandler(object sender);

        public SelectByAttributeForm(FeatureLayer layer)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.layer = layer;
            textBoxLayer.Text = this.layer.Name;

            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        private void button_ok_Click(object sender, EventArgs e)
        {
            try
            {
                // The query runs before either event is raised. A query that throws is logged, and
                // neither event fires.
                var result = this.layer.FeatureTable.GetFeatures(this.textBox_query.Text).Where(f => !checkBox_fromSelection.Checked || this.layer.SelectedFeatures.Contains(f)).ToArray();

                // With "from selection" checked, the filter tests SelectedFeatures while ToArray
                // runs, before any change: if the query matches 10 features and 4 of them are
                // selected, result holds those 4.
                if (SelectionChanging != null)
                    SelectionChanging(this);

                // The radio buttons are exclusive, so with Select checked both flags are false,
                // which is the replace case.
                this.layer.SetFeatureSelection(this.radioButtonAdd.Checked, this.radioButtonRemove.Checked, result);

                if (SelectionChanged != null)
                    SelectionChanged(this, result.Length);
            }
            catch(Exception ex)
            {
                QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

        private void button_wizard_Click(object sender, EventArgs e)
        {
            // The builder starts from the current query text, and only an OK result replaces it.
            var form = new WhereClauseBuilderForm(this.layer, this.textBox_query.Text);
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                this.textBox_query.Text = form.WhereClause;
            }
        }

        private void button_Open_Click(object sender, EventArgs e)
        {
            try
            {
                // control open dialog
                if (Control.ModifierKeys == Keys.Control)
                {
                    // Reached only when Ctrl alone is held, because Ctrl with Shift fails the
                    // equality and falls to the list dialog. An empty or null file name skips
                    // loading.
                    var fileName = GuiHelpers.BrowseFile("WhereClause|*.WhereClause", 0, null, @"WhereClauses");
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        var stream = new StreamReader(fileName);
                        // Only the first line is loaded. An empty file gives null, which the
                        // TextBox shows as empty.
                        this.textBox_query.Text = stream.ReadLine();
                        stream.Close();
                        stream.Dispose();
                    }
                }
                else  // select dialog
                {
                    // The list comes from the layer's SelectWhereClauses, the same list that Save
                    // adds to, and its title reuses label1's text.
                    var selectForm = new SelectStringFromListForm(this.label1.Text, this.layer.SelectWhereClauses);

                    // Cancelling, or picking an empty entry, leaves the current query unchanged.
                    if (selectForm.ShowDialogEx() == DialogResult.OK && !string.IsNullOrEmpty(selectForm.SelectedObject))
                    {
                        this.textBox_query.Text = selectForm.SelectedObject;
                    }
                }
            }
            catch (Exception ex)
            {
                QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

        private void button_Save_Click(object sender, EventArgs e)
        {
            try
            {
                // control save dialog
                if (Control.ModifierKeys == Keys.Control)
                {
                    // Same Ctrl-only rule as Open. StreamWriter with a path replaces any existing
                    // file, and the full text is written.
                    var fileName = GuiHelpers.BrowseSaveFile("WhereClause|*.WhereClause", "WhereClause", null, @"WhereClauses", null);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        var stream = new StreamWriter(fileName);
                        stream.Write(this.textBox_query.Text);
                        stream.Close();
                        stream.Dispose();
                    }
                }
                else
                {
                    // The query is run first, so a query that throws is logged and never added to
                    // the remembered list.
                    this.layer.FeatureTable.Select(this.textBox_query.Text);
                    // Makes the query appear in the list that Open shows when Ctrl is not held.
                    this.layer.SelectWhereClauses.Add(this.textBox_query.Text);
                }
            }
            catch (Exception ex)
            {
                QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

        private void button_close_Click(object sender, EventArgs e)
        {
            // The only place in the form that sets a result and closes it, since OK leaves the
            // form open.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectByAttributeForm));
            this.textBox_query = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_wizard = new System.Windows.Forms.Button();
            this.checkBox_fromSelection = new System.Windows.Forms.CheckBox();
            this.button_Open = new System.Windows.Forms.Button();
            this.button_Save = new System.Windows.Forms.Button();
            this.button_close = new System.Windows.Forms.Button();
            this.button_ok = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonAdd = new System.Windows.Forms.RadioButton();
            this.radioButtonSelect = new System.Windows.Forms.RadioButton();
            this.radioButtonRemove = new System.Windows.Forms.RadioButton();
            this.textBoxLayer = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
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
            // button_wizard
            // 
            resources.ApplyResources(this.button_wizard, "button_wizard");
            this.button_wizard.Name = "button_wizard";
            this.button_wizard.UseVisualStyleBackColor = true;
            this.button_wizard.Click += new System.EventHandler(this.button_wizard_Click);
            // 
            // checkBox_fromSelection
            // 
            resources.ApplyResources(this.checkBox_fromSelection, "checkBox_fromSelection");
            this.checkBox_fromSelection.Name = "checkBox_fromSelection";
            this.checkBox_fromSelection.UseVisualStyleBackColor = true;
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
            // button_close
            // 
            resources.ApplyResources(this.button_close, "button_close");
            this.button_close.Name = "button_close";
            this.button_close.UseVisualStyleBackColor = true;
            this.button_close.Click += new System.EventHandler(this.button_close_Click);
            // 
            // button_ok
            // 
            resources.ApplyResources(this.button_ok, "button_ok");
            this.button_ok.Name = "button_ok";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radioButtonAdd);
            this.groupBox1.Controls.Add(this.radioButtonSelect);
            this.groupBox1.Controls.Add(this.radioButtonRemove);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radioButtonAdd
            // 
            resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
            this.radioButtonAdd.Name = "radioButtonAdd";
            this.radioButtonAdd.UseVisualStyleBackColor = true;
            // 
            // radioButtonSelect
            // 
            this.radioButtonSelect.Checked = true;
            resources.ApplyResources(this.radioButtonSelect, "radioButtonSelect");
            this.radioButtonSelect.Name = "radioButtonSelect";
            this.radioButtonSelect.TabStop = true;
            this.radioButtonSelect.UseVisualStyleBackColor = true;
            // 
            // radioButtonRemove
            // 
            resources.ApplyResources(this.radioButtonRemove, "radioButtonRemove");
            this.radioButtonRemove.Name = "radioButtonRemove";
            this.radioButtonRemove.UseVisualStyleBackColor = true;
            // 
            // textBoxLayer
            // 
            resources.ApplyResources(this.textBoxLayer, "textBoxLayer");
            this.textBoxLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBoxLayer.Name = "textBoxLayer";
            this.textBoxLayer.ReadOnly = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // SelectByAttributeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxLayer);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button_close);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.button_Open);
            this.Controls.Add(this.button_Save);
            this.Controls.Add(this.checkBox_fromSelection);
            this.Controls.Add(this.button_wizard);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_query);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectByAttributeForm";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
