/*
 * Lists an empty entry at index 0, whose value is a null provider, followed by every provider
 * whose CanCreateNew accepts this column and layer. Changing the selection swaps the provider's
 * settings control into panel_settings. OK asks the selected provider to build a helper from that
 * control, and the form closes only if that call does not throw. EditHelper starts as the current
 * helper, so after Cancel the caller reads back the helper it passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Picks the helper of one column among the providers that can create one for it (or none) and shows the
    /// chosen provider's settings control; OK builds the helper from it into <see cref="EditHelper"/>.
    /// </summary>
    public partial class ColumnHelperForm : Form
    {
        private readonly DataColumn column;
        private readonly FeatureLayer featureLayer;
        /// <summary>
        /// Settings control of the selected provider, or null. The form disposes it before
        /// replacing it.
        /// </summary>
        private UserControl providerControl;

        /// <summary>
        /// After OK this is null when the empty entry was chosen, which removes the column's
        /// helper.
        /// </summary>
        public IColumnHelper EditHelper { get; private set; }

        /// <summary>
        /// The provider of the current helper's type is preselected; without a current helper, none.
        /// </summary>
        public ColumnHelperForm(string title, DataColumn column, FeatureLayer featureLayer, IColumnHelper currentHelper,
            List<IColumnHelperProvider> providers)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            Text = title;
            this.column = column;
            this.featureLayer = featureLayer;
            EditHelper = currentHelper;

            comboBox_provider.DisplayMember = nameof(LocVal<IColumnHelperProvider>.Name);
            // Choosing this entry makes SelectedProvider null. The panel then stays empty and OK
            // sets EditHelper to null.
            comboBox_provider.Items.Add(new LocVal<IColumnHelperProvider>(null, ResLibViewerStrings._Empty_));
            foreach (IColumnHelperProvider provider in providers.Where(p => p.CanCreateNew(column, featureLayer)))
            {
                var item = new LocVal<IColumnHelperProvider>(provider, provider.Name);
                comboBox_provider.Items.Add(item);
                // Matching is by exact runtime type, and if several providers match, the last one
                // stays selected. Setting SelectedItem already fires SelectedIndexChanged, so the
                // settings control is built during construction.
                if (currentHelper != null && provider.ColumnHelperType == currentHelper.GetType())
                {
                    comboBox_provider.SelectedItem = item;
                }
            }
            // Reached when there is no current helper or its provider was not offered. Moving from
            // -1 to 0 still fires the handler, which leaves the panel empty.
            if (comboBox_provider.SelectedItem == null)
            {
                comboBox_provider.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Null both when nothing is selected and for the empty entry.
        /// </summary>
        private IColumnHelperProvider SelectedProvider => ((LocVal<IColumnHelperProvider>)comboBox_provider.SelectedItem)?.Value;

        private void comboBox_provider_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The old control is removed from the panel before it is disposed. The new control
            // then fills the panel.
            panel_settings.Controls.Clear();
            providerControl?.Dispose();
            providerControl = SelectedProvider?.GetUserControl(column, featureLayer);
            if (providerControl != null)
            {
                providerControl.Dock = DockStyle.Fill;
                panel_settings.Controls.Add(providerControl);
            }
        }

        private void button_ok_Click(object sender, EventArgs e)
        {
            try
            {
                // The provider reads its settings from providerControl. If it throws, the message
                // is shown, the dialog stays open and EditHelper keeps its previous value.
                EditHelper = SelectedProvider?.GetColumnHelper(column, featureLayer, providerControl);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
