/*
 * Lets the user pick any subset of a bound item list by highlighting rows, then hands back the
 * highlighted items. It matches the check-box form above but uses a plain ListBox in extended
 * multi-selection, so selection state takes the place of check marks. The constructor binds the
 * items, selects those in the pre-selected list, sets title and label text and sizes the window.
 * OK copies SelectedItems into SelectedObjects and closes with DialogResult.OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Forms
{
    public class MultiSelectWithoutCheckBoxForm : Form
    {
        private IContainer components;
        private Button button_OK;
        private Button button_inv;
        private Button button_none;
        private Button button_all;
        private Button button_cancel;
        private Button btnShowHelp;
        private Label label1;
        private ListBox checkedListBox1;

        /// <summary>
        /// Filled only by the OK handler; it stays empty when the dialog is cancelled.
        /// </summary>
        public List<object> SelectedObjects = new List<object>();

        /// <summary>
        /// ListBox to make a selection
        /// </summary>
        /// <param name="items"></param>
        /// <param name="title"></param>
        /// <param name="description"></param>
        /// <param name="preSelectedItems"></param>
        /// <param name="displaymember"></param>
        /// <param name="acceptButtonText"></param>
        /// <param name="helpTopic">HelpTopic to get Form Description</param>
        public MultiSelectWithoutCheckBoxForm(string title, string description, ICollection items, IList preSelectedItems, string displaymember, string acceptButtonText = null, string helpTopic = null)
        {
            InitializeComponent();

            GuiHelpers.FixDpiScalingIssues(this);

            if (!string.IsNullOrWhiteSpace(acceptButtonText)) button_OK.Text = acceptButtonText;
            checkedListBox1.DataSource = items;

            if (!string.IsNullOrEmpty(displaymember)) checkedListBox1.DisplayMember = displaymember;

            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                // SetSelected needs the MultiExtended mode to keep several rows selected at once;
                // a null preSelectedItems selects nothing.
                checkedListBox1.SetSelected(i, (null != preSelectedItems) && (preSelectedItems.Contains(checkedListBox1.Items[i])));
            }

            if (null != title)
            {
                this.Text = title;
                label1.Text = title + ":";
            }
            if (null != description)
            {
                // A description replaces the title-plus-colon label text.
                label1.Text = description;
            }

            int width = 0;
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                width = Math.Max(width, TextRenderer.MeasureText(checkedListBox1.Items[i].ToString(), checkedListBox1.Font).Width);
            }

            Width = width + 35;
            // Same sizing as the check-box form: at scaling 1, 21 items give 135 + 357 = 492
            // pixels, just under the 500 cap.
            Height = (int)GuiHelpers.DpiScaling * Math.Min(135 + checkedListBox1.Items.Count * 17, 500);

            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, helpTopic);
        }

        public void SetSelection(ICollection selItems)
        {
            // Here clearing the selection empties the current picks first, so only objects of
            // selItems found in the list end up selected.
            checkedListBox1.ClearSelected();
            foreach (var selOb in selItems)
            {
                var pos = checkedListBox1.Items.IndexOf(selOb);
                if (pos >= 0) checkedListBox1.SetSelected(pos, true);
            }
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            // SelectedItems is read at click time, in list order.
            foreach (var tf in checkedListBox1.SelectedItems)
                SelectedObjects.Add(tf);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_all_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
                checkedListBox1.SetSelected(i, true);
        }

        private void button_none_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
                checkedListBox1.SetSelected(i, false);
        }

        private void button_inv_Click(object sender, EventArgs e)
        {
            // Inverts each row separately; with MultiExtended the selected rows need not be
            // contiguous.
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
                checkedListBox1.SetSelected(i, !checkedListBox1.GetSelected(i));
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MultiSelectForm));
            this.button_OK = new Button();
            this.button_inv = new Button();
            this.button_none = new Button();
            this.button_all = new Button();
            this.button_cancel = new Button();
            this.btnShowHelp = new Button();
            this.label1 = new Label();
            this.checkedListBox1 = new ListBox();
            this.SuspendLayout();
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new EventHandler(this.button_OK_Click);
            // 
            // button_inv
            // 
            resources.ApplyResources(this.button_inv, "button_inv");
            this.button_inv.Image = ResLibGoWinFormsImages.Toggle_Checked;
            this.button_inv.Name = "button_inv";
            this.button_inv.UseVisualStyleBackColor = true;
            this.button_inv.Click += new EventHandler(this.button_inv_Click);
            // 
            // button_none
            // 
            resources.ApplyResources(this.button_none, "button_none");
            this.button_none.Image = ResLibGoWinFormsImages.Uncheck_All;
            this.button_none.Name = "button_none";
            this.button_none.UseVisualStyleBackColor = true;
            this.button_none.Click += new EventHandler(this.button_none_Click);
            // 
            // button_all
            // 
            resources.ApplyResources(this.button_all, "button_all");
            this.button_all.Image = ResLibGoWinFormsImages.Check_All;
            this.button_all.Name = "button_all";
            this.button_all.UseVisualStyleBackColor = true;
            this.button_all.Click += new EventHandler(this.button_all_Click);
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.DialogResult = DialogResult.Cancel;
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResLibGoWinFormsImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkedListBox1
            // 
            resources.ApplyResources(this.checkedListBox1, "checkedListBox1");
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.SelectionMode = SelectionMode.MultiExtended;
            // 
            // MultiSelectWithoutCheckBoxForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.button_cancel;
            this.Controls.Add(this.checkedListBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_inv);
            this.Controls.Add(this.button_none);
            this.Controls.Add(this.button_all);
            this.Controls.Add(this.button_OK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MultiSelectForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
