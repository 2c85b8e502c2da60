/*
 * Editor window for a Material3D that wraps Material3DControl with OK, Cancel, Apply and help
 * buttons. The constructor builds the layout, fixes DPI scaling, prepares the previewer, supplies
 * the default symbol lists and then loads the given material, in that order. OK and Apply copy the
 * control's material into Symbol and raise OnSymbolChanged. Only OK and Cancel close the window,
 * and Cancel leaves Symbol untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Dialog hosting Material3DControl. OK and Apply raise OnSymbolChanged with the edited symbol; a
    /// double-click on a list item acts as OK.
    /// </summary>
    public class Material3DForm : ChangeSymbolForm<Material3D>
    {
        private readonly Material3DControl control = new();
        private readonly Button button_OK = new() { Text = "OK" };
        private readonly Button button_Cancel = new() { Text = "Cancel" };
        private readonly Button button_Apply = new() { Text = "Apply" };
        private readonly Button btnShowHelp = new() { Image = ResLibGoDrawingVectorImages.help_unselected, FlatStyle = FlatStyle.Flat, TabStop = false };
        /// <summary>
        /// Set once in the constructor and returned by Part, so this editor reports whichever
        /// symbology part the caller passed in.
        /// </summary>
        private readonly SymbologyPart part;

        /// <summary>
        /// Holds the symbol passed in until OK or Apply replaces it with the control's result.
        /// </summary>
        public Material3D Symbol;

        public override Material3D CurrentSymbol => Symbol;

        public override SymbologyPart Part => part;

        public Material3DForm(SymbologyPart part, Material3D symbol, SymbolLists defaultSymbolLists)
        {
            this.part = part;
            Symbol = symbol;
            initializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            control.InitializePreviewer();
            control.SetDefaultSymbols(defaultSymbolLists);
            control.LoadMaterial(symbol);
            control.ListBox.MouseDoubleClick += listBoxOnMouseDoubleClick;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, typeof(Material3DControl));
        }

        private void listBoxOnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // IndexFromPoint returns -1 when the point is not on an item, so a double-click on
            // empty space does nothing.
            if (((ImagedListBox)sender).IndexFromPoint(e.Location) != -1)
                button_OK_Click(null, null);
        }

        private void apply()
        {
            Symbol = control.GetMaterial();
            OnSymbolChanged(Symbol);
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            // apply runs before the dialog result is set, so listeners receive the new symbol
            // before the window closes.
            apply();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void initializeComponent()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // With right-to-left flow the first control added sits at the right edge: Apply,
            // Cancel, OK, then help furthest left.
            buttons.Controls.AddRange(new Control[] { button_Apply, button_Cancel, button_OK, btnShowHelp });
            button_OK.Click += button_OK_Click;
            button_Apply.Click += (s, e) => apply();
            button_Cancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            control.Dock = DockStyle.Fill;
            Text = "Material";
            ClientSize = new Size(720, 520);
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.Dpi;
            // The filled control is added before the bottom panel. Docking lays out later-added
            // controls first, so the panel takes the bottom strip and the control fills what
            // remains.
            Controls.Add(control);
            Controls.Add(buttons);
        }
    }
}
