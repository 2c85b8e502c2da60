/*
 * Displays, in a disabled control, the subtypes a condition column helper lists, using the subtype
 * column's lookup display names where they exist. The parameterless constructor leaves the list
 * empty.
 */
using System.Data;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;


namespace QUARONEX.LibViewer.Controls
{
    public partial class SubTypeConditionColumnHelperUserControl : UserControl
    {
        public SubTypeConditionColumnHelperUserControl()
        {
            InitializeComponent();
        }

        public SubTypeConditionColumnHelperUserControl(DataColumn column, FeatureLayer featureLayer, SubtypeConditionColumnHelper subtypeConditionColumnHelper)
        {
            InitializeComponent();

            if (subtypeConditionColumnHelper != null)
            {
                // Null when the subtype column has no helper or its edit helper is not a lookup;
                // raw subtype values are then shown.
                var subTypes = featureLayer.FeatureTable.GetColumnHelper(subtypeConditionColumnHelper.SubTypeColumn)?.EditHelper as BaseLookUpEditHelper;

                if (subTypes != null)
                {
                    listBox1.DataSource = subtypeConditionColumnHelper.SubtypeList.Select(s =>
                    {
                        // Values missing from the lookup are shown unchanged.
                        if (!subTypes.LookUp.TryGetValue(s, out var entry))
                            return s;

                        return entry.DisplayName;

                    }).ToList();
                }
                else
                {
                    listBox1.DataSource = subtypeConditionColumnHelper.SubtypeList.ToList();
                }
            }

            // Disabled so the list is display only.
            Enabled = false;

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, typeof(SubTypeDomainEditHelperUserControl));

        }
    }
}
