/*
 * Edits a string property in a multi-line text form opened from a property grid. The form title
 * and caption come from the property's display name, and the title is prefixed with the owning
 * item's name when the item has one.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.PropertyBag.Helpers;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibGo.WinForms.UITypeEditors
{
    public class TextTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var title = string.Empty;
            var caption = string.Empty;
            var isReadOnly = false;
            if (context?.PropertyDescriptor != null)
            {
                isReadOnly = context.PropertyDescriptor.IsReadOnly;
                title = context.PropertyDescriptor.DisplayName;
                // For a property shown as "Notes" on an item named "Pump1", the title becomes
                // "Pump1 Notes" and the caption "Notes:".
                caption = title + ":";
                if (((context.PropertyDescriptor as PropSpecDescriptor)?.PropItem) is INamedProperties nP)
                {
                    title = nP.Name + " " + title;
                }
            }

            // A value that is not a string reaches the form as null.
            var textForm = new GetMultiLineStringForm(title, caption, value as string, isReadOnly);
            // A read-only property shows the text over the active form without a dialog result,
            // and the original value is returned unchanged.
            if (isReadOnly == true)
            {
                GuiHelpers.ShowOnTopOf(textForm, GuiHelpers.GetActiveForm());
            }
            else
            {
                // Only OK replaces the value; any other result keeps the original.
                if (GuiHelpers.ShowDialogEx(textForm) == System.Windows.Forms.DialogResult.OK)
                {
                    return textForm.TextString;
                }
            }

            return value;
        }
    }
}
