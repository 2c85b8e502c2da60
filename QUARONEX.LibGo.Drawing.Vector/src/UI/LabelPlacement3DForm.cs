/*
 * Dialog that hosts the control for one LabelPlacement3D. The constructor gives the control its
 * default lists, preview symbol and labeling, then loads the placement. OK and Apply both turn the
 * control's settings back into a LabelPlacement3D held in the public field; OK closes with
 * DialogResult.OK, while Apply raises OnSymbolChanged and stays open. Cancel closes without
 * copying, so the field keeps the value passed in.
 */
namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    using System;
    using System.Windows.Forms;
    using QUARONEX.LibGo.WinForms;
    using QUARONEX.LibGo.WinForms.Helpers;

    public partial class LabelPlacement3DForm : ChangeSymbolForm<LabelPlacement3D>
    {
        /// <summary>
        /// Returned as CurrentSymbol; replaced only by setLabeling.
        /// </summary>
        public LabelPlacement3D LabelPlacement;

        public override LabelPlacement3D CurrentSymbol { get { return LabelPlacement; } }
        public override SymbologyPart Part { get { return SymbologyPart.LabelPlacement3D; } }

        public LabelPlacement3DForm(LabelPlacement3D labelPlacement, SymbolLists defaultSymbolLists,
            MultiPointSymbol pointSymbol, Labeling labeling)
        {
            InitializeComponent();

            GuiHelpers.FixDpiScalingIssues(this);

            LabelPlacement = labelPlacement;

            // SetDefaultSymbols comes first so the preview symbols and list helper exist when the
            // placement loads and is selected.
            userControl_Labeling1.SetDefaultSymbols(defaultSymbolLists, pointSymbol, labeling);
            userControl_Labeling1.LoadLabelPlacement3D(LabelPlacement);

            // Handle MouseDoubleClick on list box (might be more intuitive)
            userControl_Labeling1.ListBox.MouseDoubleClick += ListBoxOnMouseDoubleClick;

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, typeof(LabelPlacement3DControl));
        }

        private void ListBoxOnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            var listBox = (ImagedListBox)sender;

            // A double-click on an item acts as OK; IndexFromPoint returns -1 over empty space,
            // which is ignored.
            if (listBox.IndexFromPoint(e.Location) != -1) button_OK_Click(null, null);
        }

        /// <summary>
        /// Only these three buttons are hidden; the control and help button stay.
        /// </summary>
        public void HideMainButtons()
        {
            button_OK.Visible = false;
            button_Cancel.Visible = false;
            button_Apply.Visible = false;
        }

        private void setLabeling()
        {
            // Builds a new placement from the control's current settings.
            LabelPlacement = userControl_Labeling1.LabelPlacement3D.GetLabelPlacement();
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            setLabeling();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_Apply_Click(object sender, EventArgs e)
        {
            setLabeling();
            OnSymbolChanged(LabelPlacement);
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

    }
}
