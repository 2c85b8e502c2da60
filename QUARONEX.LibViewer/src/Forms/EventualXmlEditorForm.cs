/*
 * Builds a resizable dialog with a property grid, a read-only file-path box and Load, Save and
 * Clear buttons. Each button's click runs a protected virtual handler, and the controls are
 * protected fields, so a derived form can act on them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// A dialog that can be used to edit lists of eventual XML editable objects via
    /// a built-in property grid, and provides utilities for saving and loading the
    /// data as well.
    /// </summary>
    public class EventualXmlEditorForm : Form
    {
        public EventualXmlEditorForm(string description)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            // Set after InitializeComponent so the caller's description replaces the designer's
            // default title.
            Text = description;
        }

        /// <summary>
        /// Empty here, like the Save and Clear handlers, so clicking does nothing unless a derived
        /// form overrides it.
        /// </summary>
        protected virtual void buttonLoad_Click(object sender, EventArgs e)
        {
        }

        protected virtual void buttonSave_Click(object sender, EventArgs e)
        {
        }

        protected virtual void buttonClear_Click(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on explicit disposal, not during finalization.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            propertyGrid1 = new PropertyGrid();
            buttonLoad = new Button();
            buttonSave = new Button();
            label1 = new Label();
            textBoxFilePath = new TextBox();
            buttonClear = new Button();
            SuspendLayout();
            // 
            // propertyGrid1
            // 
            propertyGrid1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            propertyGrid1.BackColor = SystemColors.Control;
            propertyGrid1.CategoryForeColor = SystemColors.InactiveCaptionText;
            propertyGrid1.Location = new Point(12, 12);
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.PropertySort = PropertySort.NoSort;
            propertyGrid1.Size = new Size(304, 314);
            propertyGrid1.TabIndex = 0;
            propertyGrid1.ToolbarVisible = false;
            // 
            // buttonLoad
            // 
            buttonLoad.Anchor = AnchorStyles.Bottom;
            buttonLoad.Location = new Point(68, 358);
            buttonLoad.Name = "buttonLoad";
            buttonLoad.Size = new Size(90, 23);
            buttonLoad.TabIndex = 4;
            buttonLoad.Text = "Load From File";
            buttonLoad.UseVisualStyleBackColor = true;
            buttonLoad.Click += buttonLoad_Click;
            // 
            // buttonSave
            // 
            buttonSave.Anchor = AnchorStyles.Bottom;
            buttonSave.Location = new Point(164, 358);
            buttonSave.Name = "buttonSave";
            buttonSave.Size = new Size(90, 23);
            buttonSave.TabIndex = 5;
            buttonSave.Text = "Save To File";
            buttonSave.UseVisualStyleBackColor = true;
            buttonSave.Click += buttonSave_Click;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Bottom;
            label1.AutoSize = true;
            label1.Location = new Point(36, 335);
            label1.Name = "label1";
            label1.Size = new Size(51, 13);
            label1.TabIndex = 9;
            label1.Text = "File Path:";
            // 
            // textBoxFilePath
            // 
            textBoxFilePath.Anchor = AnchorStyles.Bottom;
            textBoxFilePath.Location = new Point(93, 332);
            textBoxFilePath.Name = "textBoxFilePath";
            textBoxFilePath.ReadOnly = true;
            textBoxFilePath.Size = new Size(193, 20);
            textBoxFilePath.TabIndex = 8;
            // 
            // buttonClear
            // 
            buttonClear.Anchor = AnchorStyles.Bottom;
            buttonClear.Location = new Point(114, 387);
            buttonClear.Name = "buttonClear";
            buttonClear.Size = new Size(90, 23);
            buttonClear.TabIndex = 10;
            buttonClear.Text = "Clear";
            buttonClear.UseVisualStyleBackColor = true;
            buttonClear.Click += buttonClear_Click;
            // 
            // EventualXmlEditorForm
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(328, 418);
            Controls.Add(buttonClear);
            Controls.Add(label1);
            Controls.Add(textBoxFilePath);
            Controls.Add(buttonSave);
            Controls.Add(buttonLoad);
            Controls.Add(propertyGrid1);
            MinimumSize = new Size(300, 400);
            Name = "EventualXmlEditorForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Run App";
            ResumeLayout(false);
            PerformLayout();
        }

        private IContainer components;
        protected PropertyGrid propertyGrid1;
        protected Button buttonLoad;
        protected Button buttonSave;
        protected Label label1;
        /// <summary>
        /// Read-only, so users cannot type a path and only code can set it.
        /// </summary>
        protected TextBox textBoxFilePath;
        protected Button buttonClear;
    }
}
