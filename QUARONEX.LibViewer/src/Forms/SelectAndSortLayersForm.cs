/*
 * Shows a layer picker dialog built around a user control that is set up from a root layer and a
 * node classifier. The caller reads the chosen layers through Layers after the dialog closes. OK
 * closes the dialog only when at least minimumCount layers are chosen; otherwise a warning appears
 * and the dialog stays open. Cancel closes it through the form's CancelButton.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;


namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Dialog for selecting and sorting layers
    /// </summary>
    public class SelectAndSortLayersForm : Form
    {
        /// <summary>
        /// Fewest layers that OK accepts. Zero or below lets an empty list through.
        /// </summary>
        private readonly int minimumCount;
        private IContainer components;
        private Button button_OK;
        private Button button_cancel;
        private Button btnShowHelp;
        private SelectAndSortLayersUserControl selectAndSortLayersUserControl1;

        /// <summary>
        /// Reads through to the user control on each access, so the value reflects whatever the
        /// control holds when it is read.
        /// </summary>
        public IEnumerable<BaseLayer> Layers
        {
            get { return this.selectAndSortLayersUserControl1.Layers; }
        }

        public SelectAndSortLayersForm(string title, MapViewerManager main, BaseLayer rootLayer, IWrappedNodeClassifier nodeClassifier, int minimumCount, string helpTopic = null)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            Text = title;
            this.selectAndSortLayersUserControl1.Initialize(main, rootLayer, nodeClassifier, true);
            // Stored only for the check in the OK handler; it plays no part in setting up the
            // control.
            this.minimumCount = minimumCount;
            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic);
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            // Only OK checks the count, because Cancel closes through CancelButton without
            // reaching this handler. Setting DialogResult closes the modal dialog. On a shortfall
            // the dialog stays open so the user can add layers.
            if (Layers.Count() >= minimumCount)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                // With minimumCount 2 and one layer chosen, 1 >= 2 fails, so this message appears
                // with 2 put into the resource text, and the form stays open.
                MessageBoxEx.Show(string.Format( ResLibGoStrings.Not_enough_objects_selected__Minimum__0___, this.minimumCount), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AcceptButton lets Enter run the OK handler and its count check, while CancelButton
        /// together with the Cancel DialogResult lets Escape close the dialog with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectAndSortLayersForm));
            this.button_OK = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.selectAndSortLayersUserControl1 = new SelectAndSortLayersUserControl();
            this.SuspendLayout();
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // selectAndSortLayersUserControl1
            // 
            resources.ApplyResources(this.selectAndSortLayersUserControl1, "selectAndSortLayersUserControl1");
            this.selectAndSortLayersUserControl1.Name = "selectAndSortLayersUserControl1";
            // 
            // SelectAndSortLayersForm
            // 
            this.AcceptButton = this.button_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_cancel;
            this.Controls.Add(this.selectAndSortLayersUserControl1);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_OK);
            this.MinimizeBox = false;
            this.Name = "SelectAndSortLayersForm";
            this.ShowIcon = false;
            this.ResumeLayout(false);

        }
    }
}
