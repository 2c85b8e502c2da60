/*
 * Edits a List<T> property by letting the user tick items in a multi-select tree form. The
 * candidate items come from a ListAttribute on the property; without that attribute, the value is
 * returned untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class CheckListBoxEditor<T> : UITypeEditor
    {
        // Indicates the editor's style with a pop-up dialog window
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
        {
            if (context?.PropertyDescriptor?.IsReadOnly != true)
            {
                return UITypeEditorEditStyle.Modal;
            }
            else
            {
                return UITypeEditorEditStyle.None;
            }
        }

        // Displays the pop-up dialog window
        public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
        {
            if (context.PropertyDescriptor.Attributes[typeof(ListAttribute)] is ListAttribute attr)
            {
                // A value that is not a List<T> gives null here, and that null is what the form
                // receives as the current selection.
                List<T>? src = value as List<T>;
                var caption = context.PropertyDescriptor.DisplayName;
                var form = new MultiSelectFromTreeForm(caption, caption, attr.Values, src, null, null, null);
                form.ShowDialogEx();
                // The list is built from the form's selection without checking how the dialog
                // closed, and Cast<T> throws if any selected object is not a T.
                return form.SelectedObjects.Cast<T>().ToList();
            }
            return value;
        }
    }
}
