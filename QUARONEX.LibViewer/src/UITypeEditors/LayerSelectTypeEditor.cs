/*
 * Lets a property grid user pick one layer object from the layer tree and stores the layer itself.
 * The tree is built from the attribute's RootLayer, not from LayerGroup as in the path editors.
 * The current value is passed to the dialog as its initial selection. Cancel returns the incoming
 * value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class LayerSelectTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var lsa = context.PropertyDescriptor.Attributes[typeof(LayerSelectAttribute)] as LayerSelectAttribute;
            if (lsa != null)
            {
                var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(lsa.Main.RootLayer,
                    lsa.NodeClassifier, null);

                // The current value is wrapped in a one-element array, so a null value becomes {
                // null }.
                var sa = new object[] { value };
                var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.SingleSelect, 0, 1, sa);
                // form.SelectedObject is returned as is, without a type check.
                if (GuiHelpers.ShowDialogEx(form) == System.Windows.Forms.DialogResult.OK)
                    return form.SelectedObject;
                return value;
            }
            // A missing attribute returns null, which clears the property.
            return null;
        }
    }
}
