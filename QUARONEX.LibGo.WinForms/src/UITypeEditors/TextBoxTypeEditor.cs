/*
 * Lets a property grid edit a TextBlock through a modal GetTextForm dialog, and turns the dialog
 * off for read-only properties.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.PropertyBag.Helpers;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibGo.WinForms.UITypeEditors
{
    public class TextBoxTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // A null context or descriptor counts as editable, so the dialog button still appears.
            return context?.PropertyDescriptor?.IsReadOnly == true
                ? UITypeEditorEditStyle.None
                : UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The value must be a TextBlock or null; any other type makes the cast throw.
            var textBoxForm = new GetTextForm((TextBlock)value);
            // Any result other than OK, such as Cancel, falls through and keeps the original
            // value.
            if (GuiHelpers.ShowDialogEx(textBoxForm) == System.Windows.Forms.DialogResult.OK)
            {
                return textBoxForm.TextBlock;
            }
            return value;
        }
    }
}
