/*
 * Builds predefined attribute sets on the edited feature layer from the distinct values of one
 * column the user picks. The command is enabled only while there is an edited feature layer. On
 * click it lists the columns that allow manual editing and hold IConvertible values, and collects
 * the non-null values of the chosen column from the layer's features. It then adds one
 * single-attribute set for each value whose invariant string is non-empty and not already a key,
 * re-sets the edited layer on the manager and reports how many sets were added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class AddPredefinedAttributesFromFieldCommand : ButtonBaseCommand
    {
        public AddPredefinedAttributesFromFieldCommand(MapViewerManager _main,
             bool arrangeable,
             ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.AddPredefinedAttributesFromField, ResLibViewerImages.NewPredefinedAttributesFromField, arrangeable, _button, _menuItem, true, "PredefinedAttributes")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // Narrows the base status, so the command stays disabled without an edited feature
            // layer even when it is licensed and visible.
            enabled &= main.EditedFeatureLayer != null;
        }

        public override void OnClick(object sender, EventArgs e)
        {
            // Guards against the edited layer having been cleared between the last status update
            // and the click.
            if (main.EditedFeatureLayer == null) return;

            List<DataColumn> availColumns = new List<DataColumn>();
            foreach (DataColumn column in main.EditedFeatureLayer.FeatureTable.Columns)
            {
                // Each value is later turned into an invariant-culture string, so only columns
                // whose type implements IConvertible are offered, and only if the table allows
                // editing them by hand.
                if (main.EditedFeatureLayer.FeatureTable.AllowManualEditing(column.Ordinal) &&
                    typeof(IConvertible).IsAssignableFrom(column.DataType))
                    availColumns.Add(column);
            }

            SelectObjectFromListForm form = new SelectObjectFromListForm(ResLibViewerStrings.Attribute,null, availColumns, nameof(DataColumn.ColumnName),
                GetType().FullName);
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                DataColumn column = (DataColumn)form.SelectedObject;
                UniqueList<object> predefinedValues = new UniqueList<object>();
                foreach (FeatureRow feature in main.EditedFeatureLayer)
                {
                    if (!feature.IsNull(column))
                        predefinedValues.Add(feature[column]);
                }
                int count = 0;
                foreach (object value in predefinedValues)
                {
                    // Invariant culture keeps the key independent of the UI locale, so 1.5 becomes
                    // "1.5" and never "1,5".
                    string sValue = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    // Empty strings and values already used as keys are skipped, so running the
                    // command twice on the same column adds nothing the second time.
                    if (!string.IsNullOrEmpty(sValue) && !main.EditedFeatureLayer.PredefinedAttributes.ContainsKey(sValue))
                    {
                        // Attribute names in the set are matched without regard to case.
                        Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        attributes.Add(column.ColumnName, sValue);
                        // The new set is named after the value itself, which is also the key
                        // checked above.
                        main.EditedFeatureLayer.SetPredefinedAttribute(new PredefinedFeatureAttributes(sValue, false, attributes));
                        count++;
                    }
                }
                main.SetEditedFeatureLayer(main.EditedFeatureLayer);
                // count covers only sets actually added: values "A" and "B" with "A" already
                // defined report 1.
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Added__0__items_, count), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
            }
        }
    }
}
