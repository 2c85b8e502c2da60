/*
 * Opens a custom stretch editor owned by the property's item, then returns that item's stretch
 * functions as the new value. This only works when the descriptor is a PropSpecDescriptor whose
 * PropItem implements ICustomStretchableItem; every other case returns null. Read-only properties
 * get no editor button.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibGo.WinForms;
using static QUARONEX.LibGo.PropertyBag.PropBag;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class RasterLayerCustomTransferFunctionsEditor : UITypeEditor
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
            var propSpec = context.PropertyDescriptor as PropSpecDescriptor;
            if (propSpec != null)
            {
                var iCustomStretchableItem = propSpec.PropItem as ICustomStretchableItem;
                if (iCustomStretchableItem != null)
                {
                    // The editor is shown before StretchFunctions is read, so the returned value
                    // is whatever the item holds after the editor returns.
                    iCustomStretchableItem.ShowCustomStretchEditor();
                    return iCustomStretchableItem.StretchFunctions;
                }
            }
            return null;
        }
    }
}
