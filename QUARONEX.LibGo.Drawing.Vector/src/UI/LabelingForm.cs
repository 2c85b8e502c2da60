/*
 * Dialog around LabelingControl that returns an edited Labeling. The constructor passes the symbol
 * lists to the control before loading the labeling, so the list helper already exists when
 * LoadLabeling selects the entry. OK and Apply copy the control's settings back into Labeling.
 * Apply also raises OnSymbolChanged and keeps the dialog open, while Cancel closes without copying
 * anything.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UI
    {
    public partial class LabelingForm : ChangeSymbolForm<Labeling>
        {
        public Labeling Labeling;

        public override Labeling CurrentSymbol
            {
            get
                {
                return Labeling;
                }
            }

        public override SymbologyPart Part
            {
            get
                {
                return SymbologyPart.Labeling;
                }
            }

        public LabelingForm(Labeling          labeling,
                           SymbolLists defaultSymbolLists)
            {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            Labeling                       = labeling;
            userControl_Labeling1.SetDefaultSymbols(defaultSymbolLists);
            userControl_Labeling1.LoadLabeling(Labeling);
            userControl_Labeling1.ListBox.MouseDoubleClick +=ListBoxOnMouseDoubleClick;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, typeof(LabelingControl));
            }

        private void ListBoxOnMouseDoubleClick(object sender, MouseEventArgs e)
            {
            // An index of -1 means the double-click hit no list item, so only a double-click on an
            // entry accepts the dialog the way OK does.
            if (((ImagedListBox)sender).IndexFromPoint(e.Location) != -1)
                {
                button_OK_Click(null, null);
                }
            }

        /// <summary>
        /// Hides OK, Cancel and Apply. Without these buttons, Labeling is updated only by a
        /// double-click on a list entry.
        /// </summary>
        public void HideMainButtons()
            {
            button_OK.Visible     = false;
            button_Cancel.Visible = false;
            button_Apply.Visible  = false;
            }

        private void setLabeling()
            {
            // Replaces the field with the control's current settings converted back to a Labeling.
            Labeling = userControl_Labeling1.Labeling.GetLabeling();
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
            OnSymbolChanged(Labeling);
            }

        private void button_Cancel_Click(object sender, EventArgs e)
            {
            DialogResult = DialogResult.Cancel;
            Close();
            }
        }
    }
