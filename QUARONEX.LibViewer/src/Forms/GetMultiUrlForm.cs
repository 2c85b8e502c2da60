/*
 * Modal dialog for editing a list of entries, one per line. The constructor puts the given text
 * into both the text box and the public field. Add opens a single-entry dialog and appends its
 * result on a new line. OK trims the box, stores it in the field and closes with OK. Cancel closes
 * without changing the field.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms
{
    public class GetMultiUrlForm : Form
    {
        /// <summary>
        /// Read by the caller after the dialog closes; it holds the constructor value unless OK
        /// replaced it with the trimmed box text.
        /// </summary>
        public string MultiLineText;

        private System.ComponentModel.IContainer components;
        private Button button_ok;
        private TextBox textBox_string;
        private Button button_add;
        private Button button_cancel;
        private Panel panel1;
        private Button btnShowHelp;

        public GetMultiUrlForm(string multiLineText)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            textBox_string.Text = MultiLineText = multiLineText;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        private void button_ok_Click(object sender, EventArgs e)
        {
            // Only spaces, CR and LF are removed, and only at the ends: "\r\n a\r\nb \r\n" becomes
            // "a\r\nb", and inner line breaks stay.
            MultiLineText = textBox_string.Text.Trim(' ', '\r', '\n');
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_add_Click(object sender, EventArgs e)
        {
            var form = new GetFilePathOrUrlForm(ResLibViewerStrings.URL + " / " + ResLibViewerStrings.Filepath,
                "");
            // An empty result from the entry dialog is dropped even when it closes with OK.
            if (form.ShowDialogEx() == DialogResult.OK && !string.IsNullOrEmpty(form.TextString))
            {
                // A CRLF goes in only when the box already has text not ending in one, so "a" plus
                // "b" gives "a\r\nb" and an empty box gets no leading blank line.
                if (!string.IsNullOrEmpty(textBox_string.Text) && !textBox_string.Text.EndsWith("\r\n"))
                    textBox_string.Text += "\r\n";
                textBox_string.Text += form.TextString;
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(GetMultiUrlForm));
            button_ok = new Button();
            textBox_string = new TextBox();
            button_add = new Button();
            button_cancel = new Button();
            panel1 = new Panel();
            btnShowHelp = new Button();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // button_ok
            // 
            resources.ApplyResources(button_ok, "button_ok");
            button_ok.Name = "button_ok";
            button_ok.UseVisualStyleBackColor = true;
            button_ok.Click += new EventHandler(button_ok_Click);
            // 
            // textBox_string
            // 
            resources.ApplyResources(textBox_string, "textBox_string");
            textBox_string.Name = "textBox_string";
            // 
            // button_add
            // 
            button_add.Image = ResLibViewerImages.add;
            resources.ApplyResources(button_add, "button_add");
            button_add.Name = "button_add";
            button_add.UseVisualStyleBackColor = true;
            button_add.Click += new EventHandler(button_add_Click);
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.DialogResult = DialogResult.Cancel;
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += new EventHandler(button_cancel_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.BackColor = Color.White;
            panel1.Controls.Add(button_add);
            panel1.Name = "panel1";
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
            // GetMultiUrlForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = button_cancel;
            Controls.Add(btnShowHelp);
            Controls.Add(textBox_string);
            Controls.Add(panel1);
            Controls.Add(button_cancel);
            Controls.Add(button_ok);
            Name = "GetMultiUrlForm";
            ShowIcon = false;
            panel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
