/*
 * Lets a property grid edit a column helper through a modal dialog. An attribute placed on a
 * property carries the column, the feature layer and the helper providers. The editor reads that
 * attribute from the property being edited, opens a ColumnHelperForm seeded with the current
 * value, and returns the form's helper if the user confirms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.Forms
{
    #region Attributes (For PropertyGrid's)

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ColumnHelperAttribute : Attribute
    {
        public readonly DataColumn Column;
        public readonly Layer.FeatureLayer FeatureLayer;
        public readonly List<Helpers.IColumnHelperProvider> ColumnHelperProviders;
        public ColumnHelperAttribute(DataColumn column, Layer.FeatureLayer featureLayer, List<Helpers.IColumnHelperProvider> columnHelperProviders)
        {
            this.Column = column;
            this.FeatureLayer = featureLayer;
            this.ColumnHelperProviders = columnHelperProviders;
        }
    }

    public class EditHelperUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Modal makes the property grid show an ellipsis button that calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A property without this attribute, or a missing descriptor, leaves ca null so no
            // dialog opens.
            ColumnHelperAttribute ca = context.PropertyDescriptor?.Attributes[typeof(ColumnHelperAttribute)] as ColumnHelperAttribute;
            if (ca != null)
            {
                // A current value that is not an IColumnHelper reaches the form as null.
                ColumnHelperForm form = new(context.PropertyDescriptor.DisplayName, ca.Column, ca.FeatureLayer, value as QUARONEX.LibGo.Data.Feature.ColumnHelpers.IColumnHelper, ca.ColumnHelperProviders);
                if (form.ShowDialogEx() == System.Windows.Forms.DialogResult.OK)
                {
                    return form.EditHelper;
                }
            }
            // Cancelling, or having no attribute, returns the original value unchanged.
            return value;
        }
    }
    #endregion
}
