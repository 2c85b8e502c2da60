/*
 * A dialog that selects features of one layer by evaluating a user-written expression against its
 * rows. The OK handler builds the expression once, tests each row of the whole layer (or only its
 * current selection), and hands the matching rows to the layer with add or remove flags taken from
 * the radio buttons. Listeners get SelectionChanging before the layer is changed and
 * SelectionChanged after it. Closing the form clears the layer's expression cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibGo.Helpers;
using System.Windows.Forms;


namespace QUARONEX.LibViewer.Forms
{
    public class SelectByExpressionForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set once in the constructor; it is the row source, the context the expression is built
        /// against and the target of the new selection.
        /// </summary>
        private readonly FeatureLayer layer;
        private System.ComponentModel.IContainer components;
        private TextBox textBox_query;
        private Label label1;
        private Button btnShowHelp;
        private Button button_wizard;
        private CheckBox checkBox_fromSelection;
        private Button button_close;
        private Button button_ok;
        private GroupBox groupBox1;
        private RadioButton radioButtonAdd;
        private RadioButton radioButtonSelect;
        private RadioButton radioButtonRemove;
        private TextBox textBoxLayer;
        private Label label4;

        /// <summary>
        /// The count passed is the number of rows that matched, not the size of the layer's
        /// resulting selection.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;
        public delegate void SelectionChangedEventHandler(object sender, int selectionCount);
        public event SelectionChangingEventHandler SelectionChanging;
        public delegate void SelectionChangingEventHandler(object sender);

        public SelectByExpressionForm(FeatureLayer layer)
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
                // If the expression cannot be built, the outer catch logs the error and neither
                // event is raised.
                var esp = GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>.CreateExpression(this.textBox_query.Text, this.layer, true);
                var rows = new List<FeatureRow>();
                // The cast gives both branches of the conditional a common enumerable type.
                foreach (FeatureRow row in checkBox_fromSelection.Checked ? this.layer.SelectedFeatures : (IEnumerable<FeatureRow>)this.layer)
                {
                    try
                    {
                        // Only a result of true selects the row. False, null, non-boolean results
                        // and rows whose evaluation throws are skipped, so one bad row does not
                        // stop the query.
                        if ((esp.GetValue(row)) as bool? == true)
                            rows.Add(row);
                    }
                    catch
                    {

                    }
                }

                if (SelectionChanging != null)
                    SelectionChanging(this);

                // With Select checked, both flags are false.
                this.layer.SetFeatureSelection(this.radioButtonAdd.Checked, this.radioButtonRemove.Checked, rows);

                if (SelectionChanged != null)
                    SelectionChanged(this, rows.Count);
            }
            catch (Exception ex)
            {
                QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

        private void button_wizard_Click(object sender, EventArgs e)
        {
            this.textBox_query.Text = GenericFieldCalculatorExpressionHelper.GetUserExpression(this.textBox_query.Text, this.layer);
        }

        private void button_close_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Runs after the base close handling, so cached expression data is dropped once the
            // dialog is gone.
            layer.ExpressionManager.ClearCache();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectByExpressionForm));
            this.textBox_query = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_wizard = new System.Windows.Forms.Button();
            this.checkBox_fromSelection = new System.Windows.Forms.CheckBox();
            this.button_close = new System.Windows.Forms.Button();
            this.button_ok = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonAdd = new System.Windows.Forms.RadioButton();
            this.radioButtonSelect = new System.Windows.Forms.RadioButton();
            this.radioButtonRemove = new System.Windows.Forms.RadioButton();
            this.textBoxLayer = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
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
            // SelectByExpressionForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxLayer);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button_close);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.checkBox_fromSelection);
            this.Controls.Add(this.button_wizard);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_query);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectByExpressionForm";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
