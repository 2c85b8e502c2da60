/*
 * Edits a list of T in a list editor form, using the item editor function and disposables supplied
 * by the property's EditorFuncAttribute. The list is edited in place and returned, so the property
 * receives the edited list whether or not the dialog is confirmed. Read-only properties get no
 * editor button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class TypedListEditor<T> : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context?.PropertyDescriptor?.IsReadOnly != true)
                return UITypeEditorEditStyle.Modal;
            else
                return UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var efa = context.PropertyDescriptor.Attributes[typeof(EditorFuncAttribute)] as EditorFuncAttribute;
            if (efa != null)
            {
                // An existing List<T> is edited directly, so changes reach the original object.
                // Any other IEnumerable<T> is copied into a new list, and null or non-enumerable
                // values start from an empty list.
                var list = value as List<T>;
                if (list == null)
                {
                    list = new List<T>();
                    if (value is IEnumerable<T> enumer)
                        list.AddRange(enumer);
                }
                GuiHelpers.ShowDialogEx(new ListEditorForm(context.PropertyDescriptor.DisplayName, list, efa.EditorFunc, efa.Disposables));
                return list;
            }
            // Without the attribute there is no item editor, so the value is returned unchanged.
            return value;
        }
    }
}
