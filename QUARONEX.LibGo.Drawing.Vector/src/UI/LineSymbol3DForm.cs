/*
 * A dialog that hosts LineSymbol3DControl to change one LineSymbol3D. The constructor first builds
 * the previewer, then the lists, and only then loads the symbol, so the first load can render and
 * select it in the list. OK and Apply copy the control's current symbol into LineSymbol and raise
 * OnSymbolChanged. OK also closes the dialog with DialogResult.OK, and so does double-clicking a
 * list item. Cancel closes without copying anything.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    public class LineSymbol3DForm : ChangeSymbolForm<LineSymbol3D>
    {
        /// <summary>
        /// Holds the symbol passed in until OK or Apply replaces it with the edited one;
        /// CurrentSymbol returns it.
        /// </summary>
        public LineSymbol3D LineSymbol;
        private Button button_OK;
        private Button button_Cancel;

        public override LineSymbol3D CurrentSymbol => LineSymbol;
        public override SymbologyPart Part
        {
            get { return SymbologyPart.LineSymbol3D; }
        }
        private Button button_Apply;
        private LineSymbol3DControl userControl_PointSymbol1;
        private Button btnShowHelp;

        public LineSymbol3DForm(LineSymbol3D lineSymbol, SymbolLists defaultSymbolLists)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            LineSymbol = lineSymbol;
            // Must come before LoadLineSymbol, because the load renders through the previewer and
            // syncs the list helper that SetDefaultSymbols creates.
            userControl_PointSymbol1.InitializePreviewer();
            userControl_PointSymbol1.SetDefaultSymbols(defaultSymbolLists);
            this.userControl_PointSymbol1.LoadLineSymbol(LineSymbol);
            // Double-clicking a list entry accepts it as if OK were pressed.
            this.userControl_PointSymbol1.ListBox.MouseDoubleClick += ListBoxOnMouseDoubleClick;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, typeof(LineSymbol3DControl));
        }

        private void ListBoxOnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            ImagedListBox listBox = (ImagedListBox) sender;
            // IndexFromPoint returns -1 on empty space, so double-clicking below the items does
            // not close the dialog.
            if (listBox.IndexFromPoint(e.Location) != -1)
            {
                this.button_OK_Click(null, null);
            }
        }

        /// <summary>
        /// Only hides the buttons; double-clicking a list item still runs the OK path.
        /// </summary>
        public void HideMainButtons()
        {
            this.button_OK.Visible = false;
            this.button_Cancel.Visible = false;
            this.button_Apply.Visible = false;
        }

        private void setLineSymbol()
        {
            // Builds a new symbol from the control's current settings rather than reusing the one
            // passed in.
            LineSymbol =  userControl_PointSymbol1.GetLineSymbol(); ;
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            setLineSymbol();
            // Listeners are notified before the dialog closes.
            OnSymbolChanged(LineSymbol);

            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_Apply_Click(object sender, EventArgs e)
        {
            setLineSymbol();
            OnSymbolChanged(LineSymbol);
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            // LineSymbol keeps whatever the last Apply set, or the original symbol if Apply was
            // never pressed.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #region Component Designer generated code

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


        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LineSymbol3DForm));
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_Apply = new System.Windows.Forms.Button();
            this.userControl_PointSymbol1 = new QUARONEX.LibGo.Drawing.Vector.UI.LineSymbol3DControl();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_Apply
            // 
            resources.ApplyResources(this.button_Apply, "button_Apply");
            this.button_Apply.Name = "button_Apply";
            this.button_Apply.UseVisualStyleBackColor = true;
            this.button_Apply.Click += new System.EventHandler(this.button_Apply_Click);
            // 
            // userControl_PointSymbol1
            // 
            resources.ApplyResources(this.userControl_PointSymbol1, "userControl_PointSymbol1");
            this.userControl_PointSymbol1.Name = "userControl_PointSymbol1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = global::QUARONEX.LibGo.Drawing.Vector.ResLibGoDrawingVectorImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // LineSymbol3DForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_Apply);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.userControl_PointSymbol1);
            this.Name = "LineSymbol3DForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
