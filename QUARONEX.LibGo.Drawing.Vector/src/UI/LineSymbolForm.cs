/*
 * A dialog that edits a MultiPen in an embedded LineSymbolControl. The constructor loads the
 * default symbol lists and the given pen into that control. OK and Apply both copy the edited pen
 * back into the public MultiPen field through setMultiPen: OK then closes with DialogResult.OK,
 * while Apply raises OnSymbolChanged and leaves the form open. Cancel closes without copying, so
 * MultiPen keeps the constructor's pen or whatever the last Apply stored.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Storing and loading vector symbol outline (pen) symbols.
    /// </summary>
    public partial class LineSymbolForm : ChangeSymbolForm<MultiPen>
    {
        /// <summary>
        /// Holds the constructor's pen until OK or Apply replaces it; CurrentSymbol returns this
        /// field.
        /// </summary>
        public MultiPen MultiPen;
        
        public override MultiPen CurrentSymbol { get { return MultiPen; } }
        public override SymbologyPart Part { get { return SymbologyPart.LinePen; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="LineSymbolForm"/> class with
        /// the specified pen.
        /// </summary>
        /// <param name="multiPen">The <see cref="MultiPen"/> to edit.</param>
        public LineSymbolForm(MultiPen multiPen, SymbolLists defaultSymbolLists)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            MultiPen = multiPen;
            userControl_LineSymbol1.SetDefaultSymbols(defaultSymbolLists);
            userControl_LineSymbol1.LoadMultiPen(multiPen);

            // Double-clicking a list entry confirms the dialog as if OK were pressed.
            userControl_LineSymbol1.ListBox.MouseDoubleClick += ListBoxOnMouseDoubleClick;

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, typeof(LineSymbolControl));
        }

        private void ListBoxOnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            var listbox = (ImagedListBox)sender;
            int index = listbox.IndexFromPoint(e.Location);
            // IndexFromPoint gives -1 when the point is on no item, so a double-click on empty
            // list space does not close the form.
            if (index != -1)
            {
                // Null sender and arguments are fine here because button_OK_Click reads neither.
                button_OK_Click(null, null);
            }
        }

        /// <summary>
        /// With these hidden, the shown code leaves the list double-click as the only path that
        /// commits and closes.
        /// </summary>
        public void HideMainButtons()
        {
            button_OK.Visible = false;
            button_Cancel.Visible = false;
            button_Apply.Visible = false;
        }

        private void setMultiPen()
        {
            // The field takes what GetMultiPen returns, not the reference passed to the
            // constructor.
            MultiPen = userControl_LineSymbol1.MultiPen.GetMultiPen();
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            setMultiPen();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_Apply_Click(object sender, EventArgs e)
        {
            setMultiPen();
            OnSymbolChanged(MultiPen);
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            // No setMultiPen call, so edits made in the control since the last Apply are dropped.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
