/*
 * Picks a stored connection from ConnectionStore.Instance in a modal dialog and returns it as an
 * AppConnectionStringEntry built from its name and connection string. As in the other editors,
 * read-only properties get no button.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class ConnectionStringEntrySelectorTypeEditor : UITypeEditor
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
        public override object EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
        {
            var dlg = new SelectConnectionStringForm(ConnectionStore.Instance);
            // Cancelling, or confirming with no selection, falls through and keeps the existing
            // value.
            if (dlg.ShowDialogEx() == DialogResult.OK)
            {
                if (dlg.ConnectionString.HasValue)
                {
                    // Name and string come from the dialog's nullable tuple and are read only
                    // after HasValue is checked.
                    return new AppConnectionStringEntry(dlg.ConnectionString.Value.connName, dlg.ConnectionString.Value.connString);
                }
            }
            return value;
        }

    }
}
