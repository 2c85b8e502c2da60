/*
 * Shows the full text of a metadata object in a multi-line text window titled after the property.
 * The value is never changed, because the window's text is not read back and the original value is
 * returned.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibGo.WinForms.UITypeEditors {

    public class MetaDataTypeEditor : UITypeEditor {

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context) {
            return UITypeEditorEditStyle.Modal;
        }

        public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider provider, object? value) {
            string title = string.Empty;
            string fullTitle = string.Empty;
            bool isReadOnly = false;
            if (context?.PropertyDescriptor is not null) {
                isReadOnly = context.PropertyDescriptor.IsReadOnly;
                title = context.PropertyDescriptor.DisplayName;
                fullTitle = title + ":";
                // For a property-bag item that has a name, the window title gets that name in
                // front of the display name, while the label keeps only the display name.
                if (context.PropertyDescriptor is QUARONEX.LibGo.PropertyBag.PropBag.PropSpecDescriptor propSpec && propSpec.PropItem is QUARONEX.LibGo.PropertyBag.Helpers.INamedProperties namedProperty) {
                    title = namedProperty.Name + " " + title;
                }
            }

            string? txt = (value as QUARONEX.LibGo.Helpers.IMetaDataProvider)?.GetFullString() ?? string.Empty;
            GetMultiLineStringForm form = new GetMultiLineStringForm(title, fullTitle, txt, isReadOnly);
            GuiHelpers.ShowOnTopOf(form, System.Windows.Forms.Form.ActiveForm);

            return value;
        }
    }
}
