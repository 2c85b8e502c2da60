/*
 * Views or edits a spatial reference property as multi-line text. A read-only property only gets
 * its text shown. A writable property opens a modal dialog, and on OK the edited text is parsed as
 * WKT into a new spatial reference that becomes the property value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibGo.WinForms.UITypeEditors {

    public class SpatRefTypeEditor : UITypeEditor {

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
                if (context.PropertyDescriptor is QUARONEX.LibGo.PropertyBag.PropBag.PropSpecDescriptor propSpec && propSpec.PropItem is QUARONEX.LibGo.PropertyBag.Helpers.INamedProperties namedProperty) {
                    title = namedProperty.Name + " " + title;
                }
            }

            // A value that is not an ISpatRef shows placeholder text instead of failing.
            string txt = (value is not ISpatRef spatRef) ? ResLibGoStrings.Unknown : SpatRefHelpers.GetSpatRefString(spatRef);
            txt = txt.Replace(Environment.NewLine, "\n");   //remove CRLFs if they exist
            // Together with the line above, this turns any mix of line endings into the platform
            // newline, so on Windows "a\r\nb\nc" becomes "a\r\nb\r\nc".
            txt = txt.Replace("\n", Environment.NewLine);    //put them back

            GetMultiLineStringForm form = new GetMultiLineStringForm(title, fullTitle, txt, isReadOnly);

            if (isReadOnly)
                GuiHelpers.ShowOnTopOf(form, System.Windows.Forms.Form.ActiveForm);
            else if (GuiHelpers.ShowDialogEx(form) == System.Windows.Forms.DialogResult.OK) {
                txt = form.TextString;
                txt = txt.Replace(Environment.NewLine, "\n");   //remove CRLFs if they exist
                return SpatRefHelpers.CreateFromWkt(txt);
            }

            // This is reached for a read-only property or when the dialog is not confirmed, so the
            // value stays unchanged.
            return value;
        }
    }
}
