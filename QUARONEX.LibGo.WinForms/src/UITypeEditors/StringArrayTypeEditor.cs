/*
 * Edits a string-array property as multi-line text. The array is joined with CRLF and shown in
 * GetMultiLineStringForm, then split back into an array when the dialog returns OK. For read-only
 * properties the form is shown through GuiHelpers.ShowOnTopOf and the original value is returned.
 * The prompt and label come from the property's display name, and the prompt gets the item's Name
 * in front when the descriptor wraps an INamedProperties item.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibGo.PropertyBag.Helpers;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibGo.WinForms.UITypeEditors
{
    public class StringArrayTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var promptText = string.Empty;
            var labelText = string.Empty;
            var isReadOnly = false;

            if (context?.PropertyDescriptor != null)
            {
                isReadOnly = context.PropertyDescriptor.IsReadOnly;
                promptText = context.PropertyDescriptor.DisplayName;
                labelText = promptText + ":";
                if(context.PropertyDescriptor  is PropSpecDescriptor p
                   && p.PropItem is INamedProperties namedProperties)
                {
                    promptText = namedProperties.Name + " " + promptText;
                }
            }

            var initText = "";

            // A null or non-array value leaves the text empty.
            if (value is string[] strings)
            {
                var first = true;
                foreach (var s in strings)
                {
                    // Entries are separated by CRLF, so {"a","b"} becomes "a\r\nb".
                    initText += (first ? "" : "\r\n") + s;
                    first = false;
                }
            }

            var form = new GetMultiLineStringForm(promptText, labelText, initText, readOnly: isReadOnly);

            if (isReadOnly)
            {
                GuiHelpers.ShowOnTopOf(form);
            }
            else
            {
                if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
                {
                    // "\r\n" is listed first so that a CRLF pair counts as one break.
                    // StringSplitOptions.None keeps blank lines, so empty text gives a one-element
                    // array holding "".
                    return form.TextString.Split(new[] {"\r\n", "\r", "\n"}, StringSplitOptions.None);
                }
            }


            return value;
        }
    }
}
