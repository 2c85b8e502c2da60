/*
 * Editor window for a MultiPointSymbol3D that wraps PointSymbol3DControl with OK, Cancel, Apply
 * and help buttons. The constructor builds the layout, fixes DPI scaling, prepares the previewer,
 * supplies the default lists and loads the symbol, in that order. OK and Apply store the control's
 * symbol in Symbol and raise OnSymbolChanged. OK then closes with DialogResult.OK, while Apply
 * leaves the window open. Cancel closes without touching Symbol.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Dialog hosting PointSymbol3DControl. OK and Apply raise OnSymbolChanged with the edited symbol; a
    /// double-click on a list item acts as OK.
    /// </summary>
    public class PointSymbol3DForm : ChangeSymbolForm<MultiPointSymbol3D>
    {
        private readonly PointSymbol3DControl control = new();
        private readonly Button button_OK = new() { Text = "OK" };
        private readonly Button button_Cancel = new() { Text = "Cancel" };
        private readonly Button button_Apply = new() { Text = "Apply" };
        private readonly Button btnShowHelp = new() { Image = ResLibGoDrawingVectorImages.help_unselected, FlatStyle = FlatStyle.Flat, TabStop = false };

        /// <summary>
        /// Holds the symbol passed in until OK or Apply replaces it with the control's result.
        /// </summary>
        public MultiPointSymbol3D Symbol;

        public override MultiPointSymbol3D CurrentSymbol => Symbol;

        /// <summary>
        /// This editor always reports the 3D point symbol part, whatever symbol it was given.
        /// </summary>
        public override SymbologyPart Part => SymbologyPart.PointSymbol3D;

        public PointSymbol3DForm(MultiPointSymbol3D symbol, SymbolLists defaultSymbolLists)
        {
            Symbol = symbol;
            initializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            control.InitializePreviewer();
            control.SetDefaultSymbols(defaultSymbolLists);
            control.LoadMultiPointSymbol(symbol);
            control.ListBox.MouseDoubleClick += listBoxOnMouseDoubleClick;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, typeof(PointSymbol3DControl));
        }

        private void listBoxOnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click counts as OK only when it lands on a list item; IndexFromPoint gives
            // -1 elsewhere.
            if (((ImagedListBox)sender).IndexFromPoint(e.Location) != -1)
                button_OK_Click(null, null);
        }

        private void apply()
        {
            Symbol = control.GetMultiPointSymbol();
            OnSymbolChanged(Symbol);
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            // Applying first means OnSymbolChanged listeners see the edited symbol before the
            // dialog result is set and the form closes.
            apply();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void initializeComponent()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // In right-to-left flow the first button added is placed rightmost, so the visible
            // order from the right is Apply, Cancel, OK, help.
            buttons.Controls.AddRange(new Control[] { button_Apply, button_Cancel, button_OK, btnShowHelp });
            button_OK.Click += button_OK_Click;
            button_Apply.Click += (s, e) => apply();
            button_Cancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            control.Dock = DockStyle.Fill;
            Text = "3D Point Symbol";
            ClientSize = new Size(720, 520);
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.Dpi;
            // The control is added ahead of the docked-bottom panel. Docking handles later-added
            // controls first, so the panel claims the bottom and the control fills the rest.
            Controls.Add(control);
            Controls.Add(buttons);
        }
    }
}
