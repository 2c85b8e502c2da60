/*
 * Shows sort options and remembers the last accepted choices in static fields, so each new dialog
 * for the rest of the process starts with them. Descending is enabled only while Alphabetical is
 * checked, and Recursive only while Alphabetical or ByType is. Only an OK close copies the boxes
 * into the properties.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms
{
    public partial class SortLayersForm : Form
    {
        /// <summary>
        /// Shared by all instances; written only on an OK close.
        /// </summary>
        private static bool lastAlphabetical = true;
        private static bool lastByType = true;
        private static bool lastRecursive = true;
        private static bool lastDescending = false;

        /// <summary>
        /// These stay false unless the dialog closes with OK.
        /// </summary>
        public bool Alphabetical { get; private set; }

        public bool Descending { get; private set; }

        public bool ByType { get; private set; }

        public bool Recursive { get; private set; }

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            checkBox_Descending.Enabled = checkBox_Alphabetical.Checked;
            checkBox_Recursive.Enabled = checkBox_Alphabetical.Checked || checkBox_ByType.Checked;
        }

        public SortLayersForm()
        {
            InitializeComponent();

            this.FixDpiScalingIssues();

            // Assigned after InitializeComponent, so a value that differs from the designer
            // default raises the CheckedChanged handler and updates the enabled states.
            checkBox_Alphabetical.Checked = lastAlphabetical;
            checkBox_Descending.Checked = lastDescending;
            checkBox_ByType.Checked = lastByType;
            checkBox_Recursive.Checked = lastRecursive;

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                lastAlphabetical = Alphabetical = checkBox_Alphabetical.Checked;
                lastDescending = Descending = checkBox_Descending.Checked;
                lastByType = ByType = checkBox_ByType.Checked;
                lastRecursive = Recursive = checkBox_Recursive.Checked;
            }

            base.OnFormClosing(e);
        }
    }
}
