/*
 * Edits a DateTime property through a modal picker dialog, with the display format and kind taken
 * from an optional DateTimeFormatAttribute on the property. The picked value replaces the old one
 * only when the dialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibGo.WinForms.UITypeEditors {

    public class DateTimePickerEditor : UITypeEditor {

        public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider provider, object? value) {
            // This is true for any other property type, such as DateTime?, and also when there is
            // no context, since null never equals typeof(DateTime).
            bool canBeNull = context?.PropertyDescriptor?.PropertyType != typeof(DateTime);
            string format = "yyyy-MM-dd HH:mm:ss";
            DateTimeKind dateTimeKind = DateTimeKind.Unspecified;
            DateTimeFormatAttribute? dtfAttribute = context?.PropertyDescriptor?.Attributes[typeof(DateTimeFormatAttribute)] as DateTimeFormatAttribute;
            if (dtfAttribute != null) {
                format = dtfAttribute.Format;
                dateTimeKind = dtfAttribute.DateTimeKind;
            }

            DateTimePickerForm dlg = new DateTimePickerForm(null, null, value as DateTime?, format, dateTimeKind, canBeNull);
            if (GuiHelpers.ShowDialogEx(dlg) == DialogResult.OK)
                value = dlg.SelectedValue;

            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context) {
            // A null context or descriptor counts as writable, so the editor is disabled only for
            // a property known to be read-only.
            if (!(context?.PropertyDescriptor?.IsReadOnly).GetValueOrDefault()) {
                return UITypeEditorEditStyle.Modal;
            }

            return UITypeEditorEditStyle.None;
        }
    }
}
