/*
 * Shows a modal dialog that collects a key and a display name for a lookup-table entry. On Add,
 * the key text is converted to the type given to the constructor and wrapped, together with the
 * display name, in a LookUpEntry. The dialog then closes with DialogResult.OK, after which the
 * caller reads LookUpEntry.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms
{
    public class AddLutEntryForm : Form
    {
        #region Fields

        /// <summary>
        /// Target type for Convert.ChangeType on the key text; with typeof(int), "42" becomes a
        /// boxed int 42.
        /// </summary>
        private Type keyType;
        private readonly IContainer components;
        private Button button_Add;
        private Label label1;
        private TextBox textBox_key;
        private TextBox textBox_displayname;
        private Label label2;
        private Button btnShowHelp;

        #endregion

        #region Constructors

        public AddLutEntryForm(Type keyType)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.keyType = keyType;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        #endregion

        #region Public Properties

        public LookUpEntry LookUpEntry { get; private set; }

        #endregion

        #region Event Handling

        private void button_Add_Click(object sender, EventArgs e)
        {
            // Both fields are required; if either is empty the dialog stays open after the
            // warning.
            if (string.IsNullOrEmpty(textBox_key.Text) || string.IsNullOrEmpty(textBox_displayname.Text))
            {
                MessageBoxEx.Show(
                    ResLibViewerStrings.Check_your_input_, 
                    Text, 
                    MessageBoxExButtons.OK, 
                    MessageBoxExIcon.Warning);
                return;
            }
            try
            {
                // A failed conversion, such as "abc" to int, throws and is only logged below, so
                // the dialog stays open and LookUpEntry keeps its previous value.
                var key = Convert.ChangeType(textBox_key.Text, keyType);
                LookUpEntry = new LookUpEntry(key, textBox_displayname.Text, null);
                // DialogResult is set only on success, so OK always comes with a populated
                // LookUpEntry.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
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

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.button_Add = new Button();
            this.label1 = new Label();
            this.textBox_key = new TextBox();
            this.textBox_displayname = new TextBox();
            this.label2 = new Label();
            this.btnShowHelp = new Button();
            base.SuspendLayout();
            this.button_Add.Location = new System.Drawing.Point(0xd3, 0x5f);
            this.button_Add.Name = "button_Add";
            this.button_Add.Size = new System.Drawing.Size(0x4b, 0x17);
            this.button_Add.TabIndex = 0;
            this.button_Add.Text = "Add";
            this.button_Add.UseVisualStyleBackColor = true;
            this.button_Add.Click += new EventHandler(this.button_Add_Click);
            this.label1.Location = new System.Drawing.Point(12, 0x11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0x55, 0x1b);
            this.label1.TabIndex = 1;
            this.label1.Text = "Key";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.textBox_key.Location = new System.Drawing.Point(0x63, 0x15);
            this.textBox_key.Name = "textBox_key";
            this.textBox_key.Size = new System.Drawing.Size(0x57, 20);
            this.textBox_key.TabIndex = 2;
            this.textBox_displayname.Location = new System.Drawing.Point(0x63, 0x3a);
            this.textBox_displayname.Name = "textBox_displayname";
            this.textBox_displayname.Size = new System.Drawing.Size(0x184, 20);
            this.textBox_displayname.TabIndex = 4;
            this.label2.Location = new System.Drawing.Point(12, 0x36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0x55, 0x1b);
            this.label2.TabIndex = 3;
            this.label2.Text = "Display Name";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnShowHelp.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatStyle = FlatStyle.Flat;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.ImeMode = ImeMode.NoControl;
            this.btnShowHelp.Location = new System.Drawing.Point(12, 0x5c);
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.Size = new System.Drawing.Size(0x19, 0x19);
            this.btnShowHelp.TabIndex = 9;
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.ClientSize = new System.Drawing.Size(0x1f3, 0x81);
            base.Controls.Add(this.btnShowHelp);
            base.Controls.Add(this.textBox_displayname);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.textBox_key);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.button_Add);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "AddLutEntryForm";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Add LUT Entry";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
        #endregion
    }
}
