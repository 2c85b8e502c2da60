/*
 * Lets a property grid user tick several layers and stores the layer objects in an array whose
 * element type matches the property. The tree starts at the attribute's RootLayer. If the current
 * value is an object array, it is passed to the dialog as the initial selection. Cancel keeps the
 * old value, and a missing attribute yields null.
 */
using System;
using System.Collections.Generic;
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
    public class MultiLayerSelectTypeEditor : UITypeEditor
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

                // value as object[] is null for any other type, and that null is passed on as the
                // initial selection.
                var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.CheckableMultiSelect, 0, int.MaxValue, value as object[]);
                if (GuiHelpers.ShowDialogEx(form) == System.Windows.Forms.DialogResult.OK)
                {
                    // The property type must be an array, because GetElementType returns null for
                    // other types and CreateInstance then throws. CopyTo throws if a selected
                    // object cannot be stored in that element type.
                    Array result = Array.CreateInstance(context.PropertyDescriptor.PropertyType.GetElementType(), form.SelectedObjects.Length);
                    form.SelectedObjects.CopyTo(result, 0);
                    return result;
                }
                return value;
            }
            return null;
        }
    }
}
