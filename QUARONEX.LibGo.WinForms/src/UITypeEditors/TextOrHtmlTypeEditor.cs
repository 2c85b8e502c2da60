/*
 * Edits a string property that may hold either plain text or HTML. Text whose trimmed start is
 * <html, <body or <table, in any case, is shown in a BrowserForm with [StartupFolder] replaced by
 * SpecialFolders.StartupFolderPath, and the value comes back unchanged. Other text opens
 * GetMultiLineStringForm. That returns the edited text on OK, or the original value on any other
 * result or when the property is read-only. The prompt and label come from the property's display
 * name.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibGo.PropertyBag.Helpers;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.WinForms.UITypeEditors
{
    public class TextOrHtmlTypeEditor : UITypeEditor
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
                // For example, an item named Pump with display name Notes gives the prompt "Pump
                // Notes" and the label "Notes:".
                if (context.PropertyDescriptor is PropSpecDescriptor p
                   && p.PropItem is INamedProperties namedProperties)
                {
                    promptText = namedProperties.Name + " " + promptText;
                }
            }

            string actualString = value as string;
            if (string.IsNullOrEmpty(actualString))
            {
                actualString = "";
            }

            // The trimmed copy is used only for the HTML check, while the untrimmed text is what
            // gets shown and edited.
            var currentString = actualString.Trim();

            if (currentString.StartsWith("<html", StringComparison.InvariantCultureIgnoreCase) ||
               currentString.StartsWith("<body", StringComparison.InvariantCultureIgnoreCase) ||
               currentString.StartsWith("<table", StringComparison.InvariantCultureIgnoreCase))
            {
                // The replacement affects only the displayed copy, never the returned value.
                var formattedText = actualString.Replace("[StartupFolder]", SpecialFolders.StartupFolderPath);
                if (isReadOnly)
                {
                    GuiHelpers.ShowOnTopOf(new BrowserForm(promptText, formattedText));
                }
                else
                {
                    GuiHelpers.ShowOnTopOf(new BrowserForm(promptText, formattedText));
                }

                return value;
            }

            var form = new GetMultiLineStringForm(promptText, labelText, actualString, readOnly: isReadOnly);

            if (isReadOnly)
            {
                GuiHelpers.ShowOnTopOf(form);
            }
            else
            {
                if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
                {
                    // The text is returned as typed, with no trimming.
                    return form.TextString;
                }
            }


            return value;
        }
    }
}
