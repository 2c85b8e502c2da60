using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.UITypeEditors
{
    /// <summary>
    /// Property-grid editor for a semicolon-separated URL list, edited one URL per line.
    /// </summary>
    public class MultiUrlTypeEditor : UITypeEditor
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
            // Semicolons become line breaks for editing and are turned back on OK. A null value
            // is edited as an empty list.
            var dlg = new GetMultiUrlForm(((string)value ?? string.Empty).Replace(";", "\r\n"));
            if (GuiHelpers.ShowDialogEx(dlg) == DialogResult.OK)
                return dlg.MultiLineText.Replace("\r\n", ";");
            return value;
        }
    }
}
